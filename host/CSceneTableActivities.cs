// The activity and task pages (jobs 26, 27), read off their scripts: the lobby pages Activity (16, the list of the
// server's activities and their sub-pages on one content object: gift code, level awards, fast level-up, "more to
// come"), the gift list (37), the sign-in (15), the online award (33) and the tasks (9, ScenePersonalWndTask with
// uiMainTask) that CDelayBindWndCtrl makes from text/uiPageCfg. Lists are DMListViews ("ActivityList/Controler/item1
// OnActive" selects a row); CHostLabelLog prints the labels that change, CHostSignInLog the sign-in's days.
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// Fills s_Prefabs with one builder per prefab path. Each builder starts from a new root
        /// GameObject on every call, so two windows built from the same path do not share a root.
        /// </summary>
        static partial void AddActivityPrefabs()
        {
            s_Prefabs["Prefab/Wnd_Activity"] = BuildActivity;
            s_Prefabs["Prefab/Wnd_GiftList"] = BuildGiftList;
            s_Prefabs["Prefab/Wnd_SignIn"] = BuildSignIn;
            s_Prefabs["Prefab/Wnd_OnlineAward"] = BuildOnlineAward;
            s_Prefabs["Prefab/Wnd_Task"] = BuildTask;
        }

        // 活动页: 左边活动列表 (行 uiActivityListItem), 右边各活动的分页 (都在 Content 上, 选中的那个开着)
        private static GameObject BuildActivity()
        {
            GameObject root = new GameObject("Wnd_Activity");
            ScenePersonalWndActivity wnd = root.AddComponent<ScenePersonalWndActivity>();
            // m_uiRoots has a single entry here: the child named Root.
            wnd.m_uiRoots = new GameObject[] { NewObj("Root", root) };
            NewButton("BtnActivityClose", root, root, "OnClkReturn2MainPage");
            uiServerActivity server = NewWidget<uiServerActivity>("ServerActivity", root);
            wnd.m_uiServerActivity = server;
            // The row template is made at the top level, not under root. All of its components and
            // labels are wired before NewRowList receives it as the list's row.
            GameObject row = new GameObject("ActivityRow");
            uiActivityListItem item = row.AddComponent<uiActivityListItem>();
            item.m_bgActive = NewObj("Active", row);
            item.m_bgDisactive = NewObj("Disactive", row);
            item.m_Description = NewWidget<UILabel>("Name", row);
            LogLabels(row, item.m_Description);
            server.m_activityList = NewRowList("ActivityList", server.gameObject, row);
            // Content carries both halves of each activity page: the page component (all four are
            // added to this one GameObject) and the page's visible root, which is a child of
            // Content.
            GameObject content = NewObj("Content", server.gameObject);
            server.m_activityContent = content.transform;

            // 礼品码: 输入 (InputGiftCode), 兑换 (BtnGiftExchange)
            uiActivityGiftCode code = content.AddComponent<uiActivityGiftCode>();
            // The pattern used for every page: the component sits on content, and m_uiRoot is its
            // own child (GiftCode here) that can be shown or hidden on its own.
            code.m_uiRoot = NewObj("GiftCode", content);
            code.m_uiGiftCode = NewInput("InputGiftCode", code.m_uiRoot);
            code.m_ActivityDesc = NewWidget<UILabel>("Desc", code.m_uiRoot);
            // The button itself sits under the GiftCode root, but content, the object holding
            // uiActivityGiftCode, is passed as the third argument.
            NewButton("BtnGiftExchange", code.m_uiRoot, content, "OnExchangeGift");

            // 等级奖励: 三档, 每档 LevelN/BtnAccept
            uiLevelAward level = content.AddComponent<uiLevelAward>();
            level.m_uiRoot = NewObj("LevelAward", content);
            level.m_uiActivity = NewObj("Awards", level.m_uiRoot);
            // The array size and the loop bound are both 3, giving children Level0, Level1 and
            // Level2 under Awards, in index order.
            level.m_uiAwardArr = new uiLevelAwardItem[3];
            for (int i = 0; i < 3; ++i)
            {
                uiLevelAwardItem award = NewWidget<uiLevelAwardItem>("Level" + i, level.m_uiActivity);
                // Unlike the gift code button, each award button passes its own award object as
                // the third argument. Only the transform of the returned GameObject is kept.
                award.m_accept_btn = NewButton("BtnAccept", award.gameObject, award.gameObject, "OnAcceptAward").transform;
                award.m_state_tag = NewObj("Tag", award.gameObject).transform;
                // m_state_desc is the object named Accepted, while m_state_tag is Tag.
                award.m_state_desc = NewObj("Accepted", award.gameObject).transform;
                award.m_award_icon = NewWidget<UITexture>("Icon", award.gameObject);
                award.m_award_icon_bg = NewWidget<UISprite>("IconBG", award.gameObject);
                award.m_award_desc = NewWidget<UILabel>("Desc", award.gameObject);
                award.m_award_count = NewWidget<UILabel>("Count", award.gameObject);
                LogLabels(award.gameObject, award.m_award_desc, award.m_award_count);
                level.m_uiAwardArr[i] = award;
            }

            // 快速冲级: 三档, 每档 FastN/BtnAccept (已领 Accepted, 未到 NotYet)
            uiActivityFastLevel fast = content.AddComponent<uiActivityFastLevel>();
            fast.m_uiRoot = NewObj("FastLevel", content);
            fast.m_uiActivity = NewObj("Awards", fast.m_uiRoot);
            fast.m_ShowDateAndDeclare = NewWidget<UILabel>("Declare", fast.m_uiRoot);
            fast.m_uiAwardArr = new uiLevelFastAwardItem[3];
            for (int i = 0; i < 3; ++i)
            {
                uiLevelFastAwardItem award = NewWidget<uiLevelFastAwardItem>("Fast" + i, fast.m_uiActivity);
                // m_accept_btn holds three transforms in a fixed order: the accept button at index
                // 0, Accepted at 1 and NotYet at 2.
                award.m_accept_btn = new Transform[] { NewButton("BtnAccept", award.gameObject, award.gameObject, "OnAcceptAward").transform,
                    NewObj("Accepted", award.gameObject).transform, NewObj("NotYet", award.gameObject).transform };
                award.m_award_count = NewWidget<UILabel>("Count", award.gameObject);
                award.m_award_icon = NewWidget<UITexture>("Icon", award.gameObject);
                LogLabels(award.gameObject, award.m_award_count);
                fast.m_uiAwardArr[i] = award;
            }
            // The declare label belongs to the FastLevel root, so it is registered once after the
            // loop rather than per award.
            LogLabels(fast.m_uiRoot, fast.m_ShowDateAndDeclare);

            uiWaitForMore more = content.AddComponent<uiWaitForMore>();
            // The "more to come" page gets only a root and no widgets.
            more.m_uiRoot = NewObj("WaitForMore", content);
            // The four pages are handled together through their shared base type, uiActivityPage,
            // which exposes m_uiRoot and enabled.
            foreach (uiActivityPage page in new uiActivityPage[] { code, level, fast, more })
            {
                // Each page is both hidden and disabled. Its root shows nothing, and as a disabled
                // MonoBehaviour it gets no Update calls until a selection turns it on.
                page.m_uiRoot.SetActive(false);
                page.enabled = false;       // 选中哪个活动才开哪个分页
            }
            return root;
        }

        // 礼包内容: 标题, 物品列表 (行 uiActivityGiftCelll), 领取 (BtnGiftAccept), 关闭 (BtnGiftListClose)
        private static GameObject BuildGiftList()
        {
            GameObject root = new GameObject("Wnd_GiftList");
            uiActivityGiftList wnd = root.AddComponent<uiActivityGiftList>();
            wnd.m_uiTitle = NewWidget<UILabel>("Title", root);
            // Only the accept button is stored on the window. The close button below is wired by
            // name alone and kept in no field.
            wnd.m_uiButton = NewButton("BtnGiftAccept", root, root, "OnAcceptGifts");
            NewButton("BtnGiftListClose", root, root, "OnCloseWnd");
            GameObject row = new GameObject("GiftRow");
            uiActivityGiftCelll cell = row.AddComponent<uiActivityGiftCelll>();
            cell.m_uiName = NewWidget<UILabel>("Name", row);
            cell.m_uiDesc = NewWidget<UILabel>("Desc", row);
            cell.m_uiCount = NewWidget<UILabel>("Count", row);
            cell.m_uiValid = NewWidget<UILabel>("Valid", row);
            cell.m_uiIcon = NewWidget<UITexture>("Icon", row);
            // IconBG is kept only as a transform; no sprite is created for it.
            cell.m_uiIconBg = NewObj("IconBG", row).transform;
            // Only the name and count labels are registered. Desc and Valid change without being
            // printed.
            LogLabels(row, cell.m_uiName, cell.m_uiCount);
            wnd.m_uiGiftList = NewRowList("GiftList", root, row);
            LogLabels(root, wnd.m_uiTitle);
            return root;
        }

        // 签到: 本月的日子五个一行 (uiSignInGroup), 月份与天数, 奖励说明; 打开就盖今天的章 (领今天的奖)
        private static GameObject BuildSignIn()
        {
            GameObject root = new GameObject("Wnd_SignIn");
            ScenePersonalWndSignIn wnd = root.AddComponent<ScenePersonalWndSignIn>();
            wnd.m_uiRoot = new GameObject[] { NewObj("Root", root), NewObj("Frame", root) };    // 关页面时第二个淡出后才关
            GameObject row = new GameObject("SignInRow");
            uiSignInGroup group = row.AddComponent<uiSignInGroup>();
            // The array size and the loop bound are both 5, giving Day0 to Day4 in each row.
            group.m_Items = new uiSignInItem[5];
            for (int i = 0; i < 5; ++i)
            {
                uiSignInItem day = NewWidget<uiSignInItem>("Day" + i, row);
                day.m_uiComplete = NewObj("Complete", day.gameObject);
                day.m_uiSeal = NewObj("Seal", day.gameObject);
                // The seal gets an Animation component, but no clip is assigned here.
                day.m_uiSeal.AddComponent<Animation>();
                day.m_uiComplete.SetActive(false);              // 印与已签的标记如预制件里那样先不显示
                day.m_uiSeal.SetActive(false);
                day.m_tag = NewObj("Vip", day.gameObject);
                day.m_count = NewWidget<UILabel>("Count", day.gameObject);
                day.m_icon = NewWidget<UITexture>("Icon", day.gameObject);
                day.m_viplevel = NewWidget<UISprite>("VipLevel", day.gameObject);
                NewButton("BtnDetail", day.gameObject, day.gameObject, "OnOpenDaetil");
                group.m_Items[i] = day;
            }
            // The list goes under the first root (Root), not under Frame.
            wnd.m_Viewlist = NewRowList("SignInList", wnd.m_uiRoot[0], row);
            // Day and month each use two digit sprites. CHostSignInLog reads index 1 as the tens
            // digit and index 0 as the units digit.
            wnd.m_uiSignInDay = new UISprite[] { NewWidget<UISprite>("Day0", root), NewWidget<UISprite>("Day1", root) };
            wnd.m_uiSignInMonth = new UISprite[] { NewWidget<UISprite>("Month0", root), NewWidget<UISprite>("Month1", root) };
            wnd.m_AwardDescription = NewWidget<UILabel>("AwardDesc", root);
            wnd.m_AwardDescTitle = NewWidget<UILabel>("AwardTitle", root);
            wnd.m_Description = NewObj("Description", root);
            NewButton("BtnSignInHelp", root, root, "OnOpenDescription");
            // The help close button sits inside Description, but root is passed as its third
            // argument, the same as the help open button.
            NewButton("BtnSignInHelpClose", wnd.m_Description, root, "OnCloseDescription");
            NewButton("BtnSignInClose", root, root, "OnCloseCallBack");
            // The item detail panel is filled with its widgets first and then hidden, so it starts
            // closed.
            uiItemDetail detail = NewWidget<uiItemDetail>("ItemDetail", root);
            detail.m_uiTexture = NewWidget<UITexture>("Icon", detail.gameObject);
            detail.m_uiName = NewWidget<UILabel>("Name", detail.gameObject);
            detail.m_fashion = NewWidget<UILabel>("Fashion", detail.gameObject);
            detail.m_detail = NewWidget<UILabel>("Detail", detail.gameObject);
            detail.m_drawFlag = NewObj("DrawFlag", detail.gameObject);
            detail.m_fashionFlag = NewObj("FashionFlag", detail.gameObject);
            detail.m_uiday = NewWidget<UILabel>("Day", detail.gameObject);
            detail.m_btRrecharge = NewObj("BtnRecharge", detail.gameObject);
            detail.m_uiBg = new GameObject[] { NewObj("BG0", detail.gameObject), NewObj("BG1", detail.gameObject) };
            detail.m_uiVip = NewWidget<UISprite>("Vip", detail.gameObject);
            detail.gameObject.SetActive(false);
            wnd.m_itemDetail = detail;
            // Description is hidden only after its close button has been made under it, so the
            // help panel starts closed.
            wnd.m_Description.SetActive(false);
            LogLabels(root, wnd.m_AwardDescTitle, wnd.m_AwardDescription);
            // Added last, on the same root as ScenePersonalWndSignIn, because CHostSignInLog finds
            // the window with GetComponent on its own object.
            root.AddComponent<CHostSignInLog>();
            return root;
        }

        // 在线奖励: 在线时间, 进度条, 四份奖励 (AwardN/BtnAccept), 关闭 (BtnOnlineClose)
        private static GameObject BuildOnlineAward()
        {
            GameObject root = new GameObject("Wnd_OnlineAward");
            uiOnlineAward wnd = root.AddComponent<uiOnlineAward>();
            wnd.m_uiRoot = NewObj("Root", root);
            wnd.m_uiContent = NewObj("Content", wnd.m_uiRoot);
            // Loading is a sibling of Content under Root, not part of Content.
            wnd.m_uiLoading = NewWidget<UITexture>("Loading", wnd.m_uiRoot);
            wnd.m_uiTotalProgress = NewObj("TotalProgress", wnd.m_uiContent).transform;
            wnd.m_uiCurProgress = NewObj("CurProgress", wnd.m_uiContent).transform;
            wnd.m_uiOnlineTime = NewWidget<UILabel>("OnlineTime", wnd.m_uiContent);
            wnd.m_CloseBtn = NewButton("BtnOnlineClose", root, root, "OnClkClose").transform;
            // The values are given to the awards in order: Award0 gets 0, Award1 gets 10, Award2
            // gets 30, Award3 gets 60. The array must have at least as many entries as the loop
            // runs (4), or minutes[i] throws.
            int[] minutes = { 0, 10, 30, 60 };
            wnd.m_uiAwardArr = new uiAcceptAward[4];
            wnd.m_uiProgressNode = new GameObject[4];
            for (int i = 0; i < 4; ++i)
            {
                uiAcceptAward award = NewWidget<uiAcceptAward>("Award" + i, wnd.m_uiContent);
                award.m_uiBackground = NewWidget<UISprite>("BG", award.gameObject);
                award.m_uiDesc = NewWidget<UILabel>("Desc", award.gameObject);
                award.m_uiAmount = NewWidget<UILabel>("Amount", award.gameObject);
                award.m_uiIcon = NewWidget<UITexture>("Icon", award.gameObject);
                award.m_MiniteLabel = NewWidget<UILabel>("Minutes", award.gameObject);
                award.TagMinite = minutes[i];
                GameObject btn = NewButton("BtnAccept", award.gameObject, award.gameObject, "OnClkAccept");
                // The sprite and box collider are added to the button object after NewButton
                // returns it, and both are stored on the award.
                award.m_uiBtnSpt = btn.AddComponent<UISprite>();
                award.m_uiBtnBox = btn.AddComponent<BoxCollider>();
                wnd.m_uiAwardArr[i] = award;
                // Node0 to Node3 are made beside the awards under Content. m_uiProgressNode[i] and
                // m_uiAwardArr[i] refer to the same step.
                wnd.m_uiProgressNode[i] = NewObj("Node" + i, wnd.m_uiContent);
            }
            LogLabels(root, wnd.m_uiOnlineTime);
            return root;
        }

        // 任务页: 分页 (BtnTaskMain, BtnTaskDaily, BtnTaskWeekly); 主线 (uiMainTask: 列表与 PanelShared/.../wndMain 的
        // 说明、进度、奖励与领奖 btn_GetAward); 日常与每周的列表 (OtherList, 行 uiTaskItemOther, 领奖 BtnGetAward);
        // 活跃度 (Daily/LabelActive) 与三个宝箱 (BtnBox0..2)
        private static GameObject BuildTask()
        {
            GameObject root = new GameObject("Wnd_Task");
            ScenePersonalWndTask wnd = root.AddComponent<ScenePersonalWndTask>();
            NewButton("BtnTaskMain", root, root, "OnClkMainTask");
            NewButton("BtnTaskDaily", root, root, "OnClkDailyTask");
            NewButton("BtnTaskWeekly", root, root, "OnClkWeeklyTask");
            // The close button is made with NewCameraButton, which takes no third GameObject
            // argument, unlike the three tab buttons above.
            NewCameraButton("BtnTaskClose", root, "OnClkReturn2MainPage");

            // The calls run innermost first, so the path is
            // root/PanelShared/uiRootMin/uiRoot/wndMain, and main is the deepest object.
            GameObject main = NewObj("wndMain", NewObj("uiRoot", NewObj("uiRootMin", NewObj("PanelShared", root))));
            GameObject right = NewObj("right", main);
            UILabel desc = NewWidget<UILabel>("LabelDescription", right);
            UILabel factor = NewWidget<UILabel>("LabelFactor", right);
            // btn_GetAward passes root as its third argument, and it gets a UIButton plus a child
            // sprite named button.
            GameObject getAward = NewButton("btn_GetAward", right, root, "OnClkGetAward");
            getAward.AddComponent<UIButton>();
            NewWidget<UISprite>("button", getAward);
            // These three objects are created only so they exist in the tree; no field keeps them.
            NewObj("SpriteDone", right);
            NewObj("bgDone", right);
            NewObj("bgNotDone", right);
            UILabel[] gifts = new UILabel[3];
            for (int i = 0; i < 3; ++i)
            {
                // Gift children are numbered from 1 (gift1 to gift3) while the array index starts
                // at 0.
                GameObject gift = NewObj("gift" + (i + 1), right);
                gifts[i] = NewWidget<UILabel>("Label", gift);
                NewWidget<UITexture>("icon", gift);
            }
            LogLabels(right, desc, factor, gifts[0], gifts[1], gifts[2]);
            GameObject mainRow = new GameObject("MainRow");
            uiTaskItemMain mainItem = mainRow.AddComponent<uiTaskItemMain>();
            mainItem.m_bgActive = NewObj("Active", mainRow);
            mainItem.m_bgDisactive = NewObj("Disactive", mainRow);
            mainItem.m_bgDisEnable = NewObj("DisEnable", mainRow);
            mainItem.m_spriteDoing = NewObj("Doing", mainRow);
            mainItem.m_Description = NewWidget<UILabel>("State", mainRow);
            // uiMainTask is added to root itself, and its MainList is a direct child of root, not
            // of wndMain.
            uiMainTask mainTask = root.AddComponent<uiMainTask>();
            mainTask.m_uiListMain = NewRowList("MainList", root, mainRow);
            wnd.m_uiMainTask = mainTask;

            wnd.m_uiOtherRoot = NewObj("Other", root);
            GameObject row = new GameObject("TaskRow");
            uiTaskItemOther other = row.AddComponent<uiTaskItemOther>();
            other.m_Description = NewWidget<UILabel>("Desc", row);
            other.m_Step = NewWidget<UILabel>("Step", row);
            // Each task row's button passes the row as its third argument, and the same GameObject
            // gets both the UIButton and the UISprite stored on uiTaskItemOther.
            GameObject btn = NewButton("BtnGetAward", row, row, "OnClkGetAward");
            other.m_btnGetAward = btn.AddComponent<UIButton>();
            other.m_imageGetAward = btn.AddComponent<UISprite>();
            other.m_allreadyGet = NewObj("AllreadyGet", row);
            other.m_bgDone = NewObj("bgDone", row);
            other.m_bgNotDone = NewObj("bgNotDone", row);
            other.mGeted = NewObj("Geted", row);
            other.m_wndGifts = new Transform[3];
            for (int i = 0; i < 3; ++i)
            {
                // The gift slots follow the same gift1 to gift3 naming as the main task's right
                // panel, each with a Label and an icon.
                other.m_wndGifts[i] = NewObj("gift" + (i + 1), row).transform;
                NewWidget<UILabel>("Label", other.m_wndGifts[i].gameObject);
                NewWidget<UITexture>("icon", other.m_wndGifts[i].gameObject);
            }
            LogLabels(row, other.m_Description, other.m_Step);
            wnd.m_uiOtherList = NewRowList("OtherList", wnd.m_uiOtherRoot, row);

            wnd.m_uiDailyRoot = NewObj("Daily", root);
            wnd.m_uiActiveValue = NewWidget<UILabel>("LabelActive", wnd.m_uiDailyRoot);
            wnd.m_uiDailyBox = new GameObject[3];
            UILabel[] boxes = new UILabel[3];
            for (int i = 0; i < 3; ++i)
            {
                // All three boxes are buttons with root as the third argument and the same handler
                // name, OnClkDailyBox. Each is also stored in m_uiDailyBox by index.
                wnd.m_uiDailyBox[i] = NewButton("BtnBox" + i, wnd.m_uiDailyRoot, root, "OnClkDailyBox");
                boxes[i] = NewWidget<UILabel>("Label", wnd.m_uiDailyBox[i]);
            }
            // The active-value label and the three box labels are registered together on the Daily
            // root.
            LogLabels(wnd.m_uiDailyRoot, wnd.m_uiActiveValue, boxes[0], boxes[1], boxes[2]);
            return root;
        }
    }

    // 签到页: 签到的天数 (两个数字图), 每天的奖励数与它的印 (已签 Complete, 今天盖上的 Seal), 变了就打印
    public class CHostSignInLog : MonoBehaviour
    {
        /// <summary>
        /// Holds the last printed line. It starts as null, so the first full reading always prints.
        /// </summary>
        private string m_Shown;

        /// <summary>
        /// Polls every frame and rebuilds the whole line from the current widgets. It prints only
        /// when the line differs from m_Shown.
        /// </summary>
        void Update()
        {
            // Looked up on each call, so this component works only on the same GameObject as
            // ScenePersonalWndSignIn, which BuildSignIn sets up.
            ScenePersonalWndSignIn wnd = GetComponent<ScenePersonalWndSignIn>();
            // Nothing prints until the units digit sprite has a name. Only index 0 is checked
            // here.
            if (string.IsNullOrEmpty(wnd.m_uiSignInDay[0].spriteName))
            {
                return;
            }
            // The tens name comes before the units name before parsing. For example, "1" and "2"
            // become "12", which parses to 12, and "0" and "7" give 7. Both sprite names must be
            // digits for int.Parse to succeed.
            string text = "sign-in day " + int.Parse(wnd.m_uiSignInDay[1].spriteName + wnd.m_uiSignInDay[0].spriteName);
            // Without includeInactive, GetComponentsInChildren returns only components on active
            // objects. Days in hidden rows are therefore left out of the line.
            foreach (uiSignInItem day in GetComponentsInChildren<uiSignInItem>())
            {
                // Each day adds its count text, then " signed" if Complete is shown and " stamped"
                // if Seal is shown, in that order.
                text += " | " + day.m_count.text + (day.m_uiComplete.activeSelf ? " signed" : string.Empty) + (day.m_uiSeal.activeSelf ? " stamped" : string.Empty);
            }
            // Because the line is rebuilt every frame, this comparison keeps an unchanged screen
            // from printing again.
            if (text != m_Shown)
            {
                m_Shown = text;
                Debug.Log("screen: " + text);
            }
        }
    }
}
