/*
 * Keeps one shared record of which character model the shop shows. It can show the player's own
 * main role, a single reusable secondary role rebuilt from another user's avatar data or from a
 * default outfit, or a pair of couple roles. Switch methods create, hide or destroy these scene
 * roles and set flags. The getters (GetCurShopModel, GetCouples1/2) sync each role's enable state
 * and load its equipment when they are read. A target id stored by SetShowAvatarTarget is compared
 * with the active id on the next GetCurShopModel, so switching happens on read and is retried
 * until avatar data is ready. SetCoupleIds must run before SwitchCoupleModel or GetCoupleAnim, and
 * a model-id cache sweeps resources once it fills.
 */
using UnityEngine;
using System;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Scene;
using System.Collections.Generic;
using Resource = ZaldaDor.Framework.Resource;

namespace ZaldaDor.Logic
{
    public class shopModel
    {
        /// <summary>
        /// Capacity of m_cachedModelIds; adding a new id once this many are cached triggers the
        /// resource sweep in AutoPushAndClearUnused.
        /// </summary>
        private const int s_MaxCacheModelCount = 8;

        /// <summary>
        /// Global show/hide switch; getters push this value onto any role whose enable state
        /// differs, and ShowCouplesInfo and the switch in GetCurActiveShopModel only load avatar
        /// data while it is true.
        /// </summary>
        private bool m_bEnable;
        /// <summary>
        /// Shared secondary role, created by SwitchShowModel on first use with user id 0 and reused
        /// for every non-self target; only Destroy and ResumeMainRole release it.
        /// </summary>
        private ISceneRole m_NextModel;
        /// <summary>
        /// True while the player's own main role is displayed; it decides the fallback result of
        /// GetCurActiveShopModel and the answer of IsActiveMale.
        /// </summary>
        private bool m_bActiveMainRole;
        /// <summary>
        /// Sex of the secondary role when it is displayed; true matches sex value 0.
        /// </summary>
        private bool m_bActiveShowMale;
        /// <summary>
        /// True from SwitchCoupleModel until the next call that clears the couple roles.
        /// </summary>
        private bool m_bCoupleRoles;
        private ISceneRole mModelCouple1;
        public bool ModelCouple1;
        /// <summary>
        /// Couple user ids and sexes, written only by SetCoupleIds; sex 0 is treated as male
        /// throughout this class.
        /// </summary>
        private Int64 mCoupleUserId1;
        private int mCoupleSex1;
        private Int64 mCoupleUserId2;
        private int mCoupleSex2;
        private ISceneRole mModelCouple2;
        public bool ModelCouple2;
        /// <summary>
        /// Maps each couple user id to its animation path; rebuilt by SetCoupleAnim and emptied
        /// whenever the couple roles are cleared.
        /// </summary>
        private Dictionary<Int64, string> mDicAnim = new Dictionary<Int64, string>();

        /// <summary>
        /// Target requested through SetShowAvatarTarget; -1 after construction and after Destroy.
        /// </summary>
        private Int64 m_NeedShowRoleID;
        /// <summary>
        /// Target that GetCurActiveShopModel last finished switching to; a mismatch with
        /// m_NeedShowRoleID makes the next read switch. Both start at -1, so the first read
        /// switches nothing and returns the main role.
        /// </summary>
        private Int64 m_CurActiveRoleID;
        /// <summary>
        /// Distinct model ids seen by AutoPushAndClearUnused, in the order they were added.
        /// </summary>
        private LinkedList<int> m_cachedModelIds;

        private static shopModel s_Instance = null;
        /// <summary>
        /// Created on the first call, with no locking.
        /// </summary>
        public static shopModel GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new shopModel();
            return s_Instance;
        }
        /// <summary>
        /// Private, so instances come only from GetInstance; the object starts with the main role
        /// active and no target.
        /// </summary>
        private shopModel()
        {
            m_bEnable = true;
            m_NextModel = null;
            m_bActiveMainRole = true;

            m_NeedShowRoleID = -1;
            m_CurActiveRoleID = -1;

            m_cachedModelIds = new LinkedList<int>();

            m_bCoupleRoles = false;
            ModelCouple1 = false;
            ModelCouple2 = false;

            mModelCouple1 = null;
            mModelCouple2 = null;
            mDicAnim.Clear();
        }

        /// <summary>
        /// Stores both partners' ids and sexes and then re-rolls their animations at once. If both
        /// ids are equal, the second Add in SetCoupleAnim throws because the key already exists.
        /// </summary>
        public void SetCoupleIds(Int64 userId1, int sex1, Int64 UserId2, int sex2)
        {

            mCoupleUserId1 = userId1;
            mCoupleSex1 = sex1;
            mCoupleUserId2 = UserId2;
            mCoupleSex2 = sex2;
            SetCoupleAnim();
           
        }

        /// <summary>
        /// Only records the id; the switch itself happens in the next GetCurShopModel.
        /// </summary>
        public void SetShowAvatarTarget(System.Int64 target)
        {
            m_NeedShowRoleID = target;
        }

        /// <summary>
        /// Disabling in the "Personal" scene hides the main role and the secondary role at once.
        /// Elsewhere, and when enabling, roles only pick up the flag when a getter next reads them.
        /// </summary>
        public void SetAvatarEnable(bool bEnable)

        {
            m_bEnable = bEnable;

            if (!m_bEnable && Application.loadedLevelName.CompareTo("Personal") == 0)
            {
                IHelp.GetMainRole().SetEnable(false);

                if (null != m_NextModel)
                {
                    m_NextModel.SetEnable(false);
                }
            }
            
        }

        public bool IfAvatarEnable()
        {
            return m_bEnable;
        }

        public bool IfShowCouples()
        {
            return m_bCoupleRoles;
        }

        /// <summary>
        /// Syncs the first couple role to m_bEnable, then reapplies that user's equipment and
        /// reloads the model if the avatar data is ready. This happens on every call, and a null
        /// role is returned as it is.
        /// </summary>
        public ISceneRole GetCouples1()
        {
            ISceneRole rt = mModelCouple1;
            if (null != rt && rt.IsEnable() != m_bEnable)
            {
                rt.SetEnable(m_bEnable);
            }

            ShowCouplesInfo(rt, mCoupleUserId1);
            return rt;
        }
        /// <summary>
        /// Same as GetCouples1, for the second partner.
        /// </summary>
        public ISceneRole GetCouples2()
        {
            ISceneRole rt = mModelCouple2;
            if (null != rt && rt.IsEnable() != m_bEnable)
            {
                rt.SetEnable(m_bEnable);
            }

            ShowCouplesInfo(rt, mCoupleUserId2);
            return rt;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id that is not in the map, including after the couple
        /// roles are cleared, because the map is emptied then.
        /// </summary>
        public string GetCoupleAnim(Int64 userId)
        {
            return mDicAnim[userId];

        }

        /// <summary>
        /// Rolls dice with Random.Range(1, 10), whose integer upper bound is exclusive, so the dice
        /// run from 1 to 9.
        /// </summary>
        public void SetCoupleAnim()
        {
            mDicAnim = new Dictionary<Int64, string>();
            // Same-sex pair: user 1 always gets the boy clip and user 2 the girl clip, whichever
            // sex value they share.
            if ( mCoupleSex1 == mCoupleSex2)
            {
                if (mCoupleSex1 == 0)
                {
                    // Dice 6 to 9 (4 of 9 outcomes) pick the 02 pair, and 1 to 5 pick the 03 pair.
                    int dice = UnityEngine.Random.Range(1, 10);
                    if (dice > 5)
                    {
                        mDicAnim.Add(mCoupleUserId1, "misc/boy/B_Close02");
                        mDicAnim.Add(mCoupleUserId2, "misc/girl/G_Close02");
                    }
                    else
                    {
                        mDicAnim.Add(mCoupleUserId1, "misc/boy/B_Close03");
                        mDicAnim.Add(mCoupleUserId2, "misc/girl/G_Close03");
                    }

                }
                else
                {
                    int dice = UnityEngine.Random.Range(1, 10);
                    if (dice > 5)
                    {
                        mDicAnim.Add(mCoupleUserId1, "misc/boy/B_Close02");
                        mDicAnim.Add(mCoupleUserId2, "misc/girl/G_Close02");
                    }
                    else
                    {
                        mDicAnim.Add(mCoupleUserId1, "misc/boy/B_Close03");
                        mDicAnim.Add(mCoupleUserId2, "misc/girl/G_Close03");
                    }
                }

              

            }
            else
            {
                // Mixed pair: dice 1 to 3 pick 01, 4 to 6 pick 02 and 7 to 9 pick 03, each with 3
                // of 9 outcomes.
                int dice = UnityEngine.Random.Range(1, 10);

                string boyAni = string.Empty;
                string girlAni = string.Empty;
                if (dice < 4)
                {
                    boyAni = "misc/boy/B_Close01";
                    girlAni = "misc/girl/G_Close01";

                }
                else if (dice >= 4 && dice < 7)
                {
                    boyAni = "misc/boy/B_Close02";
                    girlAni = "misc/girl/G_Close02";
                }
                else
                {
                    boyAni = "misc/boy/B_Close03";
                    girlAni = "misc/girl/G_Close03";
                }

                // The boy clip goes to whichever partner has sex 0; for example, sex1 = 1, sex2 =
                // 0 and dice 5 give user 1 G_Close02 and user 2 B_Close02.
                if (mCoupleSex1 == 0)
                {
                    mDicAnim.Add(mCoupleUserId1, boyAni);
                    mDicAnim.Add(mCoupleUserId2, girlAni);
                }
                else
                {
                    mDicAnim.Add(mCoupleUserId1, girlAni);
                    mDicAnim.Add(mCoupleUserId2, boyAni);
                }

               
            }
        }

        /// <summary>
        /// Resolves the pending target through GetCurActiveShopModel, then makes the result's
        /// enable state match m_bEnable; the result may be null.
        /// </summary>
        public ISceneRole GetCurShopModel()
        {
            ISceneRole rt = GetCurActiveShopModel();
            if (null != rt && rt.IsEnable() != m_bEnable)
            {
                rt.SetEnable(m_bEnable);
            }

            return rt;
        }

        /// <summary>
        /// Acts only when the avatar is enabled and the user's avatar info has finished loading;
        /// otherwise the role is left unchanged.
        /// </summary>
        private void ShowCouplesInfo(ISceneRole role, Int64 userid)
        {
            CAvatarInfo avatarInfo = CAvatarEquipManager.GetInstance().GetAvatarInfo(userid);
            if (m_bEnable && null != avatarInfo && avatarInfo.IfDone())
            {
                bool bMale = (0 == avatarInfo.GetSex());
                if (role != null)
                {
                    // Unlike the switch in GetCurActiveShopModel, this keeps the role's model id
                    // and its other properties and only overwrites Sex and the equip keys.
                    role.GetNetProperty().SetInt("Sex", avatarInfo.GetSex());

                    for (int i = 0; i < avatarInfo.GetEquipCount(); i++)
                    {
                        int equip_id = avatarInfo.GetEquipByIndex(i);

                        // Only the category output of GetSubModelInfo is used. It forms the key
                        // "Equip_<category>", so two items in the same category leave only the
                        // later one.
                        int dummy_model_id = 0;
                        int modelitem_category = 0;
                        int modelitem_subcategory = 0;
                        CItemManager.GetSubModelInfo(equip_id, ref dummy_model_id, ref modelitem_category, ref modelitem_subcategory);
                        role.GetNetProperty().SetInt("Equip_" + modelitem_category.ToString(), equip_id);
                    }


                    role.LoadRoleModel();

                    // With the package system on, unused avatar resources are dropped after the
                    // load.
                    if (Resource.CResourceAdapter.GetInstance().IfUsePkgSystem())
                    {
                        Resource.IResHelp.ClearAllAvatarResource();
                    }
                }
            }
        }

        /// <summary>
        /// Switches only when the requested id differs from the active one. With no switch pending,
        /// it returns the main role or the secondary role according to m_bActiveMainRole.
        /// </summary>
        private ISceneRole GetCurActiveShopModel()
        {
            /* 切换主模型
*/
            if (m_NeedShowRoleID != m_CurActiveRoleID)
            {
                /* 需要显示的是自己
*/
                if (m_NeedShowRoleID == IHelp.GetMainRole().GetUserId())
                {
                    // The secondary role is hidden, not destroyed, so it can be reused later.
                    m_bActiveMainRole = true;
                    m_CurActiveRoleID = m_NeedShowRoleID;

                    if (null != m_NextModel)
                    {
                        m_NextModel.SetEnable(false);
                    }
                    return IHelp.GetMainRole();
                }
                /* 之前的行为
 */
                else if (0 == m_NeedShowRoleID)
                {
                    // Id 0 is the user id given to the secondary role, so the current secondary
                    // role is returned without being rebuilt.
                    m_CurActiveRoleID = m_NeedShowRoleID;
                    return m_NextModel;
                }
                /* 需要显示的是其他人的ID
                 * 尝试进行切换
                 * [1]可能正在切换
                 * [2]可能确实需要切换
                 * 
                 */
                else
                {
                    m_bActiveMainRole = false;
                    /* 查询要显示的是谁
                     */
                    CAvatarInfo avatarInfo = CAvatarEquipManager.GetInstance().GetAvatarInfo(m_NeedShowRoleID);

                    /* 
                     * [1]模型可用：切换模型
                     * [2]模型不可用：保留现状
                     */
                    if (m_bEnable && null != avatarInfo && avatarInfo.IfDone())
                    {
                        // The active id moves forward only here, so while the data is missing
                        // every read retries the switch.
                        m_CurActiveRoleID = m_NeedShowRoleID;
                        bool bMale = (0 == avatarInfo.GetSex());
                        m_bActiveShowMale = bMale;
                        // SwitchShowModel returns the shared secondary role and removes any couple
                        // roles. buildDefault is false because the equipment below replaces the
                        // defaults.
                        ISceneRole role = SwitchShowModel(bMale, false);

                        if (null != role)
                        {
                            // Destroy and Clear wipe the previous target's model and properties,
                            // so no equipment from an earlier user carries over.
                            role.Destroy();
                            role.GetNetProperty().Clear();
                            // Model id and Sex both use 0 for male and 1 for female.
                            role.SetModelID(bMale ? 0 : 1);
                            role.GetNetProperty().SetInt("Sex", bMale ? 0 : 1);

                            for (int i = 0; i < avatarInfo.GetEquipCount(); i++)
                            {
                                int equip_id = avatarInfo.GetEquipByIndex(i);

                                int dummy_model_id = 0;
                                int modelitem_category = 0;
                                int modelitem_subcategory = 0;
                                CItemManager.GetSubModelInfo(equip_id, ref dummy_model_id, ref modelitem_category, ref modelitem_subcategory);
                                role.GetNetProperty().SetInt("Equip_" + modelitem_category.ToString(), equip_id);
                            }

                            role.LoadRoleModel();

                            // Releases all protected resources, re-protects those used by the main
                            // role and the new role, then flushes the avatar cache.
                            if (Resource.CResourceAdapter.GetInstance().IfUsePkgSystem())
                            {
                                Resource.IResourceManager.GetInstance().ClearAllProtectedRes();
                                IHelp.GetMainRole().HoldResources();
                                role.HoldResources();
                                Resource.IResourceManager.GetInstance().ClearSpecialCache(Resource.IResHelp._FunPathAvatar);
                            }

                            return role;
                        }
                    }
                    else
                    {
                        // Data is not ready or the avatar is disabled: this shows the male
                        // secondary role with whatever it currently carries. m_CurActiveRoleID is
                        // left unchanged, so the switch is tried again on the next read.
                        return SwitchShowModel(true, false);
                    }
                }
            }

            /* 切换显示模型
 * 最终切换结果
 */
            if (m_bActiveMainRole)
            {
                return IHelp.GetMainRole();
            }
            return m_NextModel;
        }


        /// <summary>
        /// Asks the main role directly when it is active; otherwise returns the sex recorded at the
        /// last secondary-role switch.
        /// </summary>
        public bool IsActiveMale()
        {
            if (m_bActiveMainRole)
            {
                return (IHelp.GetMainRole().GetSex() == 0);
            }
            else
            {
                return m_bActiveShowMale;
            }
        }

        public bool IsMainRoleActive()
        {
            return m_bActiveMainRole;
        }

        /// <summary>
        /// A duplicate id returns with no change, and below capacity the id is appended. The id
        /// that would be ninth instead resets the list to itself alone and runs a resource sweep.
        /// For example, with ids 1 to 8 cached, pushing 3 does nothing and pushing 9 leaves [9].
        /// </summary>
        public void AutoPushAndClearUnused(int modelID)
        {
            if (m_cachedModelIds.Contains(modelID))
            {
                return;
            }

            if (s_MaxCacheModelCount <= m_cachedModelIds.Count)
            {
                m_cachedModelIds.Clear();
                m_cachedModelIds.AddFirst(modelID);

                /* 释放所有保护的资源
                 * 确保所有有效的资源被持有
                 */
                Resource.IResHelp.GetInstance().ClearAllProtectedRes();
                ISceneRole rm = null;

                int iID = 0;

                // Walks the scene roles by index from 0 and stops at the first null; every role
                // before that gap re-protects its resources before the avatar resources are
                // cleared.
                while (null !=
                    (rm = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(iID++)))
                {
                    rm.HoldResources();
                }

                /* 清除所有装备的无用资源
                 * 只有在需要的时候才进行
                 */
                Resource.IResHelp.ClearAllAvatarResource();
            }
            else
            {
                m_cachedModelIds.AddLast(modelID);
            }
        }

        /// <summary>
        /// Empties the cache without releasing any resources.
        /// </summary>
        public void ClearUnUsedList()
        {
            m_cachedModelIds.Clear();
        }

        /// <summary>
        /// Removes the couple roles, hides but keeps the secondary role, shows the main role and
        /// targets the player's own id. m_CurActiveRoleID is not touched; the next GetCurShopModel
        /// settles it through the self branch.
        /// </summary>
        public ISceneRole SwitchMainRoleModel()
        {
            //clear the couple roles;
            if (mModelCouple1 != null)
            {
                IHelp.GetSceneManager().DestroyRoleObj(mModelCouple1.GetUserId());
                mModelCouple1 = null;
            }
            if (mModelCouple2 != null)
            {
                IHelp.GetSceneManager().DestroyRoleObj(mModelCouple2.GetUserId());
                mModelCouple2 = null;
            }
            m_bActiveMainRole = true;
            m_bCoupleRoles = false;
            ModelCouple1 = false;
            ModelCouple2 = false;
            mDicAnim.Clear();


            if (null != m_NextModel)
            {
                m_NextModel.SetEnable(false);
            }
            IHelp.GetMainRole().SetEnable(true);
            SetShowAvatarTarget(IHelp.GetMainRole().GetUserId());

            return IHelp.GetMainRole();
        }

        /// <summary>
        /// Returns the single shared secondary role, creating it on first use, after hiding the
        /// main role and removing the couple roles. With buildDefault false, the caller must set
        /// the equipment and call LoadRoleModel.
        /// </summary>
        public ISceneRole SwitchShowModel(bool bMale, bool buildDefault)
        {

            //clear the couple roles;
            if (mModelCouple1 != null)
            {
                IHelp.GetSceneManager().DestroyRoleObj(mModelCouple1.GetUserId());
                mModelCouple1 = null;
            }
            if (mModelCouple2 != null)
            {
                IHelp.GetSceneManager().DestroyRoleObj(mModelCouple2.GetUserId());
                mModelCouple2 = null;
            }



            ISceneRole rt = null;
            m_bCoupleRoles = false;
            ModelCouple1 = false;
            ModelCouple2 = false;
            mDicAnim.Clear();
            m_bActiveMainRole = false;
            IHelp.GetMainRole().SetEnable(false);
            m_bActiveShowMale = bMale;
            if (null == m_NextModel)
            {
                // Given user id 0, which is also the id later passed to DestroyRoleObj to remove
                // it.
                m_NextModel = (ISceneRole)IHelp.GetSceneManager().CreateGameObj(string.Empty, enumSceneObjType.SCENE_OBJ_ROLE);
                m_NextModel.SetUserId(0);
                // Tagged with IsSimulatorRole = 1 in its user properties, as the couple roles are.
                m_NextModel.GetUserProperty().Add("IsSimulatorRole", 1);
            }

            m_NextModel.SetModelID(bMale ? 0 : 1);
            m_NextModel.GetNetProperty().SetInt("Sex", bMale ? 0 : 1);

            if (true == buildDefault)
            {
                // Writes the default hair, coat, underwear and shoes for the chosen sex; Equip
                // keys for other categories already on the role are not cleared.
                m_NextModel.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryHair, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(m_bActiveShowMale, enumModelCategory.CategoryHair));
                m_NextModel.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryCoat, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(m_bActiveShowMale, enumModelCategory.CategoryCoat));
                m_NextModel.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryUnderwear, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(m_bActiveShowMale, enumModelCategory.CategoryUnderwear));
                m_NextModel.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryShoes, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(m_bActiveShowMale, enumModelCategory.CategoryShoes));

                m_NextModel.LoadRoleModel();
            }

            rt = m_NextModel;


            return rt;
        }

        /// <summary>
        /// Removes both couple roles and the animation map without touching the main role or the
        /// secondary role.
        /// </summary>
        public void DestroyCoupleModels()
        {
            m_bCoupleRoles = false;
            if (mModelCouple1 != null)
            {
                IHelp.GetSceneManager().DestroyRoleObj(mModelCouple1.GetUserId());
                mModelCouple1 = null;
            }
            if (mModelCouple2 != null)
            {
                IHelp.GetSceneManager().DestroyRoleObj(mModelCouple2.GetUserId());
                mModelCouple2 = null;
            }
            m_bCoupleRoles = false;
            ModelCouple1 = false;
            ModelCouple2 = false;
            mDicAnim.Clear();
        }


        /// <summary>
        /// Hides the main role and the secondary role, then rebuilds both couple roles from the ids
        /// and sexes stored by SetCoupleIds. Each sex value is used directly as the model id, and
        /// each partner gets the default four-category outfit for that sex. Real equipment is
        /// applied later through GetCouples1 and GetCouples2.
        /// </summary>
        public void SwitchCoupleModel(bool bMale, bool buildDefault)
        {
            m_bCoupleRoles = true;

            m_bActiveMainRole = false;

            IHelp.GetMainRole().SetEnable(false);
            if (null != m_NextModel)
            {
                m_NextModel.SetEnable(false);
            }
            // Any previous couple role is destroyed first, so the role below is always created
            // fresh.
            if (mModelCouple1 != null)
            {
                IHelp.GetSceneManager().DestroyRoleObj(mModelCouple1.GetUserId());
                mModelCouple1 = null;
            }

            if (null == mModelCouple1)
            {
                mModelCouple1 = (ISceneRole)IHelp.GetSceneManager().CreateGameObj(string.Empty, enumSceneObjType.SCENE_OBJ_ROLE);
                mModelCouple1.SetUserId(mCoupleUserId1);
                mModelCouple1.GetUserProperty().Add("IsSimulatorRole", 1);

                mModelCouple1.SetModelID(mCoupleSex1);
                mModelCouple1.GetNetProperty().SetInt("Sex", mCoupleSex1);

                mModelCouple1.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryHair, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(0 == mCoupleSex1, enumModelCategory.CategoryHair));
                mModelCouple1.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryCoat, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(0 == mCoupleSex1, enumModelCategory.CategoryCoat));
                mModelCouple1.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryUnderwear, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(0 == mCoupleSex1, enumModelCategory.CategoryUnderwear));
                mModelCouple1.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryShoes, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(0 == mCoupleSex1, enumModelCategory.CategoryShoes));

                mModelCouple1.LoadRoleModel();
            }


            if (mModelCouple2 != null)
            {
                IHelp.GetSceneManager().DestroyRoleObj(mModelCouple2.GetUserId());
                mModelCouple2 = null;
            }
            if (null == mModelCouple2)
            {
                mModelCouple2 = (ISceneRole)IHelp.GetSceneManager().CreateGameObj(string.Empty, enumSceneObjType.SCENE_OBJ_ROLE);
                mModelCouple2.SetUserId(mCoupleUserId2);
                mModelCouple2.GetUserProperty().Add("IsSimulatorRole", 1);

                mModelCouple2.SetModelID(mCoupleSex2);
                mModelCouple2.GetNetProperty().SetInt("Sex", mCoupleSex2);


                mModelCouple2.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryHair, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(0 == mCoupleSex2, enumModelCategory.CategoryHair));
                mModelCouple2.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryCoat, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(0 == mCoupleSex2, enumModelCategory.CategoryCoat));
                mModelCouple2.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryUnderwear, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(0 == mCoupleSex2, enumModelCategory.CategoryUnderwear));
                mModelCouple2.GetNetProperty().SetInt("Equip_" + (int)enumModelCategory.CategoryShoes, CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(0 == mCoupleSex2, enumModelCategory.CategoryShoes));
                mModelCouple2.LoadRoleModel();


            }
        }
        /// <summary>
        /// Resets the flags, both ids and the model cache to their starting values after removing
        /// the couple roles and the secondary role; the main role's enable state is not changed.
        /// </summary>
        public void Destroy()
        {
            if (m_bCoupleRoles)
            {
                if (mModelCouple1 != null)
                {
                    IHelp.GetSceneManager().DestroyRoleObj(mModelCouple1.GetUserId());
                    mModelCouple1 = null;
                }
                if (mModelCouple2 != null)
                {
                    IHelp.GetSceneManager().DestroyRoleObj(mModelCouple2.GetUserId());
                    mModelCouple2 = null;
                }


                m_bCoupleRoles = false;
                ModelCouple1 = false;
                ModelCouple2 = false;
                mDicAnim.Clear();
            }

            if (null != m_NextModel)
            {
                // The reference is dropped only if the scene manager reports that the removal
                // succeeded; otherwise the next SwitchShowModel reuses the same role.
                if (IHelp.GetSceneManager().DestroyRoleObj(m_NextModel.GetUserId()))
                {
                    m_NextModel = null;
                }
            }

            m_bEnable = true;
            m_bActiveMainRole = true;

            m_NeedShowRoleID = -1;
            m_CurActiveRoleID = -1;
            m_cachedModelIds.Clear();
        }

        /// <summary>
        /// Returns to the player's own model. It removes the couple roles and the secondary role,
        /// shows the main role with its sub models, and sets both the requested and the active id
        /// to the player's id, so GetCurShopModel does no further switch.
        /// </summary>
        public void ResumeMainRole()
        {
            if (m_bCoupleRoles)
            {
                if (mModelCouple1 != null)
                {
                    IHelp.GetSceneManager().DestroyRoleObj(mModelCouple1.GetUserId());
                    mModelCouple1 = null;
                }
                if (mModelCouple2 != null)
                {
                    IHelp.GetSceneManager().DestroyRoleObj(mModelCouple2.GetUserId());
                    mModelCouple2 = null;
                }


                m_bCoupleRoles = false;
                ModelCouple1 = false;
                ModelCouple2 = false;
                mDicAnim.Clear();
            }

            if (null != m_NextModel)
            {
                if (IHelp.GetSceneManager().DestroyRoleObj(m_NextModel.GetUserId()))
                {
                    m_NextModel = null;
                }
            }

            m_bActiveMainRole = true;

            IHelp.GetMainRole().SetEnable(true);
            m_CurActiveRoleID = IHelp.GetMainRole().GetUserId();
            SetShowAvatarTarget(IHelp.GetMainRole().GetUserId());
            IHelp.GetMainRole().ResumeSubModels();

            /* 释放所有保护的资源
             */
            if (Resource.CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                // With the package system on, protection is rebuilt from every scene role reached
                // by index from 0 up to the first null, before the avatar cache is cleared.
                Resource.IResourceManager.GetInstance().ClearAllProtectedRes();
                ISceneRole rm = null;

                int iID = 0;

                while (null !=
                       (rm = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(iID++)))
                {
                    rm.HoldResources();
                }

                Resource.IResourceManager.GetInstance().ClearSpecialCache(Resource.IResHelp._FunPathAvatar);
            }
        }




    }
}
