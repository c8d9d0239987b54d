/*
 * Shows one reward item as an icon texture, looked up from the item's config id, followed by its
 * count drawn as digit sprites and an x sprite. Init resets the slot, reads the config id and
 * count from a CDataArray, then tries the icon load once. While the resource is pending, Update
 * calls LoadItemIcon every frame and a spinning wait texture is shown. Polling stops when the load
 * succeeds or the resource is reported as not existing. A static instance is kept from Start to
 * OnDestroy.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using System;
using UnityEngine;

public class uiMonoItem : MonoBehaviour
{
    private static uiMonoItem s_Instance = null;
    public UITexture m_IconTexture;
    public Transform[] m_itemCount =null;
    private int ConfigID { get; set; }
    private int ItemCounts { get; set; }
    /// <summary>
    /// False while the icon still needs loading; Update keeps calling LoadItemIcon until it turns
    /// true.
    /// </summary>
    private bool m_loadDone = false;

    private void Awake()
    {
        ResetItem();
    }
	void Start () 
    {
        s_Instance = this;
	}

    void OnDestroy()
    {
        s_Instance = null;
    }
	
	void Update () 
    {
        if (!m_loadDone)
        {
            LoadItemIcon();
        }
	}

    public void Init(CDataArray item_data)
    {
        ResetItem();

        if (item_data == null)
        {
            return;
        }

        ConfigID = item_data.GetInt((int)enumGetItemConfigData.enumGetItemConfigData_ConfigID, 0);
        ItemCounts = item_data.GetInt((int)enumGetItemConfigData.enumGetItemConfigData_ItemNumber, 0);
		LoadItemIcon();
        ShowItemCounts();
    }

    private void LoadItemIcon()
    {
        string iconPath = CShopManager.GetIconPath(ConfigID);
        if (string.IsNullOrEmpty(iconPath))
        {
            return;
        }

        UnityEngine.Object obj = IResourceManager.GetInstance().CreateResource(iconPath, true);
        if (null == obj)
        {
            // A null object means either that the resource does not exist, which stops polling and
            // leaves the icon as it was, or that it is not ready yet, in which case the wait
            // texture is shown and rotated.
            if (IResourceManager.GetInstance().GetResState(iconPath) == enumResState.enumResState_NotExist)
            {
                m_loadDone = true;
            }
            else
            {
                Texture2D texture = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
                if (null != texture)
                {
                    m_IconTexture.mainTexture = texture;
                    float fRotation = Time.timeSinceLevelLoad;
                    // Uses the fractional part of the time since level load, so the angle falls
                    // from 360 to 0 once per second; at 2.25 s it is 360 - 90 = 270.
                    fRotation = 360.0f - 360.0f * (fRotation - Mathf.Floor(fRotation));
                    m_IconTexture.transform.localEulerAngles = new Vector3(0, 0, fRotation);
                    m_IconTexture.transform.localScale = new Vector3(
                        texture.width,
                    texture.height,
                        1
                        );
                }
            }
            return;
        }

        m_loadDone = true;

        // Scale is set to the texture's pixel size, and the rotation is reset to undo the
        // spinner's angle.
        Texture2D loadTex = (Texture2D)obj;
        m_IconTexture.mainTexture = loadTex;

        m_IconTexture.transform.localScale = new Vector3(
            loadTex.width,
            loadTex.height,
            1
            );
        m_IconTexture.transform.localEulerAngles = new Vector3(0, 0, 0);
    }

    private void ShowItemCounts()
    {
        // Counts outside 1 to 999 show nothing. The loop writes the ones digit into slot 0, the
        // tens into slot 1 and so on, then puts an x sprite in the next slot, so 123 gives slots 0
        // to 3 as 3, 2, 1, x.
        if (ItemCounts <= 0||ItemCounts>999)
        {
            return;
        }
        int temp = ItemCounts;
        int a = 0;
        int index=0;
		//显示数量为 1x
		while (temp != 0)
        {
            a = temp % 10;
            UISprite sprite = m_itemCount[index].gameObject.GetComponent<UISprite>();
            sprite.spriteName = a.ToString();
            m_itemCount[index].gameObject.SetActive(true);
            index++;
            temp /= 10;
        }
        if (index < 5)
        {
            UISprite sprite = m_itemCount[index].gameObject.GetComponent<UISprite>();
            sprite.spriteName = "x";
            m_itemCount[index].gameObject.SetActive(true);
        }
    }

    private void ResetItem()
    {
        ConfigID = -1;
        ItemCounts = -1;
        m_loadDone = false;
        // Hides every count slot so a shorter count does not leave old digits visible.
        for (int i = 0; i < m_itemCount.Length; i++)
        {
            m_itemCount[i].gameObject.SetActive(false);
        }
    }


}
