/*
 * Drives the scoring and showcase phase of a dance round. Each entering role gets a show animation
 * number, from the server or drawn without repeats from a pool that Clear refills. At music end,
 * the first totals entry gets winning poses at scene point 1001 and the rest get losing poses.
 * OnStartRoleAnim fixes an order of user ids in m_PVPRoleArray and hides every role.
 * OnCallRoleAnim then shows one role every two seconds, from the last index down to 0, with a
 * moving close-up camera, and finally calls the stored end callback.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Logic;

namespace ZaldaDor.DanceMode
{
    /// <summary>
    /// 成绩评比
    /// </summary>
    public class CDanceMode_Score : CDanceMode
    {
        /// <summary>
        /// Pool of show animation numbers 1 to 6. Clear refills it and GetAnimRandomVal removes
        /// each number it hands out, so roles entering after one Clear get distinct numbers until
        /// the pool runs out.
        /// </summary>
        private List<int>                m_randomAnimList;
        /// <summary>
        /// User ids in showcase order. OnCallRoleAnim uses the index into this list as its
        /// countdown value and plays the highest index first.
        /// </summary>
        private List<long>               m_PVPRoleArray;

        /// <summary>
        /// 镜头前进使用参数
        /// </summary>
        private Vector3                  m_cameraPos;
        /// <summary>
        /// This and m_cameraPos hold the camera pose saved by OnCallRoleAnim when it frames a role.
        /// OnCameraMoving offsets from these values, not from the live camera position.
        /// </summary>
        private Vector3                  m_forward;

        /// <summary>
        /// 构造
        /// </summary>
        public CDanceMode_Score()
        {
            m_randomAnimList = new List<int>();
            m_PVPRoleArray = new List<long>();            
        }
        
        public override void PrepareResources()
        {
            base.PrepareResources();

            // Requests the partner, win and fail clips, the result icons and the upgrade sound up
            // front.
            CAnimManager.GetAnimClipCache("misc/ParterDance");
            CAnimManager.GetAnimClipCache("misc/boy/B_WIN02");
            CAnimManager.GetAnimClipCache("misc/girl/G_WIN02");
            CAnimManager.GetAnimClipCache("misc/boy/B_Fail");
            CAnimManager.GetAnimClipCache("misc/girl/G_Fail");

            IResourceManager.GetInstance().CreateResource("ui/beatkey/musicItems/pk", false);
            IResourceManager.GetInstance().CreateResource("ui/beatkey/musicItems/challeng0", false);
            IResourceManager.GetInstance().CreateResource("ui/beatkey/musicItems/challeng1", false);
            IResourceManager.GetInstance().CreateResource("ui/beatkey/musicItems/Master", false);
            IResourceManager.GetInstance().CreateResource("ui/beatkey/musicItems/challenger", false);

            IResourceManager.GetInstance().GetAudioClip("Midi/FriendlyUpgrade");
        }

        /// <summary>
        /// 清理
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            m_randomAnimList.Clear();
            // Refills the pool with 1 to 6, so each round starts with all six show animations
            // available.
            for(int i = 0; i < 6; ++i)
            {
                m_randomAnimList.Add(i + 1);
            }

            m_PVPRoleArray.Clear();
        }
        
        /// <summary>
        /// 角色进入
        /// </summary>
        /// <param name="roleItem"></param>
        public override void OnRoleReady(ISceneRole roleItem)
        {
            if (roleItem != null)
            {
                string animName = roleItem.GetSex() == 0 ? "misc/boy/B_" : "misc/girl/G_";

                int danceShowAction = roleItem.GetNetProperty().GetInt("DanceShowAction", 0);
                // A positive DanceShowAction from the net properties takes precedence, and only
                // otherwise is a number drawn, so such roles do not use up the pool.
                int animRandomVal = danceShowAction > 0 ? danceShowAction : GetAnimRandomVal();
                CAnimManager.GetAnimClipCache(animName);

                // OnCallRoleAnim later appends this number to the sex prefix, so value 3 for a
                // female role gives the clip name misc/girl/G_3.
                roleItem.GetUserProperty().Add("RandomAnim", animRandomVal);
                roleItem.PlayEffect(roleItem.GetRoleFashionEffectName(), enumEffectType.enumEffect_Partical, 8000);                
            }
        }

        /// <summary>
        /// 规定节奏时间或者由舞步自动判定
        /// </summary>
        public override void OnMusicEndRoleAnim()
        {
            // Walks the totals in index order: index 0 gets the winning treatment and every other
            // index the losing one. Entries with no data, or with no valid role in the scene, are
            // skipped but still use up their index.
            for (int i = 0; i < CDanceModeManager.GetDanceModeIns().GetData_TotalCount(); ++i)
            {
                CRoleBeatKeyData_Total temp = CDanceModeManager.GetDanceModeIns().GetData_TotalByIndex(i);
                if (temp == null) continue;

                var destRole = CRoot.GetInstance().GetSceneService().FindRoleByUserID(temp.userId);
                if (destRole == null || !destRole.IsValid()) continue;

                                        // Master and challenger marks are reset to 0 and cached
                                        // animations are dropped before the new poses are applied.
                                        destRole.GetUserProperty().Add("IsMaster", 0);
                                        destRole.GetUserProperty().Add("IsChallenger", 0);
                                        destRole.ClearAnimCached();

                                        if (i == 0)
                    {
                        destRole.PlayEffect("003", enumEffectType.enumEffect_Partical, 5);
                                                
                                                string animName = destRole.GetSex() == 0 ? "misc/boy/B_WIN01" : "misc/girl/G_WIN01";
                        AnimationClip animClip = CAnimManager.GetAnimClip(animName);
                        if (null != animClip)
                        {
                                                        int params_AnimPriority = 1;
                                                        // The clip is played once with priority 1 and no
                                                        // transition, ending 0.001 seconds before its
                                                        // length, and the role is then updated by a tiny
                                                        // step; the losing branch does the same.
                                                        float params_AnimTimeEnd = animClip.length - 0.001f;
                                                        float params_AnimTransTime = 0;
                                                        destRole.PlayAnimClip(animClip, animName, params_AnimPriority, params_AnimTimeEnd, params_AnimTransTime, true, 0.0f);
                                                        destRole.Update(0.0001f);
                        }
                        string idleAnimName = destRole.GetSex() == 0 ? "misc/boy/B_WIN02" : "misc/girl/G_WIN02";
                        AnimationClip idleAnimClip = CAnimManager.GetAnimClip(idleAnimName);
                                                if (null != idleAnimClip)
                                                {
                                                        destRole.SetIdleAnim(idleAnimClip);
                                                }
                        //设置位置
                        Transform scenePointTrans = IHelp.GetSceneManager().GetScenePointTrans(1001);
                        if (null != scenePointTrans)
                        {
                            // The winner is placed at scene point 1001, the same point that
                            // OnChangeDancePos makes the camera watch.
                            destRole.GetTransform().position = scenePointTrans.position;
                            destRole.GetTransform().rotation = scenePointTrans.rotation;                            
                        }	
                    }
                    else
                    {
                                                string animName = destRole.GetSex() == 0 ? "misc/boy/B_Fail01" : "misc/girl/G_Fail01";
                        AnimationClip animClip = CAnimManager.GetAnimClip(animName);
                        if (null != animClip)
                        {
                                                        int params_AnimPriority = 1;
                                                        float params_AnimTimeEnd = animClip.length - 0.001f;
                                                        float params_AnimTransTime = 0;
                                                        destRole.PlayAnimClip(animClip, animName, params_AnimPriority, params_AnimTimeEnd, params_AnimTransTime, true, 0.0f);
                                                        destRole.Update(0.0001f);
                        }
                        //设置动作No.2 idle动作
                        string idleAnimName = destRole.GetSex() == 0 ? "misc/boy/B_Fail02" : "misc/girl/G_Fail02";
                        AnimationClip idleAnimClip = CAnimManager.GetAnimClip(idleAnimName);
                                                if (null != idleAnimClip)
                                                {
                                                        destRole.SetIdleAnim(idleAnimClip);
                                                }
                        //设置位置
                        int pointPos = 0;
                        // Losers at index 1 go to point 0, and those at index 2 or more go to the
                        // point equal to their index. Indexes 1, 2 and 3 therefore land on points
                        // 0, 2 and 3, and point 1 is not used here.
                        if (2 <= i)
                        {
                            pointPos = i;
                        }
                        Transform scenePointTrans = IHelp.GetSceneManager().GetScenePointTrans(pointPos);
                        if (null != scenePointTrans)
                        {
                            destRole.GetTransform().position = scenePointTrans.position;
                            destRole.GetTransform().rotation = scenePointTrans.rotation;
                        }	
                    }
            }
        }

        /// <summary>
        /// 显示结算界面之前
        /// </summary>
        public override void OnBeforeShowResultUI()
        {
            //只显示自己的
            ISceneBaseObj roleObj = null;
            int byIndex = 0;
            // Destroys every scene role except the main role, clearing its user properties first,
            // so only the player's own role remains for the result screen.
            while ((roleObj = IHelp.GetSceneManager().GetRoleObj(byIndex++)) != null)
            {
                if (IHelp.GetMainRole().GetUserId() != ((ISceneRole)roleObj).GetUserId())
                {
                    roleObj.GetUserProperty().Clear();
                    roleObj.Destroy();
                }
            }
            
            if( CResourceAdapter.GetInstance().IfUsePkgSystem() ) 
            {
                // Runs only when the package system is in use. The dance animation and camera
                // caches and the protected resources are cleared, the main role then holds its
                // resources, and the avatar cache is cleared only after that.
                IResourceManager.GetInstance().ClearSpecialCache(IResHelp._FunPathDanceAnim);
                IResourceManager.GetInstance().ClearSpecialCache(IResHelp._FunPathDanceCamera);
                IResourceManager.GetInstance().ClearAllProtectedRes();

                IHelp.GetMainRole().HoldResources();
                IResourceManager.GetInstance().ClearSpecialCache(IResHelp._FunPathAvatar);
            }
        }

        /// <summary>
        /// 显示结算界面的时候
        /// </summary>
        public override void OnShowResultUI()
        {
            GameObject preObj = IResourceManager.GetInstance().GetGameObj("Prefab/DanceScoreRoot");
            if (null != preObj)
            {
                // The instance is named DanceScoreRoot and activated. After binding, the beat data
                // is filtered and sorted before the main role is moved in.
                GameObject rootObj = (GameObject)CMiscHelp.Instantiate(preObj);
                rootObj.name = "DanceScoreRoot";
                rootObj.SetActive(true);
                rootObj.transform.localScale = Vector3.one;

                //delay bind wnd for init data
                CDelayBindWndCtrl.DoWithWndEnable(rootObj);

                //服务器通知：哪些人分数是为0
                CDanceModeManager.GetDanceModeIns().FilterRoleBeatKeyData();

                //服务器通知：分数排序
                CDanceModeManager.GetDanceModeIns().SortRoleResult();

                //主角绑定到结算Root上
                if (IHelp.GetMainRole() != null && IHelp.GetMainRole().IsValid())
                {
                    // The main role is reparented under 3DRoot/RolePos of the new instance and its
                    // local transform is reset, so it stands exactly at that anchor with unit
                    // scale.
                    Transform transRolePos = rootObj.transform.Find("3DRoot/RolePos");
                    IHelp.GetMainRole().GetTransform().parent = transRolePos;
                    IHelp.GetMainRole().GetTransform().localPosition = Vector3.zero;
                    IHelp.GetMainRole().GetTransform().localRotation = Quaternion.identity;
                    IHelp.GetMainRole().GetTransform().localScale = Vector3.one;

                                }
            }
        }

        /// <summary>
        /// 开始进行角色动作演出
        /// </summary>
        /// <param name="ptrRoleAnimEnd"></param>
        public override void OnStartRoleAnim(OnRoleAnimEnd ptrRoleAnimEnd)
        {
            base.OnStartRoleAnim(ptrRoleAnimEnd);
            //请求角色动作方法

                        int _nRoleNum = IHelp.GetSceneManager().GetRoleNum();
            // The showcase list is rebuilt on every call.
            m_PVPRoleArray.Clear();
            if (CPveManager.GetInstance().IsPveMode())
            {
                // PVE order: loop steps 0 to 3 look for PosPoint 1, 0, 3 and 2 in turn, and each
                // adds the first role found there. A point with no role adds nothing, so the list
                // can hold fewer than four ids.
                for (int i = 0; i < 4; ++i)
                {
                    int posPt = 0;
                    switch (i)
                    {
                        case 3: posPt = 2; break;
                        case 2: posPt = 3; break;
                        case 1: posPt = 0; break;
                        case 0: posPt = 1; break;
                    }
                    ISceneBaseObj roleObj = null;
                    int byIndex = 0;
                    while ((roleObj = IHelp.GetSceneManager().GetRoleObj(byIndex++)) != null)
                    {
                        if (posPt == roleObj.GetNetProperty().GetInt("PosPoint", -1))
                        {
                            var roleItem = roleObj as ISceneRole;
                            m_PVPRoleArray.Add(roleItem.GetUserId());
                            break;
                        }
                    }
                }
            }
            else
            {
                // PvP order: four rounds, each picking the not-yet-chosen role with the highest
                // Fashion value among points 3, 1, 0 and 2, scanned in that order. The strict
                // comparison keeps the earlier scanned role on a tie, and a round that finds no
                // role adds user id 0.
                for (int i = 0; i < 4; ++i)
                {
                    int fashionStar = -1;
                    long fashionUserId = 0;
                    for (int k = 0; k < 4; ++k)
                    {
                        int posPt = 0;
                        switch (k)
                        {
                            case 3: posPt = 2; break;
                            case 2: posPt = 0; break;
                            case 1: posPt = 1; break;
                            case 0: posPt = 3; break;
                        }
                        ISceneBaseObj roleObj = null;
                        int byIndex = 0;
                        while ((roleObj = IHelp.GetSceneManager().GetRoleObj(byIndex++)) != null)
                        {
                            if (posPt == roleObj.GetNetProperty().GetInt("PosPoint", -1))
                            {
                                var roleItem = roleObj as ISceneRole;

                                int curFashion = roleItem.GetNetProperty().GetInt("Fashion", 0);
                                long userId = roleItem.GetUserId();
                                // Example: Fashion 5 at point 3, 9 at point 1, 9 at point 0 and 2
                                // at point 2 gives the order point 1, point 0, point 3, point 2.
                                // With four roles the showcase plays this order backwards, lowest
                                // Fashion first.
                                if (fashionStar < curFashion && !m_PVPRoleArray.Contains(userId))
                                {
                                    fashionStar = curFashion;
                                    fashionUserId = userId;
                                }
                                break;
                            }
                        }
                    }

                    m_PVPRoleArray.Add(fashionUserId);
                }
            }

            ISceneBaseObj tempDest = null;
            int tempIndex = 0;
            // Every role is hidden; OnCallRoleAnim enables only the role being shown.
            while ((tempDest = IHelp.GetSceneManager().GetRoleObj(tempIndex++)) != null)
            {
                tempDest.SetEnable(false);
            }

            // Starts the showcase at index role count - 1 and counts down. With no roles the value
            // is -1, and the end callback fires immediately.
            OnCallRoleAnim(true, 0, _nRoleNum - 1);

            // The two effect callbacks swap between each role's fashion effect and the main role's
            // 1008 or 1009 effect.
            CSceneEffectManager.GetInstance().RegisterDefaultTimeCallback(OnDefaultEffect);
            CSceneEffectManager.GetInstance().RegisterShowTimeCallback(OnShowTime);
        }

        /// <summary>
        /// ActiveData Changed
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="old"></param>
        /// <param name="cur"></param>
        protected override void OnActiveDataChanged(long userID, CRoleBeatKeyData_Active old, CRoleBeatKeyData_Active cur)
        {
            base.OnActiveDataChanged(userID, old, cur);
            // Only flags ClassicalKeyLogic to refresh the score, then repositions roles for the
            // new active data.
            ClassicalKeyLogic.GetInstance().IsNeedRefreshScore = true;

            this.OnChangeDancePos();
        }

        protected override void OnSectionChangedClient()
        {
            // The section-change flag is set only in classic key mode; other modes ignore the
            // event.
            if( CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS) 
            {
                ClassicalKeyLogic.GetInstance().IsMusicSectionChangedClient = true; //更改节奏走位场景点
            }
        }

        /// <summary>
        /// OnPlayResultChanged
        /// </summary>
        /// <param name="userID"></param>
        protected override void OnPlayResultChanged(long userID)
        {
            ClassicalKeyLogic.GetInstance().IsNeedRefreshPlayResult = true;            
            // Only the latest user id is kept, so several changes before ClassicalKeyLogic reads
            // it leave just the last one.
            ClassicalKeyLogic.GetInstance().RefreshedUserID = userID; 
        }

        private int GetAnimRandomVal()
        {
            // An empty pool yields 1, so later roles can share animation 1.
            if (null == m_randomAnimList || m_randomAnimList.Count == 0)
            {
                return 1;
            }
            // Random.Range with int bounds excludes the maximum, so index lies in 0 to Count - 1,
            // and the drawn value is then removed. Example: with the pool 1 to 6, index 2 returns
            // 3 and leaves 1, 2, 4, 5, 6.
            int index = UnityEngine.Random.Range(0, m_randomAnimList.Count);
            index = UnityEngine.Mathf.Clamp(index, 0, m_randomAnimList.Count - 1);
            int retVal = m_randomAnimList[index];
            m_randomAnimList.RemoveAt(index);
            return retVal;
        }

        /// <summary>
        /// Default-time callback: stops every role's fashion effect and gives the main role effect
        /// 1008 on high quality, or 1009 otherwise. OnShowTime reverses both, so the two must pick
        /// the effect id the same way.
        /// </summary>
        private void OnDefaultEffect(float fTimeDuration)
        {
            long nMainRoleId = CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId();
            int byIndex = 0;
            ISceneBaseObj roleObj = null;
            while ((roleObj = CRoot.GetInstance().GetSceneService().GetRoleObj(byIndex++)) != null)
            {
                ISceneRole roleItem = roleObj as ISceneRole;
                string effectName = roleItem.GetRoleFashionEffectName();
                roleItem.StopEffect(effectName, enumEffectType.enumEffect_Partical);

                if (roleItem.GetUserId() == nMainRoleId)
                {
                    if (CAppOSHelp.IsHighQuality())
                    {
                        roleItem.PlayEffect("1008", enumEffectType.enumEffect_Partical, 8000);
                    }
                    else
                    {
                        roleItem.PlayEffect("1009", enumEffectType.enumEffect_Partical, 8000);
                    }
                }
            }
        }

        /// <summary>
        /// Show-time callback: restarts each role's fashion effect and stops the quality-dependent
        /// effect that OnDefaultEffect gave the main role.
        /// </summary>
        private void OnShowTime(float fTimeDuration)
        {
            long nMainRoleId = CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId();
            int byIndex = 0;
            ISceneBaseObj roleObj = null;
            while ((roleObj = CRoot.GetInstance().GetSceneService().GetRoleObj(byIndex++)) != null)
            {
                ISceneRole roleItem = roleObj as ISceneRole;
                string effectName = roleItem.GetRoleFashionEffectName();
                roleItem.PlayEffect(effectName, enumEffectType.enumEffect_Partical, 8000);

                if (roleItem.GetUserId() == nMainRoleId)
                {
                    if (CAppOSHelp.IsHighQuality())
                    {
                        roleItem.StopEffect("1008", enumEffectType.enumEffect_Partical);
                    }
                    else
                    {
                        roleItem.StopEffect("1009", enumEffectType.enumEffect_Partical);
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fTimeDelta"></param>
        /// <param name="userData"></param>
        private void OnCallRoleAnim(bool firstCall, float fTimeDelta, int userData)
        {
            // userData is the index into m_PVPRoleArray. Once it drops below 0, the stored end
            // callback runs once and is cleared, which ends the chain.
            if (0 > userData)
            {
                if (null != m_ptrRoleAnimEnd)
                {
                    m_ptrRoleAnimEnd();
                    m_ptrRoleAnimEnd = null;
                }
                return;
            }
            ISceneRole piRole = IHelp.GetSceneManager().FindRoleByUserID(m_PVPRoleArray[userData]);
            // A role that is missing or has no transform is skipped, and the next lower index is
            // scheduled after the same two seconds.
            if (null == piRole || null == piRole.GetTransform())
            {
                IHelp.GetEventManager().PushOnce(2.0f, OnCallRoleAnim, userData - 1);
                return;
            }

            int byIndex = 0;
            ISceneRole destObj = null;
            // Only the role being shown is enabled; all others are disabled.
            while ((destObj = IHelp.GetSceneManager().GetRoleObj(byIndex++) as ISceneRole) != null)
            {
                destObj.SetEnable(m_PVPRoleArray[userData] == destObj.GetUserId());
            }

            // The clip name is the sex prefix plus the stored RandomAnim number, default 1. For
            // example, Sex 0 and RandomAnim 4 give misc/boy/B_4.
            int nSex = piRole.GetNetProperty().GetInt("Sex", 0);
            string strAnimName = nSex == 0 ? "misc/boy/B_" : "misc/girl/G_";
            int nRandomAnim = piRole.GetUserProperty().GetInt("RandomAnim", 1);
            strAnimName += nRandomAnim.ToString();

            AnimationClip animClip = CAnimManager.GetAnimClip(strAnimName);
            if (null != animClip)
            {
                // The idle clip is cleared before the show clip is played once, ending 0.001
                // seconds before its length, with no transition.
                piRole.SetIdleAnim(null);

                int params_AnimPriority = 1;
                float params_AnimTimeEnd = animClip.length - 0.001f;
                float params_AnimTransTime = 0;
                bool params_LoopFading = false;
                float params_StopFadeTime = 0;

                piRole.PlayAnimClip(animClip, strAnimName, params_AnimPriority, params_AnimTimeEnd, params_AnimTransTime, params_LoopFading, params_StopFadeTime);
            }

            #region sound effect

            CRoot.GetInstance().GetSoundManager().PlayOnce(IResourceManager.GetInstance().GetAudioClip("Midi/FriendlyUpgrade"));

            #endregion	

            // Effect 204 plays for 2 seconds only on high quality, while the sound above plays in
            // every case.
            if (CAppOSHelp.IsHighQuality())
            {
                piRole.PlayEffect("204", enumEffectType.enumEffect_Combine, 2.0f);
            }

            piRole.Update(0.0005f);

            UnityEngine.Camera activeCamera = CRoot.GetInstance().GetCamera().GetActiveCamera();
            if (null != activeCamera)
            {
                // The camera sits 4 units in front of the role and 1 unit up. It faces along the
                // role's reversed forward, tilted by 8.3 degrees about the world X axis, and this
                // pose is stored for OnCameraMoving.
                activeCamera.transform.position = piRole.GetTransform().position +
                                       piRole.GetTransform().forward * 4.0f;
                activeCamera.transform.position += Vector3.up * 1.0f;

                Quaternion qual = Quaternion.AngleAxis(-8.3f, Vector3.right);
                Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, qual, Vector3.one);
                activeCamera.transform.forward = matrix.MultiplyPoint3x4(-piRole.GetTransform().forward);

                m_cameraPos = activeCamera.transform.position;
                m_forward = activeCamera.transform.forward;
            }

            // Starts the camera motion events and schedules the next role after 2 seconds with
            // index userData - 1.
            IHelp.GetEventManager().Push(0.5f, 0.25f, OnCameraMoving, 0);

            IHelp.GetEventManager().PushOnce(2.0f, OnCallRoleAnim, userData - 1);
        }

        private void OnCameraMoving(bool firstCall, float fTimeDelta, int userData)
        {
            UnityEngine.Camera activeCamera = CRoot.GetInstance().GetCamera().GetActiveCamera();
            if (null != activeCamera)
            {
                // The position is computed from the saved start pose on each call, not added to
                // the current one. For example, fTimeDelta 0.25 puts the camera 1.3 units along
                // the saved forward and 0.275 units up from the start.
                activeCamera.transform.position = m_cameraPos +
                    m_forward * fTimeDelta * 5.2f + Vector3.up * fTimeDelta * 1.1f;
            }
        }

        private void OnChangeDancePos()
        {
            // isEnd is true when the active queue index is the last one; roles then keep their
            // place.
            bool isEnd = 
                (ClassicalKeyLogic.GetInstance().ActiveQueueIndex + 1 
                    == ClassicalKeyLogic.GetInstance().GetQueueCount()) ? true : false;

            ISceneRole destObj = null;
            int byIndex = 0;
            while((destObj = (ISceneRole)CRoot.GetInstance().GetSceneService().GetRoleObj(byIndex++)) != null) 
            {
                // PosPoint comes from the net properties, and CurPosPoint is the point last
                // applied here. Its -1 default makes the first call count as a change for any net
                // point.
                int curPosPoint = destObj.GetNetProperty().GetInt("PosPoint", 0);
                int tempPosPt = destObj.GetUserProperty().GetInt("CurPosPoint",-1);

                destObj.GetUserProperty().Add("OldPosPoint", tempPosPt); 

                //如果是最后一个位置则不动作
                if (false == isEnd && destObj.IsValid() && curPosPoint != tempPosPt)
                {
                    // Roles move only when the queue is not at its last entry, the role is valid,
                    // and the point actually changes.
                    destObj.SetScenePoint(curPosPoint);
                }

                 // CurPosPoint is recorded even when the role did not move.
                 destObj.GetUserProperty().Add("CurPosPoint", curPosPoint);

                // Effect 003 starts only when a role crosses from a point below 1000 to 1000 or
                // above, for example from 2 to 1001. Any other update stops it, including staying
                // at 1001.
                if (1000 > tempPosPt && 1000 <= curPosPoint)
                {
                    destObj.PlayEffect("003", enumEffectType.enumEffect_Partical, 2);
                }
                else
                {
                    destObj.StopEffect("003", enumEffectType.enumEffect_Partical);
                }
            }

            // The camera always watches scene point 1001, where the winner stands at music end.
            Transform transPoint = IHelp.GetSceneManager().GetScenePointTrans(1001);
            CRoot.GetInstance().GetCamera().SetWatchTarget(transPoint);
        }
    }

}
