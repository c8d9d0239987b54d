/*
 * Fills a detail panel for one sign-in day: the reward's name, icon and description, plus a status
 * line. The status line shows whether the reward is claimed, how many days remain, or which VIP
 * level it needs. SetDetail reads the day from the sign-in activity, picks clothing or prop text,
 * requests the icon and chooses the status display. OnImageLoaded completes the icon later and is
 * keyed on m_configId, so results for an item no longer shown are dropped.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;

public class uiItemDetail : MonoBehaviour 
{
    public UITexture m_uiTexture;
    public UILabel m_uiName;
    public UILabel m_fashion;
    public UILabel m_detail;
    public GameObject m_drawFlag;
    public GameObject m_fashionFlag;
    public UILabel m_uiday;
    public GameObject m_btRrecharge;

    public GameObject[] m_uiBg;
    public UISprite m_uiVip;

    private int m_index;
    /// <summary>
    /// Item id of the day shown now. OnImageLoaded compares its user data with this to ignore icons
    /// loaded for an earlier item.
    /// </summary>
    private int m_configId = -1;

    private void Awake()
    {
        if (m_drawFlag != null)
        {
            m_drawFlag.GetComponent<UILabel>().text = CTextHelp.GetInstance().GetText("GotAward");
        }
    }

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

    private void OnClose()
    {
        gameObject.SetActive(false);
    }

    private void OnRecharge()
    {
        OnClose();

        Camera uiCam = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != uiCam)
        {
            // The panel is closed first, then the UI camera is asked to open the recharge window;
            // no error is raised if nothing receives the message.
            uiCam.gameObject.SendMessage("ShowRechargeWndInternal",
                CRechargeManager.enumRequestFrom.Other, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void SetDetail(int index)
    {
        m_index = index;
        CSignInNewActivity activityInfo = CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_SignIn_new) as CSignInNewActivity;

        if (activityInfo == null)
        {
            return;
        }

        CSignInNewActivity.DayData data = activityInfo.GetSignInData(index);

        if (data != null)
        {
            m_configId = data.nItemID;
            // Clothing shows its fashion value and validity days, with 999 selecting a separate
            // text. Other items take their name and description from local property data.
            if (CShopManager.IsClothing(m_configId))
            {
                m_uiName.text = CShopConfig.GetInstance().GetName(data.nItemID);
                m_fashion.text = data.nFashion.ToString();
                m_fashionFlag.SetActive(true);

                if (data.nValid == 999)
                {
                    m_detail.text = CTextHelp.GetInstance().GetText("valid_day_999");
                }
                else
                {
                    m_detail.text = string.Format(CTextHelp.GetInstance().GetText("valid_day"), data.nValid);
                }
            }
            else
            {
                m_detail.text = string.Empty;
                // If no property exists, the description stays empty and the name keeps whatever
                // the previous item set.
                CDataProperty localVaule = CPropManager.GetLocalProperty(m_configId);
                if (localVaule != null)
                {
                    m_detail.text = localVaule.GetWideStr("desc", " ");
                    m_uiName.text = localVaule.GetWideStr("name", " ");
                }
                
                m_fashion.text = string.Empty;
                m_fashionFlag.SetActive(false);
            }

            //显示图标
            string iconPath = CShopManager.GetIconPath(m_configId);
            // The icon may come back at once or arrive later through OnImageLoaded; until then the
            // texture is hidden.
            UnityEngine.Object obj = IResourceManager.GetInstance().CreateResource(iconPath, true, OnImageLoaded, m_configId);
            if (obj != null)
            {
                m_uiTexture.mainTexture = (Texture2D)obj;
                m_uiTexture.gameObject.SetActive(true);
            }
            else
            {
                m_uiTexture.gameObject.SetActive(false);
            }

            // Days before nSignInDay count as reached; later days show how many days remain
            // instead.
            if (activityInfo.nSignInDay > m_index)
            {
                int vipLevel = IHelp.GetMainRole().GetNetProperty().GetInt("Vip", 0);
                // The VIP tip appears only for today's unclaimed day (index nSignInDay - 1). It
                // also requires the reward to need at least Common.MIN_VIP_LEVEL and the role's
                // VIP level to be below that need. In that case it switches to the second
                // background.
                if (!activityInfo.bIsSignIn && (activityInfo.nSignInDay - 1) == m_index &&
                    data.nVipLevel >= Common.MIN_VIP_LEVEL && vipLevel < data.nVipLevel)
                {
                    string text = CTextHelp.GetInstance().GetText("signin_Recharge_tip");
                    m_uiday.text = string.Format(text, data.nVipLevel);
                    m_drawFlag.SetActive(false);
                    m_uiday.gameObject.SetActive(true);
                    m_uiBg[0].SetActive(false);
                    m_uiBg[1].SetActive(true);
                    m_uiVip.spriteName = "V" + data.nVipLevel;
                }
                else
                {
                    m_uiday.gameObject.SetActive(false);
                    m_drawFlag.SetActive(true);
                    m_uiBg[0].SetActive(true);
                    m_uiBg[1].SetActive(false);
                }
            }
            else
            {
                string text = CTextHelp.GetInstance().GetText("signin_Surplus_day");
                // The days-left figure counts this day too: with nSignInDay 5 and index 7, it
                // shows 7 - 5 + 1 = 3.
                m_uiday.text = string.Format(text, m_index - activityInfo.nSignInDay+1);
                m_uiday.gameObject.SetActive(true);
                m_drawFlag.SetActive(false);
                m_uiBg[0].SetActive(true);
                m_uiBg[1].SetActive(false);
            }
        }
    }

    public void OnImageLoaded(string resName, UnityEngine.Object obj, int userData)
    {
        // Drops results for an item that is no longer shown, for example when the panel was opened
        // for another day before the first icon loaded.
        if (userData != m_configId)
        {
            return;
        }

        if (null != obj)
        {
            m_uiTexture.mainTexture = (Texture2D)obj;
            m_uiTexture.gameObject.SetActive(true);
        }
    }
}
