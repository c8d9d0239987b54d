/*
 * Shows one row of the quick-buy list: SetItemInfo fills the name and a single price with its
 * currency sprite, then Update polls the resource manager every frame until the item's icon loads,
 * spinning a wait texture in the meantime. The delete click only asks shopQuickBuyManager to drop
 * the model ID; the window that owns the list refills its rows once that manager reports a change.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

public class ScenePersonalShopQuickBuyItem : MonoBehaviour
{
    public UILabel  m_LabelName;
    public UILabel  m_Price;
    public UITexture m_TextureICON;
    public UISprite m_CashIcon;
    private int m_modelID;
    /// <summary>
    /// Stops Update's per-frame polling once the real icon is applied; SetItemInfo clears it so a
    /// reused row loads its new icon.
    /// </summary>
    private bool m_IconDone;

    void Awake()
    {
        // Until SetItemInfo runs, Update polls the icon path for this -1 ID.
        m_modelID = -1;
        m_IconDone = false;
    }
    public void SetItemInfo(int modelID,int nGold,int nDiamond)
    {
        m_modelID = modelID;
        m_LabelName.text = CShopConfig.GetInstance().GetName(modelID);
        m_IconDone = false;
        m_TextureICON.gameObject.SetActive(false);
        // Only one price is shown: gold whenever it is positive, otherwise the diamond amount,
        // even if that is zero too.
        if(nGold > 0)
        {
            m_Price.text = nGold.ToString();
            m_CashIcon.spriteName = "goldIcon";
        }
        else
        {
            m_Price.text = nDiamond.ToString();
            m_CashIcon.spriteName = "diamondIcon";
        }
    }
    void Update()
    {
        if (!m_IconDone)
		{
            string path = CItemManager.GetItemIconPath(m_modelID);
			UnityEngine.Object resource = IResourceManager.GetInstance().CreateResource(path, true);
			if(null == resource)
			{
				Texture2D loading = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
                if(null != loading)
				{
					m_TextureICON.mainTexture = loading;
					float t= Time.timeSinceLevelLoad;
					// The angle counts down from 360 over each second, so the spinner makes one
					// turn per second: t = 2.25 gives 360 - 90 = 270 degrees.
					t = 360 - 360*(t-Mathf.Floor(t));
					m_TextureICON.transform.localEulerAngles= new Vector3(0.0f, 0.0f, t);
					m_TextureICON.transform.localScale = new Vector3(loading.width, loading.height,1.0f);
				}
			}
			else
			{
				m_IconDone = true;
				Texture2D tex = (Texture2D)resource;
				m_TextureICON.mainTexture = tex;
				m_TextureICON.transform.localScale = new Vector3(tex.width, tex.height, 1.0f);
				m_TextureICON.transform.localEulerAngles= new Vector3(0.0f, 0.0f, 0.0f);
			}
			// Activated on every polling frame, including when the wait texture could not be
			// found.
			m_TextureICON.gameObject.SetActive(true);
		}
 
                
    }
    void OnClkDelete()
    {
        shopQuickBuyManager.GetInstance().RemoveItem(m_modelID);

    }
}
