/*
 * Keeps the avatar models and a loading effect attached under this object in step with the shop
 * model, checking every frame in Update. In couple mode it waits for both couple roles to be
 * enabled, counts a fixed number of frames, then waits until both avatars are loaded and ready
 * before parenting them here through SetCoupleModelInfo. Otherwise it places the current single
 * shop model the first time it becomes valid. The loading effect is created lazily and shown only
 * while a model is still loading.
 */
using UnityEngine;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Logic;

public class ScenePersonalMainRole : MonoBehaviour {

    /// <summary>
    /// Frames already waited in couple mode. It counts up to max and is reset to 0 only when couple
    /// mode is off.
    /// </summary>
    private int index;
    private GameObject m_LoadingEff;

    /// <summary>
    /// In couple mode, the number of frames to wait before avatar readiness is checked: 60 frames
    /// is about one second at 60 frames per second.
    /// </summary>
    private int max = 60;

    void Start()
    {
        m_LoadingEff = null;
    }

    /// <summary>
    /// Creates the loading effect once, parents it here with a fixed pose and scale, and leaves it
    /// hidden. If the resource fails to load, the field stays null and the next frame tries again.
    /// </summary>
    void GetEffect()
    {
        if (null == m_LoadingEff)
        {
            Object eff = IResourceManager.GetInstance().CreateResource("Effect/Combine/202/202", false);
            if ( null != eff )
            {
                m_LoadingEff = (GameObject)CMiscHelp.Instantiate(eff);
                m_LoadingEff.transform.parent = transform;
                m_LoadingEff.name = "LoadingEff";
                m_LoadingEff.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
                m_LoadingEff.transform.localPosition = new Vector3(0.04f, 0.3f, 0.67f);
                m_LoadingEff.transform.localScale = Vector3.one * 1.6f;
                m_LoadingEff.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        GetEffect();
        // Couple mode shows two roles together, and both must be present before anything is
        // placed.
        if ( shopModel.GetInstance().IfShowCouples() )
        {
            ISceneRole couple1 = shopModel.GetInstance().GetCouples1();
            ISceneRole couple2 = shopModel.GetInstance().GetCouples2();
            // If either couple role is missing or disabled, the effect is hidden and no frame is
            // counted.
            if ( null == couple1 || !couple1.IsEnable() || null == couple2 || !couple2.IsEnable() )
            {
                CMiscHelp.SetActive(m_LoadingEff, false);
                return;
            }
            CMiscHelp.SetActive(m_LoadingEff, true);
            // The effect stays visible for max frames before loading is checked. The counter is
            // not reset here, so after the wait this check passes on every frame.
            if ( index < max )
            {
                ++index;
                return;
            }
            bool bOk1 = false;
            bool bOk2 = false;
            // While either user's avatar equipment is still loading, both roles stay disabled and
            // the effect stays on.
            if ( !CAvatarEquipManager.GetInstance().IsAvatarDone(couple1.GetUserId()) || !CAvatarEquipManager.GetInstance().IsAvatarDone(couple2.GetUserId()) )
            {
                CMiscHelp.SetActive(m_LoadingEff, true);
                couple1.SetEnable(false);
                couple2.SetEnable(false);
                return;
            }
            // Both roles are enabled again only when both are ready. The effect is hidden only
            // once both have been handled in the same frame.
            if (couple1.IsReady() && couple2.IsReady())
            {
                couple1.SetEnable(true);
                couple2.SetEnable(true);
               
                if (null != couple1 && couple1.IsEnable())
                {
                    // The shop model's ModelCouple flags decide whether a couple role is placed
                    // again. SetCoupleModelInfo is called only while the flag is false.
                    if (!shopModel.GetInstance().ModelCouple1)
                    {
                        SetCoupleModelInfo(couple1);
                    }
                    bOk1 = true;
                }
                if (null != couple2 && couple2.IsEnable())
                {
                    if (!shopModel.GetInstance().ModelCouple2)
                    {
                        SetCoupleModelInfo(couple2);
                    }
                    bOk2 = true;
                }

                if (bOk1 && bOk2)
                {
                    CMiscHelp.SetActive(m_LoadingEff, false);
                }
            }
        }
        else
        {
            // Leaving couple mode restarts the frame wait for the next time couples are shown.
            index = 0;
            ISceneRole showModel = shopModel.GetInstance().GetCurShopModel();
            if (null == showModel || !showModel.IsEnable())
            {
                CMiscHelp.SetActive(m_LoadingEff, false);
                return;
            }
            // Validity is read before SubmitToScene so that a change from invalid to valid can be
            // detected. The placement below then runs only on the frame when the model first
            // becomes valid.
            bool bValidForCheck = showModel.IsValid();
            if (showModel.IsReady())
            {
                CMiscHelp.SetActive(m_LoadingEff, false);

                showModel.SubmitToScene();
                bool bValidForCheck1 = showModel.IsValid();
                if (!bValidForCheck && bValidForCheck1)
                {
                    showModel.SetName(shopModel.GetInstance().IsMainRoleActive() ? "mainRole" : "roleModel");
                    showModel.GetTransform().parent = transform;
                    showModel.GetTransform().localPosition = Vector3.zero;
                    showModel.GetTransform().localRotation = Quaternion.identity;

                    string sIdleAnimName = showModel.GetIdleAnimName();
                    AnimationClip animClip = ZaldaDor.CAnimManager.GetAnimClip(sIdleAnimName);
                    showModel.SetIdleAnim(animClip);

                    // A zero-time update applies the new idle animation and transform right away.
                    showModel.Update(0f);
                }
            }
            else if ( null == m_LoadingEff)
            {
                // Reached only when GetEffect could not create the effect this frame. Unlike
                // GetEffect, the effect is created already visible because the model is still
                // loading.
                Object eff = IResourceManager.GetInstance().CreateResource("Effect/Combine/202/202", false);
                if ( null != eff )
                {
                    m_LoadingEff = (GameObject)CMiscHelp.Instantiate(eff);
                    m_LoadingEff.transform.parent = transform;
                    m_LoadingEff.name = "LoadingEff";
                    m_LoadingEff.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
                    m_LoadingEff.transform.localPosition = new Vector3(0.04f, 0.3f, 0.67f);
                    m_LoadingEff.transform.localScale = Vector3.one * 1.6f;
                    m_LoadingEff.SetActive(true);
                }
            }
            else if (!m_LoadingEff.activeSelf )
            {
                // The model is not ready yet, so the loading indicator is shown.
                m_LoadingEff.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Submits a ready couple role to the scene and, once it is valid, names it by sex, parents it
    /// here at the local origin, and sets its idle clip from the shop model's couple animation for
    /// that user. If the role is not ready or not valid, nothing happens.
    /// </summary>
    void SetCoupleModelInfo(ISceneRole showModel)
    {
        if (showModel.IsReady())
        {
            showModel.SubmitToScene();
            bool bValidForCheck = showModel.IsValid();
            if (bValidForCheck)
            {
                showModel.SetName(showModel.GetSex() == (int)enumRoleSex.RoleSex_Boy ? "coupleNan" : "coupleNv");
                showModel.GetTransform().parent = transform;
                showModel.GetTransform().localPosition = Vector3.zero;
                showModel.GetTransform().localRotation = Quaternion.identity;

                string sIdleAnimName = shopModel.GetInstance().GetCoupleAnim(showModel.GetUserId());
                AnimationClip animClip = ZaldaDor.CAnimManager.GetAnimClip(sIdleAnimName);
                showModel.SetIdleAnim(animClip);

                showModel.Update(0f);
            }
        }
    }
}
