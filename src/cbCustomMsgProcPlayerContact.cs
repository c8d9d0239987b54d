/*
 * Handles the results of player-contact actions: praising, following and sending gifts, plus the
 * gift send/receive records. The praise, follow and gift handlers read the user id at index 1 and
 * the status at index 2 by fixed position, and status 0 means success. A successful praise bumps
 * the cached card's praise count, clears its praise flag and marks the card manager changed. A
 * successful follow updates the guild member info and notifies the card view window. Gift records
 * are parsed in sequence and handed to CGiftManager.
 */
using ZaldaDor;
using ZaldaDor.Logic;

using UnityEngine;

namespace ZaldaDor.Net
{
    public static class CCustomMsgProcPlayerContact
    {
        //事件派发：赞--完成
        public static void OnPrisePlayer(CDataArray msg)
        {
            // Fixed indices are used here rather than a running offset.
            long userId = msg.GetLong(1, 0);
            int statId = msg.GetInt(2, 0);
            if(statId ==0)
            {                
                CMsgManager.GetInstance().PushHintUseTextHelp("priseSuccess", true);
                // The card may not be cached; in that case only the hint is shown.
                CUserCardParams cardData = logicCardManager.GetInstance().GetUserCardInfo(userId);
                if(cardData!=null)
                {
                    int nByeZan = cardData.GetInt(enumCardParams.enumCardParam_Praise,0);
                    // For example, 4 praises become 5. The value is stored under the enum's
                    // integer value converted to a string key.
                    nByeZan++;
                    cardData.GetPropPtr().Add(((int)enumCardParams.enumCardParam_Praise).ToString(),nByeZan);
                    // The praise flag is stored as 0 after a successful praise.
                    cardData.GetPropPtr().Add(((int)enumCardParams.enumCardParam_IsPraise).ToString(),0);
                    logicCardManager.GetInstance().SetChanged(true);
                }
            }
            else
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("prisedAllready", true);                
            }
        }
        //事件派发：加关注--完成
        public static void OnAddFocus(CDataArray msg)
        {
            long userId = msg.GetLong(1, 0);
            int stat = msg.GetInt(2, 0);
            if (stat == 0)
            {
				CGuildManager.GetInstance().UpdateGuildMemberInfo(userId, "concern_ok", string.Empty);
                CGuildManager.GetInstance().IsSelfGuildMemberChanged = true;

                UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
                if (uiCamera != null)
                {   
                    // The nested path is tried first, then a direct child; whichever is found gets
                    // the message, and a missing receiver raises no error.
                    Transform viewGo = uiCamera.transform.FindChild("Wnd_Card/SubWnd_Main/SubWnd_ViewCard");
                    if (viewGo == null)
                    {
                        viewGo = uiCamera.transform.FindChild("SubWnd_ViewCard");
                    }
                    if (viewGo != null)
                    {
                        viewGo.gameObject.SendMessage("OnConcernSuccess", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
        //事件派发：赠送礼物--完成
        public static void OnGiveGift(CDataArray msg)
        {
            long dstUserId = msg.GetLong(1, 0);
            int stat = msg.GetInt(2, 0);
            // The status alone picks the hint: 0 success, 1 failed, any other value
            // "giftNotExist". A missing status defaults to 0.
            if (stat == 0)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("giveGiftSuccess", true);
            }
            else if (stat == 1)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("giveGiftFailed", true);
            }
            else
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("giftNotExist", true);
            }
        }
        //事件派发：赠送礼物 以及 收到礼物结果的再处理，加入到聊天窗
        public static void OnSendOrRecvGiftResult(CDataArray msg)
        {
            int offset = 0;
            // Layout: send flag, user id, name, gift id and count, passed unchanged to the gift
            // manager.
            int isSend = msg.GetInt(++offset,0);
            long userId = msg.GetLong(++offset, 0);
            string name = msg.GetWideStr(++offset, string.Empty);
            int giftId = msg.GetInt(++offset, 0);
            int count = msg.GetInt(++offset, 0);
            CGiftManager.GetInstance().GiftResultAdd(isSend,userId,name,giftId,count);
        }
    }
}
