/*
 * Drives a gift-sending panel where the player picks a recipient from the friend, focused or fans
 * list. The chosen tab and recipient are kept on the shared shopSendGiftTarget singleton, which
 * the list cells also write to. OnEnable resets the tab, asks the friend manager for any empty
 * lists and marks the data changed, so the next Update rebuilds the list. Button clicks are routed
 * by object name to tab switching, search, confirm or close. Confirming builds a price prompt, and
 * a positive answer to that prompt packs the request data and closes the panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class ScenePersonalSendEquip : MonoBehaviour
{
    //搜索
    public UILabel m_SearchTarget;
    //列表
    public DMListView m_TargetList;
    //标签
    public UISprite m_ActiveFriend;
    public UISprite m_DisactiveFriend;
    public UISprite m_ActiveFocused;
    public UISprite m_DisactiveFocused;
    public UISprite m_ActiveFans;
    public UISprite m_DisactiveFans;
    //类型字典
    private static System.Collections.Generic.Dictionary<string, int> dt;

    ///////////////////////////////////////////////////////////
    //框架函数
    void Awake()
    {
    }

    /// <summary>
    /// Each time the panel is shown the tab goes back to friends, and a server list request goes
    /// out only for a category whose local count is zero, so lists already held are not fetched
    /// again.
    /// </summary>
    void OnEnable()
    {
        //重置送礼对象
        shopSendGiftTarget.GetInstance().TargetType = enumFriendType.enumFriendType_Friend;
        //显示标签
        _OnLabelChanged();

        //检查数据
        if (CFriendManager.GetInstance().GetFriendCount(enumFriendType.enumFriendType_Friend) == 0)
        {
            // The three checks are independent, so one, two or all three requests may be sent in
            // the same call.
            CFriendManager.GetInstance().SendServerListRequest(enumFriendType.enumFriendType_Friend);
        }

        if (CFriendManager.GetInstance().GetFriendCount(enumFriendType.enumFriendType_Focused) == 0)
        {
            CFriendManager.GetInstance().SendServerListRequest(enumFriendType.enumFriendType_Focused);
        }

        if (CFriendManager.GetInstance().GetFriendCount(enumFriendType.enumFriendType_Fans) == 0)
        {
            CFriendManager.GetInstance().SendServerListRequest(enumFriendType.enumFriendType_Fans);
        }

        //需要更新列表
        CFriendManager.GetInstance().SetChanged(true);

        //激活列表
        m_TargetList.SetActive(-1);
    }

    /// <summary>
    /// Polls two dirty flags every frame and rebuilds the list for the current tab when either is
    /// set.
    /// </summary>
    void Update()
    {
        if (CFriendManager.GetInstance().IfChanged() || shopSendGiftTarget.GetInstance().IsTargetTypeChanged)
        {
            // The flags are cleared only while the list is shown, so a change made while it is
            // hidden stays pending and is applied once the list becomes active again.
            if (m_TargetList.gameObject.activeInHierarchy)
            {
                //重置
                CFriendManager.GetInstance().SetChanged(false);
                shopSendGiftTarget.GetInstance().IsTargetTypeChanged = false;

                //更新列表
                enumFriendType destType = shopSendGiftTarget.GetInstance().TargetType;
                int destCount = CFriendManager.GetInstance().GetFriendCount(destType);
                List<CFriendInfo> destList = new List<CFriendInfo>();
                for (int i = 0; i < destCount; i++)
                {
                    CFriendInfo info = CFriendManager.GetInstance().GetFriend(destType, i);
                    if (null != info)
                    {
                        // When the static show-all switch is off, only entries whose sex passes
                        // CheckSex are kept; null entries are always skipped, so the shown count
                        // can be lower than the manager's count.
                        if (shopSendGiftTarget.s_IsNeedShowAll)
                        {
                            destList.Add(info);
                        }
                        else
                        {
                            if (shopSendGiftTarget.GetInstance().CheckSex(info._sex))
                            {
                                destList.Add(info);
                            }
                        }
                    }
                }

                destCount = destList.Count;
                // The list is resized to the filtered count before filling, so child indices 0 to
                // count-1 exist when each cell receives its entry.
                m_TargetList.SetCount(destCount);
                for (int i = 0; i < destCount; i++)
                {
                    CFriendInfo info = destList[i];
                    m_TargetList.GetChild(i).GetComponent<ScenePersonalSendEquipCell>().SetTargetInfo(info);
                }
            }
        }
    }

    /// <summary>
    /// Dispatches on the clicked object's name; a null object or a name not in the switch does
    /// nothing.
    /// </summary>
    void OnBtnClickedProc(GameObject destObj)
    {
        if (null == destObj)
        {
            return;
        }
        
        string btnName = destObj.name;
        switch (btnName)
        {
            case "btnSearch":
                {
                    //搜索
                    _OnSearchProc();
                }break;
            case "btnFriend":
                {
                    //好友
                    shopSendGiftTarget.GetInstance().TargetType = enumFriendType.enumFriendType_Friend;
                    _OnLabelChanged();
                }break;
            case "btnFocused":
                {
                    //关注
                    shopSendGiftTarget.GetInstance().TargetType = enumFriendType.enumFriendType_Focused;
                    _OnLabelChanged();
                }break;
            case "btnFans":
                {
                    //粉丝
                    shopSendGiftTarget.GetInstance().TargetType = enumFriendType.enumFriendType_Fans;
                    _OnLabelChanged();
                }break;
            case "btnOK":
                {
                    //确认
                    OnRequestSendProc();
                }break;
            case "btnCancel":
                {
                    //关闭
                    OnCloseProc();
                }break;
        }
    }

    /// <summary>
    /// Checks the stored recipient and gift, builds the localized price prompt and opens a
    /// confirm/cancel box; no request data is built until the box answers.
    /// </summary>
    void OnRequestSendProc()
    {
        string targetName = shopSendGiftTarget.GetInstance().TargetUserName;
        int giftID = shopSendGiftTarget.GetInstance().TargetGiftID;
        string giftName = shopSendGiftTarget.GetInstance().TargetGiftName;

        // An empty or null name, or a negative gift ID, stops here with a hint; an ID of 0 passes.
        if ( string.IsNullOrEmpty(targetName) || 0 > giftID )
        {
            CMiscHelp.ShowMessageHint("send_equipment_target_invalid", true);
            return;
        }

        //不能送给自己
        string mainRoleName = IHelp.GetMainRole().GetName();
        // An ordinal-free CompareTo result of 0 means the recipient name equals the player's own
        // name, so the gift is refused.
        if ( 0 == targetName.CompareTo(mainRoleName))
        {
            CMiscHelp.ShowMessageHint("send_equipment_target_cant_self", true);
            return;
        }

        //消费选择
        string strMoney = string.Empty;
        // Gold is used whenever PriceGolden is above zero, otherwise diamonds. Clothing text gets
        // gift, recipient and unit price as arguments {0} to {2}.
        if ( CShopManager.IsClothing(giftID) )
        {
            //装扮类消费一样
            if (0 < shopSendGiftTarget.GetInstance().PriceGolden)
            {
                strMoney = CTextHelp.GetInstance().GetText("send_equipment_confirm_tip_golden");
                strMoney = String.Format(strMoney, giftName, targetName, shopSendGiftTarget.GetInstance().PriceGolden);
            }
            else
            {
                strMoney = CTextHelp.GetInstance().GetText("send_equipment_confirm_tip_diamond");
                strMoney = String.Format(strMoney, giftName, targetName, shopSendGiftTarget.GetInstance().PriceDiamond);
            }
        }
        else
        {
            //道具类可以叠加
            int destCount = shopSendGiftTarget.GetInstance().TargetGiftCount;
            // Non-clothing text gets gift, count, recipient and total as {0} to {3}; for example,
            // a gold price of 50 and a count of 3 gives a total of 150.
            if (0 < shopSendGiftTarget.GetInstance().PriceGolden)
            {
                strMoney = CTextHelp.GetInstance().GetText("send_equipment_confirm_tip_golden_many");
                strMoney = String.Format(strMoney, giftName, destCount, targetName, (shopSendGiftTarget.GetInstance().PriceGolden * destCount));
            }
            else
            {
                strMoney = CTextHelp.GetInstance().GetText("send_equipment_confirm_tip_diamond_many");
                strMoney = String.Format(strMoney, giftName, destCount, targetName, (shopSendGiftTarget.GetInstance().PriceDiamond * destCount));
            }
        }

        // The answer is delivered to _OnSendEquipConfirmResult with null user data.
        CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, strMoney, new OnMsgBoxClkCallBack(_OnSendEquipConfirmResult), null);
    }

    void OnCloseProc()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Looks up the typed text as a user ID when it is numeric, or otherwise as a name. Each path
    /// tries friends, then focused, then fans, and stops at the first category with a match.
    /// enumFriendType_Max is used as the "nothing found" marker.
    /// </summary>
    void _OnSearchProc()
    {
        string destText = m_SearchTarget.text;
        if (string.IsNullOrEmpty(destText))
        {
            CMiscHelp.ShowMessageHint("send_equipment_search_key_invalid", true);
            return;
        }

        //查找好友
        enumFriendType destType = enumFriendType.enumFriendType_Max;
        // Only this ID path writes TargetUserName and TargetUserId; the name path fills the list
        // and leaves the stored recipient as it was.
        if ( CMiscHelp.IsNumberic(destText) )
        {
            //身份识别搜索
            Int64 destUserID = System.Convert.ToInt64(destText);
            CFriendInfo destInfo = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Friend, destUserID);
            if ( null != destInfo )
            {
                destType = enumFriendType.enumFriendType_Friend;
                shopSendGiftTarget.GetInstance().TargetUserName = destInfo._name;
                shopSendGiftTarget.GetInstance().TargetUserId = destInfo._userID;
            }
            else
            {
                destInfo = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Focused, destUserID);
                if (null != destInfo)
                {
                    destType = enumFriendType.enumFriendType_Focused;
                    shopSendGiftTarget.GetInstance().TargetUserName = destInfo._name;
                    shopSendGiftTarget.GetInstance().TargetUserId = destInfo._userID;
                }
                else
                {
                    destInfo = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Fans, destUserID);
                    if (null != destInfo)
                    {
                        destType = enumFriendType.enumFriendType_Fans;
                        shopSendGiftTarget.GetInstance().TargetUserName = destInfo._name;
                        shopSendGiftTarget.GetInstance().TargetUserId = destInfo._userID;
                    }
                }
            }

            if ( destType != enumFriendType.enumFriendType_Max )
            {
                // The label overload is called directly with the found category, so the tab
                // highlight moves while TargetType itself is not assigned here.
                _OnLabelChanged(destType);

                //重排列表
                m_TargetList.SetCount(1);
                m_TargetList.GetChild(0).GetComponent<ScenePersonalSendEquipCell>().SetTargetInfo(destInfo);
            }
        }
        else
        {
            //姓名搜索
            List<CFriendInfo> destList = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Friend, destText);
            // A null result and an empty list are treated the same, so the search falls through to
            // the next category.
            if ( null != destList && 0 != destList.Count)
            {
                destType = enumFriendType.enumFriendType_Friend;
            }
            else
            {
                destList = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Focused, destText);
                if (null != destList && 0 != destList.Count)
                {
                    destType = enumFriendType.enumFriendType_Focused;
                }
                else
                {
                    destList = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Fans, destText);
                    if (null != destList && 0 != destList.Count)
                    {
                        destType = enumFriendType.enumFriendType_Fans;
                    }
                }
            }

            if (enumFriendType.enumFriendType_Max != destType)
            {
                _OnLabelChanged(destType);

                //重排列表
                int destCount = destList.Count;
                // Every match from the first category that has any results is shown; matches in
                // later categories are not merged in.
                m_TargetList.SetCount(destCount);
                for (int i = 0; i < destCount; i++)
                {
                    CFriendInfo info = destList[i];
                    m_TargetList.GetChild(i).GetComponent<ScenePersonalSendEquipCell>().SetTargetInfo(info);
                }
            }
        }

        //无搜索结果
        if ( destType == enumFriendType.enumFriendType_Max )
        {
            // Both search paths end here when no category matched, and the list is emptied so
            // stale entries are not left on screen.
            CMiscHelp.ShowMessageHint("send_equipment_search_target_empty", true);

            //重排列表
            m_TargetList.SetCount(0);
        }
    }

    void _OnLabelChanged()
    {
        _OnLabelChanged( shopSendGiftTarget.GetInstance().TargetType );
    }

    /// <summary>
    /// Hides all six tab sprites first, then shows the active sprite for the chosen tab and the
    /// inactive sprites for the other two. Any other value, such as enumFriendType_Max, leaves all
    /// six hidden.
    /// </summary>
    void _OnLabelChanged(enumFriendType destType)
    {
        m_ActiveFriend.gameObject.SetActive(false);
        m_DisactiveFriend.gameObject.SetActive(false);
        m_ActiveFocused.gameObject.SetActive(false);
        m_DisactiveFocused.gameObject.SetActive(false);
        m_ActiveFans.gameObject.SetActive(false);
        m_DisactiveFans.gameObject.SetActive(false);

        switch (destType)
        {
            case enumFriendType.enumFriendType_Friend:
                {
                    m_ActiveFriend.gameObject.SetActive(true);
                    m_DisactiveFocused.gameObject.SetActive(true);
                    m_DisactiveFans.gameObject.SetActive(true);
                }
                break;
            case enumFriendType.enumFriendType_Focused:
                {
                    m_DisactiveFriend.gameObject.SetActive(true);
                    m_ActiveFocused.gameObject.SetActive(true);
                    m_DisactiveFans.gameObject.SetActive(true);
                }
                break;
            case enumFriendType.enumFriendType_Fans:
                {
                    m_DisactiveFriend.gameObject.SetActive(true);
                    m_DisactiveFocused.gameObject.SetActive(true);
                    m_ActiveFans.gameObject.SetActive(true);
                }
                break;
            default:
                break;
        }

        //自动强制刷新一次
        m_TargetList.SetActive(-1);
    }

    /// <summary>
    /// Both a yes and a no close the panel; only a yes packs the request.
    /// </summary>
    void _OnSendEquipConfirmResult(bool bConfirmed, CDataArray userData)
    {
        if (bConfirmed)
        {
            //向服务器发送请求
            string targetName = shopSendGiftTarget.GetInstance().TargetUserName;
            int giftID = shopSendGiftTarget.GetInstance().TargetGiftID;
            int giftCount = shopSendGiftTarget.GetInstance().TargetGiftCount;
            Int64 targetUserID = shopSendGiftTarget.GetInstance().TargetUserId;

            CDataArray cDataArray = new CDataArray();
            // The values are pushed in a fixed order: the leading 1023, then name, gift ID, count
            // and user ID. After that Flush is called on the array.
            cDataArray.Push(1023);
            cDataArray.Push(targetName);
            cDataArray.Push(giftID);
            cDataArray.Push(giftCount);
            cDataArray.Push(targetUserID);
            cDataArray.Flush();
        }
        
        //关闭界面
        OnCloseProc();
    }
}
