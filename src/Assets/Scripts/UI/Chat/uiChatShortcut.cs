/*
 * Shows a short-lived chat popup with the newest world-channel message or an incoming private
 * message. Update polls the world chat group each frame and, when its reference index changes,
 * passes the newest entry to _SetChatMsgProc. That method fills the name, name colour, message and
 * channel sprite, then restarts a one-shot hide timer. Private messages arrive through the chat
 * manager's event, which Awake subscribes to and OnDestroy removes. While the full chat UI is
 * open, the popup is hidden and isWaiting makes incoming private messages be ignored.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor;
using UnityEngine;

public class uiChatShortcut : MonoBehaviour
{
    public GameObject m_UIRoot;
    public UILabel m_ChatUserName;
    public UILabel m_ChatMessage;
    public GameObject m_UIContentRoot;
    public UISprite m_LeftSprite;
    public float m_yPos;
    private bool isWaiting;

    public uiChatShortcut()
    {
    }

    private void _OnHideChatShortcutUI(bool firstCall, float fTimeDelta, int userData)
    {
        CMiscHelp.SetActive(this.m_UIRoot, false);
    }

    private void _SetChatMsgProc(CChatInfo info, string resChannelSign)
    {
        // A null entry hides the popup instead of showing a blank line.
        if (null == info)
        {
            CMiscHelp.SetActive(this.m_UIRoot, false);
        }
        else
        {
            CMiscHelp.SetActive(this.m_UIRoot, true);
            this.m_ChatUserName.text = info.UserInfo.UserName + ":";
            this.m_ChatUserName.color = CMiscHelp.GetRoleNameColor(info.UserInfo.MemberLevel, info.UserInfo.SenderID, info.UserInfo.UserSex);
            CChatManager.GetInstance().SelectEmoticons(info.MessageInfo.ChatContent, this.m_ChatMessage, info.UserInfo.VipLevel);
            this.m_LeftSprite.spriteName = resChannelSign;
            // The earlier hide call is cancelled before a new one is scheduled, so the lifetime
            // counts from the latest message rather than the first.
            IHelp.GetEventManager().StopEvent(new OnEventCall(this._OnHideChatShortcutUI));
            IHelp.GetEventManager().PushOnce(Common.MAX_SPEAKER_LIFE_TIME, new OnEventCall(this._OnHideChatShortcutUI));
        }
    }

    private void Awake()
    {
        CMiscHelp.SetActive(this.m_UIRoot, false);
        // Encoding is switched off on the message label before any text is assigned to it.
        this.m_ChatMessage.supportEncoding = false;
        CChatManager.GetInstance().m_privateMsgArriva += new privateMsgArriva(this.ShowChatPrivateMsg);
    }

    private void ShowChatMsg(enumChatChannel channel)
    {
        CChatGroup chatGroup = CChatManager.GetInstance().GetChatGroup(channel);
        if (null == chatGroup)
        {
            return;
        }
        // A non-positive index means there is nothing to show. An index equal to the stored one
        // means this message was already shown, so it is not reshown every frame.
        int refIndex = chatGroup.GetRefIndex();
        if ((refIndex > 0) && (refIndex != CChatManager.GetInstance().LastShortcutIndexOfWC))
        {
            // The shown index is stored on the manager, not on this component.
            CChatManager.GetInstance().LastShortcutIndexOfWC = refIndex;
            int count = chatGroup.GetCount();
            // The newest message sits at the last position, count - 1.
            CChatInfo info = chatGroup.GetInfo(count - 1);
            this._SetChatMsgProc(info, "PublicChat");
        }
    }

    private void ShowChatPrivateMsg(CChatInfo info, long conversationKey)
    {
        if (!this.isWaiting)
        {
            this._SetChatMsgProc(info, "privateChat");
        }
    }

    private void Update()
    {
        GameObject iChatUI = CChatManager.GetInstance().GetUI();
        if (null != iChatUI)
        {
            if (iChatUI.activeInHierarchy)
            {
                if (this.m_UIRoot.activeInHierarchy)
                {
                    CMiscHelp.SetActive(this.m_UIRoot, false);
                }
                // While the full chat window is open, polling stops and ShowChatPrivateMsg ignores
                // private messages.
                this.isWaiting = true;
                return;
            }
        }
        this.isWaiting = false;
        this.ShowChatMsg(enumChatChannel.enumChatChannel_World);
    }

    private void OnDestroy()
    {
        CChatManager.GetInstance().m_privateMsgArriva -= new privateMsgArriva(this.ShowChatPrivateMsg);
    }

    private void OnEnable()
    {
        Vector3 zero = Vector3.zero;
        // Only in these two scenes is the content raised to m_yPos; in every other scene it sits
        // at the local origin.
        if (("waitingRoom" == Application.loadedLevelName) || ("marriage" == Application.loadedLevelName))
        {
            zero.y = this.m_yPos;
        }
        this.m_UIContentRoot.transform.localPosition = zero;
    }
}
