/*
 * Fills and animates the box that shows one speaker message. SetData sets the name, colour,
 * background, VIP badge and status icons at once, resets the content position, decides whether the
 * text must scroll, and marks the head photo as not ready. Update then scrolls wide content and
 * retries LoadHeadPhoto each frame until the photo is ready. It does nothing while no speaker or
 * user info is set.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor;

public class uiSpeakBox : MonoBehaviour 
{
    public UITexture m_headPhoto;
    public UILabel m_userName;
    public UILabel m_content;
    public UISprite m_vipLevel;    

    /// <summary>
    /// 移动的内容
    /// </summary>
    public GameObject m_contentRoot;
    public UISprite m_background;

    private stSpeaker m_speakerInfo;

    /// <summary>
    /// 头像是否准备完毕。
    /// </summary>
    private bool m_isPhotoReady;

    /// <summary>
    /// 图片原始大小
    /// </summary>
    private Vector3 m_PhotoSize;

    private bool m_bIsRoll;
    private float m_minX;
    /// <summary>
    /// 滚动计时，每0.04秒移动一次
    /// </summary>
    private float m_bChangeTimeLabor;

	void Awake () 
    {
        // Turns off NGUI markup parsing on the content label.
        m_content.supportEncoding = false;
	}

    void Update()
    {
        if (null == m_speakerInfo) return;
        CChatUserInfo userInfo = m_speakerInfo._stUserInfo;
        if (null == userInfo) return;

        if (m_bIsRoll)
        {
            float changeTime = 0.04f;
            m_bChangeTimeLabor += Time.deltaTime;
            // Steps at most once per frame, after 0.04 s has built up. Each step moves the content
            // one unit left until it passes m_minX, then jumps it back to x 20.
            float cnt = m_bChangeTimeLabor / changeTime;
            if (1.0f <= cnt)
            {
                Vector3 pos = m_contentRoot.transform.localPosition;
                if (pos.x > m_minX)
                    pos.x--;
                else
                    pos.x = 20.0f;
                m_contentRoot.transform.localPosition = pos;
                m_bChangeTimeLabor = Time.deltaTime;
            }
        }

        if (!m_isPhotoReady)
        {
            LoadHeadPhoto(userInfo.SenderID, userInfo.UserPhoto, userInfo.UserSex);
        }
    }

    void OnOpenChat()
    {
        Camera camera = CRoot.GetInstance().GetCamera().GetUICamera();
        // Only acts when a UI camera exists and CSpeaker allows chat. The camera gets the
        // OnClkToChatPage message, and the chat page's caller is set to the speaker page.
        if (null != camera && CSpeaker.GetInstance().IsOpenChat)
        {
            camera.gameObject.SendMessage("OnClkToChatPage", string.Empty, SendMessageOptions.DontRequireReceiver);
            CChatManager.GetInstance().CallerPage = enumPersonPage.PersonPage_Speaker;
        }
    }

	public void SetData( stSpeaker info )
    {
        m_speakerInfo = info;
        m_isPhotoReady = false;
        // The current scale is kept as the photo size for LoadHeadPhoto, and the photo stays
        // hidden until that load succeeds.
        m_PhotoSize = m_headPhoto.transform.localScale;
        m_headPhoto.gameObject.SetActive(false);

        m_background.spriteName = info._stUserInfo.MemberLevel >= 2 ? "hjTitleBg" : "BG";
        m_userName.text = info._stUserInfo.UserName;
        m_userName.color = CMiscHelp.GetRoleNameColor(info._stUserInfo.MemberLevel, info._stUserInfo.SenderID, info._stUserInfo.UserSex);
        Vector2 drawSize = CChatManager.GetInstance().SelectEmoticons( info._stContent ,m_content ,info._stUserInfo.VipLevel);

        Vector3 contentPos = m_contentRoot.transform.localPosition;
        contentPos.x = 10.0f;
        m_contentRoot.transform.localPosition = contentPos;
        // Content wider than 260 scrolls, with a left limit of 10 minus (width - 240), e.g. width
        // 400 gives m_minX -150.
        if (drawSize.x > 260.0f)
        {
            m_minX = contentPos.x;
            m_minX -= drawSize.x - 240.0f;
            m_bIsRoll = true;
            m_bChangeTimeLabor = Time.deltaTime;
        }
        else
        {
            m_bIsRoll = false;
        }
        Vector2 relativePos = new Vector2(m_userName.transform.localPosition.x, m_userName.transform.localPosition.y);
        if (CVipManager.GetInstance().IsValid(info._stUserInfo.VipLevel) == true)
        {
            m_vipLevel.gameObject.SetActive(true);
            CVipManager.SetVipLevel(m_vipLevel, info._stUserInfo.VipLevel);
            CMiscHelp.AdjustVipPosition(m_userName, m_vipLevel.gameObject, 5f);
            // Status icons start 5 units right of the VIP badge, or right after the drawn name
            // width when there is no valid VIP level.
            relativePos.x = m_vipLevel.transform.localPosition.x + 5;
        }
        else
        {
            m_vipLevel.gameObject.SetActive(false);
            float width = CFontHelp.GetDrawPixelWidth(m_userName);
            relativePos.x = relativePos.x + width;
        }
        int index = info._stUserInfo.Status;
        string linkMsg = CVipManager.GetInstance().GetStatusNames(index, info._stUserInfo.MemberLevel);
        string[] str = linkMsg.Split('/');
        // An empty status string clears any old status icons; otherwise each '/'-separated name is
        // passed to AddStatusItem.
        if (linkMsg.Length > 0)
        {
            CVipManager.GetInstance().AddStatusItem(m_vipLevel.transform.parent, str, false, relativePos);
        }
        else
        {
            CVipManager.GetInstance().ClearStatusIcon(m_vipLevel.transform.parent);
        }

        gameObject.SetActive(true);
	}

    void LoadHeadPhoto(long userId, long photoId, int sex)
    {
        m_isPhotoReady = CMiscHelp.GetCustomUserPhoto(m_headPhoto, userId, photoId, sex, m_PhotoSize);
    }
}
