// The room scenes, read off their scripts: "waitingRoom" (CWaitingRoomCtrl on LogicRoot, uiWaitingRoom on
// "UI Root (2D)/Camera/Wnd_WaitingRoom"), "marriage" (CWaitingRoomCtrl with CMarriageCtrl on LogicRoot,
// uiMarryRoom on "UI Root (2D)/Camera/Wnd_WaittingMarriage") and "stage" (CGameMain on LogicRoot, its stage
// CGameDancing on "UI Root (2D)/Camera/GameDancing", shut until the dance starts), each with "MainCamera"
// (with "Audio", where the scene's music plays) and the UI camera. The loading scene before them runs
// CLoadingWaitingRoom, CLoadingMarryRoom or CLoadingStage (added by CLoadingWatch).
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        static partial void AddRoomScenes()
        {
            // Each scene name maps to the method that builds that scene's objects.
            s_Scenes["waitingRoom"] = BuildWaitingRoom;
            s_Scenes["marriage"] = BuildMarriage;
            s_Scenes["stage"] = BuildStage;
        }

        // 房间的 LogicRoot: CWaitingRoomCtrl, 与它的主摄像机、展示摄像机 (背包与商店里看自己) 和展示位置
        private static GameObject NewRoomLogicRoot()
        {
            // NewLobbyCameras must run first, because the main camera is looked up by the name
            // "MainCamera" a few lines below.
            NewLobbyCameras();
            GameObject root = NewObj("LogicRoot", null);
            CWaitingRoomCtrl ctrl = root.AddComponent<CWaitingRoomCtrl>();
            ctrl.m_MainCamera = GameObject.Find("MainCamera").GetComponent<UnityEngine.Camera>();
            // The show camera is a child of LogicRoot and starts switched off.
            ctrl.m_ShowCamera = NewWidget<UnityEngine.Camera>("ShowCamera", root);
            ctrl.m_ShowCamera.gameObject.SetActive(false);
            ctrl.m_ShowPos = NewObj("ShowPos", root).transform;
            GameObject.Find("UI Root (2D)/Camera").AddComponent<CLobbyScreen>();   // 房间里的页面与菜单的行也打印出来
            return root;
        }

        // 带 BoxCollider 的按钮 (uiWaitingRoom 按房主与否开关它们的 collider)
        private static GameObject NewColliderButton(string name, GameObject parent, GameObject target, string functionName)
        {
            // The BoxCollider is added on top of whatever NewButton has already put on the object.
            GameObject btn = NewButton(name, parent, target, functionName);
            btn.AddComponent<BoxCollider>();
            return btn;
        }

        // 房间与婚礼共有的快捷栏: 任务、活动、背包、商店, 以及背包/商店打开时的关闭按钮
        private static GameObject NewRoomShortcuts(GameObject wnd, GameObject anchor, GameObject bagAndShop)
        {
            // All four shortcuts target wnd. The close button lives inside bagAndShop, which is
            // then hidden.
            GameObject task = NewButton("btn_Task", anchor, wnd, "OnClkToTask");
            NewButton("BtnActivity", anchor, wnd, "OnClkToActivity");
            NewButton("BtnBag", anchor, wnd, "OpenBag");
            NewButton("BtnShop", anchor, wnd, "OpenShop");
            NewButton("BtnCloseBagOrShop", bagAndShop, wnd, "CloseBagOrShop");
            bagAndShop.SetActive(false);
            // The task button is returned so the caller can hang its own children under it.
            return task;
        }

        // 等待房间: 房主设置房间、选歌、选场景、选模式并开始 (BtnStart), 其他人准备 (BtnReady); 邀请 (BtnInvite)
        private static void BuildWaitingRoom()
        {
            NewRoomLogicRoot();
            GameObject wnd = NewObj("Wnd_WaitingRoom", GameObject.Find("UI Root (2D)/Camera"));
            wnd.SetActive(false);   // uiWaitingRoom 的 Awake 与 OnEnable 就读字段: 先关着, 填好再开
            // The component is added while wnd is inactive, so its Awake and OnEnable do not run
            // until the SetActive(true) at the end.
            uiWaitingRoom room = wnd.AddComponent<uiWaitingRoom>();

            GameObject main = NewObj("MainWaitingRoom", wnd);
            room.m_uiMainWaitingRoom = main;
            room.m_RoomID = NewWidget<UILabel>("RoomID", main);
            room.m_RoomName = NewWidget<UILabel>("RoomName", main);
            room.m_RoomLocked = NewWidget<UISprite>("RoomLocked", main);
            room.m_RoomTopCard = NewWidget<UISprite>("RoomTopCard", main);
            room.m_DanceMusicLevel = NewWidget<UILabel>("DanceMusicLevel", main);
            room.m_DanceMusicName = NewWidget<UILabel>("DanceMusicName", main);
            room.m_DanceSceneName = NewWidget<UILabel>("DanceSceneName", main);
            room.m_DanceModeName = NewWidget<UILabel>("DanceModeName", main);
            // Only these four buttons get a BoxCollider. Start and Ready are plain buttons.
            room.m_BtnRoomSetting = NewColliderButton("BtnRoomSetting", main, wnd, "OnClkShowRoomSetting");
            room.m_BtnChooseMusic = NewColliderButton("BtnChooseMusic", main, wnd, "OnClkChooseMusic");
            room.m_BtnChooseScene = NewColliderButton("BtnChooseScene", main, wnd, "OnClkChooseScene");
            room.m_BtnChooseMode = NewColliderButton("BtnChooseMode", main, wnd, "OnClkChooseMode");
            room.m_BtnStart = NewButton("BtnStart", main, wnd, "OnStartDance");
            room.m_BtnReady = NewButton("BtnReady", main, wnd, "OnReadyClked");
            // DoReady and UndoReady are children of the ready button, so they move and hide with
            // it.
            room.m_DoReady = NewWidget<UISprite>("DoReady", room.m_BtnReady);
            room.m_UndoReady = NewWidget<UISprite>("UndoReady", room.m_BtnReady);
            NewButton("BtnInvite", main, wnd, "OnClkShowInvite");

            // 心动模式: 选红队 (BtnHeartRed) 或蓝队 (BtnHeartBlue)
            room.m_ModeHeartRoot = NewObj("ModeHeart", main);
            // Each heart-team button carries its own active and disactive child.
            GameObject red = NewButton("BtnHeartRed", room.m_ModeHeartRoot, wnd, "OnClkChooseHeartRed");
            room.m_ModeHeart_RedActive = NewObj("RedActive", red);
            room.m_ModeHeart_RedDisactive = NewObj("RedDisactive", red);
            GameObject blue = NewButton("BtnHeartBlue", room.m_ModeHeartRoot, wnd, "OnClkChooseHeartBlue");
            room.m_ModeHeart_BlueActive = NewObj("BlueActive", blue);
            room.m_ModeHeart_BlueDisactive = NewObj("BlueDisactive", blue);

            room.m_RoleBtnGroup = NewObj("RoleBtnGroup", wnd);
            room.m_RoleBtnGroupRight = NewObj("RoleBtnGroupRight", wnd);
            room.m_WndAnchor = NewObj("WndAnchor", wnd);
            // QuickChat starts empty here. BuildRoomChat later fills it through m_QuickChatRoot.
            room.m_QuickChatRoot = NewObj("QuickChat", wnd);
            room.m_Background = NewObj("Background", wnd).transform;
            room.m_CurrencyUI = NewObj("CurrencyUI", wnd).transform;
            NewButton("BtnRecharge", room.m_CurrencyUI.gameObject, wnd, "ShowRechargeWnd");
            NewButton("BtnExchange", room.m_CurrencyUI.gameObject, wnd, "ShowExchangeWnd");
            NewButton("BtnEnergy", room.m_CurrencyUI.gameObject, wnd, "ShowEnergyValueWnd");
            room.m_uiChatMessageList = NewObj("ChatMessageList", wnd);

            // 各设置窗口与邀请窗口 (点空白处 BGInvite 关上), 平时关着
            room.m_WndRoomSetting = NewObj("WndRoomSetting", wnd);
            room.m_WndChooseMusic = NewObj("WndChooseMusic", wnd);
            room.m_WndChooseScene = NewObj("WndChooseScene", wnd);
            room.m_WndChooseMode = NewObj("WndChooseMode", wnd);
            room.m_WndInvite = NewObj("WndInvite", wnd);
            room.m_BGInvite = NewButton("BGInvite", wnd, wnd, "OnClkHideInvite");
            // Both calls run on the still-inactive window and need the setting windows,
            // m_WndInvite and m_BGInvite assigned above.
            room.HideSettings();
            room.OnClkHideInvite();

            // 快捷栏 (Awake 找 "ShortcutMenu/anchorRight/btn_Task/taskRoot/taskShow": 有任务完成时亮)
            room.m_uiShortCut = NewObj("ShortcutMenu", wnd);
            GameObject anchor = NewObj("anchorRight", room.m_uiShortCut);
            room.m_uiBagAndShop = NewObj("BagAndShop", wnd);
            // This builds ShortcutMenu/anchorRight/btn_Task/taskRoot/taskShow, which is the path
            // the comment above says Awake looks for.
            NewObj("taskShow", NewObj("taskRoot", NewRoomShortcuts(wnd, anchor, room.m_uiBagAndShop)));
            // Turning the window on now runs uiWaitingRoom's Awake and OnEnable with every field
            // already set.
            wnd.SetActive(true);
        }

        // 婚礼房间: 新人开始婚礼 (BtnStartMarry)、送糖 (BtnShowCandy, 窗口 WndGiveCandy)、邀请; 宾客祝福 (BtnBless); 离开 (BtnQuitMarry)
        private static void BuildMarriage()
        {
            GameObject root = NewRoomLogicRoot();
            GameObject uiCamera = GameObject.Find("UI Root (2D)/Camera");
            // The marriage LogicRoot carries CMarriageCtrl next to the CWaitingRoomCtrl that
            // NewRoomLogicRoot added.
            CMarriageCtrl marriage = root.AddComponent<CMarriageCtrl>();
            // The story board is a child of LogicRoot and starts hidden.
            marriage.StoryBoard = NewObj("StoryBoard", root);
            marriage.StoryBoard.SetActive(false);
            marriage.CameraUI = uiCamera;
            // This find succeeds because NewRoomLogicRoot has already called NewLobbyCameras.
            marriage.Camera3D = GameObject.Find("MainCamera");

            GameObject wnd = NewObj("Wnd_WaittingMarriage", uiCamera);
            uiMarryRoom room = wnd.AddComponent<uiMarryRoom>();
            // The marriage window keeps a link back to the LogicRoot that carries both
            // controllers.
            room.mLogicRoot = root.transform;

            GameObject main = NewObj("MainMarryRoom", wnd);
            room.m_uiMainMarryRoom = main;
            room.mLabelRoomId = NewWidget<UILabel>("RoomId", main);
            room.mLabelName1 = NewWidget<UILabel>("Name1", main);
            room.mLabelName2 = NewWidget<UILabel>("Name2", main);
            room.mLabelLookNum = NewWidget<UILabel>("LookNum", main);
            // The start, bless, candy and invite buttons are stored on uiMarryRoom. The quit
            // button is not stored; it only calls OnClick on wnd.
            room.mStart = NewButton("BtnStartMarry", main, wnd, "OnStartMarry");
            room.mBless = NewButton("BtnBless", main, wnd, "OnBless");
            room.mCandy = NewButton("BtnShowCandy", main, wnd, "OnClickShowCandy");
            room.mInvite = NewButton("BtnInvite", main, wnd, "OnClkShowInvite");
            NewButton("BtnQuitMarry", main, wnd, "OnClick");
            room.m_uiChatMessageList = NewObj("ChatMessageList", wnd);

            // 送糖窗口: 加 (BtnCandyAdd)、减 (BtnCandyDel)、最多 (BtnCandyMax)、送出 (BtnGiveCandy)、关闭 (BtnCloseGive)
            room.mGiveCandy = NewObj("WndGiveCandy", wnd);
            // The candy window's icon and labels are direct children of WndGiveCandy.
            room.mTexture = NewWidget<UITexture>("Icon", room.mGiveCandy);
            room.mLabelName = NewWidget<UILabel>("Name", room.mGiveCandy);
            room.mLabelDes = NewWidget<UILabel>("Desc", room.mGiveCandy);
            room.mLabelNum = NewWidget<UILabel>("Num", room.mGiveCandy);
            room.mLabelGiveNum = NewWidget<UILabel>("GiveNum", room.mGiveCandy);
            // All five candy buttons target wnd, not the candy window.
            NewButton("BtnCandyAdd", room.mGiveCandy, wnd, "OnAdd");
            NewButton("BtnCandyDel", room.mGiveCandy, wnd, "OnDel");
            NewButton("BtnCandyMax", room.mGiveCandy, wnd, "OnMax");
            NewButton("BtnGiveCandy", room.mGiveCandy, wnd, "OnClickGiveCandy");
            NewButton("BtnCloseGive", room.mGiveCandy, wnd, "OnCloseGive");
            room.mGiveCandy.SetActive(false);

            room.m_WndInvite = NewObj("WndInvite", wnd);
            room.m_BGInvite = NewButton("BGInvite", wnd, wnd, "OnClkHideInvite");
            // The invite window is hidden through the room's own handler once m_WndInvite and
            // m_BGInvite are set.
            room.OnClkHideInvite();

            // 快捷栏: 背包与商店在 "ShortcutMenu/anchorTR" (Start 找它; 宾客看不到)
            room.m_uiShortCut = NewObj("ShortcutMenu", wnd);
            room.m_uiBagAndShop = NewObj("BagAndShop", wnd);
            // The marriage room puts its shortcuts under anchorTR, not anchorRight, and ignores
            // the returned task button.
            NewRoomShortcuts(wnd, NewObj("anchorTR", room.m_uiShortCut), room.m_uiBagAndShop);
        }

        // 连击数字: 静态字 comboStatic 与三位 combo0..combo2
        private static Transform NewComboLevel(string name, Transform parent)
        {
            GameObject level = NewObj(name, parent.gameObject);
            // Four sprites make up one combo level: the static word and three digits.
            NewWidget<UISprite>("comboStatic", level);
            NewWidget<UISprite>("combo0", level);
            NewWidget<UISprite>("combo1", level);
            NewWidget<UISprite>("combo2", level);
            return level.transform;
        }

        // 舞台: CGameMain 在 LogicRoot; 跳舞界面 GameDancing (CGameDancing) 是它的 m_GameStage, 跳舞开始时才打开
        private static void BuildStage()
        {
            // Here NewLobbyCameras' return value is used as the UI camera that the dance screen
            // hangs under.
            GameObject uiCamera = NewLobbyCameras();
            GameObject dancing = NewObj("GameDancing", uiCamera);
            // The dance screen is switched off before CGameDancing is added, so the component's
            // Awake is held back until the stage is shown.
            dancing.SetActive(false);
            CGameDancing ui = dancing.AddComponent<CGameDancing>();
            ui.m_ModeNormal = NewObj("ModeNormal", dancing);
            ui.m_ModeHeart = NewObj("ModeHeart", dancing);
            ui.m_ModeScore = NewObj("ModeScore", dancing);
            ui.m_rootCrown = NewObj("Crown", dancing);
            ui.m_rootTime = NewObj("MusicTime", dancing);
            ui.m_musicTime = NewWidget<UILabel>("Label", ui.m_rootTime);
            ui.m_rootSection = NewObj("Section", dancing);
            ui.m_CurSection = NewWidget<UISprite>("CurSection", ui.m_rootSection);
            ui.m_MaxSection = NewWidget<UISprite>("MaxSection", ui.m_rootSection);
            ui.m_SectionStep = NewWidget<UISprite>("SectionStep", dancing);
            GameObject score = NewObj("Score", dancing);
            ui.m_MyScore = NewWidget<UISprite>("Sprite0", score);
            // The score root array has one entry, the Score object whose Sprite0 is m_MyScore.
            ui.m_ScoreRoot = new Transform[] { score.transform };
            ui.m_ComboRoot = NewObj("Combo", dancing).transform;
            // Three combo levels, ComboLevel0 to ComboLevel2, all under Combo.
            ui.m_ComboLevel0 = NewComboLevel("ComboLevel0", ui.m_ComboRoot);
            ui.m_ComboLevel1 = NewComboLevel("ComboLevel1", ui.m_ComboRoot);
            ui.m_ComboLevel2 = NewComboLevel("ComboLevel2", ui.m_ComboRoot);
            ui.m_ComboRateRoot = NewObj("ComboRate", dancing).transform;
            ui.m_ComboRate0 = NewWidget<UISprite>("Rate0", ui.m_ComboRateRoot.gameObject);
            ui.m_ComboRate1 = NewWidget<UISprite>("Rate1", ui.m_ComboRateRoot.gameObject);
            ui.m_ShowTime = NewObj("ShowTime", dancing).transform;

            // The stage's LogicRoot carries CGameMain only, not CWaitingRoomCtrl.
            CGameMain game = NewObj("LogicRoot", null).AddComponent<CGameMain>();
            game.m_GameStage = dancing;
            // The male and female item lists start as empty arrays rather than null.
            game.m_MaleItems = new int[0];
            game.m_FemaleItems = new int[0];
        }
    }
}
