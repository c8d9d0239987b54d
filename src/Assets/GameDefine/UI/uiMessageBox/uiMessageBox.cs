using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

public class uiMessageBox : MonoBehaviour
{

    public UILabel m_LabelTitle;
    public UILabel m_LabelText;

    public Transform m_WndConfirm = null;
    public Transform m_WndConfirmCancel = null;
    public Transform m_WndAcceptCancel = null;

    public UILabel m_LabeConfirm = null;
    public UILabel m_LabeConfirmCancel = null;
    public UILabel m_LabeAcceptCancel = null;

    public GameObject m_uiRoot = null;

    // 该变大小的就是[1]项
    public GameObject[] m_BoxFrame = null;
    public GameObject[] m_BtnTop = null;
    public GameObject[] m_BtnBottom = null;

    private float m_fTimeLabor;
    private UILabel m_activeLabel = null;
    private bool m_bUserClked = false;

    // Use this for initialization
    void Awake()
    {
        m_bUserClked = false;
        m_fTimeLabor = -1.0f;
        m_activeLabel = null;
    }

    void OnDestroy()
    {
        if (!m_bUserClked)
        {
            m_bUserClked = true;
            CMsgBoxControl.GetInstance().OnClkResult(false, false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if ((-0.5f > m_fTimeLabor) || (null == m_activeLabel))
        {
            return;
        }
        m_fTimeLabor -= Time.deltaTime;
        if(0 > m_fTimeLabor)
        {
            m_fTimeLabor = -1.0f;
            OnClkCancel();
        }
        else
        {
            m_activeLabel.text = string.Format( "({0:D})",Mathf.RoundToInt(m_fTimeLabor));
        }
    }

    public void Init(enumMsgBoxType type, string text, float fTimeLimit)
    {
        Init(type, text, fTimeLimit, ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("msgbox_title_default"),UIWidget.Pivot.Center);
    }

    public void Init(enumMsgBoxType type, string text, float fTimeLimit,string title, UIWidget.Pivot pivot)
    {
        m_LabelTitle.text =  string.IsNullOrEmpty(title) ? string.Empty : CMiscHelp.ClampStringByteCount(title, 20);
         
        m_LabelText.pivot = pivot;
        m_LabelText.text = text;
        float draw_height = CFontHelp.GetDrawPixelHeight(m_LabelText);
        float delta = draw_height - m_BoxFrame[1].transform.localScale.y + 60;
        if(0 < delta)
        {
            float halfDelta = 0.5f* delta;
            CMiscHelp.AdjustObjectPositionY(m_BoxFrame[0], halfDelta);
            CMiscHelp.AdjustObjectPositionY(m_LabelTitle.gameObject, halfDelta);
            CMiscHelp.AdjustObjectPositionY(m_BtnTop[0], halfDelta);
            CMiscHelp.AdjustObjectPositionY(m_BtnTop[1], halfDelta);
            CMiscHelp.AdjustObjectPositionY(m_BtnTop[2], halfDelta);
            Vector3 vSize = m_BoxFrame[1].transform.localScale;
            vSize.y += delta;
            m_BoxFrame[1].transform.localScale = vSize;
            CMiscHelp.AdjustObjectPositionY(m_BoxFrame[2],-halfDelta);
            CMiscHelp.AdjustObjectPositionY(m_BtnBottom[0], -halfDelta);
            CMiscHelp.AdjustObjectPositionY(m_BtnBottom[1], -halfDelta);
            CMiscHelp.AdjustObjectPositionY(m_BtnBottom[2], -halfDelta);
        }
   
        
        m_fTimeLabor = fTimeLimit;
        bool bDoTimeOut = 0.001 < fTimeLimit ? true : false;

        m_activeLabel = null;
        bool bWndConfirmCancel = (type == enumMsgBoxType.enumMsgBox_ConfirmCancel) ? true : false;
        m_WndConfirmCancel.gameObject.SetActive(bWndConfirmCancel);
        m_LabeConfirmCancel.gameObject.SetActive(bWndConfirmCancel && bDoTimeOut);
        if (bWndConfirmCancel && bDoTimeOut)
        {
            m_activeLabel = m_LabeConfirmCancel;
        }
 
        bool bWndAcceptCancel = (type == enumMsgBoxType.enumMsgBox_AcceptCancel) ? true : false;
        m_WndAcceptCancel.gameObject.SetActive(bWndAcceptCancel);
        m_LabeAcceptCancel.gameObject.SetActive(bWndAcceptCancel && bDoTimeOut);
        if (bWndAcceptCancel && bDoTimeOut)
        {
            m_activeLabel = m_LabeAcceptCancel;
        }

        bool bWndConfirm = (type == enumMsgBoxType.enumMsgBox_Confirm) ? true : false;
        m_WndConfirm.gameObject.SetActive(bWndConfirm);
        m_LabeConfirm.gameObject.SetActive(bWndConfirm && bDoTimeOut);
        if (bWndConfirm && bDoTimeOut)
        {
            m_activeLabel = m_LabeConfirm;
        }

        CMsgBoxControl.GetInstance().AnimBegin();
        CMiscHelp.PlayUIFadeInAnim(m_uiRoot, new OnEventCall(OnFadeInEnd));
    }

    private void OnFadeInEnd(bool firstCall, float fTimeDelta, int userData)
    {
        CMsgBoxControl.GetInstance().AinmEnd();
    }


    private void OnClkOK()
    {
        m_bUserClked = true;
        CMsgBoxControl.GetInstance().OnClkResult(true,true);
    }

    private void OnClkCancel()
    {
        m_bUserClked = true;
        CMsgBoxControl.GetInstance().OnClkResult(false,true);
    }
}
