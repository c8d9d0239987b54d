/*
 * Renders one chat message row: the sender header (photo, name, VIP badge, status icons), a
 * nine-piece bubble sized to its content, and either text with emoticons, a voice clip with a
 * three-step playback animation, or a downloaded image thumbnail. SetData binds a CChatInfo, picks
 * the bubble set from the sender and their sex, sizes the bubble, and reports the resulting height
 * to the owning DMListViewItem. Sender details, the photo and image downloads can arrive later.
 * Update therefore keeps calling RefreshChatAsync and LoadImageMessage until each reports ready,
 * and a spinning wait texture is shown in the meantime. Clicks open a player card, play or stop a
 * voice clip, or ask CChatManager to show an image.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using System;
using UnityEngine;
using ZaldaDor.Framework.Plugin;
using ZaldaDor.Framework.IO;

public class uiChatCell : MonoBehaviour
{
    #region Public or Inspector

    public UITexture m_uiUserPhoto;

    public UILabel m_uiUserName;

    public UISprite m_uiUserVipLevel;

    public UILabel m_uiDateTime;

    public UILabel m_uiChatContent;

    public UISprite[] m_uiBubbleMan;

    public UISprite[] m_uiBubbleWom;

    public UISprite[] m_uiBubbleSelf;

    public GameObject m_uiVoiceRoot;

    public GameObject m_uiVoiceAnimation;

    public UILabel m_uiVoiceLength;

    public UISprite[] m_uiAniResources;
    public UITexture m_uiImageContainer;

    #endregion

    #region Private or Protected

    #region CONSTANT
    /// <summary>
    /// Upper clamp in seconds; voice lengths arrive in milliseconds and are divided by 1000 before
    /// clamping.
    /// </summary>
    private const float MAX_VOICE_LENGTH = 60.0f;

    /** 录音文件长度映射到UI气泡长度额外的长度变化范围 */
    private const float MAX_VOICE_LENGTH_UI = 300.0f;

    #endregion


    /// <summary>
    /// False only while an image message's thumbnail is pending. DestroyImage destroys the
    /// container texture only when this is true, so the shared wait texture shown during loading is
    /// never destroyed.
    /// </summary>
    private bool m_image_is_ready = false;

    private bool m_is_sended_by_myself = false;

    /// <summary>
    /// Captured in Start and restored once a real image replaces the rotated and rescaled wait
    /// texture.
    /// </summary>
    private Vector3 m_image_container_local_scale = Vector3.zero;

    private Vector3 m_image_container_lcoal_position = Vector3.zero;

    /// <summary>
    /// Local path the image download is written to; it stays empty for non-image messages, which
    /// LoadImageMessage treats as ready at once.
    /// </summary>
    private string m_small_image_name = string.Empty;

    /// <summary>
    /// Receives the row height whenever the bubble size changes.
    /// </summary>
    private DMListViewItem m_list_view_item;

    #region 逻辑字段

    /** 原位置 */
    private Vector3 m_PosOrg;

    /// <summary>
    /// For voice, the clip identifier compared with the SDK's current voice; for images, the local
    /// download path.
    /// </summary>
    private string m_ResIdentifier;

    /// <summary>
    /// Starts as the _Count sentinel; only the voice and image branches of SetData assign it, and
    /// Update animates only when it is Voice.
    /// </summary>
    private enumChatMessageType m_ResType;

    /// <summary>
    /// Previously bound message; SetData compares against it to skip a full rebuild.
    /// </summary>
    private CChatInfo m_Data;

    /** 聊天气泡长度 */
    private float m_CellHeight = 0.0f;

    #endregion


    #region 语言控制

    /// <summary>
    /// Animation step, cycling 1, 2, 3, 1 every m_RateTime seconds while playback is flagged.
    /// </summary>
    private int m_DisplayedCnt = 1;

    /** 计算录音播放动态时间 */
    private float m_TotalTime = 0f;

    private float m_RateTime = 0.3f;
    private bool m_IsNeedPlay = false;

    #endregion


    /// <summary>
    /// Photo readiness; it is only attempted after m_bUserReady, because the photo request needs
    /// the fetched user record.
    /// </summary>
    private bool m_IsUserPhotoReady = false;

    private bool m_bUserReady;

    /** 头像大小 */
    private Vector3 m_PhotoSize;

    /// <summary>
    /// Base collider values captured in Awake; each voice layout adds the bubble width to these, so
    /// rebinding a reused cell does not accumulate width.
    /// </summary>
    private Vector3 m_VoiceColliderSize = Vector3.zero;

    private Vector3 m_VoiceColliderCenter = Vector3.zero;

    /// <summary>
    /// Shared by all cells so that two downloads started within the same second still get distinct
    /// file names.
    /// </summary>
    private static int s_ImageSequence = 0;
    #endregion

    #region Public Func

    #region Unity MonoBehavior
    void Awake()
    {
        m_bUserReady = false;
        // Text origin; _SetBubblePRS resets the label to this and shifts it, so the shift never
        // compounds.
        this.m_PosOrg = new Vector3(m_uiChatContent.transform.localPosition.x,
            m_uiChatContent.transform.localPosition.y, m_uiChatContent.transform.localPosition.z);
        this.m_uiChatContent.isApplyAlignment = false;
        this.m_uiChatContent.supportEncoding = false;
        // No message type yet, so Update runs no voice animation.
        this.m_ResType = enumChatMessageType.enumChatMessageType_Count;
        m_ResIdentifier = string.Empty;
        m_DisplayedCnt = 1;
        m_TotalTime = 0f;
        m_RateTime = 0.3f;
        m_IsNeedPlay = false;
        m_IsUserPhotoReady = false;
        // Prefab photo scale, handed to the photo loader because the wait texture overwrites the
        // scale.
        m_PhotoSize = m_uiUserPhoto.transform.localScale;
        BoxCollider voiceCollider = m_uiVoiceRoot.GetComponent<BoxCollider>();
        if (null != voiceCollider)
        {
            m_VoiceColliderSize = voiceCollider.size;
            m_VoiceColliderCenter = voiceCollider.center;
        }
    }

    void Start()
    {
        // Captured in Start rather than Awake; LoadImageMessage restores both values after showing
        // the wait texture.
        m_image_container_local_scale = m_uiImageContainer.transform.localScale;
        m_image_container_lcoal_position = m_uiImageContainer.transform.localPosition;
    }

    void OnDestroy()
    {
        DestroyImage();
    }

    void Update()
    {
        if (m_ResType == enumChatMessageType.enumChatMessageType_Voice && m_IsNeedPlay)
        {
            m_TotalTime += Time.deltaTime;
            if (m_TotalTime >= m_RateTime)
            {
                m_TotalTime = 0.0f;
                // Example: step 3 wraps to 1, and the new step is applied right away.
                switch (m_DisplayedCnt)
                {
                    case 1:
                        m_DisplayedCnt = 2;
                        break;
                    case 2:
                        m_DisplayedCnt = 3;
                        break;
                    case 3:
                        m_DisplayedCnt = 1;
                        break;
                }
                _SetVoiceAnimation(m_DisplayedCnt);
            }
        }

        // Cheap once both user info and photo are ready, because the method then returns
        // immediately.
        RefreshChatAsync();

        if (!m_image_is_ready)
        {
            float width, height;
            // The size outputs are discarded here; LoadImageMessage itself resizes the bubble and
            // the list item.
            m_image_is_ready = LoadImageMessage(m_small_image_name, m_is_sended_by_myself, m_list_view_item, out width, out height);
        }
    }

    #endregion

    void OnHeadPhotoClick()
    {
        // In the waitingRoom or marriage scene a card sub-window is built here; in any other scene
        // the UI camera is asked to show the card.
        if (Application.loadedLevelName.CompareTo("waitingRoom") == 0 || Application.loadedLevelName.CompareTo("marriage") == 0)
        {
            //是大厅
            //获取玩家信息
            logicCardManager.GetInstance().RequestCardInfo(m_Data.UserInfo.SenderID, true);
            logicCardManager.GetInstance().SetTarget(m_Data.UserInfo.SenderID);
            GameObject prefabSubWnd = IResourceManager.GetInstance().GetGameObj("Prefab/SubWnd_ViewCard");
            GameObject subWnd = (GameObject)CMiscHelp.Instantiate(prefabSubWnd);
            if (subWnd != null)
            {
                Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
                if (null != uiCamera)
                {
                    subWnd.transform.parent = uiCamera.transform;
                    subWnd.transform.localPosition = new Vector3(0f, 0f, -15.0f);
                    subWnd.transform.localRotation = Quaternion.identity;
                    subWnd.transform.localScale = Vector3.one;
                    subWnd.name = "SubWnd_ViewCard";
                    subWnd.SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);

                    // Records the level time at which the card was opened.
                    uiWaitingRoom.SetActiveCardTime(Time.timeSinceLevelLoad);
                }
            }
        }
        else   //不是大厅
        {
            Camera uiCamera = IHelp.GetUICamera();
            if (null == uiCamera) return;

            // The current page is stored before the other player's card is requested and shown.
            enumPersonPage pageCur = CDelayBindWndCtrl.GetInstance().GetActivePage();
            CRoot.GetInstance().SetOpenPage(pageCur);
            CAvatarEquipManager.GetInstance().GetAvatarInfo(m_Data.UserInfo.SenderID);
            shopModel.GetInstance().SetShowAvatarTarget(m_Data.UserInfo.SenderID);

            uiCamera.gameObject.SendMessage("OnShowOtherCard", m_Data.UserInfo.SenderID, SendMessageOptions.DontRequireReceiver);

        }
    }

    private void DestroyImage()
    {
        if (null != m_uiImageContainer.mainTexture && m_image_is_ready)
        {
            UnityEngine.Object.Destroy(m_uiImageContainer.mainTexture);
        }
        // Cleared even when nothing was destroyed, so no stale texture stays bound.
        m_uiImageContainer.mainTexture = null;
    }

    private bool LoadImageMessage(string image_name, bool is_sended_by_myself, DMListViewItem list_view_item, out float width, out float height)
    {
        // An empty name means a non-image message: report ready with the default 128 by 128 size.
        if (string.IsNullOrEmpty(image_name))
        {
            width = 128.0f;
            height = 128.0f;
            return true;
        }

        // A null texture means the download has not finished yet.
        Texture2D image = CYunvaSDK.GetInstance().LoadImage(image_name);
        if (null == image)
        {
            width = 128.0f;
            height = 128.0f;

            Texture2D wait_texture = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            if (null != wait_texture)
            {
                m_uiImageContainer.pivot = UIWidget.Pivot.Center;
                m_uiImageContainer.mainTexture = wait_texture;

                float angle = Time.timeSinceLevelLoad;
                // Maps the fractional part of the level time to one full turn per second with a
                // falling angle. For example, t = 12.25 gives 360 - 90 = 270 degrees.
                angle = 360.0f - (360.0f * (angle - Mathf.Floor(angle)));
                m_uiImageContainer.transform.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
                m_uiImageContainer.transform.localScale = new Vector3(width, height, 1.0f);

                // With a center pivot, this offsets the 128-unit wait sprite by half its size:
                // left and down for your own messages, right and down for others.
                m_uiImageContainer.transform.localPosition = is_sended_by_myself ?
                    m_image_container_lcoal_position - new Vector3(width / 2.0f, height / 2.0f, 0.0f) :
                    m_image_container_lcoal_position + new Vector3(width / 2.0f, height / -2.0f, 0.0f);

                CMiscHelp.SetObjectScale(m_uiImageContainer.gameObject, width, height);
                m_uiImageContainer.gameObject.SetActive(true);
            }
            else
            {
                m_uiImageContainer.gameObject.SetActive(false);
            }
            // Returning false makes Update retry on the next frame.
            return false;
        }

        // A top-right pivot for your own messages makes the thumbnail extend leftward from its
        // anchor; others extend rightward.
        m_uiImageContainer.pivot = is_sended_by_myself ? UIWidget.Pivot.TopRight : UIWidget.Pivot.TopLeft;
        m_uiImageContainer.mainTexture = image;
        m_uiImageContainer.transform.localScale = m_image_container_local_scale;
        m_uiImageContainer.transform.localPosition = m_image_container_lcoal_position;
        m_uiImageContainer.transform.localEulerAngles = Vector3.zero;

        float scale = 1.0f;
        // Fits the longer side to 128. For example, 256x128 gives scale 0.5 and a 128x64
        // thumbnail, while 100x200 gives 0.64 and 64x128.
        if (image.width > image.height)
        {
            scale = 128.0f / image.width;
        }
        else
        {
            scale = 128.0f / image.height;
        }
        CMiscHelp.SetObjectScale(m_uiImageContainer.gameObject, image.width * scale, image.height * scale);
        m_uiImageContainer.gameObject.SetActive(true);

        BoxCollider box_collider = m_uiImageContainer.GetComponent<BoxCollider>();
        if (null != box_collider)
        {
            // The "1.0f" is overed size
            Vector3 box_collider_size = box_collider.size;
            // A 1x1 box centered at (-0.5 or 0.5, -0.5) spans one unit from the pivot corner,
            // sideways and down.
            box_collider_size.x = box_collider_size.y = 1.0f;
            box_collider.size = box_collider_size;

            Vector3 center = box_collider.center;
            center.x = is_sended_by_myself ? -0.5f : 0.5f;
            center.y = -0.5f;
            box_collider.center = center;
        }

        // Resizes the bubble from the 128-unit placeholder to the real thumbnail size.
        Vector2 bubble_size = _SetBubblePRS(_ChooseBubbleRes(m_Data.UserInfo.UserSex, is_sended_by_myself), image.width * scale, image.height * scale, is_sended_by_myself);
        m_CellHeight = bubble_size.y;

        if (null != list_view_item)
        {
            // Reporting the new height lets the list view reposition the rows that follow.
            list_view_item.SetLength(m_CellHeight, m_CellHeight);
        }

        width = image.width * scale;
        height = image.height * scale;
        return true;
    }

    void OnRequestVoiceDataProc()
    {
        if (m_ResType == enumChatMessageType.enumChatMessageType_Voice)
        {
            // Requires the parent to carry a DMListViewItem; its index marks this row as the
            // active voice.
            CChatManager.GetInstance().ActiveVoiceIndex = transform.parent.GetComponent<DMListViewItem>().GetIndex();
            var residentifier = CYunvaSDK.GetInstance().getCurVoice();
            Debug.Log("OnRequestVoiceDataProc:" + residentifier);
            if (m_Data.MessageInfo.State != enumChatMessageState.enumChatMessageState_Read)
            {
                m_Data.MessageInfo.State = enumChatMessageState.enumChatMessageState_Read;
            }
            // Tapping the clip that is already current stops it; any other clip starts playing and
            // flags the manager to animate.
            if (m_ResIdentifier == residentifier)
            {
                SetPlayVoiceAni(false);
                CYunvaSDK.GetInstance().StopPlay();
            }
            else
            {
                CChatManager.GetInstance().IsNeedPlayVoiceAni = true;
                CYunvaSDK.GetInstance().PlayAudio(m_ResIdentifier);
            }
        }
        else if (enumChatMessageType.enumChatMessageType_Image == m_ResType)
        {
            // The tap passes the local image path to the chat manager and raises its show flag.
            CChatManager.GetInstance().ChatImageIdentifier = m_ResIdentifier;
            CChatManager.GetInstance().IsNeedShowImage = true;
        }
    }

    #endregion

    #region DO NOT REFACTOR

    #region CODE RELATED VOICE

    /// <summary>
    /// Stopping shows step 2, which with three animation sprites lights all of them. Starting moves
    /// the unread sign to x 0 and hides it once the message is read.
    /// </summary>
    public void SetPlayVoiceAni(bool bNeedPlay)
    {
        m_IsNeedPlay = bNeedPlay;

        /** 游戏停止，图片一同回复 */
        if (!bNeedPlay)
        {
            _SetVoiceAnimation(2);
        }
        else
        {
            _SetVoiceUnreadSign(Vector2.zero);
        }
    }

    #endregion

    public void SetData(CChatInfo chatInfo, DMListViewItem list_view_item)
    {
        m_list_view_item = list_view_item;

        // A reused cell bound to the same message only re-reports its cached height, skipping
        // layout, downloads and texture work.
        if (null != m_Data && m_Data.IsEqual(chatInfo))
        {
            if (null != m_list_view_item)
            {
                m_list_view_item.SetLength(m_CellHeight, m_CellHeight);
            }
            return;
        }
        // Releases the previous message's downloaded texture before rebinding.
        DestroyImage();

        m_Data = chatInfo;
        m_IsUserPhotoReady = false;
        m_bUserReady = false;
        RefreshChatAsync();

        bool is_sended_by_myself = m_Data.UserInfo.IsMainRole();
        // 时间样式.
        m_uiDateTime.text = chatInfo.MessageInfo.Time;
        Vector3 ObjDatePos = m_uiDateTime.transform.localPosition;
        ObjDatePos.x = (transform.parent.localPosition.x + transform.localScale.x) / 2.0f;
        m_uiDateTime.transform.localPosition = ObjDatePos;
        Vector2 bubble_size = Vector2.zero;
        m_small_image_name = string.Empty;
        m_is_sended_by_myself = is_sended_by_myself;
        // Only image messages start out not ready, since they must wait for their download.
        m_image_is_ready = chatInfo.MessageInfo.Type != enumChatMessageType.enumChatMessageType_Image ? true : false; ;

        switch (chatInfo.MessageInfo.Type)
        {
            case enumChatMessageType.enumChatMessageType_Text:
                #region Text message

                this.m_uiChatContent.gameObject.SetActive(true);
                this.m_uiChatContent.transform.localPosition = m_PosOrg;
                this.m_uiVoiceRoot.gameObject.SetActive(false);
                this.m_uiVoiceAnimation.gameObject.SetActive(false);
                this.m_uiVoiceLength.gameObject.SetActive(false);
                this.m_uiImageContainer.gameObject.SetActive(false);
                m_uiVoiceRoot.GetComponent<BoxCollider>().enabled = false;
                m_uiImageContainer.GetComponent<BoxCollider>().enabled = false;

                // Lays out the text with emoticons and returns the drawn size that the bubble is
                // fitted to.
                bubble_size = CChatManager.GetInstance().SelectEmoticons(chatInfo.MessageInfo.ChatContent,
                                                               this.m_uiChatContent, chatInfo.UserInfo.VipLevel);
                #endregion
                break;
            case enumChatMessageType.enumChatMessageType_Voice:
                #region Voice message

                this.m_uiChatContent.gameObject.SetActive(false);
                CChatManager.GetInstance().ClearEmoticons(this.m_uiChatContent);
                this.m_uiVoiceRoot.gameObject.SetActive(true);
                this.m_uiVoiceAnimation.gameObject.SetActive(true);
                this.m_uiVoiceLength.gameObject.SetActive(true);
                this.m_uiImageContainer.gameObject.SetActive(false);
                m_uiVoiceRoot.GetComponent<BoxCollider>().enabled = true;
                m_uiImageContainer.GetComponent<BoxCollider>().enabled = false;

                BoxCollider boxCollider = m_uiVoiceRoot.GetComponent<BoxCollider>();
                if (null != boxCollider)
                {
                    m_ResIdentifier = chatInfo.MessageInfo.ChatContent;
                    m_ResType = chatInfo.MessageInfo.Type;
                    // The label shows whole seconds, while the bubble uses at least 10 seconds.
                    // For 4200 ms the label reads 4, and the width is 10/60 * 300 = 50; 30000 ms
                    // gives 150, and anything from 60 s up gives 300.
                    float valLeftDispText = Mathf.RoundToInt(Mathf.Clamp(chatInfo.MessageInfo.VoiceLength / 1000.0f, 0.01f, MAX_VOICE_LENGTH));
                    float valRightDispText = Mathf.Clamp(chatInfo.MessageInfo.VoiceLength / 1000.0f, 10, MAX_VOICE_LENGTH);

                    bubble_size.x = (valRightDispText / MAX_VOICE_LENGTH) * MAX_VOICE_LENGTH_UI;
                    Vector3 size = m_VoiceColliderSize;
                    // Widens the collider from its base by the bubble width and shifts its center
                    // half that width to the bubble's growing side.
                    size.x += bubble_size.x;
                    boxCollider.size = size;
                    if (is_sended_by_myself)
                    {
                        Vector3 center = m_VoiceColliderCenter;
                        center.x -= (bubble_size.x) * (0.5f);
                        boxCollider.center = center;
                        m_uiVoiceLength.text = valLeftDispText.ToString() + "\'\' ";
                    }
                    else
                    {
                        Vector3 center = m_VoiceColliderCenter;
                        center.x += (bubble_size.x) * (0.5f);
                        boxCollider.center = center;
                        m_uiVoiceLength.text = "  " + valLeftDispText.ToString() + "\'\'";
                    }
                }

                // Shows the stopped animation frame for a freshly bound clip.
                SetPlayVoiceAni(false);
                #endregion
                break;
            case enumChatMessageType.enumChatMessageType_Image:
                #region Image message

                this.m_uiChatContent.gameObject.SetActive(false);
                CChatManager.GetInstance().ClearEmoticons(this.m_uiChatContent);
                this.m_uiVoiceRoot.gameObject.SetActive(false);
                this.m_uiVoiceAnimation.gameObject.SetActive(false);
                this.m_uiVoiceLength.gameObject.SetActive(false);
                this.m_uiImageContainer.gameObject.SetActive(true);
                m_uiVoiceRoot.GetComponent<BoxCollider>().enabled = false;
                m_uiImageContainer.GetComponent<BoxCollider>().enabled = true;

                m_ResType = chatInfo.MessageInfo.Type;
                // Builds a unique local file path from the user root, a timestamp to the second,
                // and the shared sequence number.
                m_ResIdentifier = CIOVar.GetUserRootPath() + "/" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + (s_ImageSequence++).ToString();
                m_small_image_name = m_ResIdentifier;
                // Starts the SDK download to that path; Update then polls LoadImageMessage until
                // the file loads.
                CYunvaSDK.GetInstance().AddDownload(chatInfo.MessageInfo.ChatContent, m_ResIdentifier);

                // A 128 by 128 placeholder until the real image size is known.
                bubble_size.x = 128;
                bubble_size.y = 128;
                #endregion
                m_image_is_ready = false;
                break;
        }

        bubble_size = _SetBubblePRS(_ChooseBubbleRes(m_Data.UserInfo.UserSex, is_sended_by_myself), bubble_size.x, bubble_size.y, is_sended_by_myself);
        // Only other players' voice messages get an unread sign, placed at the bubble width.
        if (m_ResType == enumChatMessageType.enumChatMessageType_Voice && !is_sended_by_myself)
        {
            _SetVoiceUnreadSign(bubble_size);
        }
        // The height already includes the 80-unit margin added by _SetBubblePRS.
        m_CellHeight = bubble_size.y;

        if (null != m_list_view_item)
        {
            m_list_view_item.SetLength(m_CellHeight, m_CellHeight);
        }
    }

    /** 刷新玩家信息 */
    private void RefreshChatAsync()
    {
        /** 数据尚未设定，不执行任何操作 */
        if (null == m_Data) return;

        /** 玩家信息和头像信息全部获取到，也不操作 */
        if (m_bUserReady && m_IsUserPhotoReady) return;

        // User info must arrive before the photo can be requested with its photo fields.
        if (!m_bUserReady)
        {
            var userInfo = CChatManager.GetInstance().GetChatUser(m_Data.UserInfo.SenderID);
            if (null != userInfo)
            {
                /** 玩家信息获取到 */
                m_Data.UserInfo = userInfo;

                /** 获取头像 */
                m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(m_uiUserPhoto, m_Data.UserInfo.SenderID, m_Data.UserInfo.UserPhoto, m_Data.UserInfo.UserSex, m_PhotoSize);

                /** 设置名字 */
                m_uiUserName.text = userInfo.UserName;
                bool bIsMainRole = userInfo.IsMainRole();
                m_uiUserName.color = CMiscHelp.GetRoleNameColor(m_Data.UserInfo.MemberLevel, m_Data.UserInfo.SenderID, m_Data.UserInfo.UserSex);
                // The drawn name width places the VIP badge after the name: leftward for your own
                // messages, rightward for others.
                float factorWidth = CFontHelp.GetDrawPixelWidth(m_uiUserName);
                Vector2 BasedPosition = new Vector2(m_uiUserName.transform.localPosition.x, m_uiUserName.transform.localPosition.y);

                // 设置VIP等级.
                int nVipLevel = userInfo.VipLevel;
                // A badge is shown only for levels 1 to 9; status icons then start 22 units past
                // the badge.
                if (nVipLevel > 0 && nVipLevel < 10)
                {
                    m_uiUserVipLevel.gameObject.SetActive(true);
                    CVipManager.SetVipLevel(m_uiUserVipLevel, nVipLevel);
                    Vector3 ObjPos = m_uiUserVipLevel.transform.localPosition;
                    ObjPos.x = bIsMainRole ? BasedPosition.x - factorWidth : BasedPosition.x + factorWidth;
                    ObjPos.z = -1.5f;
                    m_uiUserVipLevel.transform.localPosition = ObjPos;
                    BasedPosition.x = bIsMainRole ? ObjPos.x - 22f : ObjPos.x + 22f;
                }
                else
                {
                    BasedPosition.x = bIsMainRole ? BasedPosition.x - factorWidth : BasedPosition.x + factorWidth;
                    m_uiUserVipLevel.gameObject.SetActive(false);
                }

                /** 设置状态(聊天角色状态显示) */
                int nStatus = userInfo.Status;
                string proStrName = CVipManager.GetInstance().GetStatusNames(nStatus, m_Data.UserInfo.MemberLevel);
                // Status names are '/'-separated; an empty string clears any existing icons
                // instead.
                string[] aProStrName = proStrName.Split(new char[] { '/' });
                if (proStrName.Length > 0)
                {
                    CVipManager.GetInstance().AddStatusItem(this.transform, aProStrName, bIsMainRole, BasedPosition);
                }
                else
                {
                    CVipManager.GetInstance().ClearStatusIcon(this.transform);
                }
                m_bUserReady = true;
            }
            else
            {
                /** 还没有获取到聊天玩家的信息 */
                m_uiUserName.text = string.Empty;
                // Until the server returns the user, the name is blanked and the badge hidden; the
                // next frame tries again.
                m_uiUserName.color = Color.white;
                m_uiUserVipLevel.gameObject.SetActive(false);
            }
        }

        if (m_bUserReady)
        {
            if (!m_IsUserPhotoReady)
            {
                /** 获取头像 */
                m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(m_uiUserPhoto, m_Data.UserInfo.SenderID, m_Data.UserInfo.UserPhoto, m_Data.UserInfo.UserSex, m_PhotoSize);
            }
        }
        else
        {
            /** 先给一个默认头像==没有相关玩家在服务器上的信息 */

            #region SET USER PHOTO UI

            Texture2D wait_texture =  IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            // Without user info, the wait texture spins in the photo slot at its own pixel size;
            // m_PhotoSize is later passed to the photo loader.
            if (null != wait_texture)
            {
                m_uiUserPhoto.mainTexture = wait_texture;

                float angle = Time.timeSinceLevelLoad;
                angle = 360.0f - (360.0f * (angle - Mathf.Floor(angle)));
                m_uiUserPhoto.transform.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
                m_uiUserPhoto.transform.localScale = new Vector3(wait_texture.width, wait_texture.height, 1.0f);
            }

            #endregion
        }
    }

    /// <summary>
    /// 根据玩家性别选择不同的气泡
    /// </summary>
    /// <param name="nSex">0 - 男</param>
    private UISprite[] _ChooseBubbleRes(int nSex, bool bMainRole)
    {
        UISprite[] chooseBubbleRes;

        // The three sets are indexed together by m_uiBubbleMan's length, so the other two arrays
        // must be at least that long.
        for (int i = 0, length = m_uiBubbleMan.Length; i < length; i++)
        {
            m_uiBubbleMan[i].gameObject.SetActive(false);
            m_uiBubbleWom[i].gameObject.SetActive(false);
            m_uiBubbleSelf[i].gameObject.SetActive(false);
        }

        if (bMainRole)
        {
            chooseBubbleRes = m_uiBubbleSelf;
        }
        else
        {
            // Your own messages use the self set whatever the sex; otherwise sex 0 selects the man
            // set and any other value the woman set.
            chooseBubbleRes = 0 == nSex ? m_uiBubbleMan : m_uiBubbleWom;
        }

        for (int i = 0, length = chooseBubbleRes.Length; i < length; i++)
        {
            chooseBubbleRes[i].gameObject.SetActive(true);
        }

        return chooseBubbleRes;
    }

    /// <summary>
    /// 设置气泡的位置，缩放系数
    /// </summary>
    private Vector2 _SetBubblePRS(UISprite[] bubbleRes, float drawWidth, float drawHeight, bool isRightSide)
    {
        // The pieces form a 3x3 grid: 1 and 7 stretch in X, 3 and 5 in Y, and 4 in both, while
        // corners and edges move.
        if (null == bubbleRes)
        {
            return Vector2.zero;
        }

        /** 为了显示箭头，高度方向上增加一个直角长 */
        float markHeight = 0.5f * (bubbleRes[0].transform.localScale.y + bubbleRes[6].transform.localScale.y - 13f);

        /** 参数约束，确保气泡背景不会被拉抻着不好看 */
        float changeWidth = Mathf.Max(1.0f, drawWidth);
        // Both sizes are kept to at least 1 so that no piece collapses or inverts.
        float changeHeight = Mathf.Max(1.0f, drawHeight - markHeight);

        float preWidth = bubbleRes[4].transform.localScale.x;
        float preHeight = bubbleRes[4].transform.localScale.y;
        // Moves are deltas against the center's current size. For example, growing from 100 to 150
        // wide moves the left column by -50 on the right side.
        float deltaWidth = changeWidth - preWidth;
        float deltaHeight = changeHeight - preHeight;

        /** 设置气泡的长宽 */
        CMiscHelp.SetObjectScaleX(bubbleRes[1].gameObject, changeWidth);
        CMiscHelp.SetObjectScaleX(bubbleRes[7].gameObject, changeWidth);
        CMiscHelp.SetObjectScaleY(bubbleRes[3].gameObject, changeHeight);
        CMiscHelp.SetObjectScaleY(bubbleRes[5].gameObject, changeHeight);
        CMiscHelp.SetObjectScale(bubbleRes[4].gameObject, changeWidth, changeHeight);

        /** 增加位置量 */
        if (isRightSide)
        {
            CMiscHelp.AdjustObjectPositionX(bubbleRes[0].gameObject, -deltaWidth);
            CMiscHelp.AdjustObjectPositionX(bubbleRes[3].gameObject, -deltaWidth);
            CMiscHelp.AdjustObjectPositionX(bubbleRes[6].gameObject, -deltaWidth);

            this.m_uiChatContent.transform.localPosition = m_PosOrg;
            // On the right side the text is reset to its origin, then shifted left by the
            // difference between the drawn width and the label's line width.
            CMiscHelp.AdjustObjectPositionX(this.m_uiChatContent.gameObject, -(drawWidth - m_uiChatContent.lineWidth));
        }
        else
        {
            CMiscHelp.AdjustObjectPositionX(bubbleRes[2].gameObject, deltaWidth);
            CMiscHelp.AdjustObjectPositionX(bubbleRes[5].gameObject, deltaWidth);
            CMiscHelp.AdjustObjectPositionX(bubbleRes[8].gameObject, deltaWidth);
        }

        // The bottom row always moves down by the height change.
        CMiscHelp.AdjustObjectPositionY(bubbleRes[6].gameObject, -deltaHeight);
        CMiscHelp.AdjustObjectPositionY(bubbleRes[7].gameObject, -deltaHeight);
        CMiscHelp.AdjustObjectPositionY(bubbleRes[8].gameObject, -deltaHeight);

        /** 返回气泡的大小，再算上左右边距 */
        Vector2 returnBubbleSize = Vector2.zero;
        returnBubbleSize.x = Mathf.Abs(bubbleRes[0].transform.localPosition.x - bubbleRes[2].transform.localPosition.x);
        // Width is taken between the left and right corners; height runs from the top to the
        // bottom edge plus 80.
        returnBubbleSize.y = Mathf.Abs(bubbleRes[7].transform.localPosition.y - bubbleRes[1].transform.localPosition.y) + 80f;
        return returnBubbleSize;
    }

    private void _SetVoiceAnimation(int displayedCnt)
    {
        // Values outside 1 to 3 are ignored and leave the current frames unchanged.
        if (displayedCnt < 1 || displayedCnt > 3) return;
        int length = m_uiAniResources.Length;
        for (int i = 0; i < length; i++)
        {
            m_uiAniResources[i].gameObject.SetActive(false);
        }
        // Shows the first (step % count + 1) sprites; with three sprites, steps 1, 2 and 3 light
        // 2, 3 and 1 sprites.
        length = displayedCnt % m_uiAniResources.Length + 1;
        for (int i = 0; i < length; i++)
        {
            m_uiAniResources[i].gameObject.SetActive(true);
        }
    }

    private void _SetVoiceUnreadSign(Vector2 bubbleSize)
    {
        // Looks for a child named unreadSign under the voice root; if it is absent, nothing
        // happens.
        var trans = null != m_uiVoiceRoot ? m_uiVoiceRoot.transform.FindChild("unreadSign") : null;
        var obj = null != trans ? trans.gameObject : null;
        if (null == obj)
        {
            return;
        }

        CMiscHelp.SetObjectPositionX(obj, bubbleSize.x);
        var isRead = enumChatMessageState.enumChatMessageState_Read == m_Data.MessageInfo.State;
        // The sign is visible only while the message is unread.
        obj.SetActive(!isRead);
    }
    #endregion
}
