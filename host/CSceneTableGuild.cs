// The guild, its contribution shop and the rankings (jobs 18 and 19), read off their scripts: the lobby pages
// Guild (11, ScenePersonalWndGuild with the guild list uiGuildList, the own guild uiMyGuild and its sub
// windows uiMyGuildSubWndMgr), ContriShop (45, uiContriShop), TopList (10, uiTopListWnd, named "Wnd_Rank_"
// as uiTopGuildInfoWnd finds it, with its reward windows) and GuildInfo (38, uiTopGuildInfoWnd), made by
// CDelayBindWndCtrl from text/uiPageCfg. A list is a DMListView whose row template is kept out of the page;
// its rows are "item0", "item1"... under its "Controler" (typed lines: "GuildRows/Controler/item0 OnCellClickProc").
// Nothing is drawn, so CGuildScreen on the UI camera prints the labels of these pages as they change, and
// the ranking rows with their values.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// Registers one builder per page prefab path, so a request for any of the four paths
        /// builds that page from code. It also adds CGuildScreen to the Personal scene.
        /// </summary>
        static partial void AddGuildPrefabs()
        {
            s_Prefabs["ui/personal/Guild/Wnd_Guild"] = BuildGuildPage;
            s_Prefabs["ui/personal/Guild/Wnd_ContriShop"] = BuildContriShop;
            s_Prefabs["ui/Ranking/Wnd_Rank"] = BuildRankPage;
            s_Prefabs["ui/Ranking/Wnd_GuildInfo"] = BuildTopGuildInfo;
            // The screen goes on the UI camera because CGuildScreen looks the pages up by name
            // among this transform's direct children, so the pages must hang straight under it.
            AddToScene("Personal", () => GameObject.Find("UI Root (2D)/Camera").AddComponent<CGuildScreen>());
        }

        /// <summary>
        /// Shared by every number sprite on every rank page. It is created on first use and then
        /// kept.
        /// </summary>
        static UIAtlas s_NumberAtlas;

        // 数字图: AdjustNumberLocation 按图集贴图的大小排数字, 所以要有图集 (空白贴图)
        private static UISprite NewNumberSprite(string name, GameObject parent)
        {
            // The first call builds the atlas; later calls reuse it.
            if (null == s_NumberAtlas)
            {
                s_NumberAtlas = new GameObject("NumberAtlas").AddComponent<UIAtlas>();
                // The material's main texture is a 16 by 16 texture, which is the size the digits
                // are laid out by.
                s_NumberAtlas.spriteMaterial = new Material((Shader)null) { mainTexture = new Texture2D(16, 16, TextureFormat.ARGB32, false) };
            }
            UISprite sprite = NewWidget<UISprite>(name, parent);
            sprite.atlas = s_NumberAtlas;
            return sprite;
        }

        // 列表: DMListView (裁剪范围大到全部可见), 行模板在页面之外 (DMListView 复制它; 行的 DMListViewItem 醒来时
        // 序号已定, 才有 GetIndex)
        private static DMListView NewGuildListView(string name, GameObject parent, GameObject row)
        {
            DMListView list = NewWidget<DMListView>(name, parent);
            // Callers may narrow this range after the call, as MemberRows does.
            list.GetComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 100000f, 100000f);
            // The item component is put on the template before it becomes m_child, so every row
            // copied from it already carries one.
            row.AddComponent<DMListViewItem>();
            list.m_child = row.transform;
            return list;
        }

        /// <summary>
        /// Makes one label with the same name under each parent, in parent order. With (noBtn,
        /// detail), index 0 is the label in the no-button window and index 1 the one in the full
        /// detail window, so both copies of a field can be written together.
        /// </summary>
        private static UILabel[] NewLabels(string name, params GameObject[] parents)
        {
            return Array.ConvertAll(parents, p => NewWidget<UILabel>(name, p));
        }

        /// <summary>
        /// Names the sprites with a running suffix: NewSprites("DistrictOff", create, 5) gives
        /// DistrictOff0 to DistrictOff4. A count of zero gives an empty array.
        /// </summary>
        private static UISprite[] NewSprites(string name, GameObject parent, int count)
        {
            UISprite[] sprites = new UISprite[count];
            for (int i = 0; i < count; ++i)
            {
                sprites[i] = NewWidget<UISprite>(name + i, parent);
            }
            return sprites;
        }

        // 输入框 (带碰撞体, 编辑状态才开)
        private static UILabel NewEditInput(string name, GameObject parent)
        {
            // The returned label's parent is the input object, which is where the collider goes;
            // callers use that parent as the input's root.
            UILabel label = NewInput(name, parent);
            label.transform.parent.gameObject.AddComponent<BoxCollider>();
            return label;
        }

        // 公会页: 公会列表 (WndGuildList, 开着) 与自己的公会 (WndMyGuild, 关着, 其下是子窗口 WndGuildSub)
        private static GameObject BuildGuildPage()
        {
            GameObject root = new GameObject("Wnd_Guild");
            ScenePersonalWndGuild page = root.AddComponent<ScenePersonalWndGuild>();
            // The list window is wired first and stays active, so the guild list is what shows
            // when the page opens.
            page.m_WndGuildList = BuildGuildList(root).transform;
            uiMyGuild myGuild = BuildMyGuild(root);
            page.m_WndSelfGuildMain = myGuild.transform;
            // The sub window is the one BuildMyGuild created under WndMyGuild, so it is hidden
            // along with that window.
            page.m_WndSelfGuildSub = myGuild.m_SubWndList.transform;
            // Deactivated only after all fields are assigned; the stored references stay usable
            // while the window is off.
            myGuild.gameObject.SetActive(false);
            return root;
        }

        // 公会列表: 搜索 (InputGuildSearch, BtnSearchGuild), 行 (GuildRows: OnCellClickProc 看详情, BtnCancelApply 取消申请),
        // 详情 (BtnApplyGuild 申请), 创建 (BtnOpenCreate; InputGuildName, BtnDistrict1..5, BtnCreateGuild)
        private static uiGuildList BuildGuildList(GameObject parent)
        {
            GameObject wnd = NewObj("WndGuildList", parent);
            uiGuildList list = wnd.AddComponent<uiGuildList>();
            GameObject main = NewObj("Main", wnd);
            // Only Main is in the main-window array; the create and detail windows are its
            // siblings under wnd.
            list.m_WndMainArray = new GameObject[] { main };
            list.m_SearchKey = NewInput("InputGuildSearch", main);
            // Page buttons name wnd, where uiGuildList sits, as the object that receives their
            // handler.
            NewButton("BtnSearchGuild", main, wnd, "OnSearchGuildProc");
            NewButton("BtnOpenCreate", main, wnd, "OnRequestCreateGuildProc");

            // The row is made outside the page hierarchy and becomes the list's template, so it is
            // never shown itself.
            GameObject row = new GameObject("Row");
            uiGuildListCell cell = row.AddComponent<uiGuildListCell>();
            cell.m_GuildPic = NewWidget<UITexture>("GuildPic", row);
            cell.m_GuildName = NewWidget<UILabel>("GuildName", row);
            cell.m_GuildLevel = NewWidget<UILabel>("GuildLevel", row);
            cell.m_GuildOwnerName = NewWidget<UILabel>("OwnerName", row);
            cell.m_GuildDistrict = NewWidget<UILabel>("District", row);
            cell.m_MemberCount = NewWidget<UILabel>("MemberCount", row);
            // Aimed at the row itself, so each copy made from the template handles its own cancel
            // through its own uiGuildListCell.
            cell.m_BtnCancelApply = NewButton("BtnCancelApply", row, row, "OnCancelJoinInProc");
            cell.m_ActiveRoot = NewObj("ActiveRoot", row);
            cell.m_DisActiveRoot = NewObj("DisActiveRoot", row);
            list.m_GuildList = NewGuildListView("GuildRows", main, row);

            GameObject create = NewObj("WndCreateGuild", wnd);
            list.m_CreateWindow = create;
            list.m_CreateGuildName = NewInput("InputGuildName", create);
            list.m_CreateInputInvalidTip = NewWidget<UILabel>("LabelCreateTip", create);
            // Five off and five on sprites, one pair for each district button below; BtnDistrict3
            // matches DistrictOff2 and DistrictOn2.
            list.m_CreateDisactiveState = NewSprites("DistrictOff", create, 5);
            list.m_CreateActiveState = NewSprites("DistrictOn", create, 5);
            // Runs i from 1 to 5, so the handlers are OnDistrict1SelectedProc through
            // OnDistrict5SelectedProc.
            for (int i = 1; i <= 5; ++i)
            {
                NewButton("BtnDistrict" + i, create, wnd, "OnDistrict" + i + "SelectedProc");
            }
            NewButton("BtnCreateGuild", create, wnd, "OnCreateGuildProc");
            NewButton("BtnCloseCreate", create, wnd, "OnCloseCreateWndProc");
            list.m_CreateSuccessAni = NewObj("CreateSuccessAni", wnd);

            // Both detail windows carry the same set of labels: one has apply and close buttons,
            // the other only a close button.
            GameObject noBtn = NewObj("WndGuildDetailNoBtn", wnd);
            GameObject detail = NewObj("WndGuildDetail", wnd);
            list.m_DetailWindowNoBtn = noBtn;
            list.m_DetailWindow = detail;
            list.m_DetailGuildName = NewLabels("DetailName", noBtn, detail);
            list.m_DetailGuildID = NewLabels("DetailID", noBtn, detail);
            list.m_DetailOwnerName = NewLabels("DetailOwner", noBtn, detail);
            list.m_DetailCreateDate = NewLabels("DetailDate", noBtn, detail);
            list.m_DetailDistrict = NewLabels("DetailDistrict", noBtn, detail);
            list.m_DetailLevel = NewLabels("DetailLevel", noBtn, detail);
            list.m_DetailMemberCount = NewLabels("DetailMembers", noBtn, detail);
            list.m_DetailSignature = NewLabels("DetailSignature", noBtn, detail);
            NewButton("BtnApplyGuild", detail, wnd, "OnRequestJoinInProc");
            NewButton("BtnCloseDetail", detail, wnd, "OnCloseDetailWndProc");
            // Same name as the button above but under another parent, so the two have different
            // paths.
            NewButton("BtnCloseDetail", noBtn, wnd, "OnCloseDetailWndProc");
            // Starts hidden, so only the detail window with the apply button is active at first.
            noBtn.SetActive(false);
            return list;
        }

        // 自己的公会: 名字、公告 (InputNotice) 与宣言 (InputSignature), 成员 (MemberRows), 日志 (BtnGuildLog, LogRows);
        // 平常: 签到 (BtnSignIn), 商店 (BtnGuildShop); 管理 (BtnGuildManage 开关): 退出, 邀请, 解散, 申请列表
        private static uiMyGuild BuildMyGuild(GameObject parent)
        {
            GameObject wnd = NewObj("WndMyGuild", parent);
            uiMyGuild my = wnd.AddComponent<uiMyGuild>();
            my.m_GuildPhoto = NewWidget<UITexture>("GuildPhoto", wnd);
            my.m_GuildName = NewWidget<UILabel>("LabelGuildName", wnd);
            my.m_GuildID = NewWidget<UILabel>("LabelGuildID", wnd);
            my.m_OwnerName = NewWidget<UILabel>("LabelOwner", wnd);
            my.m_District = NewWidget<UILabel>("LabelDistrict", wnd);
            my.m_CreateDate = NewWidget<UILabel>("LabelCreateDate", wnd);
            my.m_MemberCount = NewWidget<UILabel>("LabelMemberCount", wnd);
            my.m_Level = NewWidget<UILabel>("LabelLevel", wnd);
            // Signature and notice are editable inputs; the input object, the label's parent, is
            // also stored as its own field.
            my.m_Signature = NewEditInput("InputSignature", wnd);
            my.m_InputSignature = my.m_Signature.transform.parent.gameObject;
            my.m_Notice = NewEditInput("InputNotice", wnd);
            my.m_InputNotice = my.m_Notice.transform.parent.gameObject;
            my.m_LevelProgress = NewObj("LevelProgress", wnd);

            // Sub is created before the member list so the list can name it as the receiver of
            // selection messages.
            GameObject sub = NewObj("WndGuildSub", wnd);
            my.m_SubWndList = sub;

            GameObject row = new GameObject("Row");
            uiMemberListCell cell = row.AddComponent<uiMemberListCell>();
            cell.m_IsConcerned = NewWidget<UISprite>("Concerned", row);
            cell.m_VipNumber = NewWidget<UISprite>("Vip", row);
            cell.m_UserName = NewWidget<UILabel>("Name", row);
            cell.m_UserLevel = NewWidget<UILabel>("Level", row);
            cell.m_UserDuty = NewWidget<UILabel>("Duty", row);
            cell.m_UserTitle = NewWidget<UILabel>("Title", row);
            cell.m_UserConVal = NewWidget<UILabel>("Contribution", row);
            cell.m_ActiveRoot = NewObj("ActiveRoot", row);
            cell.m_DisActiveRoot = NewObj("DisActiveRoot", row);
            GameObject bottom = NewObj("Bottom", wnd);
            // Goes under Bottom, not wnd. Its object is also handed to BuildGuildSub as part of
            // the bottom window array.
            my.m_MemberList = NewGuildListView("MemberRows", bottom, row);
            // Overrides the clip range that NewGuildListView set, so it must follow that call.
            my.m_MemberList.GetComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 400f, 400f);     // 触摸选成员: 列表在屏幕上
            // The receiver is sub, which gets uiMyGuildSubWndMgr at the end of this method, so
            // selecting a member sends OnSelectedChangedProc there. Setting a receiver also makes
            // CGuildScreen print touch points for these rows.
            my.m_MemberList.m_ActiveReceiver = sub;
            my.m_MemberList.m_ActiveReceiverName = "OnSelectedChangedProc";
            my.m_MemberList.m_bEnableActiveMulti = true;       // 同一成员再触摸, 再打开他的菜单

            my.m_WndGuildLog = NewObj("WndGuildLog", wnd);
            GameObject logRow = new GameObject("Row");
            uiLogListCell logCell = logRow.AddComponent<uiLogListCell>();
            logCell.m_OperationTime = NewWidget<UILabel>("Time", logRow);
            logCell.m_OperationDesc = NewWidget<UILabel>("Desc", logRow);
            my.m_LogList = NewGuildListView("LogRows", my.m_WndGuildLog, logRow);
            // Closing the log uses the same handler as BtnGuildLog, so both buttons go through
            // OnOpenLogWndProc.
            NewButton("BtnCloseLog", my.m_WndGuildLog, wnd, "OnOpenLogWndProc");

            my.m_MenuStatic = NewObj("MenuStatic", wnd);
            // The sign-in button gets a collider and a scale effect in addition to what NewButton
            // gives. Four sprites under it hold the signed and not-signed marks and texts.
            my.m_BtnSignIn = NewButton("BtnSignIn", my.m_MenuStatic, wnd, "OnOpenSignWndProc");
            my.m_BtnSignIn.AddComponent<BoxCollider>();
            my.m_BtnSignIn.AddComponent<UIButtonScale>();
            my.m_NotSignFlag = NewWidget<UISprite>("NotSignFlag", my.m_BtnSignIn);
            my.m_IsSignedFlag = NewWidget<UISprite>("SignedFlag", my.m_BtnSignIn);
            my.m_NotSignText = NewWidget<UISprite>("NotSignText", my.m_BtnSignIn);
            my.m_IsSignedText = NewWidget<UISprite>("SignedText", my.m_BtnSignIn);
            NewButton("BtnGuildShop", wnd, wnd, "OnOpenShop");
            NewButton("BtnGuildLog", wnd, wnd, "OnOpenLogWndProc");
            NewButton("BtnGuildManage", wnd, wnd, "OnShowMenuProc");
            // Six sprites, TexGuildMgr0 to TexGuildMgr5.
            my.m_TexGuildMgr = NewSprites("TexGuildMgr", wnd, 6);

            my.m_MenuManage = NewObj("MenuManage", wnd);
            // Manage-menu buttons send to sub rather than wnd, so their handlers are on
            // uiMyGuildSubWndMgr.
            my.m_BtnQuit = NewButton("BtnQuitGuild", my.m_MenuManage, sub, "OnQuitProc");
            my.m_BtnInvite = NewButton("BtnInvite", my.m_MenuManage, sub, "OnInviteProc");
            my.m_BtnChangeLogo = NewButton("BtnChangeLogo", my.m_MenuManage, sub, "OnChangeLogoProc");
            my.m_BtnDissolve = NewButton("BtnDissolve", my.m_MenuManage, sub, "OnDissolveProc");
            my.m_BtnGuildMgr = NewButton("BtnJoinRequests", my.m_MenuManage, sub, "OnJoinRequestProc");

            // Must come after the member list is built, because its object is passed in and
            // becomes part of the sub window's bottom array.
            BuildGuildSub(sub.AddComponent<uiMyGuildSubWndMgr>(), my.m_MemberList.gameObject);
            return my;
        }

        // 子窗口: 邀请 (InputInviteKey 用户 ID, InputInviteMsg, BtnSendInvite), 申请列表 (JoinRows: BtnAllowJoin, BtnRefuseJoin),
        // 退出 (BtnDoQuit), 解散 (BtnDoDissolve, 等待中 BtnUndoDissolve); 选中成员后的菜单 (提升、降级、转让、开除 ...)
        private static void BuildGuildSub(uiMyGuildSubWndMgr mgr, GameObject memberList)
        {
            GameObject sub = mgr.gameObject;
            // BottomBar is new under sub. The member list stays where BuildMyGuild put it, and the
            // array only refers to it.
            mgr.m_WndBottomArray = new GameObject[] { NewObj("BottomBar", sub), memberList };

            GameObject invite = NewObj("WndInvite", sub);
            mgr.m_WndInvite = invite.transform;
            mgr.m_invTxtInviteKey = NewInput("InputInviteKey", invite);
            // The UIInput sits on the label's parent. Marking it as a number input fits the user
            // ID key.
            mgr.m_invTxtInviteKey.transform.parent.GetComponent<UIInput>().isNumber = true;
            mgr.m_invTxtAppendMsg = NewInput("InputInviteMsg", invite);
            mgr.m_invTxtKeyInvalid = NewWidget<UILabel>("LabelInviteTip", invite);
            NewButton("BtnSendInvite", invite, sub, "OnSendInviteProc");
            NewButton("BtnCloseInvite", invite, sub, "OnCloseInviteWndProc");
            // The invite and request marks are made directly under sub, outside WndInvite.
            mgr.m_invLabelInvite = NewObj("LabelInvite", sub);
            mgr.m_invLabelRequest = NewObj("LabelRequest", sub);
            mgr.m_invInviteActive = NewWidget<UISprite>("InviteActive", sub);
            mgr.m_invInviteDisactive = NewWidget<UISprite>("InviteDisactive", sub);
            mgr.m_invRequestActive = NewWidget<UISprite>("RequestActive", sub);
            mgr.m_invRequestDisactive = NewWidget<UISprite>("RequestDisactive", sub);

            GameObject requests = NewObj("WndJoinRequest", sub);
            mgr.m_WndJoinRequest = requests.transform;
            GameObject row = new GameObject("Row");
            // Join-request rows carry their own allow and refuse buttons, aimed at the row, so
            // each copy acts on its own request.
            uiJoinRequstListCell cell = row.AddComponent<uiJoinRequstListCell>();
            cell.m_VipNumber = NewWidget<UISprite>("Vip", row);
            cell.m_UserName = NewWidget<UILabel>("Name", row);
            cell.m_UserLevel = NewWidget<UILabel>("Level", row);
            cell.m_FashionVal = NewWidget<UILabel>("Fashion", row);
            cell.m_PopularityVal = NewWidget<UILabel>("Popularity", row);
            NewButton("BtnAllowJoin", row, row, "OnAllowJoinInProc");
            NewButton("BtnRefuseJoin", row, row, "OnRefuseJoinInProc");
            mgr.m_JoinRequestList = NewGuildListView("JoinRows", requests, row);
            NewButton("BtnCloseJoinRequest", requests, sub, "OnCloseJoinRequestWndProc");

            GameObject quit = NewObj("WndQuit", sub);
            mgr.m_WndQuit = quit.transform;
            NewButton("BtnDoQuit", quit, sub, "OnDoQuitProc");
            NewButton("BtnCancelQuit", quit, sub, "OnCancelQuitProc");

            GameObject dissolve = NewObj("WndDissolve", sub);
            mgr.m_WndDissolve = dissolve.transform;
            // The dissolve window has two states, asking and waiting. Each has three labels named
            // Text1 to Text3, which differ only by their parent, Request or Waiting.
            GameObject ask = NewObj("Request", dissolve);
            GameObject wait = NewObj("Waiting", dissolve);
            mgr.m_disWndRequest = ask.transform;
            mgr.m_disWndWaiting = wait.transform;
            mgr.m_disTxtDoFirst = NewWidget<UILabel>("Text1", ask);
            mgr.m_disTxtDoSecond = NewWidget<UILabel>("Text2", ask);
            mgr.m_disTxtDoThird = NewWidget<UILabel>("Text3", ask);
            mgr.m_disTxtUnDoFirst = NewWidget<UILabel>("Text1", wait);
            mgr.m_disTxtUnDoSecond = NewWidget<UILabel>("Text2", wait);
            mgr.m_disTxtUnDoThird = NewWidget<UILabel>("Text3", wait);
            NewButton("BtnDoDissolve", ask, sub, "OnDoDissolveProc");
            NewButton("BtnCancelDissolve", ask, sub, "OnCancelDoDissolveProc");
            NewButton("BtnUndoDissolve", wait, sub, "OnUnDoDissolveProc");
            NewButton("BtnCloseDissolve", wait, sub, "OnCloseUnDoDissolveProc");

            // 成员菜单: 平常 (名片、私聊、关注、送礼), 编辑状态下对成员 / 对副会长 (提升或降级、转让、开除)
            mgr.m_MenuOrignal = NewObj("MenuMember", sub);
            // A second member menu. The loop below gives both menus the card, chat and present
            // buttons; only MenuMember then gets the concern button.
            mgr.m_MenuOrignalNoConcern = NewObj("MenuMemberConcerned", sub);
            foreach (GameObject menu in new[] { mgr.m_MenuOrignal, mgr.m_MenuOrignalNoConcern })
            {
                NewButton("BtnMLCard", menu, sub, "OnMLCardProc");
                NewButton("BtnMLChat", menu, sub, "OnMLChatProc");
                NewButton("BtnMLPresent", menu, sub, "OnMLPresentProc");
                menu.AddComponent<CHostWndLog>();
            }
            // Only MenuMember has BtnMLConcern; MenuMemberConcerned keeps the other three.
            NewButton("BtnMLConcern", mgr.m_MenuOrignal, sub, "OnMLConcernProc");
            mgr.m_MenuEditOnMember = NewObj("MenuEditMember", sub);
            mgr.m_MenuEditOnVice = NewObj("MenuEditVice", sub);
            // Promotion is only on the member menu and demotion only on the vice menu. Transfer
            // and expel go on both through the loop.
            NewButton("BtnMLPromotion", mgr.m_MenuEditOnMember, sub, "OnMLPromotionProc");
            NewButton("BtnMLDemotion", mgr.m_MenuEditOnVice, sub, "OnMLDemotionProc");
            foreach (GameObject menu in new[] { mgr.m_MenuEditOnMember, mgr.m_MenuEditOnVice })
            {
                NewButton("BtnMLTransfer", menu, sub, "OnMLTransferProc");
                NewButton("BtnMLExpel", menu, sub, "OnMLExpelProc");
                menu.AddComponent<CHostWndLog>();
            }
        }

        // 贡献商店: 我的贡献, 商品两件一行 (ContriRows/Controler/itemN/Cell0|Cell1: OnClickBuy, OnClickDetail),
        // 购买确认 (BtnContriBuyOK), 说明 (BtnContriHelp), 返回公会 (BtnContriReturn)
        private static GameObject BuildContriShop()
        {
            GameObject root = new GameObject("Wnd_ContriShop");
            uiContriShop shop = root.AddComponent<uiContriShop>();
            shop.mMyContri = NewWidget<UILabel>("LabelMyContri", root);
            GameObject detail = NewObj("WndDetail", root);
            // The detail window closes itself: its close button targets detail, where DetailWnd
            // sits, not the shop root.
            DetailWnd detailWnd = detail.AddComponent<DetailWnd>();
            detailWnd.m_Desc = NewWidget<UILabel>("Desc", detail);
            detailWnd.m_Icon = NewWidget<UITexture>("Icon", detail);
            NewButton("BtnDetailClose", detail, detail, "OnClickClose");
            shop.mDetail = detail;
            // The detail and buy windows start hidden, so only the shop list and its labels show
            // when the page opens.
            detail.SetActive(false);

            GameObject buy = NewObj("WndContriBuy", root);
            shop.mBuyConfim = buy;
            shop.mBuyTexture = NewWidget<UITexture>("Icon", buy);
            shop.mLabelBuyNum = NewWidget<UILabel>("Num", buy);
            shop.mLabelBuyName = NewWidget<UILabel>("Name", buy);
            shop.mLabelContri = NewWidget<UILabel>("Contri", buy);
            shop.mLabelPrice = NewWidget<UILabel>("Price", buy);
            // Confirm and close target root, so uiContriShop handles them.
            NewButton("BtnContriBuyOK", buy, root, "OnClickBuy");
            NewButton("BtnContriBuyClose", buy, root, "OnCloseBuy");
            buy.SetActive(false);
            NewButton("BtnContriHelp", root, root, "OnClickHelp");
            NewButton("BtnContriReturn", root, root, "OnClkReturn");

            GameObject row = new GameObject("Row");
            ContriShopCell cell = row.AddComponent<ContriShopCell>();
            // Field numbers are one higher than object names: mCell1 is Cell0 and mCell2 is Cell1,
            // the two items of a row.
            cell.mCell1 = BuildContriItem("Cell0", row);
            cell.mCell2 = BuildContriItem("Cell1", row);
            // The list goes straight under root and is built last, after every other shop field is
            // set.
            shop.mDMListViewContri = NewGuildListView("ContriRows", root, row);
            return root;
        }

        private static GameObject BuildContriItem(string name, GameObject row)
        {
            GameObject obj = NewObj(name, row);
            ContriShopCellItem item = obj.AddComponent<ContriShopCellItem>();
            item.mTimeTag = NewObj("TimeTag", obj);
            item.mNumTag = NewObj("NumTag", obj);
            item.mTexture = NewWidget<UITexture>("Icon", obj);
            item.mBuyNumLabel = NewWidget<UILabel>("BuyNum", obj);
            item.mNameLabel = NewWidget<UILabel>("Name", obj);
            item.mContri = NewObj("Contri", obj);
            // Price is created under the Contri object, so showing or hiding Contri shows or hides
            // the price with it.
            item.mContriLabel = NewWidget<UILabel>("Price", item.mContri);
            item.mTimeLabel = NewWidget<UILabel>("Time", obj);
            item.mNumLabel = NewWidget<UILabel>("Left", obj);
            item.mDesLabel = NewWidget<UILabel>("Desc", obj);
            return obj;
        }

        // 排行榜的一项: 名字, 头像, 名次, 公会名 (公会榜), 各榜的值 (数字图 Number0...)
        private static uiTopListItem BuildTopItem(string name, GameObject parent, bool first)
        {
            GameObject obj = NewObj(name, parent);
            uiTopListItem item = obj.AddComponent<uiTopListItem>();
            item._Name = NewWidget<UILabel>("Name", obj);
            item._VIPLevel = NewWidget<UISprite>("Vip", obj);
            item._HeadPhoto = NewWidget<UITexture>("Head", obj);
            // Top-three items on the first page get an empty array; the other items get three
            // sprites, Rank0 to Rank2.
            item._ranks_sprite = first ? new UISprite[0] : NewSprites("Rank", obj, 3);
            item._special_rank_value = NewWidget<UISprite>("RankBig", obj);
            item._guild_name = NewWidget<UILabel>("GuildName", obj);
            item._guild_level = NewWidget<UISprite>("GuildLevel", obj);
            item._user_name = NewWidget<UILabel>("UserName", obj);
            item._user_vip_level = NewWidget<UISprite>("UserVip", obj);
            item._ActiveBG = NewObj("ActiveBG", obj);
            item._DisactiveBG = NewObj("DisactiveBG", obj);
            // Five value roots, one per kind of list value. Each has a Number0 sprite. Level and
            // guild also have a label_level label and an LV mark, fashion has a star mark, money a
            // zuan mark, and the common root has only the sprite.
            item._root_level = NewRankValueRoot("RootLevel", obj, "label_level", "LV");
            item._root_fashion = NewRankValueRoot("RootFashion", obj, null, "star");
            item._root_money = NewRankValueRoot("RootMoney", obj, null, "zuan");
            item._root_common = NewRankValueRoot("RootCommon", obj, null, null);
            item._root_guild = NewRankValueRoot("RootGuild", obj, "label_level", "LV");
            return item;
        }

        private static Transform NewRankValueRoot(string name, GameObject parent, string label, string mark)
        {
            GameObject root = NewObj(name, parent);
            // Number0 is always the first child made, before any label or mark.
            NewNumberSprite("Number0", root);
            // A null label or mark means that child is not made.
            if (null != label)
            {
                NewWidget<UILabel>(label, root);
            }
            if (null != mark)
            {
                NewObj(mark, root);
            }
            return root.transform;
        }

        // 排行榜页 (Wnd_Rank_): 三组按钮 (BtnGrowth: BtnRankFashion, BtnRankLevel, BtnRankMoney, BtnRankGuild;
        // BtnPower: BtnRankScore, BtnRankWin; BtnInteractivity: BtnRankFans, BtnRankCharm), 每榜一个列表 RankRows0..8
        // (每行一页: 第一页前三名 First0..2, 其后每页四名 Other0..3), 我的名次, 奖励 (BtnRankTips, BtnCloseReward)
        private static GameObject BuildRankPage()
        {
            // The root name ends with an underscore and must match the entry in CGuildScreen's
            // page list.
            GameObject root = new GameObject("Wnd_Rank_");
            uiTopListWnd wnd = root.AddComponent<uiTopListWnd>();
            GameObject main = NewObj("Main", root);
            wnd.m_MainWndArray = new GameObject[] { main };
            // The groups are indexed 0 to 2 in the order Growth, Power, InterActivity, which is
            // what the second column of tabs refers to.
            GameObject[] groups = { NewObj("GrowthGroup", main), NewObj("PowerGroup", main), NewObj("InterActivityGroup", main) };
            wnd.m_GrowthButtonGroup = groups[0].transform;
            wnd.m_PowerButtonGroup = groups[1].transform;
            wnd.m_InterActivityButtonGroup = groups[2].transform;
            NewButton("BtnGrowth", main, root, "OnClickGrowth");
            NewButton("BtnPower", main, root, "OnClickPower");
            NewButton("BtnInteractivity", main, root, "OnClickInteractivity");
            // Each tab row gives a name and its group index as text. For {"Score", "1"} the loop
            // makes BtnRankScore with handler OnClkShowScore and the marks ScoreActive and
            // ScoreDisactive, all under groups[1], PowerGroup.
            string[,] tabs = { { "Fashion", "0" }, { "Level", "0" }, { "Money", "0" }, { "Guild", "0" }, { "Score", "1" }, { "Win", "1" }, { "Fans", "2" }, { "Charm", "2" } };
            // Keys are tab names; each value is a pair, with index 0 the active mark and index 1
            // the inactive mark.
            Dictionary<string, GameObject[]> marks = new Dictionary<string, GameObject[]>();
            for (int i = 0; i < tabs.GetLength(0); ++i)
            {
                // The second column is parsed as a number; the values used are 0, 1 and 2.
                GameObject group = groups[int.Parse(tabs[i, 1])];
                NewButton("BtnRank" + tabs[i, 0], group, root, "OnClkShow" + tabs[i, 0]);
                // Assigning by key means a repeated tab name would replace the earlier pair.
                marks[tabs[i, 0]] = new GameObject[] { NewObj(tabs[i, 0] + "Active", group), NewObj(tabs[i, 0] + "Disactive", group) };
            }
            // The pairs are copied into the window's fields by name. Index 0 goes to the active
            // field and index 1 to the inactive one.
            wnd.m_BtnFashionActive = marks["Fashion"][0];
            wnd.m_BtnFashionDisActive = marks["Fashion"][1];
            wnd.m_BtnLevelActive = marks["Level"][0];
            wnd.m_BtnLevelDisActive = marks["Level"][1];
            wnd.m_moneyActive = marks["Money"][0];
            wnd.m_moneyDisactive = marks["Money"][1];
            wnd.m_GuildActive = marks["Guild"][0];
            wnd.m_GuildDisactive = marks["Guild"][1];
            wnd.m_scoreActive = marks["Score"][0];
            wnd.m_scoreDisactive = marks["Score"][1];
            wnd.m_winActive = marks["Win"][0];
            wnd.m_winDisActive = marks["Win"][1];
            wnd.m_fansActive = marks["Fans"][0];
            wnd.m_fansDisActive = marks["Fans"][1];
            wnd.m_BtnCharmActive = marks["Charm"][0];
            wnd.m_BtnCharmDisActive = marks["Charm"][1];

            // Nine list views, RankRows0 to RankRows8, each with its own template row built in the
            // loop.
            wnd.m_RankListViews = new DMListView[9];
            for (int i = 0; i < 9; ++i)
            {
                // A fresh template for each list. One row is one page and holds both layouts: a
                // first page of three items and an other page of four.
                GameObject row = new GameObject("Row");
                uiTopListOnePage page = row.AddComponent<uiTopListOnePage>();
                GameObject first = NewObj("FirstPage", row);
                GameObject other = NewObj("OtherPage", row);
                page.first_page = first.transform;
                page.other_page = other.transform;
                page.first_page_items = new Transform[3];
                page.other_page_items = new Transform[4];
                for (int k = 0; k < 3; ++k)
                {
                    // First is true, so these three items carry no Rank sprites.
                    page.first_page_items[k] = BuildTopItem("First" + k, first, true).transform;
                }
                for (int k = 0; k < 4; ++k)
                {
                    page.other_page_items[k] = BuildTopItem("Other" + k, other, false).transform;
                }
                // All nine lists sit next to each other under Main.
                wnd.m_RankListViews[i] = NewGuildListView("RankRows" + i, main, row);
            }
            wnd.m_LabelRankDescrip = NewWidget<UILabel>("LabelRankDesc", main);
            wnd.m_RankListDescription = NewWidget<UILabel>("LabelListDesc", main);
            wnd.m_RankIcon = NewWidget<UISprite>("RankIcon", main);
            wnd.m_RankTips = NewObj("RankTips", main).transform;
            NewButton("BtnRankTips", main, root, "OnClickTips");
            wnd.m_RefreshTime = NewWidget<UILabel>("LabelRefreshTime", main);
            // MyRank has a Numtxt label and a Number0 sprite, the same sprite name the value roots
            // use.
            GameObject myRank = NewObj("MyRank", main);
            wnd.m_RankValueRoot = myRank.transform;
            NewWidget<UILabel>("Numtxt", myRank);
            NewNumberSprite("Number0", myRank);
            wnd.m_ShowEmptyMonthRank = NewObj("EmptyMonthRank", main).transform;
            wnd.m_ShowEmptyWeekRank = NewObj("EmptyWeekRank", main).transform;
            // Pop windows in order: top 3, top 10, top 100, then down.
            wnd.m_PopWindows = new Transform[] { NewObj("PopTop3", root).transform, NewObj("PopTop10", root).transform, NewObj("PopTop100", root).transform, NewObj("PopDown", root).transform };
            wnd.m_RankStimulateChampion = NewWidget<UILabel>("LabelChampion", main);
            wnd.m_RankStimulateSuperStar = NewWidget<UILabel>("LabelSuperStar", main);

            // 奖励: 每档一行 (RewardRows/Controler/itemN: 名次图标, 称号与物品 Item0..3, BtnLeft/BtnRight 翻页)
            GameObject reward = NewObj("WndRankReward", root);
            wnd.m_RankRewardInfo = reward.transform;
            // The reward window has its own component and list. It closes through root's
            // OnClickCloseRewardBtn, as the no-reward window does.
            uiTopRewardWnd rewardWnd = reward.AddComponent<uiTopRewardWnd>();
            rewardWnd.m_RewardTitle = NewWidget<UILabel>("Title", reward);
            rewardWnd.m_RewardWeekContent = NewWidget<UILabel>("Content", reward);
            GameObject rewardRow = new GameObject("Row");
            uiTopRewardItem rewardItem = rewardRow.AddComponent<uiTopRewardItem>();
            rewardItem.m_RewardRoot = NewObj("RewardRoot", rewardRow).transform;
            // Both paging buttons send OnClickLRBtn to the row itself, so each copied row pages on
            // its own.
            rewardItem.m_BtnLeft = NewButton("BtnLeft", rewardRow, rewardRow, "OnClickLRBtn");
            rewardItem.m_BtnRight = NewButton("BtnRight", rewardRow, rewardRow, "OnClickLRBtn");
            // Four item slots, Item0 to Item3, under RewardRoot. Each has a frame sprite, a
            // texture and a count label.
            rewardItem.m_ItemRoot = new Transform[4];
            for (int i = 0; i < 4; ++i)
            {
                GameObject slot = NewObj("Item" + i, rewardItem.m_RewardRoot.gameObject);
                NewWidget<UISprite>("neikuang", slot);
                NewWidget<UITexture>("UI", slot);
                NewWidget<UILabel>("Num", slot);
                rewardItem.m_ItemRoot[i] = slot.transform;
            }
            // Rank icons in order: first, second, third, 4 to 10, and 11 to 100.
            rewardItem.m_RankIcons = new Transform[] { NewObj("Rank1", rewardRow).transform, NewObj("Rank2", rewardRow).transform, NewObj("Rank3", rewardRow).transform, NewObj("Rank4To10", rewardRow).transform, NewObj("Rank11To100", rewardRow).transform };
            rewardWnd.m_RewardList = NewGuildListView("RewardRows", reward, rewardRow);
            NewButton("BtnCloseReward", reward, root, "OnClickCloseRewardBtn");

            GameObject noReward = NewObj("WndRankNoReward", root);
            wnd.m_RankNoRewardInfo = noReward.transform;
            uiTopNoRewardWnd noRewardWnd = noReward.AddComponent<uiTopNoRewardWnd>();
            noRewardWnd.m_RewardTitle = NewWidget<UILabel>("Title", noReward);
            noRewardWnd.m_RewardContent = NewWidget<UILabel>("Content", noReward);
            // Same handler as the reward window's close button.
            NewButton("BtnCloseNoReward", noReward, root, "OnClickCloseRewardBtn");
            return root;
        }

        // 排行榜上看公会 (页面 38): 详情, 申请加入 (BtnApplyGuildInfo), 关闭 (BtnCloseGuildInfo)
        private static GameObject BuildTopGuildInfo()
        {
            GameObject root = new GameObject("Wnd_GuildInfo");
            uiTopGuildInfoWnd info = root.AddComponent<uiTopGuildInfoWnd>();
            info.m_Background = NewObj("Background", root).transform;
            // The same pair of detail windows as the guild list page, with the same label names;
            // index 0 of each array is the no-button window.
            GameObject noBtn = NewObj("WndDetailNoBtn", root);
            GameObject detail = NewObj("WndDetail", root);
            info.m_DetailWindowNoBtn = noBtn;
            info.m_DetailWindow = detail;
            info.m_DetailGuildName = NewLabels("DetailName", noBtn, detail);
            info.m_DetailGuildID = NewLabels("DetailID", noBtn, detail);
            info.m_DetailOwnerName = NewLabels("DetailOwner", noBtn, detail);
            info.m_DetailCreateDate = NewLabels("DetailDate", noBtn, detail);
            info.m_DetailDistrict = NewLabels("DetailDistrict", noBtn, detail);
            info.m_DetailLevel = NewLabels("DetailLevel", noBtn, detail);
            info.m_DetailMemberCount = NewLabels("DetailMembers", noBtn, detail);
            info.m_DetailSignature = NewLabels("DetailSignature", noBtn, detail);
            NewButton("BtnApplyGuildInfo", detail, root, "OnClickApplyGuild");
            // The close button sits on root rather than in a detail window, so it stays available
            // whichever detail window shows.
            NewButton("BtnCloseGuildInfo", root, root, "OnHideGuildInfo");
            return root;
        }
    }

    // 没有画面: 公会、贡献商店与排行榜页面上显示的文字一有变化就打印出来 ("screen: 路径 文字"),
    // 排行榜的每一项打印名次、名字与它显示的值
    public class CGuildScreen : MonoBehaviour
    {
        /// <summary>
        /// Names of the page roots as the builders create them. A page is watched only if its root
        /// has one of these names and is a direct child of this transform.
        /// </summary>
        static readonly string[] s_Pages = { "Wnd_Guild", "Wnd_ContriShop", "Wnd_Rank_", "Wnd_GuildInfo" };
        /// <summary>
        /// Last printed text for each label or row path. Entries are only added or overwritten,
        /// never removed.
        /// </summary>
        private Dictionary<string, string> m_Shown = new Dictionary<string, string>();

        /// <summary>
        /// Runs every frame. For each active page it prints changed label texts, touch points of
        /// selectable rows, and ranking entries that have data.
        /// </summary>
        void Update()
        {
            foreach (string name in s_Pages)
            {
                // Find looks only at direct children, so the pages must hang straight under the
                // camera.
                Transform page = transform.Find(name);
                if (null == page || !page.gameObject.activeInHierarchy)
                {
                    continue;
                }
                // GetComponentsInChildren without arguments skips inactive objects, so labels in
                // hidden sub windows are not printed until they show.
                foreach (UILabel label in page.GetComponentsInChildren<UILabel>())
                {
                    Show(Path(label.transform), label.text);
                }
                // 触摸选中一行 (列表有收选中的): 行的中心, 屏幕左上为原点
                foreach (DMListViewItem row in page.GetComponentsInChildren<DMListViewItem>())
                {
                    Vector3 at = ZaldaDor.Framework.Misc.CMiscHelp.GetLocalPositionReal(row.transform);
                    // Looks two levels up, from the row past Controler to the DMListView. In these
                    // pages only MemberRows is given a receiver, so only its rows get touch
                    // points.
                    if (null != row.transform.parent.parent.GetComponent<DMListView>().m_ActiveReceiver)
                    {
                        // Converts the row's centred local position to screen pixels and moves
                        // down by half the row length. With a 960 by 640 screen, at = (100, 50)
                        // and a length of 40, this gives (580, 290).
                        Show(Path(row.transform), "(Touch " + (0.5f * Screen.width + at.x) + " " + (0.5f * Screen.height - at.y + 0.5f * row.GetLength()) + ")");
                    }
                }
                foreach (uiTopListItem item in page.GetComponentsInChildren<uiTopListItem>())
                {
                    // The item's data sits in the non-public instance field m_item and is read
                    // through reflection. A null value means the item has nothing to show yet.
                    ZaldaDor.Logic.ITopListItem data = (ZaldaDor.Logic.ITopListItem)typeof(uiTopListItem).GetField("m_item", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(item);
                    if (null != data)
                    {
                        // The guild part is added only when _guildID is not 0. With a guild ID of
                        // 0, the line is just the rank, the name and the value.
                        Show(Path(item.transform), "rank " + data._rank + " " + data._name + (0 == data._guildID ? string.Empty : " (guild " + data._guildName + ")") + " value " + data._value);
                    }
                }
            }
        }

        /// <summary>
        /// Prints only on change. Null or empty text is skipped and leaves the stored text as it
        /// was, so a label that blanks and then returns to the same text prints nothing again.
        /// </summary>
        private void Show(string path, string text)
        {
            string old;
            if (!string.IsNullOrEmpty(text) && (!m_Shown.TryGetValue(path, out old) || old != text))
            {
                m_Shown[path] = text;
                Debug.Log("screen: " + path + " " + text);
            }
        }

        private string Path(Transform t)
        {
            // Builds the path from the page root down and stops at this transform, so paths start
            // with the page name; LabelMyContri gives "Wnd_ContriShop/LabelMyContri".
            return t.parent == transform ? t.name : Path(t.parent) + "/" + t.name;
        }
    }
}
