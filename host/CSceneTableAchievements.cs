// The achievement, lottery wheel, wish fountain and workshop pages (jobs 28, 30, 31), read off their scripts: the
// lobby pages Achievement (25), Lottery (14), Wish (22, "Wnd_Draw", as uiLendgeItem finds it) and WorkShop (29) that
// CDelayBindWndCtrl makes from text/uiPageCfg, and the achievement museum that CAchievementMuseumMgr loads by path.
// A list is a DMListView whose row template is a switched-off child; its rows are "item0", "item1"... under its
// "Controler" (typed lines: "AchList/Controler/item1 OnClick", "BlueprintList/Controler/item0 OnActive").
// Nothing is drawn, so CHostLabelLog prints the labels that change (`screen: Parent/Label text`).
using System;
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// Registers five pages by path; lookups ignore case.
        /// </summary>
        static partial void AddAchievementPrefabs()
        {
            s_Prefabs["ui/accomplishment/Wnd_Achievement"] = BuildAchievement;
            s_Prefabs["ui/AchievementMuseum/AchievementMuseum"] = BuildAchievementMuseum;
            s_Prefabs["ui/personal/Lottery/Wnd_Lottery"] = BuildLottery;
            s_Prefabs["ui/DrawAPrizes/Wnd_Draw"] = BuildWish;
            s_Prefabs["ui/Workshop/Wnd_WorkShop"] = BuildWorkShop;
        }

        // 打印这些标签的新文字
        private static void LogLabels(GameObject obj, params UILabel[] labels)
        {
            // Each call adds another CHostLabelLog, so an object given labels twice logs them
            // through two components.
            obj.AddComponent<CHostLabelLog>().m_Labels = labels;
        }

        private static UISprite NewSpriteButton(string name, GameObject parent, GameObject target, string functionName)
        {
            // Returns the sprite on the button's own object; the click itself still goes to
            // target.
            return NewButton(name, parent, target, functionName).AddComponent<UISprite>();
        }

        // 成就页: 左边成就列表 (行 uiSubItem, 点击 OnClkItem), 右边选中成就的称号、条件、进度与奖励, 领奖 (BtnAchDraw)
        private static GameObject BuildAchievement()
        {
            // The window script sits on the root, and every button on the page sends to it.
            GameObject root = new GameObject("Wnd_Achievement");
            uiAchievementWnd wnd = root.AddComponent<uiAchievementWnd>();
            // The row template has no parent yet and no click target; NewRowList later moves it
            // under the list.
            GameObject row = NewButton("AchRow", null, null, "OnClkItem");
            uiSubItem sub = row.AddComponent<uiSubItem>();
            sub.m_name = NewWidget<UILabel>("Name", row);
            // Two state objects, Normal at index 0 and Selected at index 1.
            sub.m_stateWnd = new GameObject[] { NewObj("Normal", row), NewObj("Selected", row) };
            sub.m_uiReach = NewObj("Reach", row);
            // The logger is attached to the template before NewRowList switches the template off.
            LogLabels(row, sub.m_name);
            wnd.m_uiItemList = NewRowList("AchList", root, row);

            // The detail area holds everything shown for the selected achievement.
            GameObject detail = NewObj("Detail", root);
            wnd.m_uiIcon = NewWidget<UITexture>("Icon", detail);
            wnd.m_titleTag = NewObj("TitleTag", detail);
            wnd.m_uiTitle = NewWidget<UILabel>("Title", detail);
            wnd.m_uiCondition = NewWidget<UILabel>("Condition", detail);
            // Three progress transforms but only one progress label, which is logged.
            wnd.m_uiProgress = new Transform[] { NewObj("Progress0", detail).transform, NewObj("Progress1", detail).transform, NewObj("Progress2", detail).transform };
            wnd.m_labProgress = NewWidget<UILabel>("Progress", detail);
            wnd.m_uiReward = new Transform[2];
            UILabel[] counts = new UILabel[2];
            for (int i = 0; i < 2; ++i)
            {
                GameObject reward = NewObj("Reward" + i, detail);
                // Each reward slot gets a count label "x2" and an icon "iconTexture". Only the
                // labels are kept, in counts, for logging.
                counts[i] = NewWidget<UILabel>("x2", reward);
                NewWidget<UITexture>("iconTexture", reward);
                wnd.m_uiReward[i] = reward.transform;
            }
            // A UIButton on the same object as the UIButtonMessage lets Deliver refuse the typed
            // click while the button is disabled.
            wnd.m_uiDraw = NewButton("BtnAchDraw", detail, root, "OnDrawAward").AddComponent<UIButton>();
            // One logger for the detail area covers the title, condition, progress and both reward
            // counts.
            LogLabels(detail, wnd.m_uiTitle, wnd.m_uiCondition, wnd.m_labProgress, counts[0], counts[1]);

            // The growth and special tab buttons keep their sprites on the window and send to the
            // window's own handlers.
            wnd.m_SPGrowth = NewSpriteButton("BtnAchGrowth", root, root, "OnGrowthClick");
            wnd.m_SPSpecial = NewSpriteButton("BtnAchSpecial", root, root, "OnSpecialClick");
            // The museum button only sends OpenAchievementMuseum; the museum itself is the
            // separate prefab built below.
            NewButton("BtnAchMuseum", root, root, "OpenAchievementMuseum");
            return root;
        }

        // 成就馆: 成长与特殊两组, 每页六个已达成的成就, 左右翻页, 关闭 (BtnMuseumClose)
        private static GameObject BuildAchievementMuseum()
        {
            // The museum script sits on the root, and all five buttons send to it.
            GameObject root = new GameObject("AchievementMuseum");
            uiAchievementMuseum museum = root.AddComponent<uiAchievementMuseum>();
            // Six slots per group, one array for growth and one for special.
            museum.m_GrowthList = new uiAchievementMuseumItem[6];
            museum.m_SpecialList = new uiAchievementMuseumItem[6];
            for (int i = 0; i < 6; ++i)
            {
                museum.m_GrowthList[i] = NewWidget<uiAchievementMuseumItem>("Growth" + i, root);
                // CHostMuseumLog checks each slot's Texture child with activeSelf to decide
                // whether the slot is shown.
                museum.m_GrowthList[i].m_uiTexture = NewWidget<UITexture>("Texture", museum.m_GrowthList[i].gameObject);
                museum.m_SpecialList[i] = NewWidget<uiAchievementMuseumItem>("Special" + i, root);
                museum.m_SpecialList[i].m_uiTexture = NewWidget<UITexture>("Texture", museum.m_SpecialList[i].gameObject);
            }
            // Both arrows of a group share one handler. The UIButton lets Deliver refuse an arrow
            // while it is disabled.
            museum.m_btnGrowthLeft = NewButton("BtnGrowthLeft", root, root, "OnGrowBtnClick").AddComponent<UIButton>();
            museum.m_btnGrowthRight = NewButton("BtnGrowthRight", root, root, "OnGrowBtnClick").AddComponent<UIButton>();
            museum.m_btnSpecialLeft = NewButton("BtnSpecialLeft", root, root, "OnSpecialBtnClick").AddComponent<UIButton>();
            museum.m_btnSpecialRight = NewButton("BtnSpecialRight", root, root, "OnSpecialBtnClick").AddComponent<UIButton>();
            NewButton("BtnMuseumClose", root, root, "OnClose");
            // m_Museum is set right after AddComponent, before any Update reads it.
            root.AddComponent<CHostMuseumLog>().m_Museum = museum;
            return root;
        }

        // 转盘: 八格 Box1..Box8 (各有品质框、高亮、图标、数量、已领标记), 抽取 (BtnRoll), 领奖 (BtnLotteryAccept),
        // 重置 (BtnLotteryReset), 说明, 中奖名单, 花费
        private static GameObject BuildLottery()
        {
            GameObject root = new GameObject("Wnd_Lottery");
            // The lottery script is on the root, and every button on the page sends to it.
            ScenePersonalWndLottery wnd = root.AddComponent<ScenePersonalWndLottery>();
            wnd.fIntervalTime = 0.1f;
            // The boxes, winner list, cost and level backgrounds all hang under Root. Fx and
            // Information are separate children of the window.
            wnd.m_uiRoot = NewObj("Root", root);
            wnd.m_uiLotteryItemArr = new uiLotteryItem[8];
            for (int i = 0; i < 8; ++i)
            {
                // Boxes are numbered from 1 while the array starts at 0: Box1 is
                // m_uiLotteryItemArr[0] and Box8 is index 7.
                GameObject box = NewObj("Box" + (i + 1), wnd.m_uiRoot);
                NewWidget<UISprite>("wupinkuang", box);
                NewObj("light", box);
                NewWidget<UITexture>("Pic", box);
                // Each box's count label gets its own logger on that box.
                LogLabels(box, NewWidget<UILabel>("count", box));
                NewObj("Have received", box);
                // uiLotteryItem is added after the box's children already exist.
                wnd.m_uiLotteryItemArr[i] = box.AddComponent<uiLotteryItem>();
            }
            // The reset-time label is linked but not logged.
            wnd.m_ResetTimeLabel = NewWidget<UILabel>("ResetTime", wnd.m_uiRoot);
            // The winner row template stays at the top level until NewRowList moves it under
            // WinnerList.
            GameObject row = new GameObject("WinnerRow");
            uiLotteryLogItem winner = row.AddComponent<uiLotteryLogItem>();
            winner._usr_name = NewWidget<UILabel>("Name", row);
            winner._vip_level = NewWidget<UISprite>("Vip", row);
            winner._info_desc = NewWidget<UILabel>("Desc", row);
            LogLabels(row, winner._usr_name, winner._info_desc);
            wnd.m_GetInfoList = NewRowList("WinnerList", wnd.m_uiRoot, row);
            // Three cost icons in the order ticket, gold, diamond, with a single cost label, which
            // is logged.
            wnd.m_costIcon = new Transform[] { NewObj("CostTicket", wnd.m_uiRoot).transform, NewObj("CostGold", wnd.m_uiRoot).transform, NewObj("CostDiamond", wnd.m_uiRoot).transform };
            wnd.m_costLabel = NewWidget<UILabel>("Cost", wnd.m_uiRoot);
            LogLabels(wnd.m_uiRoot, wnd.m_costLabel);
            // Four level backgrounds, LevelBG0 to LevelBG3.
            wnd.m_LevelBackGround = new Transform[4];
            for (int i = 0; i < 4; ++i)
            {
                wnd.m_LevelBackGround[i] = NewObj("LevelBG" + i, wnd.m_uiRoot).transform;
            }
            wnd.m_uiFx = NewObj("Fx", root).transform;
            // The Fx close button sits inside Fx but sends to the window script on the root.
            NewButton("BtnCloseFx", wnd.m_uiFx.gameObject, root, "OnCloseFx");
            wnd.m_Information = NewObj("Information", root).transform;
            // The description labels sit at Information/GameObject/AwardDescription and are not
            // stored in any field. Only the detail close button is linked.
            GameObject desc = NewObj("AwardDescription", NewObj("GameObject", wnd.m_Information.gameObject));
            NewWidget<UILabel>("NR", desc);
            NewWidget<UILabel>("title", desc);
            NewButton("BtnCloseDetail", wnd.m_Information.gameObject, root, "OnCloseDetail");
            // The roll, accept, reset, detail and back buttons all sit under Root and send to the
            // root's script.
            NewButton("BtnRoll", wnd.m_uiRoot, root, "OnClkRoll");
            NewButton("BtnLotteryAccept", wnd.m_uiRoot, root, "OnClkAcceptAward");
            NewButton("BtnLotteryReset", wnd.m_uiRoot, root, "OnClkReset");
            NewButton("BtnLotteryDetail", wnd.m_uiRoot, root, "OnClkDetail");
            NewButton("BtnLotteryBack", wnd.m_uiRoot, root, "OnClk2MainPage");
            return root;
        }

        // 许愿池的一边 (金币或钻石): 免费次数/冷却、价格、传说物品还差几次
        private static uiDrawItem NewDrawItem(string name, GameObject parent)
        {
            // The item's root is its own object, and all its labels are direct children of it.
            uiDrawItem draw = NewWidget<uiDrawItem>(name, parent);
            GameObject obj = draw.gameObject;
            draw.m_uiRoot = obj.transform;
            draw.m_uiFTime = NewWidget<UILabel>("FTime", obj);
            draw.m_uiFPrice = NewWidget<UILabel>("FPrice", obj);
            draw.m_uiSTime = NewWidget<UILabel>("STime", obj);
            draw.m_uiSPrice = NewWidget<UILabel>("SPrice", obj);
            draw.m_uiFameTimes1 = NewWidget<UILabel>("FameTimes1", obj);
            draw.m_uiFameTimes2 = NewWidget<UILabel>("FameTimes2", obj);
            draw.m_tenTotolPrice = NewWidget<UILabel>("TenPrice", obj);
            draw.m_uiDiamond = NewWidget<UISprite>("Discount", obj);
            // Only FTime, FPrice, FameTimes1 and TenPrice are logged; STime, SPrice and FameTimes2
            // are not.
            LogLabels(obj, draw.m_uiFTime, draw.m_uiFPrice, draw.m_uiFameTimes1, draw.m_tenTotolPrice);
            return draw;
        }

        private static uiRewardItem NewRewardItem(string name, GameObject parent)
        {
            // Each reward item gets an icon, a number label and a background sprite as direct
            // children.
            uiRewardItem item = NewWidget<uiRewardItem>(name, parent);
            item.m_TextureIcon = NewWidget<UITexture>("Icon", item.gameObject);
            item.m_lableNum = NewWidget<UILabel>("Num", item.gameObject);
            item.m_uiBG = NewWidget<UISprite>("BG", item.gameObject);
            return item;
        }

        // 许愿池: 金币与钻石许愿一次或十次 (BtnGoldOnce, BtnGoldTen, BtnDiamondOnce, BtnDiamondTen), 得到的物品窗,
        // 传说物品一览 (BtnWishDisplay)
        private static GameObject BuildWish()
        {
            GameObject root = new GameObject("Wnd_Draw");
            WishFountainWnd wnd = root.AddComponent<WishFountainWnd>();
            // The gold and diamond sides are built alike and differ only by name.
            wnd.m_uiGoldDraw = NewDrawItem("GoldDraw", root);
            wnd.m_uiDiamondDraw = NewDrawItem("DiamondDraw", root);
            // The four draw buttons send to the fountain script on the root.
            NewButton("BtnGoldOnce", root, root, "OnGoldDrawOnceCallBack");
            NewButton("BtnGoldTen", root, root, "OnGoldDrawTenCallBack");
            NewButton("BtnDiamondOnce", root, root, "OnDiamondDrawOnceCallBack");
            NewButton("BtnDiamondTen", root, root, "OnDiamondDrawTenCallBack");
            NewButton("BtnWishDisplay", root, root, "OpenDisplay");

            // The reward window is a child of the fountain window. Its buttons send to RewardWnd
            // itself, not to the fountain window.
            RewardWnd reward = NewWidget<RewardWnd>("Reward", root);
            wnd.m_uiReward = reward;
            GameObject rewardObj = reward.gameObject;
            reward.m_uiRoot = rewardObj.transform;
            reward.m_uiOneRoot = NewObj("One", rewardObj).transform;
            reward.m_rewardItem = NewRewardItem("RewardItem", reward.m_uiOneRoot.gameObject);
            reward.m_uiTenRoot = NewObj("Ten", rewardObj).transform;
            reward.m_rewardItemList = new uiRewardItem[10];
            // Eleven slots: index 0 holds the single-draw item's number (set after the loop), and
            // 1 to 10 hold the ten-draw items. So RewardItem3's number is nums[4].
            UILabel[] nums = new UILabel[11];
            for (int i = 0; i < 10; ++i)
            {
                reward.m_rewardItemList[i] = NewRewardItem("RewardItem" + i, reward.m_uiTenRoot.gameObject);
                nums[i + 1] = reward.m_rewardItemList[i].m_lableNum;
            }
            nums[0] = reward.m_rewardItem.m_lableNum;
            LogLabels(rewardObj, nums);
            reward.m_CashIcon = NewWidget<UISprite>("CashIcon", rewardObj);
            reward.m_price = NewWidget<UILabel>("Price", rewardObj);
            // The again and share buttons are stored on the reward window, and all of them send to
            // it.
            reward.m_oneBtn = NewButton("BtnWishOnceAgain", rewardObj, rewardObj, "OnOnceAgain");
            reward.m_tenBtn = NewButton("BtnWishTenAgain", rewardObj, rewardObj, "OnTenTimeAgain");
            reward.m_shareBtn = NewButton("BtnWishShare", rewardObj, rewardObj, "OnShareClick");
            reward.m_MarkCorner = NewWidget<UISprite>("MarkCorner", rewardObj);
            NewButton("BtnWishRewardClose", rewardObj, rewardObj, "OnCloseCallBack");

            uiItemDisplay display = NewWidget<uiItemDisplay>("Display", root);
            GameObject row = new GameObject("LegendRow");
            // One row template holds five legend boxes, box1 to box5, each with a background and
            // an icon.
            for (int i = 1; i <= 5; ++i)
            {
                uiLendgeItem legend = NewWidget<uiLendgeItem>("box" + i, row);
                legend.m_bg = NewWidget<UISprite>("BG", legend.gameObject);
                legend.m_texture = NewWidget<UITexture>("Icon", legend.gameObject);
            }
            display.m_ListContent = NewRowList("LegendList", display.gameObject, row);
            // The display's close button sends to the display itself.
            NewButton("BtnDisplayClose", display.gameObject, display.gameObject, "OnCloseCallBack");
            // The display starts switched off.
            display.gameObject.SetActive(false);
            wnd.m_uiDisplay = display;
            wnd.m_DetailWnd = NewObj("Detail", root).transform;
            // The detail window also starts switched off; it has no children of its own.
            wnd.m_DetailWnd.gameObject.SetActive(false);
            wnd.m_DiscountImage = NewObj("DiscountImage", root);
            return root;
        }

        private static uiStarCount NewStarCount(GameObject parent)
        {
            // A star counter has two digit sprites, tens and ones, and a star icon.
            uiStarCount star = NewWidget<uiStarCount>("Star", parent);
            star.m_Digital10 = NewWidget<UISprite>("Digital10", star.gameObject);
            star.m_Digital1 = NewWidget<UISprite>("Digital1", star.gameObject);
            star.m_Star = NewWidget<UISprite>("StarIcon", star.gameObject);
            return star;
        }

        // 页签按钮: 名字是 uiFragmentManager 分发用的, 下有 root/active 与 root/disactive
        private static Transform NewTab(string name, GameObject root)
        {
            GameObject tab = NewButton(name, root, root, "OnButtonClickProc");
            GameObject tabRoot = NewObj("root", tab);
            NewObj("active", tabRoot);
            NewObj("disactive", tabRoot);
            return tab.transform;
        }

        // 工坊: 合成页签 (btnTabCompose: 左边蓝图列表, 右边两种碎片、成品与手续费, 合成 btnCompose) 与拆解页签
        // (btnTabDecompose: 没穿着的衣服列表, 拆出的两种碎片, 拆解 btnDecompose)
        private static GameObject BuildWorkShop()
        {
            GameObject root = new GameObject("Wnd_WorkShop");
            // The manager on the root gets both tabs and the Common area. The compose and
            // decompose pages are children of the root with their own scripts.
            uiFragmentManager mgr = root.AddComponent<uiFragmentManager>();
            mgr.m_TabCompose = NewTab("btnTabCompose", root);
            mgr.m_TabDecompose = NewTab("btnTabDecompose", root);
            mgr.m_WndCommon = NewObj("Common", root).transform;

            // Everything on the compose page is a child of c, the compose script's object.
            uiFragmentCompose compose = NewWidget<uiFragmentCompose>("Compose", root);
            GameObject c = compose.gameObject;
            compose.m_ClothingBeforeIcon = NewWidget<UITexture>("BeforeIcon", c);
            compose.m_ClothingFashinStar = NewStarCount(c);
            compose.m_MaterialLeft = NewComposeMaterial("MaterialLeft", c);
            compose.m_MaterialRight = NewComposeMaterial("MaterialRight", c);
            compose.m_ClothingAfterName = NewWidget<UILabel>("AfterName", c);
            compose.m_ClothingAfterIcon = NewWidget<UITexture>("AfterIcon", c);
            compose.m_ClothingQuality = NewWidget<UISprite>("Quality", c);
            compose.m_ComposeFee = NewWidget<UILabel>("Fee", c);
            // Only the result name and the fee are logged from the compose page itself; the
            // material cells log their own labels.
            LogLabels(c, compose.m_ClothingAfterName, compose.m_ComposeFee);
            // The blueprint row template stays at the top level until NewRowList moves it under
            // BlueprintList.
            GameObject print = new GameObject("BlueprintRow");
            uiBlueprintCell printCell = print.AddComponent<uiBlueprintCell>();
            printCell.m_BGSelected = NewObj("Selected", print);
            printCell.m_QualityLevel = NewWidget<UISprite>("Quality", print);
            printCell.m_BPIcon = NewWidget<UITexture>("Icon", print);
            printCell.m_BPName = NewWidget<UILabel>("Name", print);
            printCell.m_OwnedCount = NewWidget<UILabel>("Count", print);
            LogLabels(print, printCell.m_BPName, printCell.m_OwnedCount);
            compose.m_BlueprintList = NewRowList("BlueprintList", c, print);
            compose.m_WndGetMoreMaterial = NewObj("GetMore", c).transform;
            GameObject stage = new GameObject("StageRow");
            uiMaterialStageCell stageCell = stage.AddComponent<uiMaterialStageCell>();
            stageCell.m_SectionStageName = NewWidget<UILabel>("Name", stage);
            // BtnGoTo carries a UIButton but no UIButtonMessage, so no click target is set for it
            // here.
            stageCell.m_BtnGoTo = NewWidget<UIButton>("BtnGoTo", stage);
            // The stage list lives inside the get-more window, not directly on the compose page.
            compose.m_MaterialStageList = NewRowList("StageList", compose.m_WndGetMoreMaterial.gameObject, stage);
            uiMaterialUpdate update = NewWidget<uiMaterialUpdate>("Update", c);
            GameObject u = update.gameObject;
            update.m_OldIcon = NewWidget<UITexture>("OldIcon", u);
            update.m_OldName = NewWidget<UILabel>("OldName", u);
            update.m_OldCount = NewWidget<UILabel>("OldCount", u);
            update.m_NewIcon = NewWidget<UITexture>("NewIcon", u);
            update.m_NewName = NewWidget<UILabel>("NewName", u);
            update.m_NewCount = NewWidget<UILabel>("NewCount", u);
            // The update panel's buttons send to the compose script on c, not to uiMaterialUpdate.
            update.m_BtnDecrease = NewButton("btnDecreaseNewM", u, c, "OnButtonClickProc").AddComponent<UIButton>();
            update.m_BtnIncrease = NewButton("btnIncreaseNewM", u, c, "OnButtonClickProc").AddComponent<UIButton>();
            update.m_BtnUpdateConfirm = NewButton("btnUpdateConfirm", u, c, "OnButtonClickProc").AddComponent<UIButton>();
            compose.m_WndUpdateMaterial = update;
            compose.m_NoticeOne = NewWidget<UILabel>("NoticeOne", c);
            compose.m_NoticeTwo = NewWidget<UILabel>("NoticeTwo", c);
            // These six buttons all call OnButtonClickProc on the compose script.
            foreach (string btn in new[] { "btnCompose", "btnBuyMore", "btnCloseGetMore", "btnGoUpdate", "btnCloseUpdate", "btnGoDecompose" })
            {
                NewButton(btn, c, c, "OnButtonClickProc");
            }
            mgr.m_WndCompose = compose;

            uiFragmentDecompose decompose = NewWidget<uiFragmentDecompose>("Decompose", root);
            // Everything on the decompose page is a child of d, the decompose script's object.
            GameObject d = decompose.gameObject;
            decompose.m_uiItemIcon = NewWidget<UITexture>("ItemIcon", d);
            decompose.m_uiItemName = NewWidget<UILabel>("ItemName", d);
            decompose.m_uiItemQuality = NewWidget<UISprite>("Quality", d);
            decompose.m_uiItemStar = NewStarCount(d);
            decompose.m_uiMaterial_0 = NewDecomposeMaterial("Material0", d);
            decompose.m_uiMaterial_1 = NewDecomposeMaterial("Material1", d);
            LogLabels(d, decompose.m_uiItemName);
            // The equipment row template gets its own star counter, and only its name is logged.
            GameObject equip = new GameObject("EquipRow");
            uiEquipListCell equipCell = equip.AddComponent<uiEquipListCell>();
            equipCell.m_BGSelected = NewObj("Selected", equip);
            equipCell.m_QualityLevel = NewWidget<UISprite>("Quality", equip);
            equipCell.m_BPIcon = NewWidget<UITexture>("Icon", equip);
            equipCell.m_BPName = NewWidget<UILabel>("Name", equip);
            equipCell.m_BPCount = NewWidget<UILabel>("Valid", equip);
            equipCell.m_StarCount = NewStarCount(equip);
            LogLabels(equip, equipCell.m_BPName);
            decompose.m_uiDecomposeItemList = NewRowList("EquipList", d, equip);
            // The decompose button sends OnButtonClickProc to the decompose script on d.
            NewButton("btnDecompose", d, d, "OnButtonClickProc");
            mgr.m_WndDecompose = decompose;
            return root;
        }

        // 合成材料格: 名字、图标、拥有/需要
        private static uiComposeMaterialCell NewComposeMaterial(string name, GameObject parent)
        {
            uiComposeMaterialCell cell = NewWidget<uiComposeMaterialCell>(name, parent);
            cell.m_MaterialName = NewWidget<UILabel>("Name", cell.gameObject);
            cell.m_MaterialIcon = NewWidget<UITexture>("Icon", cell.gameObject);
            cell.m_MaterialCount = NewWidget<UILabel>("Count", cell.gameObject);
            // The get-more button sends to the cell itself. Its UIButton lets Deliver refuse the
            // button while it is disabled.
            cell.m_BtnGetMore = NewButton("BtnGetMore", cell.gameObject, cell.gameObject, "OnButtonClickProc").AddComponent<UIButton>();
            // Each compose cell logs its name and its owned/needed count.
            LogLabels(cell.gameObject, cell.m_MaterialName, cell.m_MaterialCount);
            return cell;
        }

        // 拆解得到的碎片格: 名字、图标、数量
        private static uiDecomposeMaterialCell NewDecomposeMaterial(string name, GameObject parent)
        {
            uiDecomposeMaterialCell cell = NewWidget<uiDecomposeMaterialCell>(name, parent);
            cell.m_uiMaterialIcon = NewWidget<UITexture>("Icon", cell.gameObject);
            cell.m_uiMaterialName = NewWidget<UILabel>("Name", cell.gameObject);
            cell.m_uiMaterialCount = NewWidget<UILabel>("Count", cell.gameObject);
            // Each decompose cell logs its name and count; the icon is only linked.
            LogLabels(cell.gameObject, cell.m_uiMaterialName, cell.m_uiMaterialCount);
            return cell;
        }
    }

    // 没有画面: 打印成就馆每组这一页展示的成就 (名字)
    public class CHostMuseumLog : MonoBehaviour
    {
        /// <summary>
        /// Must be set before the first Update; BuildAchievementMuseum sets it at once.
        /// </summary>
        public uiAchievementMuseum m_Museum;
        private string m_Shown;

        void Update()
        {
            // The line is built every frame but logged only when it differs from the last logged
            // one. m_Shown starts null, so the first frame always logs, even when both groups are
            // empty.
            string shown = "growth: " + Names(m_Museum.m_GrowthList, 1) + "; special: " + Names(m_Museum.m_SpecialList, 2);
            if (shown != m_Shown)
            {
                m_Shown = shown;
                Debug.Log("screen: museum " + shown);
            }
        }

        static string Names(uiAchievementMuseumItem[] items, int group)
        {
            string names = string.Empty;
            for (int i = 0; i < items.Length; ++i)
            {
                // Group 1 is growth and group 2 is special, as Update passes them, and slot i is
                // asked for its ID.
                int id = ZaldaDor.Logic.CAchievementMuseumMgr.GetInstance().GetAchID(group, i);
                // A slot counts only if its ID is above zero and its Texture object is active
                // itself (activeSelf, so a switched-off parent does not hide it). Names are joined
                // with ", ": slots with IDs 3, 0 and 8 and active textures give the names of 3 and
                // 8.
                names += (0 < id && items[i].m_uiTexture.gameObject.activeSelf) ? (0 < names.Length ? ", " : string.Empty) + CAchievementCfg.GetInstance().GetName(id) : string.Empty;
            }
            // Returns an empty string when no slot qualifies.
            return names;
        }
    }
}
