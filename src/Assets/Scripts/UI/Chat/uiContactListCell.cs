using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using ZaldaDor;
using UnityEngine;

public class uiContactListCell : MonoBehaviour
{
    public UITexture m_uiUserPhoto;
    public UILabel m_uiUserName;
    public UISprite m_uiVipNumber;
    public UILabel[] m_uiGuildName;
    public UILabel m_uiMessageCount;
    public UISprite[] m_uiState;
    public UISprite[] m_uiOnlineState;
    public GameObject m_uiUnreadTag;
    private ChatContactInfo m_Data;
    private bool m_IsUserPhotoReady;
    private bool m_bUserReady;
    private Vector3 m_PhotoSize;

    public uiContactListCell()
    {
    }

    private void _RefreshCache(CChatUserInfo info)
    {
        if (null != info)
        {
            this.m_Data.PhotoID = info.UserPhoto;
            this.m_Data.Name = info.UserName;
            this.m_Data.Sex = info.UserSex;
            this.m_Data.VipLevel = info.VipLevel;
            this.m_Data.UnreadCount = CChatManager.GetInstance().GetUnreadChatCount(this.m_Data.UserID);
            this.m_Data.OnlineState = info.OnlineState;
            this.m_Data.MemberLevel = info.MemberLevel;
        }
    }

    private void _RequestContactInfo()
    {
        if (this.m_Data != null)
        {
            if (!this.m_bUserReady || !this.m_IsUserPhotoReady)
            {
                Texture2D texture2D;
                if (!this.m_bUserReady)
                {
                    CChatUserInfo chatUser = CChatManager.GetInstance().GetChatUser(this.m_Data.UserID);
                    if (chatUser != null)
                    {
                        this.m_bUserReady = true;
                        this._RefreshCache(chatUser);
                        this.m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(this.m_uiUserPhoto, this.m_Data.UserID, this.m_Data.PhotoID, this.m_Data.Sex, this.m_PhotoSize);
                        this.m_uiUserName.text = this.m_Data.Name;
                        if (CVipManager.GetInstance().IsValid(this.m_Data.VipLevel))
                        {
                            CMiscHelp.SetActive(this.m_uiVipNumber.gameObject, true);
                            CVipManager.SetVipLevel(this.m_uiVipNumber, this.m_Data.VipLevel);
                        }
                        else
                        {
                            CMiscHelp.SetActive(this.m_uiVipNumber.gameObject, false);
                        }
                        if (this.m_Data.UserID != CChatManager.GetInstance().PrivateTargetID)
                        {
                            if (this.m_Data.UnreadCount > 0)
                            {
                                this.m_uiMessageCount.text = this.m_Data.UnreadCount.ToString();
                                CMiscHelp.SetActive(this.m_uiUnreadTag.gameObject, true);
                            }
                        }
                        else
                        {
                            CMiscHelp.SetActive(this.m_uiUnreadTag.gameObject, false);
                        }
                        this.m_uiUserName.color = CMiscHelp.ProcessOnlineState(this.m_Data.OnlineState, this.m_uiUserPhoto, this.m_Data.MemberLevel, this.m_Data.UserID, this.m_Data.Sex);
                    }
                    else
                    {
                        this.m_uiUserName.text = string.Empty;
                        CMiscHelp.SetActive(this.m_uiVipNumber.gameObject, false);
                        CMiscHelp.SetActive(this.m_uiUnreadTag.gameObject, false);
                        if (null != Shader.Find("Unlit/Transparent Colored"))
                        {
                            this.m_uiUserPhoto.shader = Shader.Find("Unlit/Transparent Colored");
                        }
                    }
                }
                if (this.m_bUserReady)
                {
                    if (!this.m_IsUserPhotoReady)
                    {
                        this.m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(this.m_uiUserPhoto, this.m_Data.UserID, this.m_Data.PhotoID, this.m_Data.Sex, this.m_PhotoSize);
                    }
                }
                else if (null != (texture2D = IResourceManager.GetInstance().GetTexture("ui/personal/wait")))
                {
                    this.m_uiUserPhoto.mainTexture = texture2D;
                    float timeSinceLevelLoad = Time.timeSinceLevelLoad;
                    timeSinceLevelLoad = 360f - (360f * (timeSinceLevelLoad - Mathf.Floor(timeSinceLevelLoad)));
                    this.m_uiUserPhoto.transform.localEulerAngles = new Vector3(0f, 0f, timeSinceLevelLoad);
                    this.m_uiUserPhoto.transform.localScale = new Vector3((float) texture2D.width, (float) texture2D.height, 1f);
                }
            }
        }
    }

    private void _SetActiveState(bool isActive)
    {
        if (isActive)
        {
            CMiscHelp.SetActive(this.m_uiState[0].gameObject, false);
            CMiscHelp.SetActive(this.m_uiState[1].gameObject, true);
            CMiscHelp.SetActive(this.m_uiState[2].gameObject, true);
        }
        else
        {
            CMiscHelp.SetActive(this.m_uiState[0].gameObject, true);
            CMiscHelp.SetActive(this.m_uiState[1].gameObject, false);
            CMiscHelp.SetActive(this.m_uiState[2].gameObject, false);
        }
    }

    private void Awake()
    {
        this.m_IsUserPhotoReady = false;
        this.m_bUserReady = false;
        this.m_PhotoSize = this.m_uiUserPhoto.transform.localScale;
        CMiscHelp.SetActive(this.m_uiOnlineState[0].gameObject, false);
        CMiscHelp.SetActive(this.m_uiOnlineState[1].gameObject, false);
    }

    public void OnActive()
    {
        this._SetActiveState(true);
    }

    public void OnClickedProc()
    {
        if (this.m_bUserReady)
        {
            CChatManager.GetInstance().PrivateTargetID = this.m_Data.UserID;
            base.gameObject.SendMessageUpwards("OnChangeChannelExternal", enumChatChannel.enumChatChannel_Private, SendMessageOptions.DontRequireReceiver);
            if (this.m_uiUnreadTag.gameObject.activeSelf)
            {
                CMiscHelp.SetActive(this.m_uiUnreadTag.gameObject, false);
            }
        }
    }

    public void OnDisactive()
    {
        this._SetActiveState(false);
    }

    public void SetData(ChatContactInfo info)
    {
        this.m_Data = info;
        this.m_IsUserPhotoReady = false;
        this.m_bUserReady = false;
        this._RequestContactInfo();
    }

    private void Update()
    {
        this._RequestContactInfo();
    }
}
