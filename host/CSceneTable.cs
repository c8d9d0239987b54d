// The scenes of ZaldaDor, as the host builds them: no scene files exist, so each scene's root objects
// and the scripts on them are read off the code (the names it passes to GameObject.Find and the
// components it then asks for). The prefabs that the code loads by path are built the same way.
// Buttons are UIButtonMessage objects (the typed line "BtnName OnClick" clicks one); input fields are
// UIInput objects with a UILabel child (the typed line "InputName OnInput TEXT" types into one).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// Maps a scene name to its builder, matched case-sensitively. It is filled only in the
        /// static constructor.
        /// </summary>
        private static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        /// <summary>
        /// Maps a prefab path to its builder, matched ignoring case, so "prefab/wndmsgbox" finds
        /// the message box. Each lookup that succeeds builds a new object tree.
        /// </summary>
        private static Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);

        static CSceneTable()
        {
            // The start scene is registered here; the Add calls below register everything else.
            // Assigning to a key that already exists replaces the earlier builder, so a later call
            // wins.
            s_Scenes["start"] = BuildStart;
            AddLoginScenes();
            AddLobbyScenes();
            AddIntroScenes();
            AddRoomScenes();
            AddLobbyPages();
            AddDownloadPrefabs();
            AddRoomPrefabs();
            AddDancePrefabs();
            AddAvatarPrefabs();
            AddPvePrefabs();
            AddChatPrefabs();
            AddFriendPrefabs();
            AddGuildPrefabs();
            AddMarriagePrefabs();
            AddShopPrefabs();
            AddCurrencyPrefabs();
            AddActivityPrefabs();
            AddAchievementPrefabs();
            AddSettingsPrefabs();
        }

        static partial void AddLoginScenes();
        static partial void AddLobbyScenes();
        static partial void AddIntroScenes();
        static partial void AddRoomScenes();
        // each job's file (CSceneTable<Job>.cs) adds its prefabs, and what it adds to a scene (AddToScene)
        static partial void AddLobbyPages();
        static partial void AddDownloadPrefabs();
        static partial void AddRoomPrefabs();
        static partial void AddDancePrefabs();
        static partial void AddAvatarPrefabs();
        static partial void AddPvePrefabs();
        static partial void AddChatPrefabs();
        static partial void AddFriendPrefabs();
        static partial void AddGuildPrefabs();
        static partial void AddMarriagePrefabs();
        static partial void AddShopPrefabs();
        static partial void AddCurrencyPrefabs();
        static partial void AddActivityPrefabs();
        static partial void AddAchievementPrefabs();
        static partial void AddSettingsPrefabs();

        /// <summary>
        /// Maps a scene name to extra builders, which run in the order AddToScene was called.
        /// </summary>
        private static Dictionary<string, List<Action>> s_SceneExtras = new Dictionary<string, List<Action>>();

        // more root objects for a scene, built after the scene's own
        private static void AddToScene(string sceneName, Action build)
        {
            List<Action> list;
            if (!s_SceneExtras.TryGetValue(sceneName, out list))
            {
                // The first extra for a scene creates its list. A scene may get extras without
                // having a builder of its own.
                s_SceneExtras[sceneName] = list = new List<Action>();
            }
            list.Add(build);
        }

        public static void Build(string sceneName)
        {
            Debug.Log("host: scene " + sceneName);
            Action build;
            if (s_Scenes.TryGetValue(sceneName, out build))
            {
                // An unknown scene name builds nothing of its own, but its extras still run. The
                // log line appears either way.
                build();
            }
            List<Action> extras;
            if (s_SceneExtras.TryGetValue(sceneName, out extras))
            {
                extras.ForEach(extra => extra());
            }
        }

        public static GameObject BuildPrefab(string path)
        {
            Func<GameObject> build;
            // An unknown path gives null rather than throwing.
            return s_Prefabs.TryGetValue(path, out build) ? build() : null;
        }

        private static GameObject NewObj(string name, GameObject parent)
        {
            GameObject obj = new GameObject(name);
            if (null != parent)
            {
                // A null parent leaves the object at the top level, which is how root objects and
                // row templates are made.
                obj.transform.parent = parent.transform;
            }
            return obj;
        }

        private static T NewWidget<T>(string name, GameObject parent) where T : Component
        {
            // Returns the component, not the object; use its gameObject to parent children under
            // it.
            return NewObj(name, parent).AddComponent<T>();
        }

        // 列表: DMListView (裁剪范围大到全部可见), 行模板是它关着的子物体
        private static DMListView NewRowList(string name, GameObject parent, GameObject row)
        {
            DMListView list = NewWidget<DMListView>(name, parent);
            // Reads a UIPanel from the new DMListView object and sets its clip range there.
            list.GetComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 100000f, 100000f);
            // The row passed in is moved under the list and switched off, so it should be a fresh
            // object built only to be the template.
            row.AddComponent<DMListViewItem>();
            row.transform.parent = list.transform;
            row.SetActive(false);
            // The template's children, and any CHostLabelLog added to it, already exist before it
            // is switched off.
            list.m_child = row.transform;
            return list;
        }

        // 按钮: 点击 (OnClick) 时把 functionName 送给 target
        private static GameObject NewButton(string name, GameObject parent, GameObject target, string functionName)
        {
            // The click goes to target, which can be a different object from the button. A typed
            // line names the button, while the handler lives on the target.
            UIButtonMessage msg = NewWidget<UIButtonMessage>(name, parent);
            msg.target = target;
            msg.functionName = functionName;
            return msg.gameObject;
        }

        // 输入框: UIInput 与它的 UILabel 子物体 "Label", 返回 UILabel
        private static UILabel NewInput(string name, GameObject parent)
        {
            GameObject input = NewObj(name, parent);
            // The label child exists before UIInput is added. The caller gets the label, but typed
            // lines must name the parent object that carries the UIInput.
            UILabel label = NewWidget<UILabel>("Label", input);
            input.AddComponent<UIInput>();
            return label;
        }

        // UI 摄像机 "UI Root (2D)/Camera" (logicRegisterUICamera 把它交给 CRoot, 并每帧推出消息框与提示)
        private static GameObject NewUICamera(GameObject uiRoot)
        {
            GameObject uiCamera = NewObj("Camera", uiRoot);
            uiCamera.AddComponent<UnityEngine.Camera>();
            uiCamera.AddComponent<logicRegisterUICamera>();
            // Returned so that pages can be parented under the camera.
            return uiCamera;
        }

        // 启动场景: 版本检查、自动更新、公告与服务器列表
        private static void BuildStart()
        {
            // The camera is built before logoState, so it already exists when logoState's scripts
            // start.
            NewUICamera(NewObj("UI Root (2D)", null));
            GameObject logo = new GameObject("logoState");
            // CAutoUpdate and CVersionWWW are linked to each other before logoState is added last.
            // m_LoginTarget is logoState's own transform.
            CAutoUpdate autoUpdate = logo.AddComponent<CAutoUpdate>();
            autoUpdate.m_LoginTarget = logo.transform;
            CVersionWWW versionWWW = logo.AddComponent<CVersionWWW>();
            versionWWW.m_AutoUpdate = autoUpdate;
            logo.AddComponent<logoState>();
        }

        static partial void AddLoginScenes()
        {
            // Registers the Login scene and the three prefabs loaded by path.
            s_Scenes["Login"] = BuildLogin;
            s_Prefabs["ui/UserGuide/UserGuide"] = BuildUserGuide;
            s_Prefabs["Prefab/WndMsgBox"] = BuildMsgBox;
            s_Prefabs["Prefab/WndMsgHint"] = BuildMsgHint;
        }

        // 登录场景: CLogin 在 "UI Root (2D)", 页面在 "UI Root (2D)/Camera/Panel" (logicLogin_main_page)
        private static void BuildLogin()
        {
            GameObject uiRoot = NewObj("UI Root (2D)", null);
            uiRoot.SetActive(false);    // 脚本的 Awake 要读字段: 先关着, 填好再开
            GameObject uiCamera = NewUICamera(uiRoot);
            GameObject panel = NewObj("Panel", uiCamera);
            logicLogin_main_page pages = panel.AddComponent<logicLogin_main_page>();
            // The effect root is a sibling of the panel under the camera, not a child of any page.
            pages.m_effectRoot = NewObj("EffectRoot", uiCamera);

            // 主页: 开始 (BtnLoginStart), 账号 (BtnLoginManager)
            GameObject main = NewObj("PageMain", panel);
            uiLoginMain loginMain = main.AddComponent<uiLoginMain>();
            // Empty arrays rather than null, so loops over them simply do nothing.
            loginMain.m_SpriteList = new UISprite[0];
            loginMain.m_FxGroup = new GameObject[0];
            loginMain.m_GroupLeft = NewObj("GroupLeft", main).transform;
            loginMain.m_GroupRight = NewObj("GroupRight", main).transform;
            loginMain.m_GroupBottom = NewObj("GroupBottom", main).transform;
            loginMain.m_LastLoginedServerName = NewWidget<UILabel>("ServerName", loginMain.m_GroupBottom.gameObject);
            loginMain.m_WaitingAnim = NewWidget<UITexture>("WaitingAnim", main);
            pages.m_pageMain = main;

            // 账号页: 账号、密码, 登录 (BtnLoginAcc), 去注册 (BtnGoRegister)
            GameObject account = NewObj("PageAccount", panel);
            uiWndLoginAcc loginAcc = account.AddComponent<uiWndLoginAcc>();
            loginAcc.m_Account = NewInput("InputAccount", account);
            loginAcc.m_Secret = NewInput("InputSecret", account);
            // The login and register buttons send to their own page's script. The switch and back
            // buttons send to the panel's page script.
            NewButton("BtnLoginAcc", account, account, "OnClickLonginAcc");
            NewButton("BtnGoRegister", account, panel, "OnReturnRegister");
            NewButton("BtnAccountBack", account, panel, "OnReturnMainPage");
            pages.m_pageAccount = account;

            // 注册页: 新账号、密码, 注册 (BtnRegisterAcc)
            GameObject register = NewObj("PageRegister", panel);
            uiWndRegisterAcc registerAcc = register.AddComponent<uiWndRegisterAcc>();
            registerAcc.m_Account = NewInput("InputRegAccount", register);
            registerAcc.m_Secret = NewInput("InputRegSecret", register);
            NewButton("BtnRegisterAcc", register, register, "OnClickRegisterAcc");
            NewButton("BtnRegisterBack", register, panel, "OnReturnLogin");
            pages.m_pageRegister = register;

            // 激活码页
            GameObject activation = NewObj("PageActivation", panel);
            activation.AddComponent<uiWndActivation>().m_ActivationCode = NewInput("InputActivationCode", activation);
            // OK and close both call the same handler on the activation page.
            NewButton("btnOK", activation, activation, "OnBtnClickProc");
            NewButton("btnClose", activation, activation, "OnBtnClickProc");
            pages.m_pageActivation = activation;

            // CLogin is added while uiRoot is still off, after the pages it refers to are linked.
            // Its two buttons sit under the main page's groups but send to the main page object.
            CLogin login = uiRoot.AddComponent<CLogin>();
            login.m_logicMainPage = pages;
            login.m_btnLoginStart = NewButton("BtnLoginStart", loginMain.m_GroupLeft.gameObject, main, "OnClickGoLoginInGame");
            login.m_btnLoginManager = NewButton("BtnLoginManager", loginMain.m_GroupRight.gameObject, main, "OnClkOpenAccPage");
            // These pages are switched off before uiRoot is switched on, so PageMain is the only
            // page active when the scripts wake.
            account.SetActive(false);
            register.SetActive(false);
            activation.SetActive(false);
            uiRoot.SetActive(true);
        }

        // 新手引导 (logoState 预加载): 点击引导 (BG) 即 OnClickGuide
        private static GameObject BuildUserGuide()
        {
            GameObject root = new GameObject("UserGuide");
            UserGuideManager guide = root.AddComponent<UserGuideManager>();
            // Clicking BG sends OnClickGuide to the guide manager on the root.
            guide.m_BG = NewButton("BG", root, root, "OnClickGuide");
            guide.m_Arrow = NewObj("Arrow", root).transform;
            guide.m_Text = NewWidget<UILabel>("Text", root);
            return root;
        }

        // 消息框: 三种按钮组, 确定 (BtnMsgOK) 与取消 (BtnMsgCancel)
        private static GameObject BuildMsgBox()
        {
            GameObject root = new GameObject("WndMsgBox");
            uiMessageBox box = root.AddComponent<uiMessageBox>();
            box.m_uiRoot = NewObj("Root", root);
            box.m_LabelTitle = NewWidget<UILabel>("Title", box.m_uiRoot);
            box.m_LabelText = NewWidget<UILabel>("Text", box.m_uiRoot);
            // Three frame parts, top, middle and bottom, all under Root.
            box.m_BoxFrame = new GameObject[] { NewObj("FrameTop", box.m_uiRoot), NewObj("Frame", box.m_uiRoot), NewObj("FrameBottom", box.m_uiRoot) };
            // m_BtnTop stays three nulls; only the bottom buttons are filled in below.
            box.m_BtnTop = new GameObject[3];
            box.m_BtnBottom = new GameObject[3];
            Transform[] wnds = new Transform[3];
            UILabel[] times = new UILabel[3];
            string[] names = { "WndConfirm", "WndConfirmCancel", "WndAcceptCancel" };
            for (int i = 0; i < 3; ++i)
            {
                GameObject wnd = NewObj(names[i], box.m_uiRoot);
                wnds[i] = wnd.transform;
                times[i] = NewWidget<UILabel>("LabelTime", wnd);
                // Each group has its own BtnMsgOK, so three objects share that name, and a typed
                // "BtnMsgOK OnClick" reaches whichever one GameObject.Find returns. The Cancel
                // buttons, in groups 1 and 2 only, are not stored on the box.
                box.m_BtnBottom[i] = NewButton("BtnMsgOK", wnd, root, "OnClkOK");
                if (0 < i)
                {
                    NewButton("BtnMsgCancel", wnd, root, "OnClkCancel");
                }
            }
            // Indexes follow the names array: 0 is confirm only, 1 is confirm with cancel, 2 is
            // accept with cancel.
            box.m_WndConfirm = wnds[0];
            box.m_WndConfirmCancel = wnds[1];
            box.m_WndAcceptCancel = wnds[2];
            box.m_LabeConfirm = times[0];
            box.m_LabeConfirmCancel = times[1];
            box.m_LabeAcceptCancel = times[2];
            return root;
        }

        // 提示条
        private static GameObject BuildMsgHint()
        {
            GameObject root = new GameObject("WndMsgHint");
            uiMessageHint hint = root.AddComponent<uiMessageHint>();
            hint.m_uiRoot = NewObj("Root", root);
            // PrintScreen reads this label through m_labelText to log the hint.
            hint.m_labelText = NewWidget<UILabel>("Text", hint.m_uiRoot);
            return root;
        }
    }
}
