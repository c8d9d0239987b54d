/*
 * Runs the first-recharge reward panel. Awake looks up its child widgets by path. Update polls the
 * activity manager each frame, refreshes the reward units and button when new data arrives, and
 * keeps either a countdown or the NPC visible. The main role's IsRecharge net property tells
 * whether the player has recharged, and it decides both the button sprite and what Update shows.
 * The button's sprite name doubles as its state, and OnClickAccept reads it back to choose between
 * claiming the reward and opening the recharge page.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;

public class uiFstRechargeAward : MonoBehaviour
{
    private GameObject m_uiRoot;
    private UISprite m_uiBtn;
    private UILabel m_MinLabel;
    private UILabel m_SecLabel;
    private uiAwardUnit[] m_AwardRoot;
    private Transform m_Timer;
    private Transform m_NPC;
    /// <summary>
    /// Number of reward units; field initializers run before Awake, which sizes m_AwardRoot from
    /// this value.
    /// </summary>
    private int m_GiftCount = 3;
    /// <summary>
    /// Frame time gathered toward the next whole second.
    /// </summary>
    private float m_left_second;
    /// <summary>
    /// Whole seconds counted since the page was shown; they are subtracted from the server's
    /// remaining time.
    /// </summary>
    private int m_secondLast;

    private void Awake()
    {
        m_left_second = 0;
        m_secondLast = 0;
        m_AwardRoot = new uiAwardUnit[m_GiftCount];
        initUI();
    }

    private void initUI()
    {
        // Each lookup is optional and a missing path leaves its field null; any exception is
        // swallowed, leaving the fields after it unset.
        try
        {
            if (transform.FindChild("uiRootMin/root") != null)
            {
                m_uiRoot = transform.FindChild("uiRootMin/root").gameObject;
            }
            if (transform.FindChild("uiRootMin/root/bg3new") != null)
            {
                m_uiBtn = transform.FindChild("uiRootMin/root/bg3new").GetComponent<UISprite>();
            }

            if (transform.FindChild("uiRootMin/root/bg2/DH/countDownRoot/countMin") != null)
            {
                m_MinLabel = transform.FindChild("uiRootMin/root/bg2/DH/countDownRoot/countMin").GetComponent<UILabel>();
            }

            if (transform.FindChild("uiRootMin/root/bg2/DH/countDownRoot/countSec") != null)
            {
                m_SecLabel = transform.FindChild("uiRootMin/root/bg2/DH/countDownRoot/countSec").GetComponent<UILabel>();
            }

            if (transform.FindChild("uiRootMin/root/baoxiang/baoxiang") != null)
            {
                m_AwardRoot[0] = transform.FindChild("uiRootMin/root/baoxiang/baoxiang").GetComponent<uiAwardUnit>();
            }
            if (transform.FindChild("uiRootMin/root/baoxiang/baoxiang1") != null)
            {
                m_AwardRoot[1] = transform.FindChild("uiRootMin/root/baoxiang/baoxiang1").GetComponent<uiAwardUnit>();
            }
            if (transform.FindChild("uiRootMin/root/baoxiang/baoxiang2") != null)
            {
                m_AwardRoot[2] = transform.FindChild("uiRootMin/root/baoxiang/baoxiang2").GetComponent<uiAwardUnit>();
            }
            if (transform.FindChild("uiRootMin/root/bg2") != null)
            {
                m_Timer = transform.Find("uiRootMin/root/bg2");
            }
            if (transform.FindChild("uiRootMin/root/NPC") != null)
            {
                m_NPC = transform.FindChild("uiRootMin/root/NPC");
            }
        }
        catch
        {
        }
    }

    private void Update()
    {
        CActivityFstRechargeAward lotteryActivity = CActivityManager.GetInstance().GetActivityDetail(ActivityId()) as CActivityFstRechargeAward;
        if (lotteryActivity == null)
        {
            return;
        }
        if (lotteryActivity.IsNewUpdate() && lotteryActivity.IsDataReady())
        {
            lotteryActivity.SetNewTag(false);
            OnFreshPage(lotteryActivity);
        }

        // Once the player has recharged, the countdown is replaced by dashes, and the NPC shows
        // only while the hourly reward state is 0.
        if (IHelp.GetMainRole().GetNetProperty().GetFloat("IsRecharge", 0f) > 0)
        {
            if (m_MinLabel != null)
                m_MinLabel.text = "-";
            if (m_SecLabel != null)
                m_SecLabel.text = "-";
            if (lotteryActivity.GetHourRechargeState() == 0)//可领取
            {
                ShowLeft(true);
            }
            else
            {
                ShowLeft(false);
            }
        }
        else
        {
            // Local countdown: the server's remaining seconds minus the whole seconds that have
            // passed here.
            m_left_second += Time.deltaTime;
            long leftSecond = lotteryActivity.GetRemainSecond();
            if (leftSecond > 0)
            {
                // When more than a second has gathered, the count goes up by one and any time
                // beyond that second is dropped.
                if (m_left_second > 1)
                {
                    m_secondLast++;
                    m_left_second = 0;
                }
                // Once the local count passes the server value, the NPC replaces the timer and the
                // labels show the unreduced server value.
                if (leftSecond < m_secondLast)
                {
                    ShowLeft(true);
                }
                else
                {
                    ShowLeft(false);
                    leftSecond -= m_secondLast;
                }
            }
            else
            {
                ShowLeft(true);
            }
            // The labels show minutes and seconds: 125 seconds left gives "02" and "05".
            long hour = leftSecond / 60;
            long min = leftSecond % 60;
            if (m_MinLabel != null)
            {
                m_MinLabel.text = AddZero(hour);
            }
            if (m_SecLabel != null)
            {
                m_SecLabel.text = AddZero(min);
            }
        }
    }

    /// <summary>
    /// Pads single digits to two characters, so 7 becomes "07"; values of 10 and above are
    /// unchanged.
    /// </summary>
    private string AddZero(long time)
    {
        if (time < 10)
        {
            return "0" + time.ToString();
        }
        return time.ToString();
    }

    /// <summary>
    /// true shows the NPC and hides the timer; false does the reverse.
    /// </summary>
    private void ShowLeft(bool isNpc)
    {
        CMiscHelp.SetActive(m_Timer, !isNpc);
        CMiscHelp.SetActive(m_NPC, isNpc);
    }
	
    public enumActivity ActivityId()
    {
        return enumActivity.Activity_FstRechargeAward;
    }

    /// <summary>
    /// 页面显示时调用
    /// </summary>
    public void OnPageShow()
    {
        CMiscHelp.SetAvatarVisible(false);
        CActivityManager.GetInstance().RequestActivityDetail(ActivityId());

        // 添加页面淡入动画
        CMiscHelp.PlayUIFadeInAnim(m_uiRoot);

        // Restarts the local count so the countdown is measured from the newly requested data.
        m_left_second = 0;
        m_secondLast = 0;
    }

    /// <summary>
    /// 页面隐藏淡出时调用
    /// </summary>
    private void OnPageHide()
    {
        CMiscHelp.PlayUIFadeOutAnim(m_uiRoot, enumPersonPage.PersonPage_FstRecharge);
    }

    /// <summary>
    /// Fills the reward units by index and picks the button sprite, which OnClickAccept later reads
    /// as the button's state.
    /// </summary>
    private void OnFreshPage(IActivityDetail activityInfo)
    {
        CActivityFstRechargeAward fstRechargeAward = activityInfo as CActivityFstRechargeAward;
        if (fstRechargeAward == null)
        {
            return;
        }

        for (int i = 0; i < m_AwardRoot.Length; i++)
        {
            if (m_AwardRoot[i] == null)
                continue;
            // Slots whose lookup failed in initUI are skipped.
            m_AwardRoot[i].SetData(fstRechargeAward.GetAwardByIndex(i));
        }

        if (m_uiBtn == null)
        {
            return;
        }

        if (IHelp.GetMainRole().GetNetProperty().GetFloat("IsRecharge", 0f) > 0)
        {
            // State 1 hides the button and clears its sprite, so a click matches neither branch of
            // OnClickAccept.
            if(fstRechargeAward.GetState() == 1)
            {
                m_uiBtn.spriteName = "";
                m_uiBtn.gameObject.SetActive(false);
            }
            else
            {
                m_uiBtn.spriteName = "getbutton";
            }
        }
        else
        {
            m_uiBtn.spriteName = "wingifBtn";
        }
    }

    /// <summary>
    /// Acts on the sprite name set in OnFreshPage: "getbutton" claims the reward and hides the
    /// button, and "wingifBtn" leads to the recharge page.
    /// </summary>
    private void OnClickAccept()
    {
        if(m_uiBtn == null)
        {
            return;
        }
        if (m_uiBtn.spriteName == "getbutton")
        {
            CActivityManager.GetInstance().AcceptAward(ActivityId());
            m_uiBtn.gameObject.SetActive(false);
        }
        else if (m_uiBtn.spriteName == "wingifBtn")
        {
            // Returns without change if page switching or getting diamonds is not allowed right
            // now; the statistic is counted only when both checks pass.
            if (!CDelayBindWndCtrl.GetInstance().IsEnableChangePage)
                return;

            if (!CurrencyGetManager.CanDo(enumCurrencyType.DIAMOND))
                return;

            CInputStatistics.Increase(SIT.AddDiamond);

            CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_Recharge, true);
        }
    }
    private void OnClickToMainPage()
    {
        Camera cmr = CRoot.GetInstance().GetCamera().GetUICamera();

        // DontRequireReceiver keeps SendMessage from logging an error when nothing on the camera
        // object handles Return2MainPage.
        if (null != cmr)
            cmr.gameObject.SendMessage("Return2MainPage", SendMessageOptions.DontRequireReceiver);

    }
}
