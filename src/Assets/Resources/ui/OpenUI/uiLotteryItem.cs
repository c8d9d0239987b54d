/*
 * Shows one slot of the prize wheel: Init finds its child widgets and takes the slot index from
 * the GameObject's name, and setters update the quality frame, count label, highlight and received
 * sign. A changed award id clears the loaded flag, and Update keeps asking the resource manager
 * for the icon texture each frame until one is returned.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

public class uiLotteryItem : MonoBehaviour {

    GameObject m_BGActive;
    UITexture m_iconTexture;
    UILabel   m_label;
    UISprite  m_iconBox;
    Transform m_getSign;


    int m_awardId;
    int m_index;
    bool m_bLoaded;
    int m_awardCount;
    // Use this for initialization
    void Awake()
    {

    }
    void Start()
    {  
    }

    public void Init() 
    {
        m_iconBox = transform.FindChild("wupinkuang").GetComponent<UISprite>();
        m_BGActive = transform.FindChild("light").gameObject;
        m_iconTexture = transform.FindChild("Pic").GetComponent<UITexture>();
        // Takes the name's text after the first three characters as a number and stores it one
        // lower, so a name ending in "5" gives index 4; Substring throws if the name is shorter
        // than three characters.
        string name = this.gameObject.name.Substring(3, this.gameObject.name.Length - 3);
        CMiscHelp.ToInt(name, ref m_index);
        
        m_label = transform.FindChild("count").GetComponent<UILabel>();
        m_index--;
        m_getSign = transform.FindChild("Have received");

        m_bLoaded = false;
        // Setting -1 first makes the change check in SetAwardId pass, so the frame is set and the
        // icon is loaded again even after an earlier Init.
        m_awardId = -1;
        SetAwardId(m_index);
    }

    public int GetIndex() { return m_index; }

    public void SetInvalid(bool bValid)
    {
        // The argument works the other way round from the method name: false shows the received
        // sign.
        m_getSign.gameObject.SetActive(!bValid);

    }

    public void SetItemActive(bool bActive)
    {
        m_BGActive.SetActive(bActive);
    }

    public void SetAwardId(int awardId)
    {
        // Same id does nothing, so repeated refreshes do not reload the texture.
        if (m_awardId != awardId)
        {
            m_awardId = awardId;
            m_iconBox.spriteName = "wp" + (int)CShopConfig.GetInstance().GetQualityLevel(awardId);
            m_bLoaded = false;
        }
    }

    public int GetAwardId() { return m_awardId; }

    public void SetAwardCount(int awardCount)
    {
        m_awardCount = awardCount;
        // Award ids 2 and 3 show no count text.
        if (m_awardId == 2 || m_awardId == 3)
        {
            m_label.text = string.Empty;
        }
        else
        {
            m_label.text = "X" + m_awardCount.ToString();
        }
    }
    public int GetAwardCount() { return m_awardCount; }

    void Update()
    {
        // Runs again every frame until the texture is found; negative ids never load.
        if (!m_bLoaded && 0 <= m_awardId)
        {
            //尝试载入贴图
            Texture2D tex = IResourceManager.GetInstance().GetTexture(CShopManager.GetIconPath(m_awardId));
            if (null != tex)
            {
                m_bLoaded = true;
                m_iconTexture.mainTexture = tex;
                m_iconTexture.gameObject.SetActive(true);
            }
        }
    }
    
}
