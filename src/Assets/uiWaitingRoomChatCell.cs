/*
 * Renders one row of the waiting-room chat log, either as an orange system notice or as a user
 * message. SetData stores the chat info and tries to fill the row at once. While the sender's
 * UserInfo is null, the row shows "???" and Update retries every frame. Once UserInfo is
 * available, the name, a bubble icon and the text are laid out left to right.
 */
using UnityEngine;

using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Network;

public class uiWaitingRoomChatCell : MonoBehaviour
{
	public UILabel m_ChaterName;
    public UISprite m_Bubble;
	public UILabel m_ChatContent;

    private CChatInfo m_Data;
    private bool m_bUserReady;

    /// <summary>
    /// Gap in local units between the name, the bubble and the text.
    /// </summary>
    private static readonly float ITEM_SPAN    = 5f;
	void Awake(){
        m_Data = null;
        m_bUserReady = false;
	}

	void Update(){
        if (!m_bUserReady)
        {
            _RequestChatUserInfo();
        }
	}

    /// <summary>
    /// The bubble moves to the name's position, and the text follows it; with the bubble at x=0,
    /// the text starts at 0+53+5=58.
    /// </summary>
    public void AddSystemInfo(enumSystemNoticeType type, string content)
    {
        m_ChaterName.text = string.Empty;
        m_Bubble.gameObject.SetActive(true);
        m_Bubble.spriteName = "sign2";
        m_Bubble.transform.localPosition = m_ChaterName.transform.localPosition;
        m_Bubble.transform.localScale = new Vector3(53, 22, 1.0f);

        m_ChatContent.supportEncoding = true;
        CChatManager.GetInstance().SelectEmoticons(content, m_ChatContent);
        m_ChatContent.color = new Color(235f / 255f, 166 / 255f, 0 / 255f);
        CMiscHelp.SetObjectPositionX(m_ChatContent.gameObject, m_Bubble.transform.localPosition.x + m_Bubble.transform.localScale.x + ITEM_SPAN);
    }

    public void SetData(CChatInfo curData)
    {
        m_Data = curData;
        m_bUserReady = false;
        // Encoding is off for user text, while AddSystemInfo turns it on for notices.
        m_ChatContent.supportEncoding = false;
        _RequestChatUserInfo();
    }

    private void _RequestChatUserInfo()
    {
        if (m_Data == null)
        {
            return;
        }

        if (m_bUserReady)
        {
            return;
        }


        if (!m_bUserReady)
        {
            CChatUserInfo userInfo = m_Data.UserInfo;
            if (userInfo != null)
            {
                m_bUserReady = true;

                m_ChaterName.text = userInfo.UserName;
                m_ChaterName.color = CMiscHelp.GetRoleNameColor(userInfo.MemberLevel, userInfo.SenderID, userInfo.UserSex);

                m_Bubble.gameObject.SetActive(true);
                m_Bubble.spriteName = "sign";

                // The bubble starts after the name's drawn width. With the name at x=10 and 60
                // pixels wide, the bubble goes to 75 and the text to 75+18+5=98.
                CMiscHelp.SetObjectPositionX(m_Bubble.gameObject, m_ChaterName.transform.localPosition.x + CFontHelp.GetDrawPixelWidth(m_ChaterName) + ITEM_SPAN);
                m_Bubble.transform.localScale = new Vector3(18, 17, 1.0f);
                if (m_Data.MessageInfo.Type == enumChatMessageType.enumChatMessageType_Voice)
                {
                    m_ChatContent.text = CTextHelp.GetInstance().GetText("quick_chat_send_voice_msg");
                }
                else if (m_Data.MessageInfo.Type == enumChatMessageType.enumChatMessageType_Image)
                {
                    m_ChatContent.text = CTextHelp.GetInstance().GetText("quick_chat_send_image_msg");
                }
                else
                {
                    string content = m_Data.MessageInfo.ChatContent;
                    // Text messages are cut to their first 80 characters.
                    if (80 < content.Length)
                    {
                        m_ChatContent.text = content.Substring(0, 80);
                    }
                    else
                    {
                        m_ChatContent.text = content;
                    }
                }

                CMiscHelp.SetObjectPositionX(m_ChatContent.gameObject, m_Bubble.transform.localPosition.x + m_Bubble.transform.localScale.x + ITEM_SPAN);
                CChatManager.GetInstance().SelectEmoticons(m_ChatContent.text, m_ChatContent, userInfo.VipLevel);
            }
            else
            {
                // m_bUserReady stays false, so Update keeps retrying until UserInfo arrives.
                m_ChaterName.text = "???";
                m_Bubble.gameObject.SetActive(false);
                
                m_ChatContent.text = "???";
            }
        }
    }
}
