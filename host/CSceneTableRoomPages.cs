// The rooms' windows, read off their scripts: the lobby's dance hall page (page 17, "Prefab/Wnd_DanceHall":
// ScenePersonalDanceHall with its room list, room detail, password, search and create windows) and the
// waiting room's sub-windows (room setting, songs, scenes, modes, invite, chat, ready items, count-down).
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        static partial void AddRoomPrefabs()
        {
            // Each builder is registered under its resource path. The four WaitingRoom keys are
            // the same template paths that BuildSongList, BuildInvite and BuildRoomChat later pass
            // to NewListView.
            s_Prefabs["Prefab/Wnd_DanceHall"] = BuildDanceHall;
            s_Prefabs["Prefab/WaitingRoom/SongRow"] = BuildSongRow;
            s_Prefabs["Prefab/WaitingRoom/InviteItem"] = BuildInviteItem;
            s_Prefabs["Prefab/WaitingRoom/MsgCell"] = BuildMsgCell;
            s_Prefabs["Prefab/WaitingRoom/ChatCell"] = BuildChatCell;
            // BuildWaitingRoomWindows does not create the waiting room window. It looks up
            // Wnd_WaitingRoom and its uiWaitingRoom under the UI camera, so it must run after
            // BuildWaitingRoom has made them.
            AddToScene("waitingRoom", BuildWaitingRoomWindows);
        }

        // 有名字的子物体, 各带一个子物体 (如 "waiting"/"ingame"/"full")
        private static Transform NewGroup(string name, GameObject parent, params string[] children)
        {
            // The group and each named child are created empty. Callers store only the group's
            // transform and rely on the child names, such as "waiting" or "lv3", being found under
            // it later.
            GameObject group = NewObj(name, parent);
            foreach (string child in children)
            {
                NewObj(child, group);
            }
            return group.transform;
        }

        // 房间格子: 点它 (OnClick) 看房间详情
        private static uiRoomCell NewRoomCell(string name, GameObject row)
        {
            // The cell's button passes null as its target, unlike the hall's own buttons below,
            // which pass wnd.
            GameObject obj = NewButton(name, row, null, "OnRoomDetail");
            uiRoomCell cell = obj.AddComponent<uiRoomCell>();
            // Every visible part of the cell hangs under "Root", and that root is what m_uiRoot
            // exposes.
            GameObject root = NewObj("Root", obj);
            cell.m_uiRoot = root.transform;
            // Four member slots are made, Member0 to Member3. Each slot has man, female and empty
            // children.
            cell.m_uiMemberState = new Transform[4];
            for (int i = 0; i < 4; ++i)
            {
                cell.m_uiMemberState[i] = NewGroup("Member" + i, root, "man", "female", "empty");
            }
            cell.m_uiLock = NewObj("Lock", root).transform;
            // Nine level children, lv1 to lv9, one per song level.
            cell.m_uiSongLv = NewGroup("SongLv", root, "lv1", "lv2", "lv3", "lv4", "lv5", "lv6", "lv7", "lv8", "lv9");
            cell.m_uiRoomState = NewGroup("State", root, "waiting", "ingame", "full");
            cell.m_uiTop = NewObj("Top", root).transform;
            cell.m_uiRoomName = NewWidget<UILabel>("Name", root);
            cell.m_uiRoomNumber = NewWidget<ImageNumberSet>("Number", root);
            // The number widget is given an empty digit array rather than being left null.
            cell.m_uiRoomNumber.m_uiNumberArr = new ImageNumber[0];
            cell.m_uiRoomModel = NewWidget<UILabel>("Mode", root);
            return cell;
        }

        // 舞厅: 房间列表 (4 行, 第 2、3 行是本页 6 个房间: item1/Room0 .. item2/Room2), 新手房与普通房两页,
        // 建房 (BtnCreateRoom), 快速进入 (BtnQuickJoin), 按号找房 (BtnSearchRoom), 只看有空位 (BtnShowFree)
        private static GameObject BuildDanceHall()
        {
            GameObject wnd = new GameObject("Wnd_DanceHall");
            ScenePersonalDanceHall hall = wnd.AddComponent<ScenePersonalDanceHall>();
            hall.m_uiRoomListWnd = NewObj("RoomList", wnd).transform;
            // The list view sits under RoomList, so it is part of the window stored in
            // m_uiRoomListWnd.
            GameObject listObj = NewObj("ListView", hall.m_uiRoomListWnd.gameObject);
            hall.m_uiRoomListView = listObj.AddComponent<DMListView>();
            // NGUI reads clipRange as centre x, centre y, width, height. This clips to a 960 by
            // 1000 area centred at (0, -200), which is x from -480 to 480 and y from -700 to 300.
            // The line needs a UIPanel already on listObj; GetComponent does not add one.
            listObj.GetComponent<UIPanel>().clipRange = new Vector4(0f, -200f, 960f, 1000f);
            GameObject row = NewObj("RowTemplate", listObj);
            row.AddComponent<DMListViewItem>();
            uiRoomRow roomRow = row.AddComponent<uiRoomRow>();
            // Each row holds three room cells in fixed order Room0, Room1, Room2. Two rows
            // therefore show the six rooms of a page.
            roomRow.m_uiRoomCells = new uiRoomCell[] { NewRoomCell("Room0", row), NewRoomCell("Room1", row), NewRoomCell("Room2", row) };
            // The list uses this row as the template it copies; the row is not loaded from
            // resources.
            hall.m_uiRoomListView.m_child = row.transform;

            // The four hall buttons target wnd, so their handler names are looked up on the object
            // that carries ScenePersonalDanceHall.
            NewButton("BtnCreateRoom", wnd, wnd, "OnCreateRoom");
            NewButton("BtnQuickJoin", wnd, wnd, "OnQuickJoin");
            NewButton("BtnSearchRoom", wnd, wnd, "OnSearchRoom");
            NewButton("BtnShowFree", wnd, wnd, "OnShowFree");
            hall.m_uiSearchCond = NewObj("SearchCond", wnd).transform;

            // 新手房 (BtnNewPlayerRooms) 与普通房 (BtnCommonRooms)
            GameObject pages = NewObj("PageGroup", wnd);
            hall.m_uiPageGroup = pages.AddComponent<ItemPageGroup>();
            // m_pageMax is 2, matching the two buttons below. The three arrays are parallel: index
            // 0 is the new-player page and index 1 the common page.
            hall.m_uiPageGroup.m_pageMax = 2;
            hall.m_uiPageGroup.m_btnGroup = new GameObject[] { NewButton("BtnNewPlayerRooms", pages, pages, "OnClickPage"), NewButton("BtnCommonRooms", pages, pages, "OnClickPage") };
            // Each page button gets its own Active and Disactive child, both indexed the same way
            // as m_btnGroup.
            hall.m_uiPageGroup.m_btnActive = new GameObject[] { NewObj("Active", hall.m_uiPageGroup.m_btnGroup[0]), NewObj("Active", hall.m_uiPageGroup.m_btnGroup[1]) };
            hall.m_uiPageGroup.m_btnDisactive = new GameObject[] { NewObj("Disactive", hall.m_uiPageGroup.m_btnGroup[0]), NewObj("Disactive", hall.m_uiPageGroup.m_btnGroup[1]) };

            // 输入房间密码: InputRoomPwd, 确定 BtnPwdOK
            GameObject check = NewObj("PassWordCheck", wnd);
            uiPassWordCheck pwdCheck = check.AddComponent<uiPassWordCheck>();
            NewInput("InputRoomPwd", check);
            // Transform.Find with a plain name only searches direct children, so this depends on
            // NewInput putting InputRoomPwd directly under check.
            pwdCheck.m_uiPassWord = check.transform.Find("InputRoomPwd").GetComponent<UIInput>();
            NewButton("BtnPwdOK", check, check, "OnConfirm");
            // Both password buttons target check itself, so OnConfirm and OnClose are resolved on
            // the uiPassWordCheck object.
            NewButton("BtnPwdClose", check, check, "OnClose");
            hall.m_uiCheckWnd = check.transform;

            // 房间详情: 加入 (BtnDetailJoin), 关闭 (BtnDetailCancel)
            GameObject detailObj = NewObj("RoomDetail", wnd);
            uiRoomDetail detail = detailObj.AddComponent<uiRoomDetail>();
            detail.m_uiRoomType = NewWidget<UILabel>("Type", detailObj);
            detail.m_uiRoomName = NewWidget<UILabel>("Name", detailObj);
            detail.m_uiRoomNumber = NewWidget<UILabel>("Number", detailObj);
            detail.m_uiRoomState = NewWidget<UILabel>("State", detailObj);
            detail.m_uiMusicName = NewWidget<UILabel>("Music", detailObj);
            detail.m_uiMemberCount = NewWidget<UILabel>("MemberCount", detailObj);
            // Four member rows, Member0 to Member3. Each gets lv, name and vip children, and only
            // the row transforms are stored.
            detail.m_uiMembersInfo = new Transform[4];
            for (int i = 0; i < 4; ++i)
            {
                GameObject member = NewObj("Member" + i, detailObj);
                NewWidget<UILabel>("lv", member);
                NewWidget<UILabel>("name", member);
                NewWidget<UISprite>("vip", member);
                detail.m_uiMembersInfo[i] = member.transform;
            }
            // The detail window holds the same uiPassWordCheck built above, so the password window
            // has to be built before this line.
            detail.m_uiPwdInput = pwdCheck;
            NewButton("BtnDetailJoin", detailObj, detailObj, "OnConfirm");
            NewButton("BtnDetailCancel", detailObj, detailObj, "OnCancel");
            hall.m_uiDetailWnd = detail;

            // 按号找房: InputRoomId, 确定 BtnSearchOK
            GameObject search = NewObj("SearchRoom", wnd);
            NewInput("InputRoomId", search);
            // The component is added and its input field assigned in one step. The input is found
            // by name, just as the password input is.
            search.AddComponent<uiSearchRoom>().m_uiRoomName = search.transform.Find("InputRoomId").GetComponent<UIInput>();
            NewButton("BtnSearchOK", search, search, "OnConfirm");
            NewButton("BtnSearchClose", search, search, "OnClose");
            hall.m_uiSearchWnd = search.transform;

            // 建房: 名字 InputNewRoomName, 密码 InputNewRoomPwd, 置顶卡 BtnUseTopCard, 确定 BtnCreateOK
            GameObject create = NewObj("CreateRoom", wnd);
            uiCreateRoom createRoom = create.AddComponent<uiCreateRoom>();
            // Unlike the search and password windows, NewInput's return value is stored directly
            // here instead of being looked up with Find.
            createRoom.m_uiName = NewInput("InputNewRoomName", create);
            createRoom.m_uiPassword = NewInput("InputNewRoomPwd", create);
            createRoom.m_useTopCard = NewObj("UseTopCard", create).transform;
            // The top-card marker starts hidden. BtnUseTopCard calls OnUseTopCard on the create
            // window.
            createRoom.m_useTopCard.gameObject.SetActive(false);
            NewButton("BtnUseTopCard", create, create, "OnUseTopCard");
            NewButton("BtnCreateOK", create, create, "OnConfirm");
            NewButton("BtnCreateClose", create, create, "OnClose");
            hall.m_uiCreateWnd = create.transform;

            // The four pop-up windows are built while active and switched off only now, once all
            // their children exist. That leaves the room list, the hall buttons and the page group
            // visible at first.
            check.SetActive(false);
            detailObj.SetActive(false);
            search.SetActive(false);
            create.SetActive(false);
            return wnd;
        }

        // 列表 (DMListView): 行的预制件 (templatePath) 由列表复制成 item0, item1 ...
        private static DMListView NewListView(string name, GameObject parent, string templatePath)
        {
            GameObject obj = NewObj(name, parent);
            // The UIPanel used on the next line has to be present on obj once DMListView is added;
            // NewListView does not add one.
            DMListView list = obj.AddComponent<DMListView>();
            // This is the same 960 by 1000 clip area, centred at (0, -200), that the hall's room
            // list uses.
            obj.GetComponent<UIPanel>().clipRange = new Vector4(0f, -200f, 960f, 1000f);
            // Resources.Load returns null when nothing is found at templatePath, and the cast then
            // yields null, so .transform would throw. Callers must pass a path that loads a
            // GameObject.
            list.m_child = ((GameObject)Resources.Load(templatePath)).transform;
            return list;
        }

        // 带 "root/active" 与 "root/disactive" 的难度按钮
        private static UIButton NewDifficulty(string name, GameObject parent, GameObject target)
        {
            // Every difficulty button calls OnSwitchDiffcult on the given target.
            GameObject btn = NewButton(name, parent, target, "OnSwitchDiffcult");
            // The active and disactive children live under "root", giving the paths root/active
            // and root/disactive inside each button.
            NewGroup("root", btn, "active", "disactive");
            // UIButton is added after the children exist, and the button returned is that new
            // component.
            return btn.AddComponent<UIButton>();
        }

        // 歌单的一行: 4 首歌 (Song0 .. Song3), 点一首看它的详情
        private static GameObject BuildSongRow()
        {
            GameObject row = new GameObject("SongRow");
            uiSongRow songRow = row.AddComponent<uiSongRow>();
            // Four cells per row, Song0 to Song3, stored by index in m_uiCells.
            songRow.m_uiCells = new uiSongCell[4];
            for (int i = 0; i < 4; ++i)
            {
                // Like the room cells, song cells pass null as the target of OnSongDetail.
                GameObject cellObj = NewButton("Song" + i, row, null, "OnSongDetail");
                uiSongCell cell = cellObj.AddComponent<uiSongCell>();
                // All the cell's widgets hang under its Root object.
                cell.m_uiRoot = NewObj("Root", cellObj);
                cell.m_uiImage = NewWidget<UITexture>("Image", cell.m_uiRoot);
                cell.m_uiName = NewWidget<UILabel>("Name", cell.m_uiRoot);
                cell.m_uiBPM = NewWidget<UILabel>("BPM", cell.m_uiRoot);
                cell.m_uiSinger = NewWidget<UILabel>("Singer", cell.m_uiRoot);
                cell.m_uiBackground = NewWidget<UISprite>("Background", cell.m_uiRoot);
                songRow.m_uiCells[i] = cell;
            }
            // DMListViewItem is added last, on the row itself, so each copy the list makes carries
            // it.
            row.AddComponent<DMListViewItem>();
            return row;
        }

        // 可邀请的一个人: 点它 (OnClkSelect) 选中
        private static GameObject BuildInviteItem()
        {
            GameObject item = new GameObject("InviteItem");
            uiWaitingRoomInviteItem inviteItem = item.AddComponent<uiWaitingRoomInviteItem>();
            // The item's labels, VIP sprite and head texture are direct children of the item.
            inviteItem.m_name = NewWidget<UILabel>("Name", item);
            inviteItem.m_level = NewWidget<UILabel>("Level", item);
            inviteItem.m_vipLevel = NewWidget<UISprite>("Vip", item);
            inviteItem.m_textureHead = NewWidget<UITexture>("Head", item);
            // SelectBG and UnSelectBG are both created active; which one shows is left to the
            // component.
            inviteItem.m_SelectBG = NewObj("SelectBG", item);
            inviteItem.m_UnSelectBG = NewObj("UnSelectBG", item);
            item.AddComponent<DMListViewItem>();
            return item;
        }

        // 快捷语的一条: 点它 (OnActive) 选它
        private static GameObject BuildMsgCell()
        {
            GameObject msgCell = new GameObject("MsgCell");
            // The message cell has a single label, named Text.
            msgCell.AddComponent<uiMessageCell>().m_MessageContent = NewWidget<UILabel>("Text", msgCell);
            msgCell.AddComponent<DMListViewItem>();
            return msgCell;
        }

        // 房间聊天的一条: 说话人与内容
        private static GameObject BuildChatCell()
        {
            GameObject chatCell = new GameObject("ChatCell");
            uiWaitingRoomChatCell cell = chatCell.AddComponent<uiWaitingRoomChatCell>();
            // The chat cell's name label, bubble sprite and content label are all direct children
            // of the cell.
            cell.m_ChaterName = NewWidget<UILabel>("Name", chatCell);
            cell.m_Bubble = NewWidget<UISprite>("Bubble", chatCell);
            cell.m_ChatContent = NewWidget<UILabel>("Content", chatCell);
            chatCell.AddComponent<DMListViewItem>();
            return chatCell;
        }

        // 选歌窗口: 歌单分组 (BtnGroupAll, BtnGroupHot), 每行 4 首 (item0/Song0 是随机, item0/Song1 ...), 歌的详情 (SongDetail: 难度 BtnEasy/BtnNormal/BtnHard, 选定 BtnSongOK)
        private static void BuildSongList(GameObject wnd)
        {
            uiSongList songs = wnd.AddComponent<uiSongList>();
            // The catalogue buttons and the song list both sit under ListPanel. The detail window
            // is a sibling of ListPanel, not a child.
            songs.m_uiListPanel = NewObj("ListPanel", wnd);
            // Two catalogue buttons, index 0 for all songs and index 1 for hot songs. Both call
            // OnSelectMainType on wnd.
            songs.m_uiCatalogue = new Transform[] { NewButton("BtnGroupAll", songs.m_uiListPanel, wnd, "OnSelectMainType").transform, NewButton("BtnGroupHot", songs.m_uiListPanel, wnd, "OnSelectMainType").transform };
            foreach (Transform group in songs.m_uiCatalogue)
            {
                // Each catalogue button gets a "root" with children "1" and "2".
                NewGroup("root", group.gameObject, "1", "2");
            }
            // Rows of the song list come from the SongRow prefab registered by AddRoomPrefabs.
            songs.m_uiSongList = NewListView("SongList", songs.m_uiListPanel, "Prefab/WaitingRoom/SongRow");

            GameObject detailObj = NewObj("SongDetail", wnd);
            // The detail object is switched off before uiSongDetail is added. Unity then holds
            // back the component's Awake until the window is shown, after all its fields below are
            // filled.
            detailObj.SetActive(false);
            // The detail's widgets sit two levels down, at SongDetail/uiRootMin/root.
            GameObject root = NewObj("root", NewObj("uiRootMin", detailObj));
            uiSongDetail detail = detailObj.AddComponent<uiSongDetail>();
            detail.m_uiSongImage = NewWidget<UITexture>("Image", root);
            detail.m_uiSongName = NewWidget<UILabel>("Name", root);
            detail.m_uiSinger = NewWidget<UILabel>("Singer", root);
            detail.m_uiBpm = NewWidget<UILabel>("Bpm", root);
            detail.m_uiSongLv = NewGroup("SongLv", root, "lv1", "lv2", "lv3", "lv4", "lv5", "lv6", "lv7", "lv8", "lv9");
            GameObject difficulty = NewObj("rootDifficulty", root);
            // Three difficulty buttons in fixed order: index 0 easy, 1 normal, 2 hard. Each
            // targets detailObj.
            detail.m_uiDifficulty = new UIButton[] { NewDifficulty("BtnEasy", difficulty, detailObj), NewDifficulty("BtnNormal", difficulty, detailObj), NewDifficulty("BtnHard", difficulty, detailObj) };
            detail.m_uiMyScore = NewWidget<UILabel>("MyScore", root);
            // Three rank rows, Rank0 to Rank2. Each has score, name and vip children.
            detail.m_uiRank = new Transform[3];
            for (int i = 0; i < 3; ++i)
            {
                detail.m_uiRank[i] = NewObj("Rank" + i, root).transform;
                NewWidget<UILabel>("score", detail.m_uiRank[i].gameObject);
                NewWidget<UILabel>("name", detail.m_uiRank[i].gameObject);
                NewWidget<UISprite>("vip", detail.m_uiRank[i].gameObject);
            }
            GameObject buttons = NewObj("rootButton", root);
            // The OK and cancel buttons target detailObj, so OnConfirm and OnCancel are resolved
            // on uiSongDetail.
            NewButton("BtnSongOK", buttons, detailObj, "OnConfirm");
            NewButton("BtnSongCancel", buttons, detailObj, "OnCancel");
            songs.m_uiSongDetail = detail;
        }

        // 选模式: 泡泡 (paopaoBtn) 或经典 (jingdianBtn), 各模式 (btnModePaopaoNormal, btnModePaopaoHeart, btnModePaopaoCrown,
        // btnModeClassicalNormal, btnModeCrownlNormal), 确定 (WndChooseMode/btnOK)
        private static void BuildChooseMode(GameObject wnd)
        {
            uiChooseMode mode = wnd.AddComponent<uiChooseMode>();
            mode.m_rootPaopaoMode = NewObj("PaopaoMode", wnd);
            // The active and disactive sprites of both mode tabs are direct children of wnd, not
            // of the PaopaoMode and ClassicalMode roots.
            mode.m_paopaoActive = NewWidget<UISprite>("PaopaoActive", wnd);
            mode.m_paopaoDisactive = NewWidget<UISprite>("PaopaoDisactive", wnd);
            mode.m_rootClassicalMode = NewObj("ClassicalMode", wnd);
            mode.m_classicalActive = NewWidget<UISprite>("ClassicalActive", wnd);
            mode.m_classicalDisactive = NewWidget<UISprite>("ClassicalDisactive", wnd);
            // The two tab buttons, the OK button and every mode cell all call the same handler
            // name, OnButtonClickProc, on wnd.
            NewButton("paopaoBtn", wnd, wnd, "OnButtonClickProc");
            NewButton("jingdianBtn", wnd, wnd, "OnButtonClickProc");
            NewButton("btnOK", wnd, wnd, "OnButtonClickProc");
            // The helper captures wnd, so every cell it makes targets the choose-mode window. Each
            // cell gets Selected and Unselected children.
            System.Func<string, GameObject, uiDanceModeCell> cell = (name, parent) =>
            {
                uiDanceModeCell c = NewButton(name, parent, wnd, "OnButtonClickProc").AddComponent<uiDanceModeCell>();
                c.m_Selected = NewObj("Selected", c.gameObject);
                c.m_Unselected = NewObj("Unselected", c.gameObject);
                return c;
            };
            // Three cells go under PaopaoMode and two under ClassicalMode. The fields are matched
            // to button names as written: m_cellPaopaoScore takes btnModePaopaoCrown and
            // m_cellClassicalScore takes btnModeCrownlNormal.
            mode.m_cellPaopaoSection = cell("btnModePaopaoNormal", mode.m_rootPaopaoMode);
            mode.m_cellPaopaoHeart = cell("btnModePaopaoHeart", mode.m_rootPaopaoMode);
            mode.m_cellPaopaoScore = cell("btnModePaopaoCrown", mode.m_rootPaopaoMode);
            mode.m_cellClassicalSection = cell("btnModeClassicalNormal", mode.m_rootClassicalMode);
            mode.m_cellClassicalScore = cell("btnModeCrownlNormal", mode.m_rootClassicalMode);
        }

        // 邀请: 可邀请的人 (WndInvite/InviteList/item0 ...: OnClkSelect 选中), 发出邀请 (BtnDoInvite)
        private static void BuildInvite(GameObject wnd)
        {
            uiWaitingRoomInvite invite = wnd.AddComponent<uiWaitingRoomInvite>();
            // The invite list's rows come from the InviteItem prefab registered by AddRoomPrefabs.
            invite.m_uiListFriends = NewListView("InviteList", wnd, "Prefab/WaitingRoom/InviteItem");
            // These are two active/disactive pairs, one for the system tab and one for the friend
            // tab.
            invite.m_SysActive = NewObj("SysActive", wnd);
            invite.m_SysDisactive = NewObj("SysDisactive", wnd);
            invite.m_FriActive = NewObj("FriActive", wnd);
            invite.m_FriDisactive = NewObj("FriDisactive", wnd);
            invite.m_RemainCount = NewWidget<UILabel>("RemainCount", wnd);
            // Both tab labels call the same handler, OnClkInviteLabel.
            NewButton("lblSystem", wnd, wnd, "OnClkInviteLabel");
            NewButton("lblFriend", wnd, wnd, "OnClkInviteLabel");
            NewButton("BtnDoInvite", wnd, wnd, "OnClkInvite");
        }

        // 房间聊天: 快捷语 (Btn_ChooseMsg, 列表 QuickMsgList/item0 ... OnActive), 输入 (Input_Other), 发出 (Btn_Send)
        private static void BuildRoomChat(GameObject root)
        {
            NewObj("message", root).SetActive(false);          // 快捷语表如页面打开时那样关着, Btn_ChooseMsg 打开它
            // contentList and the "root" holding Input_Other are plain children of the chat root.
            NewObj("contentList", root);
            NewInput("Input_Other", NewObj("root", root));
            uiWaitingRoomChat chat = root.AddComponent<uiWaitingRoomChat>();
            // The quick message list is switched off as soon as it is made. It stays closed like
            // the "message" object above.
            chat.m_MessageList = NewListView("QuickMsgList", root, "Prefab/WaitingRoom/MsgCell");
            chat.m_MessageList.gameObject.SetActive(false);
            chat.m_ContentList = NewListView("ChatList", root, "Prefab/WaitingRoom/ChatCell");
            chat.m_ListEmoticon = NewObj("Emoticon", root);
            // The emoticon page arrays are empty rather than null.
            chat.m_PageActiveFlag = new Transform[0];
            chat.m_emotionPages = new GameObject[0];
            // All three chat buttons call the same handler, OnClickCallback, on the chat root.
            NewButton("Btn_Chat", root, root, "OnClickCallback");
            NewButton("Btn_ChooseMsg", root, root, "OnClickCallback");
            NewButton("Btn_Send", root, root, "OnClickCallback");
        }

        // 等待房间的子窗口: 房间设置 (WndRoomSetting: InputRoomName, InputRoomPwd, btnOK), 选歌, 选场景 (WndChooseScene:
        // btnLastScene, btnNextScene, btnOK), 选模式, 邀请, 房间聊天, 倒计时 ("countdown"), 离开房间 (BtnQuitRoom)
        private static void BuildWaitingRoomWindows()
        {
            // GameObject.Find with this path returns null if the UI camera is missing, and the
            // next line would then throw. The waiting room scene has to be built first.
            GameObject uiCamera = GameObject.Find("UI Root (2D)/Camera");
            Transform wnd = uiCamera.transform.Find("Wnd_WaitingRoom");
            uiWaitingRoom room = wnd.GetComponent<uiWaitingRoom>();

            // The sub-windows used from here on are the empty objects that BuildWaitingRoom
            // created and stored in uiWaitingRoom's fields. This method only fills them in.
            GameObject setting = room.m_WndRoomSetting;
            uiRoomSetting roomSetting = setting.AddComponent<uiRoomSetting>();
            roomSetting.m_NewName = NewInput("InputRoomName", setting);
            roomSetting.m_NewPassword = NewInput("InputRoomPwd", setting);
            // The setting window's handler name is OnButtonClickedProc, which differs from the
            // choose-mode window's OnButtonClickProc.
            NewButton("btnOK", setting, setting, "OnButtonClickedProc");
            NewButton("btnClose", setting, setting, "OnButtonClickedProc");

            BuildSongList(room.m_WndChooseMusic);

            GameObject scene = room.m_WndChooseScene;
            DMCDCirculateScrollView scroll = scene.AddComponent<DMCDCirculateScrollView>();
            // The scene picker scrolls across three items, Scene0 to Scene2. m_circulate is set to
            // true.
            scroll.m_listView = new DMCDScrollViewItem[] { NewWidget<DMCDScrollViewItem>("Scene0", scene), NewWidget<DMCDScrollViewItem>("Scene1", scene), NewWidget<DMCDScrollViewItem>("Scene2", scene) };
            scroll.m_ActiveReceiver = scene;
            scroll.m_circulate = true;
            uiChooseScene chooseScene = scene.AddComponent<uiChooseScene>();
            chooseScene.m_SceneName = NewWidget<UILabel>("SceneName", scene);
            // The last-scene, next-scene and OK buttons all call OnButtonClicked on the scene
            // window.
            chooseScene.m_BtnLastScene = NewButton("btnLastScene", scene, scene, "OnButtonClicked");
            chooseScene.m_BtnNextScene = NewButton("btnNextScene", scene, scene, "OnButtonClicked");
            NewButton("btnOK", scene, scene, "OnButtonClicked");

            BuildChooseMode(room.m_WndChooseMode);
            BuildInvite(room.m_WndInvite);
            BuildRoomChat(room.m_QuickChatRoot);

            // The count-down hangs under the UI camera, not under Wnd_WaitingRoom, and starts
            // hidden.
            GameObject countdown = NewObj("countdown", uiCamera);
            countdown.AddComponent<uiCountDown>().m_SecondPicture = NewWidget<UISprite>("Second", countdown);
            countdown.SetActive(false);
            // The quit button is a plain object carrying uiDanceScoreReturn. It is not made with
            // NewButton.
            NewObj("BtnQuitRoom", room.m_uiMainWaitingRoom).AddComponent<uiDanceScoreReturn>();
        }
    }
}
