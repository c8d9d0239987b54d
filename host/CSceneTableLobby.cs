// The scenes on the way from Login to the lobby, read off their scripts: "loading" (CLoadingWatch, which
// adds the CLoading* class of the target scene), "createRole" (uiLoginAvatar with uiLogin3DAvatar) and
// "Personal" (the lobby: ScenePersonalMainPage and ScenePersonalBtnCallBack on the UI camera, the main
// role's stand under LogicRoot), with the usual roots "MainCamera" (with "Audio"), "UI Root (2D)/Camera"
// (the UI camera) and "LogicRoot"; and the prefabs met on the way (the first login's movie window; the
// lobby's loudspeaker window is the chat's). The lobby's pages are made by CDelayBindWndCtrl from text/uiPageCfg.
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        static partial void AddLobbyScenes()
        {
            s_Scenes["loading"] = BuildLoading;
            s_Scenes["createRole"] = BuildCreateRole;
            s_Scenes["Personal"] = BuildPersonal;
            s_Prefabs["Prefab/Wnd_MoviePlayer"] = BuildMoviePlayer;
        }

        // 主摄像机 "MainCamera" (带 "Audio"), 与 UI 摄像机 "UI Root (2D)/Camera", 返回 UI 摄像机
        private static GameObject NewLobbyCameras()
        {
            GameObject main = NewObj("MainCamera", null);
            main.AddComponent<UnityEngine.Camera>();
            main.AddComponent<logicRegisterMainCamera>();
            NewWidget<AudioSource>("Audio", main).gameObject.AddComponent<logicRegisterSounder>();
            return NewUICamera(NewObj("UI Root (2D)", null));
        }

        // 首次登录的片头窗口 (CNetMainLogic.OnSMsgFirstLogin): moviePlayer 找 "Panel/stretch/player"
        private static GameObject BuildMoviePlayer()
        {
            GameObject wnd = NewObj("Wnd_MoviePlayer", null);
            wnd.AddComponent<AudioSource>();
            GameObject panel = NewObj("Panel", wnd);
            panel.AddComponent<UIPanel>();
            NewWidget<UITexture>("player", NewObj("stretch", panel));
            wnd.AddComponent<moviePlayer>();
            return wnd;
        }

        // 读取界面: CLoadingWatch 按 CRoot 的目标场景名挂上 CLoading* (CLoadingCreateRole, CLoadingPersonal ...)
        private static void BuildLoading()
        {
            GameObject panel = NewObj("Panel", NewUICamera(NewObj("UI Root (2D)", null)));
            UIPanel clip = NewWidget<UIPanel>("ClipStep", panel);
            CLoadingWatch watch = panel.AddComponent<CLoadingWatch>();
            watch.m_LBTips = NewWidget<UILabel>("LabelTips", panel);
            watch.m_panelClipStep = clip;
            watch.m_spriteStep = NewWidget<UITexture>("Step", clip.gameObject);
            watch.m_labelTotalTips = NewWidget<UILabel>("LabelTotalTips", panel);
            watch.m_bg1 = NewObj("Bg1", panel).transform;
            watch.m_stepObj = NewObj("StepObj", panel).transform;
            watch.m_effOverAll = NewWidget<UITexture>("EffOverAll", panel);
            watch.m_FullDownRoot = NewObj("FullDownRoot", panel).transform;
            watch.m_NotFullDownWidgets = new Transform[] { NewWidget<UITexture>("Picture", panel).transform };
        }

        // 创建角色: 选男女 (BtnMale/BtnFemale), 名字 (InputName, 或随机 BtnRandomName), 提交 (BtnSubmit)
        private static void BuildCreateRole()
        {
            GameObject uiCamera = NewLobbyCameras();

            GameObject root3D = NewObj("LogicRoot", null);
            GameObject stand = NewObj("RoleStand", root3D);
            uiLogin3DAvatar avatar3D = root3D.AddComponent<uiLogin3DAvatar>();
            avatar3D.m_TransMale = NewObj("Male", stand).transform;
            avatar3D.m_TransFemale = NewObj("Female", stand).transform;
            avatar3D.m_EffectMale = NewObj("EffectMale", root3D);
            avatar3D.m_EffectFemale = NewObj("EffectFemale", root3D);

            GameObject panel = NewObj("Panel", uiCamera);
            panel.SetActive(false);     // uiLoginAvatar 的 Awake 就读字段: 先关着, 填好再开
            uiLoginAvatar avatar = panel.AddComponent<uiLoginAvatar>();
            avatar.LabelName = NewInput("InputName", panel);
            avatar.Obj3DRoot = root3D;
            avatar.BtnRandomName = NewButton("BtnRandomName", panel, panel, "OnClkRandom").transform;
            NewButton("BtnMale", panel, panel, "OnClkChooseMale");
            NewButton("BtnFemale", panel, panel, "OnClkChooseFemale");
            NewButton("BtnSubmit", panel, panel, "OnClkSubmit");
            panel.SetActive(true);
        }

        // 大厅 (个人主页): 主页面脚本在 UI 摄像机上, 主角站在 LogicRoot 下; 各页面由 CDelayBindWndCtrl 按需创建
        private static void BuildPersonal()
        {
            GameObject uiCamera = NewLobbyCameras();
            NewObj("RoleStand", NewObj("LogicRoot", null)).AddComponent<ScenePersonalMainRole>();

            GameObject clkRole = NewObj("ClkRole", uiCamera);
            clkRole.AddComponent<BoxCollider>();
            clkRole.AddComponent<ScenePersonalClkRole>();

            ScenePersonalMainPage mainPage = uiCamera.AddComponent<ScenePersonalMainPage>();
            mainPage.m_WndUIScene = NewObj("WndUIScene", uiCamera);
            mainPage.m_WndTopShared = NewObj("WndTopShared", uiCamera);
            mainPage.m_WndReturnObj = NewObj("WndReturn", uiCamera);
            NewButton("BtnReturn", mainPage.m_WndReturnObj, uiCamera, "OnClkReturn2MainPage");
            mainPage.m_BtnOpenChat = NewObj("BtnOpenChat", uiCamera);
            uiCamera.AddComponent<ScenePersonalBtnCallBack>();
        }
    }
}
