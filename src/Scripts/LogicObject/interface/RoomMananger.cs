/*
 * Keeps client-side lobby state: it requests room list pages, searches for rooms, and creates and
 * joins them over the net service, storing replies for the UI to poll. Each request kind has a
 * waiting flag that is set when the request is sent and cleared by its reply handler or by Reset,
 * and a second request is refused while the flag is set. Room list requests are limited to one per
 * second by IsInFreshAwake. Page indexes are zero-based on the client and one-based in messages.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Net.Protocol;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CRoomMananger
    {
        /// <summary>
        /// Sent as the int nRoomType; EntryRoom refuses NewPlayer rooms to roles above
        /// PROTECTED_LEVEL.
        /// </summary>
        public enum RoomType
        {
            RoomType_NewPlayer = 1,
            RoomType_Common = 2,
        }

        /// <summary>
        /// One entry of a list page. _memberInfo holds one sex value per occupant, with girls
        /// first.
        /// </summary>
        public class RoomInfo
        {
            public bool _bIsLocked;
            public enumRoomState _nRoomState;

            public int _nRoomId;
            public int[] _memberInfo;
            public string _strRoomName;
            public int _nSongLv;
            public int _nPlayMode;
            public int _nKeyMode;
            //已使用置顶卡的剩余时间(秒)
            public int _topCardLeftTime;
        }

        /// <summary>
        /// A search reply converted to enums and copied into client-side members.
        /// </summary>
        public class RoomDetail
        {
            public byte nResult;
            public long nOwnerId;
            public int nRoomType;
            public RoomType enumRoomType;
            
            public int nRoomId;
            public string strRoomName;
            public enumRoomState nRoomState;
            public bool bNeedPwd;
            public int nPlayMode;

            public int nMusicId;
            public enumDifficutyLevel nMusicLevel;            
            public enumRandomMusicRange nRandomRange;
            public int nKeyMode;
            
            public struct MemberInfo
            {
                public long _nUserId;
                public string _strNickName;
                public int _nSex;
                public int _nLv;
                public int _nVipLv;
                public int _nMemberLv;
            }

            public MemberInfo[] arrInfo;

            public RoomDetail(SMsgRoomInfo roomInfo)
            {
                this.nResult = roomInfo.nResult;
                this.nOwnerId = roomInfo.nOwnerId;
                this.nRoomType = roomInfo.nRoomType;
                // This is a plain cast, so a room type other than 1 or 2 is kept as an unnamed
                // enum value.
                this.enumRoomType = (RoomType)this.nRoomType;
                this.nRoomId = roomInfo.nRoomId;
                this.nPlayMode = roomInfo.nPlayMode;
                this.nRoomState = (enumRoomState)roomInfo.nRoomState;
                this.strRoomName = roomInfo.strRoomName;
                // Only the value 1 means a password is needed; any other value means none.
                this.bNeedPwd = roomInfo.nNeedPwd == 1;
                this.nMusicId = roomInfo.nMusicId;
                this.nMusicLevel = (enumDifficutyLevel)roomInfo.nMusicLevel;
                this.nRandomRange = (enumRandomMusicRange)roomInfo.nRandomRange;
                this.nKeyMode = roomInfo.nKeyMode;
                
                if (roomInfo.arrInfo == null)
                {
                    this.arrInfo = null;
                }
                else
                {
                    // A Free room that already has four members is shown as Full; other states are
                    // kept as received.
                    if (roomInfo.arrInfo.Length == 4 && nRoomState == enumRoomState.Free)
                    {
                        nRoomState = enumRoomState.Full;
                    }
                    this.arrInfo = new MemberInfo[roomInfo.arrInfo.Length];
                    for (int i = 0; i < this.arrInfo.Length; i++)
                    {
                        this.arrInfo[i]._nUserId = roomInfo.arrInfo[i]._nUserId;
                        this.arrInfo[i]._strNickName = roomInfo.arrInfo[i]._strNickName;
                        this.arrInfo[i]._nSex = roomInfo.arrInfo[i]._nSex;
                        this.arrInfo[i]._nLv = roomInfo.arrInfo[i]._nLv;
                        this.arrInfo[i]._nVipLv = roomInfo.arrInfo[i]._nVipLv;
                        this.arrInfo[i]._nMemberLv = roomInfo.arrInfo[i]._nMemberLV;
                    }
                }
            }
        }

        #region constant

        /// <summary>
        /// EntryRoom blocks NewPlayer rooms only when Level is greater than 10; a role at exactly
        /// level 10 can still enter.
        /// </summary>
        public const int PROTECTED_LEVEL = 10;

        // 每页显示的房间数
        public const int ROOM_COUNT_ONE_PAGE = 6;
        #endregion constant

        bool m_onlyShowFree;
        bool m_IsNeedRefreshRoomList;
        bool m_waitingCreateResult;
        bool m_waitingRoomDetail;
        bool m_waitingJoinDetail;
        bool m_waitingRoomList;

        /// <summary>
        /// Milliseconds, taken from DateTime.Now ticks, of the last room list request; 0 lets the
        /// first request through.
        /// </summary>
        double m_lastRequstTimePos;

        RoomType m_current_room_type;
        public RoomType CurRoomType
        {
            get { return m_current_room_type; }
            set { m_current_room_type = value; }
        }

        int m_current_room_ID;
        public int CurRoomID
        {
            get { return m_current_room_ID; }
            set { m_current_room_ID = value; }
        }

        string m_current_room_password;
        public string CurPassword
        {
            get { return m_current_room_password; }
            set { m_current_room_password = value; }
        }
        public bool OnlyShowFree
        {
            get { return m_onlyShowFree; }
            set { m_onlyShowFree = value; }
        }

        int m_curPage;
        public int CurRoomPageIdx
        {
            get { return m_curPage; }
        }

        RoomDetail m_roomDetail;

        List<RoomInfo> m_roomArr;

        CRoomMananger()
        {
            m_onlyShowFree = true;
            m_roomDetail = null;
            m_curPage = 0;
            m_roomArr = new List<RoomInfo>();

            m_waitingCreateResult = false;
            m_waitingRoomDetail = false;
            m_waitingJoinDetail = false;
            m_waitingRoomList = false;

            m_lastRequstTimePos = 0;

            m_current_room_type = RoomType.RoomType_NewPlayer;
        }

        static CRoomMananger s_instance = null;
        public static CRoomMananger GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new CRoomMananger();
            }
            return s_instance;
        }

        /// <summary>
        /// Clears only the waiting flags; the room list, current page and search result are left in
        /// place.
        /// </summary>
        public void Reset()
        {
            m_waitingCreateResult = false;
            m_waitingRoomDetail = false;
            m_waitingJoinDetail = false;
            m_waitingRoomList = false;
        }

        public bool IsDataReady
        {
            get
            {
                // True while no room list request is outstanding, or once IsInFreshAwake has
                // forced the flag clear.
                return !m_waitingRoomList;
            }
        }

        public void ClearRoomList()
        {
            m_roomArr.Clear();
        }

        public bool IsInFreshAwake()
        {
            // Elapsed time in milliseconds since the last list request. For example, a call 400 ms
            // after a request returns false, while one 1500 ms after returns true.
            double elapsed = System.DateTime.Now.Ticks / (double)System.TimeSpan.TicksPerMillisecond - m_lastRequstTimePos;
            // 请求过于频繁,立即返回
            if (elapsed >= 0 && elapsed < 1000)
            {
                return false;
            }else
            {
                // 1秒后强制解除等待状态
                m_waitingRoomList = false;
                return true;
            }
        }

        /// <summary>
        /// 请求某一房间页
        /// </summary>
        /// <param name="pageIndex"></param>
        public void RequestRoomPage(int pageIndex)
        {
            RequestRoomPage(pageIndex, m_onlyShowFree, m_current_room_type);
        }

        /// <summary>
        /// 请求某一房间页
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="isShowOnlyFree"></param>
        public void RequestRoomPage(int pageIndex, bool isShowOnlyFree, RoomType roomType)
        {

            // A throttled call is dropped without a hint and without changing any state.
            if (!IsInFreshAwake())
            {
                return;
            }

            if (pageIndex < 0)
            {
                pageIndex = 0;
            }

            CMsgRequestRoomList msg = new CMsgRequestRoomList();
            // The index is shifted to one-based, so pageIndex 2 is sent as nPage 3.
            msg.nPage = pageIndex + 1; //请求的页面，1-n，0无效
            msg.nRoomType = (int)roomType;
            msg.nSelectFlag = isShowOnlyFree ? 1 : 0; //选择标识，1 有房间、0 所有的房间
            CRoot.GetInstance().GetNetService().SendMsgStruct(msg);

            m_waitingRoomList = true;
            // The timestamp is taken after sending, and IsInFreshAwake measures the next interval
            // from it.
            m_lastRequstTimePos = System.DateTime.Now.Ticks / (double)System.TimeSpan.TicksPerMillisecond;
        }

        public void OnFreshRoomList(SMsgRoomList msg)
        {
            Debug.Log("OnFreshRoomList");
            m_waitingRoomList = false;

            IsNeedRefreshRoomList = true;

            // The reply's one-based page is stored back as zero-based, so nCurPage 3 becomes
            // CurRoomPageIdx 2.
            m_curPage = msg.nCurPage - 1;

            m_roomArr.Clear();
            // Relies on arrRoomInfo holding at least nRoomNum entries; the previous list is
            // cleared first, so only this page is kept.
            for (int i = 0; i < msg.nRoomNum; i++)
            {
                RoomInfo room = new RoomInfo();
                room._nRoomId = msg.arrRoomInfo[i]._nRoomId;

                int realNum = msg.arrRoomInfo[i]._nFemaleNum + msg.arrRoomInfo[i]._nMaleNum;

                room._nRoomState = (enumRoomState)msg.arrRoomInfo[i]._nRoomState;
                // A room that is not Dancing but has four or more members is shown as Full; for
                // example, 2 girls and 2 boys in a Free room becomes Full.
                if (room._nRoomState != enumRoomState.Dancing && realNum >= 4)
                {
                    room._nRoomState = enumRoomState.Full;
                }
                room._strRoomName = msg.arrRoomInfo[i]._strRoomName;
                room._bIsLocked = msg.arrRoomInfo[i]._nIsLocked == 1 ? true : false;
                room._nSongLv = msg.arrRoomInfo[i]._nSongLv;
                room._nPlayMode = msg.arrRoomInfo[i]._nPlayMode;
                room._nKeyMode = msg.arrRoomInfo[i]._nKeyMode;

                room._memberInfo = new int[realNum];
                room._topCardLeftTime = msg.arrRoomInfo[i]._topLeftTime;
                // Girls fill the first slots, so 1 female and 2 male members give [Girl, Boy,
                // Boy].
                for (int j = 0; j < room._memberInfo.Length; j++)
                {
                    if (j < msg.arrRoomInfo[i]._nFemaleNum)
                    {
                        room._memberInfo[j] = (int)enumRoleSex.RoleSex_Girl;
                    }
                    else
                    {
                        room._memberInfo[j] = (int)enumRoleSex.RoleSex_Boy;
                    }
                }

                m_roomArr.Add(room);
            }
        }

        /// <summary>
        /// 获取房间信息
        /// </summary>
        /// <param name="roomIndex"></param>
        /// <returns></returns>
        public RoomInfo GetRoomInfo(int roomIndex)
        {
            if (0 > roomIndex || m_roomArr.Count <= roomIndex)
            {
                return null;
            }

            return m_roomArr[roomIndex];
        }

        public bool IsNeedRefreshRoomList
        {
            get { return m_IsNeedRefreshRoomList; }
            set { m_IsNeedRefreshRoomList = value; }
        }

        /// <summary>
        /// 房间검색
        /// </summary>
        public void SearchRoom(int roomId)
        {
            if (m_waitingRoomDetail)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("Room_Waiting_Room_Detail", true);
            }
            else
            {
                CMsgSearchRoom msg = new CMsgSearchRoom();
                msg.nRoomId = roomId;
                msg.nRoomType = (int)CurRoomType;
                CRoot.GetInstance().GetNetService().SendMsgStruct(msg);

                m_waitingRoomDetail = true;
                // A search also re-requests the current list page, which the one-second limit may
                // drop.
                RequestRoomPage(CurRoomPageIdx);
            }
        }

        public void OnRoomInfo(SMsgRoomInfo roomInfo)
        {
            m_waitingRoomDetail = false;

            // Only result 1 is treated as not found; every other result is stored as a detail for
            // GetSearchResult.
            if (roomInfo.nResult == 1)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("Room_Not_Exist", true);
            }
            else
            {
                m_roomDetail = new RoomDetail(roomInfo);
            }
        }

        /// <summary>
        /// The result can be read only once: the first call returns it and clears it, so a second
        /// call returns null until another reply arrives.
        /// </summary>
        public RoomDetail GetSearchResult()
        {
            RoomDetail rd = m_roomDetail;
            m_roomDetail = null;
            return rd;
        }

        /// <summary>
        /// 房间创建
        /// </summary>
        public void CreateRoom(string roomName, string pwd, bool isUseTopCard)
        {
            if (m_waitingCreateResult)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("Room_Waiting_Create_Result", true);
            }
            else
            {
                // 检查敏感词汇
                if (CSensitiveWordManager.GetInstance().IfExistSensitiveWord(roomName))
                {
                    CMsgManager.GetInstance().PushHintUseTextHelp("Room_Invalid_Name_Exist_Sensitive_Word", true);
                    return;
                }

                CMsgCreateRoom msg = new CMsgCreateRoom();
                msg.nSceneModel = 2000; //场景
                msg.nItemID = isUseTopCard ? 10006 : 0; // 房间置顶卡道具ID，如果为0 则为普通创建
                msg.roomName = roomName;
                msg.password = pwd;
                msg.nRoomType = (int)CurRoomType;

                CRoot.GetInstance().GetNetService().SendMsgStruct(msg);

                // Stays set until OnCreateResult or Reset, refusing further create requests
                // meanwhile.
                m_waitingCreateResult = true;
            }
        }

        public void OnCreateResult(int result)
        {
            m_waitingCreateResult = false;

            // Results 1 to 3 show the matching hint; any other result clears the flag silently.
            if (result == 1)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("Room_Invalid_Name_Out_Of_Max_Len", true);
            }
            else if (result == 2)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("Room_Invalid_Pwd_Out_Of_Max_Len", true);
            }
            else if (result == 3)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("Room_Hall_Is_Full", true);
            }
        }

        public void QuickJoin()
        {
            // Quick entry uses entry type 1 and room id -1, and passes the localized default room
            // name in the password slot.
            EntryRoom(1, -1, CTextHelp.GetInstance().GetText("Room_Default_Name"));
        }

        public void JoinRoom(int roomId)
        {
            EntryRoom(0, roomId, string.Empty);
        }

        public void JoinRoomWithPassword()
        {
            // Uses CurRoomID and CurPassword, which the caller must set beforehand.
            EntryRoom(0, CurRoomID, CurPassword);
        }

        public void EntryRoom(int entryType, int roomId, string pwd)
        {
            EntryRoom(entryType, (int)CurRoomType, roomId, pwd);
        }

        public void EntryRoom(int entryType, int roomType, int roomID, string pwd)
        {
            // The level check runs before the waiting check, so a blocked entry shows a hint
            // without setting m_waitingJoinDetail.
            if (roomType == (int)RoomType.RoomType_NewPlayer 
                && IHelp.GetMainRole().GetNetProperty().GetInt("Level", 0) > PROTECTED_LEVEL)
            {
                CMiscHelp.ShowMessageHint("cant_create_or_join_new_player_room", true);
                return;
            }

            if (m_waitingJoinDetail)
            {
                CMiscHelp.ShowMessageHint("Room_Waiting_Join_Result", true);
            }
            else
            {
                CMsgEntryRoom msg = new CMsgEntryRoom();
                msg.nEntryType = entryType; // 进入方式 0=指定进入 ，1=快速进入
                msg.nRoomId = roomID;     // 类型为指定进入 房间ID ，否则为-1
                msg.password = pwd;      // 房间密码 
                msg.nRoomType = roomType;

                CRoot.GetInstance().GetNetService().SendMsgStruct(msg);

                // Stays set until OnEntryResult or Reset, so a second join attempt meanwhile only
                // shows the waiting hint.
                m_waitingJoinDetail = true;
            }
        }

        public void OnEntryResult(int result)
        {
            m_waitingJoinDetail = false;

            // Any positive result triggers a page request, including codes below that show failure
            // hints; 0 or a negative result does not.
            if (result > 0)
            {
                // 如果进入成功，则提前请求房间列表
                RequestRoomPage(CurRoomPageIdx);
            }

            // Codes 1 to 4 and 7 show a hint; any other code only clears the waiting flag.
            if (result == 1)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("Room_Is_Full", true);
            }
            else if (result == 2)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("Room_Not_Exist", true);
            }
            else if (result == 3)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("Room_Error_Password", true);
            }
            else if (result == 4 || result == 7)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("Room_In_Game", true);
            }
        }
    }
}
