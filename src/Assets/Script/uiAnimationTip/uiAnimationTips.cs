/// <summary>
/// Shows a level-up tip with the level drawn as up to three digit sprites and hides it again after
/// 3 seconds. OnShowAnimationTip hides every panel, records the tip sign and, for LevelUp, shows
/// the level panel. It also sets CAniTipManager.IsShowingLevelEffect and schedules a single
/// OnHideAnimationTip call. OnHideAnimationTip, called by that timer or by OnShowNext, and
/// OnDestroy clear the flag again. An ExpChanged tip shows only the common background and schedules
/// no hide.
/// </summary>
public class uiAnimationTips : UnityEngine.MonoBehaviour {
    public UISprite m_BgCommon;
    public UnityEngine.GameObject m_TipLevelUp;
    public UISprite m_LevelNum1;
    public UISprite m_LevelNum10;
    public UISprite m_LevelNum100;
    public UnityEngine.Vector3 m_LevelTip1;
    public UnityEngine.Vector3 m_LevelTip10;
    public UnityEngine.Vector3 m_LevelTip100;
    public UnityEngine.GameObject m_TipExpChanged;
    /// <summary>
    /// Records which tip is on screen, so OnHideAnimationTip knows which panel to hide.
    /// </summary>
    private ZaldaDor.Logic.enumTipSign m_CurrentTipSign;
    private void Awake() {
        initUI();
    }
    private void initUI() {
    }
    private void OnShowAnimationTip(ZaldaDor.Logic.enumTipSign destTipSign) {
        this.m_BgCommon.gameObject.SetActive(true);
        this.m_TipLevelUp.gameObject.SetActive(false);
        this.m_TipExpChanged.gameObject.SetActive(false);
        this.m_CurrentTipSign = destTipSign;
        switch (destTipSign) {
        case ZaldaDor.Logic.enumTipSign.LevelUp:
            this.m_TipLevelUp.gameObject.SetActive(true);
            ZaldaDor.Logic.CAniTipManager.IsShowingLevelEffect = true;
            this._SetLevelNumber(ZaldaDor.Logic.CAniTipManager.LevelNumber);
            ZaldaDor.Framework.Misc.CMiscHelp.ResetAnim(this.m_TipLevelUp.gameObject);
            // Cancelling the pending hide before pushing a new one restarts the 3-second timer on
            // repeated level-ups, so an older timer cannot cut the new tip short.
            ZaldaDor.IHelp.GetEventManager().StopEvent(new ZaldaDor.OnEventCall(this.OnHideAnimationTip));
            ZaldaDor.IHelp.GetEventManager().PushOnce(3f, new ZaldaDor.OnEventCall(this.OnHideAnimationTip));
            break;
        case ZaldaDor.Logic.enumTipSign.ExpChanged:
            break;
        }
    }
    private void OnDestroy() {
        this.m_BgCommon.gameObject.SetActive(false);
        this.m_TipLevelUp.gameObject.SetActive(false);
        ZaldaDor.Logic.CAniTipManager.IsShowingLevelEffect = false;
    }
    /// <summary>
    /// Hides the current tip at once, with the same arguments the timer callback would receive.
    /// </summary>
    private void OnShowNext() {
        this.OnHideAnimationTip(false, 0f, 0);
    }
    private void OnHideAnimationTip(bool firstCall, float fTimeDelta, int userData) {
        this.m_BgCommon.gameObject.SetActive(false);
        ZaldaDor.Logic.enumTipSign enumTipSign = this.m_CurrentTipSign;
        if (enumTipSign == ZaldaDor.Logic.enumTipSign.LevelUp) {
            this.m_TipLevelUp.gameObject.SetActive(false);
            ZaldaDor.Logic.CAniTipManager.IsShowingLevelEffect = false;
        }
    }
    /// <summary>
    /// Digit slots are chosen by decimal length. For 47, the tens slot shows "4" midway between
    /// m_LevelTip10 and m_LevelTip100, and the units slot shows "7" midway between m_LevelTip1 and
    /// m_LevelTip10. A one-digit level uses only the tens slot at m_LevelTip10. Lengths outside
    /// 1–3, including negatives whose text carries '-', leave the sprites unchanged.
    /// </summary>
    private void _SetLevelNumber(int levelNumber) {
        int length = levelNumber.ToString().Length;
        switch (length) {
        case 1:
            this.m_LevelNum1.gameObject.SetActive(false);
            this.m_LevelNum10.gameObject.SetActive(true);
            this.m_LevelNum100.gameObject.SetActive(false);
            this.m_LevelNum10.spriteName = levelNumber.ToString();
            this.m_LevelNum10.transform.localPosition = this.m_LevelTip10;
            break;
        case 2: {
            int num = levelNumber / 10;
            int num2 = levelNumber % 10;
            this.m_LevelNum1.gameObject.SetActive(true);
            this.m_LevelNum10.gameObject.SetActive(true);
            this.m_LevelNum100.gameObject.SetActive(false);
            this.m_LevelNum1.spriteName = num2.ToString();
            this.m_LevelNum1.transform.localPosition = UnityEngine.Vector3.Lerp(this.m_LevelTip1, this.m_LevelTip10, 0.5f);
            this.m_LevelNum10.spriteName = num.ToString();
            this.m_LevelNum10.transform.localPosition = UnityEngine.Vector3.Lerp(this.m_LevelTip10, this.m_LevelTip100, 0.5f);
            break;
        }
        // For 305: hundreds 3, (305 % 100) / 10 = 0, units 5, each at its own slot position.
        case 3: {
            int num3 = levelNumber / 100;
            int num4 = levelNumber % 100 / 10;
            int num5 = levelNumber % 10;
            this.m_LevelNum1.gameObject.SetActive(true);
            this.m_LevelNum10.gameObject.SetActive(true);
            this.m_LevelNum100.gameObject.SetActive(true);
            this.m_LevelNum1.spriteName = num5.ToString();
            this.m_LevelNum1.transform.localPosition = this.m_LevelTip1;
            this.m_LevelNum10.spriteName = num4.ToString();
            this.m_LevelNum10.transform.localPosition = this.m_LevelTip10;
            this.m_LevelNum100.spriteName = num3.ToString();
            this.m_LevelNum100.transform.localPosition = this.m_LevelTip100;
            break;
        }
        }
    }
}
