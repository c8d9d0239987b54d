// The currencies' part of the lobby, read off their scripts: the currency bar on the lobby's WndTopShared
// (uiMyGoldWnd, uiMyDiamondWnd, uiMyEnergyWnd find their labels under "uiRootMin/anchorRT"), the "got"
// windows that CurrencyUnit opens ("Prefab/uiGoldGet", "uiDiamondGet", "uiEnergyGet"), and the pages of
// text/uiPageCfg: energy (uiEnergyValue), exchange (uiExchange), recharge (uiRechargeNew, its rows of two
// uiRechargeCell), VIP (ScenePersonalWndVip), first recharge (uiFstRechargeAward), day recharge (uiDayRecharge)
// and membership (no window script in the project: a blank page). Buttons send what the scripts handle
// (OnBtnClickCallback with the button, _BuyProduct, On...Proc). Nothing is drawn, so the host prints what the
// bar and each window show (`screen: ...`).
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Logic;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// AddCurrencyBar is handed to AddToScene for the Personal scene. The diamond and energy
        /// windows are built by the same helper. The label it returns is a direct child of the
        /// window root, so the label's parent is both the object that gets the window script and
        /// the builder's result.
        /// </summary>
        static partial void AddCurrencyPrefabs()
        {
            AddToScene("Personal", AddCurrencyBar);
            s_Prefabs["Prefab/uiGoldGet"] = BuildGoldGet;
            s_Prefabs["Prefab/uiDiamondGet"] = () =>
            {
                UILabel label = NewCurrencyGet("uiDiamondGet");
                label.transform.parent.gameObject.AddComponent<uiMonoDiamondGet>().m_DiamondVal = label;
                return label.transform.parent.gameObject;
            };
            s_Prefabs["Prefab/uiEnergyGet"] = () =>
            {
                UILabel label = NewCurrencyGet("uiEnergyGet");
                label.transform.parent.gameObject.AddComponent<uiMonoEnergyGet>().m_EnergyVal = label;
                return label.transform.parent.gameObject;
            };
            s_Prefabs["Prefab/Wnd_EnergyValue"] = BuildEnergyValue;
            s_Prefabs["Prefab/Wnd_Exchange"] = BuildExchange;
            s_Prefabs["Prefab/Wnd_Recharge"] = BuildRecharge;
            s_Prefabs["Prefab/Wnd_Vip"] = BuildVip;
            s_Prefabs["Prefab/Wnd_FstRecharge"] = BuildFstRecharge;
            s_Prefabs["Prefab/Wnd_DayRecharge"] = BuildDayRecharge;
            // The membership page is only an empty object with CHostMemberLog, which prints what
            // MemberManager holds.
            s_Prefabs["Prefab/Wnd_Member"] = () => NewObj("Wnd_Member", null).AddComponent<CHostMemberLog>().gameObject;
        }

        // 顶栏的金币、钻石、体力 (各自的数字与获得特效)
        private static void AddCurrencyBar()
        {
            GameObject top = GameObject.Find("UI Root (2D)/Camera/WndTopShared");
            GameObject anchor = NewObj("anchorRT", NewObj("uiRootMin", top));
            // Each row gives a part object name, a label name and an effect object name. Gold and
            // diamond both use the label name Label_Gold, so the two labels differ only by their
            // parent part.
            string[,] parts = { { "gold", "Label_Gold", "goldFX" }, { "diamond", "Label_Gold", "diamondFX" }, { "heart", "Label_heart", "heartFX" } };
            // Labels are stored in the order gold, diamond, heart. CHostCurrencyBar reads index 0,
            // 1 and 2 as gold, diamonds and energy.
            CHostCurrencyBar bar = top.AddComponent<CHostCurrencyBar>();
            bar.m_Labels = new UILabel[3];
            for (int i = 0; i < 3; ++i)
            {
                GameObject part = NewObj(parts[i, 0], anchor);
                bar.m_Labels[i] = NewWidget<UILabel>(parts[i, 1], part);
                NewObj(parts[i, 2], part);
            }
            // The three currency scripts are added after the anchorRT tree exists. Unity runs
            // Awake during AddComponent on an active object, so the labels are already in place by
            // then.
            top.AddComponent<uiMyGoldWnd>();
            top.AddComponent<uiMyDiamondWnd>();
            top.AddComponent<uiMyEnergyWnd>();
        }

        // 获得金币/钻石/体力的窗口: 数量标签 (Label); 点一下 (BtnNext) 跳过
        private static UILabel NewCurrencyGet(string name)
        {
            GameObject root = NewObj(name, null);
            // BtnNext passes root, which is where the window script is added afterwards, with
            // OnShowNext. CHostWndLog prints the window text.
            NewButton("BtnNext", root, root, "OnShowNext");
            root.AddComponent<CHostWndLog>();
            return NewWidget<UILabel>("Label", root);
        }

        // 获得金币的窗口还有惊喜倍数 (RateTimes/giftBG)
        private static GameObject BuildGoldGet()
        {
            UILabel label = NewCurrencyGet("uiGoldGet");
            uiMonoGoldGet wnd = label.transform.parent.gameObject.AddComponent<uiMonoGoldGet>();
            wnd.m_GoldVal = label;
            GameObject rate = NewObj("RateTimes", wnd.gameObject);
            NewWidget<UISprite>("giftBG", rate);
            // RateTimes starts hidden. Its sprite only becomes part of the window when it is
            // activated.
            rate.SetActive(false);
            wnd.m_RateTimes = rate.transform;
            return wnd.gameObject;
        }

        // 体力购买: 标题、说明、价格; 按钮组 btnOK (购买) / btnGetMore (去充值) / btnNGOK (今日已满), btnClose
        private static GameObject BuildEnergyValue()
        {
            GameObject root = NewObj("Wnd_EnergyValue", null);
            uiEnergyValue wnd = root.AddComponent<uiEnergyValue>();
            wnd.m_uiRoot = NewObj("root", root);
            wnd.m_TitleAppendMsg = NewWidget<UILabel>("LabelTitle", root);
            wnd.m_EnergyDesc = NewWidget<UILabel>("LabelDesc", root);
            wnd.m_EnergyPrice = NewWidget<UILabel>("LabelPrice", root);
            wnd.m_EnergyUnitPrice = NewWidget<UILabel>("LabelUnit", root);
            // m_BtnGroup holds btnOK, btnGetMore and btnNGOK in that order. Every button, btnClose
            // included, sends OnBtnClickCallback to root.
            wnd.m_BtnGroup = new GameObject[] { NewButton("btnOK", root, root, "OnBtnClickCallback"), NewButton("btnGetMore", root, root, "OnBtnClickCallback"),
                NewButton("btnNGOK", root, root, "OnBtnClickCallback") };
            NewButton("btnClose", root, root, "OnBtnClickCallback");
            root.AddComponent<CHostWndLog>();
            return root;
        }

        // 兑换: 今日剩余次数, 两个兑换按钮 (10 与 100 钻石), btnClose
        private static GameObject BuildExchange()
        {
            GameObject root = NewObj("Wnd_Exchange", null);
            uiExchange wnd = root.AddComponent<uiExchange>();
            wnd.m_uiRoot = NewObj("root", root);
            wnd.m_ExchangeDailyLastTime = NewWidget<UILabel>("LabelDailyLastTime", root);
            wnd.m_ExchangeTimes = NewWidget<UILabel>("LabelTimes", root);
            wnd.m_ExchangeSurpriseLittle = NewWidget<UILabel>("LabelLittle", root);
            wnd.m_ExchangeSurpriseBigger = NewWidget<UILabel>("LabelBigger", root);
            // Both exchange buttons send the same message and differ only by the index in their
            // names, 0 and 1.
            NewButton("btnExchange0", root, root, "OnBtnClickCallback");
            NewButton("btnExchange1", root, root, "OnBtnClickCallback");
            NewButton("btnClose", root, root, "OnBtnClickCallback");
            root.AddComponent<CHostWndLog>();
            return root;
        }

        // 充值: VIP 等级与进度, 充值项列表 (每行两个 uiRechargeCell, 各有购买按钮 BtnBuy), 特权 (btnPrivilege), btnClose
        private static GameObject BuildRecharge()
        {
            GameObject root = NewObj("Wnd_Recharge", null);
            uiRechargeNew wnd = root.AddComponent<uiRechargeNew>();
            // m_uiRoot is an array here, holding a single root.
            wnd.m_uiRoot = new GameObject[] { NewObj("root", root) };
            wnd.m_VipLevel = NewWidget<UISprite>("VipLevel", root);
            // The bar pieces are given in the order start, middle, end.
            wnd.m_BarForeground = new UISprite[] { NewWidget<UISprite>("BarStart", root), NewWidget<UISprite>("Bar", root), NewWidget<UISprite>("BarEnd", root) };
            wnd.m_MoneyProgress = NewWidget<UILabel>("LabelProgress", root);
            wnd.m_RechargeDesc = NewWidget<UILabel>("LabelDesc", root);
            wnd.m_previlegeBtn = NewButton("btnPrivilege", root, root, "OnBtnClickCallback").transform;
            NewButton("btnClose", root, root, "OnBtnClickCallback");

            GameObject row = NewObj("Row", null);       // 行的模板 (NewList 把它放在列表下关着)
            uiRechargeRow rechargeRow = row.AddComponent<uiRechargeRow>();
            rechargeRow.m_Cell0 = BuildRechargeCell("Cell0", row);
            rechargeRow.m_Cell1 = BuildRechargeCell("Cell1", row);
            // The finished row template, holding two cells, is handed to the list. Each shown row
            // therefore carries two uiRechargeCell.
            wnd.m_RechargeUnitList = NewRowList("List", root, row);
            root.AddComponent<CHostWndLog>();
            return root;
        }

        private static uiRechargeCell BuildRechargeCell(string name, GameObject row)
        {
            GameObject obj = NewObj(name, row);
            uiRechargeCell cell = obj.AddComponent<uiRechargeCell>();
            cell.m_RechargeIconBG = NewWidget<UISprite>("IconBG", obj);
            cell.m_RechargeIcon = NewWidget<UITexture>("Icon", obj);
            cell.m_RechargeDesc = NewWidget<UILabel>("LabelDesc", obj);
            cell.m_DiamondCount = NewWidget<UILabel>("LabelDiamond", obj);
            cell.m_Money = NewWidget<UILabel>("LabelMoney", obj);
            cell.m_RecommendIcon = NewWidget<UISprite>("Recommend", obj);
            cell.m_FirstRechargeIcon = NewWidget<UISprite>("FirstRecharge", obj);
            cell.m_FstRechargeAwardDesc = NewWidget<UILabel>("LabelFstRecharge", obj);
            cell.m_StateActive = NewObj("StateActive", obj);
            cell.m_StateDeactive = NewObj("StateDeactive", obj);
            // BtnBuy passes the cell object, so _BuyProduct is aimed at that cell's uiRechargeCell
            // and not at the window.
            NewButton("BtnBuy", obj, obj, "_BuyProduct");
            return cell;
        }

        // VIP: 主界面 (进度、特权列表、礼包盒, 前后等级), 礼包详情 (礼品、领取按钮 BtnGetGift); 充值、返回
        private static GameObject BuildVip()
        {
            GameObject root = NewObj("Wnd_Vip", null);
            ScenePersonalWndVip wnd = root.AddComponent<ScenePersonalWndVip>();
            GameObject main = NewObj("VipMain", root);
            wnd.m_WndVipMain = main.transform;
            wnd.m_RechargeDesc = NewWidget<UILabel>("LabelDesc", main);
            wnd.m_ProgressVipNum = NewWidget<UISprite>("ProgressVipNum", main);
            wnd.m_RechargeProgress = NewWidget<UISprite>("Progress", main);
            wnd.m_BarStart = NewWidget<UISprite>("BarStart", main);
            wnd.m_BarEnd = NewWidget<UISprite>("BarEnd", main);
            wnd.m_TargetCount = NewWidget<UILabel>("LabelTarget", main);
            wnd.m_AniLeft = NewObj("AniLeft", main);
            wnd.m_AniRight = NewObj("AniRight", main);
            // The level buttons and the gift box pass root, the object with ScenePersonalWndVip.
            // The previous and next buttons each get an extra BoxCollider.
            wnd.m_BtnLeft = NewButton("BtnPreLevel", main, root, "OnPreLevelProc");
            wnd.m_BtnLeft.AddComponent<BoxCollider>();
            wnd.m_BtnRight = NewButton("BtnNextLevel", main, root, "OnNextLevelProc");
            wnd.m_BtnRight.AddComponent<BoxCollider>();
            wnd.m_PrivilegeVipNum = NewWidget<UISprite>("PrivilegeVipNum", main);
            wnd.m_GiftBox = NewButton("BtnGiftBox", main, root, "OnOpenGiftDetailWndProc");
            wnd.m_GiftBox.AddComponent<Animation>();
            wnd.m_BoxNameFirst = NewObj("BoxNameFirst", main);
            wnd.m_BoxNameCanGet = NewWidget<UILabel>("BoxNameCanGet", main).gameObject;
            // These three labels get fixed text here, so CHostWndLog lists them whenever they are
            // active.
            wnd.m_BoxNameCanGet.GetComponent<UILabel>().text = "gift to collect";
            wnd.m_BoxNameAlreadyGet = NewWidget<UILabel>("BoxNameAlreadyGet", main).gameObject;
            wnd.m_BoxNameAlreadyGet.GetComponent<UILabel>().text = "gift collected";
            wnd.m_BoxNameVip = NewWidget<UILabel>("BoxNameVip", main).gameObject;
            wnd.m_BoxNameVip.GetComponent<UILabel>().text = "gift of the level";
            wnd.m_BoxNameVipNum = NewWidget<UISprite>("BoxNameVipNum", main);
            NewButton("BtnVipRecharge", main, root, "OnOpenRechargedWndProc");
            NewButton("BtnVipReturn", root, root, "OnClkReturn");

            GameObject row = NewObj("Row", null);
            row.AddComponent<uiPrivilegeCell>().m_PrivilegeDesc = NewWidget<UILabel>("Label", row);
            wnd.m_PrivilegeList = NewRowList("PrivilegeList", root, row);

            GameObject detail = NewObj("GiftDetail", root);
            wnd.m_WndGiftDetail = detail.transform;
            wnd.m_DetailVipNum = NewWidget<UISprite>("DetailVipNum", detail);
            wnd.m_BtnGetGift = NewButton("BtnGetGift", detail, root, "OnRequestGetGiftProc");
            wnd.m_BtnGetGift.AddComponent<BoxCollider>();
            NewButton("BtnCloseGift", detail, root, "OnCloseGiftDetailWndProc");
            // Three gift slots, Gift0 to Gift2. Each has an Icon and a LabelCount at the same
            // index in all three arrays.
            wnd.m_ArrayGiftInfo = new GameObject[3];
            wnd.m_ArrayGiftImage = new UITexture[3];
            wnd.m_ArrayGiftCount = new UILabel[3];
            for (int i = 0; i < 3; ++i)
            {
                wnd.m_ArrayGiftInfo[i] = NewObj("Gift" + i, detail);
                wnd.m_ArrayGiftImage[i] = NewWidget<UITexture>("Icon", wnd.m_ArrayGiftInfo[i]);
                wnd.m_ArrayGiftCount[i] = NewWidget<UILabel>("LabelCount", wnd.m_ArrayGiftInfo[i]);
            }
            root.AddComponent<CHostWndLog>();
            return root;
        }

        // 首充: uiFstRechargeAward 按路径找 "uiRootMin/root/..." (三个奖励 baoxiang*, 倒计时, 按钮图 bg3new)
        private static GameObject BuildFstRecharge()
        {
            GameObject root = NewObj("Wnd_FstRecharge", null);
            // The tree is built under uiRootMin/root because uiFstRechargeAward finds its parts by
            // path. The script is added only after every part exists.
            GameObject ui = NewObj("root", NewObj("uiRootMin", root));
            GameObject accept = NewWidget<UISprite>("bg3new", ui).gameObject;
            // bg3new is a plain sprite that gets its own UIButtonMessage, aimed at root with
            // OnClickAccept.
            UIButtonMessage btn = accept.AddComponent<UIButtonMessage>();
            btn.target = root;
            btn.functionName = "OnClickAccept";
            GameObject timer = NewObj("bg2", ui);
            GameObject count = NewObj("countDownRoot", NewObj("DH", timer));
            NewWidget<UILabel>("countMin", count);
            NewWidget<UILabel>("countSec", count);
            NewObj("NPC", ui);
            GameObject box = NewObj("baoxiang", ui);
            // The first award object has the same name as its parent, so the path
            // root/baoxiang/baoxiang leads to the first unit.
            foreach (string name in new[] { "baoxiang", "baoxiang1", "baoxiang2" })
            {
                uiAwardUnit unit = NewObj(name, box).AddComponent<uiAwardUnit>();
                unit.m_resIcon = NewWidget<UITexture>("Icon", unit.gameObject);
                unit.m_resName = NewWidget<UILabel>("LabelName", unit.gameObject);
                unit.m_resCount = NewWidget<UILabel>("LabelCount", unit.gameObject);
                unit.m_resValidation = NewWidget<UILabel>("LabelValid", unit.gameObject);
            }
            NewButton("BtnFstRechargeClose", ui, root, "OnClickToMainPage");
            root.AddComponent<uiFstRechargeAward>();
            root.AddComponent<CHostWndLog>();
            return root;
        }

        // 每日充值: 等待图, 奖励 (1、2 或 3 个 uiItemIcon 的组), 按钮 (BtnDayRecharge: 去充值/领取), 返回
        private static GameObject BuildDayRecharge()
        {
            GameObject root = NewObj("Wnd_DayRecharge", null);
            uiDayRecharge wnd = root.AddComponent<uiDayRecharge>();
            wnd.m_uiRoot = NewObj("root", root);
            wnd.m_uiContent = NewObj("Content", root);
            wnd.m_uiLoading = NewWidget<UITexture>("Loading", root);
            GameObject accept = NewButton("BtnDayRecharge", wnd.m_uiContent, root, "OnClickAccept");
            // The button sprite and the BoxCollider are added to the button object itself and
            // stored for uiDayRecharge.
            wnd.m_uiBtnSprite = accept.AddComponent<UISprite>();
            wnd.m_uiBtnBox = accept.AddComponent<BoxCollider>();
            GameObject[] groups = new GameObject[3];
            uiItemIcon[][] icons = new uiItemIcon[3][];
            // Group n holds n icons: Award1 has one, Award2 has two and Award3 has three, six in
            // total. Each icons[n-1] array has length n.
            for (int n = 1; n <= 3; ++n)
            {
                groups[n - 1] = NewObj("Award" + n, wnd.m_uiContent);
                icons[n - 1] = new uiItemIcon[n];
                for (int i = 0; i < n; ++i)
                {
                    uiItemIcon icon = NewObj("Item" + i, groups[n - 1]).AddComponent<uiItemIcon>();
                    icon.m_uiIcon = NewWidget<UITexture>("Icon", icon.gameObject);
                    icon.m_uiDesc = NewWidget<UILabel>("LabelDesc", icon.gameObject);
                    icon.m_uiAmount = NewWidget<UILabel>("LabelAmount", icon.gameObject);
                    icons[n - 1][i] = icon;
                }
            }
            wnd.m_uiAward_1 = groups[0];
            wnd.m_uiAward_2 = groups[1];
            wnd.m_uiAward_3 = groups[2];
            wnd.m_uiAwardArr_1 = icons[0];
            wnd.m_uiAwardArr_2 = icons[1];
            wnd.m_uiAwardArr_3 = icons[2];
            NewButton("BtnDayRechargeClose", root, root, "OnClickToMainPage");
            root.AddComponent<CHostWndLog>();
            return root;
        }
    }

    // 没有画面: 窗口显示的文字与可按的按钮一有变化就打印出来 (窗口再打开时重新打印)
    public class CHostWndLog : MonoBehaviour
    {
        /// <summary>
        /// Holds the last line printed. OnDisable clears it, so a window that is reopened prints
        /// again even if nothing changed.
        /// </summary>
        private string m_Shown;

        void OnDisable()
        {
            m_Shown = null;
        }

        void Update()
        {
            // Reads only active labels and buttons. Labels with empty text are skipped, and button
            // names are appended in hierarchy order. For example, the output could be
            // "Wnd_Exchange: 3 | 10 (buttons: btnExchange0 btnExchange1 btnClose)".
            List<string> texts = new List<string>();
            foreach (UILabel label in GetComponentsInChildren<UILabel>())
            {
                if (!string.IsNullOrEmpty(label.text))
                {
                    texts.Add(label.text);
                }
            }
            string buttons = string.Empty;
            foreach (UIButtonMessage btn in GetComponentsInChildren<UIButtonMessage>())
            {
                buttons += " " + btn.name;
            }
            string shown = name + ": " + string.Join(" | ", texts) + (buttons.Length > 0 ? " (buttons:" + buttons + ")" : string.Empty);
            if (shown != m_Shown)
            {
                m_Shown = shown;
                Debug.Log("screen: " + shown);
            }
        }
    }

    // 没有画面: 货币栏 (金币、钻石、体力) 的数字停下来后打印
    public class CHostCurrencyBar : MonoBehaviour
    {
        /// <summary>
        /// Expects exactly three labels in the order gold, diamond, energy, as filled in by
        /// AddCurrencyBar.
        /// </summary>
        public UILabel[] m_Labels;
        private string m_Last;
        private string m_Shown;
        private int m_nSame;

        void Update()
        {
            string text = "currency: gold " + m_Labels[0].text + ", diamonds " + m_Labels[1].text + ", energy " + m_Labels[2].text;
            // Counts the frames in a row with unchanged text, and any change resets the count to
            // 0. Printing happens only on the tenth repeat, and only if the text differs from the
            // last printed line. For example, if gold counts up from 100 to 150, nothing prints
            // during the count. Ten frames after it stops at 150, one line prints. If the text
            // later returns to that same value, nothing new prints.
            m_nSame = text == m_Last ? m_nSame + 1 : 0;
            m_Last = text;
            if (10 == m_nSame && text != m_Shown)
            {
                m_Shown = text;
                Debug.Log("screen: " + text);
            }
        }
    }

    // 会员页没有窗口脚本: 打印 MemberManager 收到的 (cbMember, 1535)
    public class CHostMemberLog : MonoBehaviour
    {
        void Update()
        {
            // Polls the singleton every frame. The shared Changed flag is cleared before logging,
            // so each change prints once and the flag is used up for any other code that reads it.
            // The level comes from the main role's mbship_lv, with 0 when that value is missing.
            MemberManager member = MemberManager.GetInstance();
            if (member.Changed)
            {
                member.Changed = false;
                Debug.Log("screen: Wnd_Member: membership level " + IHelp.GetMainRole().GetNetProperty().GetInt("mbship_lv", 0) + ", " + member.LeftTime
                    + " days left, prices " + member.Price);
            }
        }
    }
}
