// The lobby pages of friends (page 3), mail (page 4) and the player card (page 8), read off their scripts:
// ScenePersonalWndFriends with its two lists (friends, search) and their items (LogicFriendItem,
// logicSearchItem), ScenePersonalWndMessage with its list of uiMsgCell, and ScenePersonalWndCard ("Wnd_Card")
// with the card's view (uiCardWndView), its edit (uiCardWndEdit), the photo edit (uiPhotoEdit) and the photo
// view (uiPhotoView). A list item is a prefab the list clones ("ListSearch/Controler/item0"); the typed line
// "ITEM OnActive" chooses it, as a touch on the list does, and shows its buttons. The lobby's "UI Root/Camera",
// which the friend item and the card look up, is the lobby's button handlers under that name.
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// The three page builders are keyed by their resource paths. In the Personal scene a
        /// top-level "UI Root" with a "Camera" child carrying a disabled ScenePersonalBtnCallBack
        /// is created, so it exists for the friend item and the card to look up by that path.
        /// </summary>
        static partial void AddFriendPrefabs()
        {
            s_Prefabs["ui/personal/UIFriends/Wnd_Friends"] = BuildFriends;
            s_Prefabs["ui/personal/message/Wnd_Message"] = BuildMessage;
            s_Prefabs["ui/personal/UICard/Wnd_Card"] = BuildCard;
            AddToScene("Personal", () =>
            {
                // 按钮处理在此只为按名字找到它的代码 (好友项, 名片): 不自己运行
                NewObj("Camera", NewObj("UI Root", null)).AddComponent<ScenePersonalBtnCallBack>().enabled = false;
            });
        }

        // 列表: 带裁剪面板的 DMListView, 克隆 item (不在页面之内的预制件)
        private static DMListView NewItemList(string name, GameObject parent, GameObject item)
        {
            // The panel object is the list itself. NGUI's clipRange holds the centre in x and y
            // and the size in z and w, so this clips a 400 by 400 area centred on the panel.
            UIPanel panel = NewWidget<UIPanel>(name, parent);
            panel.clipRange = new Vector4(0, 0, 400, 400);
            DMListView list = panel.gameObject.AddComponent<DMListView>();
            // The template stays where the caller created it, without a parent. Only its transform
            // is handed to the list as the child to clone.
            list.m_child = item.transform;
            list.m_ActiveReceiver = parent;                 // 触摸选中一项: 页面的 OnShowMenu (玩家菜单, 邮件详情)
            list.m_ActiveReceiverName = "OnShowMenu";
            // DMListViewItem is added to the template itself, so every clone carries it next to
            // the item's own script. Each caller then sets m_bEnableActiveMulti on the returned
            // list.
            item.AddComponent<DMListViewItem>();
            return list;
        }

        // 好友页: 好友/关注/粉丝 列表 (BtnFriendList, BtnFocusList, BtnFansList), 找人 (BtnAddFriend: 附近的人;
        // InputSearchKey 与 BtnSearchPlayer: 按名字或 ID)
        private static GameObject BuildFriends()
        {
            // This root is not deactivated first, so ScenePersonalWndFriends' Awake runs at
            // AddComponent before the fields below are set. Only its later callbacks see them.
            GameObject root = new GameObject("Wnd_Friends");
            ScenePersonalWndFriends wnd = root.AddComponent<ScenePersonalWndFriends>();
            NewObj("Btn_ClikRole", NewObj("Panel", root));
            wnd.m_WndList = NewObj("WndList", root).transform;
            // The tab buttons are placed inside WndList but target the root, so their handlers go
            // to the window script, not to WndList.
            GameObject tabs = wnd.m_WndList.gameObject;
            NewButton("BtnFriendList", tabs, root, "ClkShowFriends");
            NewButton("BtnFocusList", tabs, root, "ClkShowFocus");
            NewButton("BtnFansList", tabs, root, "ClkShowFans");
            NewButton("BtnAddFriend", tabs, root, "OnClkAddFriend");
            // Each of the three tabs has an Active and a DisActive marker, six plain objects in
            // all, under WndList.
            wnd.m_SpritFriendActive = NewObj("FriendActive", tabs);
            wnd.m_SpritFriendDisActive = NewObj("FriendDisActive", tabs);
            wnd.m_SpritFocusActive = NewObj("FocusActive", tabs);
            wnd.m_SpritFocusDisActive = NewObj("FocusDisActive", tabs);
            wnd.m_SpritFansActive = NewObj("FansActive", tabs);
            wnd.m_SpritFansDisActive = NewObj("FansDisActive", tabs);
            wnd.m_WndSearch = NewObj("WndSearch", root).transform;
            // The object NewInput returns is stored as is here. The card's edit pane below instead
            // takes the UIInput from that object's parent.
            wnd.m_LabelSearchKey = NewInput("InputSearchKey", wnd.m_WndSearch.gameObject);
            NewButton("BtnSearchPlayer", wnd.m_WndSearch.gameObject, root, "OnClkSearch");

            // 好友项: 选中后显示删除 (Btn_Delete) 与看名片 (BtnFriendCard)
            GameObject friend = new GameObject("FriendItem");
            LogicFriendItem f = friend.AddComponent<LogicFriendItem>();
            f.m_ActiveRoot = NewObj("Active", friend);
            // Delete and card buttons sit under Active with the item as target, so their handlers
            // go to that item's LogicFriendItem. Because Active is hidden just after, they show
            // only once the item is chosen.
            NewButton("Btn_Delete", f.m_ActiveRoot, friend, "OnClkDelete");
            NewButton("BtnFriendCard", f.m_ActiveRoot, friend, "OnClkShowBusinessCard");
            f.m_ActiveRoot.SetActive(false);
            f.m_DisActiveRoot = NewObj("DisActive", friend);
            f.m_Head = NewWidget<UITexture>("Head", friend);
            f.m_Level = NewWidget<UILabel>("Level", friend);
            f.m_VipSprite = NewWidget<UISprite>("Vip", friend);
            f.m_LabelName = NewWidget<UILabel>("Name", friend);
            f.m_InGame = NewObj("InGame", friend);
            f.m_OnLine = NewObj("OnLine", friend);
            f.m_OffLine = NewObj("OffLine", friend);
            wnd.m_ListFriends = NewItemList("ListFriends", root, friend);
            wnd.m_ListFriends.m_bEnableActiveMulti = true;       // 同一项再触摸, 再打开它的菜单

            // 搜索项: 选中后显示关注 (BtnFollow) 与看名片 (BtnSearchCard)
            GameObject found = new GameObject("SearchItem");
            logicSearchItem s = found.AddComponent<logicSearchItem>();
            s.m_ActiveRoot = NewObj("Active", found);
            NewButton("BtnFollow", s.m_ActiveRoot, found, "OnClkFocus");
            NewButton("BtnSearchCard", s.m_ActiveRoot, found, "OnClkViewCard");
            s.m_ActiveRoot.SetActive(false);
            s.m_DisActiveRoot = NewObj("DisActive", found);
            s.m_LabelName = NewWidget<UILabel>("Name", found);
            s.m_LabelLevel = NewWidget<UILabel>("Level", found);
            s.m_SpriteVIP = NewWidget<UISprite>("Vip", found);
            s.m_LabelDistance = NewWidget<UILabel>("Distance", found);
            s.m_HeadPhoto = NewWidget<UITexture>("Head", found);
            s.m_IfInGame = NewObj("InGame", found);
            s.m_OnLine = NewObj("OnLine", found);
            s.m_OffLine = NewObj("OffLine", found);
            wnd.m_ListSearch = NewItemList("ListSearch", root, found);
            wnd.m_ListSearch.m_bEnableActiveMulti = true;       // 同一项再触摸, 再打开它的菜单
            return root;
        }

        // 留言页: 系统 (BtnSystemMsg) 与玩家 (BtnPlayerMsg) 两个标签, 邮件列表 ListMail; 邮件项选中 (OnActive) 即读,
        // 附件由 BtnTakeAttachment 领取
        private static GameObject BuildMessage()
        {
            GameObject root = new GameObject("Wnd_Message");
            ScenePersonalWndMessage wnd = root.AddComponent<ScenePersonalWndMessage>();
            wnd.m_WndMain = NewObj("WndMain", root).transform;
            // Both tab buttons target the window root, and only their transforms are kept. Each
            // gets its own child named "root" holding two tab objects, so the two "root" objects
            // share a name under different parents.
            wnd.m_BtnSystemMsg = NewButton("BtnSystemMsg", wnd.m_WndMain.gameObject, root, "OnOpenSystemMsgProc").transform;
            wnd.m_BtnPlayerMsg = NewButton("BtnPlayerMsg", wnd.m_WndMain.gameObject, root, "OnOpenPlayerMsgProc").transform;
            GameObject systemTabs = NewObj("root", wnd.m_BtnSystemMsg.gameObject), playerTabs = NewObj("root", wnd.m_BtnPlayerMsg.gameObject);
            NewObj("systemTab1", systemTabs);
            NewObj("systemTab2", systemTabs);
            NewObj("playerTab1", playerTabs);
            NewObj("playerTab2", playerTabs);
            wnd.m_SignEmptyMsg = NewObj("SignEmpty", wnd.m_WndMain.gameObject).transform;
            wnd.m_SignUnreadMsg = NewObj("SignUnread", wnd.m_WndMain.gameObject).transform;
            wnd.m_InteractiveMenu = NewObj("InteractiveMenu", root).transform;
            wnd.m_WndDetail = NewObj("WndDetail", root).transform;
            // The receive-gift button in the detail pane sends OnCloseUnDoDissolveProc to the
            // window script.
            wnd.m_BtnReceiveGift = NewButton("BtnReceiveGift", wnd.m_WndDetail.gameObject, root, "OnCloseUnDoDissolveProc").transform;
            wnd.m_AppendMsg = NewWidget<UILabel>("AppendMsg", wnd.m_WndDetail.gameObject);
            wnd.m_GiftImage = NewWidget<UISprite>("GiftImage", wnd.m_WndDetail.gameObject);
            wnd.m_ReceivedSign = NewWidget<UISprite>("ReceivedSign", wnd.m_WndDetail.gameObject);
            wnd.m_WndReceiveTip = NewObj("WndReceiveTip", root).transform;
            wnd.m_WndDetail.gameObject.AddComponent<CHostWndLog>();      // 详情页的文字打印出来

            GameObject item = new GameObject("MailItem");
            uiMsgCell cell = item.AddComponent<uiMsgCell>();
            // The mail template carries three state transforms and four type sprites, State0 to
            // State2 and Type0 to Type3.
            cell.m_StateList = new Transform[3];
            for (int i = 0; i < 3; ++i)
            {
                cell.m_StateList[i] = NewObj("State" + i, item).transform;
            }
            cell.m_TypeImage = new UISprite[4];
            for (int i = 0; i < 4; ++i)
            {
                cell.m_TypeImage[i] = NewWidget<UISprite>("Type" + i, item);
            }
            cell.m_PlayerPhoto = NewWidget<UITexture>("Photo", item);
            cell.m_Title = NewWidget<UILabel>("Title", item);
            cell.m_Description = NewWidget<UILabel>("Description", item);
            cell.m_Time = NewWidget<UILabel>("Time", item);
            // The attachment button targets the item, so OnClkGet reaches that clone's uiMsgCell.
            // Only its transform is stored.
            cell.m_BtnReceive = NewButton("BtnTakeAttachment", item, item, "OnClkGet").transform;
            cell.m_NotReceive = NewWidget<UISprite>("NotReceive", item);
            cell.m_AlreadyReceived = NewWidget<UISprite>("AlreadyReceived", item);
            cell.m_DetailSign = NewWidget<UISprite>("DetailSign", item);
            cell.m_CharmValueRoot = NewObj("Charm", item).transform;
            // The charm value's Ones and Tens sprites are children of Charm, not of the item.
            cell.m_CharmValueOnes = NewWidget<UISprite>("Ones", cell.m_CharmValueRoot.gameObject);
            cell.m_CharmValueTens = NewWidget<UISprite>("Tens", cell.m_CharmValueRoot.gameObject);
            wnd.m_MessageList = NewItemList("ListMail", root, item);
            wnd.m_MessageList.m_bEnableActiveMulti = true;       // 同一项再触摸, 再打开它的菜单
            return root;
        }

        // 名片页 "Wnd_Card": 查看 (赞 Btn_Prise, 关注 Btn_Focus, 相册 photo0..7), 编辑 (Btn_Edit, 输入 InputCardSign
        // InputCardHomeTown InputCardDescription, 保存 Btn_Save, 换相片 BtnPhotoEdit -> BtnPhotoLib), 相片编辑
        // (BtnPhotoOK 上传), 相片查看 (BtnAsHead 设为头像, BtnDeletePhoto, BtnPhotoBack)
        private static GameObject BuildCard()
        {
            GameObject root = new GameObject("Wnd_Card");
            // The card script gets no fields here. Everything below is reached through object
            // names under SubWnd_Main, SubWnd_EditPhoto and SubWnd_ViewPhoto.
            root.AddComponent<ScenePersonalWndCard>();
            NewObj("Btn_ClikRole", NewObj("Panel", root));
            GameObject main = NewObj("SubWnd_Main", root);

            GameObject view = NewObj("SubWnd_ViewCard", main);
            // The chain builds SubWnd_ViewCard/panel1/wnd/infomation/info. These names, including
            // the spelling "infomation", are the path the objects sit at.
            GameObject wnd = NewObj("wnd", NewObj("panel1", view));
            GameObject info = NewObj("info", NewObj("infomation", wnd));
            List<UILabel> shown = new List<UILabel>();
            // Twelve labels go under info. Together with labelDistance and label(exp) below,
            // fourteen labels reach LogLabels. "label(Title)" and "label(Title)1" are two
            // different objects.
            foreach (string label in new[] { "label(name)", "label_Charm", "label(Title)", "label_StarSign", "label(hometown)", "label_Sign", "label_fashion", "label_Profile", "label(lv)", "label_Priased", "label(id)", "label(Title)1" })
            {
                shown.Add(NewWidget<UILabel>(label, info));
            }
            NewWidget<UISprite>("SpriteVip", info);
            NewObj("GameObject", info);
            // photo_avatar, like the album below, is put under infomation (info's parent), not
            // under info.
            NewWidget<UITexture>("photo_avatar", info.transform.parent.gameObject);
            GameObject other = NewObj("subWndOther", wnd);
            shown.Add(NewWidget<UILabel>("labelDistance", other));
            // A UIButton is added to the object NewButton returns for Btn_Prise. The button's
            // handler targets the view object.
            NewButton("Btn_Prise", other, view, "OnClkPrise").AddComponent<UIButton>();
            GameObject exp = NewObj("exp", NewObj("subWndMine", wnd));
            NewWidget<UISprite>("Sprite(Exp2)", exp);
            shown.Add(NewWidget<UILabel>("label(exp)", exp));
            LogLabels(view, shown.ToArray());
            GameObject album = NewObj("album", info.transform.parent.gameObject);
            uiPhotoRoot photos = album.AddComponent<uiPhotoRoot>();
            photos.m_PhotoItems = new UITexture[8];
            photos.m_PhotoWaits = new UITexture[8];
            for (int i = 0; i < 8; ++i)
            {
                // Eight slots, photo0 to photo7, each send OnClkPhotoView plus their index to the
                // view. Each slot gets a BoxCollider and a Texture and a Wait child at the same
                // index in both arrays.
                GameObject slot = NewButton("photo" + i, album, view, "OnClkPhotoView" + i);
                slot.AddComponent<BoxCollider>();
                photos.m_PhotoItems[i] = NewWidget<UITexture>("Texture", slot);
                photos.m_PhotoWaits[i] = NewWidget<UITexture>("Wait", slot);
            }
            GameObject buttons = NewObj("ButtonAnchor", NewObj("bg", NewObj("panel0", view)));
            GameObject focus = NewButton("Btn_Focus", buttons, view, "OnClkFocus");
            focus.AddComponent<BoxCollider>();
            NewWidget<UISprite>("Sprite (attentionButton)", focus);
            // uiCardWndView is added only after its whole subtree exists. Because the object is
            // active, its Awake runs here with every child already in place.
            view.AddComponent<uiCardWndView>();

            GameObject edit = NewObj("editCard", main);
            uiCardWndEdit e = edit.AddComponent<uiCardWndEdit>();
            // The UIInput is taken from the parent of the object NewInput returns, in contrast to
            // the friends page's search key.
            e.m_InputDescription = NewInput("InputCardDescription", edit).transform.parent.GetComponent<UIInput>();
            e.m_InputSign = NewInput("InputCardSign", edit).transform.parent.GetComponent<UIInput>();
            e.m_InputHomeTown = NewInput("InputCardHomeTown", edit).transform.parent.GetComponent<UIInput>();
            e.m_LabelTitle = NewWidget<UILabel>("Title", edit);
            e.m_LabelStarSign = NewWidget<UILabel>("StarSign", edit);
            e.m_LabelName = NewWidget<UILabel>("Name", NewObj("Info", edit));
            e.m_LabelCharm = NewWidget<UILabel>("Charm", edit);
            e.m_LabelFashion = NewWidget<UILabel>("Fashion", edit);
            e.m_LabelUsrID = NewWidget<UILabel>("UserId", edit);
            e.m_LabelLevel = NewWidget<UILabel>("Level", edit);
            e.m_VIPLevel = NewWidget<UISprite>("Vip", edit);
            e.m_Head = NewWidget<UITexture>("Head", edit);
            // Both the edit pane and the two photo windows below keep a reference to the card
            // root.
            e.m_GameObjCardRoot = root;
            e.m_GameObjSelectDevicePhoto = NewObj("SelectDevicePhoto", edit);
            NewButton("BtnPhotoLib", e.m_GameObjSelectDevicePhoto, edit, "OnClkPhotoDevicePhotoLib");
            NewButton("BtnPhotoCamera", e.m_GameObjSelectDevicePhoto, edit, "OnClkPhotoDeviceCamera");
            NewButton("BtnPhotoDeviceCancel", e.m_GameObjSelectDevicePhoto, edit, "OnClkCanclePhotoDevice");
            NewButton("BtnPhotoEdit", edit, edit, "OnClkPhotoEdit");
            e.m_MyCurLevelProgress = NewWidget<UISprite>("Exp", edit);
            e.m_ExperienceBar = NewWidget<UILabel>("ExpText", edit);
            e.m_GuildName = NewWidget<UILabel>("Guild", edit);
            e.m_WndStarSign = NewObj("WndStarSign", edit);
            e.m_StarSignAniRoot = NewObj("StarSignAni", e.m_WndStarSign);
            // The title list is built by BuildTitleList under main, with the edit pane and the
            // card root passed in, and its result is kept by the edit script.
            e.m_WndTitleList = BuildTitleList(main, edit, root);
            e.m_StatusLocation = NewObj("StatusLocation", edit).transform;

            GameObject shared = NewObj("PanelShared", main);
            GameObject rb = NewObj("anchorRB", shared);
            // Btn_Edit sends OnClkEdit to the card root's script, while Btn_Save sends OnClkSave
            // to the edit pane's. Both sit under the shared anchorRB.
            NewButton("Btn_Edit", rb, root, "OnClkEdit");
            NewButton("Btn_Save", rb, edit, "OnClkSave");
            GameObject lt = NewObj("anchorLT", shared);
            NewObj("SpriteCard", lt);
            NewObj("SpriteEdit", lt);
            GameObject rt = NewObj("anchorRT", shared);
            NewButton("Btn_Lover", rt, root, "OnClkToLover");      // the couple card (the marriage job's)
            // Btn_Partner calls the same OnClkToLover on the root as Btn_Lover does.
            NewButton("Btn_Partner", rt, root, "OnClkToLover");

            GameObject photoEdit = NewObj("SubWnd_EditPhoto", root);
            uiPhotoEdit pe = photoEdit.AddComponent<uiPhotoEdit>();
            photoEdit.AddComponent<UserGuideCheckStep>().ID = "0,0";
            pe.m_ObjCardRoot = root;
            pe.m_TextureTarget = NewWidget<UITexture>("TextureTarget", photoEdit);
            pe.m_TextureSelect = NewWidget<UITexture>("TextureSelect", photoEdit);
            // OK and cancel target the photo-edit object itself, so both handlers go to
            // uiPhotoEdit.
            NewButton("BtnPhotoOK", photoEdit, photoEdit, "OnClkOK");
            NewButton("BtnPhotoCancel", photoEdit, photoEdit, "OnClkCancel");

            GameObject photoView = NewObj("SubWnd_ViewPhoto", root);
            uiPhotoView pv = photoView.AddComponent<uiPhotoView>();
            pv.m_ObjCardRoot = root;
            // The button objects for setting a head and deleting are stored on uiPhotoView. The
            // back button is wired but not stored.
            pv.m_btnAsHead = NewButton("BtnAsHead", photoView, photoView, "OnClkSetAsHead");
            pv.m_btnDelete = NewButton("BtnDeletePhoto", photoView, photoView, "OnClkDelete");
            NewButton("BtnPhotoBack", photoView, photoView, "OnClkCancel");
            pv.m_objWait = NewObj("Wait", photoView);
            // Both textures are children of PanelImage, which is itself a UIPanel widget under
            // SubWnd_ViewPhoto.
            pv.m_PanelImage = NewWidget<UIPanel>("PanelImage", photoView);
            pv.m_Texture0 = NewWidget<UITexture>("Texture0", pv.m_PanelImage.gameObject);
            pv.m_Texture1 = NewWidget<UITexture>("Texture1", pv.m_PanelImage.gameObject);
            return root;
        }
    }
}
