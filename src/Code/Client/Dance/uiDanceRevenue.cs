/*
 * Fills the experience and gold lines of the round's revenue panel from the beat-key manager's
 * RevenueDetail and shows the bonus flag icons that apply. Awake records the authored local
 * positions of the flag icons. SetData toggles each flag from its detail field, then repacks the
 * visible ones into those recorded slots in order, so shown flags sit side by side without gaps.
 * When a bonus amount is zero or less, the bonus text is blank and every flag of that line is
 * hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.Misc;

public class uiDanceRevenue : MonoBehaviour {
    public Transform m_ExpRoot = null;
    public UILabel m_ExpValue = null;
    public Transform[] m_ExpFlagList = null;
    /// <summary>
    /// Slot positions in flag order with null entries skipped, so slot i is the authored position
    /// of the i-th non-null flag.
    /// </summary>
    List<Vector3> m_OrginalPosExpFlag = new List<Vector3>();

    public Transform m_GoldRoot = null;
    public UILabel m_GoldValue = null;
    public Transform[] m_GoldFlagList = null;
    List<Vector3> m_OrginalPosGoldFlag = new List<Vector3>();

    void Awake() 
    {
        for (int i = 0, icnt = m_ExpFlagList.Length; i < icnt; ++ i )
        {
            if (null == m_ExpFlagList[i])
            {
                continue;
            }

            m_OrginalPosExpFlag.Add(m_ExpFlagList[i].localPosition);
        }

        for (int i = 0, icnt = m_GoldFlagList.Length; i < icnt; ++ i )
        {
            if (null == m_GoldFlagList[i])
            {
                continue;
            }

            m_OrginalPosGoldFlag.Add(m_GoldFlagList[i].localPosition);
        }
    }

    public void SetData()
    {
        int ExpBase = ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.ExpBase;
        int ExpAdd = ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.ExpAdd;
        // The format text receives "+base" and "+bonus" as its two arguments; a base of 120 and a
        // bonus of 30 pass "+120" and "+30".
        if( ExpAdd > 0)
        {
            m_ExpValue.text = string.Format(CTextHelp.GetInstance().GetText("pvp_result_exp_value"),
                                "+" + ExpBase, "+" + ExpAdd);

            // Flag slots in order are first win, double, VIP, lover and member, and a field counts
            // only when it equals exactly 1.
            _SetVisible(m_ExpFlagList, 0, 1 == ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.ExpFirstWinFlag);
            _SetVisible(m_ExpFlagList, 1, 1 == ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.ExpDoubleFlag);
            _SetVisible(m_ExpFlagList, 2, 1 == ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.ExpVipFlag);
            _SetVisible(m_ExpFlagList, 3, 1 == ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.ExpLoverFlag);
            _SetVisible(m_ExpFlagList, 4, 1 == ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.ExpMemberFlag);
            // Must run after the flags are toggled, because repacking reads their current active
            // state.
            _AdjustIconPosition(m_ExpFlagList, m_OrginalPosExpFlag);
        }
        else
        {
            m_ExpValue.text = string.Format(CTextHelp.GetInstance().GetText("pvp_result_exp_value"),
                                "+" + ExpBase, string.Empty);

            for (int i=0,icnt = m_ExpFlagList.Length;i<icnt; ++ i)
            {
                CMiscHelp.SetActive(m_ExpFlagList[i], false);
            }
        }

        int GoldBase = ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.GoldBase;
        int GoldAdd = ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.GoldAdd;
        if (GoldAdd > 0)
        {
            m_GoldValue.text = string.Format(CTextHelp.GetInstance().GetText("pvp_result_gold_value"),
                                "+" + GoldBase, "+" + GoldAdd);

            _SetVisible(m_GoldFlagList, 0, 1 == ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.GoldFirstWinFlag);
            _SetVisible(m_GoldFlagList, 1, 1 == ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.GoldDoubleFlag);
            _SetVisible(m_GoldFlagList, 2, 1 == ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.GoldVipFlag);
            _SetVisible(m_GoldFlagList, 3, 1 == ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.GoldLoverFlag);
            _SetVisible(m_GoldFlagList, 4, 1 == ZaldaDor.IHelp.GetBeatKeyManager().RevenueDetail.GoldMemberFlag);
            _AdjustIconPosition(m_GoldFlagList, m_OrginalPosGoldFlag);
        }
        else
        {
            m_GoldValue.text = string.Format(CTextHelp.GetInstance().GetText("pvp_result_gold_value"),
                                "+" + GoldBase, string.Empty);

            for (int i=0,icnt = m_GoldFlagList.Length;i<icnt; ++ i)
            {
                CMiscHelp.SetActive(m_GoldFlagList[i], false);
            }
        }
    }

    /// <summary>
    /// Null arrays, out-of-range indices and null entries are ignored, so a panel with fewer than
    /// five flags still works.
    /// </summary>
    void _SetVisible(Transform[] destIconSet, int index, bool bShow)
    {
        if (destIconSet == null)
        {
            return;
        }

        int iCount = destIconSet.Length;

        if (index < 0 || index >= iCount)
        {
            return;
        }

        if (null != destIconSet[index])
        {
            destIconSet[index].gameObject.SetActive(bShow);
        }
    }

    /// <summary>
    /// Walks the icons in array order, collects the active ones and moves the n-th active icon to
    /// the n-th recorded slot. With flags 1 and 3 shown, flag 1 takes slot 0 and flag 3 takes slot
    /// 1, and inactive icons keep their positions. activeInHierarchy also depends on parents, so if
    /// the panel itself is inactive nothing is counted or moved.
    /// </summary>
    void _AdjustIconPosition(Transform[] destIcon, List<Vector3> destPos)
    {
        List<Transform> showList = new List<Transform>(destIcon.Length);

        int iShowCount = 0;
        for (int i=0, icnt = destIcon.Length;i<icnt; ++ i)
        {
            if (null == destIcon[i])
            {
                continue;
            }

            if (destIcon[i].gameObject.activeInHierarchy)
            {
                ++ iShowCount;
                showList.Add(destIcon[i]);
            }
        }

        for (int i=0; i < iShowCount; ++ i)
        {
            showList[i].localPosition = destPos[i];
        }
    }
}
