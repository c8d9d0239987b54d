/*
 * Wraps one Unity GameObject and drives timed movement and clip playback from the per-frame
 * OnUpdate. Move and PlayAnimClip only queue entries stamped with the Tell() time. OnUpdate first
 * runs DoMoving, which interpolates the transform toward queued targets, and then DoAnimation,
 * which picks the queued clip that should be playing, falls back to the idle clip and hands the
 * choice to DoPlayAnimClip. DoPlayAnimClip can snapshot the skeleton's local pose so that
 * OnAfterAnimUpdate blends out of it over a fade-in time. The object is either instantiated from a
 * prefab path or adopted from the scene by name, and change events from two property stores are
 * forwarded to virtual hooks.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Framework.Scene
{
    public class ISceneBaseObj : ILogicBase
    {
        /// <summary>
        /// Pose of one bone: local position and rotation, plus an inverse rotation that
        /// GetChildBoneTrans reads from the T-pose table.
        /// </summary>
        protected class stSkeltonTrans
        {
            public Vector3 m_position;
            public Quaternion m_rotation;
            public Quaternion m_rotationInvert;
        }

        /// <summary>
        /// One queued move that begins at _fTimeLabor + _TimeDelay and lasts _TimeTotal,
        /// interpolating from the pose captured when it begins (_PosOld, _RotateOld) to the
        /// destination.
        /// </summary>
        private class stTransformMove
        {
            public float _fTimeLabor;

            public float _TimeTotal;
            public float _TimeDelay;

            public bool _bPlaying;

            public Vector3 _PosDest = Vector3.zero;
            public Vector3 _PosOld = Vector3.zero;

            public Quaternion _RotateDest = Quaternion.identity;
            public Quaternion _RotateOld = Quaternion.identity;
        }

        /// <summary>
        /// One clip request with absolute start and end times on the Tell() clock; _bIsPlaying
        /// records that DoAnimation has already started it, so it is not restarted every frame.
        /// </summary>
        private class stAnimInfo
        {
            public AnimationClip _clip;
            public string _animName = string.Empty;

            public float _fTimeStart;
            public float _fTimeEnd;
            public float _fTimeFadeIn;
            public float _fSpeed;

            public bool _bHightPriority;
            public bool _bIsPlaying;
        }

        public ISceneBaseObj()
        {
            this.m_bEnableTitle = true;

            this.m_bEnableAnim = true;
            // A value of -1 in m_fAnimLabor and m_fFadeInTime means no fade-in blend is active.
            this.m_fAnimLabor = -1.0f;

            this.m_fFadeInTime = -1.0f;

            this.m_Type = ServerSceneObjType.Type_Unknow;
            this.m_bEnable = true;
            this.m_listAnimInfo = new List<stAnimInfo>();
            this.m_listAnimInfoStandby = new List<stAnimInfo>();
            this.m_listTransform = new List<stTransformMove>();
            this.m_pGameObject = null;
            this.m_IdleClip = null;
            this.m_Name = string.Empty;
            this.m_PrefabPath = string.Empty;

            // Both stores call private forwarders, which in turn call the overridable hooks
            // further down.
            m_NetProperty = new CProperty();
            m_NetProperty.OnRegisterListener(this._NetPropChangeBefore, this._NetPropChangeEnd);

            m_userProperty = new CDataProperty();
            m_userProperty.RegisterListener(this._UserPropChangeBefore, this._UserPropChangeEnd);
        }

        public virtual ServerSceneObjType GetServerType() { return this.m_Type; }
        public virtual void Reload() { }

        public virtual void HoldResources()
        {
            IResourceManager.GetInstance().PushProtecedRes(this.m_PrefabPath);
        }

        public void SetServerType(ServerSceneObjType type) { this.m_Type = type; }
        public bool SetLayer(string layerName)
        {
            if (!IsValid() || string.IsNullOrEmpty(layerName))
            {
                return false;
            }

            int iLayer = LayerMask.NameToLayer(layerName);

            // GetComponentsInChildren includes the root's own Transform, so the root and its
            // active descendants all receive the layer.
            Transform[] components = GetTransform().GetComponentsInChildren<Transform>();
            for (int i = 0; i < components.Length; i++)
            {
                components[i].gameObject.layer = iLayer;
            }

            return true;
        }

        public bool IsTitleVisible()
        {
            return this.m_bEnableTitle;
        }
        public void SetTitleVisible(bool b)
        {
            this.m_bEnableTitle = b;
        }

        public bool IsEnable() { return this.m_bEnable; }
        public virtual void SetEnable(bool b)
        {
            this.m_bEnable = b;

            // Re-enabling replays every child Animation component except one on the root itself;
            // the root's clips are driven by DoAnimation instead.
            if (null != this.m_pGameObject)
            {
                this.m_pGameObject.SetActive(b);
                if (this.m_bEnable)
                {
                    Animation[] anims = this.m_pGameObject.GetComponentsInChildren<Animation>();
                    for (int index = 0; index < anims.Length; ++index)
                    {
                        if (anims[index].gameObject != this.m_pGameObject)
                        {
                            anims[index].Play();
                        }
                    }
                }
            }
        }

        public virtual enumSceneObjType GetObjType()
        {
            return enumSceneObjType.SCENE_OBJ_BASE;
        }
        public virtual void SubmitToScene()
        {
            // Instantiates only once and only while enabled; if no GameObject comes back,
            // m_pGameObject stays null and a later call tries again. The name is applied on every
            // call, so a name set earlier is copied onto a new instance.
            if ((null == this.m_pGameObject) && IsEnable())
            {
                GameObject resource = IResourceManager.GetInstance().GetGameObj(this.m_PrefabPath);
                if (null != resource)
                {
                    this.m_pGameObject = (GameObject)CMiscHelp.Instantiate(resource);
                }
            }

            this.SetName(this.m_Name);
        }
        public virtual void OnReady() { }
        public virtual void OnChangeScene(string old, string Newname) { }

        /// <summary>
        /// A resource reported as not existing also counts as ready, so waiting ends either way;
        /// IsValid shows whether SubmitToScene actually produced an object.
        /// </summary>
        public virtual bool IsReady()
        {
            if (null == this.m_PrefabPath)
            {
                return false;
            }

            enumResState state = IResourceManager.GetInstance().GetResState(this.m_PrefabPath);
            if ((state == enumResState.enumResState_InMemory) || (state == enumResState.enumResState_NotExist))
                return true;

            return false;
        }
        public bool IsValid() { return (null != this.m_pGameObject) ? true : false; }

        /// <summary>
        /// Only records the path and requests the load; SubmitToScene later instantiates from this
        /// path.
        /// </summary>
        public void LoadFromPrefab(string strPath, bool Async)
        {
            this.m_PrefabPath = strPath;
            IResourceManager.GetInstance().CreateResource(strPath, Async);
        }
        /// <summary>
        /// Adopts an existing active scene object found by name instead of instantiating one;
        /// m_PrefabPath is left unchanged.
        /// </summary>
        public bool AttacheSceneObj(string strName)
        {
            GameObject gameObj = GameObject.Find(strName);
            if (null == gameObj)
            {
                return false;
            }

            this.m_pGameObject = gameObj;
            this.m_Name = strName;
            return true;
        }
        /// <summary>
        /// Drops every queued move and snaps straight to the target pose.
        /// </summary>
        public void StopMove(Vector3 posDest, Quaternion rotateDest)
        {
            this.m_listTransform.Clear();

            Transform trans = this.GetTransform();
            if (null != trans)
            {
                trans.position = new Vector3(posDest.x, posDest.y, posDest.z);
                trans.rotation = new Quaternion(rotateDest.x, rotateDest.y, rotateDest.z, rotateDest.w);
            }
        }
        /// <summary>
        /// The delay counts from the time of this call, so Move(dest, rot, 2, 1) called at time 10
        /// runs from 11 to 13. The start pose is captured only when the move begins, so a move that
        /// finishes earlier changes where this one starts from.
        /// </summary>
        public void Move(Vector3 posDest, Quaternion rotateDest, float fTimeTotal, float fDelay)
        {
            stTransformMove item = new stTransformMove();
            item._PosDest = new Vector3(posDest.x, posDest.y, posDest.z);
            item._RotateDest = new Quaternion(rotateDest.x, rotateDest.y, rotateDest.z, rotateDest.w);
            item._fTimeLabor = this.Tell();
            item._TimeTotal = fTimeTotal;
            item._TimeDelay = fDelay;
            item._bPlaying = false;

            this.m_listTransform.Add(item);
        }

        /// <summary>
        /// Strips every clip from the component except the one kept under "idle" plus the idle
        /// clip's name, clears both queues and cancels any fade-in.
        /// </summary>
        public void StopAnim()
        {
            Animation anim = this.GetAnim();
            if (null != anim)
            {
                anim.Stop();
                string idleKey = string.Empty;
                if (null != this.m_IdleClip)
                {
                    idleKey = "idle" + this.m_IdleClip.name;
                }

                // Names are collected first and removed after the loop, because the component's
                // states are being enumerated.
                List<string> removeList = new List<string>();

                foreach (AnimationState state in anim)
                {
                    // 防止特效闪烁 DC-176
                    if (string.IsNullOrEmpty(idleKey) || (idleKey.CompareTo(state.name) != 0))
                    {
                        removeList.Add(state.name);
                    }
                }

                for (int i = 0; i < removeList.Count; ++i)
                {
                    anim.RemoveClip(removeList[i]);
                }

                removeList = null;
            }

            this.m_listAnimInfo.Clear();
            this.m_listAnimInfoStandby.Clear();

            m_fAnimLabor = -1.0f;
            m_fFadeInTime = -1.0f;
        }

        public bool IfExistAnim()
        {
            return (this.m_listAnimInfo.Count != 0 || this.m_listAnimInfoStandby.Count != 0) ? true : false;
        }

        public void SetIdleAnim(AnimationClip clip)
        {
            this.m_IdleClip = clip;
        }

        /// <summary>
        /// Forgets the idle clip and the queued requests but, unlike StopAnim, leaves the component
        /// and its clips untouched.
        /// </summary>
        public void ClearAnimCached()
        {
            this.m_IdleClip = null;
            this.m_listAnimInfo.Clear();
            this.m_listAnimInfoStandby.Clear();
        }

        /// <summary>
        /// While paused, DoAnimation does nothing but the queued entries keep aging. Clearing
        /// _bIsPlaying makes ResumeAnim restart any active entry at its elapsed offset, since Stop
        /// rewound the component.
        /// </summary>
        public void PauseAnim()
        {
            this.m_bEnableAnim = false;

            Animation anim = this.GetAnim();
            if (null != anim)
            {
                anim.Stop();
            }


            for (int i = 0; i < m_listAnimInfo.Count; ++i)
            {
                m_listAnimInfo[i]._bIsPlaying = false;
            }

            for (int i = 0; i < m_listAnimInfoStandby.Count; ++i)
            {
                m_listAnimInfoStandby[i]._bIsPlaying = false;
            }
        }
        public void ResumeAnim()
        {
            this.m_bEnableAnim = true;

            this.DoAnimation();
        }
        /// <summary>
        /// <para>播放动画</para>
        /// </summary>
        /// <param name="clip">动画</param>
        /// <param name="name">播放动画时使用的名字</param>
        /// <param name="fSpeed">播放的速度 </param>
        /// <param name="fPlayTime">动画的播放长度</param>
        /// <param name="fDelay">延迟播放的时间</param>
        /// <param name="bHighPriority">high or low priority</param> 
        /// <param name="fadeInTime"> 渐入时间秒 </param>
        /// <returns>
        ///   播放成功或失败
        /// </returns>
        public bool PlayAnimClip(AnimationClip clip, string name, float fSpeed, float fPlayTime, float fDelay, bool bHighPriority, float fadeInTime = 0.0f)
        {
            // Start and end are absolute: with Tell() at 5, fDelay 1 and fPlayTime 3 the request
            // covers 6 to 9. A negative fPlayTime is clamped to 0, giving an entry that
            // DoAnimation drops without playing once its start arrives. High priority requests go
            // to m_listAnimInfo; the others go to the standby list.
            if (null == clip)
            {
                return false;
            }

            stAnimInfo info = new stAnimInfo();
            info._bIsPlaying = false;
            info._bHightPriority = bHighPriority;
            info._clip = clip;
            info._animName = name;
            info._fSpeed = fSpeed;
            info._fTimeStart = this.Tell() + fDelay;
            info._fTimeEnd = info._fTimeStart + Mathf.Max(0.0f, fPlayTime);
            info._fTimeFadeIn = fadeInTime;

            if (bHighPriority)
            {
                this.m_listAnimInfo.Add(info);
            }
            else
            {
                this.m_listAnimInfoStandby.Add(info);
            }
            return true;
        }

        public virtual void OnCreate() { }
        /// <summary>
        /// Destroys any instance and resets the flags, queues, idle clip, skeleton references and
        /// fade snapshot to their constructed values. It also writes 0 under IsPlayMutualAnim in
        /// the user property store. m_PrefabPath is cleared only when an instance existed.
        /// </summary>
        public virtual void Destroy()
        {

            if (null != this.m_pGameObject)
            {
                this.m_PrefabPath = string.Empty;
                UnityEngine.Object.Destroy(this.m_pGameObject);
                this.m_pGameObject = null;
            }

            this.GetUserProperty().Add("IsPlayMutualAnim", 0);

            if (null != this.m_skeletonChildrenDic)
            {
                this.m_skeletonChildrenDic.Clear();
                this.m_skeletonChildrenDic = null;
            }

            this.m_bEnable = true;
            this.m_bEnableAnim = true;

            this.m_listAnimInfo.Clear();
            this.m_listAnimInfoStandby.Clear();

            this.m_IdleClip = null;

            this.m_listTransform.Clear();

            this.m_skeletonRoot = null;
            this.m_skeletonChildren = null;
            this.m_skeletonChildrenTPos = null;

            this.m_OldTrans = null;
        }

        /// <summary>
        /// Finds a bone under the skeleton by exact GameObject name. After the first linear scan,
        /// its index is remembered in m_skeletonChildrenDic so later lookups skip the scan. On
        /// success it fills the T-pose position and inverse rotation from m_skeletonChildrenTPos at
        /// the same index, which must run parallel to m_skeletonChildren. On an empty name, a
        /// missing skeleton or no match it returns null and leaves the ref arguments unchanged.
        /// </summary>
        public Transform GetChildBoneTrans(string boneName, ref Vector3 posTPOS, ref Quaternion rotTPOSInvert)
        {
            if ((null == boneName) || (0 == boneName.Length)
                || (null == this.m_skeletonChildren)
                || (0 == this.m_skeletonChildren.Length))
            {
                return null;
            }

            int nIndex = -1;
            if (null != this.m_skeletonChildrenDic)
            {
                int searchIndex = -1;
                if (this.m_skeletonChildrenDic.TryGetValue(boneName, out searchIndex))
                {
                    nIndex = searchIndex;
                }
            }
            if (-1 == nIndex)
            {
                if (null != this.m_skeletonChildren)
                {
                    for (int i = 0; i < this.m_skeletonChildren.Length; ++i)
                    {
                        if (string.Compare(this.m_skeletonChildren[i].gameObject.name, boneName) == 0)
                        {
                            if (null == this.m_skeletonChildrenDic)
                            {
                                this.m_skeletonChildrenDic = new Dictionary<string, int>();
                            }

                            this.m_skeletonChildrenDic[boneName] = i;

                            nIndex = i;
                            break;
                        }
                    }
                }
            }
            if ((0 <= nIndex) && (null != this.m_skeletonChildren) && (this.m_skeletonChildren.Length > nIndex))
            {
                posTPOS = this.m_skeletonChildrenTPos[nIndex].m_position;
                rotTPOSInvert = this.m_skeletonChildrenTPos[nIndex].m_rotationInvert;

                return this.m_skeletonChildren[nIndex];
            }

            return null;
        }

        public string GetName()
        {
            return this.m_Name;
        }
        public void SetName(string strName)
        {
            this.m_Name = strName;
            if (IsValid())
            {
                this.m_pGameObject.name = strName;
            }
        }

        public bool IsVisible()
        {
            return ((null != this.m_pGameObject) && this.m_pGameObject.activeSelf) ? true : false;
        }
        /// <summary>
        /// Unlike SetEnable this only toggles the active state; m_bEnable is untouched, so
        /// DoAnimation keeps running while the object is hidden.
        /// </summary>
        public void SetVisible(bool bVisible)
        {
            if (null != this.m_pGameObject)
            {
                this.m_pGameObject.SetActive(bVisible);
            }
        }

        public void SetLocation(Vector3 pos)
        {
            Transform trans = this.GetTransform();
            if (null != trans)
            {
                trans.position = pos;
            }
        }
        /// <summary>
        /// Looks at a point one forward vector ahead, so only the direction of forward matters.
        /// </summary>
        public void SetForward(Vector3 forward)
        {
            Transform trans = this.GetTransform();
            if (null != trans)
            {
                trans.LookAt(trans.position + forward);
            }
        }
        public Vector3 GetPosition()
        {
            Transform trans = this.GetTransform();
            if (null != trans)
            {
                return trans.position;
            }

            return new Vector3(0, 0, 0);
        }
        /// <summary>
        /// Without an instance it returns the reverse of the camera's look direction, which points
        /// back toward the camera.
        /// </summary>
        public Vector3 GetForward()
        {
            Transform trans = this.GetTransform();
            if (null != trans)
            {
                return trans.forward;
            }
            else
            {
                Vector3 vTemp = CRoot.GetInstance().GetCamera().GetLookDirection();
                return (-vTemp);
            }

        }
        public Vector3 GetRight()
        {
            Transform trans = this.GetTransform();
            if (null != trans)
            {
                return trans.right;
            }

            return Vector3.right;
        }
        public Quaternion GetRotation()
        {
            Transform trans = this.GetTransform();
            if (null != trans)
            {
                return trans.rotation;
            }

            return Quaternion.identity;
        }
        public Vector3 GetUp()
        {
            Transform trans = this.GetTransform();
            if (null != trans)
            {
                return trans.up;
            }

            return new Vector3(0, 1, 0);
        }

        public CProperty GetNetProperty() { return m_NetProperty; }
        public CDataProperty GetUserProperty() { return m_userProperty; }

        public Transform GetTransform()
        {
            return (null != this.m_pGameObject) ? this.m_pGameObject.transform : null;
        }

        /// <summary>
        /// Blends each bone from the pose DoPlayAnimClip saved toward its current local pose over
        /// m_fFadeInTime seconds. It returns early when no fade is active, the fade is under 0.01 s
        /// or already finished, or the elapsed time lies outside -0.5..1.5. Example: a 0.2 s fade
        /// after one 0.05 s frame gives progress 0.25, a quarter of the way. Snapshot i is applied
        /// to m_skeletonChildren[i], so the blend runs only when the lengths agree and the
        /// component is playing.
        /// </summary>
        public virtual void OnAfterAnimUpdate()
        {
            if (-0.5f > this.m_fAnimLabor || 1.5f < this.m_fAnimLabor)
                return;

            if (0.01f > this.m_fFadeInTime || this.m_fFadeInTime <= this.m_fAnimLabor)
                return;

            this.m_fAnimLabor += Time.deltaTime;

            if (this.m_fFadeInTime >= this.m_fAnimLabor)
            {
                if ((null != this.m_OldTrans)
                    && (null != this.m_skeletonChildren)
                    && (this.m_OldTrans.Length == this.m_skeletonChildren.Length)
                    && (null != GetAnim())
                    && GetAnim().isPlaying)
                {
                    float fProgress = this.m_fAnimLabor / this.m_fFadeInTime;
                    for (int i = 0; i < this.m_OldTrans.Length; ++i)
                    {
                        this.m_skeletonChildren[i].localPosition = Vector3.Lerp(this.m_OldTrans[i].m_position, this.m_skeletonChildren[i].localPosition, fProgress);
                        this.m_skeletonChildren[i].localRotation = Quaternion.Lerp(this.m_OldTrans[i].m_rotation, this.m_skeletonChildren[i].localRotation, fProgress);
                    }
                }
            }
        }

        protected Animation GetAnim()
        {
            return (null != this.m_pGameObject) ? this.m_pGameObject.GetComponent<Animation>() : null;
        }

        protected override void OnUpdate()
        {
            this.DoMoving();
            this.DoAnimation();
        }

        /// <summary>
        /// Private forwarders registered in the constructor; derived classes override the virtual
        /// hooks below rather than registering their own listeners.
        /// </summary>
        private void _UserPropChangeBefore(string key, IDataUnit newData)
        {
            OnUserPropChangeBefore(key, newData);
        }

        private void _UserPropChangeEnd(string key)
        {
            OnUserPropChangeEnd(key);
        }

        private void _NetPropChangeBefore(string key, CPropData newData)
        {
            OnNetPropChangeBefore(key, newData);
        }

        private void _NetPropChangeEnd(string key)
        {
            OnNetPropChangeEnd(key);
        }

        protected virtual void OnUserPropChangeBefore(string key, IDataUnit newData) { }
        protected virtual void OnUserPropChangeEnd(string key) { }

        protected virtual void OnNetPropChangeBefore(string key, CPropData newData) { }
        protected virtual void OnNetPropChangeEnd(string key) { }
        /// <summary>
        /// Applies each queued move whose start time has passed. On its first frame a move captures
        /// the current pose as its start, or the destination when there is no transform. It then
        /// lerps by elapsed over total time, so a start of 11, total of 2 and Tell() of 12 gives
        /// 0.5. A total of zero or less jumps straight to the destination. A finished move is
        /// removed and the loop ends for this frame, so moves after it wait until the next frame.
        /// </summary>
        private void DoMoving()
        {
            float curLabor = this.Tell();

            Transform trans = this.GetTransform();
            for (int i = 0; i < m_listTransform.Count; ++i)
            {
                stTransformMove item = this.m_listTransform[i];

                float fRealStart = item._fTimeLabor + item._TimeDelay;

                bool bHavePass = (fRealStart <= curLabor);
                if (!bHavePass)
                {
                    continue;
                }

                if (!item._bPlaying)
                {
                    if (null != trans)
                    {
                        item._PosOld = new Vector3(trans.position.x, trans.position.y, trans.position.z);
                        item._RotateOld = new Quaternion(trans.rotation.x, trans.rotation.y, trans.rotation.z, trans.rotation.w);
                    }
                    else
                    {
                        item._PosOld = new Vector3(item._PosDest.x, item._PosDest.y, item._PosDest.z);
                        item._RotateOld = new Quaternion(item._RotateDest.x, item._RotateDest.y, item._RotateDest.z, item._RotateDest.w);
                    }
                    item._bPlaying = true;
                }

                bool bEnd = (fRealStart + item._TimeTotal <= curLabor);
                if (null != trans)
                {
                    float fProc = 1.0f;
                    if ((!bEnd) && (0.0f < item._TimeTotal))
                    {
                        fProc = (curLabor - fRealStart) / item._TimeTotal;
                    }
                    trans.position = Vector3.Lerp(item._PosOld, item._PosDest, fProc);
                    trans.rotation = Quaternion.Lerp(item._RotateOld, item._RotateDest, fProc);
                }


                if (bEnd)
                {
                    this.m_listTransform.RemoveAt(i);
                    break;
                }
            }
        }
        /// <summary>
        /// Starts at most one clip per frame. High priority entries are checked first, and the
        /// first active one not yet started is played. Standby entries play only while no high
        /// priority entry is active. Expired entries from both lists are removed after the scans.
        /// When nothing is active, the idle clip is kept playing; without an idle clip the
        /// component is stopped.
        /// </summary>
        private void DoAnimation()
        {
            if ((null == this.m_pGameObject) || !IsEnable() || !this.m_bEnableAnim)
            {
                return;
            }

            bool IsPlaying = false;
            bool IsPlayStartNow = false;
            // Added on demand with automatic play off, so only DoPlayAnimClip starts clips on it.
            Animation anim = this.m_pGameObject.GetComponent<Animation>();
            if (null == anim)
            {
                anim = this.m_pGameObject.AddComponent<Animation>();
                anim.playAutomatically = false;
            }

            if (this.m_listAnimInfo.Count != 0 || this.m_listAnimInfoStandby.Count != 0)
            {
                float time = this.Tell();

                List<stAnimInfo> removeList = new List<stAnimInfo>();

                for (int i = 0; i < this.m_listAnimInfo.Count; ++i)
                {
                    stAnimInfo item = this.m_listAnimInfo[i];

                    if (item._fTimeEnd <= time)
                    {
                        removeList.Add(item);
                    }
                    else
                    {
                        bool IsPlayNow = item._fTimeStart <= time ? true : false;
                        if (IsPlayNow)
                        {
                            IsPlaying = true;

                            if (!item._bIsPlaying && (!IsPlayStartNow))
                            {
                                item._bIsPlaying = true;

                                IsPlayStartNow = true;

                                // The offset is the time elapsed since the entry's start, divided
                                // by its speed and wrapped to the clip length. The clip loops when
                                // the window still to fill exceeds 1.1 times the remaining clip
                                // time: a 2 s clip at speed 1 started on time loops in a 5 s
                                // window (2.2 < 5) and plays once in a 2 s window.
                                float fTimeStart = time - item._fTimeStart;
                                float fLeftTime = item._clip.length / item._fSpeed - fTimeStart;
                                bool bLoop = (1.1f * fLeftTime < (item._fTimeEnd - time)) ? true : false;
                                this.DoPlayAnimClip(item._clip, item._animName, item._fSpeed, fTimeStart / item._fSpeed % item._clip.length, bLoop, item._fTimeFadeIn);

                                // A high priority start resets every standby entry, so a standby
                                // entry restarts from its own offset once it gets the component
                                // back.
                                for (int nIndex = 0; nIndex < m_listAnimInfoStandby.Count; ++nIndex)
                                {
                                    m_listAnimInfoStandby[nIndex]._bIsPlaying = false;
                                }
                            }
                        }
                    }
                }

                for (int i = 0; i < this.m_listAnimInfoStandby.Count; ++i)
                {
                    stAnimInfo item = this.m_listAnimInfoStandby[i];

                    if (item._fTimeEnd <= time)
                    {
                        removeList.Add(item);
                    }
                    else
                    {
                        // Any active high priority entry, whether started now or earlier, blocks
                        // the standby list; expired standby entries are still collected above.
                        if (IsPlaying || IsPlayStartNow)
                        {
                            continue;
                        }

                        bool IsPlayNow = (item._fTimeStart <= time) ? true : false;
                        if (IsPlayNow)
                        {
                            IsPlaying = true;

                            if (!item._bIsPlaying && !IsPlayStartNow)
                            {
                                item._bIsPlaying = true;

                                IsPlayStartNow = true;

                                float fTimeStart = time - item._fTimeStart;
                                float fLeftTime = item._clip.length / item._fSpeed - fTimeStart;
                                bool bLoop = (1.1f * fLeftTime < (item._fTimeEnd - time)) ? true : false;
                                this.DoPlayAnimClip(item._clip, item._animName, item._fSpeed, fTimeStart / item._fSpeed % item._clip.length, bLoop, item._fTimeFadeIn);
                            }
                        }
                    }
                }

                // Each entry is removed from the list its priority flag chose in PlayAnimClip.
                for (int i = 0; i < removeList.Count; ++i)
                {
                    stAnimInfo item = removeList[i];
                    if (item._bHightPriority)
                    {
                        this.m_listAnimInfo.Remove(item);
                    }
                    else
                    {
                        this.m_listAnimInfoStandby.Remove(item);
                    }
                }
                removeList.Clear();
            }

            // Idle is restarted only when the component is idle or another clip is current, so a
            // running idle loop is not reset every frame.
            if (!IsPlaying)
            {
                if (null != this.m_IdleClip)
                {
                    if (!anim.isPlaying || (anim.clip != this.m_IdleClip))
                    {
                        this.DoPlayAnimClip(this.m_IdleClip, "idle" + this.m_IdleClip.name, 1.0f, 0.0f, true, 0.0f);
                    }
                }
                else if (anim.isPlaying)
                {
                    anim.Stop();

                }
            }
        }

        /// <summary>
        /// Plays one clip under the given name after clearing every other clip except the idle one.
        /// When fFadeIn is at least 0.01 and any current fade is less than 0.1 s along (which
        /// includes -1, none), it snapshots the local pose of every transform under m_skeletonRoot
        /// and starts a fade for OnAfterAnimUpdate. Otherwise any fade is cancelled.
        /// </summary>
        private void DoPlayAnimClip(AnimationClip clip, string name, float fSpeed, float fStartTime, bool bLoop, float fFadeIn)
        {
            if ((0.1f > this.m_fAnimLabor) && (0.01f <= fFadeIn))
            {

                Transform[] children = (null != this.m_skeletonRoot) ? this.m_skeletonRoot.GetComponentsInChildren<Transform>() : null;
                if ((null != children) && (0 != children.Length))
                {
                    // The snapshot array is reused while the transform count is unchanged and
                    // reallocated otherwise.
                    if ((null == this.m_OldTrans) || (this.m_OldTrans.Length != children.Length))
                    {
                        this.m_OldTrans = new stSkeltonTrans[children.Length];
                    }

                    for (int i = 0; i < children.Length; ++i)
                    {
                        Transform trans = children[i];
                        stSkeltonTrans item = new stSkeltonTrans();
                        item.m_position = new Vector3(trans.localPosition.x, trans.localPosition.y, trans.localPosition.z);
                        item.m_rotation = new Quaternion(trans.localRotation.x, trans.localRotation.y, trans.localRotation.z, trans.localRotation.w);

                        this.m_OldTrans[i] = item;
                    }

                    this.m_fFadeInTime = fFadeIn;
                    this.m_fAnimLabor = 0.0f;
                }
                else
                {
                    this.m_fFadeInTime = -1.0f;
                    this.m_fAnimLabor = -1.0f;

                    this.m_OldTrans = null;
                }
            }
            else
            {
                this.m_fFadeInTime = -1.0f;
                this.m_fAnimLabor = -1.0f;

                this.m_OldTrans = null;
            }

            Animation anim = this.m_pGameObject.GetComponent<Animation>();

            //play动作前，先停止播放所有的动作
            anim.Stop();

            string idleKey = string.Empty;
            if (null != this.m_IdleClip)
            {
                idleKey = "idle" + this.m_IdleClip.name;
            }

            List<string> removeList = new List<string>();

            // States are collected and removed after the loop because the component is being
            // enumerated. Clips under names starting with dance are also destroyed, not only
            // detached.
            foreach (AnimationState state in anim)
            {
                if (name.CompareTo(state.name) == 0)
                {
                    continue;
                }

                // 防止特效闪烁 DC-176
                if (string.IsNullOrEmpty(idleKey) || (idleKey.CompareTo(state.name) != 0))
                {
                    if (null != state.clip)
                    {
                        if (state.name.StartsWith("dance"))
                        {
                            UnityEngine.Object.Destroy(state.clip);
                        }
                    }
                    removeList.Add(state.name);
                    continue;
                }
            }

            for (int i = 0; i < removeList.Count; ++i)
            {
                anim.RemoveClip(removeList[i]);
            }

            removeList = null;

            if (null == anim.GetClip(name))
            {
                anim.AddClip(clip, name); //如果还没有该动画则要缓存一下
            }

            anim.clip = clip; //将事先准备好的动作片段作为当前要播放的动作

            if (bLoop)
            {
                anim.wrapMode = WrapMode.Loop;
            }
            else
            {
                anim.wrapMode = WrapMode.Once;
            }



            // Stop above rewound every state, so the offset and speed are written to the named
            // state only after Play has started it.
            anim.Play(name, PlayMode.StopAll);//播放，必须
            anim[name].time = fStartTime;
            anim[name].speed = fSpeed;
        }

        /// <summary>
        /// Compares only the component's default clip, which DoPlayAnimClip assigns, not whether
        /// anything is actually playing.
        /// </summary>
        private bool IsPlaying(AnimationClip clip)
        {
            Animation anim = (null != this.m_pGameObject) ? this.m_pGameObject.GetComponent<Animation>() : null;
            if (null == anim)
            {
                return false;
            }

            if (anim.clip == clip)
            {
                return true;
            }

            return false;
        }

        private ServerSceneObjType m_Type;
        /// <summary>
        /// Null until SubmitToScene instantiates an object or AttacheSceneObj adopts one; IsValid
        /// reports whether it is set.
        /// </summary>
        protected GameObject m_pGameObject;
        private bool m_bEnable;

        /// <summary>
        /// Cleared by PauseAnim and set again by ResumeAnim and Destroy; while it is false,
        /// DoAnimation returns at once.
        /// </summary>
        private bool m_bEnableAnim;
        private bool m_bEnableTitle;

        private string m_Name;
        private string m_PrefabPath;

        private CProperty m_NetProperty;
        private CDataProperty m_userProperty;
        /// <summary>
        /// Queued high priority requests; m_listAnimInfoStandby holds the rest.
        /// </summary>
        private List<stAnimInfo> m_listAnimInfo;
        private List<stAnimInfo> m_listAnimInfoStandby;
        protected AnimationClip m_IdleClip;
        private List<stTransformMove> m_listTransform;

        protected Transform m_skeletonRoot;
        protected Transform[] m_skeletonChildren;
        protected stSkeltonTrans[] m_skeletonChildrenTPos;
        /// <summary>
        /// Cache from bone name to index in m_skeletonChildren, filled by GetChildBoneTrans.
        /// </summary>
        protected Dictionary<string, int> m_skeletonChildrenDic;

        /// <summary>
        /// Seconds elapsed in the current fade-in, or -1 when none is active.
        /// </summary>
        private float m_fAnimLabor;
        /// <summary>
        /// Length of the current fade-in in seconds, or -1 when none is active.
        /// </summary>
        private float m_fFadeInTime;
        /// <summary>
        /// Local poses captured from m_skeletonRoot's transforms when a fade starts.
        /// </summary>
        protected stSkeltonTrans[] m_OldTrans;


        protected string GetPrefabPath()
        {
            return this.m_PrefabPath;
        }


    }
}
