/*
 * Shows a single-item purchase popup. OpenWnd hides the avatar and reads the config id, gold price
 * and diamond price from the passed data. It then fills the name, price and a time-limit or
 * count-limit label, and tries to load the item icon. While the icon is not loaded, Update retries
 * every frame and shows a spinning wait texture. OnConfirm hands the stored data back through the
 * callback with true; both OnConfirm and OnClose hide the popup and show the avatar again.
 */
using UnityEngine;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using ZaldaDor.Logic;

public class ScenePersonalShopbuying : MonoBehaviour
{
    /// <summary>
    /// True once the real icon is on screen; while it is false, Update calls LoadItemIcon again
    /// every frame.
    /// </summary>
    private bool m_bLoad;

    private int m_nConfigid;

    public UITexture m_uiTexture;

    public UISprite m_uiTag;

    public UISprite m_uiCashType;

    public UILabel m_LabelName;

    public UILabel m_LabelPrice;

    public UILabel m_LabelTime;

    /// <summary>
    /// Receives the confirmation flag and the same CDataArray that was given to OpenWnd.
    /// </summary>
    public delegate void OnClickMsgCallBack(bool bConfirmed, CDataArray userData);

    private OnClickMsgCallBack m_CallBack = null;

    private CDataArray m_data;

    private void Start()
    {
        // If the object is first activated by OpenWnd, Start runs after it and clears the flag, so
        // the icon is loaded once more on the next Update.
        m_bLoad = false;
    }
	
    private void Update()
    {
        if (!m_bLoad)
        {
            m_bLoad = LoadItemIcon(m_nConfigid);
        }
    }

    public void OpenWnd(CDataArray userData, ItemTag nTag, int nTime, int nNum, OnClickMsgCallBack callBack)
    {
        CMiscHelp.SetAvatarVisible(false);

        this.gameObject.SetActive(true);
        m_bLoad = false;

        m_data = userData;
        m_CallBack = callBack;

        // Slot 0 holds the config id (default -1), slot 3 the gold price and slot 4 the diamond
        // price.
        m_nConfigid = m_data.GetInt(0, -1);
        int nPrice = m_data.GetInt(3, 0);
        int nDiamond = m_data.GetInt(4, 0);
        m_bLoad = LoadItemIcon(m_nConfigid);

        m_LabelName.text = string.Format(CTextHelp.GetInstance().GetText("BuyingName"), CShopConfig.GetInstance().GetName(m_nConfigid));
        // A non-zero diamond price wins: data with price 500 and diamond 20 shows the diamond text
        // and the diamond icon.
        if (nDiamond != 0)
        {
            m_LabelPrice.text = string.Format(CTextHelp.GetInstance().GetText("BuyingDiamond"), nDiamond);
            m_uiCashType.spriteName = "icon_diamond";
        }
        else
        {
            m_LabelPrice.text = string.Format(CTextHelp.GetInstance().GetText("BuyingGold"), nPrice);
            m_uiCashType.spriteName = "goldIcon";
        }

        if (nTag == ItemTag.LIMTT)
        {
            m_uiTag.spriteName = "lable_Time";
            // nHour is total hours, not the hours left after whole days, and it is read only when
            // nDay is 0. For example, 90000 s gives 1 day, 7200 s gives 0 days and 2 hours, and
            // anything under 3600 s shows the end text.
            int nDay = nTime / (24 * 60 * 60);
            int nHour = nTime / (60 * 60);
            
            if (nDay > 0)
            {
                m_LabelTime.text = string.Format(CTextHelp.GetInstance().GetText("RightTime1"), nDay);
            }
            else if (nHour > 0)
            {
                m_LabelTime.text = string.Format(CTextHelp.GetInstance().GetText("OverHour"), nHour);
            }
            else
            {
                m_LabelTime.text = CTextHelp.GetInstance().GetText("OverEnd");
            }
        }
        else if (nTag == ItemTag.LIMTN)
        {
            m_uiTag.spriteName = "lable_Limited";
            m_LabelTime.text = string.Format(CTextHelp.GetInstance().GetText("SurplusNum"), nNum);
        }
    }

    void OnConfirm()
    {
        if (m_CallBack != null)
        {
            m_CallBack(true, m_data);
        }

        CMiscHelp.SetAvatarVisible(true);
        this.gameObject.SetActive(false);
    }

    void OnClose()
    {
        CMiscHelp.SetAvatarVisible(true);
        this.gameObject.SetActive(false);
    }

    bool LoadItemIcon(int configID)
    {
        string iconPath = CShopManager.GetIconPath(configID);
        Object ojbTex = IResourceManager.GetInstance().CreateResource(iconPath, true);
        if (null == ojbTex)
        {
            //读icon失败, 显示等待icon
            Texture2D texWait = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            if(null != texWait)
            {
                m_uiTexture.mainTexture = texWait;
                float val = Time.timeSinceLevelLoad;
                // The fractional part of the level time drives the angle, so the wait texture
                // turns a full circle each second: at 2.25 s the angle is 360 - 90 = 270.
                val = 360 - 360*(val - Mathf.Floor(val));
                m_uiTexture.transform.localEulerAngles = new Vector3(0, 0, val);
                m_uiTexture.gameObject.SetActive(true);
            }
            // Returning false leaves m_bLoad clear, so Update keeps retrying and the wait texture
            // keeps turning.
            return false;
        }

        Texture2D texIcon = (Texture2D)ojbTex;
        m_uiTexture.mainTexture = texIcon;
        m_uiTexture.transform.localEulerAngles = new Vector3(0, 0, 0);
        m_uiTexture.gameObject.SetActive(true);
        return true;
    }
}
