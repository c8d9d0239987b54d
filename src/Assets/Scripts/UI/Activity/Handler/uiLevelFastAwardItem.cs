/*
 * A single reward cell for the fast-levelling activity. SetData looks up the activity's reward at
 * the given index and hides the cell if the reward or its first item is missing. Otherwise it
 * picks which button child to show from the claimed and claimable flags, dims the count label for
 * anything not claimable, and starts loading the first item's icon. Update keeps retrying the icon
 * load until it succeeds. A button click reports the stored index through the registered callback,
 * and ClearData resets the cell and hides it.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

/// <summary>
/// 新手活动：快速冲级，奖励项的控制脚本
/// </summary>
public class uiLevelFastAwardItem : MonoBehaviour 
{
    /// <summary>
    /// 领取奖励按钮，传入的第一个为显示领取按钮，第二个个为显示文本按钮
    /// </summary>
    public Transform[] m_accept_btn;

    /// <summary>
    /// 奖励数量
    /// </summary>
    public UILabel m_award_count;

    /// <summary>
    /// 奖励图标
    /// </summary>
    public UITexture m_award_icon;

    /// <summary>
    /// 注册领取奖励回调
    /// </summary>
    private AcceptAwardHandle m_accept_award_handle;

    /// <summary>
    /// 奖励图标是否加载完成
    /// </summary>
    private bool m_is_icon_ready = true;

    /// <summary>
    /// 奖励物品ID
    /// </summary>
    private int m_award_config_id = -1;

    /// <summary>
    /// 当前的奖励索引
    /// </summary>
    private int m_award_index = -1;
    /// <summary>
    /// 道具图标的原本缩放
    /// </summary>
    private Vector3 m_icon_local_scale = Vector3.zero;    

    void Start()
    {
        
    }

    void Update()
    {
        // SetTextureIcon's result is stored here, so while it stays false the same icon path and
        // the original scale are retried every frame until the load reports success.
        if (!m_is_icon_ready) 
        {
            m_is_icon_ready = CMiscHelp.SetTextureIcon(m_award_icon, CShopManager.GetIconPath(m_award_config_id), m_icon_local_scale);
        }
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="award_index">奖励索引</param>
    /// <param name="accept_award_handle">点击领取的回调</param>
    public void SetData(int award_index, AcceptAwardHandle accept_award_handle)
    {
        //获取快速冲级活动对象
        CLevelFastActivity level_fast_activity = (CLevelFastActivity)CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_UpgradeLevelNew);

        //如果对象为空，则隐藏并退出
        if (level_fast_activity == null)
        {
            this.gameObject.SetActive(false);
            return;
        }

        //根据传入的索引获取当前按钮对应的奖励数据模型
        CLevelFastActivity.LevelAward level_award = level_fast_activity.GetLevelAwardByIndex(award_index);

        //判断关键数据获取是否成功，如果为空则隐藏并退出
        if (level_award == null || level_award.m_award_array == null 
            || level_award.m_award_array.Length == 0 || level_award.m_award_array[0] == null)
        {
            this.gameObject.SetActive(false);
            return;
        }

        //显示
        this.gameObject.SetActive(true);

        //分场景显示
        if (level_award.m_is_accepted)
        {
            // Child 1 is shown for a claimed reward, child 0 for a claimable one and child 2 for a
            // locked one; with only the two children the field describes, index 2 matches none, so
            // every button is hidden.
            SetVision(1);
        }
        else if (level_award.m_is_enable_accept)
        {
            SetVision(0);
        }
        else
        {
            SetVision(2);
        }

        //根据是否领取奖励来显示
        float alpha = level_award.m_is_enable_accept && !level_award.m_is_accepted ? 1 : 0.1f;

        //读取第一个奖励项
        CAwardItem award_item = level_award.m_award_array[0];

        //刷新奖励数量
        m_award_count.text = "X" + award_item.Amount;
        m_award_count.alpha = alpha;

        //获取物品ID更新图标
        m_award_config_id = award_item.ConfigId;
        // The icon's scale is captured only on the first call, so later calls pass that first
        // scale and not whatever the transform holds by then.
        if (Vector3.zero == m_icon_local_scale)
            m_icon_local_scale = m_award_icon.transform.localScale;
        m_is_icon_ready = CMiscHelp.SetTextureIcon(m_award_icon, CShopManager.GetIconPath(m_award_config_id), m_icon_local_scale);

        //记录基本信息
        m_award_index = award_index;
        m_accept_award_handle = accept_award_handle;
    }

    /// <summary>
    /// 设置按钮显示
    /// </summary>
    /// <param name="index">按钮索引</param>
    public void SetVision(int index)
    {
        // Only the child whose position equals index is activated and all others are hidden; an
        // index outside the array hides them all.
        for(int i = 0; i < m_accept_btn.Length; i++)
        {
            if(i == index)
            {
                m_accept_btn[i].gameObject.SetActive(true);
            }
            else
            {
                m_accept_btn[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 清空数据
    /// </summary>
    public void ClearData()
    {
        // Marking the icon as ready stops Update from retrying a load for a cell that no longer
        // holds data.
        m_is_icon_ready = true;
        m_award_index = -1;
        m_award_config_id = -1;
        m_accept_award_handle = null;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 按钮的接口，用于领取奖励
    /// </summary>
    private void OnAcceptAward()
    {
        // After ClearData the handle is null, so a click on a cleared cell does nothing.
        if(m_accept_award_handle != null)
        {
            m_accept_award_handle(m_award_index);
        }
    }

    //定义领取奖励的回调
    public delegate void AcceptAwardHandle(int award_index);
}
