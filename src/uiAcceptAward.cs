/*
 * One award row with an accept button. Init sets the background highlight, the icon, the amount
 * and the button's look for the accept state, and stores the callback and its data. Update retries
 * the icon until it loads. OnClkAccept calls the callback, then ignores clicks for 1.5 s and shows
 * a hint if a click comes in during that time.
 */
#region 引用命名空间
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
#endregion
/// <summary>
/// 窗口类：<类功能描述>
/// </summary>
public class uiAcceptAward : UnityEngine.MonoBehaviour
{
    #region 是否点击过快
    /// <summary>
    /// True from a successful click until the timer fires OnResetCD; Init also resets it.
    /// </summary>
    private bool m_isInCD = false;
    #endregion
    #region 成员变量

    public UISprite m_uiBackground;
    public UILabel m_uiDesc;
    public UILabel m_uiAmount;
    public UITexture m_uiIcon;
    public UISprite m_uiBtnSpt;
    public UnityEngine.BoxCollider m_uiBtnBox;
    public int TagMinite;
    public UILabel m_MiniteLabel;
    /// <summary>
    /// Set from SetTextureIcon's result; while false, Update keeps retrying the load.
    /// </summary>
    private bool m_isIconReady = false;
    private UnityEngine.Vector3 m_iconOrignalSize;

    public delegate void OnAccept(int data);
    private int m_awardItemConfigId;
    private int m_callbackData;
    private OnAccept m_callback;
    #endregion
    #region 帧函数
    void Awake()
    {
        m_iconOrignalSize = m_uiIcon.transform.localScale;
        // The minute label is TagMinite followed by the "MiniteReward" text.
        m_MiniteLabel.text = TagMinite.ToString() + ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("MiniteReward");
    }

    void Update()
    {
        //set icon
        if (false == m_isIconReady)
        {
            m_isIconReady = CMiscHelp.SetTextureIcon(m_uiIcon, CShopManager.GetIconPath(m_awardItemConfigId), m_iconOrignalSize);
        }
    }

    public void Init(bool bBgHightLight, int awardItemConfigId, int awardItemAmount, int acceptState, OnAccept callback, int callbackData)
    {
        m_isInCD = false;

        //set bg and highlight
        m_uiBackground.spriteName = (bBgHightLight ? "klightcon" : "kcon");
        // A highlighted background is fully opaque; otherwise its alpha is about 0.55.
        m_uiBackground.alpha = (bBgHightLight ? 1.0f : 0.549019589f);

        //set icon
        m_awardItemConfigId = awardItemConfigId;
        m_isIconReady = CMiscHelp.SetTextureIcon(m_uiIcon, CShopManager.GetIconPath(m_awardItemConfigId), m_iconOrignalSize);

        //set amount
        m_uiAmount.text = "" + awardItemAmount;

        //set accept state and btn editable state
        switch (acceptState)
        {
            // State 0 is claimable and clickable. States 1 (already claimed) and 2 (not claimable)
            // are dimmed to 0.337 with the collider off. Any other value hides the button.
            case 0:
                m_uiBtnSpt.gameObject.SetActive(true);
                m_uiBtnSpt.spriteName = "lingquBtn";
                m_uiBtnSpt.alpha = 1.0f;
                m_uiBtnBox.enabled = true;
                break;
            case 1:
                m_uiBtnSpt.gameObject.SetActive(true);
                m_uiBtnSpt.spriteName = "yilingquBtn";
                m_uiBtnSpt.alpha = 0.337f;
                m_uiBtnBox.enabled = false;
                break;
            case 2:
                m_uiBtnSpt.gameObject.SetActive(true);
                m_uiBtnSpt.spriteName = "NolingquBtn";
                m_uiBtnSpt.alpha = 0.337f;
                m_uiBtnBox.enabled = false;
                break;
            default:
                m_uiBtnSpt.gameObject.SetActive(false);
                break;
        }

        //set accept callback
        m_callback = callback;
        m_callbackData = callbackData;
    }

    /// <summary>
    /// Sets the description, then does the shared setup.
    /// </summary>
    public void Init(bool bBgHightLight, string awardItemDesc, int awardItemConfigId, int awardItemAmount, int acceptState, OnAccept callback, int callbackData)
    {
        //set desc
        m_uiDesc.text = awardItemDesc;

        //common work
        Init(bBgHightLight, awardItemConfigId, awardItemAmount, acceptState, callback, callbackData);
    }

    private void OnClkAccept()
    {
        // A click during the cooldown only shows the too-fast hint.
        if (m_isInCD)
        {
            string strHint = CTextHelp.GetInstance().GetText("click_too_fast_to_response");
            CMsgManager.GetInstance().PushHint(strHint, false);

            return;
        }
        if (null != m_callback)
        {
            // With no callback, the click does nothing and starts no cooldown.
            m_callback(m_callbackData);
            m_isInCD = true;

            // delay to unlock.
            CTimerManager.GetInstance().CreateTimer(1.5f, OnResetCD, 1);
        }
    }

    void OnResetCD()
    {
        // Timer callback that allows the next accept click.
        m_isInCD = false;
    }

    #endregion
}
