// The lobby's own pages, read off their scripts and made by CDelayBindWndCtrl from their rows in
// text/uiPageCfg: the main page (ScenePersonalWndGameStart, its buttons sending the lobby's handlers of
// ScenePersonalBtnCallBack to the UI camera through UICameraBtnMsg), the waiting sign, the effect root, the
// avatar's background, the activity bills (uiActivityBillList) and the player menu (uiMonoMenu with its two
// lists of uiMonoMenuItem rows). The lobby's UI camera also gets MessageReminder (the reminders' tick).
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// Each key is a resource path and maps to a function that builds that object in code. The
        /// lobby's page manager then gets these objects from the builders instead of loading
        /// assets.
        /// </summary>
        static partial void AddLobbyPages()
        {
            s_Prefabs["ui/personal/Wnd_GameStart"] = BuildGameStart;
            s_Prefabs["ui/personal/Wnd_Waiting"] = BuildWaiting;
            // The effect root is only an empty, named object, so a lambda is enough.
            s_Prefabs["ui/personal/Wnd_PersonalEffect"] = () => new GameObject("Wnd_PersonalEffect");
            // The avatar background is a bare UITexture with no parent. Its GameObject is returned
            // because every builder in the table returns a GameObject.
            s_Prefabs["ui/personal/avatar/Wnd_AvatarBG"] = () => NewWidget<UITexture>("Wnd_AvatarBG", null).gameObject;
            s_Prefabs["ui/spread/Wnd_ActivityBill"] = BuildActivityBill;
            s_Prefabs["ui/personal/Wnd_Menu"] = BuildMenu;
            // AddLobbyButtons looks up objects by the paths BuildPersonal creates, so it is tied
            // to the "Personal" scene and not run on its own.
            AddToScene("Personal", AddLobbyButtons);
        }

        // 发给 UI 摄像机 (ScenePersonalBtnCallBack) 的按钮
        private static GameObject NewCameraButton(string name, GameObject parent, string functionName)
        {
            // Unlike NewButton, no target is passed. UICameraBtnMsg carries only the handler name,
            // which ends up with ScenePersonalBtnCallBack on the UI camera.
            GameObject btn = NewObj(name, parent);
            btn.AddComponent<UICameraBtnMsg>().functionName = functionName;
            return btn;
        }

        // 顶栏 (WndTopShared): 充值、兑换、体力; 聊天按钮; UI 摄像机上的提醒 (MessageReminder)
        private static void AddLobbyButtons()
        {
            // These paths must match the names from NewLobbyCameras and BuildPersonal exactly. If
            // one differs, GameObject.Find returns null and the calls below fail.
            GameObject uiCamera = GameObject.Find("UI Root (2D)/Camera");
            GameObject top = GameObject.Find("UI Root (2D)/Camera/WndTopShared");
            NewCameraButton("BtnRecharge", top, "ShowRechargeWnd");
            NewCameraButton("BtnExchange", top, "ShowExchangeWnd");
            NewCameraButton("BtnEnergy", top, "ShowEnergyValueWnd");
            // BuildPersonal made BtnOpenChat as a plain object, so its message component is
            // attached here.
            GameObject.Find("UI Root (2D)/Camera/BtnOpenChat").AddComponent<UICameraBtnMsg>().functionName = "OnClkToChatPage";
            // The type is found by name in the assembly holding ScenePersonalMainPage.
            // Assembly.GetType needs the full type name, so this only matches a MessageReminder
            // outside any namespace.
            uiCamera.AddComponent(typeof(ScenePersonalMainPage).Assembly.GetType("MessageReminder"));
            // CLobbyScreen sits on the UI camera because its Update reads the camera's own
            // children, which are the lobby pages.
            uiCamera.AddComponent<CLobbyScreen>();
        }

        // 大厅主页面: 头像、名字、等级、时尚; 转动角色 (Btn_ClikRole); 开始 (BtnStartGame);
        // 上排图标 (签到、在线奖励、每日充值、完整下载、首充、领体力), 右侧菜单 (Menu, BtnMenu 收起/展开)
        private static GameObject BuildGameStart()
        {
            GameObject root = new GameObject("Wnd_GameStart");
            ScenePersonalWndGameStart page = root.AddComponent<ScenePersonalWndGameStart>();
            page.m_Head = NewWidget<UITexture>("Head", root);
            page.m_LabelName = NewWidget<UILabel>("LabelName", root);
            page.m_Level = NewWidget<UILabel>("LabelLevel", root);
            page.m_Fashion = NewWidget<UILabel>("LabelFashion", root);
            GameObject clkRole = NewObj("Btn_ClikRole", root);
            clkRole.AddComponent<BoxCollider>();
            clkRole.AddComponent<ScenePersonalClkRole>();
            // NewCameraButton returns the GameObject, which is what m_BtnStartGame holds.
            page.m_BtnStartGame = NewCameraButton("BtnStartGame", root, "OnClkBeginGame");
            page.m_PlayModeRoot = NewObj("PlayModeRoot", root);
            // BtnMenu goes through NewButton with root as target, so AutoShowMenu reaches
            // ScenePersonalWndGameStart on this page, not the camera.
            NewButton("BtnMenu", root, root, "AutoShowMenu");
            NewCameraButton("BtnNextMusic", root, "OnClkNextMusic");
            NewCameraButton("BtnPauseMusic", root, "OnClkPauseMusic");
            NewCameraButton("BtnMyCard", root, "OnClkMyCard");

            GameObject icons = NewObj("TopIcons", root);
            // Each row pairs a button name (column 0) with the handler it sends (column 1). The
            // row order fixes which page field each button fills below.
            string[,] top = { { "BtnSignIn", "OnClkToSignIn" }, { "BtnOnlineAward", "OnClkOnlineReward" }, { "BtnDayRecharge", "OnClkDayRecharge" },
                { "BtnFullDown", "OnClkFullDown" }, { "BtnFstRecharge", "OnClkFirstRecharge" }, { "BtnGetEnergy", "OnClkGetEnergy" } };
            Transform[] topBtns = new Transform[6];
            for (int i = 0; i < 6; ++i)
            {
                topBtns[i] = NewCameraButton(top[i, 0], icons, top[i, 1]).transform;
                // The icons run right to left at y = 280: i = 0 sits at x = 400, and i = 5 at x =
                // 400 - 80·5 = 0.
                topBtns[i].localPosition = new Vector3(400f - 80f * i, 280f, 0f);
            }
            // These indices follow the row order of top: 3 is BtnFullDown and 5 is BtnGetEnergy,
            // which the next lines rely on.
            page.m_BtnSignIn = topBtns[0];
            page.m_BtnOnlineAward = topBtns[1];
            page.m_BtnDayRechargeAward = topBtns[2];
            page.m_BtnFullDown = topBtns[3];
            page.m_BtnFstRechargeAward = topBtns[4];
            page.m_BtnGetEnergy = topBtns[5];
            page.m_EffectFullDownBtn = NewObj("EffectFullDown", topBtns[3].gameObject);
            // The energy button's timer label sits one level down, under a child named "root".
            NewWidget<UILabel>("Label_time", NewObj("root", topBtns[5].gameObject));
            // Of the six icons, only sign-in (0) and full download (3) start visible.
            topBtns[1].gameObject.SetActive(false);     // 活动列表到了才显示
            topBtns[2].gameObject.SetActive(false);
            topBtns[4].gameObject.SetActive(false);
            topBtns[5].gameObject.SetActive(false);

            GameObject menu = NewObj("Menu", root);
            page.m_MenuWnd = menu.transform;
            string[,] right = { { "BtnMember", "OnClkMember" }, { "BtnTask", "OnClkToTask" }, { "BtnActivity", "OnClkToActivity" },
                { "BtnLottery", "OnClkToLottery" }, { "BtnVip", "OnClkToVIP" }, { "BtnWish", "OnClkToWish" } };
            Transform[] rightBtns = new Transform[6];
            for (int i = 0; i < 6; ++i)
            {
                rightBtns[i] = NewCameraButton(right[i, 0], menu, right[i, 1]).transform;
                // The right column is fixed at x = 440 and steps down 70 per button: y = 200 for i
                // = 0 and -150 for i = 5.
                rightBtns[i].localPosition = new Vector3(440f, 200f - 70f * i, 0f);
            }
            page.m_BtnMember = rightBtns[0];
            page.m_BtnTask = rightBtns[1];
            page.m_BtnActivity = rightBtns[2];
            page.m_BtnLottery = rightBtns[3];
            page.m_BtnVip = rightBtns[4];
            page.m_BtnWish = rightBtns[5];
            // The task count label hangs under TaskRoot, which is a child of the task button.
            page.m_TaskRoot = NewObj("TaskRoot", rightBtns[1].gameObject);
            NewWidget<UILabel>("LabelCount", page.m_TaskRoot);
            string[,] more = { { "BtnShop", "OnClkToShop" }, { "BtnPackage", "OnClkToMyPackage" }, { "BtnFriends", "OnClkToFriends" },
                { "BtnMessage", "OnClkToMessage" }, { "BtnSystemSet", "OnClkToSystemSet" }, { "BtnTopList", "OnClkToTopList" },
                { "BtnGuild", "OnClkToGuild" }, { "BtnContriShop", "OnClkToContriShop" }, { "BtnMarry", "OnClkToMarry" },
                { "BtnWorkShop", "OnClkToWorkShop" }, { "BtnCreateRoom", "OnClkToCreateRoom" }, { "BtnAchievement", "OnClkToAchievement" } };
            // GetLength(0) counts the pairs, here 12. The last button lands at y = 280 - 50·11 =
            // -270. None of these buttons is stored on the page; they act only through their
            // messages.
            for (int i = 0; i < more.GetLength(0); ++i)
            {
                NewCameraButton(more[i, 0], menu, more[i, 1]).transform.localPosition = new Vector3(360f, 280f - 50f * i, 0f);
            }

            // 新手引导: 主页面建好时检查第 2 步与第 1 步 (text/userguide; 后查的先显示)
            root.AddComponent<UserGuideCheckStep>().ID = "2,1;1,1";
            return root;
        }

        // 等待中 (页面还没建好时 ChangePage 显示它)
        private static GameObject BuildWaiting()
        {
            GameObject root = new GameObject("Wnd_Waiting");
            // uiWndWaiting only needs its one label filled in.
            root.AddComponent<uiWndWaiting>().m_TextWait = NewWidget<UILabel>("LabelWait", root);
            return root;
        }

        // 活动海报: 两张轮换的海报, 页码, 关闭 (BtnBillClose)
        private static GameObject BuildActivityBill()
        {
            GameObject root = new GameObject("Wnd_ActivityBill");
            uiActivityBillList bill = root.AddComponent<uiActivityBillList>();
            bill.m_billIndex = NewWidget<UILabel>("LabelIndex", root);
            bill.m_Texture0 = NewWidget<uiActivityBilCell>("Bill0", root);
            // Each bill cell gets its own child texture, which uiActivityBilCell draws through
            // m_bill_texture.
            bill.m_Texture0.m_bill_texture = NewWidget<UITexture>("Texture", bill.m_Texture0.gameObject);
            bill.m_Texture1 = NewWidget<uiActivityBilCell>("Bill1", root);
            bill.m_Texture1.m_bill_texture = NewWidget<UITexture>("Texture", bill.m_Texture1.gameObject);
            // The close button targets root, so OnClose reaches uiActivityBillList.
            NewButton("BtnBillClose", root, root, "OnClose");
            return root;
        }

        // 玩家菜单: 第一层与第二层 (互动) 两个列表, 每行一个 uiMonoMenuItem (点击即 OnClickItem);
        // 行在 "Wnd_Menu/List<n>/Controler/item<i>"; 点空白处 (MenuMask) 收起
        private static GameObject BuildMenu()
        {
            GameObject root = new GameObject("Wnd_Menu");
            uiMonoMenu menu = root.AddComponent<uiMonoMenu>();
            menu.m_MenuBG = new Transform[2];
            // Both arrays have two slots: index 0 is the first-level list and 1 the second-level
            // list.
            menu.m_MenuList = new DMListView[2];
            for (int i = 0; i < 2; ++i)
            {
                menu.m_MenuBG[i] = NewObj("BG" + i, root).transform;
                UIPanel panel = NewWidget<UIPanel>("List" + i, root);
                // An NGUI clip range is centre x, centre y, width, height. Here that is a 200 by
                // 800 area centred on the panel.
                panel.clipRange = new Vector4(0f, 0f, 200f, 800f);
                DMListView list = panel.gameObject.AddComponent<DMListView>();
                list.m_Type = DMListView.Type.Vertical;
                GameObject row = new GameObject("Row");     // 行的模板, 在页面之外 (DMListView 复制它)
                row.AddComponent<DMListViewItem>();
                uiMonoMenuItem item = row.AddComponent<uiMonoMenuItem>();
                item.m_ItemIcon = NewWidget<UISprite>("Icon", row);
                item.m_ItemDesc = NewWidget<UILabel>("Desc", row);
                // With no target set, NGUI's UIButtonMessage sends to its own object, so
                // OnClickItem reaches the row's uiMonoMenuItem.
                row.AddComponent<UIButtonMessage>().functionName = "OnClickItem";
                // The list keeps this template and copies it for each row.
                list.m_child = row.transform;
                menu.m_MenuList[i] = list;
            }
            // The full-window MenuMask sends OnHideMenu to uiMonoMenu; its transform is kept as
            // m_BoxColider.
            menu.m_BoxColider = NewButton("MenuMask", root, root, "OnHideMenu").transform;
            menu.m_SecondListPannel = NewObj("SecondList", root).transform;
            menu.m_arrowTop = NewObj("ArrowTop", root);
            menu.m_arrowBottom = NewObj("ArrowBottom", root);
            menu.m_arrowTop_se = NewObj("ArrowTopSe", root);
            menu.m_arrowBottom_se = NewObj("ArrowBottomSe", root);
            return root;
        }
    }

    // 没有画面: 大厅里显示着的页面、引导的提示、红点、菜单的行与音乐一有变化就打印出来
    public class CLobbyScreen : MonoBehaviour
    {
        /// <summary>
        /// There are five slots, one per Show index 0 to 4. Each holds the last text logged, so a
        /// line is printed only when it changes.
        /// </summary>
        private string[] m_Shown = new string[5];

        /// <summary>
        /// All five strings are rebuilt every frame, but Show keeps the log quiet unless something
        /// differs.
        /// </summary>
        void Update()
        {
            string pages = string.Empty, signs = string.Empty, menu = string.Empty;
            // Only direct children of the camera count. A child is listed if it is active itself
            // and its name starts with "Wnd_", for example " Wnd_GameStart Wnd_Menu".
            for (int i = 0; i < transform.childCount; ++i)
            {
                GameObject wnd = transform.GetChild(i).gameObject;
                pages += (wnd.activeSelf && wnd.name.StartsWith("Wnd_")) ? " " + wnd.name : string.Empty;
            }
            // GetComponentsInChildren skips inactive objects by default and includes this object
            // itself. Hidden red dots and menu rows are therefore not reported.
            foreach (Transform t in GetComponentsInChildren<Transform>())
            {
                uiMonoMenuItem item = t.GetComponent<uiMonoMenuItem>();
                // A red dot is reported by the path of the sibling nearest to it, not by its own
                // name.
                signs += "NewMessageSign" == t.name ? " " + Path(Nearest(t)) : string.Empty;
                menu += null != item ? " " + Path(t) + " (" + item.m_ItemDesc.text + ")" : string.Empty;
            }
            UserGuideManager guide = UserGuideManager.Instance;
            GameObject audioObj = GameObject.Find("MainCamera/Audio");
            AudioSource audio = null != audioObj ? audioObj.GetComponent<AudioSource>() : null;
            Show(0, "pages" + pages);
            Show(1, null != guide && guide.m_BG.activeSelf ? "guide: " + guide.m_Text.text + " (BG OnClick)" : "guide: none");
            Show(2, "reminders" + (signs.Length > 0 ? signs : " none"));
            Show(3, "menu" + (menu.Length > 0 ? menu : " none"));
            // The music line needs the audio source, its clip and ScenePersonalBtnCallBack on this
            // object, because Song reads that component.
            Show(4, null != audio && null != audio.clip && null != GetComponent<ScenePersonalBtnCallBack>() ? "music " + Song() + (audio.isPlaying ? " playing" : " paused") : "music none");
        }

        // 大厅正放的歌 (ScenePersonalBtnCallBack 的 m_PlayIndex): 编号与歌名
        private string Song()
        {
            // The field is private, so it is read by reflection with NonPublic | Instance. The
            // (int) cast unboxes and works only if the field really is an int.
            int index = (int)typeof(ScenePersonalBtnCallBack).GetField("m_PlayIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GetComponent<ScenePersonalBtnCallBack>());
            // Two steps: play index to music ID, then music ID to its description for the name.
            int id = ZaldaDor.Framework.CMusicManager.GetInstance().GetMusicIDByIndex(index);
            return id + " \"" + ZaldaDor.Framework.CMusicManager.GetInstance().GetMusicDescription(id)._MusicName + "\"";
        }

        private void Show(int index, string text)
        {
            // Slots start as null, so the first call for each index always logs.
            if (m_Shown[index] != text)
            {
                m_Shown[index] = text;
                Debug.Log("screen: " + text);
            }
        }

        // 红点挂在目标旁边 (同一父物体下): 离它最近的那个就是目标
        private Transform Nearest(Transform sign)
        {
            // Starting with the parent marks that nothing is found yet. If the sign has no sibling
            // with another name, the parent itself is returned.
            Transform best = sign.parent;
            for (int i = 0; i < sign.parent.childCount; ++i)
            {
                Transform t = sign.parent.GetChild(i);
                // Siblings named like the sign are skipped. For a sign at (50,0): A at (0,0) is
                // taken first at distance 50. Then B at (45,10), about 11.2 away, replaces it.
                if (t.name != sign.name && (best == sign.parent || Vector3.Distance(t.localPosition, sign.localPosition) < Vector3.Distance(best.localPosition, sign.localPosition)))
                {
                    best = t;
                }
            }
            return best;
        }

        private string Path(Transform t)
        {
            // The recursion stops at a direct child of this object, so t must lie below it. The
            // result is a path like "Wnd_Menu/List0/Controler/item0".
            return t.parent == transform ? t.name : Path(t.parent) + "/" + t.name;
        }
    }
}
