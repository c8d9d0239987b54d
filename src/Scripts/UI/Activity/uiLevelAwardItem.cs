/*
 * Renders one level award row. SetData reads the award at an index from the level activity, shows
 * or hides the claim button and markers, dims the row when the award cannot be claimed, and starts
 * loading the icon of its first award item. Update retries LoadIcon until the texture is
 * available, showing a spinning wait texture in the meantime. A claim is passed back through the
 * stored handler with the stored index, and ClearData resets all of this and hides the row.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;
using UnityEngine;


/// <summary>
/// 等级奖励子条目
/// </summary>
public class uiLevelAwardItem : MonoBehaviour {

    public delegate void AcceptAwardHandle(int award_index);

    /// <summary>
    /// 领取奖励按钮
    /// </summary>
    public Transform m_accept_btn;

    /// <summary>
    /// 条目状态标记
    /// </summary>
    public Transform m_state_tag;

    /// <summary>
    /// 已领取的状态标记
    /// </summary>
    public Transform m_state_desc;

    /// <summary>
    /// 奖励品的Icon
    /// </summary>
    public UITexture m_award_icon;

    /// <summary>
    /// 奖励品Icon的背景
    /// </summary>
    public UISprite m_award_icon_bg;

    /// <summary>
    /// 等级描述信息
    /// </summary>
    public UILabel m_award_desc;

    /// <summary>
    /// 奖励数量
    /// </summary>
    public UILabel m_award_count;

    /// <summary>
    /// 领取奖励的回调句柄
    /// </summary>
    AcceptAwardHandle m_accept_award_handle;

    /// <summary>
    /// true stops Update's retries; it is false only while an icon load is pending.
    /// </summary>
    bool m_is_icon_ready = true;
    int m_award_config_id = -1;
    int m_award_index = -1;
    /// <summary>
    /// The icon's normal scale, captured on the first SetData and restored after the wait spinner.
    /// </summary>
    Vector3 m_icon_local_scale = Vector3.zero;

    void Start() {

    }

    void Update()
    {
        if (!m_is_icon_ready)
        {
            m_is_icon_ready = LoadIcon(m_award_config_id, m_icon_local_scale);
        }
    }

    public void SetData(int award_index, AcceptAwardHandle accept_award_handle)
    {
        CLevelActivity activity = (CLevelActivity)CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_LevelAward);
        if (null == activity)
        {
            gameObject.SetActive(false);
            return;
        }
        CLevelActivity.LevelAward levelAward = activity.GetLevelAwardByIndex(award_index);
        if (null == levelAward)
        {
            gameObject.SetActive(false);
            return;
        }
        // Rows with no first award item are hidden; only that first item is displayed.
        if (null == levelAward.m_award_array || 0 == levelAward.m_award_array.Length || null == levelAward.m_award_array[0])
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        // Claimable means enabled and not yet accepted; that decides the button, the tag, the
        // highlight background and full opacity.
        m_accept_btn.gameObject.SetActive(levelAward.m_is_enable_accept && !levelAward.m_is_accepted);
        m_state_desc.gameObject.SetActive(levelAward.m_is_accepted);
        m_state_tag.gameObject.SetActive(levelAward.m_is_enable_accept && !levelAward.m_is_accepted);
        m_award_icon_bg.spriteName = levelAward.m_is_enable_accept && !levelAward.m_is_accepted ? "doubleBox" : "giftBG";
        // Anything not claimable, whether already accepted or not yet reached, is drawn at 0.1
        // alpha.
        float award_alpha = levelAward.m_is_enable_accept && !levelAward.m_is_accepted ? 1 : 0.1f;
        m_award_icon.alpha = award_alpha;
        string desc_format = CTextHelp.GetInstance().GetText("Activity_Level_Award_Item_Desc_Format");
        m_award_desc.text = string.Format(desc_format, levelAward.m_level);
        m_award_desc.alpha = award_alpha;
        CAwardItem item = levelAward.m_award_array[0];
        m_award_count.text = "X" + item.Amount;
        m_award_count.alpha = award_alpha;
        m_award_config_id = item.ConfigId;
        if (Vector3.zero == m_icon_local_scale)
            m_icon_local_scale = m_award_icon.transform.localScale;
        m_is_icon_ready = LoadIcon(m_award_config_id, m_icon_local_scale);
        m_award_index = award_index;
        m_accept_award_handle = accept_award_handle;

    }

    /// <summary>
    /// Returns true when there is no icon widget, so Update stops retrying.
    /// </summary>
    private bool LoadIcon(int config_id, Vector3 icon_local_scal)
    {
        if (null != m_award_icon)
        {
            string icon_path = CShopManager.GetIconPath(config_id);
            Texture2D icon = IResourceManager.GetInstance().CreateResource(icon_path, false) as Texture2D;
            if (null == icon)
            {
                Texture2D waitIcon = (Texture2D)IResourceManager.GetInstance().GetTexture("ui/personal/wait");
                if (null != waitIcon)
                {
                    m_award_icon.mainTexture = waitIcon;

                    float degree = Time.timeSinceLevelLoad;
                    // The angle falls from 360 to 0 each second, one full turn per second.
                    degree = (360f - 360f * (degree - Mathf.Floor(degree)));
                    m_award_icon.transform.localEulerAngles = new Vector3(0, 0, degree);
                    m_award_icon.transform.localScale = new Vector3(waitIcon.width, waitIcon.height, 1);
                    m_award_icon.gameObject.SetActive(true);
                }
                return false;
            }

            m_award_icon.mainTexture = icon;
            m_award_icon.transform.localScale = icon_local_scal;
            m_award_icon.transform.localEulerAngles = new Vector3(0, 0, 0);
            m_award_icon.gameObject.SetActive(true);
            return true;
        }

        return true;
    }

    public void ClearData()
    {
        // Marked ready so Update stops loading an icon for a cleared row.
        m_is_icon_ready = true;
        m_award_index = -1;
        m_award_config_id = -1;
        m_accept_award_handle = null;
        gameObject.SetActive(false);
    }

    private void OnAcceptAward()
    {
        // Sends the index given in SetData; after ClearData nothing is sent.
        if (null != m_accept_award_handle)
            m_accept_award_handle(m_award_index);
    }
}
