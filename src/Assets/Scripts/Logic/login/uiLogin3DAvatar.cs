/*
 * Drives the 3D sex-selection scene on the login screen. Start places the scene roles with user
 * IDs 0 and 1 onto the male and female marker transforms. OnActiveMale and OnActiveFemale play an
 * entrance clip on the chosen role, return the other to its standby clip and switch the matching
 * effect object. Each frame, Update ticks CRoot and then either leaves for the loading scene once
 * the network reaches the lobby state or starts the next queued resource load; LateUpdate calls
 * CRoot.OnAfterAnim.
 */
using UnityEngine;
using System.Collections;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Thread;
using System.Collections.Generic;

public class uiLogin3DAvatar : MonoBehaviour
{   
    //主角模型
    public Transform m_TransMale;
    public Transform m_TransFemale;
    //主角特效
    public GameObject m_EffectMale;
    public GameObject m_EffectFemale;

    void Start()
    {
        ZaldaDor.Framework.Scene.ISceneRole roleMale = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(0);
        if ( null != roleMale )
        {
            // The role is submitted to the scene first. Placement below happens only if it then
            // reports IsReady; otherwise the role is left where it is.
            roleMale.SubmitToScene();

            if ( roleMale.IsReady() )
            {
                roleMale.GetTransform().parent = m_TransMale.parent;//父类设置为切换性别层
                // A standby clip is set only when the role has no animation yet, so an existing
                // one is kept.
                if (!roleMale.IfExistAnim())
                {
                    AnimationClip animClip = CAnimManager.GetAnimClip("misc/boy/B_Standby01");
                    roleMale.SetIdleAnim(animClip);
                }

                roleMale.Update(0.001f);//先刷新一次,由于引擎部分没有在start\awake等初始化所有需要的数据
                roleMale.GetTransform().localRotation = m_TransMale.localRotation;
                roleMale.GetTransform().localScale = m_TransMale.localScale;
                roleMale.GetTransform().localPosition = m_TransMale.localPosition;
            }
        }

        //同样步骤female
        ZaldaDor.Framework.Scene.ISceneRole roleFemale = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(1);
        if (null != roleFemale)
        {
            roleFemale.SubmitToScene();

            if (roleFemale.IsReady())
            {
                roleFemale.GetTransform().parent = m_TransFemale.parent;
                if (!roleFemale.IfExistAnim())
                {
                    AnimationClip animClip = CAnimManager.GetAnimClip("misc/girl/G_Standby01");
                    roleFemale.SetIdleAnim(animClip);
                }
                roleFemale.Update(0.001f);
                roleFemale.GetTransform().localRotation = m_TransFemale.localRotation;
                roleFemale.GetTransform().localScale = m_TransFemale.localScale;
                roleFemale.GetTransform().localPosition = m_TransFemale.localPosition;
            }
        }
    }

    void LateUpdate()
    {
        CRoot.GetInstance().OnAfterAnim();

    }

    void OnActiveMale()
    {
        //male
        ZaldaDor.Framework.Scene.ISceneRole roleMale = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(0);
        AnimationClip animClipMale = CAnimManager.GetAnimClip("misc/boy/B_EnterStage");//临时动画
        if ( null != roleMale )
        {
            // The idle clip is cleared only on a valid role. The entrance clip is then played and
            // applied at once with a tiny Update step.
            if ( roleMale.IsValid() )
            {
                roleMale.SetIdleAnim(null);
            }
            roleMale.PlayAnimClip(animClipMale, "misc/EnterStage",1,animClipMale.length-0.001f, 0, false, 0);
            roleMale.Update(0.0001f);//刷新一次
        }
        //female
        ZaldaDor.Framework.Scene.ISceneRole roleFemale = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(1);
        // Role 1 goes back to the girl standby clip, and only the male effect stays on.
        roleFemale.StopAnim();
        roleFemale.SetIdleAnim(CAnimManager.GetAnimClip("misc/girl/G_Standby01"));
        roleFemale.Update(0.0001f);//刷新一次
        //激活
        m_EffectMale.SetActive(true);
        m_EffectFemale.SetActive(false);
        
    }
    void OnActiveFemale()
    {
        //female
        ZaldaDor.Framework.Scene.ISceneRole roleMale = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(1);
        AnimationClip animClip = CAnimManager.GetAnimClip("misc/girl/G_EnterStage");
        if (roleMale.IsValid())
        {
            roleMale.SetIdleAnim(null);
        }
        roleMale.PlayAnimClip(animClip, "misc/EnterStage",1,animClip.length - 0.001f, 0, false, 0);
        roleMale.Update(0.0001f);//刷新一次

        //male
        ZaldaDor.Framework.Scene.ISceneRole roleFemale = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(0);
        if ( null != roleFemale )
        {
            roleFemale.StopAnim();
            roleFemale.SetIdleAnim(CAnimManager.GetAnimClip("misc/boy/B_Standby01"));
            roleFemale.Update(0.0001f);//刷新一次
        }
        //激活
        m_EffectMale.SetActive(false);
        m_EffectFemale.SetActive(true);
    }

    //选男女界面负载,避免和后面创建界面叠加
    void OnDestroyAvatar()
    {
        // Uses DestroyAll(false), while the lobby exit in Update passes true, and empties the
        // resource cache as well.
        ZaldaDor.IHelp.GetSceneManager().DestroyAll(false);
        ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearCache();
    }
    //更新性别选择场景
    void Update()
    {
        // CRoot is ticked every frame with the frame's delta time before the network state is
        // checked.
        CRoot.GetInstance().OnTick(Time.deltaTime);

        //进入游戏
        if ( CRoot.GetInstance().GetNetControl().GetNetState() == ZaldaDor.Net.enumNetState.enumNetStateLogonLobby )//游戏大厅
        {
            // Reaching enumNetStateLogonLobby ends this scene. Roles are destroyed, the cache is
            // cleared, and "Introduction" is handed to SetLoadingSceneName before the "loading"
            // level is loaded.
            ZaldaDor.IHelp.GetSceneManager().DestroyAll(true);
            ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearCache();
            CRoot.GetInstance().SetLoadingSceneName("Introduction");

            Application.LoadLevel("loading");

        }
        else//继续尝试下载数据
        { 
            //资源加载支持断点续传：处于等待资源回调中
            string resName = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().PopAsyncTask();
            // At most one pending resource name is popped per frame. A null or empty result means
            // nothing is waiting, so no coroutine starts.
            if ( !string.IsNullOrEmpty(resName) )
            {
                // The coroutine is started by method name, with the popped resource name as its
                // single argument.
                StartCoroutine("LoadResource", resName);
            }        
        }



    }
    //0号步骤:载入资源
    IEnumerator LoadResource(string resName)
    {
        //延迟一帧,避免主逻辑和切换界面逻辑同时执行,避免多次连续触发切换界面
        yield return 1;

        // After the one-frame wait, the resource manager runs the load for that name.
        ZaldaDor.Framework.Resource.IResourceManager.GetInstance().DoResourceCoroutine(resName);

    }
}
