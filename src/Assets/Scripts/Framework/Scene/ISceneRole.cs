/*
 * Manages one character in a scene: it loads the body prefab and swaps the clothing sub-models
 * listed in the network property bag, and draws the name, icons, title, emote and stage badge
 * above the head. Keys starting with s_EuqipWords hold encoded item values.
 * CItemManager.GetSubModelInfo splits each value into a model id, a category and an item index.
 * The category picks a CRoleModelItem in m_listSubModel, which then changes, destroys or submits
 * its piece. Reload, OnNetPropChangeBefore and ResumeSubModels all follow this path.
 * SubmitToScene, OnAfterAnimUpdate, OnUpdate and OnPaint then pass the per-frame scene hooks to
 * the effect manager, the face and each sub-model.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

namespace ZaldaDor.Framework.Scene{
	public class ISceneRole : ISceneBaseObj{


        /// <summary>
        /// When true, SubmitToScene moves the role to the "PosPoint" scene point it reads from the
        /// net properties; Reload sets it back to true.
        /// </summary>
        private bool m_bEnableResetLocation;

        /// <summary>
        /// Makes LoadingResource request the body prefab at most once; Reload and a real change of
        /// "Model" clear it so the next call loads again.
        /// </summary>
        private bool m_bSendLoadingRes;

        /// <summary>
        /// -1 until SetUserId runs; it is compared with the main role's id to choose the last
        /// ChangeSubModel argument and to decide who reloads on a "Model" change.
        /// </summary>
        private long m_UserID ;

        /// <summary>
        /// Created in the constructor and never replaced, so the effect calls below can use it
        /// without a null check.
        /// </summary>
        private CRoleEffectManager m_RoleEffectManager;

        /// <summary>
        /// Exists only while a boy or girl body is loaded; LoadingResource clears it for other
        /// model ids and Destroy clears it always.
        /// </summary>
        private CRoleModelFace m_RoleFace;

        /// <summary>
        /// 0 means no suit. OnSuitCfgDone compares against it to ignore configs that arrive after
        /// the suit has changed.
        /// </summary>
        private int m_suitID;

        /// <summary>
        /// Key prefix that marks an equipment entry in the net properties; any text after it is
        /// read as a category number when the item is removed.
        /// </summary>
        public static string s_EuqipWords = "Equip_";

        /// <summary>
        /// Sub-model slots keyed by category number; GetModelItem fills it lazily, so any category
        /// asked for gets a slot.
        /// </summary>
        private Dictionary<int, CRoleModelItem > m_listSubModel;
 
		  /// <summary>
		  /// Badge textures for master and challenger, loaded on first use in OnPaint and dropped
		  /// in Destroy.
		  /// </summary>
		  private Texture2D m_textureMaster;
        private Texture2D m_textureChallenger;
        /// <summary>
        /// The title, vip and status textures each cache the last loaded path next to the texture,
        /// so OnPaint only fetches again when the path changes or the texture is null.
        /// </summary>
        private Texture2D m_textureTitle;
        private Texture2D m_textureLevel;
        private List<Texture2D> m_textureStatusArray;
		
	    private string m_textureLevelPath ;
        private List<string> m_textureStatusPathArray;
	    private string m_titleTexturePath;

		

 		/// <summary>
 		/// m_faceIndex -1 and m_faceTime -1 mean no emote is showing; PlayDanceFace sets them and
 		/// OnPaint runs them down.
 		/// </summary>
 		private int     m_faceIndex;
		private float   m_faceTime;

        /**
         * 辅助跟随的节点
        */ 
        private Transform m_attachedTransform;



        /// <summary>
        /// Sets the empty state of a pooled role; the "Model" and equipment properties are applied
        /// later by Reload or by property-change callbacks.
        /// </summary>
        public ISceneRole()
        {
            m_suitID = 0;

            m_textureTitle =  null;
            m_textureMaster = null;
            m_textureChallenger = null;
            m_textureLevel = null;
            m_textureStatusArray = new List<Texture2D>();
			
            m_titleTexturePath = string.Empty ;
            m_textureLevelPath = string.Empty ;
            m_textureStatusPathArray = new List<string>();

            m_UserID = -1;

            m_bSendLoadingRes = false;

            m_bEnableResetLocation = true;

            //必须保证子类容器存在
            m_listSubModel = new Dictionary<int,CRoleModelItem>();

            m_RoleEffectManager = new CRoleEffectManager();
            m_RoleEffectManager.SetRole(this);

			// Creates slots for categories 0 to 98 in advance; Destroy clears them, after which
			// GetModelItem creates them again on demand.
			for( int i = 0; i<99; ++i )
				GetModelItem(i);

            m_RoleFace = null;
            m_faceIndex = -1;
            m_faceTime = -1;
        }


        /// <summary>
        /// Returns the positive item values of all equipment keys, or null when the bag has no keys
        /// or no positive equipment value, never an empty list; the values are the raw encoded ids,
        /// not split into category or index.
        /// </summary>
        public List<int> GetModelItemsList()
        {
            List<string> keys = this.GetNetProperty().GetKeys();
            if (null == keys)
            {
                return null;
            }

            List<int> list = null;
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                // Shorter keys cannot carry the prefix, so they are skipped before the prefix
                // test.
                if (s_EuqipWords.Length > key.Length)
                {
                    continue;
                }
                if (key.StartsWith(s_EuqipWords))
                {
                    int modelItemCfg = this.GetNetProperty().GetInt(key, 0);
                    if (0 < modelItemCfg)
                    {
                        if (null == list)
                        {
                            list = new List<int>();
                        }
                        list.Add(modelItemCfg);
                    }
                }
            }
            return list;
        }
        /**
         * 刷新属性 , 加载场景时 , 需要将NetProperty里对应的模型刷出来
        */
        public override void Reload()
        {
            // Destroy empties the sub-model slots and the effects first, so only what the current
            // properties describe is loaded again.
            this.Destroy();
            // Clearing the flag lets the LoadingResource call below request the body prefab again
            // even if it was requested before.
            m_bSendLoadingRes = false;
            m_bEnableResetLocation = true;

            LoadingResource(GetNetProperty().GetInt("Model",0));

			List<string> keys = GetNetProperty().GetKeys();
            if( null != keys)
            {
			  for( int i=0;i<keys.Count; ++i)
			  {
				string key = keys[i];
                if (s_EuqipWords.Length <= key.Length && key.StartsWith(ISceneRole.s_EuqipWords))
                {
					int archive = GetNetProperty().GetInt(key,0);

                    if (0 < archive)
					{
						// The second value from GetSubModelInfo is the category, so it picks the
						// slot. For example, if it yields category 3 and index 7, slot 3 loads
						// item 7 of that model.
						int nModelID = 0, nSubModelID = 0, nkey = 0;
						CItemManager.GetSubModelInfo(archive, ref nModelID, ref nSubModelID, ref nkey);
						CRoleModelItem modelItem = GetModelItem(nSubModelID);
                        // The main role passes true as the last argument and other roles pass
                        // false; asynchronous loading is used in both cases.
                        if (m_UserID == CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId())
                        {
                            modelItem.ChangeSubModel(nModelID, nkey, true, true);
                        }
                        else
                        {
                            modelItem.ChangeSubModel(nModelID, nkey, true , false);
                        }
                    }
                    
                }
              }
            }
        }




        /**
         * 预先抽取资源
        */ 
        public override void HoldResources()
        { 
            base.HoldResources();

            // --- 推送管理 ---
            if (0 < m_suitID)
            {
                string suitConfigPath = CRoleModelItem_SuitConfig.GetConfigPath(m_suitID);
                ZaldaDor.Framework.Resource.IResourceManager.GetInstance().PushProtecedRes(suitConfigPath);
            }
            // --- 推送管理 end ---

            Dictionary<int, CRoleModelItem>.Enumerator it = m_listSubModel.GetEnumerator();
            while (it.MoveNext())
            {
                it.Current.Value.HoldResources();
            }


            // --- 推送管理 ---

            List<string> keys = this.GetNetProperty().GetKeys();
            if (null != keys)
            {
                for (int i = 0; i < keys.Count; i++)
                {
                    string key = keys[i];
                    if (s_EuqipWords.Length > key.Length)
                    {
                        continue;
                    }
                    // Compares the first s_EuqipWords.Length characters; the length check above
                    // keeps Substring from throwing on shorter keys.
                    if (s_EuqipWords.CompareTo(key.Substring(0, s_EuqipWords.Length)) == 0)
                    {
                        int modelItemCfg = this.GetNetProperty().GetInt(key, 0);
                        if (0 < modelItemCfg)
                        {
                            ZaldaDor.Framework.Resource.IResourceManager.GetInstance().PushProtecedRes(CRoleModelItem.GetPrefabPath(modelItemCfg));
                        }
                    }
                }
            }

            // --- 推送管理 end ---
        }
        /**
         * 特殊参数 , 初始化对象位置
        */
        public void SetScenePoint( int scenePt)
        {
            Transform pt = IHelp.GetSceneManager().GetScenePointTrans(scenePt);
            if (null != pt)
            {
                SetLocation(pt.position);
                SetForward(pt.forward);
            }
        }

        /**
         * 设置辅助跟随的节点
        */ 
        public void SetAttachTransform(Transform attachedTransform)
        {
            m_attachedTransform = attachedTransform;
        }
        /**
         * 播放表情动画
         * name - 表情动画名称
         * playMode - 播放模式( 单次 , 多个通道同频播放 , 多个通道独立播放 )
         * delay    - 延迟多少秒开始播放
         * playTime - 播放的时间
        */ 
        public bool PlayMorph( string name , enumMorphPlayMode playMode , float delay, float playTimeAll)
        {
			return true;
        }
        /**
         * 停止播放特殊效果和表情动画
        */ 
        public void StopEffect(string name, enumEffectType type)
        {
            m_RoleEffectManager.StopEffect(name,type);
        }
        /**
         * 播放特殊效果
        */ 
        public void PlayEffect(string name , enumEffectType type , float fTimeTotal)
        {
            m_RoleEffectManager.PlayEffect(name,type,fTimeTotal);
        }
        /**
         * 根据特殊效果或表情动画名称 , 获取其挂载父节点
        */ 
        public Transform GetEffectRoot( string name , enumEffectType type)
        {
            return m_RoleEffectManager.GetEffectRoot(name, type);
        }
        /**
         * 获取vip光效名称 
        */ 
        public string GetRoleMemberEffectName()
        {
            int lv = GetRoleMemberLevel();

            if (1 >= lv)
            {
                return string.Empty;
            }

            return (2000 + (lv - 1)).ToString();
		}
        /**
         * 获取形象光效名称 
        */ 
        public string GetRoleFashionEffectName()
        {
            return (1001 + GetRoleFashionLevel()).ToString();
        }
        /// <summary>
        /// Integer division by 200, clamped to 0..4: 650 gives 3, 1200 gives 6 and is clamped to 4,
        /// and -150 gives 0.
        /// </summary>
        public static int GetRoleFashionLevel(int fashionVal)
        {
            int lvVal = Mathf.Clamp(fashionVal / 200, 0, 4);
			return lvVal;
		}
        /**
         * 获取vip类型
        */ 
        public int GetRoleMemberLevel()
        {
            // Missing "mbship_lv" reads as 0, the same as a member level of zero.
            return GetNetProperty().GetInt("mbship_lv", 0);
        }
        public int GetRoleFashionLevel()
        {
            return GetRoleFashionLevel( GetNetProperty().GetInt("Fashion", 0) );
        }

        /**
         * 清除所有效果和表情
        */ 
        public void ClearAllEffect()
        {
            m_RoleEffectManager.Clear();
        }
        /**
         * 播放换装动作
        */
        public bool PlaySubModelAnim(enumModelCategory category, string name)
        {
            CRoleModelItem modelItem = GetModelItem((int)category);
            if (null == modelItem)
            {
                return false;
            }
            return modelItem.PlayAnim(name);
        }

        /// <summary>
        /// Sex 0 (also used when "Sex" is missing) picks the boy set, and a worn back item with a
        /// wing-range index picks the flying idle, giving for example "misc/boy/B_Fly01".
        /// </summary>
        public string GetIdleAnimName()
        {
            bool bBoy = ( GetNetProperty().GetInt("Sex",0) == 0 ) ? true : false;
            string strName = bBoy ? "misc/boy/B_" : "misc/girl/G_";
            strName += IfExistWing() ?  "Fly01" : "Standby01";
            return strName;
        }

        public string GetCoupleIdleAnimName()
        {
            bool bBoy = ( GetNetProperty().GetInt("Sex",0) == 0 ) ? true : false;
            string strName = bBoy ? "misc/boy/B_Close01" : "misc/girl/G_Close01";
            return strName;
        }

        /// <summary>
        /// Plays one of three change-clothes clips at random only when there is no wing and
        /// IfExistAnim is false, then plays the wear sound; it returns false only when the role is
        /// invalid or the chosen clip cannot be found.
        /// </summary>
        public bool PlayChangeItemAnim()
        {
            if (! this.IsValid())
            {
                return false;
            }
            bool bRes = true;
            if (! this.IfExistWing() && ! this.IfExistAnim())
            {
                // Random.Range with int arguments excludes the upper bound, so this gives 1, 2 or
                // 3, formatted as "ChangeItem01" to "ChangeItem03".
                int actIndex = Random.Range(1, 4);
                actIndex = Mathf.Clamp(actIndex, 1, 3);
                string actionName = string.Format("ChangeItem{0:D2}", actIndex);
                string resName = (0 == this.GetSex()) ? "misc/boy/B_" : "misc/girl/G_";
                resName += actionName;
                AnimationClip actClip = CAnimManager.GetAnimClip(resName);
                if (null != actClip)
                {
                    // Stops just before the clip length, so playback ends on the clip's final
                    // frame.
                    PlayAnimClip(actClip, actionName, 1.0f, actClip.length - 0.001f, 0, false, 0);
                }
                else
                {
                    bRes = false;
                }
            }
            if (! bRes)
            {
                return false;
            }
            AudioClip sound = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetAudioClip("midi/Wear");
            CRoot.GetInstance().GetSoundManager().PlayOnce(sound);
            return true;
        }

        public CRoleModelFace GetFace()
        {
            return m_RoleFace;
        }
        /**
         * 是否已装备燕尾服等披在身后的衣服
        */
        public bool IfExistWing()
        {
            CRoleModelItem modelItem = GetModelItem((int)enumModelCategory.enumModelCategory_Back);
            int itemIndex = (null != modelItem) ? modelItem.GetSubModelItemIndex() : 0;
            // [注意] 这里是硬编码
            return 0 < itemIndex &&  10000 <= itemIndex ? true : false;
        }

        public int GetWearSuitID()
        {
            return m_suitID;
        }
        /// <summary>
        /// Wearing the same suit again does nothing. Otherwise the id is stored first, so that the
        /// asynchronous OnSuitCfgDone accepts the config once it is read.
        /// </summary>
        public void WearSuit(int suitID)
        {
            if (m_suitID == suitID)
            {
                return;
            }
            m_suitID = suitID;
            CRoleModelItem_SuitConfigManager.GetInstance().TryWearSuit(suitID, GetUserId());
        }

        /// <summary>
        /// Clears the current suit no matter which id is passed, then resets each item of that
        /// suit's config to the sex's default. Nothing is reset when the config is missing or not
        /// yet done.
        /// </summary>
        public void TakeOffSuit(int suitID)
        {
            m_suitID = 0;
            // [注意!] 不能任由一个配置随意更改另一个配置
            CRoleModelItem_SuitConfig suitCfg = CRoleModelItem_SuitConfigManager.GetInstance().GetSuitCfg(suitID);
            if (null != suitCfg && suitCfg.IsDone())
            {
                int count = suitCfg.GetItemCount();
                for (int i = 0; i < count; i++)
                {
                    TakeOffModel(suitCfg.GetItemID(i));
                }
            }
        }

        // 读到一个配置就会调用一下（读配置为异步）
        public void OnSuitCfgDone(int suit)
        {
            // 查询匹配的ID是否正确
            if (m_suitID != suit)
            {
                return;
            }
            CRoleModelItem_SuitConfig suitCfg = CRoleModelItem_SuitConfigManager.GetInstance().GetSuitCfg(suit);
            if (null != suitCfg)
            {
                for (int i = 0; i < suitCfg.GetItemCount(); i++)
                {
                    WearSubModel(suitCfg.GetItemID(i), true, true);
                }
            }
        }
		
        /// <summary>
        /// Decodes the item id into a model, category and index, then lets that category's slot
        /// switch to it; the return value is the slot's ChangeSubModel result.
        /// </summary>
        public bool WearSubModel(int nSubModelId , bool bAsyn , bool Direct )
        {
            int nModelID = 0, nSubModelCategory = 0, nSubModelItemIndex = 0;
            CItemManager.GetSubModelInfo(nSubModelId, ref nModelID, ref nSubModelCategory, ref nSubModelItemIndex);

            CRoleModelItem modelItem = GetModelItem(nSubModelCategory);



			bool bChange = modelItem.ChangeSubModel( nModelID , nSubModelItemIndex , bAsyn , Direct );
			
			return bChange;
        }

        /// <summary>
        /// Resets a category to the default item for the role's sex, or destroys the slot's
        /// contents when there is no default.
        /// </summary>
        public void TakeOffModel(int nModelID)
        {
            int nTempModelID = 0, nSubModelCategory = 0, nSubModelItemIndex = 0;
            CItemManager.GetSubModelInfo(nModelID, ref nTempModelID, ref nSubModelCategory, ref nSubModelItemIndex);

            int nJuniorID = GetSex();
            int nJuniorIndex = CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(0 == nJuniorID, (enumModelCategory)nSubModelCategory);

            CRoleModelItem modelItem = GetModelItem(nSubModelCategory);
            if (null != modelItem)
            {
                if (0 < nJuniorIndex)
                {
                    int nTempModelItemID = 0;
                    // This call overwrites nSubModelCategory with the default item's category, and
                    // the back-slot test below uses that value.
                    CItemManager.GetSubModelInfo(nJuniorIndex, ref nTempModelItemID, ref nSubModelCategory, ref nSubModelItemIndex);
                    modelItem.ChangeSubModel(nTempModelItemID, nSubModelItemIndex, true, true);
                }
                else
                {
		            modelItem.OnDestroy(true);
                }
            }

            // 更换帽子有特殊动画
            if (nSubModelCategory == (int)enumModelCategory.enumModelCategory_Back)
            {
                // After a back item is removed, the current shop model gets its idle clip again
                // and is stepped once by a small time, so the new pose shows at once.
                AnimationClip idleClip = CAnimManager.GetAnimClip(shopModel.GetInstance().GetCurShopModel().GetIdleAnimName());
                if (null != idleClip)
                {
                    shopModel.GetInstance().GetCurShopModel().SetIdleAnim(idleClip);
                    shopModel.GetInstance().GetCurShopModel().Update(0.01f);
                }
            }
        }

		/**
		 * 销毁 , 回收至对象池
        */ 
        public override void Destroy()
        {
            Dictionary<int, CRoleModelItem>.Enumerator it = m_listSubModel.GetEnumerator();
            while (it.MoveNext())
            {
                it.Current.Value.OnDestroy(false);
            }
            m_listSubModel.Clear();
            m_RoleEffectManager.Clear();

            if (m_RoleFace != null)
            {
                m_RoleFace.Clear();
                m_RoleFace = null;
            }

            m_textureMaster = null;
            m_textureChallenger = null;

            m_suitID = 0;
            m_faceIndex = -1;
            m_faceTime = -1;

            base.Destroy();

            m_attachedTransform = null;
        }

        /// <summary>
        /// Makes the slots match the equipment properties again: slots whose index differs are
        /// changed, and slots with no positive equipment entry are destroyed. It does nothing when
        /// the bag has no keys.
        /// </summary>
        public void ResumeSubModels()
        {
            m_suitID = 0;
            List<string> uselessKeys = GetNetProperty().GetKeys();
            if (null == uselessKeys || 0 == uselessKeys.Count)
            {
                return;
            }
            // lst takes a copy of the existing categories before GetModelItem can add new ones.
            // lst_isExist records each category named by a positive equipment entry.
            List<int> lst = new List<int>();
            List<int> lst_isExist = new List<int>();

            Dictionary<int, CRoleModelItem>.Enumerator iterator_obj = m_listSubModel.GetEnumerator();
            while (iterator_obj.MoveNext())
            {
                lst.Add(iterator_obj.Current.Key);
            }

            for (int i = 0; i < uselessKeys.Count; i++)
            {
                string key = uselessKeys[i];
                if (s_EuqipWords.Length > key.Length || s_EuqipWords.CompareTo(key.Substring(0, s_EuqipWords.Length)) != 0)
                {
                    continue;
                }
                int nArchive = GetNetProperty().GetInt(key, 0);

                if (0 < nArchive)
                {
                    int nmodelID = 0, nsubModelCategory = 0, nsubModelItemIndex = 0;
                    CItemManager.GetSubModelInfo(nArchive, ref nmodelID, ref nsubModelCategory, ref nsubModelItemIndex);

                    lst_isExist.Add(nsubModelCategory);
                    CRoleModelItem modelItem = GetModelItem(nsubModelCategory);
                    if (modelItem.GetSubModelItemIndex() != nsubModelItemIndex)
                    {
                        modelItem.ChangeSubModel(nmodelID, nsubModelItemIndex, true, true);
                    }
                }
            }

            for (int i = 0; i < lst.Count; ++i)
            {
                int nCategory = lst[i];
                // For example, if slots 1, 2 and 5 exist and only categories 1 and 2 have positive
                // entries, slot 5 has its contents destroyed; the slot itself stays in the
                // dictionary.
                if (!lst_isExist.Contains(nCategory))
                {
                    m_listSubModel[nCategory].OnDestroy(true);
                }
            }
        }


        /// <summary>
        /// Never returns null: an unknown category gets a new item, which is registered and told
        /// its category and owner before it is returned.
        /// </summary>
        public CRoleModelItem GetModelItem(int nCategory)
        {
            CRoleModelItem target = null;
            if (m_listSubModel.ContainsKey(nCategory))
            {
                target = m_listSubModel[nCategory];
            }
            else
            {
                target = new CRoleModelItem();
                m_listSubModel.Add(nCategory, target);
                target.SetModelCategory(nCategory);
                target.SetRole(this);
            }

            return target;
        }

        /// <summary>
        /// Always stops the current animation; on entering the "stage" scene it also clears the
        /// idle clip.
        /// </summary>
        public override void OnChangeScene(string old, string Newname)
        {
            StopAnim();
            if (null != Newname && 0 == Newname.CompareTo("stage"))
            {
                SetIdleAnim(null);
            }
        }

        /// <summary>
        /// Ready only when the base object and every slot report ready; one slot still loading
        /// makes the whole role not ready.
        /// </summary>
        public override bool IsReady()
        {
            if (!base.IsReady())
            {
                return false;
            }

            Dictionary<int, CRoleModelItem >.Enumerator it = m_listSubModel.GetEnumerator();

            while( it.MoveNext() )
            {
                if( !it.Current.Value.IsReady() )
                {
                    return false;
                }
            }

            return true;
        }

        /**
         * 获取对象类型
        */
        public override enumSceneObjType GetObjType()
        {
            return enumSceneObjType.SCENE_OBJ_ROLE;
        }
        /**
         * 创建时 , 会执行父类的方法 - OnCreate
         * 应用于特效模块
        */
        public override void OnCreate()
        {
            base.OnCreate();
        }
        /**
         * 提交渲染. 将对象显示出来
        */ 
        public override void SubmitToScene()
        {
            if (!this.IsEnable())
            {
                return;
            }
            // Validity is read before base.SubmitToScene; it is false here and true afterwards
            // only on the first submission that makes the body usable.
            bool bNotInAssetRes = this.IsValid();

            base.SubmitToScene();

            // 准备阶段首次提交，设定骨架结构
            if (IsValid())
            {
                if (!bNotInAssetRes)
                {
                    // 需要在这里加载根节点
                    m_skeletonRoot = m_pGameObject.transform.Find("Bip01");

                    // 读取骨架树
                    m_skeletonChildren = null != m_skeletonRoot ? m_skeletonRoot.GetComponentsInChildren<Transform>() : null;
                    if (null == m_skeletonChildren || 0 == m_skeletonChildren.Length)
                    {
                        m_skeletonChildrenDic = null;
                        m_skeletonChildrenTPos = null;
                    }
                    else
                    {
                        if (null != m_skeletonChildrenDic)
                        {
                            m_skeletonChildrenDic.Clear();
                        }
                        else
                        {
                            m_skeletonChildrenDic = new Dictionary<string, int>();
                        }
                        // Stores each bone's world position and inverse rotation in bone order;
                        // m_skeletonChildrenDic maps a bone's name to its index in this array.
                        m_skeletonChildrenTPos = new ISceneBaseObj.stSkeltonTrans[m_skeletonChildren.Length];
                        for (int i = 0; i < m_skeletonChildren.Length; ++i)
                        {
                            // Dictionary.Add throws when two bones share a name, so every bone
                            // name under the root must be different.
                            m_skeletonChildrenDic.Add(m_skeletonChildren[i].gameObject.name, i);
                            ISceneBaseObj.stSkeltonTrans tpose = new ISceneBaseObj.stSkeltonTrans();
                            tpose.m_position = m_skeletonChildren[i].position;
                            tpose.m_rotationInvert = Quaternion.Inverse(m_skeletonChildren[i].rotation);
                            m_skeletonChildrenTPos[i] = tpose;
                        }
                    }

					  // 头部初始化
                    if (null != m_RoleFace)
                    {
                        m_RoleFace.OnInit();
                    }
                }


                // Runs on every valid submission while the flag is set, so the "PosPoint" property
                // decides where the role is placed.
                if (EnableResetLocation)
                {
                    // 重新加载时，将会更新位置
                    if (GetNetProperty().Check("PosPoint"))
                    {
                        int nPoint = GetNetProperty().GetInt("PosPoint", 0);
                        this.SetScenePoint(nPoint);
                    }
                }
            }

            // 提交模型
            List<int> lstRemoved = new List<int>();
            Dictionary<int, CRoleModelItem>.Enumerator it = m_listSubModel.GetEnumerator();
            while (it.MoveNext())
            {
                lstRemoved.Add(it.Current.Key);
            }
            for (int i = 0; i < lstRemoved.Count; i++)
            {
                m_listSubModel[lstRemoved[i]].OnSubmitToScene();
            }
            lstRemoved.Clear();
            lstRemoved = null;
        }

        /**
         * 异步加载时, 设置角色已就绪
        */ 
        public override void OnReady()
        {
            base.OnReady();
        }


        /** 
         * 设置角色的唯一ID
        */ 
        public void SetUserId(long nUserId)
        {
            m_UserID = nUserId;

            SetName("role" + m_UserID.ToString());
        }

        public long GetUserId()
        {
            return m_UserID;
        }


        /// <summary>
        /// Runs after animation so that effect nodes and slot items follow the final bone pose. The
        /// attached transform is copied last so it overrides the animated root.
        /// </summary>
        public override void OnAfterAnimUpdate()
        {
            base.OnAfterAnimUpdate();

            m_RoleEffectManager.OnAfterAnimUpdate();

            Dictionary<int, CRoleModelItem>.Enumerator it = m_listSubModel.GetEnumerator();
            while( it.MoveNext() )
            {
                it.Current.Value.OnAfterAnim();
            }


            if (null != m_attachedTransform && null != m_pGameObject)
            {
				m_pGameObject.transform.position = m_attachedTransform.position;
				m_pGameObject.transform.forward = m_attachedTransform.forward;
            }
        }
		
		
		/// <summary>
		/// Loads the body only when "Model" is present; LoadingResource then also starts the slot
		/// loads.
		/// </summary>
		public void LoadRoleModel()
		{
			if(GetNetProperty().Check("Model"))
                LoadingResource(GetNetProperty().GetInt("Model",0));
		}
		
		/// <summary>
		/// Starts every slot's resource load; slots without an item are asked as well.
		/// </summary>
		public void LoadSubModels()
		{
			Dictionary<int, CRoleModelItem>.Enumerator it = m_listSubModel.GetEnumerator();
            while (it.MoveNext())
            {
                it.Current.Value.LoadingResource();
            }
		}

        protected override void OnUserPropChangeBefore(string key, IDataUnit newData)
        {
            
        }

        protected override void OnUserPropChangeEnd(string key)
        {

        }
		
        /// <summary>
        /// Called with the new value still outside the bag, so GetNetProperty returns the old value
        /// and newData the new one. The switch checks only the first character before each full key
        /// comparison.
        /// </summary>
        protected override void OnNetPropChangeBefore(string key, CPropData newData)
        {
            if (0 == key.Length)
            {
                return;
            }
            switch (key[0])
            {
                case 'H':       // 隐藏
                    if (0 == string.Compare("Hide", key))
                    {
                        // "Hide" non-zero disables the role, and 0 enables it again through
                        // SetEnable.
                        SetEnable(0 == newData.GetInt());
                    }
                    else if (0 == string.Compare("HeadPhoto", key))
                    {
                        long nNewHeadPhotoId = newData.GetLong();

                        bool bChanged = false;
                        // A head photo id that is missing or different is passed on to the photo
                        // library, using sex 2 when "Sex" is missing.
                        if (GetNetProperty().Check("HeadPhoto"))
                        {
                            long nOldHeadPhotoId = GetNetProperty().GetLong("HeadPhoto", -1);

                            if (nOldHeadPhotoId != nNewHeadPhotoId)
                            {
                                bChanged = true;
                            }
                        }
                        else
                        {
                            bChanged = true;
                        }

                        if (bChanged)
                        {
                            CPlayerPhotoLib photoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(this.GetUserId());
                            photoLib.SetHeadPhotoID(nNewHeadPhotoId, GetNetProperty().GetInt("Sex", 2));
                        }
                    }
                    break;
                case 'P':       // 位置调整
                    if (0 == string.Compare("PosPoint", key))
                    {
                        // Moves the role only when the body is valid and not dancing; in the
                        // "waitingRoom" scene it also requires that positions are not locked.
                        if (IsValid() && 0 == GetUserProperty().GetInt("IsDancing", 0))
                        {
                            if (0 != string.Compare(Application.loadedLevelName, "waitingRoom") || !CRoot.GetInstance().IfLockPosition())
                            {
                                SetScenePoint(newData.GetInt());
                            }
                        }
                    }
                    break;
                case 'M':       // 模型切换
                    if (0 == string.Compare("Model", key))
                    {
                        // true when "Model" is new or its value changes; only then is the load
                        // flag cleared, so an unchanged model does not load the prefab again.
                        bool bChangeModelItem = !GetNetProperty().Check("Model") || GetNetProperty().GetInt("Model", -1) != newData.GetInt();
                        //modeldata[i]为那些进入场景就return掉的人 有model字段而无model值 这里需要重新刷新下它的model
                        if (bChangeModelItem)
                        {
                            // 如果是'胶囊'，则只允许换装；如果是大体模型切换，则需要外界信息控制，重新加载，抽取大体的模型
                            m_bSendLoadingRes = false; // 标记 - '需要从新加载'
                        }
                        // Only the main role loads straight away; other roles keep the cleared
                        // flag until something else calls LoadingResource or Reload.
                        if (m_UserID == CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId())
                        {
                            LoadingResource(newData.GetInt()); // 根据配置，加载相应的介质
                        }
                    }
                    break;
                default:
                    if (ISceneRole.s_EuqipWords.Length <= key.Length && s_EuqipWords.CompareTo(key.Substring(0, s_EuqipWords.Length)) == 0)
                    {
                        int nArchive = newData.GetInt();

                        // A positive value decodes to a slot change, as in Reload. Zero or below
                        // removes the item whose category is the key's suffix.
                        if (0 < nArchive)
                        {
                            int nModel = 0, nSubModelID = 0, nkey = 0;
                            CItemManager.GetSubModelInfo(nArchive, ref nModel, ref nSubModelID, ref nkey);

                            CRoleModelItem modelItem = GetModelItem(nSubModelID);
                            if (m_UserID == CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId())
                            {
                                modelItem.ChangeSubModel(nModel, nkey, true, true);
                            }
                            else
                            {
                                modelItem.ChangeSubModel(nModel, nkey, true , false);
                            }
                        }
                        else
                        {
                            // For example, key "Equip_5" with value 0 parses 5 and destroys slot
                            // 5's contents, if that slot exists; a suffix that is not a number is
                            // ignored.
                            string sTempKey = key.Substring(ISceneRole.s_EuqipWords.Length, key.Length - ISceneRole.s_EuqipWords.Length);
                            int nRemoveId = 0;
                            if (ZaldaDor.Framework.Misc.CMiscHelp.ToInt(sTempKey, ref nRemoveId))
                            {
                                if (m_listSubModel.ContainsKey(nRemoveId))
                                {
                                    m_listSubModel[nRemoveId].OnDestroy(true);
                                }
                            }
                        }
                    }
                    break;
            }
        }



        // 加载角色模型及相关资源（耗时）
        private void LoadingResource(int nModelID)
        {
            if (!m_bSendLoadingRes)
            {
                bool bAsynLoad = true;
                m_bSendLoadingRes = true;
                IResourceManager.GetInstance().BeginHighMode();
                if (nModelID == (int)enumRoleSex.RoleSex_Boy)
                {
					if (CAppOSHelp.IsHighQuality())
						LoadFromPrefab("Model/boy/boy", bAsynLoad);
					else
						LoadFromPrefab("Model/boy/Low/boy", bAsynLoad);
                }
                else if (nModelID == (int)enumRoleSex.RoleSex_Girl)
                {
                    if (CAppOSHelp.IsHighQuality())
						LoadFromPrefab("Model/girl/girl", bAsynLoad);
					else
						LoadFromPrefab("Model/girl/Low/girl", bAsynLoad);
                }
                else
                {
                    string s = nModelID.ToString();
                    if (CAppOSHelp.IsHighQuality())
				        LoadFromPrefab("Model/Npc/" + s + "/" + s, bAsynLoad);
			        else
				        LoadFromPrefab("Model/Npc/" + s + "/Low/" + s, bAsynLoad);
                }
                IResourceManager.GetInstance().EndHighMode();
                // Only boy and girl bodies have a face, created once and bound to the sex with
                // auto eye-closing on; any other model drops its face.
                if (nModelID == (int)enumRoleSex.RoleSex_Boy || nModelID == (int)enumRoleSex.RoleSex_Girl)
                {
                    if (null == m_RoleFace)
                    {
                        m_RoleFace = new CRoleModelFace();
                    }
                    m_RoleFace.SetRoleInfo(this, (nModelID == (int)enumRoleSex.RoleSex_Boy) ? true : false);
                    m_RoleFace.EnableAutoCloseEyes(true, true);
                }
                else if (null != m_RoleFace)
                {
                    m_RoleFace.Clear();
                    m_RoleFace = null;
                }
            }

            // Runs even when the prefab was already requested, so the slots load again on every
            // call.
            LoadSubModels(); // 重编译时为自动为空

        }
		
		
        protected override void OnNetPropChangeEnd(string key)
        {
            
        }
		/**
		 * 继承于 ISceneBaseObj 类 - 特殊处理把隐藏对象调动出来时 - 子节点同样要被激活
		*/ 
        public override void SetEnable( bool b )
        {
            bool lastEnable = IsEnable();

			base.SetEnable(b);

            if (!lastEnable && b)
            {
                // 重置脸部动态
                if (null != m_RoleFace)
                {
                    m_RoleFace.Reset();
                }
                Dictionary<int, CRoleModelItem>.Enumerator iter = m_listSubModel.GetEnumerator();
                while (iter.MoveNext())
                {
                    iter.Current.Value.ReEnable();
                }
            }
        }


        /// <summary>
        /// Writes the id to both the user and the network bag; GetModelID reads only the user bag
        /// and gives 0 when it is missing.
        /// </summary>
        public void SetModelID(int modelID)
        {
            GetUserProperty().Add("Model", modelID );
			GetNetProperty().SetInt("Model",modelID);
        }

        public int GetModelID()
        {
            return GetUserProperty().GetInt("Model",0);
        }

        /// <summary>
        /// Missing "Sex" reads as 0, which the animation and sprite code treat as boy.
        /// </summary>
        public int GetSex()
        {
            return GetNetProperty().GetInt("Sex", 0);
        }
		/**
		 * 播放表情动画
		 * index - 动画名称对应的编号
		*/
		public void PlayDanceFace(int index)
		{
			m_faceIndex = index;
			m_faceTime =0;
		}
		/**
		 * 查询是否需要提交
		*/ 
        public bool IsNeedSubmit()
        {
            Dictionary<int, CRoleModelItem>.Enumerator it = m_listSubModel.GetEnumerator();
            while( it.MoveNext() )
            {
                if( it.Current.Value.IsNeedSubmit() )
                {
                    return true;
                }
            }

            return false;
        }

        public bool EnableResetLocation
        {
            set { m_bEnableResetLocation = value; }
            get { return m_bEnableResetLocation; }
        }

        /**
         * 渲染时候
        */
		protected override void OnPaint()
        {
#region 条件验证
            if (null == m_pGameObject || !m_pGameObject.activeSelf || !IsTitleVisible())
            {
                return;
            }


            string loadedLevelName = Application.loadedLevelName;
            bool bStage = 0 == string.Compare("stage", loadedLevelName) ? true : false;
            bool bWaitingRoom = 0 == string.Compare("waitingRoom", loadedLevelName) ? true : false;
            bool bMarriage = 0 == string.Compare("marriage", loadedLevelName) ? true : false;
            if (!bStage && !bWaitingRoom && !bMarriage)
            {
                return;
            }
            UnityEngine.Camera camera = CRoot.GetInstance().GetCamera().GetActiveCamera();
            if (null == camera)
            {
                return;
            }
#endregion
#region 获取目标执行obj
            Vector3 tPos = Vector3.zero;
            Quaternion tRot = Quaternion.identity;
            Transform head = GetChildBoneTrans("Bip01 Head", ref tPos, ref tRot);
            if (null == head)
            {
                return;
            }
#endregion

#region 获取评测注视点y值
            // Uses the root's local height, not the head's, so the overlay height does not follow
            // head animation.
            float posY = m_pGameObject.transform.localPosition.y + 1.62f;
#endregion

#region 头顶渲染位置计算
            Vector3 drawWordPos = Vector3.zero;
            drawWordPos.Set(head.position.x, posY, head.position.z);

            // 缩放比例
            float scale = CAppOSHelp.GetScale();
            // 将 世界坐标 转换为 屏幕坐标  --  此时y坐标需要转成GUI坐标
            Vector3 drawPixelPos = camera.WorldToScreenPoint(drawWordPos);
            // 开始渲染
            // 名字 -- 在这里缩放
#endregion

#region 一 名称渲染
            Rect titleRect = new Rect(); // 特殊处理下，暂时保存渲染区域
            if (GetNetProperty().Check("Name"))
            {
                string nameString = GetNetProperty().GetWideStr("Name", "???");
                if (!string.IsNullOrEmpty(nameString))
                {
                    // 注意，这里开始渲染的是FOUNT贴图，注意size和缩放匹配（字体都是动态构造，保证清晰度）
                    int fontSize = Mathf.RoundToInt(scale * 18.0f);
                    Vector2 nameSize = (Vector2)CFontHelp.GetDrawPixelSize(nameString, fontSize, false);
                    titleRect = new Rect();
                    titleRect.x = drawPixelPos.x - 0.5f * nameSize.x;
                    titleRect.width = nameSize.x;
                    titleRect.y = Screen.height - drawPixelPos.y - 42.0f;
                    titleRect.height = 38.0f;
					// 渲染角色名字
					int nMemberLvel = GetNetProperty().GetInt("mbship_lv", 0);
					Color32 clrMemberColor = new Color32(255, 255, 255, 255);
					// Member levels other than 0 choose the colour map entry "member<level>", and
					// level 0 keeps white.
					if (0 != nMemberLvel)
					{
						clrMemberColor = NGUITools.ParseColor(ColorMap.GetColorValue("member" + nMemberLvel.ToString()), 0);
					}

                    CFontHelp.Print(nameString, titleRect, clrMemberColor, fontSize, FontStyle.Bold, enumFontAlignment.enumFontAlignment_Center, 0.5f);
                }
            }
#endregion

#region 二 Vip渲染
            if (GetNetProperty().Check("Vip"))
            {
                int nVipVal = GetNetProperty().GetInt("Vip", 0);
                if ( nVipVal > 0)
                {
	
                    string texturePath = "Texture/vipicon/V" + nVipVal.ToString();
                    if (null == m_textureLevel || m_textureLevelPath != texturePath)
                    {
                        m_textureLevel = IResourceManager.GetInstance().GetTexture(texturePath);
                        m_textureLevelPath = texturePath;
                    }
                    // The vip icon is centred half its width plus 2 pixels, scaled, to the right
                    // of the name box; with no name the box is empty and sits at the origin.
                    if (null != m_textureLevel)
                    {
                        // v * 0.5f + 2（字符间距） + 名字的偏移，作为vip字符的屏幕坐标
                        // 考虑高分辨率的情况下，缩放 = scale * 尺寸
                        Vector2 vipDrawPos = new Vector2(titleRect.xMax + scale * (0.5f * m_textureLevel.width + 2.0f), titleRect.center.y);
                        CImageHelp.Push(vipDrawPos, m_textureLevel, scale);
                    }
                }
            }
#endregion

#region 三 用户状态渲染
            if (GetNetProperty().Check("NewbieGuideFlag") || GetNetProperty().Check("mbship_lv"))
            {
				int nNew = GetNetProperty().GetInt("NewbieGuideFlag", 0);
				int nMember = GetNetProperty().GetInt("mbship_lv", 0);
				if (nNew > 0 || nMember > 0)
				{
					string strStatus = CVipManager.GetInstance().GetStatusNames(nNew, nMember);
					string[] names = strStatus.Split('/');
					for (int i=0; i<names.Length; ++i)
					{
                        // Grows both caches together, so every status index has a texture and a
                        // path entry.
                        if (i >= m_textureStatusArray.Count || i >= m_textureStatusPathArray.Count)
                        {
                            m_textureStatusArray.Add(null);
                            m_textureStatusPathArray.Add(string.Empty);
                        }
                        string texturePath = "Texture/vipicon/" + names[i];
                        if (null == m_textureStatusArray[i] || m_textureStatusPathArray[i] != texturePath)
                        {
                            m_textureStatusArray[i] = IResourceManager.GetInstance().GetTexture(texturePath);
                            m_textureStatusPathArray[i] = texturePath;
                        }
                        if (null != m_textureStatusArray[i])
                        {
                            // 部分支持，看似类似于血条渲染思路，从titleRect.x的坐标往左边排开
                            // 考虑高分辨率的情况下，缩放 = scale * 尺寸
                            Vector2 vipDrawPos = new Vector2(titleRect.x - scale * (0.5f * m_textureStatusArray[i].width + 2.0f), titleRect.center.y);
                            titleRect.x = vipDrawPos.x - scale * (0.5f * m_textureStatusArray[i].width);
                            CImageHelp.Push(vipDrawPos, m_textureStatusArray[i], scale);
                        }
					}
				}
            }
#endregion

#region 四 表情渲染
            // The emote is shown for 2.4 seconds from PlayDanceFace, counted with Time.deltaTime
            // at each paint, and a missing texture ends it at once.
            if (0 <= m_faceIndex && -0.5f < m_faceTime)
            {
                // 请忽略-0.5，这是一个保险，，，，
                // 运行时间计时
                m_faceTime += Time.deltaTime;
                if (2.4f <= m_faceTime)
                {
                    // 动画超时，直接关闭
                    m_faceIndex = -1;
                    m_faceTime = -1.0f;
                }
                else
                {
                    // 获取表情帧动画资源
                    Texture2D img = IResourceManager.GetInstance().GetTexture("Texture/dance_face/" + m_faceIndex.ToString());
                    if (null != img)
                    {
                        // 渲染表情在角色的脸部（脸部动画动起来，，，，这是特殊效果）
                        Vector2 drawPos = new Vector2(drawPixelPos.x, (Screen.height - drawPixelPos.y));
                        float offRot = 0;
                        if (2 >= m_faceIndex)
                        {
                            // 左右摇动
                            drawPos.x += CAppOSHelp.GetRealScaleX() * CMathHelp.GetPingPong(-16, 16, m_faceTime % 0.4f * 2.5f);
                        }
                        else
                        {
                            // 象征性的摇摆动作，，，，
                            offRot = CMathHelp.GetPingPong(-25, 25, m_faceTime % 0.2f * 5.0f);
                        }
                        // 距离较远的情况下缩小渲染 - 起到一个视觉效果上的优化
                        Rect tr = CImageHelp.GetImageRect(img);
                        // Distance is clamped to 1..4 and mapped to a size of 1 to 0.5: at 2.5
                        // units, t = 1.5 * 0.333 ≈ 0.5, which gives about 0.75.
                        float tdistance = Vector3.Distance(head.position, camera.transform.position);
                        tdistance = Mathf.Clamp(tdistance, 1, 4);
                        float scaleAni = Mathf.Lerp(1, 0.5f, (tdistance - 1) * 0.333f);
                        CImageHelp.DrawImageSRA(drawPos, img, tr, scaleAni * scale, offRot, 1);
                    }
                    else
                    {
                        // 未加载 || 预留
                        m_faceIndex = -1;
                        m_faceTime = -1.0f;
                    }
                }
            }
#endregion

#region 五 称娈蛐Ч
            bool drawTitleFlag = false; // 是否绘制名称
            if (GetNetProperty().Check("Title"))
            {
                int titleId = GetNetProperty().GetInt("Title", 0);
                if (CTitleManager.GetInstance().IsValidTitle(titleId))
                {
                    CTitleManager.CTitleDesc desc = CTitleManager.GetInstance().GetTitleDescById(titleId);
                    if (null != desc && !string.IsNullOrEmpty(desc.m_texture))
                    {
                        // The title texture is created again only when the description's path
                        // changes or the cached texture is null.
                        if (null == m_textureTitle || m_titleTexturePath != desc.m_texture)
                        {
                            m_titleTexturePath = desc.m_texture;
                            m_textureTitle = IResourceManager.GetInstance().CreateResource(desc.m_texture, true) as Texture2D;
                        }
                        if (null != m_textureTitle)
                        {
                            drawTitleFlag = true;
                            // 绘制称号
                            float posOff = CTitleManager.GetInstance().GetTitlePosInScreen() * CAppOSHelp.GetScale();
                            posOff += 1.0f * CAppOSHelp.GetScale();
                            // GUI坐标
                            Vector2 drawTitlePos = new Vector2(drawPixelPos.x, Screen.height - drawPixelPos.y);
                            drawTitlePos.y -= posOff;
                            CImageHelp.Push(drawTitlePos, m_textureTitle, scale);
                        }
                    }
                }
            }
#endregion

#region 六 标志
            // Badges show only on the stage while a movie is playing. Master wins over challenger:
            // master is raised 48 + 34 = 82 scaled pixels and challenger 48 + 6 = 54.
            if (bStage && IHelp.GetMovieSystem().IsPlaying())
            {
				// 在获取标识
				bool bHaveSign = false;
				Texture2D tSignTemp = null;
				float offPixY = 48.0f * CAppOSHelp.GetScale();
				Vector2 scaleToken = new Vector2(CAppOSHelp.GetScale(), CAppOSHelp.GetScale());
				if (0 != GetUserProperty().GetInt("IsMaster", 0))
				{
					bHaveSign = true;
					if (null == m_textureMaster)
					{
						m_textureMaster = IResourceManager.GetInstance().GetTexture("ui/beatkey/musicItems/Master");	
					}
					tSignTemp = m_textureMaster;
                    offPixY += 34.0f * CAppOSHelp.GetScale();
				}
				if (!bHaveSign && 0 != GetUserProperty().GetInt("IsChallenger", 0))
				{
					bHaveSign = true;
					if (null == m_textureChallenger)
					{
						m_textureChallenger = IResourceManager.GetInstance().GetTexture("ui/beatkey/musicItems/challenger");	
					}
					tSignTemp = m_textureChallenger;
                    offPixY += 6.0f * CAppOSHelp.GetScale();
				}
				if (bHaveSign && null != tSignTemp)
				{
                    Vector2 drawSignPixPos = new Vector2(drawPixelPos.x, Screen.height - drawPixelPos.y);
                    drawSignPixPos.y -= offPixY;
                    // When a title was drawn, the badge moves up by a further gap from the title
                    // manager so that the two do not overlap.
                    if (drawTitleFlag)
                    {
                        drawSignPixPos.y -= CTitleManager.GetInstance().GetDesToDanceTag() * CAppOSHelp.GetScale();
                    }
					CImageHelp.DrawImageSA(drawSignPixPos, tSignTemp, scaleToken, 1.0f);
				}
            }
#endregion
        }


        /**
         * 每帧更新
        */
        protected override void OnUpdate()
        {
            base.OnUpdate();

            m_RoleEffectManager.OnUpdate();

            if (null != m_RoleFace)
            {
                m_RoleFace.OnUpdate();
            }
        }
	}
}
