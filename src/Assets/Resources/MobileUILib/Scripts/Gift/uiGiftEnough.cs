/*
 * Shows the prompt for sending a gift the player already owns and keeps the owned count current.
 * OnInit fills the labels and chains their positions. Update polls CPropManager for the active
 * gift, cast to int as the prop id, and rewrites the count label only when the amount changes.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Task;

public class uiGiftEnough : MonoBehaviour {
    public UILabel m_StartStatic;
    public UILabel m_GiftName;
    public UILabel m_MiddleStatic;
    public UILabel m_UserName;
    public UILabel m_EndStatic;

    public UILabel m_GiftNum;

    private int m_lastOwnedCount;

    void Awake()
    {
        // -1 never equals a real amount, so the first Update always writes the label.
        m_lastOwnedCount = -1;
    }

	// Update is called once per frame
	void Update () {
        int curCount = CPropManager.GetInstance().GetPropAmount((int)CGiftManager.GetInstance().GetActiveGift());
        if (m_lastOwnedCount != curCount)
        {
            m_lastOwnedCount = curCount;
            m_GiftNum.text = curCount.ToString();
        }
	}

    void OnInit()
    {
        enumGift theGift = CGiftManager.GetInstance().GetActiveGift();
        m_UserName.text = CGiftManager.GetInstance().GetTargetName();
        m_GiftName.text = CGiftManager.GetGiftTextName(theGift);
        m_GiftNum.text = CPropManager.GetInstance().GetPropAmount((int)theGift).ToString();
        // Each label starts where the previous one's drawn text ends, so it must be placed after
        // the label before it.
        CMiscHelp.SetObjectPositionX(m_GiftName.gameObject, m_StartStatic.transform.localPosition.x + CFontHelp.GetDrawPixelWidth(m_StartStatic));
        CMiscHelp.SetObjectPositionX(m_MiddleStatic.gameObject, m_GiftName.transform.localPosition.x + CFontHelp.GetDrawPixelWidth(m_GiftName));
        CMiscHelp.SetObjectPositionX(m_UserName.gameObject, m_MiddleStatic.transform.localPosition.x + CFontHelp.GetDrawPixelWidth(m_MiddleStatic));
        CMiscHelp.SetObjectPositionX(m_EndStatic.gameObject, m_UserName.transform.localPosition.x + CFontHelp.GetDrawPixelWidth(m_UserName));
    }
}
