/*
 * Shows a double-reward activity page. When the activity manager reports fresh data for the
 * current activity, OnFreshPage walks each award entry, marks its item slot through SetPageInfo
 * and builds the weekday text. Update then counts the remaining time down by one for every minute
 * of play time. Award types act as bit flags (1 experience, 2 gold, 3 both) that are ORed into
 * m_reward_type and choose the countdown text. The remaining time is kept in minutes, and -1 means
 * no countdown is running.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Logic;
using ZaldaDor;
using ZaldaDor.Framework.Misc;

public class uiDoubleAward : uiActivityPage
{
    /// <summary>
    /// Item slots indexed by award type minus one, so type 1 uses slot 0 and type 2 uses slot 1;
    /// each slot needs children named lightBG, bg, pic and time.
    /// </summary>
    public Transform[] m_award_items;

    public UILabel m_total_left_time;

    public UILabel m_total_desc;

    public UILabel m_TimeTwoLabel;

    /// <summary>
    /// Remaining time in minutes: a positive value runs the countdown, 0 switches the label to the
    /// not-open text, and -1 means idle.
    /// </summary>
    private long m_left_time;

    /// <summary>
    /// Frame time not yet turned into a whole minute; the remainder carries over between frames.
    /// </summary>
    private float m_elapsed_seconds;

    /// <summary>
    /// Bit flags of every award type seen, built with OR in OnFreshPage.
    /// </summary>
    private int m_reward_type;

    private const int TIME_DELTA = 60; // 1 point means 60 seconds.
    private const int SECOND_TO_MSECOND = 1000;// Convert second to millisecond
    private const int MINUTE_TO_MSECOND = 60000; // Convert minute to millisecond
    private const int HOUR_TO_MSECOND = 3600000; // Convert hour to millisecond

    /// <summary>
    /// The values double as bit flags: Max equals EXP | Gold, meaning both rewards are active.
    /// </summary>
    private enum enumDoubleType
    {
        DoubleType_EXP = 1,

        DoubleType_Gold = 2,
        DoubleType_Max = 3,
    }

    private void Awake()
    {
        m_total_desc.text = string.Empty;
        m_total_left_time.text = string.Empty;
        // Starts idle so Update shows no countdown before data arrives.
        m_left_time = -1;
        m_reward_type = 0;
        m_TimeTwoLabel.text = CTextHelp.GetInstance().GetText("DoubleExp_TimeTwoLabel");
    }
    void Start()
    {

    }
	
    void Update()
    {
        IActivityDetail activityInfo = CActivityManager.CurrentActivityDetail;
        if (null == activityInfo)
            return;


        // Refreshes only once per data update, because OnFreshPage clears the new tag.
        if (activityInfo.IsNewUpdate() && activityInfo.IsDataReady())
        {
            OnFreshPage(activityInfo);
        }
        if(m_left_time > 0)
        {
            // Whole minutes are taken off and the remainder is kept: 130 s gathered takes off 2
            // and leaves 10 s.
            m_elapsed_seconds += Time.deltaTime;
            m_left_time -= (long)(m_elapsed_seconds / TIME_DELTA);
            m_elapsed_seconds %= TIME_DELTA;
            // 将总分钟数，转换为小时和分钟
            string format_string = string.Empty;
            // Chooses the text by flags; an unknown combination zeroes the time, so the block
            // below replaces the label with the not-open text.
            if (m_reward_type == (int)enumDoubleType.DoubleType_Max)
                format_string = "double_reward_all_type";
            else if((m_reward_type & (int)enumDoubleType.DoubleType_EXP) == (int)enumDoubleType.DoubleType_EXP)
                format_string = "double_reward_exp_type";
            else if ((m_reward_type & (int)enumDoubleType.DoubleType_Gold) == (int)enumDoubleType.DoubleType_Gold)
                format_string = "double_reward_gold_type";
            else
                m_left_time = 0;

            format_string = CTextHelp.GetInstance().GetText(format_string);
            // Splits the minutes into hours and minutes: 125 left gives 2 and 5.
            m_total_left_time.text = string.Format(format_string, m_left_time / 60, m_left_time % 60);
        }
        // Reached either by counting down to zero or through an unknown type; the label switches
        // once and the time goes back to idle.
        if(m_left_time == 0)
        {
            m_left_time = -1;
            m_total_left_time.text = CTextHelp.GetInstance().GetText("doubleActivityNotOpen");
        }
    }

    protected override void OnInitialPage()
    {
        // Only requests the detail; Update renders it once IsDataReady reports true.
        CActivityManager.GetInstance().RequestActivityDetail(CActivityManager.CurrentActivityID);
    }

    protected override void OnReleasePage()
    {

    }

    protected void OnFreshPage(IActivityDetail activityInfo)
    {
        // Direct cast, so this page expects the current activity to be a CActivityDoubleAward.
        CActivityDoubleAward activity = (CActivityDoubleAward)activityInfo;
        activity.SetNewTag(false);
        Dictionary<int, CActivityDoubleAward.DoubleAwardInfo> awardDic = activity.GetAwardInfo();
        if (null == awardDic)
            return;

        bool IsValidTime = false;
        Dictionary<int, CActivityDoubleAward.DoubleAwardInfo>.Enumerator itr = awardDic.GetEnumerator();
        while (itr.MoveNext())
        {
            int award_type = itr.Current.Value._activity_type;
            m_reward_type |= award_type;
            int award_state = itr.Current.Value._activity_state;
            // Each entry overwrites the remaining time, so the value from the last entry
            // enumerated is the one counted down.
            m_left_time = itr.Current.Value._remain_time;
            List<CActivityDoubleAward.ValidTimeSection> valid_time = itr.Current.Value._valid_time;
            // Parses as (IsValidTime || Count != 0) ? true : false, so it stays true once any
            // entry has time sections.
            IsValidTime = IsValidTime || valid_time.Count != 0 ? true:false;
            SetPageInfo(award_type, award_state, valid_time);
        }
        if (m_left_time == 0)
        {
            m_left_time = -1;
            m_total_left_time.text = CTextHelp.GetInstance().GetText("doubleActivityNotOpen");
        }

        if(IsValidTime)
        {
            // 双倍活动得有两个阶段方能有这段话
            m_total_desc.gameObject.SetActive(true);
            int[] valid_day = activity.GetAwardValidDay();
            string format = CTextHelp.GetInstance().GetText("double_weekday_desc");
            string extend_info = string.Empty;
            bool appendAll = true;
            // valid_day holds one flag per weekday at indexes 0 to 6; a 1 adds that day's
            // localized name.
            for (int index = 0; index < 7; index++)
            {
                if (valid_day[index] == 1)
                    extend_info += CTextHelp.GetInstance().GetText("double_weekday_" + index);
                else
                    appendAll = false;
            }
            // If all seven days are set, the every-day text is used; if none are set, the
            // description keeps its previous text.
            if (appendAll)
            {
                format = CTextHelp.GetInstance().GetText("double_weekday_desc_erveryday");
                m_total_desc.text = format;
            }
            else if(!string.IsNullOrEmpty(extend_info))
            {
                format = string.Format(format, extend_info);
                m_total_desc.text = format;
            }
        }
        else
        {
            // 如果双倍时间为空则隐藏提示语句
            m_total_desc.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns false when the type is outside 1..2, when a slot child is missing, or when the type
    /// has no time sections; in the last case the slot is dimmed and shows the none text.
    /// </summary>
    private bool SetPageInfo(int award_type, int award_state, List<CActivityDoubleAward.ValidTimeSection> valid_time_sections)
    {
        // 判断一下是否合法
        if ((int)enumDoubleType.DoubleType_EXP > award_type || (int)enumDoubleType.DoubleType_Max <= award_type)
        {
            return false;
        }

        Transform light = m_award_items[award_type - 1].FindChild("lightBG");
        Transform bg = m_award_items[award_type - 1].FindChild("bg");
        Transform pic = m_award_items[award_type - 1].FindChild("pic");
        Transform time = m_award_items[award_type - 1].FindChild("time");
        if(light == null || bg == null || pic == null || time == null)
        {
            return false;
        }
        // 如果是特奖，显示特奖光圈
        light.gameObject.SetActive(award_state == 1 ? true : false);
        // 显示双倍时间
        if (valid_time_sections.Count != 0)
        {
            bg.GetComponent<UISprite>().color = new Color(255, 255, 255, 255);
            pic.GetComponent<UISprite>().color = new Color(255, 255, 255, 255);
            string time_string = string.Empty;
            // One line per section, with the begin and end times trimmed to hours and minutes.
            for (int index = 0; index < valid_time_sections.Count; index++)
            {
                time_string += GetFormatTime(valid_time_sections[index]._begin_time) + " - " + GetFormatTime(valid_time_sections[index]._end_time) + "\n";
            }
            time.GetComponent<UILabel>().text = time_string;
        }
        else
        {
            light.gameObject.SetActive(false);
            bg.GetComponent<UISprite>().color = new Color(255, 255, 255, 100);
            pic.GetComponent<UISprite>().color = new Color(255, 255, 255, 100);
            time.GetComponent<UILabel>().text = CTextHelp.GetInstance().GetText("double_weekday_none");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Expects a date part and a time part separated by one space, with hours, minutes and seconds
    /// in the time part, so "X 08:30:00" gives "08:30". Any other shape gives null, which adds
    /// nothing when concatenated.
    /// </summary>
    private string GetFormatTime(string str)
    {
        string[] datetime = str.Split(' ');
        if(datetime.Length == 2)
        {
            string[] time = datetime[1].Split(':');
            if(time.Length == 3)
            {
                return time[0] + ":" + time[1];
            }
        }
        return null;
    }

}
