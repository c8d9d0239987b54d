/*
 * Owns the current scene's objects: the scene model, the main role, a role list that also holds
 * plain objects, and a prop list. CreateGameObj is the entry point: it first looks for an existing
 * object, and otherwise builds one by type, stores it in the right list and adds it as a child of
 * this service. Lookups by GameObject, name, user ID or client index walk these lists, and the
 * Destroy methods remove entries from them. PlayMutualAnim stages a two-role interaction
 * animation, caches the roles' and camera's placement in a dictionary under a counter key, and
 * schedules a one-shot event that restores everything from that entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
namespace ZaldaDor.Framework.Scene
{
    public class CSceneService : ILogicBase
    {
        public CSceneService()
        {
            m_Scene = null;
            m_MainRole = null;
            m_SceneID = -1;
            m_RoleNum = 0;

            m_SceneObjArrayRole = new List<ISceneBaseObj>();
            m_SceneObjArrayProp = new List<CScenePropModel>();

            m_lastMutualLabor = 0;
            m_dicMutual = new Dictionary<int, CMutualCachedInfo>();
            
            // The service registers itself as a child of the root while it is being constructed.
            CRoot.GetInstance().AddChild(this);
        }
        
        //获得物体所在的根部
        public static Transform GetRoot(Transform objTrans)
        {
            // This climbs parents until it reaches a transform without one. A null input returns
            // null, and a transform with no parent returns itself.
            Transform pRootNode = objTrans;
            while (null!=pRootNode)
            {

                if (null == pRootNode.parent)
                {
                    break;
                }

                pRootNode = pRootNode.parent;
            }
            
            return pRootNode;
        }
        
        //通过所在的物体获得初始角色
        public static Transform GetRoleRoot(Transform objTrans)
        {
            // This walks upward from the given transform, including the transform itself, and
            // returns the first one with a child named Bip01, or null if none has one.
            Transform pRootNode = objTrans;
            while (null!=pRootNode)
            {

                if (null!=pRootNode.Find("Bip01"))
                {
                    return pRootNode;
                }


                pRootNode = pRootNode.parent;
            }
            
            return null;
        }
        
        //获取场景关联点transform
        public Transform GetScenePointTrans(int posIndex)
        {
            // m_Scene is read directly instead of through GetSceneObj, so this never creates the
            // scene.
            CSceneModelObj sceneModelObj = m_Scene;
            Transform sceneTransform = (null != sceneModelObj) ? sceneModelObj.GetTransform() : null;
            // For example, posIndex 2 looks up stagePos/pos2 under the scene transform. Null is
            // returned if the scene, its transform or the point is missing.
            Transform pRetTrans = (null != sceneTransform) ? sceneTransform.Find("stagePos/pos" + posIndex.ToString()) : null;
            
            return pRetTrans;
        }

        //设置当前场景ID
        public int GetSceneID()
        {
            return m_SceneID;
        }
        public void SetSceneID(int ID)
        {
            m_SceneID = ID;

            // GetSceneUserProperty goes through GetSceneObj, so the scene object is created if
            // absent. The scene object starts loading its prefab when its SceneID user property
            // changes to a new value.
            CDataProperty sceneDataProp = GetSceneUserProperty();

            if (null != sceneDataProp)
            {
                sceneDataProp.Add("SceneID", ID);
            }

            
        }

        public void SetRoleNum(int Num)
        {
            m_RoleNum = Num;
        }

        public void BeforeChangeScene(string old, string Newname)
        {
            // Only leaving a scene named exactly stage informs the main role; a null or any other
            // old name is ignored.
            if ((old != null) && (old.CompareTo("stage") == 0))
            {
                if (m_MainRole != null)
                {
                    m_MainRole.OnChangeScene(old, Newname);
                }
                
            }
        }

        public int GetRoleNum()
        {
            // The main role is held apart from the list, so it adds one when present. For example,
            // 3 list entries plus a main role give 4; plain objects in the list are counted as
            // well.
            int mainRoleNum = (m_MainRole!=null)?1:0;
            return m_SceneObjArrayRole.Count + mainRoleNum;
        }

        public ISceneBaseObj GetRoleObj(int nIndex)
        {
            // With a main role, index 0 is the main role and later indexes shift down by one, so
            // index 3 reads list entry 2. Without a main role, index 0 is list entry 0. An
            // out-of-range index returns null.
            int pushIndex = nIndex;
            if (m_MainRole != null)
            {
                if(nIndex == 0)
                    return m_MainRole;
                pushIndex = nIndex - 1;
            }
            if (0 <= pushIndex && m_SceneObjArrayRole.Count > pushIndex)
            {
                ISceneBaseObj pRole=m_SceneObjArrayRole[pushIndex];
                return pRole;
            }
            return null;
        }

        public int GetRoleReadyNum ()
        {
            // The count covers the main role and each non-null list entry whose IsReady is true.
            int readyNum = 0;
            if (null !=  m_MainRole && m_MainRole.IsReady())
            {
                readyNum ++;
            }

            for (int index=0; index <m_SceneObjArrayRole.Count; index ++)
            {
                if (m_SceneObjArrayRole[index] != null && m_SceneObjArrayRole[index].IsReady())
                {
                    readyNum ++;
                }
            }
            return readyNum;
        }

        public int GetRoleValidNum()
        {
            // The count covers the main role and each non-null list entry whose IsValid is true.
            int valid = 0;
            if (null != m_MainRole && m_MainRole.IsValid())
            {
                valid++;
            }
            for (int index = 0; index < m_SceneObjArrayRole.Count; index++)
            {
                if (m_SceneObjArrayRole[index] != null && m_SceneObjArrayRole[index].IsValid())
                {
                    valid ++;
                }
            }
            return valid;
        }

        public CProperty GetSceneNetProperty()
        {
            CSceneModelObj sceneObj = GetSceneObj();
            // GetSceneObj creates the scene object when none exists, so this does not fail for
            // lack of a scene.
            return (null != sceneObj) ? sceneObj.GetNetProperty() : null;
        }

        public CDataProperty GetSceneUserProperty()
        {
            CSceneModelObj sceneObj = GetSceneObj();
            return (null != sceneObj) ? sceneObj.GetUserProperty() : null;
        }

        protected override void OnPaintEnd()
        {
            
            CImageHelp.Flush();
        }

        public void OnAfterUpdate()
        {
            if (m_MainRole != null)
            {
                // The main role is updated before the list entries; list entries are updated only
                // while enabled.
                m_MainRole.OnAfterAnimUpdate();
            }


            for (int i = 0; i < m_SceneObjArrayRole.Count; i++)
            {
                if (m_SceneObjArrayRole[i].IsEnable())
                {
                    m_SceneObjArrayRole[i].OnAfterAnimUpdate();
                }
            }
        }

        public ISceneBaseObj CreateGameObj(string strName, enumSceneObjType type)
        {
            //判断是否已经是有定义过
            ISceneBaseObj newObj = null;
            
            // The first phase looks for an existing object. The scene type reuses m_Scene, roles
            // and props are searched by name, the main role is never looked up here, and other
            // types are searched in every collection by name. The prop and other-object searches
            // can also wrap a scene GameObject with that name into a new list entry.
            if (type == enumSceneObjType.SCENE_OBJ_SCENE)
            {
                newObj = m_Scene;
            }
            else if (type == enumSceneObjType.SCENE_OBJ_MAIN_ROLE)
            {
                newObj = null;
            }
            else if (type == enumSceneObjType.SCENE_OBJ_ROLE)
            {
                newObj = FindSceneRoleByName(strName);
            }
            else if (type == enumSceneObjType.SCENE_OBJ_ITEM_MISC)
            {
                newObj = FindPropItemByName(strName);
            }
            else //其他对象 进行查找判定
            {
                newObj = FindGameObj(strName);
            }

            

            // A found object is renamed and returned without OnCreate or AddChild, so those run
            // only once, when an object is built below.
            if (newObj != null)
            {
                newObj.SetName(strName);
                
                return newObj;
            }
            
            if (type == enumSceneObjType.SCENE_OBJ_MAIN_ROLE)
            {
                // An existing main role is returned as is, without being renamed.
                if (m_MainRole != null)
                {
                    return m_MainRole;
                }
                m_MainRole = new CMainRole();
                
                newObj = m_MainRole;
            }
            else if (type == enumSceneObjType.SCENE_OBJ_SCENE)
            {
                // A new scene object replaces m_Scene; this branch is reached only when m_Scene
                // was null.
                m_Scene = new CSceneModelObj();
                newObj = m_Scene;
            }
            else if (type == enumSceneObjType.SCENE_OBJ)
            {
                // Plain objects share the role list with roles, which is why several methods
                // filter that list by type.
                newObj = new ISceneBaseObj();
                m_SceneObjArrayRole.Add(newObj);
            }
            else if (type == enumSceneObjType.SCENE_OBJ_ROLE)
            {
                newObj = new ISceneRole();
                m_SceneObjArrayRole.Add(newObj);
            }
            else if (type == enumSceneObjType.SCENE_OBJ_ITEM_MISC)
            {
                CScenePropModel pItem = new CScenePropModel();
                newObj = pItem;
                m_SceneObjArrayProp.Add(pItem);
            }
            else
            {
                // An unknown type is logged and returns null without creating anything.
                IHelp.GetLogManager().LogAuto("[Error]: Unknow Scene AddObj Type => " + type.ToString());
                
                newObj = null;
                return null;
            }
            
                     
            // Every newly built object gets OnCreate, then its name, then is added as a child of
            // this service, in that order.
            newObj.OnCreate();


            newObj.SetName(strName);
            
            AddChild(newObj);

            return newObj;
        }

        public CMainRole GetMainRole()
        {
            // The main role is created lazily under the name mainRole.
            if (m_MainRole == null)
            {
                LoadMainRole();
            }
            
            return m_MainRole;
        }

        public CSceneModelObj GetSceneObj()
        {
            // The scene object is created lazily under the name scene.
            if (m_Scene == null)
            {
                LoadScene();   
            }

            return m_Scene;
        }
        
        public bool PlayMutualAnim( string mutualName, long senderUserID, long receiverUserID )
        {
            // An empty interaction name, or a role interacting with itself, is refused.
            if ( string.IsNullOrEmpty(mutualName) || senderUserID == receiverUserID )
            {
                return false;
            }
            
            ISceneRole senderRole = FindRoleByUserID(senderUserID);
            ISceneRole receiverRole = FindRoleByUserID(receiverUserID);
            // Both roles must exist, be valid and enabled, and not already carry the
            // IsPlayMutualAnim flag, so a role takes part in at most one interaction at a time.
            if ( senderRole == null || senderRole.IsValid() == false 
                || senderRole.IsEnable() == false || senderRole.GetUserProperty().GetInt("IsPlayMutualAnim", 0)!= 0
                || receiverRole == null || receiverRole.IsValid() == false 
                || receiverRole.IsEnable() == false || receiverRole.GetUserProperty().GetInt("IsPlayMutualAnim", 0)!= 0 )
            {
                return false;
            }
            
            int senderSex = senderRole.GetNetProperty().GetInt( "Sex", 0 );
            int receiverSex = receiverRole.GetNetProperty().GetInt( "Sex", 0 );
            AnimationClip senderClip = null;
            AnimationClip receiverClip = null;
            // Both clips are chosen from the interaction name and the two roles' Sex values; if
            // either is missing, nothing has been changed yet.
            CAnimManager.GetMutualAnimClip( mutualName, senderSex, receiverSex, ref senderClip, ref receiverClip );
            if ( receiverClip == null || senderClip == null )
            {
                IHelp.GetLogManager().LogConsole("Get interactive aciton files failed!");
                return false;
            }

            UnityEngine.Camera mainCamera = CRoot.GetInstance().GetCamera().GetActiveCamera();
            if (null == mainCamera)
            {
                return false;
            }
            
            
            
            //缓存主摄像头位置、角色模型位置方向等
            CMutualCachedInfo cachedInfo = new CMutualCachedInfo();
            // Positions are stored as local and rotations as world values, matching how
            // _RestoreMutualState writes them back.
            cachedInfo.m_senderUserID = senderUserID;
            cachedInfo.m_senderPosition = senderRole.GetTransform().localPosition;
            cachedInfo.m_senderRotation = senderRole.GetTransform().rotation;
            cachedInfo.m_receiverUserID = receiverUserID;
            cachedInfo.m_receiverPosition = receiverRole.GetTransform().localPosition;
            cachedInfo.m_receiverRotation = receiverRole.GetTransform().rotation;
            cachedInfo.m_oldCameraPostion = mainCamera.transform.position;
            cachedInfo.m_oldCameraRotation = mainCamera.transform.rotation;


            

            // The counter is 1 on the first call. It keys this interaction's cache so that the end
            // callback restores exactly these values.
            m_lastMutualLabor ++;
            m_dicMutual.Add(m_lastMutualLabor, cachedInfo);
            
            //设置一个标记 角色正在进行动画播放 并且需要缓存角色朝向等操作
            senderRole.GetUserProperty().Add("IsPlayMutualAnim", 1);
            // The flag stays at 1 until _RestoreMutualState sets it back to 0 for each role.
            receiverRole.GetUserProperty().Add("IsPlayMutualAnim", 1);


            long mainRoleUserID = IHelp.GetMainRole().GetUserId();
            // The camera moves only when the local main role takes part. It is placed 3 units in
            // front of the receiver and 1.5 up, then aimed back along the receiver's facing,
            // rotated by -8.3 degrees about the world X axis. For a receiver at the origin facing
            // +Z, the camera sits at (0, 1.5, 3) and looks slightly downward toward -Z.
            if ( mainRoleUserID == senderUserID || mainRoleUserID == receiverUserID )
            {
                mainCamera.transform.position = receiverRole.GetTransform().position + 3f * receiverRole.GetTransform().forward;
                mainCamera.transform.position += Vector3.up*1.5f;
                //让相机有个向下偏移量
                Quaternion upRotation = Quaternion.AngleAxis(-8.3f, Vector3.right);
                Matrix4x4 updateMatrix = Matrix4x4.TRS(Vector3.zero, upRotation, Vector3.one);
                mainCamera.transform.forward = updateMatrix.MultiplyPoint3x4(-receiverRole.GetTransform().forward);

                WaitingRoomHelper.SetBackGroundShow(true);
                
            }
            else
            {
                WaitingRoomHelper.SetBackGroundShow(false);
            }
            

            //将两个角色面对面  保持距离面对面接近            
            Vector3 direction = senderRole.GetTransform().localPosition - receiverRole.GetTransform().localPosition;
            direction = direction.normalized;

            receiverRole.GetTransform().forward = direction;
            senderRole.GetTransform().forward = -direction;
            
            senderRole.GetTransform().localPosition = receiverRole.GetTransform().localPosition;
            
            // The end event fires just after the longer clip. For example, clips of 2.0 s and 2.5
            // s schedule it at 2.501 s, with the cache key as user data.
            float fTimeDelta = (null != senderClip) ? senderClip.length : 0.0f;
            fTimeDelta = Mathf.Max(fTimeDelta, (null != receiverClip) ? receiverClip.length : 0.0f);

            IHelp.GetEventManager().PushOnce(fTimeDelta + 0.001f, OnMutualAnimPlayEnd, m_lastMutualLabor);

            
            
            
           
            

            //设置空闲动作为空
            
            senderRole.SetIdleAnim(null);
            senderRole.Update(0.0001f);

            receiverRole.SetIdleAnim(null);
            receiverRole.Update(0.0001f);
            
            
            // Clip names join the interaction name, both sexes and S or R. For example, hug with
            // sexes 1 and 0 gives hug10S and hug10R. Each clip plays for its length minus 0.001 s.
            senderRole.PlayAnimClip(senderClip, mutualName + senderSex + receiverSex + "S", 1.0f, senderClip.length - 0.001f, 0.0f, true, 0.0f);
            senderRole.Update(0.0001f);
            
            receiverRole.PlayAnimClip(receiverClip, mutualName + senderSex + receiverSex + "R", 1.0f, receiverClip.length - 0.001f, 0.0f, true, 0.0f);
            receiverRole.Update(0.0001f);

            return true;
        }

        void OnMutualAnimPlayEnd( bool firstCall, float fTimeDelta, int userData)
        {
            CMutualCachedInfo cachedInfo = null;
            // An unknown key returns quietly, so a repeated call for an already removed entry does
            // nothing.
            if (!m_dicMutual.TryGetValue(userData, out cachedInfo))
                return;
            if (cachedInfo == null)
                return;

            //复位动作
            _RestoreMutualState(cachedInfo.m_senderUserID, cachedInfo.m_senderPosition, cachedInfo.m_senderRotation);
            _RestoreMutualState(cachedInfo.m_receiverUserID, cachedInfo.m_receiverPosition, cachedInfo.m_receiverRotation);

            long mainRoleUserID = IHelp.GetMainRole().GetUserId();
            // Only when the main role took part does this send the UI update event and put the
            // camera back at its cached position and rotation.
            if (cachedInfo.m_senderUserID == mainRoleUserID || cachedInfo.m_receiverUserID == mainRoleUserID)
            {
                //发送一个事件
                CDataArray evtUpdateUI = new CDataArray();
                evtUpdateUI.Push(1082);
                evtUpdateUI.Flush();


                UnityEngine.Camera mainCamera = CRoot.GetInstance().GetCamera().GetActiveCamera();
                if (null != mainCamera)
                {
                    mainCamera.transform.position = cachedInfo.m_oldCameraPostion;
                    mainCamera.transform.rotation = cachedInfo.m_oldCameraRotation;
                } 
            }

            // The entry is removed and the background hidden whether or not the main role took
            // part.
            m_dicMutual.Remove(userData);
            WaitingRoomHelper.SetBackGroundShow( false );
        }

        void _RestoreMutualState(long userID, Vector3 orignalRolePos, Quaternion orignalRoleDir)
        {
            ISceneRole role = FindRoleByUserID(userID);
            // A role that has left the scene is skipped, so its flag and placement are not
            // touched.
            if (null == role)
                return;

            // The idle clip is restored only if it is found under the role's idle name, and the
            // placement only if the role is valid. The flag is cleared in every case, so the role
            // can join another interaction.
            AnimationClip idleClip = CAnimManager.GetAnimClip(role.GetIdleAnimName());
            if (null != idleClip)
            {
                role.SetIdleAnim(idleClip);
                role.Update(0.0001f);
            }

            //恢复原位置
            if (role.IsValid())
            {
                role.GetTransform().localPosition = orignalRolePos;
                role.GetTransform().rotation = orignalRoleDir;
            }

            //清除标记
            role.GetUserProperty().Add("IsPlayMutualAnim", 0);
        }
        

        public ISceneBaseObj FindGameObj(GameObject obj)
        {
            if (null == obj)
            {
                return null;
            }
            
            // The search order is main role, role list, prop list, then scene; the first object
            // whose transform belongs to obj is returned.
            if (m_MainRole != null && null!=m_MainRole.GetTransform())
            {
                if (m_MainRole.GetTransform().gameObject == obj)
                {
                    return m_MainRole;
                }
            }

            for (int index=0; index<m_SceneObjArrayRole.Count; index ++)
            {
                ISceneBaseObj sceneObj = m_SceneObjArrayRole[index];
                if (null != sceneObj && null!=sceneObj.GetTransform() && sceneObj.GetTransform().gameObject == obj)
                {
                    return sceneObj;
                }
            }
            
            //道具obj进行判断更改
            for (int index=0; index<m_SceneObjArrayProp.Count; index ++)
            {
                ISceneBaseObj sceneObj = m_SceneObjArrayProp[index];
                if (null != sceneObj && null!=sceneObj.GetTransform() && sceneObj.GetTransform().gameObject == obj)
                {
                    return sceneObj;
                }
            }

            if (m_Scene != null && null!=m_Scene.GetTransform())
            {
                if (m_Scene.GetTransform().gameObject == obj)
                {
                    return m_Scene;
                }
            }

            return null;
        }
        public ISceneBaseObj FindGameObj(string name)
        {
            // The search order is main role, scene, role list, then prop list; names are compared
            // exactly.
            CMainRole mainRole = m_MainRole;
            if (mainRole != null)
            {
                if (mainRole.GetName() == name)
                {
                    return mainRole;
                }
            }

            CSceneModelObj sceneObj = m_Scene;
            if (sceneObj != null)
            {
                if (sceneObj.GetName() == name)
                {
                    return sceneObj;
                }
            }

            // Both list searches can add an entry that wraps a scene GameObject with this name, so
            // a lookup may grow the lists.
            ISceneBaseObj pRetObj = FindSceneOtherObj(name);
            if (null != pRetObj)
            {
                return pRetObj;
            }

            CScenePropModel pPropRetObj = FindPropItemByName(name);
            if (null != pPropRetObj)
            {
                return pPropRetObj;
            }


            return null;
        }

        
        //根据给定的角色ID查找Role对象
        public ISceneRole FindRoleByUserID(long userID)
        {
            //先搜索MainRole
            if (null != m_MainRole && userID == m_MainRole.GetUserId())
            {
                return m_MainRole;
            }

            for (int i = 0; i < m_SceneObjArrayRole.Count; i++)
            {
                ISceneBaseObj obj = m_SceneObjArrayRole[i];
                // Only entries of type SCENE_OBJ_ROLE are compared, so plain objects in the same
                // list are skipped.
                if (obj.GetObjType() == enumSceneObjType.SCENE_OBJ_ROLE)
                {
                    ISceneRole roleObj = (ISceneRole)obj;
                    if (userID == roleObj.GetUserId())
                        return roleObj;
                }
            }
            return null;
        }
        
        //通过客户端索引获取道具
        public CScenePropModel FindPropItemByClientIndex(int clientIndex)
        {
            // Client indexes differ between props, so at most one prop can match.
            for (int idx = 0; idx < m_SceneObjArrayProp.Count; idx++)
            {
                CScenePropModel propObj = m_SceneObjArrayProp[idx];
                if (propObj != null && propObj.GetClientIndex() == clientIndex)
                {
                    return propObj;
                }
            }

            return null;
        }
        
        //模糊搜查 使用类型搜索
        public CScenePropModel FindFirstPropItemByPropID(int propID)
        {
            // Several props can share a prop ID; the earliest added one is returned.
            for (int idx = 0; idx < m_SceneObjArrayProp.Count; idx++)
            {
                CScenePropModel propObj = m_SceneObjArrayProp[idx];
                if (propObj != null && propObj.GetPropID() == propID)
                {
                    return propObj;
                }
            }

            return null;
        }

        public bool DestroyRoleObj(long userID)
        {
            for (int i = 0; i < m_SceneObjArrayRole.Count; i++)
            {
                // Only the first role with that user ID is destroyed and removed; the cast skips
                // plain objects.
                ISceneRole roleObj = m_SceneObjArrayRole[i] as ISceneRole;
                if (null != roleObj && roleObj.GetUserId() == userID)
                {
                    roleObj.Destroy();
                    m_SceneObjArrayRole.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        public bool DestroyPropItemByIndex( int nClientIndex )
        {
            for (int i = 0; i < m_SceneObjArrayProp.Count; i++)
            {
                // Only the first matching prop is destroyed and removed from the list.
                CScenePropModel propObj = m_SceneObjArrayProp[i];
                if (null != propObj && propObj.GetClientIndex() == nClientIndex )
                {
                    propObj.Destroy();
                    m_SceneObjArrayProp.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        public void DestroyRoles()
        {
            // Every list entry, plain objects included, is destroyed before the list is emptied;
            // the main role is not touched.
            for (int i = 0; i < m_SceneObjArrayRole.Count; i++)
            {
                ISceneBaseObj obj = m_SceneObjArrayRole[i];
                obj.Destroy();
            }
            m_SceneObjArrayRole.Clear();
        }

        public void DestroyPropItems()
        {
            // Every prop is destroyed before the list is emptied.
            for (int i = 0; i < m_SceneObjArrayProp.Count; i++)
            {
                ISceneBaseObj obj = m_SceneObjArrayProp[i];
                obj.Destroy();
            }
            m_SceneObjArrayProp.Clear();
        }

        public void DestroyScene()
        {
            if (m_Scene != null)
            {
                m_Scene.Destroy();
                // Setting the field to null makes the next GetSceneObj build a fresh scene object.
                m_Scene = null;
            }
        }

        public void ClearAll()
        {
            DestroyRoles();
            DestroyPropItems();
            // The main role object is kept but destroyed and stripped of its net and user
            // properties, so later GetMainRole calls return this same object.
            if (m_MainRole != null)
            {
                m_MainRole.Destroy();
                m_MainRole.GetNetProperty().Clear();
                m_MainRole.GetUserProperty().Clear();
            }
            DestroyScene();

        }

        public void DestroyAll(bool bDestroyMainRole)
        {
            DestroyRoles();
            DestroyPropItems();
            // A destroyed main role stays referenced, so GetMainRole does not create a new one
            // afterwards.
            if (bDestroyMainRole && m_MainRole != null)
            {
                m_MainRole.Destroy();
            }
            DestroyScene();
        }

        public void OnAllReady()
        {
            
            // Readiness is signalled to the scene first, then the listed objects, then the main
            // role.
            if (null != m_Scene)
            {
                m_Scene.OnReady();
            }
            
            for (int i = 0; i < m_SceneObjArrayRole.Count; i++)
            {
                ISceneBaseObj roleObj = m_SceneObjArrayRole[i];
                if (null != roleObj)
                {
                    roleObj.OnReady();
                }
            }
            if (null != m_MainRole)
            {
                m_MainRole.OnReady();
            }
        }

        private void LoadScene()
        {
            CreateGameObj("scene", enumSceneObjType.SCENE_OBJ_SCENE);
        }

        private void LoadMainRole()
        {
            CreateGameObj("mainRole", enumSceneObjType.SCENE_OBJ_MAIN_ROLE);
        }
        private ISceneBaseObj FindSceneRoleByName(string strName)
        {
            if (string.IsNullOrEmpty(strName))
                return null;

            // Unlike FindRoleObjIndex, this matches only ISceneRole entries and never creates a
            // wrapper.
            for (int i = 0; i < m_SceneObjArrayRole.Count; i++)
            {
                ISceneRole roleObj = m_SceneObjArrayRole[i] as ISceneRole;
                if (null != roleObj && string.Compare(roleObj.GetName(), strName) == 0)
                    return roleObj;
            }
            return null;
        }

        private ISceneBaseObj FindSceneOtherObj(string strName)
        {
            int nIndex = FindRoleObjIndex(strName);
            if (-1 == nIndex)
                return null;
            return m_SceneObjArrayRole[nIndex];
        }
        
        //查找道具
        private CScenePropModel FindPropItemByName(string strName)
        {
            int nIndex = FindPropItemIndex(strName);
            if (-1 == nIndex)
                return null;
            return m_SceneObjArrayProp[nIndex];
        }

        //查找指定的Prop索引
        private int FindPropItemIndex( string strName )
        {
            if (string.IsNullOrEmpty(strName))
                return -1;

            for (int i = 0; i < m_SceneObjArrayProp.Count; i++)
            {
                ISceneBaseObj obj = m_SceneObjArrayProp[i];
                if (string.Compare(obj.GetName(), strName) == 0)
                {
                    return i;
                }
            }
            // If no prop has this name but a scene GameObject does, a new prop wraps it through
            // AttacheSceneObj and is appended, and its index is returned. This prop does not go
            // through OnCreate or AddChild, but it still takes a client index.
            if (null != GameObject.Find(strName))
            {
                CScenePropModel obj = new CScenePropModel();
                obj.AttacheSceneObj(strName);
                m_SceneObjArrayProp.Add(obj);
                return m_SceneObjArrayProp.Count-1;
            }
            return -1;
        }

        //查找给定的角色索引
        private int FindRoleObjIndex(string strName)
        {
            if (string.IsNullOrEmpty(strName))
                return -1;

            for (int i = 0; i < m_SceneObjArrayRole.Count; i++)
            {
                ISceneBaseObj obj = m_SceneObjArrayRole[i];
                if (string.Compare(obj.GetName(), strName) == 0)
                {
                    return i;
                }
            }
            // If no entry has this name but a scene GameObject does, it is wrapped in a plain
            // ISceneBaseObj and appended to the role list.
            if (null != GameObject.Find(strName))
            {
                ISceneBaseObj obj = new ISceneBaseObj();
                obj.AttacheSceneObj(strName);
                m_SceneObjArrayRole.Add(obj);
                return m_SceneObjArrayRole.Count-1;
            }
            return -1;
        }
        
        
        /// <summary>
        /// This holds the value from the last SetSceneID call, or -1 if none has been made.
        /// </summary>
        int m_SceneID;
        int m_RoleNum;
        /// <summary>
        /// Holds roles and plain objects together; the main role is kept separately in m_MainRole.
        /// </summary>
        List<ISceneBaseObj> m_SceneObjArrayRole;
        List<CScenePropModel> m_SceneObjArrayProp;
        CSceneModelObj m_Scene;
        CMainRole m_MainRole;

        //互动动作缓存信息
        class CMutualCachedInfo
        {
            //发送表情的角色
            public long m_senderUserID;
            /// <summary>
            /// Local position and world rotation of the sender before it was moved.
            /// </summary>
            public Vector3 m_senderPosition;
            public Quaternion m_senderRotation;

            //接收表情的角色
            public long m_receiverUserID;
            /// <summary>
            /// Local position and world rotation of the receiver before it was turned.
            /// </summary>
            public Vector3 m_receiverPosition;
            public Quaternion m_receiverRotation;

            /// <summary>
            /// World camera placement before the interaction; it is restored only if the main role
            /// took part.
            /// </summary>
            public Vector3 m_oldCameraPostion;
            public Quaternion m_oldCameraRotation;
        }
        //互动动作缓存动作
        int m_lastMutualLabor;
        /// <summary>
        /// Entries are keyed by m_lastMutualLabor, added when an interaction starts and removed
        /// when its end event fires, so interactions between different roles can be pending at
        /// once.
        /// </summary>
        Dictionary<int, CMutualCachedInfo> m_dicMutual;
    }
}
