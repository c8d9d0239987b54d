/*
 * Displays one guild member's row in a list. SetData copies a member record into the row's sprites
 * and labels, and OnActive and OnDisactive swap two child roots between the highlighted and normal
 * look.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

// 成员列表ListCell
public class uiMemberListCell : MonoBehaviour {

    public UISprite m_IsConcerned;
    public UISprite m_VipNumber;
    public UILabel m_UserName;
    public UILabel m_UserLevel;
    public UILabel m_UserDuty;
    public UILabel m_UserTitle;
    public UILabel m_UserConVal;
    public GameObject m_ActiveRoot;
    public GameObject m_DisActiveRoot;

    private CMemberData m_Data;
    private static int MAX_VIP_LEVEL = 9;
    
    void Awake ()
    {
        // Rows begin in the normal look until OnActive swaps the two roots.
        m_ActiveRoot.gameObject.SetActive(false);
        m_DisActiveRoot.gameObject.SetActive(true);
    }

    void Start ()
    {
	
	}

    public void SetData(CMemberData _data)
    {
        m_Data = _data;

        m_IsConcerned.gameObject.SetActive(m_Data.IsConcern);
        m_UserName.text = m_Data.Name;
        // Name colour comes from a colour key built from the member level, e.g. MemberLevel 2
        // looks up "member2".
        m_UserName.color = NGUITools.ParseColor(ColorMap.GetColorValue("member" + m_Data.MemberLevel), 0);

        // The badge is shown and placed beside the name only when SetVipLevel reports success;
        // otherwise it is hidden so a previous member's badge does not linger on this row.
        if (CVipManager.SetVipLevel(m_VipNumber, m_Data.VipLevel))
        {
            m_VipNumber.gameObject.SetActive(true);

            CMiscHelp.AdjustVipPosition(m_UserName, m_VipNumber.gameObject);
        }
        else
        {
            m_VipNumber.gameObject.SetActive(false);
        }

        m_UserLevel.text = m_Data.Level.ToString();
        m_UserDuty.text = CGuildManager.GetInstance().GetDutyName(m_Data.Duty);
        // Title text is looked up by a key built from the title id, e.g. TitleID 5 reads
        // "title_5".
        m_UserTitle.text = CTextHelp.GetInstance().GetText("title_" + m_Data.TitleID);
        m_UserConVal.text = m_Data.ConValue.ToString();
    }
    public void OnActive()
    {
        m_ActiveRoot.SetActive(true);
        m_DisActiveRoot.SetActive(false);
    }
    public void OnDisactive()
    {
        m_ActiveRoot.SetActive(false);
        m_DisActiveRoot.SetActive(true);
    }
}
