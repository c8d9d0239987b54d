// Titles, rename, dance-action customization and the system settings (jobs 32 and 33), read off their scripts:
// on the card (Wnd_Card) the title list "SubWnd_Main/TileList" (uiTitleSeletect, cells uiTitleCell: the typed line
// "TitleList/Controler/itemN OnClickTitleItem" is a touch on one) and the buttons that open it (Btn_Title), the
// rename (Btn_ChangeName) and the customization (Btn_Customization); the rename window Wnd_ChangeName
// (uiChangeName: Random, Confirm, Cancel, the name typed into InputNewName); the customization page
// (ScenePersonalWndCustomization, cells uiCustomizationActionCell with their button BtnAction); the system
// settings page (ScenePersonalWndSystemSet: check buttons CbVibrator, CbPlayMidi, CbDownMode, CbAccept, and
// BtnFullDown, BtnChangeAccount, BtnIntroduction, BtnPlatform, BtnContact). Nothing is drawn, so the host prints
// what these show (`screen: ...`), and each role's title where the scenes draw it over the head (room, stage).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Logic;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// uiTitleCell is found by name in the assembly of uiTitleSeletect, and every later read or
        /// write of a title cell's fields goes through this Type by reflection. If the class or a
        /// field name stops matching, GetType or GetField yields null and the first use throws.
        /// </summary>
        private static readonly Type s_TitleCell = typeof(uiTitleSeletect).Assembly.GetType("uiTitleCell");

        /// <summary>
        /// Maps three load paths to the builders below and gives both the waiting room and the
        /// stage a TitleWatch object, whose CHostTitleWatch prints the titles drawn over the roles'
        /// heads.
        /// </summary>
        static partial void AddSettingsPrefabs()
        {
            s_Prefabs["ui/personal/systemSet/Wnd_SystemSet"] = BuildSystemSet;
            s_Prefabs["ui/ChangeName/Wnd_ChangeName"] = BuildChangeName;
            s_Prefabs["ui/Customization/Wnd_Customization"] = BuildCustomization;
            foreach (string scene in new[] { "waitingRoom", "stage" })
            {
                AddToScene(scene, () => NewObj("TitleWatch", null).AddComponent<CHostTitleWatch>());
            }
        }

        // 名片上的称号列表 (SubWnd_Main/TileList) 与名片编辑的按钮: 称号, 改名, 形象定制
        private static uiTitleSeletect BuildTitleList(GameObject main, GameObject edit, GameObject card)
        {
            // Btn_Title and Btn_ChangeName sit on the edit object and message it;
            // Btn_Customization sits under a new PanelCustom inside main but sends
            // OnClkToCustomization to the card object.
            NewButton("Btn_Title", edit, edit, "OnClkShowTitleList");
            NewButton("Btn_ChangeName", edit, edit, "OnClkShowChangeName");
            NewButton("Btn_Customization", NewObj("PanelCustom", main), card, "OnClkToCustomization");

            GameObject root = NewObj("TileList", main);
            uiTitleSeletect list = root.AddComponent<uiTitleSeletect>();
            // The cell template is parked under a switched-off Templates object so the template's
            // own scripts stay asleep; only the rows the list makes from it take part.
            GameObject templates = NewObj("Templates", root);
            templates.SetActive(false);
            GameObject item = NewObj("TitleCell", templates);
            Component cell = item.AddComponent(s_TitleCell);     // uiTitleCell is internal to the game's library
            // Each of the five fields gets a child named after the text past its last underscore,
            // e.g. "m_uiTitleName" becomes "uiTitleName" and "m_SelectBackground" becomes
            // "SelectBackground", carrying a component of the field's declared type; SeenTitleList
            // casts m_uiTitleName to UILabel and m_uiRight to UISprite, so those two fields must
            // keep those types.
            foreach (string field in new[] { "m_uiTitleName", "m_uiBackgroud", "m_uiRight", "m_uiOutdate", "m_SelectBackground" })
            {
                FieldInfo f = s_TitleCell.GetField(field);
                // A name without an underscore would give LastIndexOf -1, so Substring(0) would
                // keep the whole name; all five names here have one.
                f.SetValue(cell, NewObj(field.Substring(field.LastIndexOf('_') + 1), item).AddComponent(f.FieldType));
            }
            list.m_TitleList = NewItemList("TitleList", root, item);
            GameObject info = NewObj("Information", root);
            list.m_InformationWnd = info.transform;
            list.m_uiTitleName = NewWidget<UILabel>("TitleName", info);
            list.m_TitleInformationLabel = NewWidget<UILabel>("Desc", info);
            list.m_HowGetTitleLabel = NewWidget<UILabel>("HowGet", info);
            list.m_TitleIconBG = NewWidget<UISprite>("IconBG", info);
            list.m_TitleIcon = NewWidget<UITexture>("Icon", info);
            // BtnWearTitle gets a BoxCollider and a UISprite on the button object itself;
            // SeenTitleList takes an enabled collider to mean the button can be pressed and then
            // reports the sprite name as its state.
            list.m_uiSelectBtn = NewButton("BtnWearTitle", info, root, "OnClickWearButton");
            list.m_uiSelectBtn.AddComponent<BoxCollider>();
            list.m_uiBtnState = list.m_uiSelectBtn.AddComponent<UISprite>();
            NewButton("BtnHideTitleInfo", info, root, "OnHideInformationWnd");
            NewButton("BtnCloseTitleList", root, root, "OnCloseTitleList");
            // The log goes on the same root as uiTitleSeletect because CHostTitleListLog finds the
            // list with GetComponent on its own object.
            root.AddComponent<CHostTitleListLog>();
            return list;
        }

        // 称号列表: 每个称号 (有没有, 戴着没有), 选中的称号的说明与按钮
        public static string SeenTitleList(uiTitleSeletect list)
        {
            // An empty list yields null, which CHostShownLog treats as nothing on screen, so no
            // line is printed for it.
            if (0 == list.m_TitleList.GetCount())
            {
                return null;
            }
            string text = "titles";
            // For each row, a visible m_uiRight marks the worn title and wins over the alpha
            // check; otherwise a name label with alpha below 1 marks a title not owned. For
            // example, three rows give "titles | A (chosen) | B (not owned) | C".
            for (int i = 0; i < list.m_TitleList.GetCount(); ++i)
            {
                Component cell = list.m_TitleList.GetChild(i).GetComponent(s_TitleCell);
                UILabel name = (UILabel)s_TitleCell.GetField("m_uiTitleName").GetValue(cell);
                UISprite right = (UISprite)s_TitleCell.GetField("m_uiRight").GetValue(cell);
                text += " | " + name.text + (right.gameObject.activeSelf ? " (chosen)" : (1f > name.alpha ? " (not owned)" : string.Empty));
            }
            // The selected title's name, description, how-to-get text and the wear button's state
            // are added only while the information window is active; a disabled collider is
            // reported as "disabled" instead of the sprite name.
            if (list.m_InformationWnd.gameObject.activeSelf)
            {
                text += "; " + list.m_uiTitleName.text + ": " + list.m_TitleInformationLabel.text + " " + list.m_HowGetTitleLabel.text
                    + " (BtnWearTitle " + (list.m_uiSelectBtn.GetComponent<BoxCollider>().enabled ? list.m_uiBtnState.spriteName : "disabled") + ")";
            }
            return text;
        }

        // 房间与舞台: 头上画出称号的角色 (ISceneRole.OnPaint: 有效的称号, 它的贴图)
        public static string SeenTitles()
        {
            List<string> seen = new List<string>();
            ISceneBaseObj obj;
            // Role indices are walked from 0, and the scan stops at the first index for which
            // GetRoleObj returns null.
            for (int i = 0; null != (obj = IHelp.GetSceneManager().GetRoleObj(i)); ++i)
            {
                ISceneRole role = obj as ISceneRole;
                // Objects that are not ISceneRole count as title 0, as does a role without a
                // "Title" property, and the check below skips both.
                int title = null != role ? role.GetNetProperty().GetInt("Title", 0) : 0;
                if (0 < title)      // CTitleManager.IsValidTitle; text/titleCfg gives each title its texture
                {
                    // The title text comes from the key "title_" plus its number (title 12 is
                    // looked up as "title_12") and is paired with the role's wide-string "Name".
                    seen.Add(role.GetNetProperty().GetWideStr("Name", string.Empty) + " titled " + CTextHelp.GetInstance().GetText("title_" + title));
                }
            }
            // With no titled role the result is null, so the watcher prints nothing; otherwise the
            // result is one line such as "titles over the heads: A titled X, B titled Y".
            return 0 == seen.Count ? null : "titles over the heads: " + string.Join(", ", seen);
        }

        // 改名窗口: 名字 (输入 InputNewName), 随机 (Random, 服务器查名), 确定 (Confirm: 944), 取消 (Cancel)
        private static GameObject BuildChangeName()
        {
            GameObject root = new GameObject("Wnd_ChangeName");
            uiChangeName wnd = root.AddComponent<uiChangeName>();
            wnd.m_BackGround = NewObj("BackGround", root).transform;
            wnd.m_root = NewObj("Root", root).transform;
            // The notice label and the name input live under Root, and CHostChangeNameLog uses
            // Root's active state to decide whether the window is showing.
            wnd.m_ShowLabelNotice = NewWidget<UILabel>("Notice", wnd.m_root.gameObject);
            wnd.m_name = NewInput("InputNewName", wnd.m_root.gameObject);
            // All three buttons send the same message name, OnClickButton, to the window root.
            foreach (string btn in new[] { "Random", "Confirm", "Cancel" })
            {
                NewButton(btn, wnd.m_root.gameObject, root, "OnClickButton");
            }
            root.AddComponent<CHostChangeNameLog>();
            return root;
        }

        // 形象定制页: 动作列表 ActionList (格子: 名字, VIP, 价格与货币, 剩余天数, 按钮 BtnAction 买或穿脱)
        private static GameObject BuildCustomization()
        {
            GameObject root = new GameObject("Wnd_Customization");
            ScenePersonalWndCustomization wnd = root.AddComponent<ScenePersonalWndCustomization>();
            GameObject templates = NewObj("Templates", root);
            templates.SetActive(false);     // 格子的 Awake 读字段: 模板不醒, 克隆出来的才醒
            GameObject item = NewObj("ActionCell", templates);
            uiCustomizationActionCell cell = item.AddComponent<uiCustomizationActionCell>();
            cell.m_uiIcon = NewWidget<UITexture>("Icon", item);
            cell.m_uiName = NewWidget<UILabel>("Name", item);
            // BtnAction messages the cell itself, and the UISprite added to it is the one
            // SeenActions reads: its sprite name is the only source of the worn, owned or buy
            // state.
            cell.m_uiButtonIcon = NewButton("BtnAction", item, item, "OnButtonClickProc").AddComponent<UISprite>();
            cell.m_uiVipLevel = NewWidget<UISprite>("Vip", item);
            cell.m_uiCurrencyType = NewWidget<UISprite>("Currency", item);
            cell.m_uiPrice = NewWidget<UILabel>("Price", item);
            cell.m_uiRemainderTime = NewWidget<UILabel>("Days", item);
            // The inactive template goes to NewItemList for the rows of ActionList, which
            // CHostActionsLog reads through m_ActionList.
            wnd.m_ActionList = NewItemList("ActionList", root, item);
            NewCameraButton("BtnCustomClose", root, "OnClkReturn2MainPage");
            root.AddComponent<CHostActionsLog>();
            return root;
        }

        /// <summary>
        /// Builds one line from every row of the list, e.g. "dance actions | item0 &lt;name&gt;
        /// &lt;price&gt; &lt;currency sprite&gt; (buy) | item1 &lt;name&gt; 30 days VIP (worn)". It
        /// never returns null, so an empty list still prints "dance actions" once.
        /// </summary>
        public static string SeenActions(DMListView list)
        {
            string text = "dance actions";
            for (int i = 0; i < list.GetCount(); ++i)
            {
                uiCustomizationActionCell cell = list.GetChild(i).GetComponent<uiCustomizationActionCell>();
                // Sprite "button2" reads as worn and "button1" as owned; any other sprite name
                // reads as buy.
                string state = "button2" == cell.m_uiButtonIcon.spriteName ? "worn" : ("button1" == cell.m_uiButtonIcon.spriteName ? "owned" : "buy");
                // A visible price label shows the price and the currency sprite name; otherwise
                // the remaining days are shown. " VIP" is added only while the VIP sprite is
                // active.
                text += " | item" + i + " " + cell.m_uiName.text + " " + (cell.m_uiPrice.gameObject.activeSelf ? cell.m_uiPrice.text + " " + cell.m_uiCurrencyType.spriteName
                    : cell.m_uiRemainderTime.text + " days") + (cell.m_uiVipLevel.gameObject.activeSelf ? " VIP" : string.Empty) + " (" + state + ")";
            }
            return text;
        }

        // 系统设置页: 四个勾选按钮 (点一下, 新状态交给页面的 OnClk...), 完整下载, 切换账号, 重玩教学, 平台, 联系客服
        private static GameObject BuildSystemSet()
        {
            GameObject root = new GameObject("Wnd_SystemSet");
            // Unity holds back Awake and OnEnable of components added to an inactive object until
            // it is activated, so the page's script wakes only after every field below is filled.
            root.SetActive(false);
            ScenePersonalWndSystemSet wnd = root.AddComponent<ScenePersonalWndSystemSet>();
            // Each row pairs a check button's name with the page method it calls. The order
            // matters because the results are bound by index, from 0 for m_CbVibrator through 3
            // for m_CbAccept.
            string[,] checks = { { "CbVibrator", "OnClkVibrator" }, { "CbPlayMidi", "OnClkMidi" }, { "CbDownMode", "OnClkDownMode" }, { "CbAccept", "OnClkAccept" } };
            Transform[] cbs = new Transform[4];
            for (int i = 0; i < 4; ++i)
            {
                UICheckButton cb = NewWidget<UICheckButton>(checks[i, 0], root);
                // Every check button reports its change to the root, where
                // ScenePersonalWndSystemSet receives the call named in functionName.
                cb.eventReceiver = root;
                cb.functionName = checks[i, 1];
                cbs[i] = cb.transform;
            }
            wnd.m_CbVibrator = cbs[0];
            wnd.m_CbPlayMidi = cbs[1];
            wnd.m_CbDownMode = cbs[2];
            wnd.m_CbAccept = cbs[3];
            // Only these three buttons and FullDownAward are kept in fields; BtnIntroduction and
            // BtnContact only send their messages, and CHostSettingsLog lists just the kept
            // objects that are active.
            wnd.m_FullDownBtn = NewButton("BtnFullDown", root, root, "OnClkDownLoadFull").transform;
            wnd.m_FullDownAward = NewObj("FullDownAward", root).transform;
            wnd.m_platform_manager = NewButton("BtnPlatform", root, root, "OnClkPlatform").transform;
            wnd.m_change_accout_btn = NewButton("BtnChangeAccount", root, root, "OnClickChangeAccout").transform;
            NewButton("BtnIntroduction", root, root, "OnClkIntroduction");
            NewButton("BtnContact", root, root, "OnClkContact");
            NewCameraButton("BtnSystemSetClose", root, "OnClkReturn2MainPage");
            root.AddComponent<CHostSettingsLog>();
            // Activating the root last wakes the page with all its fields already set.
            root.SetActive(true);
            return root;
        }
    }

    // 没有画面: 所见 (Seen) 一变就打印 (null: 什么也不显示)
    public abstract class CHostShownLog : MonoBehaviour
    {
        /// <summary>
        /// Holds the last value Seen returned, null included, for comparison with each frame's
        /// value.
        /// </summary>
        private string m_Shown;

        protected abstract string Seen();

        /// <summary>
        /// LateUpdate runs after every Update of the frame, so the text reflects what the page
        /// scripts set during that frame.
        /// </summary>
        void LateUpdate()
        {
            string seen = Seen();
            // A line is printed only for a non-null value that differs from the last one. Because
            // m_Shown is also updated to null, a sequence such as "A", null, "A" prints "A" twice.
            if (null != seen && seen != m_Shown)
            {
                Debug.Log("screen: " + seen);
            }
            m_Shown = seen;
        }
    }

    public class CHostTitleWatch : CHostShownLog
    {
        protected override string Seen() { return CSceneTable.SeenTitles(); }
    }

    public class CHostTitleListLog : CHostShownLog
    {
        protected override string Seen() { return CSceneTable.SeenTitleList(GetComponent<uiTitleSeletect>()); }
    }

    public class CHostActionsLog : CHostShownLog
    {
        protected override string Seen() { return CSceneTable.SeenActions(GetComponent<ScenePersonalWndCustomization>().m_ActionList); }
    }

    public class CHostChangeNameLog : CHostShownLog
    {
        protected override string Seen()
        {
            uiChangeName wnd = GetComponent<uiChangeName>();
            // Returns null while Root is inactive, so a closed window prints nothing and reopening
            // it prints the name again even if it is unchanged.
            return wnd.m_root.gameObject.activeSelf ? "rename: " + wnd.m_name.text : null;
        }
    }

    // 四个勾选按钮的状态, 页面上显示的按钮
    public class CHostSettingsLog : CHostShownLog
    {
        protected override string Seen()
        {
            ScenePersonalWndSystemSet wnd = GetComponent<ScenePersonalWndSystemSet>();
            string text = "settings";
            // Each check button is reported by its object name with on or off, e.g. "settings
            // CbVibrator on CbPlayMidi off CbDownMode off CbAccept on".
            foreach (Transform cb in new[] { wnd.m_CbVibrator, wnd.m_CbPlayMidi, wnd.m_CbDownMode, wnd.m_CbAccept })
            {
                text += " " + cb.name + (cb.GetComponent<UICheckButton>().isChecked ? " on" : " off");
            }
            foreach (Transform btn in new[] { wnd.m_FullDownBtn, wnd.m_FullDownAward, wnd.m_platform_manager, wnd.m_change_accout_btn })
            {
                // Each of the four kept objects is then appended by name only while it is active,
                // e.g. ", BtnFullDown, BtnChangeAccount".
                text += btn.gameObject.activeSelf ? ", " + btn.name : string.Empty;
            }
            return text;
        }
    }
}
