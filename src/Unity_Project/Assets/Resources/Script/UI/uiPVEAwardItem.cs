/*
 * Shows one PVE award slot. SetData fills the amount and icon path, and Update retries loading the
 * icon each frame until SetTextureIcon reports success. Reset, or a null item, hides the slot and
 * marks the icon ready so the retries stop.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor;

public class uiPVEAwardItem : MonoBehaviour 
{
    public UISprite m_uiFrame = null;
    public UILabel m_uiAmount = null;
    public UITexture m_uiIcon = null;

    bool m_isIconReady = false;
    int m_configId;
    int m_count = 0;
    /// <summary>
    /// Scale taken from the icon before loading and passed to every load attempt.
    /// </summary>
    Vector3 m_iconScale;
    string m_iconPath = string.Empty;

    void Start()
    {

    }

    void Update()
    {
        if (!m_isIconReady)
        {
            m_isIconReady = CMiscHelp.SetTextureIcon(m_uiIcon, m_iconPath, m_iconScale);
        }
    }


    //设置单条数据
    public void SetData(CAwardItem awardItem)
    {
        if (null == awardItem)
        {
            m_uiAmount.gameObject.SetActive(false);
            m_uiIcon.gameObject.SetActive(false);
            m_uiFrame.gameObject.SetActive(false);
            m_isIconReady = true;
        }
        else
        {
            // Clearing the flag makes Update load the new icon path on the next frame.
            m_isIconReady = false;
            m_count = awardItem.Amount;
            m_configId = awardItem.ConfigId;
            m_iconScale = m_uiIcon.transform.localScale;

            m_iconPath = CShopManager.GetIconPath(m_configId);//奖励图片路径

            m_uiAmount.text = m_count.ToString();//设置数量

            m_uiIcon.gameObject.SetActive(true);
            m_uiAmount.gameObject.SetActive(true);
            m_uiFrame.gameObject.SetActive(true);
        }
    }



    //重置当前奖励项显示
    public void Reset()
    {
        m_isIconReady = true;
        m_uiAmount.gameObject.SetActive(false);
        m_uiIcon.gameObject.SetActive(false);
        m_uiFrame.gameObject.SetActive(false);
    }
}
