/*
 * Shows one row of a gift list. Init fills the name, description, validity and amount text for a
 * config id and tries to load its icon. Until the icon texture is available, Update retries
 * LoadIcon every frame while a spinning wait image is shown. Clothing ids take their name from the
 * shop config and get no description. Other ids read name and desc_activityGift from the local
 * property, or blank both when no property exists.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class uiActivityGiftCelll : MonoBehaviour
{
    public UILabel m_uiDesc;
    public UILabel m_uiName;
    public UILabel m_uiCount;
    public UILabel m_uiValid;
    public UITexture m_uiIcon;
    public Transform m_uiIconBg;

    /// <summary>
    /// Set to -1 until Init; Update already polls LoadIcon with this value before Init is called.
    /// </summary>
    int m_configId = -1;
    int m_amount = 0;
    bool m_bImageReady = false;

	// Use this for initialization
	void Awake() 
    {
        m_configId = -1;
        m_amount = 0;
        m_bImageReady = false;
	}

    void Start()
    {
    }

	// Update is called once per frame
	void Update () 
    {
        if (!m_bImageReady)
            m_bImageReady = LoadIcon(m_configId);
	}

    public void Init(int configId, int amount, int valid)
    {
        this.m_configId = configId;
        this.m_amount = amount;

        if (!CShopManager.IsClothing(configId))
        {
            CDataProperty prop = CPropManager.GetLocalProperty(configId);
            if (null == prop)
            {
                m_uiName.text = string.Empty;
                m_uiDesc.text = string.Empty;
            }
            else
            {
                m_uiName.text = prop.GetWideStr("name", string.Empty);
                m_uiDesc.text = prop.GetWideStr("desc_activityGift", string.Empty);
            }
        }
        else
        {
            m_uiName.text = CShopConfig.GetInstance().GetName(configId);
            m_uiDesc.text = string.Empty;
        }

        // 999 means no time limit and hides the validity text; any other value fills the valid_day
        // format, e.g. 7 days.
        if (valid != 999)
        {
            string str = CTextHelp.GetInstance().GetText("valid_day");
            m_uiValid.text = string.Format(str, valid);
        }
        else
        {
            m_uiValid.text = string.Empty;
        }

        // A zero or negative amount shows nothing; 3 shows "+3".
        if (m_amount > 0)
            m_uiCount.text = "+" + m_amount.ToString();
        else
            m_uiCount.text = string.Empty;

        // Tries at once, so an icon that is already available appears without waiting a frame.
        m_bImageReady = LoadIcon(m_configId);
    }

    bool LoadIcon(int configId)
    {
        string filePath = CShopManager.GetIconPath(configId);
        
        Texture2D tex = IResourceManager.GetInstance().CreateResource(filePath, false) as Texture2D;
        // Null means the texture is not available yet; returning false makes Update retry.
        if (null == tex)
        {
            tex = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            if (null != tex)
            {
                m_uiIcon.mainTexture = tex;
                float t = Time.timeSinceLevelLoad;
                // One turn per second: at 5.75 s the fraction is 0.75, so the angle is 360 - 270 =
                // 90.
                t = 360.0f - 360.0f * (t - Mathf.Floor(t));
                m_uiIcon.transform.localEulerAngles = new Vector3(0.0f, 0.0f, t);
                m_uiIcon.transform.localScale = new Vector3(tex.width, tex.height, 1);
                m_uiIcon.gameObject.SetActive(true);
            }
            return false;
        }
        else
        {
            m_uiIcon.mainTexture = tex;
            // The real icon matches the background scale and drops the spinner rotation.
            m_uiIcon.transform.localScale = m_uiIconBg.localScale;
            m_uiIcon.transform.localEulerAngles = new Vector3(0, 0, 0);
            m_uiIcon.gameObject.SetActive(true);
        }

        return true;
    }
}
