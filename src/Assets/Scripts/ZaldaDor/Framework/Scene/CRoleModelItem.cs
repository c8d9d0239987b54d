/*
 * Manages one category slot of a scene role's outfit. It turns a sex, category and sub-model index
 * into a resource path, requests that resource, and once the resource manager holds it, builds
 * either a scene instance or a texture-based material and attaches the result to the role. A
 * caller sets the role and category, calls ChangeSubModel, polls IsReady (which can once swap a
 * missing resource for the category's default item), and then calls OnSubmitToScene while
 * IsNeedSubmit is true. OnAfterAnim then runs after each animation update to reposition linked
 * pieces and effects and to switch idle/play clips. Socks and face slots produce materials instead
 * of instances: underwear and pants items read the socks material through the shared role, and the
 * face material is pushed to the role's face object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

namespace ZaldaDor.Framework.Scene
{
    /// <summary>
    /// Holds the state of a single category slot on one role. The path, texture, material and
    /// instance fields all describe the item currently requested or shown in that slot, and OnClear
    /// returns them to the empty state.
    /// </summary>
    public class CRoleModelItem
    {
        /// <summary>
        /// Most methods return early while this is null, so SetRole must run before anything can
        /// load or attach.
        /// </summary>
        private ISceneRole m_Role;		//宿主
        /// <summary>
        /// Compared against enumModelCategory values to choose between the socks branch, the face
        /// branch and the instanced-model branch in nearly every method. It is also written as two
        /// digits into paths and into the name of the role child that holds the instance.
        /// </summary>
        private int m_Category;     //细分模型类型

        /// <summary>
        /// A value of -1 after OnClear or OnDestroy means no item. Dividing by 10000 gives a
        /// sub-category used by pants, hair, misc equipment and animation paths, e.g. 20005 / 10000
        /// = 2.
        /// </summary>
        private int m_SubModelIndex;//编号，可能为0
        /// <summary>
        /// Becomes the first segment of resource paths. It is -1 when cleared, so a cleared slot
        /// never matches a requested sex.
        /// </summary>
        private int m_SexVal;       //性别

        /// <summary>
        /// The requested path. An empty value means nothing is requested, which IsReady treats as
        /// ready and SetSocks treats as permission to search the role's own children.
        /// </summary>
        private string m_PrefabName;//原始资源
        /// <summary>
        /// Copied from m_PrefabName once an instance is built, and cleared when that instance is
        /// destroyed. HoldResources protects it together with the current path.
        /// </summary>
        private string m_LastValidPrefabName;   //用于销毁时记载最后的有效名称, 主要用于恢复
        /// <summary>
        /// The live copy of the loaded template, parented under the role by LinkToRoleModel. It
        /// stays null for socks and face slots.
        /// </summary>
        private GameObject m_modelInstance;	//实际资源

        /// <summary>
        /// LoadingResource sends a request only while this is false. ChangeCurSubModel clears it
        /// whenever the path changes, and OnClear sets it so that a cleared slot requests nothing.
        /// </summary>
        private bool m_bSendChange;	 //异步时，如果已经提交，不需要重复提交

        /// <summary>
        /// Whether the underwear body mesh is shown. OnClear defaults it to true, and
        /// OnSubmitToScene reapplies it after every rebuild.
        /// </summary>
        private bool m_bAsUnderwearFullShow;
        private Texture2D m_TextureSocks;
        private Material m_MatSocks;
        /// <summary>
        /// The shared material that a sock-marked renderer had before socks were applied, kept so
        /// that SetSocks(0) can put it back.
        /// </summary>
        private Material m_MatOld;
        /// <summary>
        /// The socks index last applied by SetSocks. ChangeSubModel and OnDestroy reset it to 0, so
        /// the next non-zero SetSocks call is applied again.
        /// </summary>
        private int m_WearedSocksID;

        private Texture2D m_TextureFace;
        /// <summary>
        /// Created here with new Material, so this class destroys it itself when the face is
        /// cleared.
        /// </summary>
        private Material m_MatFace;

        //////////////////////////////////////////////////////////////////////////

        private bool m_OwnSelfSkeletons = false;        //是否用了自己的骨架

        /// <summary>
        /// Allows exactly one fallback to a default item in IsReady per model change.
        /// ChangeSubModel, OnDestroy and OnClear set it back to true.
        /// </summary>
        private bool m_bFirstFailed = true;             //第一次加载不存在的资源, 自动替换为有效资源, 最主要针对刺青

        //是否从服务器骨架直接LINK还是从私有骨架
        //OwnSelf骨架才有该内容
        private string m_LinkBoneName;

        //在当前模型中引用资源：例如
        //如果模型资源包含骨架，需要摘出来做为新的Transfrom
        private string m_LocalRoot;

        //local linkeffect引用
        private LocalLinkedEffect[] m_localLinkedEffect;

        //local bone link引用
        private BoneLinkBone[] m_localBoneLinkBone;

        //////////////////////////////////////////////////////////////////////////
        //装饰品, 增加idle/play动画支持

        private float m_timeIdleSwitchPlay;
        /// <summary>
        /// Works with m_timeIdleSwitchPlay: a timer of -1 disables switching, and otherwise
        /// OnAfterAnim adds the frame time and flips between idle and play.
        /// </summary>
        private bool m_bStateIdle;
        //////////////////////////////////////////////////////////////////////////

        //私有骨架:状态已经通过服务器赋值并且已经连接, 不再需要重新连接
        private Transform[] m_childrenTransform;
        /// <summary>
        /// Maps a transform's object name to its index in m_childrenTransform. Because entries are
        /// assigned rather than added, a repeated name keeps the index of its last occurrence.
        /// </summary>
        private Dictionary<string, int> m_childrenTransformDiction;

        /// <summary>
        /// OnClear leaves the object with no path and no pending request. The role stays null until
        /// SetRole, and until then ChangeSubModel returns without effect.
        /// </summary>
        public CRoleModelItem()
        {
            OnClear();

            //基本定义
            m_Category = 0;

            //指针
            m_Role = null;
        }

        /// <summary>
        /// Must be called before ChangeSubModel, OnSubmitToScene or OnAfterAnim can do anything,
        /// since each of them returns early for a null role.
        /// </summary>
        public void SetRole(ISceneRole parent)
        {
            m_Role = parent;
        }

        /// <summary>
        /// Every path ChangeSubModel builds embeds this value, and it selects the branch each
        /// method takes, so it should be set before the first model change.
        /// </summary>
        public void SetModelCategory(int category)
        {
            m_Category = category;
        }

        /// <summary>
        /// Requests the path that ChangeCurSubModel recorded. Repeated calls for the same path do
        /// nothing until the path changes again.
        /// </summary>
        public void LoadingResource()
        {
            if (m_bSendChange)
            {
                return;
            }
            // The flag is raised before the request, so a second call made while the first is
            // still outstanding does not submit the path twice.
            m_bSendChange = true;

            IResourceManager.GetInstance().CreateResource(m_PrefabName, true);
        }

        public int GetSubModelItemIndex()
        {
            return m_SubModelIndex;
        }

        public int GetSexVal()
        {
            return m_SexVal;
        }

        /// <summary>
        /// Decodes an item ID through CItemManager into sex, category and sub index, then formats
        /// the path with the same layout ChangeSubModel uses. For example, sex 1, category 3, sub
        /// index 42 and ID 12345 give the high-quality decoration path
        /// ModelItems/1/03/00042/00012345.
        /// </summary>
        public static string GetPrefabPath(int modelItemID)
        {
            int sex = 0;
            int category = 0;
            int subIndex = 0;
            CItemManager.GetSubModelInfo(modelItemID, ref sex, ref category, ref subIndex);

            // Socks and face are textures rather than prefabs. Without the package system their
            // file lives in a Texture subfolder and carries a _D suffix.
            if (category == (int)enumModelCategory.enumMC_Socks
                || category == (int)enumModelCategory.enumMC_HeadFacial)
            {
                //如果是贴图替换部分(袜子, 脸部)
                if (CResourceAdapter.GetInstance().IfUsePkgSystem())
                {
                    return string.Format("ModelItems/{0:D}/{1:D2}/{2:D5}/{3:D8}", sex, category, subIndex, modelItemID);
                }
                else
                {
                    return string.Format("ModelItems/{0:D}/{1:D2}/{2:D5}/Texture/{3:D8}_D", sex, category, subIndex, modelItemID);
                }
            }
            else 
            {
                //如果是装饰部分
                if (CAppOSHelp.IsHighQuality())
                {
                    //如果是高质量设备
                    return string.Format("ModelItems/{0:D}/{1:D2}/{2:D5}/{3:D8}", sex, category, subIndex, modelItemID);
                }
                else 
                {
                    //如果是低配设备
                    if (CResourceAdapter.GetInstance().IfUsePkgSystem())
                    {
                        // On lower-quality devices the package system appends low to the file
                        // name, while loose resources use a Low subfolder instead.
                        return string.Format("ModelItems/{0:D}/{1:D2}/{2:D5}/{3:D8}low", sex, category, subIndex, modelItemID);
                    }
                    else
                    {
                        return string.Format("ModelItems/{0:D}/{1:D2}/{2:D5}/Low/{3:D8}", sex, category, subIndex, modelItemID);
                    }
                }
            }
        }

        /// <summary>
        /// Every path through this method returns true. bDirectLoad records the path and requests
        /// it immediately; otherwise the path is only recorded through ChangeCurSubModel, and a
        /// later LoadingResource call requests it. When the sex or index actually changes,
        /// m_bNeedSubmit is raised so the caller knows to run OnSubmitToScene.
        /// </summary>
        public bool ChangeSubModel(int nSex, int nItemIndex, bool bAysn, bool bDirectLoad)
        {
            if (m_Role == null)
            {
                return true;
            }

            // An unchanged sex and index pair skips all work. OnClear and OnDestroy set the index
            // to -1, so the first change after destruction always goes through.
            if (nItemIndex == m_SubModelIndex && nSex == m_SexVal)
            {
                return true;
            }

            // Resetting the fallback flag and the socks state lets the new item fall back once in
            // IsReady, and lets SetSocks apply socks to it again.
            m_bFirstFailed = true;

            m_WearedSocksID = 0;
            m_MatOld = null;

            //检查性别是否一致
            int nRoleSex = m_Role.GetNetProperty().GetInt("Sex", 1);
            // This only logs; the new values are stored either way. Only nSex values of 1 or less
            // are checked. For example, a role Sex of 0 with nSex 1 gives 0 + 1 = 1 and no
            // warning, while a role Sex of 1 with nSex 1 logs the warning.
            if (m_Role.GetNetProperty().Check("Sex") && nRoleSex + 1 != nSex && nSex <= 1)
            {
                CRoot.GetInstance().GetLogService().LogConsole("[Warning]:Model Sex don't equal to sub sex!");
                CRoot.GetInstance().GetLogService().LogFile("[Warning]:Model Sex don't equal to sub sex!");
            }

            m_SubModelIndex = nItemIndex;//编号，可能为0
            m_SexVal = nSex; 

            //显示基类
            string strCategory = string.Format("{0:D2}", m_Category);
            // Example: sex 2, category 5, index 123 give strRes "20500123" and the base path
            // "ModelItems/2/05/00123/".
            string strRes = nSex.ToString() + strCategory + string.Format("{0:D5}", nItemIndex);
            string strPath = "ModelItems/" + nSex.ToString() + "/" + strCategory + "/" + string.Format("{0:D5}", nItemIndex) + "/";

            // Paired with the EndHighMode call after the branches. No branch returns in between,
            // so every request below is made inside that bracket.
            IResourceManager.GetInstance().BeginHighMode();
            if (m_Category == (int)enumModelCategory.enumMC_Socks)
            {
                //如果是贴图替换的特殊处理
                if (CResourceAdapter.GetInstance().IfUsePkgSystem())
                {
                    strPath += strRes;
                }
                else
                {
                    strPath = strPath + "Texture/" + strRes + "_D";
                }

                // Both the direct branch and the deferred branch drop the cached texture and
                // material, so IsReady waits for the new texture instead of reporting the old one.
                if (bDirectLoad)
                {
                    m_modelInstance = null;

                    m_TextureSocks = null;
                    m_MatSocks = null;

                    m_PrefabName = strPath;
                    IResourceManager.GetInstance().CreateResource(m_PrefabName, false);
                }
                else
                {
                    m_modelInstance = null;

                    m_TextureSocks = null;
                    m_MatSocks = null;

                    ChangeCurSubModel(strPath);
                }
            }
            else if (m_Category == (int)enumModelCategory.enumMC_HeadFacial)
            {
                //针对脸部的特殊处理
                if (nItemIndex == 0)
                {
                    // Index 0 means no face overlay. The material this class created is destroyed
                    // and the role's face is reset at once, and no load is requested.
                    m_TextureFace = null;
                    if (null != m_MatFace)
                    {
                        UnityEngine.Object.Destroy(m_MatFace);
                        m_MatFace = null;
                    }

                    SetFace(0);
                }
                else
                {
                    if (CResourceAdapter.GetInstance().IfUsePkgSystem())
                    {
                        strPath += strRes;
                    }
                    else
                    {
                        strPath = strPath + "Texture/" + strRes + "_D";
                    }

                    if (bDirectLoad)
                    {
                        m_modelInstance = null;

                        m_TextureFace = null;
                        m_MatFace = null;

                        m_PrefabName = strPath;
                        IResourceManager.GetInstance().CreateResource(m_PrefabName, false);
                    }
                    else
                    {
                        m_modelInstance = null;

                        m_TextureFace = null;
                        m_MatFace = null;

                        ChangeCurSubModel(strPath);
                    }
                }
            }
            else
            {
                // Decoration items use the quality-dependent path variants, matching the
                // decoration branch of GetPrefabPath.
                if (CResourceAdapter.GetInstance().IfUsePkgSystem())
                {
                    strPath += CAppOSHelp.IsHighQuality() ? strRes : (strRes + "low");
                }
                else 
                {
                    strPath += CAppOSHelp.IsHighQuality() ? strRes : ("Low/" + strRes);
                }
                if (bDirectLoad)
                {
                    m_modelInstance = null;
                    m_PrefabName = strPath;
                    IResourceManager.GetInstance().CreateResource(m_PrefabName, false);
                }
                else
                {
                    m_modelInstance = null;
                    ChangeCurSubModel(strPath);
                }
            }
            IResourceManager.GetInstance().EndHighMode();

            // Tells the caller that OnSubmitToScene must run to pick up the new resource.
            m_bNeedSubmit = true;

            return true;
        }

        /// <summary>
        /// Returns true when this slot's result already exists (texture, or instance) or when no
        /// path is set. Otherwise it asks the resource manager. A missing resource triggers one
        /// swap to the category default and returns false so the caller keeps polling; if the
        /// replacement is missing as well, the next call returns true and the slot submits with
        /// nothing.
        /// </summary>
        public bool IsReady()
        {
            //同步：直接就有了
            //异步：需要等
            if (m_Category == (int)enumModelCategory.enumMC_Socks)
            {
                if (null != m_TextureSocks || string.IsNullOrEmpty(m_PrefabName))
                {
                    return true;
                }
            }
            else if (m_Category == (int)enumModelCategory.enumMC_HeadFacial)
            {
                if (null != m_TextureFace || string.IsNullOrEmpty(m_PrefabName))
                {
                    return true;
                }
            }
            else 
            {
                if (null != m_modelInstance || m_PrefabName == null || m_PrefabName.Length == 0)
                {
                    return true;
                }
            }

            // Any state other than in memory or not existing, such as still loading, falls through
            // to return false.
            enumResState state = IResourceManager.GetInstance().GetResState(m_PrefabName);
            if (state == enumResState.enumResState_InMemory)
            {
                return true;
            }
            else if (state == enumResState.enumResState_NotExist)
            {
                //替换当前资源
				if (m_bFirstFailed)
				{
					// Cleared before the swap, so a second missing result goes straight to the
					// return-true branch instead of swapping again.
					m_bFirstFailed = false;
					//发送替换资源
					int nDefaultId = 0;
                    // Only sex values 1 and 2 have a default item. For any other value nDefaultId
                    // stays 0 and no swap happens, so this call returns false and the next call
                    // returns true.
                    if (m_SexVal == 1 || m_SexVal == 2)
                    {
						nDefaultId = CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(1 == m_SexVal, (enumModelCategory)m_Category);
					}
					
					//如果当前模型是默认模型, 尝试下载默认模型后不要再做替换
					int curModelID = CItemManager.GetSubModelID (m_SexVal, m_Category, m_SubModelIndex);
					// The swap is skipped when there is no default or when the current item
					// already is the default, so the same missing resource is not requested again.
					if (nDefaultId != 0 && curModelID != nDefaultId) {
						int sex = 0;
						int category = 0;
						int subIndex = 0;
						CItemManager.GetSubModelInfo (nDefaultId, ref sex, ref category, ref subIndex);
						
						// The category comes from this slot while sex and sub index come from the
						// decoded default ID, and the path is built like ChangeSubModel's
						// decoration branch.
						string strCategory = string.Format ("{0:D2}", m_Category);
						string strRes = sex.ToString () + strCategory + string.Format ("{0:D5}", subIndex);
						string strPath = "ModelItems/" + sex.ToString () + "/" + strCategory + "/" + string.Format ("{0:D5}", subIndex) + "/";
						
						IResourceManager.GetInstance ().BeginHighMode ();
						if (CResourceAdapter.GetInstance ().IfUsePkgSystem ()) {
							strPath += CAppOSHelp.IsHighQuality() ? strRes : (strRes + "low");
						} else {
							strPath += CAppOSHelp.IsHighQuality() ? strRes : ("Low/" + strRes);
						}
						
						// The replacement is requested directly rather than through
						// LoadingResource, so it does not depend on m_bSendChange.
						m_modelInstance = null;
						m_PrefabName = strPath;
						IResourceManager.GetInstance ().CreateResource (m_PrefabName, false);
						IResourceManager.GetInstance ().EndHighMode ();
					}
				} else {
					return true;
				}
            }

            return false;
        }

        /// <summary>
        /// Pushes both the current path and the last instanced path to the resource manager's
        /// protected list. Either one can be an empty string after a clear or a destroy.
        /// </summary>
        public void HoldResources()
        {
            IResourceManager.GetInstance().PushProtecedRes(m_PrefabName);
            IResourceManager.GetInstance().PushProtecedRes(m_LastValidPrefabName);
        }

        /// <summary>
        /// True only once an instance exists. Socks and face slots keep this false because their
        /// submit branch builds a material instead of an instance.
        /// </summary>
        public bool IsValid()
        {
            return null != m_modelInstance;
        }

        /// <summary>
        /// Raised by ChangeSubModel. It is cleared at the end of OnSubmitToScene, except when that
        /// method returns early for a missing or disabled role, and by OnClear.
        /// </summary>
        bool m_bNeedSubmit = false;
        public bool IsNeedSubmit()
        {
            return m_bNeedSubmit;
        }




        /// <summary>
        /// bEnableResume false means the whole scene is being torn down: no default face is
        /// restored and no replacement item is worn. With resume, underwear on a role whose Sex
        /// property is non-zero, and shoes on any role, ask the role to wear a fixed replacement
        /// item and skip OnClear. Every other instanced slot is fully cleared.
        /// </summary>
        public void OnDestroy(bool bEnableResume)
        {
            m_bFirstFailed = true;

            m_WearedSocksID = 0;
            m_MatOld = null;
            // With an empty path, IsReady reports ready and SetSocks may fall back to the role's
            // category child.
            m_PrefabName = string.Empty;

            m_localLinkedEffect = null;
            m_localBoneLinkBone = null;

            m_childrenTransform = null;
            m_childrenTransformDiction = null;

            // Removing socks resets the WearSocks user property to 0 and calls SetSocks(0) on the
            // underwear and pants items, which restores their saved materials.
            if (m_Category == (int)enumModelCategory.enumMC_Socks)
            {
                m_TextureSocks = null;
                m_MatSocks = null;

                // -1 guarantees that the next ChangeSubModel for this slot is not mistaken for an
                // unchanged request.
                m_SubModelIndex = -1;

                if(m_Role != null)
                {
                    m_Role.GetUserProperty().Add("WearSocks", 0);

                    CRoleModelItem subItem = m_Role.GetModelItem((int)enumModelCategory.enumMC_Underwear);
                    if (subItem != null)
                    {
                        subItem.SetSocks(0);
                    }

                    //连裤袜
                    subItem = m_Role.GetModelItem((int)enumModelCategory.enumMC_Pants);
                    if (subItem != null)
                    {
                        subItem.SetSocks(0);
                    }
                }
            }
            else if(m_Category == (int)enumModelCategory.enumMC_HeadFacial)
            {
                m_TextureFace = null;
                if (null != m_MatFace)
                {
                    // Uses DestroyImmediate with asset destruction allowed, unlike the deferred
                    // Destroy used when ChangeSubModel clears the face.
                    UnityEngine.GameObject.DestroyImmediate(m_MatFace, true);
                    m_MatFace = null;
                }

                m_SubModelIndex = -1;

                if (bEnableResume)
                {
                    SetFace(0);
                }
            }
            else
            {
                // m_LastValidPrefabName is cleared only when an instance actually existed, so
                // HoldResources stops protecting a path that no longer has a live copy.
                if (null != m_modelInstance)
                {
                    //保护,确保已经释放
                    m_LastValidPrefabName = string.Empty;

                    //统一释放了
                    UnityEngine.GameObject.DestroyImmediate(m_modelInstance, true);
                    m_modelInstance = null;
                }

                //爆衣系统
                if (m_Role != null)
                {
                    // True when the role's Sex property is 0 or absent, because the default passed
                    // here is 0.
                    bool bSexV = m_Role.GetNetProperty().GetInt("Sex", 0) == 0 ? true : false;

                    //引用失效，重新加载
                    //bEnableResume为false表示场景析构，不用考虑设置为空闲模型
                    bool bSwitchToJunior = false;

                    //1. 内裤，并且要当前为女性，才有女性空闲内裤
                    //2. 鞋子，那么尽量使用同类型的鞋子
                    if (bEnableResume)
                    {
                        // Index and sex are set to -1 before WearSubModel, so this slot no longer
                        // reports its old values as the current ones when the replacement is
                        // requested.
                        if (m_Category == (int)enumModelCategory.enumMC_Underwear && bSexV == false)
                        {
                            m_SubModelIndex = -1;
                            m_SexVal = -1;
                            bSwitchToJunior = true;
                            m_Role.WearSubModel(21300000, false, true);
                        }

                        if (m_Category == (int)enumModelCategory.enumMC_Shoes)
                        {
                            //取出来
                            m_SubModelIndex = -1;
                            m_SexVal = -1;
                            bSwitchToJunior = true;

                            // The replacement shoe ID is chosen by bSexV.
                            int shoolNewID = bSexV ? 10800000 : 20800000;
                            m_Role.WearSubModel(shoolNewID, false, true);
                        }
                    }
                    //switch to junior fail
                    if (!bSwitchToJunior)
                    {
                        // Reached when resume is off, or when the category has no replacement.
                        // Every field returns to its cleared value, including the pending-request
                        // flag.
                        OnClear();
                    }
                }
            }
        }

        //////////////////////////////////////////////////////////////////////////

        public bool PlayAnim( string name )
        {
            //不是外挂骨架		OR	没有父亲		OR	无需提供动作
            if( string.IsNullOrEmpty(name) || !m_OwnSelfSkeletons || m_LinkBoneName == null || null == m_modelInstance )
                return false;

            //动作名称 
            string strClipPath = "Model/skeleton/SubModel/" + string.Format("{0:D2}", m_Category) 
                + "/" + string.Format( "{0:D1}", m_SubModelIndex / 10000 ) 
                + "/" + name;

            //没有动画component就挂接一个
            if (null == m_modelInstance.GetComponent<Animation>())
            {
                // Reached only for items on their own skeleton, with a link bone and a live
                // instance. A missing Animation component is added, and automatic play is turned
                // off so the clip plays only through the Play call below.
                m_modelInstance.AddComponent<Animation>();
            }
            m_modelInstance.GetComponent<Animation>().playAutomatically = false;

            //根据名字查找, 如果已经加载过
            AnimationClip clip = m_modelInstance.GetComponent<Animation>().GetClip(name);
            // Clips are cached on the component under the given name. On the first use, the clip
            // is loaded from a path built from category and sub-category; for example category 7,
            // index 30012 and name idle give Model/skeleton/SubModel/07/3/idle. If that load
            // fails, false is returned and nothing plays.
            if (null == clip)
            {
                //加载资源
                clip = IResourceManager.GetInstance().GetAnimationClip(strClipPath);
                if (null == clip)
                {
                    return false;
                }

                m_modelInstance.GetComponent<Animation>().AddClip(clip, name);
            }


            // The clip is set as the default before Play, so the component's clip property stays
            // in step with what is playing.
            m_modelInstance.GetComponent<Animation>().clip = clip;
            m_modelInstance.GetComponent<Animation>().Play(name);

            return true;
        }

        //////////////////////////////////////////////////////////////////////////

        public void OnSubmitToScene()
        {
            // This early return leaves m_bNeedSubmit raised, so the caller can submit again once
            // the role has a transform and is enabled.
            if (m_Role == null || null == m_Role.GetTransform() || !m_Role.IsEnable())
            {
                return;
            }

            // The socks slot creates the shared material and then notifies underwear and pants.
            // Their SetSocks reads m_MatSocks through GetSocksMat, so the material is built before
            // they are told the index.
            if (m_Category == (int)enumModelCategory.enumMC_Socks)
            {
                if (0 < m_SubModelIndex)
                {
                    // The texture is fetched once per model change; ChangeSubModel nulls it, so a
                    // new socks item fetches its own texture.
                    if (null == m_TextureSocks)
                    {
                        m_TextureSocks = IResourceManager.GetInstance().GetTexture(m_PrefabName);
                        if (null != m_TextureSocks)
                        {
                            m_Role.GetUserProperty().Add("WearSocks", m_SubModelIndex);

                            m_MatSocks = new Material(Shader.Find("ZaldaDor/ABaseRole"));
                            m_MatSocks.mainTexture = m_TextureSocks;
                            m_MatSocks.name = "21300001_D";
                        }
                    }
                }
                else
                {
                    // An index of 0 or -1 means no socks, which is recorded in the role's user
                    // property that pants and underwear read on their own submit.
                    m_Role.GetUserProperty().Add("WearSocks", 0);
                }

                CRoleModelItem subItem = m_Role.GetModelItem((int)enumModelCategory.enumMC_Underwear);
                if (subItem != null)
                {
                    subItem.SetSocks(m_SubModelIndex);
                }

                //连裤袜
                subItem = m_Role.GetModelItem((int)enumModelCategory.enumMC_Pants);
                if (subItem != null)
                {
                    subItem.SetSocks(m_SubModelIndex);
                }
            }
            else if (m_Category == (int)enumModelCategory.enumMC_HeadFacial)
            {
                // The face texture is fetched once. When it exists, a material is created and
                // SetFace applies it immediately.
                if (0 < m_SubModelIndex && null == m_TextureFace)
                {
                    m_TextureFace = IResourceManager.GetInstance().GetTexture(m_PrefabName);
                    if (null != m_TextureFace)
                    {
                        m_MatFace = new Material(Shader.Find("ZaldaDor/ABaseRole"));
                        m_MatFace.mainTexture = m_TextureFace;
                        // Example: sex 2, category 6, index 15 give the material name 20600015_D.
                        m_MatFace.name = string.Format("{0:D1}{1:D2}{2:D5}_D", m_SexVal, m_Category, m_SubModelIndex);

                        //马上变身
                        SetFace(m_SubModelIndex);
                    }
                }
            }
            else if (null == m_modelInstance && !string.IsNullOrEmpty(m_PrefabName) )
            {
                // An instance is built only when none exists and a path is set, so repeated
                // submits for the same item do not duplicate it. If the template is not in memory,
                // the steps below still run with no instance.
                GameObject goTemplate = IResourceManager.GetInstance().GetGameObj(m_PrefabName);
                if (null != goTemplate)
                {
                    m_modelInstance = CMiscHelp.Instantiate(goTemplate) as GameObject;
                    // The template's name is reused because SetFullShow looks up the body child as
                    // this name plus _01.
                    m_modelInstance.name = goTemplate.name;
                }

                //女性内裤的定制:全身裸露
                if (m_Category == (int)enumModelCategory.enumMC_Pants )
                {
                    //crole->cmodel->cmodelitem
                    CRoleModelItem subItem = (null != m_Role) ? m_Role.GetModelItem((int)enumModelCategory.enumMC_Underwear) : null;
                    if (subItem != null)
                    {
                        // Example: a pants index of 5 gives sub-category 0 and full show on the
                        // underwear; an index of 10005 gives 1 and hides the underwear body mesh.
                        int nPantsSubCategory = m_SubModelIndex / 10000;
                        subItem.SetFullShow(nPantsSubCategory == 0 ? true : false);
                    }
                }

                ///////////////////////////////////////////////////////////////////////////////

                int sockesValue = m_Role.GetUserProperty().GetInt("WearSocks", 0);
                // Pants and underwear reapply the socks index that the socks slot stored in the
                // role's user property, because their own materials were just rebuilt.
                if (m_Category == (int)enumModelCategory.enumMC_Pants || m_Category == (int)enumModelCategory.enumMC_Underwear)
                {
					SetSocks(sockesValue);
				}

                /////////////////////////////////////////////////////////////////////////////////////////////
                //特殊部位定制:子类型为1时隐藏child:"05"
				if (m_Category == (int)enumModelCategory.enumMC_HairIndex) {
					// Hair with sub-category 1 hides the role child named 05, but only while a
					// hair instance exists. Otherwise the child is shown. Its active state is
					// changed only when it differs from the wanted one.
					Transform faceTransform = m_Role.GetTransform().Find("05");
					
					if( null != faceTransform)
					{
						bool bFlag = (m_SubModelIndex / 10000 == 1) ? false : true;
						
						if(!bFlag && (null == this.m_modelInstance))
						{
							bFlag = true;
						}
						
						if(bFlag != faceTransform.gameObject.activeSelf)
						{
							faceTransform.gameObject.SetActive(bFlag);
						}
					}
				}
				
                // The remaining steps need the instance: linking, idle refresh and animation
                // setup.
                if (null != m_modelInstance )
                {
                    m_LastValidPrefabName = m_PrefabName;
                    // RebindBones parents the instance under the role before the misc and idle
                    // logic below touches its animation.
                    RebindBones();

                    //空闲动作转换
                    //listener
                    if (m_Category == (int)enumModelCategory.enumMC_MiscEquip)
                    {
                        // Misc equipment re-fetches the role's idle clip by name, hands it back to
                        // the role and then runs one short Update step.
                        AnimationClip clip = CAnimManager.GetAnimClip(m_Role.GetIdleAnimName());
						
                        if (null != clip)
                        {
                            m_Role.SetIdleAnim(clip);
                            m_Role.Update(0.01f);
                        }
                    }

                    //装饰带Idle/play切换动作: 星辰，月神
                    //关于Clip必须首先是在Component上注册，最后才能取出来
                    if (m_Category == (int)enumModelCategory.enumMC_LightIndex
                        || m_Category == (int)enumModelCategory.enumMC_MoonIndex)
                    {
                        // Idle/play switching is enabled (timer 0) only when the instance's
                        // Animation holds more than one clip. Otherwise the timer stays -1 and
                        // OnAfterAnim never switches.
                        m_timeIdleSwitchPlay = -1.0f;
                        m_bStateIdle = true;

                        Animation clipAni = m_modelInstance.GetComponent<Animation>();
                        if (null != clipAni && clipAni.GetClipCount() > 1)
                        {
                            m_timeIdleSwitchPlay = 0.0f;
                        }
                    }
                }

                //爆衣系统
                SetFullShow(m_bAsUnderwearFullShow);

                // Local effect and bone-link components on any child are cached here, so
                // OnAfterAnim does not search the hierarchy on every frame.
                m_localLinkedEffect = (null != m_modelInstance) ? m_modelInstance.GetComponentsInChildren<LocalLinkedEffect>() : null;
                m_localBoneLinkBone = (null != m_modelInstance) ? m_modelInstance.GetComponentsInChildren<BoneLinkBone>() : null;
            }

            //关闭
            m_bNeedSubmit = false;
        }

        /// <summary>
        /// Runs after each animation update, and does nothing for socks, face, or a missing
        /// instance. It snaps own-skeleton items to their link bone, keeps light and moon items
        /// under the head while timing idle/play switches, and then drives root LinkedEffect
        /// components, cached local effects and bone links with the bones found for them.
        /// </summary>
        public void OnAfterAnim()
        {
            if (null == m_modelInstance || m_Role == null || m_Category == (int)enumModelCategory.enumMC_Socks || m_Category == (int)enumModelCategory.enumMC_HeadFacial)
            {
                return;
            }

            //装备骨架特殊处理:直接连接到这个骨头上

            if (m_OwnSelfSkeletons && !string.IsNullOrEmpty(m_LinkBoneName))
            {
                Vector3 vecOrgPos = Vector3.zero;
                Quaternion qtOrgRot = Quaternion.identity;

                //如果设置了linkname(新的连接就是从这个骨头上开始)，就从linkname开始
                Transform linkedTransform = m_Role.GetChildBoneTrans(m_LinkBoneName, ref vecOrgPos, ref qtOrgRot);

                // The local root found by name is moved, or the instance root when no local root
                // is set or found. It receives the world rotation and position of the role bone.
                if (null != linkedTransform)
                {
                    //或者是root骨架赋值到root骨架,或者是root骨架赋值到local骨架
                    Transform transformLocal = !string.IsNullOrEmpty(m_LocalRoot) ? m_modelInstance.transform.Find(m_LocalRoot) : null;
                    if (null == transformLocal)
                    {
                        transformLocal = m_modelInstance.transform;
                    }
                    //local骨架
                    if (null != transformLocal)
                    {
                        //特殊处理
                        transformLocal.rotation = linkedTransform.rotation;
                        transformLocal.position = linkedTransform.position;
                    }
                }
            }

            //头饰特殊处理:空闲与玩耍动作切换
            if (m_Category == (int)enumModelCategory.enumMC_LightIndex
                || m_Category == (int)enumModelCategory.enumMC_MoonIndex)
            {
                //放置骨骼动画切换
                Vector3 vecOrgPos = Vector3.zero;
                Quaternion qtOrgRot = Quaternion.identity;
                // Follows the head bone on x and z, offset by the bone's stored original position,
                // while keeping the role's own height. Example: head at (1.2, 1.6, 0.5), original
                // position (0.2, 1.5, 0.1) and role y of 0 give (1.0, 0, 0.4).
                Transform linkedTransform = m_Role.GetChildBoneTrans("Bip01 Head", ref vecOrgPos, ref qtOrgRot);
                if (null != linkedTransform)
                {
					m_modelInstance.transform.position = new Vector3(linkedTransform.position.x - vecOrgPos.x, 
                                                                     m_Role.GetTransform().position.y,
					                                                 linkedTransform.position.z - vecOrgPos.z);
                }

                // The timer advances only while switching is enabled (a value of -1 fails the
                // check) and the role is visible, so hidden roles pause the cycle.
                if (-0.5f < m_timeIdleSwitchPlay && m_Role.IsVisible())
                {
                    //时间流逝
                    m_timeIdleSwitchPlay += Time.deltaTime;

                    //检查Idle还是Play
                    if (m_bStateIdle)
                    {
                        // After 12 seconds of idle, the item crossfades once to play over 1
                        // second. Without a play clip the timer goes to -1, which stops switching
                        // until the next submit enables it again.
                        if (12.0f < m_timeIdleSwitchPlay)
                        {
                            Animation animation = m_modelInstance.GetComponent<Animation>();

                            //检查
                            if (null != animation && null != animation.GetClip("play"))
                            {
                                m_bStateIdle = false;
                                m_timeIdleSwitchPlay = 0.0f;

                                //切换成Play
                                animation.wrapMode = WrapMode.Once;
                                animation.CrossFade("play", 1.0f);
                            }
                            else
                            {
                                m_timeIdleSwitchPlay = -1.0f;
                            }
                        }
                    }
                    else
                    {
                        Animation animation = m_modelInstance.GetComponent<Animation>();
                        // Once the elapsed time passes the play clip's length, the item returns to
                        // looping idle and restarts the timer.
                        if (null != animation && animation.GetClip("play").length < m_timeIdleSwitchPlay)
                        {
                            m_bStateIdle = true;
                            m_timeIdleSwitchPlay = 0.0f;

                            //切换成Idle
                            animation.wrapMode = WrapMode.Loop;
                            animation.Play("idle");
                        }
                    }
                }
            }

            //特效处理
            LinkedEffect[] tmpLinkedEffectArray = m_modelInstance.GetComponents<LinkedEffect>();
            // Only LinkedEffect components on the instance root are used here, and they are
            // fetched on every call, unlike the cached local effects below.
            if (null != tmpLinkedEffectArray && 0 < tmpLinkedEffectArray.Length)
            {
                Vector3 vBoneOrgPos = Vector3.zero;
                Quaternion qtBoneOrgRot = Quaternion.identity;

                for (int i = 0; i < tmpLinkedEffectArray.Length; i++)
                {
                    //查找骨骼
                    Transform linkedTransform = null;

                    //私有骨骼状态下先从私有骨骼中查找
                    if (m_OwnSelfSkeletons && null != m_childrenTransformDiction && 0 < m_childrenTransformDiction.Count)
                    {
                        int index = 0;
                        // For items on their own skeleton, the bone is looked up in their cached
                        // transforms first and in the role's bones second. The result can still be
                        // null and is passed on as is.
                        if (m_childrenTransformDiction.TryGetValue(tmpLinkedEffectArray[i].BoneName, out index))
                        {
                            linkedTransform = m_childrenTransform[index];
                        }
                    }
                    //后查找父亲
                    if (null == linkedTransform)
                    {
                        linkedTransform = m_Role.GetChildBoneTrans(tmpLinkedEffectArray[i].BoneName, ref vBoneOrgPos, ref qtBoneOrgRot);
                    }

                    //骨架挂接
                    tmpLinkedEffectArray[i].OnAfterAnim(linkedTransform);
                }
            }

            //特殊处理:本地挂接特效
            if (null != m_localLinkedEffect && 0 < m_localLinkedEffect.Length)
            {
                Vector3 vBoneOrgPos = Vector3.zero;
                Quaternion qtBoneOrgRot = Quaternion.identity;

                for (int i = 0; i < m_localLinkedEffect.Length; i++)
                {
                    //查找骨骼
                    Transform linkedTransform = null;

                    //私有骨骼状态下先从私有骨骼中查找
                    if (m_OwnSelfSkeletons && null != m_childrenTransformDiction && 0 < m_childrenTransformDiction.Count)
                    {
                        int index = 0;
                        if (m_childrenTransformDiction.TryGetValue(m_localLinkedEffect[i].BoneName, out index))
                        {
                            linkedTransform = m_childrenTransform[index];
                        }
                    }
                    //后查找父亲
                    if (null == linkedTransform)
                    {
                        linkedTransform = m_Role.GetChildBoneTrans(m_localLinkedEffect[i].BoneName, ref vBoneOrgPos, ref qtBoneOrgRot);
                    }

                    //骨架挂接
                    m_localLinkedEffect[i].OnAfterAnim(linkedTransform);
                }
            }

            //特殊处理:本地骨骼挂接
            if (null != m_localBoneLinkBone && 0 < m_localBoneLinkBone.Length)
            {
                Vector3 vBoneOrgPos = Vector3.zero;
                Quaternion qtBoneOrgRot = Quaternion.identity;

                // Bone links always look up the role's bones, never the item's own skeleton, and
                // they also receive the role transform.
                for (int i = 0; i < m_localBoneLinkBone.Length; i++)
                {
                    //查找骨骼
                    Transform linkedTransform = m_Role.GetChildBoneTrans(m_localBoneLinkBone[i].BoneName, ref vBoneOrgPos, ref qtBoneOrgRot);

                    //骨架挂接
                    m_localBoneLinkBone[i].OnAfterAnim(linkedTransform, m_Role.GetTransform());
                }
            }
        }

        /// <summary>
        /// The flag is stored even when there is no instance or the slot is not underwear, so
        /// OnSubmitToScene can apply it after the instance is built. Only the skinned renderer on
        /// the child named after the instance plus _01 is switched.
        /// </summary>
        public void SetFullShow(bool bFull)
        {
            m_bAsUnderwearFullShow = bFull;
            if (null != m_modelInstance && m_Category == (int)enumModelCategory.enumMC_Underwear)
            {
                Transform bodyTransform = m_modelInstance.transform.Find(m_modelInstance.name + "_01");
                SkinnedMeshRenderer bodySKinnedMeshRender = (null != bodyTransform) ? bodyTransform.GetComponent<SkinnedMeshRenderer>() : null;
                if (null != bodySKinnedMeshRender)
                {
                    bodySKinnedMeshRender.enabled = m_bAsUnderwearFullShow;
                }
            }
        }

        /// <summary>
        /// Applies or removes socks on the sock-marked renderers of this slot. When no instance
        /// exists and no path is pending, it works on the role's child named by the two-digit
        /// category. A pending load returns early, and the submit that follows calls SetSocks
        /// again.
        /// </summary>
        private void SetSocks(int sockesID)
        {
            Transform modelTransform = null;

            if (null != m_modelInstance)
            {
                modelTransform = m_modelInstance.transform;
            }
            else
            {
                //异步加载还没回来, 搜索子模块类型默认为空
                if (0 != m_PrefabName.Length)
                {
                    return;
                }

                Transform roleTransform = (null != m_Role) ? m_Role.GetTransform() : null;
                // Example: category 3 searches for the role child named 03.
                modelTransform = (null != roleTransform) ? roleTransform.Find(string.Format("{0:D2}", m_Category)) : null;
            }

            //成员效验
            if (null == modelTransform)
            {
                return;
            }

            //如果和以前的值一样
            if (sockesID == m_WearedSocksID)
            {
                // Repeating the current index does nothing. ChangeSubModel and OnDestroy reset the
                // stored index to 0, so a new item is processed again.
                return;
            }

            Material matChange = GetSocksMat();
            // A positive index without a built socks material returns before the index is
            // recorded, so a later call retries instead of being skipped as unchanged.
            if (0 < sockesID && null == matChange)
            {
                return;
            }

            m_WearedSocksID = sockesID;
            int nSex = m_Role.GetNetProperty().GetInt("Sex", 1);

            SkinnedMeshRenderer[] skinnedMeshRend = modelTransform.GetComponentsInChildren<SkinnedMeshRenderer>();
            // The marker names depend on the role's Sex property, which defaults to 1, so a role
            // without the property uses the second name in each pair.
            string strSocks = (0 == nSex) ? "11300001_D" : "21300001_D";
            string strSocksLangwa = (0 == nSex) ? "11300001_L_D" : "21300001_L_D";
            for (int i = 0; i < skinnedMeshRend.Length; i++)
            {
                // Names are compared by prefix rather than by equality, since a material name can
                // carry a suffix after the marker.
                string name = skinnedMeshRend[i].material.name;

                //内裤, 连衣裙, 连裤袜都支持袜子
                if ((strSocks.Length <= name.Length && name.Substring(0, strSocks.Length).CompareTo(strSocks) == 0)
                    || (strSocksLangwa.Length <= name.Length && name.Substring(0, strSocksLangwa.Length).CompareTo(strSocksLangwa) == 0 ))
                {
                    // When socks go on, the first matched renderer's original material is saved
                    // once and every match gets the socks material. When socks come off, the saved
                    // material is restored; if nothing was saved, the current material is recorded
                    // as the original.
                    if (0 < m_WearedSocksID)
                    {
                        if (null == m_MatOld)
                        {
                            m_MatOld = skinnedMeshRend[i].sharedMaterial;
                        }
                        skinnedMeshRend[i].sharedMaterial = matChange;
                    }
                    else if (null != m_MatOld)
                    {
                        skinnedMeshRend[i].sharedMaterial = m_MatOld;
                    }
                    else
                    {
                        m_MatOld = skinnedMeshRend[i].sharedMaterial;
                    }
                }
            }
        }

        /// <summary>
        /// Index 0 resets the role's face and turns automatic eye closing back on. A non-zero index
        /// applies m_MatFace and turns eye closing off. It returns false when there is no valid
        /// role, no face object, or no material yet.
        /// </summary>
        private bool SetFace(int faceID)
        {
            if (null == m_Role || !m_Role.IsValid())
            {
                return false;
            }

            CRoleModelFace face = m_Role.GetFace();
            if (null == face)
            {
                return false;
            }

            //没有设置
            if (0 == faceID)
            {
                face.EnableAutoCloseEyes(true, true);
                face.Reset();
                return true;
            }

            //方式1：glod texture refresh
            if (null != m_MatFace)
            {
                face.SetActiveFace(m_MatFace);
                face.EnableAutoCloseEyes(false, false);
                return true;
            }
            
            return false;
        }

        /////////////////////////////////////////////
        public void ReEnable()
        {
            //之所以单独放在ReEnable中,是为了确保当前角色的其他模型都剔除掉

            //如果是CategoryInit 并且使用了OwnSelfSkeletons
            if( m_OwnSelfSkeletons && (m_Category == (int)enumModelCategory.enumMC_MiscEquip) )
            {
	            // Only misc equipment on its own skeleton with a sub-category above 0 replays the
	            // clip named by the skeleton link manager. It does not relink bones, which
	            // RebindBones does on submit.
	            int nSubCategory = m_SubModelIndex / 10000;
		        if( 0 < nSubCategory )
		        {
                    //特殊处理:骨骼改变需要重新连接上
                    string strClipName = null;
                    string strLocalRoot = String.Empty;

                    //就是骨架连接
                    CSkeletonLinkManager.GetInstance().GetLinkBoneName(m_Category, nSubCategory, ref 
                                                                     strClipName, ref strLocalRoot);

                    //播放动作
                    PlayAnim(strClipName);
		        }

	            return;
            }
        }

        //////////////////////////////////////////////////////////////////////////
        private void OnClear()
        {
            //将对象清除为原始值

            //状态相关
            m_timeIdleSwitchPlay = -1.0f;
            // The idle state starts true with the timer at -1, so no switching happens until a
            // light or moon item is submitted with several clips.
            m_bStateIdle = true;

            m_bFirstFailed = true;

            m_childrenTransform = null;
            m_childrenTransformDiction = null;

            //不是外挂骨架
            m_LinkBoneName = null;
            // Raised so that LoadingResource issues nothing until ChangeCurSubModel records a new
            // path.
            m_bSendChange = true;
            m_OwnSelfSkeletons = false;

            m_MatOld = null;

            // -1 for both index and sex means the next ChangeSubModel never matches the cleared
            // values.
            m_SubModelIndex = -1;
            m_SexVal = -1;

            //预先存储名称
            m_LastValidPrefabName = string.Empty;

			m_PrefabName = string.Empty;//原始资源

            //实际资源
            m_modelInstance = null;

            // Full show defaults to true, so a new underwear item shows its body mesh unless pants
            // turn it off.
            m_bAsUnderwearFullShow = true;

            m_WearedSocksID = 0;
            m_TextureSocks = null;
            m_MatSocks = null;

            m_TextureFace = null;
            m_MatFace = null;

            m_localLinkedEffect = null;
            m_localBoneLinkBone = null;

            //准备提交的状态
            m_bNeedSubmit = false;
        }
        /// <summary>
        /// Reaches the socks slot through the role and returns its material. The result is null
        /// when there is no role, no socks slot, or the material has not been built yet.
        /// </summary>
        private Material GetSocksMat()
        {
            if (null == m_Role)
            {
                return null;
            }

            CRoleModelItem socksItem = m_Role.GetModelItem((int)enumModelCategory.enumMC_Socks);
            return null != socksItem ? socksItem.m_MatSocks : null;
        }

        /// <summary>
        /// Reads the socks slot's texture through the role the same way GetSocksMat reads its
        /// material.
        /// </summary>
        private Texture2D GetSocksTexture()
        {
            if (null == m_Role)
            {
                return null;
            }

            CRoleModelItem socksItem = m_Role.GetModelItem((int)enumModelCategory.enumMC_Socks);
            return null != socksItem ? socksItem.m_TextureSocks : null;
        }

        /// <summary>
        /// A changed path clears m_bSendChange so the next LoadingResource requests it. An
        /// identical path keeps the flag as it is, so no duplicate request is made.
        /// </summary>
        private void ChangeCurSubModel(string strName)
        {
            //添加判断防止出现漏提交bug
            if (String.Compare(m_PrefabName, strName) == 0)
            {
                return;
            }

            //切换模型
            m_PrefabName = strName;

            //等待异步加载结果
            m_bSendChange = false;
        }

        /// <summary>
        /// Attaches a newly built instance in one of three ways. An instance with BoneLinkBone on
        /// its root is simply parented. Misc equipment with a sub-category runs on its own skeleton
        /// with a link bone and local root from the skeleton link manager. Anything else is
        /// parented; light and moon items then cache their transforms as their own skeleton, and
        /// other items remap their skinned renderers onto the role's Bip01 bones by name.
        /// </summary>
        private void RebindBones()
        {
            //处理:加载回来了的子模块, 或者是重新绑定
            if (m_Category == (int)enumModelCategory.enumMC_Socks || m_Category == (int)enumModelCategory.enumMC_HeadFacial)
            {
                return;
            }

            // Example: index 20005 gives sub-category 2.
            int nSubCategory = m_SubModelIndex / 10000;

            //要么用默认的boneLink，要么就用私有骨架
            if (null != m_modelInstance && null != m_modelInstance.GetComponent<BoneLinkBone>())
            {
                //特效: 使用了BoneLinkBone
                m_OwnSelfSkeletons = false;
                // Root-level BoneLinkBone items drive themselves through bone links, so the
                // own-skeleton state and link name are cleared.
                m_LinkBoneName = null;
                LinkToRoleModel();
            }
            else if (m_Category == (int)enumModelCategory.enumMC_MiscEquip && 0 < nSubCategory)
            {
                //特效使用外挂骨架
                m_OwnSelfSkeletons = true;

                //特殊处理:骨骼改变需要重新连接上
                string strClipName = null;
                // The call also fills strClipName and m_LocalRoot through ref, and these feed the
                // clip played below and the transform search.
                m_LinkBoneName = CSkeletonLinkManager.GetInstance().GetLinkBoneName(m_Category, nSubCategory, ref strClipName, ref m_LocalRoot);
                LinkToRoleModel();

                // The lookup is rebuilt on every rebind, so names cached for a previous instance
                // are never reused.
                m_childrenTransformDiction = null;

                if (!string.IsNullOrEmpty(m_LocalRoot))
                {
	                //重新查找
	                Transform childTransform = this.m_modelInstance.transform.Find(m_LocalRoot);

	                //查到以后缓存
	                this.m_childrenTransform = (null != childTransform) ? childTransform.gameObject.GetComponentsInChildren<Transform>() : null;

                    if (m_childrenTransform != null && 0 < m_childrenTransform.Length)
                    {
                        m_childrenTransformDiction = new Dictionary<string, int>();
                        for (int i = 0; i < m_childrenTransform.Length; ++i)
                        {
                            // GetComponentsInChildren includes the local root itself, so its own
                            // name is also a key.
                            this.m_childrenTransformDiction[this.m_childrenTransform[i].gameObject.name] = i;
                        }
                    }
                    else
                    {
                        m_childrenTransform = null;
                        m_childrenTransformDiction = null;
                    }
                }

                //播放动作
                PlayAnim(strClipName);

		        return;
            }
            else 
            {
                // With no valid role, the method returns before parenting, and the instance stays
                // where it was instantiated.
                if (null == m_Role || !m_Role.IsValid())
                {
                    return;
                }

                m_OwnSelfSkeletons = false;
                m_LinkBoneName = null;
                LinkToRoleModel();

                //说明 spine 光圈特效是要作为骨架扔到私有骨骼的
                if (m_Category == (int)enumModelCategory.enumMC_LightIndex
                    || m_Category == (int)enumModelCategory.enumMC_MoonIndex)
                {
                    // After parenting, light and moon items are marked as their own skeleton with
                    // all their transforms cached, so their effects find bones inside the item
                    // first. Their skinned renderers are not remapped.
                    m_OwnSelfSkeletons = true;
                    
                    //查到以后缓存
                    this.m_childrenTransform = (null != this.m_modelInstance) ? this.m_modelInstance.GetComponentsInChildren<Transform>() : null;

                    if (m_childrenTransform != null && 0 < m_childrenTransform.Length)
                    {
                        m_childrenTransformDiction = new Dictionary<string, int>();
                        for (int i = 0; i < m_childrenTransform.Length; ++i)
                        {
                            this.m_childrenTransformDiction[this.m_childrenTransform[i].gameObject.name] = i;
                        }
                    }
                    else
                    {
                        m_childrenTransform = null;
                        m_childrenTransformDiction = null;
                    }

                    return;
                }

                //1.重新查找“父亲骨骼”
                Transform oldRootBone = m_Role.GetTransform().Find("Bip01");

                //2.缓存所有“父亲骨骼”
                Transform[] bonesTrans = oldRootBone.gameObject.GetComponentsInChildren<Transform>();

                //3.查找“本实例骨骼”
                foreach (SkinnedMeshRenderer mySKinnedMeshRender in m_modelInstance.GetComponentsInChildren<SkinnedMeshRenderer>())
                {
                    // The renderer's root bone is matched by name, first against Bip01 and then
                    // against every role bone. When there is no match the miss is logged and the
                    // renderer keeps its own root.
                    string strRootName = mySKinnedMeshRender.rootBone.gameObject.name;
                    bool bFoundItem = false;

                    //检查本实例是否直接
                    if (string.Compare(strRootName, oldRootBone.gameObject.name) == 0)
                    {
                        mySKinnedMeshRender.rootBone = oldRootBone;
                        bFoundItem = true;
                    }
                    else 
                    {
                        //遍历所有，看看是否存在当前骨架
                        for (int j = 0; j < bonesTrans.Length; j++)
                        {
                            //获取名字aBone.name
                            Transform aBone = bonesTrans[j];
                            if (string.Compare(strRootName, aBone.gameObject.name) == 0)
                            {
                                //替换
                                mySKinnedMeshRender.rootBone = aBone;
                                bFoundItem = true;
                                break;
                            }
                        }
                    }

                    //日志
                    if (!bFoundItem)
                    {
                        CRoot.GetInstance().GetLogService().LogConsole("[Error]:Can't Find Bond =>" + strRootName);
                    }

                    //4.查找Bones
                    List<Transform> listBones = new List<Transform>();
                    // Bones are rebuilt in their original order. A name with no matching role bone
                    // is logged and gets no entry in the new array.
                    for (int i = 0; i < mySKinnedMeshRender.bones.Length; i++)
                    {
                        bFoundItem = false;
                        //检查本实例骨骼是否直接从父亲骨骼摘取
                        if (string.Compare(mySKinnedMeshRender.bones[i].gameObject.name, oldRootBone.gameObject.name) == 0)
                        {
                            bFoundItem = true;
                            listBones.Add(oldRootBone);
                        }
                        else 
                        {
                            //遍历所有，看看是否存在当前骨頭
                            for (int j = 0; j < bonesTrans.Length; j++)
                            {
                                //获取名字aBone.name
                                Transform aBone = bonesTrans[j];
                                if (string.Compare(mySKinnedMeshRender.bones[i].gameObject.name, aBone.gameObject.name) == 0)
                                {
                                    //替换
                                    bFoundItem = true;
                                    listBones.Add(aBone);
                                    break;
                                }
                            }
                        }
                        if(!bFoundItem)
                        {
                            CRoot.GetInstance().GetLogService().LogConsole("[Error]:Can't Find Bond =>" + mySKinnedMeshRender.bones[i].gameObject.name);
                        }
                    }

                    //转换
                    mySKinnedMeshRender.bones = listBones.ToArray();
                }
            }
        }

        /// <summary>
        /// Finds or creates the role child named by the two-digit category (for example 07 for
        /// category 7), destroys whatever is already under it, and parents the instance there with
        /// zero local rotation. This keeps at most one item per category under the role.
        /// </summary>
        private void LinkToRoleModel()
        {
            Transform roleTransform = (null != m_Role) ? m_Role.GetTransform() : null;
            if (null == roleTransform)
            {
                CRoot.GetInstance().GetLogService().LogConsole("[Error]: CRoleModelItem.RebindBones()!");
            }

            //查找是否已经存在父亲
            string subName = string.Format("{0:D2}", m_Category);

            //初始化该类型类型
            Transform modelCategoryTransform = roleTransform.Find(subName);
            if (null != modelCategoryTransform)
            {
                List<GameObject> allObjs = new List<GameObject>();

                // Children are collected before DetachChildren, because detaching empties
                // childCount.
                int num = modelCategoryTransform.childCount;
                for (int i = 0; i < num; i++)
                {
                    allObjs.Add(modelCategoryTransform.GetChild(i).gameObject);
                }

                //防止删除自己
                if (num != 0)
                {
                    // Detaching first takes the old children out of the hierarchy at once, since
                    // Destroy only removes them at the end of the frame. The new instance is not a
                    // child yet, so it is never among the destroyed objects.
                    modelCategoryTransform.DetachChildren();

                    //释放
                    for (int i = 0; i < allObjs.Count; i++)
                    {
                        allObjs[i].transform.parent = null;
                        UnityEngine.GameObject.Destroy(allObjs[i]);
                    }
                }
            }
            else
            {
                // A new container is created under the role with identity local position, rotation
                // and scale, so items placed in it follow the role exactly.
                modelCategoryTransform = new GameObject
                {
                    transform =
                    {
                        parent = roleTransform
                    }
                }.transform;

                modelCategoryTransform.gameObject.name = subName;
                modelCategoryTransform.localPosition = Vector3.zero;
                modelCategoryTransform.localRotation = Quaternion.identity;
                modelCategoryTransform.localScale = Vector3.one;
            }

            // Assigning parent keeps the world position, and only the local rotation is reset
            // here.
            m_modelInstance.transform.parent = modelCategoryTransform;
            m_modelInstance.transform.localEulerAngles = Vector3.zero;
        } 
    }
}
