/*
 * Emulates server replies for a local dance match between the main role and NPCs. Outgoing client
 * messages are looked up by the integer ID in their first slot, and a matched handler builds the
 * reply locally instead of the message going to a server. Each handler reads match state from
 * CPveManager, CDanceModeManager and the scene. It then dispatches SMsgChangeProperty messages
 * that move roles' PosPoint, and SMsgCustom messages whose arrays start with a type tag from 1 to
 * 4. The current leader and runner-up live in static fields shared by every handler, so section
 * results must arrive in order and Reset must run between matches.
 */
using System;
using System.Collections.Generic;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Net;
using ZaldaDor.Net.Protocol;

namespace ZaldaDor.Logic
{
    public class CServerSimulator
    {
        /// <summary>
        /// Maps a client message ID to the handler that answers it locally; it is filled once in
        /// the constructor.
        /// </summary>
        Dictionary<int, On2ServerMsg> m_DicPtrCallServer;
        /// <summary>
        /// Leader and runner-up, each with its user ID and the PosPoint it had before being moved;
        /// static so the static handlers can update them.
        /// </summary>
        static stWinerRole m_Winer, m_SliverWiner;
        /// <summary>
        /// True until the score-mode key handler records its first leader; after that, every leader
        /// change must first restore the old leader's position.
        /// </summary>
        static bool m_IsFirstTime;

        /// <summary>
        /// Constructing a simulator replaces the static leader state, so a second instance resets
        /// whatever the first was tracking.
        /// </summary>
        public CServerSimulator()
        {
            m_Winer = new stWinerRole();
            m_SliverWiner = new stWinerRole();
            m_IsFirstTime = true;

            m_DicPtrCallServer = new Dictionary<int, On2ServerMsg>();
            m_DicPtrCallServer.Add( 100, OnC2SMsg_ReturnLobby );
            m_DicPtrCallServer.Add( 102, OnC2SMsg_SectionResult );
            m_DicPtrCallServer.Add( 103, OnC2SMsg_OnRoleComplete );
            m_DicPtrCallServer.Add( 104, OnC2SMsg_Key_Result );
            // 自定义消息组播
            m_DicPtrCallServer.Add( 106, CCustomMsgBroadCastProc.OnBroadCastMsg );
        }

        /// <summary>
        /// Returns true when the message was handled here and so needs no real server; returns
        /// false for any unmapped ID, including the -1 read from an empty array.
        /// </summary>
        public bool Intercept2ServerMsg( CDataArray array )
        {
            int msgId = array.GetInt( 0, -1 );
            On2ServerMsg recvMsg = null;
            if( m_DicPtrCallServer.TryGetValue( msgId, out recvMsg ) )
            {
                recvMsg( array );
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Puts both tracked roles back to the -1 sentinels and re-arms the first-time path, so a
        /// new match starts without stale leaders.
        /// </summary>
        public void Reset()
        {
            m_Winer.Reset();
            m_SliverWiner.Reset();
            m_IsFirstTime = true;
        }

        #region On2Server

        private static void OnC2SMsg_ReturnLobby( CDataArray msg )
        {
            CRoot.GetInstance().GetNetControl().SetNetState( enumNetState.enumNetStateLogonLobby );
        }

        /// <summary>
        /// Reads slot 1 as the section counter and slots 2 to 6 as score, perfect, cool, hit and
        /// miss counts, with max combo in slot 8. Counter 0 picks the first leader, odd counters
        /// pick a runner-up, and even nonzero counters settle a duel between the two; for example,
        /// counters 0, 1 and 2 run setup, challenger and duel.
        /// </summary>
        private static void OnC2SMsg_SectionResult( CDataArray msg )
        {
            int index = 0;
            int isSectionRank = msg.GetInt( ++index, 0 );
            int mainRoleScore = msg.GetInt( ++index, 0 );
            int mainRolePerfCount = msg.GetInt( ++index, 0 );
            int mainRoleCoolCount = msg.GetInt( ++index, 0 );
            int mainRoleHitCount = msg.GetInt( ++index, 0 );
            int mainRoleMissCount = msg.GetInt( ++index, 0 );
            // Slot 7 is stepped over so the max combo comes from slot 8.
            ++index;
            int mainRoleMaxCombo = msg.GetInt( ++index, 0 );
            // Only even nonzero counters award a win: 2 and 4 do, while 0 and 3 do not.
            bool isEven = ( isSectionRank != 0 && 0 == isSectionRank % 2 );

            int npcCount = CPveManager.GetInstance().GetNpcCount();
            long userId, npcUserId, winedUserId;
            userId = npcUserId = winedUserId = 0;
            // Fills the two user IDs by ref from the main role's score; the first one is treated
            // below as the leader candidate.
            CPveManager.GetInstance().TriggerSectionResult( mainRoleScore, ref userId, ref npcUserId );

            long mainRoleUserId = IHelp.GetMainRole().GetUserId();

            // Self-Defined
            // 自定义改变属性
            SMsgChangeProperty SMsgCP = new SMsgChangeProperty();
            // Exactly one property change is dispatched after the branches below; each branch
            // chooses its target role and PosPoint.
            SMsgCP.m_PropPtr = new CProperty();
            if( 0 == isSectionRank )
            {
                // MSG_RET_PRE_RESULT 
                SMsgCP.ObjectId = userId;
                // 1001 marks the leader; its original PosPoint is saved so it can be put back when
                // it loses.
                SMsgCP.m_PropPtr.SetInt( "PosPoint", 1001 );
                m_Winer.m_UserID = userId;
                m_Winer.m_PosOrg = IHelp.GetSceneManager().FindRoleByUserID( userId ).GetUserProperty().GetInt( "OrgPosPoint", 0 );
            }
            else
            {
                if( isEven )
                {
                    bool isSilverWinerChange = false;
                    // Despite the names, these are the section scores of the current leader and of
                    // the runner-up, whichever roles those are.
                    int mainRoleWinPoint = GetSectionScoreByUserID( m_Winer.m_UserID, mainRoleScore );
                    int npcWinPoint = GetSectionScoreByUserID( m_SliverWiner.m_UserID, mainRoleScore );
                    // The duel loser is sent back to its saved PosPoint and winedUserId records
                    // the winner. When the main role is in the duel it wins ties; otherwise the
                    // leader keeps its place on a tie. Example: leader 500, runner-up 500 with the
                    // main role as runner-up, so the runner-up wins and is promoted.
                    if( mainRoleUserId == m_Winer.m_UserID )
                    {
                        if( mainRoleWinPoint >= npcWinPoint )// MSG_RET_RESULT
                        {
                            SMsgCP.ObjectId = m_SliverWiner.m_UserID;
                            SMsgCP.m_PropPtr.SetInt( "PosPoint", m_SliverWiner.m_PosOrg );
                            winedUserId = mainRoleUserId;
                        }
                        else
                        {
                            SMsgCP.ObjectId = mainRoleUserId;
                            SMsgCP.m_PropPtr.SetInt( "PosPoint", m_Winer.m_PosOrg );
                            winedUserId = m_SliverWiner.m_UserID;

                            // Promotes the runner-up to leader; the runner-up record itself is
                            // left unchanged.
                            m_Winer.m_PosOrg = m_SliverWiner.m_PosOrg;
                            m_Winer.m_UserID = m_SliverWiner.m_UserID;
                            isSilverWinerChange = true;
                        }
                    }
                    else if( mainRoleUserId == m_SliverWiner.m_UserID )
                    {
                        if( npcWinPoint >= mainRoleWinPoint )// MSG_RET_RESULT
                        {
                            SMsgCP.ObjectId = m_Winer.m_UserID;
                            SMsgCP.m_PropPtr.SetInt( "PosPoint", m_Winer.m_PosOrg );
                            winedUserId = mainRoleUserId;

                            m_Winer.m_PosOrg = m_SliverWiner.m_PosOrg;
                            m_Winer.m_UserID = m_SliverWiner.m_UserID;
                            isSilverWinerChange = true;
                        }
                        else
                        {
                            SMsgCP.ObjectId = m_SliverWiner.m_UserID;
                            SMsgCP.m_PropPtr.SetInt( "PosPoint", m_SliverWiner.m_PosOrg );
                            winedUserId = m_Winer.m_UserID;
                        }
                    }
                    else if( mainRoleWinPoint >= npcWinPoint )
                    {
                        SMsgCP.ObjectId = m_SliverWiner.m_UserID;
                        SMsgCP.m_PropPtr.SetInt( "PosPoint", m_SliverWiner.m_PosOrg );
                        winedUserId = m_Winer.m_UserID;
                    }
                    else
                    {
                        SMsgCP.ObjectId = m_Winer.m_UserID;
                        SMsgCP.m_PropPtr.SetInt( "PosPoint", m_Winer.m_PosOrg );
                        winedUserId = m_SliverWiner.m_UserID;

                        m_Winer.m_PosOrg = m_SliverWiner.m_PosOrg;
                        m_Winer.m_UserID = m_SliverWiner.m_UserID;
                        isSilverWinerChange = true;
                    }
                    // A promoted runner-up also gets the leader PosPoint 1001, in a separate
                    // message sent before the main one.
                    if( isSilverWinerChange )
                    {
                        SMsgChangeProperty SMsgCP2 = new SMsgChangeProperty();
                        SMsgCP2.ObjectId = m_Winer.m_UserID;
                        SMsgCP2.m_PropPtr = new CProperty();
                        SMsgCP2.m_PropPtr.SetInt( "PosPoint", 1001 );
                        CRoot.GetInstance().GetNetService().DispatchMessage( SMsgCP2 );
                    }
                }
                else
                {
                    // The runner-up is whichever of the two filled IDs is not already the leader.
                    long sliverWinerUserId = ( m_Winer.m_UserID == userId ) ? npcUserId : userId;

                    SMsgCP.ObjectId = sliverWinerUserId;// MSG_RET_PRE_RESULT 
                    // 1000 marks the runner-up. Its original PosPoint is saved only if the role is
                    // found in the scene; otherwise the previous saved value stays.
                    SMsgCP.m_PropPtr.SetInt( "PosPoint", 1000 );
                    m_SliverWiner.m_UserID = sliverWinerUserId;
                    ISceneRole pRole = IHelp.GetSceneManager().FindRoleByUserID( sliverWinerUserId );
                    if( null != pRole )
                    {
                        m_SliverWiner.m_PosOrg = pRole.GetUserProperty().GetInt( "OrgPosPoint", 0 );
                    }
                }
            }

            CRoot.GetInstance().GetNetService().DispatchMessage( SMsgCP );

            // Create Msg Array.
            CDataArray array = new CDataArray();
            // dispatch all the role data.
            {
                // Tag 2 layout: section counter, role count, then eight values per role with the
                // main role first: user ID, win count, score, perfect, cool, hit, miss and max
                // combo.
                array.Push( 2 );
                array.Push( isSectionRank );
                array.Push( npcCount + 1 );

                int userSectionWinCount = GetWinPoint( mainRoleUserId );
                // Adds this section's win to the stored total; for example, a stored 1 becomes 2
                // when the main role wins an even-counter duel.
                userSectionWinCount = ( isEven && mainRoleUserId == winedUserId ) ? userSectionWinCount + 1 : userSectionWinCount;

                array.Push( mainRoleUserId );
                array.Push( userSectionWinCount );
                array.Push( mainRoleScore );
                array.Push( mainRolePerfCount );
                array.Push( mainRoleCoolCount );
                array.Push( mainRoleHitCount );
                array.Push( mainRoleMissCount );
                array.Push( mainRoleMaxCombo );

                for( int index2 = 0; index2 < npcCount; ++index2 )
                {
                    CDanceNpc npc = CPveManager.GetInstance().GetNpc( index2 );
                    long npcUserId2 = npc.GetUserID();
                    int npcSectionWinCount = GetWinPoint( npcUserId2 );
                    npcSectionWinCount = ( isEven && npcUserId2 == winedUserId ) ? npcSectionWinCount + 1 : npcSectionWinCount;
                    array.Push( npcUserId2 );
                    array.Push( npcSectionWinCount );
                    array.Push( npc.GetSectionScore() );
                    array.Push( npc.GetCurPerfect() );
                    array.Push( npc.GetCurCool() );
                    array.Push( npc.GetCurHit() );
                    array.Push( npc.GetCurMiss() );
                    array.Push( npc.GetMaxComboVal() );
                    // Clears each NPC's section counters after they are copied, so the next
                    // section starts from zero.
                    npc.ResetSectionJudge();
                }
            }

            SimulateSend2MySelf_Custom( array );

            // 如果是当前轮末尾
            if( CDanceModeManager.GetDanceModeIns().GetSectionIndex() + 1 == CDanceModeManager.GetDanceModeIns().GetSectionCount() )
            {
                // Reached only after the last section, when index + 1 equals the count, e.g. index
                // 4 of 5. It sends a tag 3 summary: role count, each role's user ID and total win
                // count, then fourteen revenue fields.
                int totalMaxScore = IHelp.GetBeatKeyManager().GetTotalMaxScore();
                // Create Msg Array.
                CDataArray array2 = new CDataArray();
                // dispatch all the final roles data.
                array2.Push( 3 );
                array2.Push( npcCount + 1 );
                int finalRoleScore = 0;
                int userPoint = 0;
                // These win counts come straight from the stored totals, without the +1 applied in
                // the tag 2 array.
                userPoint = GetWinPointAndScore( mainRoleUserId, ref finalRoleScore );
                array2.Push( mainRoleUserId );
                array2.Push( userPoint );
                for( int index2 = 0; index2 < npcCount; ++index2 )
                {
                    CDanceNpc npc = CPveManager.GetInstance().GetNpc( index2 );
                    long npcUserId2 = npc.GetUserID();
                    userPoint = GetWinPointAndScore( npcUserId2, ref finalRoleScore );
                    array2.Push( npcUserId2 );
                    array2.Push( userPoint );
                }

                // Add Revenue data
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.ExpBase );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.ExpAdd );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.ExpFirstWinFlag );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.ExpDoubleFlag );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.ExpVipFlag );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.ExpLoverFlag );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.ExpMemberFlag );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.GoldBase );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.GoldAdd );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.GoldFirstWinFlag );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.GoldDoubleFlag );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.GoldVipFlag );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.GoldLoverFlag );
                array2.Push( IHelp.GetBeatKeyManager().RevenueDetail.GoldMemberFlag );

                SimulateSend2MySelf_Custom( array2 );
            }
        }

        /// <summary>
        /// Sends the tag 1 array, which carries nothing but its tag, only when the scene's valid
        /// role count equals the main role plus every NPC; otherwise nothing is sent.
        /// </summary>
        private static void OnC2SMsg_OnRoleComplete( CDataArray msg )
        {
            if( IHelp.GetSceneManager().GetRoleValidNum() == ( 1 + CPveManager.GetInstance().GetNpcCount() ) )
            {
                CDataArray array = new CDataArray();
                array.Push( 1 );
                SimulateSend2MySelf_Custom( array );
            }
        }

        /// <summary>
        /// Reads the main role's perfect count from slot 1 and its combo from slot 2, then reports
        /// a tag 4 array: role count, section index and three values per role. The main role's
        /// second value is its perfect count, while each NPC's second value is its section score.
        /// </summary>
        private static void OnC2SMsg_Key_Result( CDataArray msg )
        {
            int index = 0;
            //MSG_KEY_RESULT perfCount, combo, 
            int mainRolePerfCount = msg.GetInt( ++index, 0 );
            int mainRoleCombo = msg.GetInt( ++index, 0 );

            // Create Msg Array.
            int npcCount = CPveManager.GetInstance().GetNpcCount();
            int sectionIndex = CDanceModeManager.GetDanceModeIns().GetSectionIndex();
            CDataArray array = new CDataArray();
            array.Push( 4 );
            array.Push( npcCount + 1 );
            array.Push( sectionIndex );
            array.Push( IHelp.GetMainRole().GetUserId() );
            array.Push( mainRolePerfCount );
            array.Push( mainRoleCombo );
            for( int index2 = 0; index2 < npcCount; ++index2 )
            {
                CDanceNpc npc = CPveManager.GetInstance().GetNpc( index2 );
                array.Push( npc.GetUserID() );
                array.Push( npc.GetSectionScore() );
                array.Push( npc.GetCombo() );
            }
            SimulateSend2MySelf_Custom( array );

            // 判定进阶模式显示谁排名
            if( CPveManager.GetInstance().GetCurStage().GetPlayMode() == ENUM_PLAY_MODE.PLAY_MODE_SCORE )
            {
                // In score play mode the leader marker follows the first ID filled by
                // TriggerSectionResult; nothing is sent when that ID is already the leader.
                long tempNpcUserId = 0, tempMainUserId = 0;
                CPveManager.GetInstance().TriggerSectionResult( mainRolePerfCount, ref tempNpcUserId, ref tempMainUserId );
                if( tempNpcUserId != m_Winer.m_UserID )
                {
                    SMsgChangeProperty SMsgCP = new SMsgChangeProperty();
                    SMsgCP.m_PropPtr = new CProperty();
                    SMsgCP.ObjectId = tempNpcUserId;
                    SMsgCP.m_PropPtr.SetInt( "PosPoint", 1001 );
                    CRoot.GetInstance().GetNetService().DispatchMessage( SMsgCP );

                    // The first leader has no predecessor to restore; for every later change, the
                    // old leader gets back its saved PosPoint before the new one is recorded.
                    if( m_IsFirstTime )
                    {
                        m_IsFirstTime = false;
                        m_Winer.m_UserID = tempNpcUserId;
                        m_Winer.m_PosOrg = IHelp.GetSceneManager().FindRoleByUserID( tempNpcUserId ).GetUserProperty().GetInt( "OrgPosPoint", 0 );
                    }
                    else
                    {
                        // 恢复PreWinner的原始显示位置
                        SMsgChangeProperty SMsgCP075 = new SMsgChangeProperty();
                        SMsgCP075.m_PropPtr = new CProperty();
                        SMsgCP075.ObjectId = m_Winer.m_UserID;
                        SMsgCP075.m_PropPtr.SetInt( "PosPoint", m_Winer.m_PosOrg );
                        CRoot.GetInstance().GetNetService().DispatchMessage( SMsgCP075 );

                        m_Winer.m_UserID = tempNpcUserId;
                        m_Winer.m_PosOrg = IHelp.GetSceneManager().FindRoleByUserID( tempNpcUserId ).GetUserProperty().GetInt( "OrgPosPoint", 0 );
                    }
                }
            }
        }

        #endregion

        #region Utility Inner Func
        /// <summary>
        /// Returns the stored total win count, or 0 when the dance mode holds no total data for the
        /// user.
        /// </summary>
        private static int GetWinPoint( long userID )
        {
            int key = 0;

            CRoleBeatKeyData_Total tempRoleData_Total = CDanceModeManager.GetDanceModeIns().GetData_TotalByUserID( userID, ref key );

            int totalWinCount = ( null == tempRoleData_Total ) ? 0 : tempRoleData_Total.winCount;

            return totalWinCount;
        }

        /// <summary>
        /// Same lookup as GetWinPoint, and it also writes the stored total score to totalScore,
        /// which is 0 when no data exists.
        /// </summary>
        private static int GetWinPointAndScore( long userID, ref int totalScore )
        {
            int key = 0;

            CRoleBeatKeyData_Total tempRoleData_Total = CDanceModeManager.GetDanceModeIns().GetData_TotalByUserID( userID, ref key );

            int totalWinCount = ( null == tempRoleData_Total ) ? 0 : tempRoleData_Total.winCount;

            totalScore = ( null == tempRoleData_Total ) ? 0 : tempRoleData_Total.score;

            return totalWinCount;
        }

        /// <summary>
        /// The main role has no NPC entry, so its score is the one passed in; any ID with no NPC,
        /// including the -1 sentinel, scores 0.
        /// </summary>
        private static int GetSectionScoreByUserID( long userID, int mainRoleScore )
        {
            long mainRoleUserId = IHelp.GetMainRole().GetUserId();
            if( userID == mainRoleUserId )
            {
                return mainRoleScore;
            }
            else
            {
                CDanceNpc tempNpc = CPveManager.GetInstance().GetNpcByUserID( userID );
                return ( null == tempNpc ) ? 0 : tempNpc.GetSectionScore();
            }
        }


        /// <summary>
        /// Wraps the array in a custom message and dispatches it through the local net service as
        /// if a server had sent it; the array's first element is the tag that tells receivers its
        /// layout.
        /// </summary>
        private static void SimulateSend2MySelf_Custom( CDataArray array )
        {
            SMsgCustom msgCustom = new SMsgCustom();
            msgCustom.dataArray = array;

            CRoot.GetInstance().GetNetService().DispatchMessage( msgCustom );
        }

        #region stWinerRole

        /// <summary>
        /// -1 in both fields means no role is tracked.
        /// </summary>
        private class stWinerRole
        {
            public int m_PosOrg;
            public long m_UserID;

            public stWinerRole()
            {
                Reset();
            }

            public void Reset()
            {
                m_PosOrg = -1;
                m_UserID = -1L;
            }
        }

        #endregion
        /// <summary>
        /// Handler signature for the dispatch table; the array still holds the message ID in slot
        /// 0.
        /// </summary>
        private delegate void On2ServerMsg( CDataArray msg );

        #endregion
    }
}
