using ZaldaDor;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

public class DetailWnd : MonoBehaviour
{
    public UILabel m_Desc;
    public UITexture m_Icon;

    private int m_configId = -1;
    private bool mAboutAvatar = true;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (m_configId < 0)
        {
            OnClickClose();
            return;
        }
    }

    private void OnClickClose()
    {
        m_configId = -1;
        this.transform.gameObject.SetActive(false);
        if (mAboutAvatar)
        {
            CMiscHelp.SetAvatarVisible(true);
        }
    }

    private void OnShow()
    {
        this.transform.gameObject.SetActive(true);
        if (mAboutAvatar)
        {
            CMiscHelp.SetAvatarVisible(false);
        }
    }
    public void SetAboutAvatar(bool bol)
    {
        mAboutAvatar = bol;
    }

    public void SetDetail(int configId)
    {
        if (configId < 0)
        {
            return;
        }

        m_configId = configId;
        OnShow();

        IResourceManager.GetInstance().BeginHighMode();

        string iconPath = CShopManager.GetIconPath(m_configId);
        Object res = IResourceManager.GetInstance().CreateResource(iconPath, true, OnImageLoaded, m_configId);
        if (null != res)
        {
            m_Icon.mainTexture = (Texture2D)res;
            this.m_Icon.gameObject.SetActive(true);
        }
        else
        {

            this.m_Icon.gameObject.SetActive(false);
        }

        if (CShopManager.IsClothing(m_configId))
        {
            m_Desc.text = CShopConfig.GetInstance().GetName(m_configId);
        }
        else
        {
            m_Desc.text = string.Empty;
            if (1 == m_configId)//临时修补：配置表为空配置
            {
                IResourceManager.GetInstance().EndHighMode();
                return;
            }
            CDataProperty dataProp = CPropManager.GetLocalProperty(m_configId);
            if (dataProp != null)
            {
                m_Desc.text = dataProp.GetWideStr("desc", "desc");
            }
        }
        IResourceManager.GetInstance().EndHighMode();
    }
    /// <summary>
    /// 资源加载完毕回调
    /// </summary>
    public void OnImageLoaded(string resName, Object obj, int userData)
    {
        if (userData != m_configId) return;

        if (null != obj)
        {
            m_Icon.mainTexture = (Texture2D)obj;
            this.m_Icon.gameObject.SetActive(true); 
        }
    }
}
