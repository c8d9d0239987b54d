/// <summary>
/// Rename panel for the main role. Init opens the panel with the current name, stores it as both
/// _old_name and the manager's NewName, and resets the manager's request counts. "Random" sends a
/// random name for a server check; Update then polls CChangeNameManager and copies NewName into the
/// label when it flags a refresh. "Confirm" validates the label and either sends the change or
/// offers to buy item 6. "Cancel" closes the panel and resets the state.
/// </summary>
public class uiChangeName : UnityEngine.MonoBehaviour {
    public UILabel m_name;
    public UnityEngine.Transform m_root;
    public UnityEngine.Transform m_BackGround;
    public UILabel m_ShowLabelNotice;
    private string _old_name;
    /// <summary>
    /// Polled every frame. The flag is reset before the name is read, so the label is written once
    /// per refresh.
    /// </summary>
    private void Update() {
        if (ZaldaDor.Logic.CChangeNameManager.GetInstance().IsNeedRefreshUI()) {
            ZaldaDor.Logic.CChangeNameManager.GetInstance().ResetFreshUIState();
            this.m_name.text = ZaldaDor.Logic.CChangeNameManager.GetInstance().NewName;
        }
    }
    private void OnDestroy() {
    }
    /// <summary>
    /// Dispatches on the clicked GameObject's name, so a button renamed in the scene matches no
    /// case and does nothing.
    /// </summary>
    private void OnClickButton(UnityEngine.GameObject obj) {
        string name = obj.name;
        switch (name) {
        case "Random":
            this.DoRandomName();
            break;
        case "Confirm":
            this.DoConfirm();
            break;
        case "Cancel":
            this.DoCancel();
            break;
        }
    }
    public void Init() {
        this.m_BackGround.gameObject.SetActive(true);
        ZaldaDor.Framework.Misc.CMiscHelp.SetAvatarVisible(false);
        ZaldaDor.Framework.Misc.CMiscHelp.PlayUIFadeInAnim(this.m_root.gameObject);
        this.m_ShowLabelNotice.text = ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("ChangeName_ShowNotice");
        this.m_root.gameObject.SetActive(true);
        string wideStr = ZaldaDor.IHelp.GetMainRole().GetNetProperty().GetWideStr("Name", string.Empty);
        if (!string.IsNullOrEmpty(wideStr)) {
            this._old_name = wideStr;
            this.m_name.text = wideStr;
            ZaldaDor.Logic.CChangeNameManager.GetInstance().NewName = wideStr;
            ZaldaDor.Logic.CChangeNameManager.GetInstance().ResetRequestCounts();
        }
    }
    /// <summary>
    /// The random name is not shown here; it reaches the label only after the manager flags a
    /// refresh, which Update picks up.
    /// </summary>
    private void DoRandomName() {
        string name = ZaldaDor.Logic.CRandomRoleName.GetInstance().GetName(ZaldaDor.IHelp.GetMainRole().GetSex());
        if (!string.IsNullOrEmpty(name)) {
            ZaldaDor.Logic.CChangeNameManager.GetInstance().SendCheckName2ServerByEngineMsg(name);
        }
    }
    private void DoConfirm() {
        string text = this.m_name.text;
        if (string.IsNullOrEmpty(text)) {
            ZaldaDor.Framework.Misc.CMiscHelp.ShowMessageHint("NameCantEmpty", true);
            return;
        }
        // _old_name comes from Init. string.Compare is case-sensitive and culture-aware, so a
        // change of case alone counts as a new name.
        if (string.Compare(this._old_name, text) == 0) {
            ZaldaDor.Framework.Misc.CMiscHelp.ShowMessageHint("NameNotChange", true);
            return;
        }
        if (ZaldaDor.Framework.Misc.CSensitiveWordManager.GetInstance().IfExistSensitiveWord(text)) {
            ZaldaDor.Framework.Misc.CMiscHelp.ShowMessageHint("role_name_invalid_client", true);
            return;
        }
        // Owning at least one of item 6 sends the rename directly. Otherwise, the name is carried
        // in cDataArray to the purchase prompt.
        int propAmount = ZaldaDor.Logic.CPropManager.GetInstance().GetPropAmount(6);
        if (propAmount > 0) {
            ZaldaDor.Logic.CChangeNameManager.GetInstance().SendChangeNameMsg2Server(text);
        } else {
            ZaldaDor.CDataArray cDataArray = new ZaldaDor.CDataArray();
            if (cDataArray == null) {
                return;
            }
            cDataArray.Push(text);
            // The purchase prompt appears only outside the package page and when
            // CheckCurrencyState for 500 diamonds returns true; in every other case the panel
            // closes via DoCancel.
            if (!ZaldaDor.Logic.CChangeNameManager.GetInstance().IsInPackagePage() && ZaldaDor.Logic.CurrencyGetManager.CheckCurrencyState(ZaldaDor.Logic.enumCurrencyType.DIAMOND, 500)) {
                ZaldaDor.CMsgBoxControl.GetInstance().Push(ZaldaDor.enumMsgBoxType.enumMsgBox_ConfirmCancel, ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("buy_item_and_change_name"), new ZaldaDor.OnMsgBoxClkCallBack(this.OnBuyAndChangeName), cDataArray);
            } else {
                this.DoCancel();
            }
        }
    }
    /// <summary>
    /// Index 0 is the name pushed in DoConfirm. Declining does nothing, and the panel stays open.
    /// </summary>
    private void OnBuyAndChangeName(bool is_ok, ZaldaDor.CDataArray data) {
        if (is_ok) {
            string wideStr = data.GetWideStr(0, string.Empty);
            ZaldaDor.Logic.CChangeNameManager.GetInstance().SendChangeNameMsg2Server(wideStr);
        }
    }
    /// <summary>
    /// Undoes Init: hides the background, shows the avatar again, clears both names and resets the
    /// manager's change-name flag.
    /// </summary>
    private void DoCancel() {
        this.m_BackGround.gameObject.SetActive(false);
        ZaldaDor.Framework.Misc.CMiscHelp.SetAvatarVisible(true);
        this.m_root.gameObject.SetActive(false);
        this.m_name.text = string.Empty;
        this._old_name = string.Empty;
        ZaldaDor.Logic.CChangeNameManager.GetInstance().ResetChangeNameFlag();
    }
    private void OnConfirmMsgBoxCallBack(bool is_ok, ZaldaDor.CDataArray data) {
        this.m_root.gameObject.SetActive(true);
    }
}
