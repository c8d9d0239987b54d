/*
 * Drives the achievement window. Each frame, Update first refreshes the detail panel from the
 * active achievement in CAchievementMgr. It then grows or shrinks the DMListView so its child
 * count matches the current group's total in the main role's achievement list. OnPageShow requests
 * that list and selects group 1. The two tab handlers swap the tab sprites and set group 1 or 2,
 * and the next Update notices the change, clears the list and rebuilds it. Icons are loaded
 * through LoadImage, which spins a wait texture until the resource is available.
 */
#region 引用命名空间
using UnityEngine;
using System;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

#endregion

/// <summary>
/// 成就窗口
/// </summary>

public class uiAchievementWnd : MonoBehaviour
{
    #region 成员变量
    /// <summary>
    /// Update keeps this list's child count equal to the current group's total, and each child is
    /// expected to carry a uiSubItem component.
    /// </summary>
    public DMListView m_uiItemList;   //成就窗口右边部分的list控件

    // 成就窗口上边部分的各个UI元素
    public UITexture m_uiIcon;
    public GameObject m_titleTag;
    public UILabel m_uiTitle;
    public UILabel m_uiCondition;
    /// <summary>
    /// Element 1 is stretched along x to span the gap between the local x positions of elements 0
    /// and 2, and element 2 is shown only when progress is complete.
    /// </summary>
    public Transform[] m_uiProgress;    //m_uiProgress[0]是蓝，m_uiProgress[1]是渐变，[m_uiProgress2]是灰
    public UILabel m_labProgress;
    public Transform[] m_uiReward;
    public UIButton m_uiDraw;

    /// <summary>
    /// A local copy of the manager's group; it starts at 0, so the first Update that sees any other
    /// group clears the list and rebuilds it.
    /// </summary>
    private int m_CurGroup; // 当前的group分组
    public UISprite m_SPGrowth;
    public UISprite m_SPSpecial;

    #endregion

    #region 帧逻辑
    void Awake()
    {
        // 初始化
        m_CurGroup = 0;

        m_uiTitle.text = string.Empty;
        m_uiCondition.text = string.Empty;
        m_labProgress.text = string.Empty;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // 实时同步成就的数据
        UpdataAchievementDetail();

        // 整体大小不跟随数据量的而改变。
        // 根据总数目和现有的数量对m_uiItemList做处理
        CAchItemList items = CAchievementDataMgr.GetInstance().GetMainRoleList();
        // Null until the requested list has arrived; the list view is then left untouched,
        // although the detail panel above has already been refreshed.
        if (items == null)
        {
            return;
        }

        // A group change, such as a tab click setting group 2, deletes every child, so the list
        // regrows from zero with indices for the new group.
        if (m_CurGroup != CAchievementMgr.GetInstance().GetCurGroup())
        {
            m_uiItemList.DeleteAll();
            m_CurGroup = CAchievementMgr.GetInstance().GetCurGroup();
        }

        // A total of zero or less returns here without removing anything, so existing children are
        // kept as they are.
        int totalCount = items.GetAllCout(m_CurGroup);
        if (0 >= totalCount)
        {
            return;
        }
        int count = m_uiItemList.GetCount();
        if (count < totalCount)//增加
        {
            // Adds at most two children per frame; for example, a total of 7 starting from 0 gives
            // counts of 2, 4, 6 and then 7 over four frames.
            int nextCount = Mathf.Min(totalCount, count + 2); ;// 每次增加2个(这样可以触发初始化2次)
            m_uiItemList.SetCount(nextCount);

            // 初始化，使得第一个被选中
            for (int i = count; i < nextCount; i++)
            {
                Transform targetChild = m_uiItemList.GetChild(i);
                // 初始化
                if (null != targetChild)
                {
                    uiSubItem TargetItem = targetChild.GetComponent<uiSubItem>();
                    if (null != TargetItem)
                    {
                        // Each new child gets its list position as its data index, and only the
                        // child at the manager's active index is shown as selected.
                        TargetItem.SetIndex(i);
                        TargetItem.SetEnable((CAchievementMgr.GetInstance().GetActiveIndex() == i));
                    }
                }
            }
        }
        else if (count > totalCount)//减少
        {
            // Drops the surplus (count minus total) children, then renumbers the remaining ones 0
            // to total−1 so that each row reads the right item.
            m_uiItemList.Remove(count - totalCount);
            // 更新其Index
            for (int i = 0; i < totalCount; i++)
            {
                Transform targetChild = m_uiItemList.GetChild(i);
                // 初始化
                if (null != targetChild)
                {
                    uiSubItem TargetItem = targetChild.GetComponent<uiSubItem>();
                    if (null != TargetItem)
                    {
                        TargetItem.SetIndex(i);
                    }
                }
            }
        }
    }

    // 由功勋面板发送过来的
    public void OnPageShow()
    {
        // Hides the avatar, asks for the main role's achievement list, and selects group 1, which
        // matches the growth tab sprites set below.
        CMiscHelp.SetAvatarVisible(false);
        long senderId = IHelp.GetMainRole().GetUserId();
        CAchievementDataMgr.GetInstance().RequestAchItemList(senderId);

        CAchievementMgr.GetInstance().SetCurGroup(1);

        m_SPGrowth.spriteName = "growthbutton2";
        m_SPSpecial.spriteName = "specialbutton";

    }

    public void OnPageHide()
    {
        gameObject.SetActive(false);
    }

    public uiSubItem GetItem(int index)
    {
        Transform targetChild = m_uiItemList.GetChild(index);
        uiSubItem item = targetChild.GetComponent<uiSubItem>();
        return item;
    }

    /// <summary>
    /// 根据活动成就数据，实时更新成就窗口右边的详细内容。
    /// </summary>
    public void UpdataAchievementDetail()
    {
        // 如果指针不为空
        CAchDetail detail = CAchievementMgr.GetInstance().GetActiveDetail();
        if (null != detail)
        {
            // A positive title id is turned into the text key "title_<id>"; for example, 12 gives
            // "title_12". Otherwise the title and its tag are hidden.
            if (detail.titleID > 0)
            {
                m_uiTitle.text = CTextHelp.GetInstance().GetText("title_" + detail.titleID);
                m_titleTag.SetActive(true);
            }
            else
            {
                m_uiTitle.text = string.Empty;
                m_titleTag.SetActive(false);
            }

            m_uiCondition.text = CAchievementCfg.GetInstance().GetDesc(detail.achID);

            // The block below overrides this one: the draw button ends up visible and enabled only
            // when curStep ≥ totalStep and the reward is not drawn yet. For example, 3 of 5 keeps
            // it hidden.
            if (detail.isDraw)
            {
                m_uiDraw.gameObject.SetActive(false);
            }
            else
            {
                m_uiDraw.gameObject.SetActive(true);
            }

            // 如果达成条件
            if (detail.curStep < detail.totalStep)
            {
                m_uiDraw.isEnabled = false;
                m_uiDraw.gameObject.SetActive(false);
            }
            else
            {
                m_uiDraw.isEnabled = !detail.isDraw;
                m_uiDraw.gameObject.SetActive(!detail.isDraw);
            }

            // 图片是没有过度做法，比如有多个frame
            string texName = "Texture/Achievement/" + detail.achID;
            m_uiIcon.gameObject.SetActive(true);
            LoadImage(m_uiIcon, texName);

            // 进度条和文字进度信息
            UpdataProgress(detail.curStep, detail.totalStep);

            // 物品奖励
            for (int i = 0; i < m_uiReward.Length; i++)
            {
                // Reward slots past the award count are hidden; for example, 3 slots with 2 awards
                // hide slot 2.
                if (i < detail.awardList.Count)
                {
                    UpdataAwardsData(m_uiReward[i], detail.awardList[i].configID, detail.awardList[i].num, detail.awardList[i].valid);
                    m_uiReward[i].gameObject.SetActive(true);
                }
                else
                {
                    m_uiReward[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // 清空显示
            m_uiTitle.text = string.Empty;
            m_uiCondition.text = string.Empty;
            m_labProgress.text = string.Empty;
            m_uiIcon.gameObject.SetActive(false);

            // With 0 of 1, UpdataProgress hides all three bar parts and writes "0/1" into the
            // progress label that was just cleared.
            UpdataProgress(0, 1);

            // 物品奖励
            for (int i = 0; i < m_uiReward.Length; i++)
            {
                m_uiReward[i].gameObject.SetActive(false);
            }
        }
    }


    //------------------------------------------------------------------
    //修改进度条显示方式：根据当前进度和总体进度显示对应部分的的进度条和隐藏不需要的进度条
    private void UpdataProgress(int curProgress, int totalProgress)
    {
        // A total of 0 returns before the division below, leaving the bar and the label as they
        // were.
        if (totalProgress == 0)
        {
            return;
        }

        // Full progress shows all three parts, with the middle one spanning the whole distance
        // from part 0 to part 2.
        if (curProgress == totalProgress)
        {
            m_uiProgress[0].gameObject.SetActive(true);
            m_uiProgress[1].gameObject.SetActive(true);
            m_uiProgress[2].gameObject.SetActive(true);

            Vector3 sizeOneStep = m_uiProgress[1].localScale;
            sizeOneStep.x = m_uiProgress[2].localPosition.x - m_uiProgress[0].localPosition.x;
            m_uiProgress[1].localScale = sizeOneStep;
        }
        else if (curProgress == 0)
        {
            m_uiProgress[0].gameObject.SetActive(false);
            m_uiProgress[1].gameObject.SetActive(false);
            m_uiProgress[2].gameObject.SetActive(false);
        }
        else
        {
            m_uiProgress[0].gameObject.SetActive(true);
            m_uiProgress[1].gameObject.SetActive(true);
            m_uiProgress[2].gameObject.SetActive(false);

            Vector3 sizeOneStep = m_uiProgress[1].localScale;
            // Example: part 0 at x −100, part 2 at x 100, progress 3 of 4 gives rate 0.75 and a
            // scale x of 150. Progress above the total clamps to 1, and negative progress clamps
            // to 0.001.
            float rate = (float)curProgress / (float)totalProgress;
            if (rate > 1.0f)
            {
                rate = 1.0f;
            }
            //别设置0，否则会引起texutre缩放闪屏，不知道为啥
            if (rate < 0.001f)
            {
                rate = 0.001f;
            }

            sizeOneStep.x = (m_uiProgress[2].localPosition.x - m_uiProgress[0].localPosition.x) * rate;

            m_uiProgress[1].localScale = sizeOneStep;
        }

        // 文字进度信息
        m_labProgress.text = curProgress + "/" + totalProgress;
    }

    // 单个物品奖励
    private void UpdataAwardsData(Transform uiReward, int configID, int num, int valid)
    {
        if (uiReward == null)
        {
            return;
        }

        // The slot must have children named "x2" (the count label) and "iconTexture" (the icon); a
        // missing child or component is simply skipped.
        Transform x2 = uiReward.FindChild("x2");
        UILabel label = x2 == null ? null : x2.gameObject.GetComponent<UILabel>();
        if (label != null)
        {
            label.text = num.ToString();
        }

        string iconname = CShopManager.GetIconPath(configID);
        Transform iconTrans = uiReward.FindChild("iconTexture");
        UITexture icon = iconTrans == null ? null : iconTrans.gameObject.GetComponent<UITexture>();
        LoadImage(icon, iconname);
    }

    /// <summary>
    /// 加载图片
    /// </summary>
    /// <param name="texture"></param>
    /// <param name="sourcePath"></param>
    /// <returns></returns>
    private bool LoadImage(UITexture texture, string sourcePath)
    {
        if (null == texture)
        {
            return false;
        }

        // A null result shows the wait texture instead. Its angle is 360 − 360·frac(time), so
        // calling this every frame turns it once per second; at 2.25 s the angle is 270.
        Texture2D image2d = IResourceManager.GetInstance().CreateResource(sourcePath, true) as Texture2D;

        if (null == image2d)
        {
            Texture2D image = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            if (null != image)
            {
                texture.mainTexture = image;

                float FloatIntantTime = Time.timeSinceLevelLoad;
                FloatIntantTime = 360.00f - 360.0f * (FloatIntantTime - Mathf.Floor(FloatIntantTime));
                texture.transform.localEulerAngles = new Vector3(0, 0, FloatIntantTime);
            }
            return false;
        }
        else
        {
            texture.mainTexture = image2d;
            // Clears the rotation left behind by the wait spinner.
            texture.transform.localRotation = Quaternion.identity;// set to back zero
        }

        return true;// be successy
    }

    private void OpenAchievementMuseum()
    {
        long seneserUserId = IHelp.GetMainRole().GetUserId();

        CAchievementMuseumMgr.GetInstance().OpenAchMuseumFrame(seneserUserId);
    }

    /// <summary>
    /// Changing the manager's group is enough, because the next Update sees the mismatch with
    /// m_CurGroup and rebuilds the list.
    /// </summary>
    private void OnGrowthClick()
    {       
            m_SPGrowth.spriteName = "growthbutton2";
            m_SPSpecial.spriteName = "specialbutton";
            CAchievementMgr.GetInstance().SetCurGroup(1);
    }
    private void OnSpecialClick()
    {
       
            m_SPGrowth.spriteName = "growthbutton";
            m_SPSpecial.spriteName = "specialbutton2";
            CAchievementMgr.GetInstance().SetCurGroup(2);
        
    }

    // 领取奖励
    private void OnDrawAward()
    {
        // Claiming is left to the manager, and the button's state follows from the next detail
        // refresh.
        CAchievementMgr.GetInstance().OnDrawAward();
    }

    #endregion

}
