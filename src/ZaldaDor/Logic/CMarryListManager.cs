/*
 * Singleton window manager for the marriage room list and bless ranking screen. Network replies
 * hand data to InitMarryData and InitBlessData, and the Refresh methods then push the stored lists
 * into the uiMarryList component. The request methods send messages through the net service or a
 * CDataArray. Room page requests are throttled to one per second and set a pending flag.
 * RefreshMarryListData clears that flag, and so does IsInFreshAwake once the second has passed.
 * InitUI must succeed before any Refresh or ChangeClicked call, because only InitUI assigns the UI
 * component.
 */
using System.Collections.Generic;
using ZaldaDor.Logic;
using UnityEngine;
using ZaldaDor.Net.Protocol;


namespace ZaldaDor.Logic
{
    /**
     * 婚礼列表管理器
     * */
    public class CMarryListManager : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// Created lazily and never reset, so data fields outlive DestroyUI unless they are
        /// overwritten.
        /// </summary>
        static CMarryListManager s_Instance;

        //UI脚本
        private uiMarryList mUIMarryList;

        //显示的数据
        List<MarryListItemData> allData;

        MarryListItemData myData;
        List<MarryListItemData> otherList;

        //分页数据
        public int MaxPage = 0;
        public int CurPage = 0;

        //当前是否发生了变化
        public bool MarryChanged = false;
        public bool BlessChanged = false;

        /// <summary>
        /// True while a page request is pending; IsDataReady returns its negation.
        /// </summary>
        private bool m_MarryRoomList = false;

        /// <summary>
        /// Seconds of realtimeSinceStartup at the last sent page request. Starting at 0 means
        /// requests made during the first second after startup are dropped.
        /// </summary>
        private double m_lastRequstTimePos = 0;

        //龙珠排行
        List<BlessListData> blessData;

        public  bool MarryStart = false;
        public bool MarryEnd = false;

        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        CMarryListManager()
        {
            PushAtlasMat("ui/MarriageSystem/marryRoom/mat/marryRoom");
            PushAtlasMat("ui/MarriageSystem/marryRoom/mat/marryRoomTop");
        }

        //返回个性挂接实例
        public static CMarryListManager GetInstance()
        {
            if (null != s_Instance)
                return s_Instance;

            s_Instance = new CMarryListManager();
            return s_Instance;
        }

        //------------------------------------------------------------------
        // CUIWidgetScriptProxy
        //------------------------------------------------------------------		
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_MarryList;
        }

        public bool IfActive()
        {
            return null != GetUI() && GetUI().activeSelf;
        }

        public override GameObject InitUI()
        {
            GameObject ptr = base.InitUI();
            if (null == ptr)
                return null;

            // The shop avatar stays hidden while this window exists; DestroyUI re-enables it.
            shopModel.GetInstance().SetAvatarEnable(false);
            mUIMarryList = ptr.GetComponent<uiMarryList>();
            return ptr;
        }

        public override void DestroyUI()
        {
            shopModel.GetInstance().SetAvatarEnable(true);
            base.DestroyUI();
            myData = null;
        }

        public void InitMarryData(MarryListItemData myData, List<MarryListItemData> otherData)
        {
            this.myData = myData;
            this.otherList = otherData;

            // Rebuilt on every call with the player's own entry first, so index 0 is the own room
            // when myData is set. otherData must not be null, since AddRange throws on null.
            this.allData = new List<MarryListItemData>();
            if (null != myData)
            {
                this.allData.Add(myData);
            }

            this.allData.AddRange(otherData);

            this.MarryChanged = true;
        }

        public void InitBlessData(List<BlessListData> data, int result)
        {

            if (null == this.blessData)
            {
                this.blessData = new List<BlessListData>();
            }
            // Packets accumulate here until RequestBlessList clears the list; only result 1, the
            // last packet, flags BlessChanged.
            this.blessData.AddRange(data);

            if (result == 1)//最后一个包
            {
                this.BlessChanged = true;
            }
        }

        /// <summary>
        /// 在接受到最新的服务器信息之前，清空排行数据
        /// </summary>
        public void ClearOldBlessData()
        {
            if (null != this.blessData)
            {
                this.blessData.Clear();
            }
        }


        //服务器返回可刷新信息时
        //将数据刷新到界面上
        public void RefreshMarryListData()
        {
            m_MarryRoomList = false;//the data is ready now
            mUIMarryList.Init(allData);
        }

        public void RefreshBlessListData()
        {
            mUIMarryList.InitBless(this.blessData);
        }

        public void RequestRoomPage(int page)
        {
            // Example: with the last request at 10.3 s, a call at 10.8 s gives 0.5 and is dropped,
            // while a call at 11.3 s is sent.
            if ((Time.realtimeSinceStartup - m_lastRequstTimePos) < 1.0)      //1S 之内
            { return; }

            m_lastRequstTimePos = Time.realtimeSinceStartup;

            CMsgRequestMarryList msg = new CMsgRequestMarryList();
            msg.nSelectType = 0;
            msg.nPage = page;
            CRoot.GetInstance().GetNetService().SendMsgStruct(msg);

            m_MarryRoomList = true;//in fresh situation
        }

        public void RequestApplyMarry()
        {
            CDataArray param = new CDataArray();

            param.Push((int)MessageID.CGSingleApplyMarry);
            // Only the message ID is pushed, so the request carries no payload.
            param.Flush();
        }

        public void RequestEntryMarryRoom(int entryType, int roomType, int roomId)
        {
            CMsgEntryMarryRoom param = new CMsgEntryMarryRoom();

            param.nEntryType = entryType;
            param.nRoomId = roomId;
            param.nRoomType = roomType;
            CRoot.GetInstance().GetNetService().SendMsgStruct(param);
        }

        /// <summary>
        /// 从服务器请求龙珠排行
        /// 上线时降该请求发送至好友界面，或贝壳点击龙珠排行按钮
        /// </summary>
        public void RequestBlessList()
        {
            // Clearing first keeps packets from an earlier request from mixing with the new reply.
            ClearOldBlessData();
            CDataArray param = new CDataArray();

            param.Push((int)MessageID.CMarry_blessListRequest);
            param.Flush();
            IHelp.GetLogManager().LogConsole("###request bless list");

        }

        //点击获取页面
        public void ChangeClicked(int no)
        {
            // no is a 1-based index into a three-column grid: no=5 gives row 1, col 1, and no=3
            // gives row 0, col 2.
            int row = (no - 1) / 3;
            int col = (no - 1) % 3;
            mUIMarryList.OnClickCellItem(row, col);
        }

        //返回当前数据是否刷新完毕
        public bool IsDataReady
        {
            get { return !m_MarryRoomList; }
        }

        public bool IsInFreshAwake()
        {
            // Uses the same one-second window as RequestRoomPage; once it has elapsed, the pending
            // flag is dropped even if no reply arrived.
            if (Time.realtimeSinceStartup - m_lastRequstTimePos >= 1.0)
            {
                m_MarryRoomList = false;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
