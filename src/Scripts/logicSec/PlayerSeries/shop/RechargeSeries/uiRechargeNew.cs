/*
 * Recharge window with a VIP progress header and a two-column list of recharge units. On show it
 * starts watching property changes in CRechargeManager, fills the VIP header, hides the avatar and
 * fades in each root. The privilege button is hidden in the "waitingRoom" scene. Update rebuilds
 * the list rows on the first frame after show or when CRechargeConfig flags that the unit set
 * changed, and it refreshes the header when the manager asks for it. Hiding stops the watch and
 * fades out every root, with each fade calling OnFadeOutEnd.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Net;

public class uiRechargeNew : MonoBehaviour
{
    public UISprite m_VipLevel;
    public UISprite[] m_BarForeground;
    public UILabel m_MoneyProgress;
    public UILabel m_RechargeDesc;
    public DMListView m_RechargeUnitList;
    public Transform m_previlegeBtn;
    public GameObject[] m_uiRoot;

    /// <summary>
    /// Units per list row, so the row count is the unit count divided by 2, rounded up.
    /// </summary>
    static readonly int s_RowCellCount = 2;
    /// <summary>
    /// Full length of the bar's middle segment, in the units passed to SetObjectScaleX.
    /// </summary>
    static readonly float s_ProgressBarLength = 281f;

    bool m_IsInitialized = false;
    bool s_OldShowRole = new bool();

    private void OnPageShow()
    {
        m_IsInitialized = false;
        // Paired with StopWatchPropertyChange in OnPageHide; the manager's progress-bar flag read
        // in Update is tied to this watch.
        CRechargeManager.GetInstance().StartWatchPropertyChange();
        _InitBaseInfo();

        s_OldShowRole = shopModel.GetInstance().IfAvatarEnable();
        CMiscHelp.SetAvatarVisible(false);

        IHelp.GetEventManager().StopEvent(OnFadeOutEnd);
        for (int i = 0, icnt = m_uiRoot.Length; i < icnt; i++)
        {
            CMiscHelp.PlayUIFadeInAnim(m_uiRoot[i]);
        }
        if(Application.loadedLevelName=="waitingRoom")
        {
            m_previlegeBtn.gameObject.SetActive(false);
        }
        else
        {
            m_previlegeBtn.gameObject.SetActive(true);
        }
    }
    private void OnPageHide()
    {
        CRechargeManager.GetInstance().StopWatchPropertyChange();
        for (int i = 0, icnt = m_uiRoot.Length; i < icnt; i++)
        {
            CMiscHelp.PlayUIFadeOutAnim(m_uiRoot[i], OnFadeOutEnd);
        }
    }
    private void OnBtnClickCallback(GameObject destObj)
    {
        if (null == destObj)
        {
            return;
        }

        switch (destObj.name)
        {
            case "btnPrivilege":
                {
                    // Hides the recharge page directly, without a fade, then switches to the VIP
                    // page.
                    CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly( enumPersonPage.PersonPage_Recharge, false);
                    CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_VIP);
                }
                break;
            case "btnClose":
                {
                    OnPageHide();
                }
                break;
            default:
                break;
        }
    }

    void Awake()
    {
        m_IsInitialized = false;
    }
    void Update()
    {
        if (!m_IsInitialized || CRechargeConfig.IsRechargeUnitChange)
        {
            m_IsInitialized = true;
            CRechargeConfig.IsRechargeUnitChange = false;

            int iCnt = CRechargeConfig.GetEnabledUnitCount();
            // For example, 5 enabled units give ceil(2.5) = 3 rows.
            int imin = Mathf.CeilToInt(iCnt / (float)s_RowCellCount);
            m_RechargeUnitList.SetCount(imin);
            // i steps through the units two at a time while j counts rows, and each row receives
            // units i and i+1. With an odd count, the last row's second argument is index iCnt,
            // whatever GetEnabledUnitByIndex returns for it.
            for (int i = 0, j = 0; i < iCnt; i += s_RowCellCount, j++)
            {
                m_RechargeUnitList.GetChild(j).GetComponent<uiRechargeRow>().SetData(CRechargeConfig.GetEnabledUnitByIndex(i), CRechargeConfig.GetEnabledUnitByIndex(i + 1));
            }
        }

        if (CRechargeManager.GetInstance().IsNeedRefreshProgressbar)
        {
            CRechargeManager.GetInstance().IsNeedRefreshProgressbar = false;
            _InitBaseInfo();
        }
    }
    void _InitBaseInfo()
    {
        int iLevelCur = CVipManager.GetInstance().GetVipLevelFromSvr();
        // The next level is the current level + 1 while the current level is at most
        // MAX_VIP_LEVEL; otherwise it is held at MAX_VIP_LEVEL.
        int iLevelNext = (iLevelCur <= Common.MAX_VIP_LEVEL) ? iLevelCur + 1 : Common.MAX_VIP_LEVEL;

        float fRatioMinSet = CVipConfig.GetLevelRMB(iLevelCur);
        float fRatioMaxSet = CVipConfig.GetLevelRMB(iLevelNext);
        float fRatioCurValue = CVipManager.GetInstance().GetRechargedValueFromSvr();
        // A positive amount for the next level selects the progress display; otherwise the bar is
        // drawn full with the "at end" text.
        if (iLevelNext > 0 && fRatioMaxSet > 0)
        {
            // Progress within the current level, scaled to bar length. For example, with
            // thresholds 100 and 500 and 200 recharged: (200 - 100) / 400 × 281 = 70.25, which
            // rounds to 70.
            float fGap = Mathf.Round((fRatioCurValue - fRatioMinSet) / (fRatioMaxSet - fRatioMinSet) * s_ProgressBarLength);
            // Zero or negative progress clamps to 0.0001, which the fGap > 0.0001 test below
            // treats as empty, hiding the start segment.
            fGap = Mathf.Clamp(fGap, 0.0001f, s_ProgressBarLength);

            m_VipLevel.spriteName = "vip" + iLevelCur;
            m_MoneyProgress.text = fRatioCurValue + "/" + fRatioMaxSet;

            // Below 5 only the start segment may show, and the middle segment is not stretched.
            if (fGap < 5)
            {
                m_BarForeground[0].gameObject.SetActive(fGap > 0.0001f);
                m_BarForeground[1].gameObject.SetActive(false);
                m_BarForeground[2].gameObject.SetActive(false);
            }
            else
            {
                m_BarForeground[0].gameObject.SetActive(true);
                m_BarForeground[1].gameObject.SetActive(true);
				m_BarForeground[2].gameObject.SetActive(false);
                // Within 20 of the end, the end cap appears and the middle snaps to full length;
                // for example, 265 exceeds 261 and becomes 281.
                if (fGap > s_ProgressBarLength-20f)
                {
                    m_BarForeground[2].gameObject.SetActive(true);
                    fGap = s_ProgressBarLength;
                }
                CMiscHelp.SetObjectScaleX(m_BarForeground[1].gameObject, fGap);
            }

            // Amount still needed for the next level, formatted into the description with that
            // level's colour and number.
            float fOffset = (fRatioMaxSet - fRatioCurValue);
            // Level 0 or below uses a separate text key.
            string desc = CTextHelp.GetInstance().GetText((iLevelCur <= 0) ? "vip_recharge_progress_desc_non" : "vip_recharge_progress_desc");
            desc = string.Format(desc, CMiscHelp.ToMoneyFormat(fOffset.ToString()), ColorMap.GetColorValue("VIP" + iLevelNext), iLevelNext.ToString());
            m_RechargeDesc.text = desc;
        }
        else
        {
            m_MoneyProgress.gameObject.SetActive(false);
            m_VipLevel.spriteName = "vip" + iLevelCur;
            CMiscHelp.SetObjectScaleX(m_BarForeground[1].gameObject, s_ProgressBarLength);
            m_BarForeground[0].gameObject.SetActive(true);
            m_BarForeground[1].gameObject.SetActive(true);
            m_BarForeground[2].gameObject.SetActive(true);
            m_RechargeDesc.text = string.Format(CTextHelp.GetInstance().GetText("vip_recharge_progress_desc_at_end"), ColorMap.GetColorValue("VIP" + iLevelCur), iLevelCur);
        }
    }

    private void OnFadeOutEnd(bool firstCall, float fTimeDelta, int userData)
    {
        CDelayWndDescription description = CDelayBindWndCtrl.GetInstance().GetDescription(CDelayBindWndCtrl.GetInstance().GetActivePage());
        if (null != description && s_OldShowRole != description.m_bShow3DModel)
        {
            s_OldShowRole = description.m_bShow3DModel;
        }
        CMiscHelp.SetAvatarVisible(s_OldShowRole);
        CMiscHelp.SetActive(gameObject, false);
    }
}
