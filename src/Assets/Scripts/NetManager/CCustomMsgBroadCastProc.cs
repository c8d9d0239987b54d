/*
 * Routes custom broadcast messages to handlers keyed by the integer at index 1 of the message, and
 * builds the lookup table on first use. Type 1 plays a miss animation on the role whose user ID is
 * at index 2. Type 2 plays, on that role, the dance face whose index is at 3. Unknown types are
 * logged as warnings and dropped.
 */
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Framework.Scene;
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Net;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework;

namespace ZaldaDor.Net
{
    public static class CCustomMsgBroadCastProc
    {
        public static void OnBroadCastMsg(CDataArray msg)
        {
            // Called on every message so that the table exists before the lookup; later calls
            // return immediately.
            OnInit();
            int iType = msg.GetInt(1, 0);
            CNetMainLogic._ProcCustomMsg ProcCustomMsg = null;
            if (s_ArrayBroadCastProc.TryGetValue(iType, out ProcCustomMsg))
            {
                ProcCustomMsg(msg);
            }
            else
            {
                IHelp.GetLogManager().LogAuto("[Warning] : Can't Find Call Back BroadCastProc ID" + iType.ToString());
                return;
            }
    
        }

        private static void OnBroadCastTenMiss(CDataArray msg)
        {
            long lUserId = msg.GetLong(2/*服务器说广播协议AddMissInfo，第3个参数代表广播消息类型*/, -1);
            // No miss animation is played during show time.
            if (CSceneEffectManager.GetInstance().IsInShowTime())
            {
                return;
            }
            ISceneRole pMySelfRole = IHelp.GetSceneManager().FindRoleByUserID(lUserId);
            if (pMySelfRole != null && pMySelfRole.IsValid() && pMySelfRole.IsEnable())
            {
                CBeatKeyManager pBeatKeyManager = IHelp.GetBeatKeyManager();
                if (null == pBeatKeyManager)
                {
                    return ;
                }
                // Outside heart mode, every second section requires a PosPoint of at least 1000. A
                // server index of 3 becomes 4, which is even, so a role with 800 gets no
                // animation. An index of 2 becomes 3 and plays regardless. An index of -1 becomes
                // 0 and is excluded from the check.
                if(CDanceModeManager.PlayMode != ENUM_PLAY_MODE.PLAY_MODE_HEART)
                {
                    int iCurSectionCount = CDanceModeManager.GetDanceModeIns().GetServerSectionIndex();
                    iCurSectionCount++;
                    if (iCurSectionCount != 0 && iCurSectionCount % 2 == 0)
                    {
                        if (1000/*正气度低于50%*/ > pMySelfRole.GetNetProperty().GetInt("PosPoint", 0))
                            return;
                    }
                }

                // Sex 0 picks the boy clip and any other value the girl clip. The end time is set
                // 0.001 s before the clip length.
                AnimationClip missAnim = pMySelfRole.GetSex() == 0 ? CAnimManager.GetAnimClip("misc/boy/B_Miss") : CAnimManager.GetAnimClip("misc/girl/G_Miss");
                if (null != missAnim)
                {
                    pMySelfRole.PlayAnimClip(missAnim, "animMiss", 1.0f, missAnim.length - 0.001f, 0, true, 0);
                    pMySelfRole.Update(0.0001f);
                }
            }
        }

        private static void OnBroadCastDanceFace(CDataArray msg)
        {
            long lUserId = msg.GetLong(2/*服务器说广播协议AddDanceFaceInfo，第3个参数代表广播消息类型*/, -1);
            // Both values default to -1 when absent, and the index is passed on without a range
            // check.
            int danceFaceIndex = msg.GetInt(3,-1);
            ISceneRole pMySelfRole = IHelp.GetSceneManager().FindRoleByUserID(lUserId);
            if (pMySelfRole != null)
            {
                pMySelfRole.PlayDanceFace(danceFaceIndex);
            }
        }
      
        #region 委托管理_Delegate_Proc
        private static void OnInit()
        {
            if (s_ArrayBroadCastProc != null)
                return;
            // Keys must be distinct because Dictionary.Add throws on a duplicate; each message
            // type is registered here.
            s_ArrayBroadCastProc = new Dictionary<int, CNetMainLogic._ProcCustomMsg>();
            {/*正气度小于50%十次MISS消息*/ s_ArrayBroadCastProc.Add(1, OnBroadCastTenMiss); }
            s_ArrayBroadCastProc.Add(2, OnBroadCastDanceFace);
        }

        private static Dictionary<int, CNetMainLogic._ProcCustomMsg> s_ArrayBroadCastProc;//Delegate管理
        #endregion
    }
}
