/*
 * Drives a page-tab strip in an equipment or shop panel: one highlighted button per page index,
 * plus a button group that slides vertically between three rows. Clicks are routed by the parent
 * object's name either to ChangePage, which swaps button highlights and notifies a registered
 * handler, or to ChangeBtnGroup, which starts a 0.3 second slide. The slide advances in Update
 * through OnChangeGroupAnim, but only once a page is active. OnPageShow resets the selection so
 * the next ChangePage reports itself to the handler as the initial one.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;


public class EquipBtnList : MonoBehaviour
{
    public Transform m_GroupUIRoot = null;//衣服主页面的父组件
    /// <summary>
    /// Indexed by page index; entry i is shown only while page i is selected, and the matching
    /// m_btnDisactive entry is shown otherwise.
    /// </summary>
    public GameObject[] m_btnActive;
    public GameObject[] m_btnDisactive;
    public GameObject m_btnShoulder;
    public GameObject m_btnLeglet;
    public GameObject m_btnSocks;
    public GameObject m_btnDress;

    /// <summary>
    /// bInit is true when no page was selected before the call, which happens on the first change
    /// after OnPageShow.
    /// </summary>
    public delegate void ChangeHandler(int nPageIndex, bool bInit);

    private ChangeHandler m_changeHandler;
    /// <summary>
    /// -1 means no page is selected; Update skips the slide animation while it is negative.
    /// </summary>
    private int m_CurActivePage;
    private bool m_bChangeGroup;
    private TurnPageType m_turnPageType;
    /// <summary>
    /// Seconds elapsed in the current group slide, or -1 when no slide runs.
    /// </summary>
    private float m_bChangeTimeLabor;





    private void Awake()
    {
        m_CurActivePage = -1;
        m_bChangeGroup = false;
        m_turnPageType = TurnPageType.Page_0;
        m_bChangeTimeLabor = -1;
    }
    private void Start()
    {
        //适配分辨率  equip.uipanel clipregion; transform localposition
        float scaleX = Mathf.Min(CAppOSHelp.GetRealScaleX(), CAppOSHelp.GetRealScaleY());
        // Both axes use the smaller of the two real scales, so the panel keeps its aspect ratio;
        // for example, scales of 0.8 and 1.0 give 0.8 for width, height and position.
        float scaleY = scaleX;
        float scaleWidth = scaleX;
        float scaleHeight = scaleX;

        UIPanel _uiPanel = GetComponent<UIPanel>() as UIPanel;
        Vector4 _vector4 = _uiPanel.clipRange;
        _vector4.x *= scaleX;
        _vector4.y *= scaleY;
        _vector4.z *= scaleWidth;
        _vector4.w *= scaleHeight;
        _uiPanel.clipRange = _vector4;

        Vector3 _localPosition = transform.localPosition;
        _localPosition.x *= scaleX;
        _localPosition.y *= scaleY;
        transform.localPosition = _localPosition;
    }

    public void OnPageShow()
    {
        // Clearing the selection stops ChangePage from returning early when the stored sub type
        // equals the last page, and makes the handler receive bInit as true.
        m_CurActivePage = -1;
        ///由于停留前显示的是外观选项，需要判断，加载列表应该使哪一个脚本就加载那一个脚本    
        ChangePage(CDelayBindWndCtrl.GetInstance().GetActivePage() == enumPersonPage.PersonPage_Shop
            ? CShopManager.GetInstance().SubType
            : CMyPackageManager.GetInstance().SubType);
        // Page_0 snaps the group straight to its first row at y = -50 on this call.
        ChangeBtnGroup(TurnPageType.Page_0);        
        m_bChangeTimeLabor = 0.31f;

        transform.gameObject.SetActive(true);

    }

    public void OnPageHide()
    {
        transform.gameObject.SetActive(false);
    }

    void Update()
    {
        if (0 > m_CurActivePage)
        {
            return;
        }

        OnChangeGroupAnim();
    }

    public void SetChangedHandle(ChangeHandler handler)
    {
        m_changeHandler = handler;
    }

    public void ChangePage(int nPageIndex)
    {
        ///由于外形适配；捏脸页面的是从0~15 
        nPageIndex = Mathf.Clamp(nPageIndex, 0, 15);
        // Reselecting the current page returns here, so the handler is not called twice for the
        // same index.
        if (nPageIndex == m_CurActivePage)
        {
            return;
        }

        // Covers all 16 possible indices; arrays shorter than 16 and null entries are skipped
        // rather than indexed.
        for (int i = 0; i < 16; i++)
        {
            bool bActive = i == nPageIndex ? true : false;
            if (m_btnActive.Length > i && null != m_btnActive[i])
            {
                m_btnActive[i].SetActive(bActive);
            }
            if (m_btnDisactive.Length > i && null != m_btnDisactive[i])
            {
                m_btnDisactive[i].SetActive(!bActive);
            }
        }
        Update();

        if (m_changeHandler != null)
        {
            // This runs before m_CurActivePage is updated, so the bInit flag reflects the state
            // before this change.
            m_changeHandler(nPageIndex, m_CurActivePage == -1);
        }

        m_CurActivePage = nPageIndex;
    }

    /// <summary>
    /// 开关袜子与裙子的两个按钮
    /// </summary>
    /// <param name="nSex"></param>
    public void OnUpdataRoleSex(int nSex)
    {
        // Any value other than boy or girl leaves both buttons as they are; disabling the
        // colliders blocks clicks while the colour fades to grey over one second.
        if (nSex == (int) enumRoleSex.RoleSex_Boy)
        {
            m_btnSocks.GetComponent<Collider>().enabled = false;
            m_btnDress.GetComponent<Collider>().enabled = false;
            TweenColor.Begin(m_btnSocks, 1.0f, Color.grey);
            TweenColor.Begin(m_btnDress, 1.0f, Color.grey);
        }
        else if (nSex == (int) enumRoleSex.RoleSex_Girl)
        {
            m_btnSocks.GetComponent<Collider>().enabled = true;
            m_btnDress.GetComponent<Collider>().enabled = true;
            TweenColor.Begin(m_btnSocks, 1.0f, Color.white);
            TweenColor.Begin(m_btnDress, 1.0f, Color.white);
        }
    }

    private void OnChangeGroupAnim()
    {
        if (!m_bChangeGroup)
        {
            return;
        }

        float spanTime = 0.3f;
        m_bChangeTimeLabor += Time.deltaTime;
        // Progress runs from 0 to 1 over 0.3 seconds; for Page_0_1, 0.15 seconds in gives
        // Lerp(-50, 346, 0.5) = 148.
        float fRatioTime = m_bChangeTimeLabor / spanTime;
        // Page_0 ends at once, and any slide ends once its ratio reaches 1, so later frames do
        // nothing until the next ChangeBtnGroup.
        if (1.0f <= fRatioTime || TurnPageType.Page_0 == m_turnPageType)
        {
            m_bChangeGroup    = false;
            m_bChangeTimeLabor = -1.0f;
            fRatioTime        = 1.0f;

        }

        // Rows sit 396 units apart at y = -50, 346 and 742; Page_0 falls through to -50.
        float nTargetPos = -50.0f;

        if (TurnPageType.Page_0_1 == m_turnPageType)
        {
            nTargetPos = Mathf.Lerp(-50.0f, 346.0f, fRatioTime);
        }
        else if (TurnPageType.Page_1_0 == m_turnPageType)
        {
            nTargetPos = Mathf.Lerp(346.0f, -50.0f, fRatioTime);
        }
        else if (TurnPageType.Page_1_2 == m_turnPageType)
        {  
            nTargetPos = Mathf.Lerp(346.0f, 742.0f, fRatioTime);

        }
        else if (TurnPageType.Page_2_1 == m_turnPageType)
        {
            nTargetPos = Mathf.Lerp(742.0f, 346.0f, fRatioTime);

        }

        Vector3 pos = m_GroupUIRoot.localPosition;
        pos.y = nTargetPos;
        m_GroupUIRoot.localPosition = pos;
    }

    private void OnClkItemCallBack(GameObject obj)
    {
        // Routing depends on the name of the clicked object's parent; names with no matching case
        // are ignored.
        string objName = (obj.transform.parent.gameObject).name;
        switch (objName)
        {
            case "0_Sub":
                ChangePage((int)EEquipPageType.Page_TopSleeve);                
                break;
            case "1_Sub":
                ChangePage((int)EEquipPageType.Page_BottomSleeve);
                break;
            case "2_Sub":
                ChangePage((int)EEquipPageType.Page_Shoe);
                break;
            case "3_Sub":
                ChangePage((int)EEquipPageType.Page_Glove);
                break;
            case "4_Sub":
                ChangePage((int)EEquipPageType.Page_Hair);
                break;
            case "5_Sub":
                // Indices 5, 6, 11 and 12 scroll between rows instead of selecting a page.
                ChangeBtnGroup(TurnPageType.Page_0_1);
                break;
            case "6_Sub":
                ChangeBtnGroup(TurnPageType.Page_1_0);
                break;
            case "7_Sub":
                ChangePage((int)EEquipPageType.Page_Scoket);
                break;
            case "8_Sub":
                ChangePage((int)EEquipPageType.Page_Trousers);
                break;
            case "9_Sub":
                ChangePage((int)EEquipPageType.Page_Mantle);
                break;
            case "10_Sub":
                ChangePage((int)EEquipPageType.Page_Underwear);
                break;
            case "11_Sub":
                ChangeBtnGroup(TurnPageType.Page_1_2);
                break;
            case "12_Sub":
                ChangeBtnGroup(TurnPageType.Page_2_1);
                break;
            case "13_Sub":
                ChangePage((int)EEquipPageType.Page_Clothing);
                break;
            case "14_Sub":
                ChangePage((int)EEquipPageType.Page_Trinket);
                break;
            case "15_Sub":
                ChangePage((int)EEquipPageType.Page_Toy);
                break;
            case "16_Sub":
                ChangePage((int)EEquipPageType.Page_Face);
                break;
            case "17_Sub":
                ChangePage((int)EEquipPageType.Page_Body);
                break;
            
        }

    }

    private void ChangeBtnGroup(TurnPageType type)
    {
        m_bChangeGroup = true;
        m_turnPageType = type;
        // Starting at minus this frame's delta makes the immediate call below add it back to 0, so
        // the slide begins at ratio 0.
        m_bChangeTimeLabor = -Time.deltaTime;
        OnChangeGroupAnim();
    }
}
