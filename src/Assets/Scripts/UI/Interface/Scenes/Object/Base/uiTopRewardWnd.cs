/*
 * Window listing the reward rows for the current top-list type. Update notices when
 * CTopListItemManager's type changes, rebuilds the list through SetRewardContent once
 * CTopRewardManager reports its data ready, and refreshes the title and week text every frame.
 * Resetting _current_rank_type to the max enum value in OnEnable or ClearAll makes the next Update
 * treat the type as changed.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiTopRewardWnd : MonoBehaviour {
    public DMListView m_RewardList;             //奖励列表
    public UILabel    m_RewardTitle;            //奖励的标题
    public UILabel    m_RewardWeekContent;

    //排名类型
    private enumTopListType _current_rank_type    = enumTopListType.enumTaskType_Max;
    private bool            _reward_content_set   = false;

	// Use this for initialization
	void Start () {
        _current_rank_type = enumTopListType.enumTaskType_Max;
        // Starts with three list entries before any reward data is applied.
        m_RewardList.SetCount(3);
	}

    // Update is called once per frame
    void Update () {
        if(_current_rank_type != CTopListItemManager.GetInstance().TopListType)
        {
            _current_rank_type     =  CTopListItemManager.GetInstance().TopListType;
            _reward_content_set    =  false;
        }
        // Content is built once per type change, and only after reward data is ready.
        if(!_reward_content_set && CTopRewardManager.GetInstance().IsRewardsDataReady)
        {
            SetRewardContent()  ;
            _reward_content_set    =  true;
        }
        SetRewardTitle()   ;
	}

    void OnEnable()
    {
        _current_rank_type = enumTopListType.enumTaskType_Max;
       
    }

    // 关闭，清除所有资源
    void OnDisable()
    {
        ClearAll();
    }
    //
    // 设置内容
    //
    void SetRewardContent()
    {
        int   resultAmount  = CTopRewardManager.GetInstance().GetTotalRewardsCount((int)_current_rank_type);
        if(resultAmount == 0)
        {
            m_RewardList.gameObject.SetActive(false);
            return ;
        }
        else
        {
            m_RewardList.gameObject.SetActive(true)  ;
        }
        m_RewardList.SetCount(resultAmount)          ;

        // Each row index is passed as the grade to uiTopRewardItem.SetItem.
        for(int i=0 ;i<resultAmount ;i++)
        {
            m_RewardList.GetChild(i).GetComponent<uiTopRewardItem>().SetItem((int)_current_rank_type, i);
        }
    }

    //
    // 设置奖励信息
    //

    void SetRewardTitle()
    {
        // Both texts are looked up by rank type in uiTopNoRewardWnd's key arrays.
        m_RewardTitle.text     = CTextHelp.GetInstance().GetText(uiTopNoRewardWnd.reward_info_title[(int)_current_rank_type]);
        m_RewardWeekContent.text = CTextHelp.GetInstance().GetText(uiTopNoRewardWnd.reward_info_content[(int)_current_rank_type]);
    }

    public void ClearAll()
    {
        m_RewardTitle.text = string.Empty        ;
        m_RewardList.DeleteAll()                 ;
        // The max value marks the type as unknown, so the next Update rebuilds the content.
        _current_rank_type = enumTopListType.enumTaskType_Max;
    } 

}
