/*
 * A dance mode built on CDanceMode that stages the pre-song introductions, the section-by-section
 * movement of roles between scene anchor points, the end-of-song win and lose poses, and the
 * result screen. Each role gets a numbered intro clip in OnRoleReady, drawn from a pool that Clear
 * refills with 1..6, so Clear must run before roles become ready. OnStartRoleAnim builds an
 * ordered list of user IDs from the roles' "PosPoint" values. OnCallRoleAnim then walks that list
 * from its last index down to zero through timed event callbacks, showing one role at a time and
 * moving the camera in front of it. OnSectionChanged sets the "IsMaster" and "IsChallenger" user
 * properties, fills the shared CDanceMode.s_roleTask with moves toward anchors, and aims the
 * camera.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Movie;
using ZaldaDor.Logic;

namespace ZaldaDor.DanceMode
{
    /// <summary>
    /// Anchor numbers below 1000 are side positions and 1000/1001 are the two centre positions.
    /// Roles whose net "PosPoint" is 1000 or more are the ones that take the master or challenger
    /// roles in the section logic.
    /// </summary>
    public class CDanceMode_Normal : CDanceMode
    {
        /// <summary>
        /// Pool of intro clip numbers that have not been handed out yet. GetAnimRandomVal removes
        /// each number it returns, so roles that draw from the pool get distinct numbers until
        /// Clear refills it.
        /// </summary>
        private List<int> m_randomAnimList;
        /// <summary>
        /// User IDs in the order used by the intro sequence. OnCallRoleAnim reads it from the
        /// highest index down to 0.
        /// </summary>
        private List<long> m_PVPRoleArray;

        /// <summary>
        /// Both lists start empty. Until Clear fills the pool, GetAnimRandomVal returns 1 for every
        /// role.
        /// </summary>
        public CDanceMode_Normal()
        {
            m_randomAnimList = new List<int>();
            m_PVPRoleArray = new List<long>();
        }
        
#region 预处理

        // 预处理归入继承的PrepareResources
        public override void PrepareResources()
        {
            // Base resources are prepared first. The clip and UI loads below only warm caches;
            // nothing is read back here.
            base.PrepareResources();

            CAnimManager.GetAnimClipCache("misc/ParterDance");
            CAnimManager.GetAnimClipCache("misc/boy/B_WIN02");
            CAnimManager.GetAnimClipCache("misc/girl/G_WIN02");

            CAnimManager.GetAnimClipCache("misc/boy/B_Fail");
            CAnimManager.GetAnimClipCache("misc/girl/G_Fail");

            //UI配置缓存

            IResourceManager.GetInstance().CreateResource("ui/beatkey/musicItems/pk", false);
            IResourceManager.GetInstance().CreateResource("ui/beatkey/musicItems/challeng0", false);
            IResourceManager.GetInstance().CreateResource("ui/beatkey/musicItems/challeng1", false);
            IResourceManager.GetInstance().CreateResource("ui/beatkey/musicItems/Master", false);
            IResourceManager.GetInstance().CreateResource("ui/beatkey/musicItems/challenger", false);

            // 特效/音效配置
            IResourceManager.GetInstance().GetAudioClip("Midi/FriendlyUpgrade");
        }

        /// <summary>
        /// Resets per-song state. The pool is refilled here, not in the constructor, so each song
        /// starts with all six intro clips available.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            m_randomAnimList.Clear();

            // Fills the pool with 1..6, which match the numeric suffixes of the "misc/boy/B_n" and
            // "misc/girl/G_n" clip paths.
            for (int i = 0; i < 6; ++i )
            {
                m_randomAnimList.Add(i+1);
            }

            // Emptied so OnStartRoleAnim builds a fresh order for the next song.
            m_PVPRoleArray.Clear();
        }

        public override void OnRoleReady(ISceneRole roleItem)
        {
            // A null role gets no clip, no "RandomAnim" property and no effect.
            if (roleItem == null)
                return;

            // GetSex() equal to 0 selects the boy clip set; any other value selects the girl set.
            string animPath = (roleItem.GetSex() == 0 ? "misc/boy/B_" : "misc/girl/G_");         

            int iDanceAction = roleItem.GetNetProperty().GetInt("DanceShowAction", 0);
            // A positive "DanceShowAction" overrides the draw and does not consume a pool entry.
            // For example, a value of 3 on a boy role gives "misc/boy/B_3"; a value of 0 or less
            // draws from the pool instead.
            int iAnimTmp = (iDanceAction > 0 ? iDanceAction : GetAnimRandomVal());
            animPath += iAnimTmp.ToString();
            CAnimManager.GetAnimClipCache(animPath);
            // OnCallRoleAnim reads this value back (default 1) to rebuild the same clip path, so
            // this is the link between preparation and the intro.
            roleItem.GetUserProperty().Add("RandomAnim", iAnimTmp);

            // 播放成员特效
            string eff_name = roleItem.GetRoleMemberEffectName();
            // An empty name means no member effect is played.
            if(eff_name != string.Empty)
            {
                roleItem.PlayEffect(eff_name, enumEffectType.enumEffect_Partical, 8000f);
            }
        }
        
#endregion
        /// <summary>
        /// Runs once the music ends and poses every role listed in the total data. The entry at
        /// index 0 gets the WIN clips and scene point 1001; every later entry gets the Fail clips
        /// and a side point.
        /// </summary>
        public override void OnMusicEndRoleAnim()
        {
            // 删除所有挑战者的身份
            for (int i = 0; i < CDanceModeManager.GetDanceModeIns().GetData_TotalCount(); ++i )
            {
                CRoleBeatKeyData_Total pTotalData = CDanceModeManager.GetDanceModeIns().GetData_TotalByIndex(i);
                if(pTotalData == null)
                    continue;

                // Entries whose user is no longer in the scene, or is not valid, are skipped
                // without changing any property.
                ISceneRole pRole = CRoot.GetInstance().GetSceneService().FindRoleByUserID(pTotalData.userId);
                if (pRole == null || pRole.IsValid() == false)
                    continue;

                // Both flags are reset so nothing from the last section carries into the result
                // stage.
                pRole.GetUserProperty().Add("IsMaster", 0);
                pRole.GetUserProperty().Add("IsChallenger", 0);

                // Cached animation is cleared before the finishing clips are played.
                pRole.ClearAnimCached();
                // Index 0 of the total-data list is the one sent to the winner position.
                if (i == 0)
                {
                    pRole.PlayEffect("003", enumEffectType.enumEffect_Partical, 5f);

                    string checkAnimPath = pRole.GetSex() == 0 ? "misc/boy/B_WIN01" : "misc/girl/G_WIN01";
                    AnimationClip pFinishCheck = CAnimManager.GetAnimClip(checkAnimPath);
                    if (null != pFinishCheck)
                    {
                        // WIN01 is played once for its own length minus a millisecond, then the
                        // role is advanced by a tiny time step. WIN02 below is then set as the
                        // idle clip.
                        pRole.PlayAnimClip(pFinishCheck, checkAnimPath, 1, pFinishCheck.length - 0.001f, 0f, true);
                        pRole.Update(0.0001f);
                    }  
                                      
                    string animPath = pRole.GetSex() == 0 ? "misc/boy/B_WIN02" : "misc/girl/G_WIN02";
                    AnimationClip pWinClip = CAnimManager.GetAnimClip(animPath);
                    if (null != pWinClip)
                    {
                        pRole.SetIdleAnim(pWinClip);
                    }

                    // Point 1001 is the same anchor OnSectionChanged uses for the master, so the
                    // index-0 role ends on the centre spot.
                    Transform pWinPos = IHelp.GetSceneManager().GetScenePointTrans(1001);
                    if (null != pWinPos)
                    {
                        pRole.GetTransform().position = pWinPos.position;
                        pRole.GetTransform().rotation = pWinPos.rotation;
                    }
                }
                else
                {
                    string checkAnimPath = pRole.GetSex() == 0 ? "misc/boy/B_Fail01" : "misc/girl/G_Fail01";
                    AnimationClip pFinishCheck = CAnimManager.GetAnimClip(checkAnimPath);
                    if (null != pFinishCheck)
                    {
                        pRole.PlayAnimClip(pFinishCheck, checkAnimPath, 1, pFinishCheck.length - 0.001f, 0f, true);
                        pRole.Update(0.0001f);
                    }  
                                      
                    string animPath = pRole.GetSex() == 0 ? "misc/boy/B_Fail02" : "misc/girl/G_Fail02";
                    AnimationClip pLoseClip = CAnimManager.GetAnimClip(animPath);
                    if (null != pLoseClip)
                    {
                        pRole.SetIdleAnim(pLoseClip);
                    }

                    // Index 1 maps to point 0 and index 2 or higher maps to the point with the
                    // same number. For example, indexes 1, 2 and 3 go to points 0, 2 and 3.
                    int iScenePointInt = 0;
                    if (2 <= i)
                        iScenePointInt = i;
                    Transform pLosePos = IHelp.GetSceneManager().GetScenePointTrans(iScenePointInt);
                    if (null != pLosePos)
                    {
                        pRole.GetTransform().position = pLosePos.position;
                        pRole.GetTransform().rotation = pLosePos.rotation;
                    }
                }
            }
        }

        // 收场回调
        public override void OnBeforeShowResultUI()
        {
            // 只显示主角
            ISceneBaseObj pBase = null;
            // GetRoleObj is called with increasing indexes until it returns null, which ends the
            // scan.
            int i = 0;
            while ((pBase = IHelp.GetSceneManager().GetRoleObj(i++)) != null)
            {
                // Every role except the main role has its user properties cleared and is
                // destroyed, leaving only the main role for the result screen.
                if (IHelp.GetMainRole().GetUserId() != ((ISceneRole)pBase).GetUserId())
                {
                    pBase.GetUserProperty().Clear();
                    pBase.Destroy();
                }
            }

            // Cache cleanup only happens when the package system is in use. HoldResources on the
            // main role is called after protected resources are cleared and before the avatar
            // cache is cleared.
            if (CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                IResourceManager.GetInstance().ClearSpecialCache(IResHelp._FunPathDanceAnim);
                IResourceManager.GetInstance().ClearSpecialCache(IResHelp._FunPathDanceCamera);

                IResourceManager.GetInstance().ClearAllProtectedRes();
                IHelp.GetMainRole().HoldResources();

                IResourceManager.GetInstance().ClearSpecialCache(IResHelp._FunPathAvatar);
            }
        }

        public override void OnShowResultUI()
        {
            // If the prefab is not loaded, no result UI is created and the main role is not moved.
            GameObject pResultPrefab = IResourceManager.GetInstance().GetGameObj("Prefab/DanceScoreRoot");
            if (null != pResultPrefab)
            {
                pResultPrefab = (GameObject)CMiscHelp.Instantiate(pResultPrefab);
                pResultPrefab.name = "DanceScoreRoot";
                pResultPrefab.SetActive(true);
                pResultPrefab.transform.localScale = Vector3.one;
                CDelayBindWndCtrl.DoWithWndEnable(pResultPrefab);

                // Role data is filtered before it is sorted, and both steps happen after the
                // result window has been bound.
                CDanceModeManager.GetDanceModeIns().FilterRoleBeatKeyData();
                CDanceModeManager.GetDanceModeIns().SortRoleResult();

                // 放角色
                if(IHelp.GetMainRole() != null && IHelp.GetMainRole().IsValid())
                {
                    // 归位
                    Transform pDanceCasinoTrans = pResultPrefab.transform.Find("3DRoot/RolePos");
                    // The main role is parented under "3DRoot/RolePos" in the result prefab and
                    // its local transform is reset, so it sits exactly on that slot. If Find
                    // returns null, Unity detaches the role to the scene root instead.
                    IHelp.GetMainRole().GetTransform().parent = pDanceCasinoTrans;
                    IHelp.GetMainRole().GetTransform().localPosition = Vector3.zero;
                    IHelp.GetMainRole().GetTransform().localRotation = Quaternion.identity;
                    IHelp.GetMainRole().GetTransform().localScale = Vector3.one;
                }
            }
        }

#region 动作随机
        /// <summary>
        /// Draws one number from the pool without replacement. When the pool is empty it returns 1,
        /// so a seventh role without "DanceShowAction" reuses clip 1.
        /// </summary>
        private int GetAnimRandomVal()
        {
            if (m_randomAnimList == null || m_randomAnimList.Count == 0)
            {
                return 1;
            }

            // The integer overload of Random.Range excludes its upper bound, so the index is
            // already within 0..Count-1 and the clamp only guards that range.
            int index = UnityEngine.Random.Range(0, m_randomAnimList.Count);
            index = Mathf.Clamp(index, 0, m_randomAnimList.Count - 1);

            // Example: with the pool [1,2,3,4,5,6] and index 2, the call returns 3 and leaves
            // [1,2,4,5,6].
            int tempVal = m_randomAnimList[index];
            m_randomAnimList.RemoveAt(index);

            return tempVal;
        }
#endregion
        
#region 1v1v1v1
        // 角色安排
        public override void OnStartRoleAnim(OnRoleAnimEnd ptrRoleAnimEnd)
        {
            base.OnStartRoleAnim(ptrRoleAnimEnd);

            // Scene role count; minus one, it becomes the first index into m_PVPRoleArray for the
            // countdown in OnCallRoleAnim.
            int iRoleCount = IHelp.GetSceneManager().GetRoleNum();

            m_PVPRoleArray.Clear();
            // In PVE the order is fixed by slot: slots 0..3 look for the roles at points 1, 0, 3,
            // 2. A point with no matching role adds nothing, so the list can be shorter than four.
            if (CPveManager.GetInstance().IsPveMode())
            {
                for (int i = 0; i < 4; ++i )
                {
                    int i_point = 0;
                    switch (i)
                    {                        
                        case 3: i_point = 2; break;
                        case 2: i_point = 3; break;
                        case 1: i_point = 0; break;
                        case 0: i_point = 1; break;
                    }

                    ISceneBaseObj pBase = null;
                    int iIndex = 0;
                    while ((pBase = IHelp.GetSceneManager().GetRoleObj(iIndex++)) != null)
                    {
                        if (i_point == pBase.GetNetProperty().GetInt("PosPoint", -1))
                        {
                            ISceneRole pRole = pBase as ISceneRole;
                            m_PVPRoleArray.Add(pRole.GetUserId());
                            break;
                        }
                    }
                }
            }
            else
            {
                // In PVP there are four passes. Each pass scans points 3, 1, 0, 2 and keeps the
                // not-yet-chosen role with the highest "Fashion" value, and each pass appends
                // exactly one ID.
                for (int j = 0; j < 4; ++j)
                {
                    int intimacy = -1;
                    long userID = 0;

                    for (int i = 0; i < 4; ++i)
                    {
                        int i_point = 0;
                        switch (i)
                        {
                            case 3: i_point = 2; break;
                            case 2: i_point = 0; break;
                            case 1: i_point = 1; break;
                            case 0: i_point = 3; break;
                        }

                        ISceneBaseObj pBase = null;
                        int iIndex = 0;
                        while ((pBase = IHelp.GetSceneManager().GetRoleObj(iIndex++)) != null)
                        {
                            if (i_point == pBase.GetNetProperty().GetInt("PosPoint", -1))
                            {
                                ISceneRole pRole = pBase as ISceneRole;
                                int tempInt = pRole.GetNetProperty().GetInt("Fashion", 0);
                                long tempUserId = pRole.GetUserId();
                                // The strict comparison means a tie keeps the role found earlier
                                // in the 3, 1, 0, 2 scan. For example, a role at point 3 with
                                // Fashion 5 and a role at point 0 with Fashion 9 give the order
                                // [point 0 role, point 3 role, ...]. When no role is left, userID
                                // stays 0 and 0 is appended.
                                if (intimacy < tempInt && !m_PVPRoleArray.Contains(tempUserId))
                                {
                                    intimacy = tempInt;
                                    userID = tempUserId;
                                }
                                break;
                            }
                        }
                    }
                    m_PVPRoleArray.Add(userID);
                }
            }

            ISceneBaseObj pObjBase = null;
            int j_index = 0;
            // All roles are hidden first; OnCallRoleAnim then shows them one at a time.
            while ((pObjBase = IHelp.GetSceneManager().GetRoleObj(j_index++)) != null)
            {
                pObjBase.SetEnable(false);
            }

            // The countdown starts at the last index, so the last ID in m_PVPRoleArray is
            // introduced first and index 0 is introduced last.
            OnCallRoleAnim(true, 0, iRoleCount - 1);

            // Both registered callbacks have empty bodies.
            CSceneEffectManager.GetInstance().RegisterDefaultTimeCallback(OnDefaultEffect);
            CSceneEffectManager.GetInstance().RegisterShowTimeCallback(OnShowTime);
        }

        void OnDefaultEffect(float fTimeDuration)
        {
        }

        void OnShowTime(float fTimeDuration)
        {
        }

        /// <summary>
        /// Introduces the role at m_PVPRoleArray[userData], then schedules itself for userData - 1.
        /// A negative index ends the chain and fires the stored end callback once.
        /// </summary>
        void OnCallRoleAnim(bool firstCall, float fTimeDelta, int userData)
        {
            if (0 > userData)
            {
                // The callback is cleared after it is invoked, so a repeated negative call does
                // not fire it again.
                if (null != m_ptrRoleAnimEnd)
                {
                    m_ptrRoleAnimEnd();
                    m_ptrRoleAnimEnd = null;
                }
                return;
            }

            ISceneRole pRole = IHelp.GetSceneManager().FindRoleByUserID(m_PVPRoleArray[userData]);
            if (null == pRole || null == pRole.GetTransform())
            {
                // A missing role, or one with no transform, is skipped: the next index is
                // scheduled after 2 seconds with no camera work and no effect.
                IHelp.GetEventManager().PushOnce(2, OnCallRoleAnim, userData - 1);
                return;
            }

            ISceneRole pObjRole = null;
            int i = 0;
            while ((pObjRole = IHelp.GetSceneManager().GetRoleObj(i++) as ISceneRole) != null)
            {
                // Only the current role is enabled; every other role stays hidden during its
                // introduction.
                pObjRole.SetEnable(m_PVPRoleArray[userData] == pObjRole.GetUserId());
            }

            // 播放出场动画
            int iRoleSex = pRole.GetNetProperty().GetInt("Sex", 0);
            string animPath = iRoleSex == 0 ? "misc/boy/B_" : "misc/girl/G_";
            int animTmpVal = pRole.GetUserProperty().GetInt("RandomAnim", 1);
            animPath += animTmpVal.ToString();

            AnimationClip pRoleAnimClip = CAnimManager.GetAnimClip(animPath);
            if (null != pRoleAnimClip)
            {
                // The idle clip is cleared so the intro clip is not replaced by an idle loop.
                pRole.SetIdleAnim(null);
                // 不播动作音效
                pRole.PlayAnimClip(pRoleAnimClip, animPath, 1, pRoleAnimClip.length - 0.001f, 0, false);
            }

            CRoot.GetInstance().GetSoundManager().PlayOnce(IResourceManager.GetInstance().GetAudioClip("Midi/FriendlyUpgrade"));
            // The combine effect "204" plays only on high-quality devices.
            if (CAppOSHelp.IsHighQuality())
            {
                pRole.PlayEffect("204", enumEffectType.enumEffect_Combine, 2f);
            }
            pRole.Update(0.0005f);

            UnityEngine.Camera pActiveCamera = CRoot.GetInstance().GetCamera().GetActiveCamera();
            if (null != pActiveCamera)
            {
                // The camera is placed 4 units in front of the role and 1 unit up, looking back
                // along the role's reversed forward vector.
                pActiveCamera.transform.position = pRole.GetTransform().position + 4f * pRole.GetTransform().forward;
                pActiveCamera.transform.position += Vector3.up * 1f;
                
                // The rotation is about the world X axis, not the role's own right axis, and
                // because the matrix has a zero translation, MultiplyPoint3x4 here only rotates
                // the reversed forward direction by -8.3 degrees.
                Quaternion tempq = Quaternion.AngleAxis(-8.3f, Vector3.right);

                Matrix4x4 tempM = Matrix4x4.TRS(
                   new Vector3(0.0f, 0.0f, 0.0f),
                   tempq,
                   new Vector3(1.0f, 1.0f, 1.0f)
                   );

                pActiveCamera.transform.forward = tempM.MultiplyPoint3x4(-pRole.GetTransform().forward);

                // The start pose is stored so each OnCameraMoving call can compute its position
                // from the same base.
                m_cameraPos = pActiveCamera.transform.position;
                m_forward = pActiveCamera.transform.forward;
            }

            IHelp.GetEventManager().Push(0.5f, 0.25f, OnCameraMoving,0);

            // The 2-second delay sets the pace: each role gets about 2 seconds of intro before the
            // next one is shown.
            IHelp.GetEventManager().PushOnce(2f, OnCallRoleAnim, userData - 1);
        }

        Vector3 m_cameraPos;
        Vector3 m_forward;

        /// <summary>
        /// Moves the camera along the stored forward direction and upward in proportion to
        /// fTimeDelta. For example, a value of 0.25 gives 1.3 units forward and 0.275 units up from
        /// m_cameraPos. The position is recomputed each call rather than accumulated.
        /// </summary>
        void OnCameraMoving(bool firstCall, float fTimeDelta, int userData)
        {  
            UnityEngine.Camera pActiveCamera = CRoot.GetInstance().GetCamera().GetActiveCamera();
            if (null != pActiveCamera)
            {
                pActiveCamera.transform.position = m_cameraPos + m_forward * fTimeDelta * 5.2f + Vector3.up * fTimeDelta * 1.1f;
            }
        }
#endregion

#region 段落切换

        /// <summary>
        /// Runs at every server section change. It updates the master and challenger flags, queues
        /// moves into the shared s_roleTask, plays the partner dance in even sections, and points
        /// the camera.
        /// </summary>
        protected override void OnSectionChanged()
        {
            int curSection = GetServerSectionIndex();
            int nextSection= curSection + 1;
            // When the current index equals the section count, the section is treated as the last
            // one: no moves are queued and no intro effect is scheduled.
            bool isLastSection = (curSection == CDanceModeManager.GetDanceModeIns().GetSectionCount()) ? true : false;

            AnimationClip pRoleSectionAnim = CAnimManager.GetAnimClip("misc/ParterDance");

            ISceneRole pRole = null;
            int i = 0;

            // The task list is static and shared through CDanceMode, so it must be cleared before
            // this section's moves are added.
            CDanceMode.s_roleTask.Clear();

            Transform pSceneObjTrans = IHelp.GetSceneManager().GetSceneObj().GetTransform();
            if (null == pSceneObjTrans)
            {
                Debug.LogError("[Errong]: Can't Find Scene Object Transform!!");
            }
            // 两侧锚点数 
            int iHasUsedSideCnt = 0; // 个数
            while ((pRole = CRoot.GetInstance().GetSceneService().GetRoleObj(i++) as ISceneRole) != null)
            {
                int iRolePointType = pRole.GetNetProperty().GetInt("PosPoint", 0);
                // The anchor given in the previous section, or -1 if none, is saved as
                // "OldPosPoint" before "CurPosPoint" is overwritten below.
                int iPreAnchor = pRole.GetUserProperty().GetInt("CurPosPoint", -1); //pre anchor
                // 记录前一个锚点
                pRole.GetUserProperty().Add("OldPosPoint", iPreAnchor);
                // 调整角色状态
                if (1000 > iRolePointType)
                {
                    if (!isLastSection)
                    {
                        pRole.GetUserProperty().Add("IsMaster", 0);
                        pRole.GetUserProperty().Add("IsChallenger", 0);
                    }
                    
                }
                else
                {
                    bool newMaster = 0 != pRole.GetUserProperty().GetInt("IsMaster", 0) || 0 != pRole.GetUserProperty().GetInt("IsChallenger", 0);
                    if (0 == curSection || newMaster)
                    {
                        pRole.GetUserProperty().Add("IsMaster", 1);
                        pRole.GetUserProperty().Add("IsChallenger", 0);
                    }
                    else
                    {
                        pRole.GetUserProperty().Add("IsMaster", 0);
                        pRole.GetUserProperty().Add("IsChallenger", 1);
                    }
                }

                float fMoveTime = 0;

                // fMoveTime stays 0 here, so the section animation below starts with no offset and
                // uses the full remaining time.
                if (!isLastSection && pRole.IsValid())
                {
                    int iAimAnchor = 0;
                    // 寻找目标点
                    stRoleMoveInfo newTask = new stRoleMoveInfo();
                    newTask._userID = pRole.GetUserId();
                    newTask._postionStart = new Vector3(pRole.GetTransform().position.x, pRole.GetTransform().position.y, pRole.GetTransform().position.z);
                    newTask._RotationStart = new Quaternion(pRole.GetTransform().rotation.x, pRole.GetTransform().rotation.y, pRole.GetTransform().rotation.z, pRole.GetTransform().rotation.w);
                    // 观众
                    if (1000 <= iRolePointType)
                    {
                        if (nextSection % 2 != 0)
                        {
                            iAimAnchor = 1001;
                        }
                        else
                        {
                            iAimAnchor = (pRole.GetUserProperty().GetInt("IsMaster", 0) != 0) ? 1001 : 1000;
                        }
                    }
                    // 挑战者
                    else
                    {
                        // Even next sections put the other roles on side anchors 0, 1, 2 in scan
                        // order. Odd sections from 3 onward send the role from a centre anchor to
                        // 0 and otherwise shift it by 2 (for example, 1 becomes 3). Section 1
                        // gives the first role 0 and later roles 2, 3, and so on.
                        if (0 == nextSection % 2)
                        {
                            iAimAnchor = iHasUsedSideCnt;
                            ++iHasUsedSideCnt;
                        }
                        else
                        {
                            if (2 <= nextSection)
                            {
                                if (1000 <= iPreAnchor) // 前一个锚点是胜利者
                                {
                                    iAimAnchor = 0;
                                }
                                else
                                {
                                    iAimAnchor = iPreAnchor + 2;
                                }
                            }
                            else
                            {
                                if (0 == iHasUsedSideCnt)
                                {
                                    iAimAnchor = 0;
                                    iHasUsedSideCnt = 2;
                                }
                                else
                                {
                                    iAimAnchor = iHasUsedSideCnt;
                                    ++iHasUsedSideCnt;
                                }
                            }
                        }
                    }

                    Transform pRoleMoveToAnchor = IHelp.GetSceneManager().GetScenePointTrans(iAimAnchor);
                    // If the anchor transform is missing, the end position and rotation keep their
                    // default values, but the task is still queued.
                    if (null != pRoleMoveToAnchor)
                    {
                        newTask._postionEnd = pRoleMoveToAnchor.position;
                        newTask._RotationEnd = pRoleMoveToAnchor.rotation;
                    }
                    
                    // "CurPosPoint" is stored even when the anchor was missing; the next section
                    // reads it as the previous anchor.
                    pRole.GetUserProperty().Add("CurPosPoint", iAimAnchor);                   
                    CDanceMode.s_roleTask.m_listRoles.Add(newTask);
                }

                // 受动需要播放的动作判断

                if (1000 <= iRolePointType && curSection % 2 != 0)
                {
                }
                else
                {
                    // The partner dance plays only when the next section is even and not 0. The
                    // speed is the BPM divided by 120, so 150 BPM gives 1.25.
                    if (0 != nextSection && 0 == nextSection % 2)
                    {
                        float fRolePlayDuration = CDanceMode.PickLeftTime(nextSection);
                        fRolePlayDuration -= fMoveTime;
                        if (0f < fRolePlayDuration)
                        {
                            // 需要播放的动作时长
                            int iTotalBeat = IHelp.GetBeatKeyManager().GetBpm();
                            float animSpeed = iTotalBeat / 120f;
                            pRole.PlayAnimClip(pRoleSectionAnim, "misc/ParterDance", animSpeed, fRolePlayDuration, fMoveTime, true);
                            pRole.Update(0.0001f);
                        }
                    }
                }
            }

            // In odd next sections the camera watches 1001. In even ones it watches a "posMid"
            // child placed halfway between 1000 and 1001, created once and then reused.
            if (0 != nextSection % 2)
            {
                CRoot.GetInstance().GetCamera().SetWatchTarget(IHelp.GetSceneManager().GetScenePointTrans(1001));
            }
            else
            {
                Transform Tranform_Mid = pSceneObjTrans.Find("posMid");
                if(null == Tranform_Mid)
                {
                    Transform wait = IHelp.GetSceneManager().GetScenePointTrans(1000);
                    Transform have = IHelp.GetSceneManager().GetScenePointTrans(1001);
                    if (null != wait && null != have)
                    {
                        GameObject emptyGameObject = new GameObject();
                        
                        emptyGameObject.transform.parent = pSceneObjTrans;

                        emptyGameObject.name = "posMid";
                        emptyGameObject.transform.localScale = Vector3.one;

                        emptyGameObject.transform.position = Vector3.Lerp(wait.position, have.position, 0.5f);
                        emptyGameObject.transform.rotation = Quaternion.Lerp(wait.rotation, have.rotation, 0.5f);

                        Tranform_Mid = emptyGameObject.transform;
                    }                    
                }

                // If posMid is missing and either centre anchor is missing too, a null target is
                // passed.
                CRoot.GetInstance().GetCamera().SetWatchTarget(Tranform_Mid);
            }

            // The shared move callback is pushed only when at least one move was queued.
            if (0 != CDanceMode.s_roleTask.m_listRoles.Count)
            {
                CRoot.GetInstance().GetEventManager().Push(0f, 0.5f, CDanceMode.OnSectionRoleMoveing);
            }

            // 到达挑战者位置 对台介绍
            if (2 <= nextSection && 0 != nextSection % 2 && !isLastSection)
            {
                IHelp.GetEventManager().PushOnce(0.5f, On3DShowTimeEff);
            }
        }

        protected override void OnSectionChangedClient()
        {
            // In classic key mode, the section change is flagged on ClassicalKeyLogic for its own
            // processing.
            if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS)
            {
                ClassicalKeyLogic.GetInstance().IsMusicSectionChangedClient = true;
            }
        }

        /// <summary>
        /// Plays effect "102" on the first role found with a PosPoint of 1000 or more and then
        /// stops scanning, so at most one role gets it.
        /// </summary>
        static void On3DShowTimeEff(bool firstCall, float fTimeDelta, int userData)
        {
            int i = 0;
            ISceneRole pRole = null;
            while ((pRole = CRoot.GetInstance().GetSceneService().GetRoleObj(i++) as ISceneRole) != null)
            {
                int iRolePointType = pRole.GetNetProperty().GetInt("PosPoint", 0);
                if (1000 <= iRolePointType)
                {
                    pRole.PlayEffect("102", enumEffectType.enumEffect_Combine, 8f);
                    break;
                }
            }  
        }
#endregion
    }
}
