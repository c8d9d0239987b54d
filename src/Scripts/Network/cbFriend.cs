/*
 * Handles friend, player search and invitation messages. Friend records are decoded into
 * CFriendInfo objects in per-message field orders and stored in CFriendManager or the search and
 * invite tables. Game invites go through a gate: a duplicate check, a limit on refused invites
 * from non-friends with a one-shot reset timer, and scene and account checks. The gate ends in
 * either an automatic decline or an accept/cancel box whose answer is sent back as message 1006.
 * The static duplicate list and cooldown flag are shared across calls.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Net
{
    public static class CCustomMsgProcFriend
    {
        #region 通用

        public static void OnPushAddFriend(CDataArray msg)
        {
            int nCurIndex = 0;
            CFriendInfo pFriendData = new CFriendInfo();
            // The wire type is mapped to the client friend type before storing.
            pFriendData._FriendType = CFriendManager.ToClientType(msg.GetInt(++nCurIndex));
            pFriendData._name = msg.GetWideStr(++nCurIndex);
            pFriendData._userID = msg.GetLong(++nCurIndex);

            pFriendData._sex = msg.GetInt(++nCurIndex);
            pFriendData._Level = msg.GetInt(++nCurIndex);
            pFriendData._VipLevel = msg.GetInt(++nCurIndex);
            pFriendData._Distance = msg.GetInt(++nCurIndex);
            pFriendData._OnlineState = (enumOnlineState)msg.GetInt(++nCurIndex);
            pFriendData._photoHeadID = msg.GetLong(++nCurIndex);
            pFriendData._member_level = msg.GetInt(++nCurIndex);
            pFriendData._isLover = msg.GetInt(++nCurIndex);
            CFriendManager.GetInstance().AddFriend(pFriendData);
        }

        public static void OnPushSearchPlayers(CDataArray msg)
        {
            int nCurIndex = 0;
            int nSearchedP = msg.GetInt(++nCurIndex);
            // A count of zero or less only marks the table changed, so the UI shows an empty
            // result.
            if (0 >= nSearchedP)
            {
                CPlayerSearchTable.GetInstance().SetChanged(true);//同步列表为无数据
                return;
            }

            for (int i = 0; i < nSearchedP; i++)
            {
                CFriendInfo pFriendData = new CFriendInfo();

                // Search results carry no friend type and no lover flag.
                pFriendData._name = msg.GetWideStr(++nCurIndex);
                pFriendData._userID = msg.GetLong(++nCurIndex);

                pFriendData._sex = msg.GetInt(++nCurIndex);
                pFriendData._Level = msg.GetInt(++nCurIndex);
                pFriendData._VipLevel = msg.GetInt(++nCurIndex);
                pFriendData._Distance = msg.GetInt(++nCurIndex);
                pFriendData._OnlineState = (enumOnlineState)msg.GetInt(++nCurIndex);
                pFriendData._photoHeadID = msg.GetLong(++nCurIndex);
                pFriendData._member_level = msg.GetInt(++nCurIndex);
                CPlayerSearchTable.GetInstance().Add(pFriendData);
            }
        }


        public static void OnPushInvitePlayers(CDataArray msg)
        {
            int nCurIndex = 0;
            int nInventCount = msg.GetInt(++nCurIndex);
            for (int i = 0; i < nInventCount; i++)
            {
                CFriendInfo pFriendData = new CFriendInfo();
                // Invite entries carry no distance or online state; the state is set to in-lobby.
                pFriendData._name = msg.GetWideStr(++nCurIndex);
                pFriendData._userID = msg.GetLong(++nCurIndex);
                pFriendData._sex = msg.GetInt(++nCurIndex);
                pFriendData._Level = msg.GetInt(++nCurIndex);
                pFriendData._VipLevel = msg.GetInt(++nCurIndex);
                pFriendData._photoHeadID = msg.GetLong(++nCurIndex);
                pFriendData._OnlineState = enumOnlineState.enumOnlineState_InLobby;
                pFriendData._member_level = msg.GetInt(++nCurIndex);
                CPlayerInviteTable.GetInstance().Add(pFriendData);
            }
        }

        public static void OnFriendChangeState(CDataArray msg)
        {
            int nCurIndex = 0;
            long iID = msg.GetLong(++nCurIndex);
            enumOnlineState eType = (enumOnlineState)msg.GetInt(++nCurIndex);

            CFriendManager.GetInstance().SetFriendState(iID, eType);
        }

        /// <summary>
        /// Holds the IDs of inviters whose invite is being handled, so a repeated invite from the
        /// same user is dropped.
        /// </summary>
        private static List<long> mApplyName = new List<long>();
        /// <summary>
        /// True while the refusal-count reset timer is pending, so only one timer runs at a time.
        /// </summary>
        private static bool s_IsCoolDown = false;
        public static void OnFriendsList(CDataArray msg)
        {
            int nCurIndex = 0;
            enumFriendType nFriendType = CFriendManager.ToClientType(msg.GetInt(++nCurIndex));
            int nRequestReqSeq = msg.GetInt(++nCurIndex);
            int nTotalFriends = msg.GetInt(++nCurIndex);
            int nRequestedFriends = msg.GetInt(++nCurIndex);
            // Paging is marked complete when the total does not exceed this batch, for example 30
            // of 30. With 50 total and 20 received, more pages remain.
            if (nTotalFriends <= nRequestedFriends)
            {
                CFriendManager.GetInstance().SetRequestOverFlag(nFriendType, true);
            }

            // An empty batch returns after the completion flag is updated.
            if (0 >= nRequestedFriends)
            {
                return;
            }

            CFriendInfo[] pFriendData = new CFriendInfo[nRequestedFriends];
            CFriendInfo pLover = null;
            System.Collections.Generic.List<CFriendInfo> list = new System.Collections.Generic.List<CFriendInfo>();
            for (int i = 0; i < nRequestedFriends; i++)
            {
                CFriendInfo pFriend = new CFriendInfo();
                pFriendData[i] = pFriend;
                pFriend._FriendType = nFriendType;
                pFriend._name = msg.GetWideStr(++nCurIndex);
                pFriend._userID = msg.GetLong(++nCurIndex);
                pFriend._sex = msg.GetInt(++nCurIndex);
                pFriend._Level = msg.GetInt(++nCurIndex);
                pFriend._VipLevel = msg.GetInt(++nCurIndex);
                pFriend._OnlineState = (enumOnlineState)msg.GetInt(++nCurIndex);
                pFriend._photoHeadID = msg.GetLong(++nCurIndex);
                pFriend._isLover = msg.GetInt(++nCurIndex);
                pFriend._member_level = msg.GetInt(++nCurIndex);
                // A lover value of 1 or 2 holds the entry out of the list so that it can be
                // inserted at index 0, ahead of the others.
                if (pFriend._isLover == 1 || pFriend._isLover == 2)
                {
                    pLover = pFriend;
                }
                else
                {
                    list.Add(pFriend);
                }
            }
            if (pLover != null)
            {
                list.Insert(0, pLover);
            }


            CFriendInfo[] s_Data = list.ToArray();
            CFriendManager.GetInstance().AddFriends(s_Data, nFriendType);
        }


        public static void OnDeleteFriend(CDataArray msg)
        {
            // Reads the type and ID at fixed indexes 1 and 2.
            enumFriendType nFriendType = CFriendManager.ToClientType(msg.GetInt(1));
            long iID = msg.GetLong(2);
            CFriendManager.GetInstance().DelFriend(iID, nFriendType);
        }

        public static void OnGetInvitePlayGame(CDataArray msg)
        {
            int nCurIndex = 0;
            string inventorName = msg.GetWideStr(++nCurIndex);
            long iInventUid = msg.GetLong(++nCurIndex);
            int iRoomId = msg.GetInt(++nCurIndex);
            int iRoomType = msg.GetInt(++nCurIndex, 2);
            int iMarryType = msg.GetInt(++nCurIndex);
            // A repeat invite from an inviter already being handled is ignored.
            if (mApplyName.Contains(iInventUid))
            {
                return;
            }
            mApplyName.Add(iInventUid);

            bool isFriend = (null != CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Friend, iInventUid));
            int receivedInviteTimes = IHelp.GetMainRole().GetUserProperty().GetInt("RefuseInviteTimes");
            IHelp.GetLogManager().LogConsole("REFUSE_INVITE_TIMES => receivedInviteTimes = " + receivedInviteTimes);
            // Only non-friends are limited. A limit of 0 or less turns the check off. For example,
            // with a limit of 3, a non-friend's invite is blocked once the refusal count reaches
            // 3.
            bool isProhibited = !isFriend && (Common.MAX_RECV_INVITED_TIMES > 0) && receivedInviteTimes >= Common.MAX_RECV_INVITED_TIMES;
            // The first blocked invite starts the reset timer; later ones do not start another
            // while the cooldown flag is set.
            if (isProhibited && !s_IsCoolDown)
            {
                s_IsCoolDown = true;
                CTimerManager.GetInstance().CreateTimer(Common.TIME_SPAN_TO_RESET_RECV_CNT, TimerProc, 1);
                IHelp.GetLogManager().LogConsole("REFUSE_INVITE_TIMES => CD Start!");
            }
            // The invite is declined automatically outside the "Personal" scene, when the account
            // manager does not accept, or when it is blocked. The inviter is removed from the
            // pending list so a later invite can be handled.
            if (Application.loadedLevelName.CompareTo("Personal") != 0 || !IHelp.GetAccManager().IfAccept() || isProhibited)
            {
                mApplyName.Remove(iInventUid);
                SendInvitationResult(0, iInventUid, iRoomId, iRoomType, iMarryType);
                return;
            }
            // Values are pushed at indexes 0 to 5; the callback reads them back by the same
            // indexes, so the order must not change.
            CDataArray userData = new CDataArray();
            userData.Push(iInventUid);
            userData.Push(iRoomId);
            userData.Push(isFriend ? 1 : 0);
            userData.Push(receivedInviteTimes);
            userData.Push(iRoomType);
            userData.Push(iMarryType);
            string text = CTextHelp.GetInstance().GetText("invitePlayGame");
            // A marry type of 1 switches to the marriage room invite text.
            if (iMarryType == 1)
                text = CTextHelp.GetInstance().GetText("inviteMarryRoom");
            text = string.Format(text, inventorName);
            CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_AcceptCancel, text, OnInviteMsgBoxClkCallBack, userData, 5f);
        }

        /// <summary>
        /// Clears the whole pending list, not just this inviter, then sends the answer.
        /// </summary>
        private static void OnInviteMsgBoxClkCallBack(bool bConfirmed, CDataArray userData)
        {
            mApplyName.Clear();
            SendInvitationResult(bConfirmed ? 1 : 0, userData.GetLong(0), userData.GetInt(1), userData.GetInt(4, 2), userData.GetInt(5));
            // A declined invite from a non-friend adds one to the refusal count held when the
            // invite arrived, for example 2 becomes 3.
            if (!bConfirmed && userData.GetInt(2) == 0)//未确定 && 非好友
            {
                int receivedInviteTimes = userData.GetInt(3);
                IHelp.GetMainRole().GetUserProperty().Add("RefuseInviteTimes", ++receivedInviteTimes);
            }
        }

        /// <summary>
        /// Sends message 1006 with the result (1 accept, 0 decline), then the inviter, room, room
        /// type and marry type.
        /// </summary>
        private static void SendInvitationResult(int result, long userID, int roomID, int roomType, int marryType)
        {
            CDataArray s = new CDataArray();
            s.Push(1006);
            s.Push(result);
            s.Push(userID);
            s.Push(roomID);
            s.Push(roomType);
            s.Push(marryType);
            s.Flush();
        }

        private static void TimerProc() ///定时器回调函数必须满足此约定，和Unity自身定时器类似
        {
            // Resets the refusal count to zero and clears the cooldown, so non-friend invites can
            // be shown again.
            IHelp.GetMainRole().GetUserProperty().Add("RefuseInviteTimes", 0);
            s_IsCoolDown = false;
            IHelp.GetLogManager().LogConsole("REFUSE_INVITE_TIMES => CD End!");
        }
        #endregion
    }
}
