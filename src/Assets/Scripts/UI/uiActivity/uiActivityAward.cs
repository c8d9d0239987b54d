/*
 * Shows one activity award row. InitAward stores the accept state, the award list and the
 * callback. It picks the button sprite from the state, then fills each gift slot's amount label
 * while keeping its icon hidden. Icons load lazily: Update calls OnFreshIcon every frame until
 * every shown slot has its real texture, and a spinning wait image is shown meanwhile.
 * OnClickAccept passes the stored award array to the listener, but only in the EnableAccept state.
 * Calling InitAward again resets m_isIconReday, so icon loading restarts for the new list.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;

public class uiActivityAward : MonoBehaviour
{
    /// <summary>
    /// Callback given to InitAward; OnClickAccept calls it with the array that was passed there.
    /// </summary>
    public delegate void OnAcceptAward(AwardInfo[] awardArr);

    /// <summary>
    /// One award entry: the config id gives the icon path, and the amount (default 1) is written to
    /// the slot label.
    /// </summary>
    public class AwardInfo
    {
        int m_configId = 0;
        int m_amount = 1;

        public int ConfigId
        {
            get { return m_configId; }
            set { m_configId = value; }
        }

        public int Amount
        {
            get { return m_amount; }
            set { m_amount = value; }
        }
    }

    public Transform[] m_uiGifts;
    public UISprite m_uiButton;

    OnAcceptAward m_listener = null;
    AwardInfo[] m_awardArr = null;
    /// <summary>
    /// Starts as DisableAccept, so clicks do nothing until InitAward sets a state.
    /// </summary>
    enumAwardState m_acceptState = enumAwardState.DisableAccept;

    /// <summary>
    /// Stays false while any shown gift icon lacks its real texture; Update keeps polling
    /// OnFreshIcon until it becomes true.
    /// </summary>
    bool m_isIconReday = false;

	// Use this for initialization
	void Awake () 
    {
        m_isIconReday = false;
	}

    void Start()
    {

    }

	// Update is called once per frame
	void Update () 
    {
        // A null texture from the resource manager is retried on the next frame; polling stops
        // once OnFreshIcon returns true.
        if (! m_isIconReday)
            m_isIconReday = OnFreshIcon();
	}

    public void OnClickAccept()
    {
        // Accepted and DisableAccept ignore the click, and a null listener makes the click do
        // nothing as well.
        if (m_acceptState != enumAwardState.EnableAccept) 
            return;

        if (m_listener != null)
            m_listener(m_awardArr);
    }

    public void InitAward(enumAwardState acceptState, AwardInfo[] awardArr, OnAcceptAward listener)
    {
        this.m_acceptState = acceptState;
        this.m_awardArr = awardArr;
        this.m_listener = listener; 
        // Makes the next Update reload the icons for the new award list.
        this.m_isIconReday = false;

        if (null != m_uiButton)
        {
            m_uiButton.gameObject.SetActive(true);

            // Each known state gets its own sprite; any other value hides the button, which also
            // skips the effect step below.
            switch (m_acceptState)
            {
                case enumAwardState.Accepted:
                    m_uiButton.spriteName = "getMark";
                    break;
                case enumAwardState.EnableAccept:
                    m_uiButton.spriteName = "GetButton";
                    break;
                case enumAwardState.DisableAccept:
                    m_uiButton.spriteName = "giftButton2";
                    break;
                default:
                    m_uiButton.gameObject.SetActive(false);
                    break;
            }
        }

        if (null != m_uiButton && m_uiButton.gameObject.activeSelf)
        {
            // The "btn" child is an effect that is active only while the sprite is GetButton, i.e.
            // in the EnableAccept state.
            Transform child = m_uiButton.transform.FindChild("btn");

            GameObject eff = (null == child) ? null : child.gameObject;

            if (null != eff)
                eff.SetActive("GetButton" == m_uiButton.spriteName);
        }

        if (m_uiGifts != null)
        {
            for (int i = 0; i < m_uiGifts.Length; i++)
            {
                // Slots pair with awards by index; e.g. with 4 slots and 2 awards, slots 0 and 1
                // show and slots 2 and 3 are hidden, as is any slot whose entry is null.
                if (m_awardArr != null && i < m_awardArr.Length && m_awardArr[i] != null)
                {
                    m_uiGifts[i].gameObject.SetActive(true);

                    Transform trans = m_uiGifts[i].FindChild("icon");
                    UITexture uiTexture = (null == trans) ? null : trans.gameObject.GetComponent<UITexture>();

                    // The icon stays hidden here; OnFreshIcon shows it once it has either the wait
                    // image or the real one.
                    if (null != uiTexture)
                        uiTexture.gameObject.SetActive(false);

                    trans = m_uiGifts[i].FindChild("Label");
                    UILabel uiAmount = (null == trans) ? null : trans.gameObject.GetComponent<UILabel>();

                    if (null != uiAmount)
                    {
                        uiAmount.text = m_awardArr[i].Amount.ToString();
                    }
                }
                else
                {
                    m_uiGifts[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public bool OnFreshIcon()
    {
        // With no slot array there is nothing to load, so it reports done and polling stops.
        if (m_uiGifts == null)
            return true;

        bool isCreateImageOver = true;

        for (int i = 0; i < m_uiGifts.Length; i ++)
        {
            // Hidden slots and slots without an award are skipped, so they never hold up
            // completion.
            if (m_awardArr == null || i >= m_awardArr.Length || m_awardArr[i] == null || !m_uiGifts[i].gameObject.activeSelf)
                continue;
            
            Transform trans = m_uiGifts[i].FindChild("icon");
            UITexture uiTexture = (null == trans) ? null : trans.gameObject.GetComponent<UITexture>();

            if (null != uiTexture)
            {
                int configId = m_awardArr[i].ConfigId;
                string filePath = CShopManager.GetIconPath(configId);

                Texture2D tex = IResourceManager.GetInstance().CreateResource(filePath, false) as Texture2D;

                if (null == tex)
                {
                    // One missing texture makes the whole call return false, so Update retries
                    // every slot next frame; slots already loaded are simply set again.
                    isCreateImageOver = false;
                    tex = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
                    if (null != tex)
                    {
                        uiTexture.mainTexture = tex;
                        float t = Time.timeSinceLevelLoad;
                        // Spins once per second using the fraction of level time: at 2.25 s the
                        // fraction is 0.25, which gives 270 degrees; the angle falls from 360
                        // toward 0 each second.
                        t = 360.0f - 360.0f * (t - Mathf.Floor(t)); 
                        uiTexture.transform.localEulerAngles = new Vector3(0.0f, 0.0f, t);
                        uiTexture.transform.localScale = new Vector3(tex.width, tex.height, 1);
                        uiTexture.gameObject.SetActive(true);
                    }
                }
                else
                {
                    uiTexture.mainTexture = tex;
                    // The real icon takes the scale of the slot's bg3 child and loses the spinner
                    // rotation.
                    uiTexture.transform.localScale = m_uiGifts[i].FindChild("bg3").localScale;
                    uiTexture.transform.localEulerAngles = new Vector3(0, 0, 0);
                    uiTexture.gameObject.SetActive(true);
                }
            }

        }
        

        return isCreateImageOver;
    }
}
