/*
 * Shows one reward entry: a count label, a background sprite chosen by level, and an icon loaded
 * by polling. OnInitData fills the label and background, hides the icon and clears m_loadDone.
 * Update then calls LoadItemIcon every frame until it returns true.
 */
using UnityEngine;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;

public class uiRewardItem : MonoBehaviour
{
    public UITexture m_TextureIcon;
    public UILabel m_lableNum;
    public UISprite m_uiBG;

    private int m_configID;
    private bool m_loadDone;

    void Awake()
    {

    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (m_loadDone == false)
        {
            m_loadDone = LoadItemIcon();
        }
    }
    public void OnInitData(int configId,int num,int valid,int level)
    {
        m_configID = configId;
        m_lableNum.text = "x" + num.ToString();
        // Levels below 1 use the level-1 background, e.g. 0 gives "wp1".
        level = level < 1 ? 1 : level;
        m_uiBG.spriteName = "wp" + level;
        m_lableNum.gameObject.SetActive(true);
        m_TextureIcon.gameObject.SetActive(false);
        m_loadDone = false;
    }
    bool LoadItemIcon()
    {
        string iconPath = CShopManager.GetIconPath(m_configID);
        Texture2D icon = (Texture2D)IResourceManager.GetInstance().CreateResource(iconPath, true);
        if (null == icon)
        {
            Texture2D loadTex = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            if (null != loadTex)
            {
                m_TextureIcon.mainTexture = loadTex;

                float time = Time.timeSinceLevelLoad;
                // While the icon is unavailable, the wait texture makes one full turn per second:
                // at time 2.25 the fraction is 0.25 and the angle is 270.
                float angle = 360.0f - 360.0f * (time - Mathf.Floor(time));
                m_TextureIcon.transform.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
                m_TextureIcon.gameObject.SetActive(true);
            }
            return false;
        }
        m_TextureIcon.mainTexture = icon;
        m_TextureIcon.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        m_TextureIcon.gameObject.SetActive(true);
        return true;
    }
}
