/*
 * Shows the title and description text for the ranking type selected in
 * CTopListItemManager.TopListType, polling in Update and rewriting both labels only when that type
 * changes.
 */
using UnityEngine;

using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiTopNoRewardWnd : MonoBehaviour {
    /// <summary>
    /// Text keys indexed by (int)enumTopListType, as reward_info_content is, so both arrays must
    /// follow the enum's order.
    /// </summary>
    public static string[] reward_info_title = new string[] {
		 "level_rank_title" 
		,"fashion_rank_title" 
		,"charm_rank_title" 
		,"music_rank_title"
		,"money_rank_title" 
		,"score_rank_title" 
		,"win_rank_title"
		,"fans_rank_title" 
		,"guild_rank_title" };

    public static string[] reward_info_content = new string[] {
         "level_rank_info" 
        ,"fashion_rank_info" 
        ,"charm_rank_info" 
        ,"music_rank_info"
        ,"money_rank_info" 
        ,"score_rank_info" 
        ,"win_rank_info"
        ,"fans_rank_info" 
        ,"guild_rank_info"
    };

    public UILabel m_RewardTitle;
    public UILabel m_RewardContent;

    private enumTopListType _current_rank_type;

	// Use this for initialization
	void Start () {
        _current_rank_type = enumTopListType.enumTaskType_Max;
	}

    void Update()
    {
        if (_current_rank_type != CTopListItemManager.GetInstance().TopListType)
        {
            _current_rank_type = CTopListItemManager.GetInstance().TopListType;
            SetRewardContent();
        }
    }

    void OnEnable()
    {
        // Resetting to the enumTaskType_Max sentinel on enable and disable makes the first Update
        // after showing rewrite the labels even if the type is unchanged.
        _current_rank_type = enumTopListType.enumTaskType_Max;
    }

    void OnDisable()
    {
        _current_rank_type = enumTopListType.enumTaskType_Max;
    }

    void SetRewardContent()
    {
        m_RewardTitle.text = CTextHelp.GetInstance().GetText(reward_info_title[(int)_current_rank_type]);
        m_RewardContent.text = CTextHelp.GetInstance().GetText(reward_info_content[(int)_current_rank_type]);
    }
}
