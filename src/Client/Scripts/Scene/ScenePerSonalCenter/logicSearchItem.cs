/*
 * One player row in the search results. SetRoleInfo fills name, level, VIP, distance and photo
 * from a CFriendInfo, and Update keeps retrying the photo until it is ready. The buttons add focus
 * through a CDataArray packet or show the player's card through the UI camera.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class logicSearchItem : MonoBehaviour
{
    public GameObject m_ActiveRoot;
    public GameObject m_DisActiveRoot;
    public UILabel m_LabelName;
    public UILabel m_LabelLevel;
    public UISprite m_SpriteVIP;
    public UILabel m_LabelDistance;
    public UITexture m_HeadPhoto;
    public GameObject m_IfInGame;
    public GameObject m_OnLine;
    public GameObject m_OffLine;

    CFriendInfo m_info;
    bool m_IsUserPhotoReady;
    Vector3 m_PhotoSize;

    void Awake()
    {
        m_info = null;
        m_IsUserPhotoReady = false;
        m_PhotoSize = m_HeadPhoto.transform.localScale;
    }

    void Update()
    {
        if (!m_IsUserPhotoReady && null != m_info)
        {
            m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(m_HeadPhoto, m_info._userID, m_info._photoHeadID, m_info._sex, m_PhotoSize);
        }
    }

    void OnActive()
    {
        m_ActiveRoot.SetActive(true);
        m_DisActiveRoot.SetActive(false);
    }

    void OnDisactive()
    {
        m_ActiveRoot.SetActive(false);
        m_DisActiveRoot.SetActive(true);
    }

    void OnClkFocus()
    {
        // Nothing is sent when no player is set or the name is empty.
        if (null != m_info && !string.IsNullOrEmpty(m_info._name))
        {
            CDataArray arr = new CDataArray();
            arr.Push(1000);                 //AddFocus
            arr.Push(m_info._userID);        //user id
            arr.Flush();
        }
    }

    /// <summary>
    /// Public entry that the friends window's guide step calls to press focus on the first result.
    /// </summary>
    public void OnAddFocus()
    {
        OnClkFocus();
    }

    void OnClkViewCard()
    {
        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Friend);

        if (null != m_info)
        {
            Camera root = IHelp.GetUICamera();
            if (null != root)
            {
                root.transform.SendMessage("OnShowOtherCard", m_info._userID,SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void SetRoleInfo(CFriendInfo info)
    {
        // Compares references, so when the per-frame list refresh passes the same object again,
        // the row and its photo state are left untouched.
        if (m_info == info)//否则会调取服务器并显示buffer
            return;

        m_info = info;

        m_LabelName.text = info._name;

        Color nameColor = CMiscHelp.GetRoleNameColor(info._member_level, info._userID, info._sex);
        m_LabelName.color = nameColor;
        m_LabelName.effectColor = nameColor;    //描边颜色
        m_LabelLevel.text = m_info._Level.ToString();

        //VIP信息
        if (0 < m_info._VipLevel)
        {
            m_SpriteVIP.gameObject.SetActive(true);
            CVipManager.SetVipLevel(m_SpriteVIP, m_info._VipLevel);
            // Passes an extra 10.0f here, while the friend row calls AdjustVipPosition without it.
            CMiscHelp.AdjustVipPosition(m_LabelName, m_SpriteVIP.gameObject, 10.0f);
        }
        else
        {
            m_SpriteVIP.gameObject.SetActive(false);
        }

        //距离信息
        if (0 > m_info._Distance)
        {
            // A negative distance shows the unknown text and a value under 1000 shows < 1KM;
            // otherwise the value is divided by 1000 and truncated, e.g. 2750 shows 2KM.
            m_LabelDistance.text = CTextHelp.GetInstance().GetText("unknow");
        }
        else if (1000 > m_info._Distance)
        {
            m_LabelDistance.text = " < 1KM";
        }
        else
        {
            int distance = (int)(m_info._Distance / 1000);
            m_LabelDistance.text = distance.ToString() + "KM";
        }

        //get user photo
        m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(m_HeadPhoto, m_info._userID, m_info._photoHeadID, m_info._sex, m_PhotoSize);
    }
}
