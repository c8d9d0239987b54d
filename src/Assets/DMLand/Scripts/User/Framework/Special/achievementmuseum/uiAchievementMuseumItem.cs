/*
 * Displays one achievement icon loaded from Texture/Achievement/ followed by the ID. SetData tries
 * the load right away. If the texture is not available yet, a spinning wait image is shown and
 * Update retries the load every frame until it succeeds. IDs of zero or below hide the texture.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class uiAchievementMuseumItem : MonoBehaviour
{
    public UITexture m_uiTexture;
    private int m_AchID;
    private bool m_bLoad;
    private void Awark()
    {
        m_AchID = -1;
        m_bLoad = false;
    }
    private void Start()
    { 
    }
    private void Update()
    {
        if (m_AchID <= 0)
        {
            m_uiTexture.gameObject.SetActive(false);
            return;
        }
        m_uiTexture.gameObject.SetActive(true);
        if (!m_bLoad)
            m_bLoad = LoadImage();
    }
    public void SetData(int id)
    {
        m_AchID = id;
        m_bLoad = LoadImage();
    }
    private bool LoadImage()
    {
        string strIcon = "Texture/Achievement/" + m_AchID;
        Texture2D texture2DImg = IResourceManager.GetInstance().CreateResource(strIcon, true) as Texture2D;
        if (null == texture2DImg)
        {
            Texture2D tx = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            if (null != tx)
            {
                m_uiTexture.mainTexture = tx;
                float f = Time.timeSinceLevelLoad;
                // Turns once per second, counting down: 0.25 s into a second gives 270 degrees.
                // Each failed retry in Update advances the angle.
                f = 360.0f - 360.0f * (f - Mathf.Floor(f));
                m_uiTexture.transform.localEulerAngles = new Vector3(0, 0, f);
                m_uiTexture.transform.localScale = new Vector3(tx.width, tx.height, 1);
            }
            return false;
        }
        m_uiTexture.mainTexture = texture2DImg;
        // Sizes the widget to the texture's pixel size and clears any spinner rotation.
        m_uiTexture.transform.localScale = new Vector3(texture2DImg.width, texture2DImg.height, 1);
        m_uiTexture.transform.localRotation = Quaternion.identity;
        return true;
    }
}
