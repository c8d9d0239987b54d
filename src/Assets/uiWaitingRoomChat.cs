/*
 * Drives the waiting-room quick chat panel: a list of preset messages, the room chat log, a text
 * input and a paged emoticon picker. Each frame, Update fills the preset list once after the
 * component is enabled, copies a newly chosen preset into the input, resizes the chat log toward
 * the room chat group's message count, and turns a recorded press/release swipe into an emoticon
 * page change. OnClickCallback routes button clicks by object name, and sending passes the input
 * text to the chat manager and then clears it. The preset list and the chat log are shown
 * alternately through _SetChooseMessageWndVisible, and opening the emoticon window closes the
 * preset list.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiWaitingRoomChat : MonoBehaviour
{
	public DMListView m_MessageList;
	public DMListView m_ContentList;
	
	public GameObject m_ListEmoticon;
	
	public Transform[] m_PageActiveFlag;
	public GameObject[] m_emotionPages;
	private Transform m_QuickChatRoot;
	private GameObject m_StaticMessage = null;
	private GameObject m_ChatContent = null;

    private UILabel m_PlayerInput = null;
    private int m_lastIndex = 0;

	private bool m_isSlideOK;
	private bool m_isEmotionWindowOpen;
	private int m_currentEmotionPage;
	private Vector3 m_beginPosition = Vector3.zero;
	private Vector3 m_endPosition = Vector3.zero;

    void Awake()
    {
        m_QuickChatRoot = ((null != gameObject) ? gameObject.transform : null);
        if (null == m_QuickChatRoot)
        {
            return;
        }

        // Starting at -1 makes the equal-count branch of _UpdateChatContent refresh the cells on
        // its first comparison, unless the group's ref index is itself -1.
        m_lastIndex = -1;
        // Children named "message" and "contentList" must exist; if Find returns null, reading
        // gameObject throws.
        m_StaticMessage = m_QuickChatRoot.Find("message").gameObject;
        m_ChatContent = m_QuickChatRoot.Find("contentList").gameObject;

        GameObject label = m_QuickChatRoot.FindChild("root/Input_Other/Label").gameObject;
        m_PlayerInput = (null != label) ? label.GetComponent<UILabel>() : null;
    }

	void Start () 
	{
		m_isEmotionWindowOpen = false;
		m_currentEmotionPage = 0;
		m_beginPosition = Vector3.zero;
		m_endPosition = Vector3.zero;
				
		m_isSlideOK = false;
		// Passing false closes the emoticon list and every page, and marks the window closed.
		HideEmotionPages(false);
		
		for( int i = 0; i < m_PageActiveFlag.Length; i ++ )
		{
			UISprite sprite = m_PageActiveFlag[i].gameObject.GetComponent<UISprite>();
			if( sprite != null )
			{
				sprite.spriteName = "tabs2";
			}
		}
	}
	
	void Update () 
	{
        // s_IsFirst is static and is reset in OnEnable, so the preset list is filled on the first
        // frame it is active after enabling, not earlier.
        if( s_IsFirst && m_MessageList.gameObject.activeSelf )
        {
            s_IsFirst = false;
            int count = QuickChatConfig.GetStaticChatCount();
            m_MessageList.SetCount(count);
            for(int i = 0; i < count; ++i)
            {
                m_MessageList.GetChild(i).GetComponent<uiMessageCell>().SetData( QuickChatConfig.GetStaticChatContent( i ) );
            }
        }
        // Clearing the flag applies each selection only once; an empty preset leaves the input
        // unchanged, but the preset list still closes.
        if(QuickChatConfig.IsMessageSelectedChanged)
        {
            QuickChatConfig.IsMessageSelectedChanged = false;
            string msgString = QuickChatConfig.GetStaticChatContent( QuickChatConfig.ActiveIndex );
            if(!string.IsNullOrEmpty(msgString))
            {
                m_PlayerInput.text = msgString;
            }
            _SetChooseMessageWndVisible(false);
        }
        
        _UpdateChatContent();
		UpdateSlideEmotion();
	}
	
    void OnEnable()
    {
        s_IsFirst = true;
    }
    static bool s_IsFirst = true;

	/// <summary>
	/// Every click closes the emoticon window before the button name is matched; names not listed
	/// fall through with no action.
	/// </summary>
	void OnClickCallback(GameObject destObj)
	{
		Debug.Log("OnClickCallback");
		if( null == destObj)
		{
			return;
		}
		
		HideEmotionPages( false );
		
		Debug.Log("OnClickCallback : " + destObj.name);
		switch (destObj.name) 
		{
            // Opens the full chat UI, forces its channel to the room channel, and hides both the
            // waiting-room UI and the marry-room UI.
            case "Btn_Chat":
            {
                GameObject chatUI = CChatManager.GetInstance().InitUI();
                if (null != chatUI)
                {
                    chatUI.SetActive(true);
                }
                CChatManager.GetInstance().SwitchChannelForced(enumChatChannel.enumChatChannel_Room);
                WaitingRoomHelper.SetWaitingRoomUIVisible(false);
                WaitingRoomHelper.SetMarryRoomUIVisible(false);
                WaitingRoomHelper.IsShowCurrentUI = false;
            }
			    break;
            case "Btn_ChooseMsg":
            {
                _SetChooseMessageWndVisible(!m_MessageList.gameObject.activeSelf);
            }
    			break;
            case "Btn_Send":
			{
                if( null == m_PlayerInput )
                {
                    Debug.Log("waitingRoomChat: m_PlayerInput is null");
                    return;
                }

                // If the cleaned text is empty, nothing is sent and the input keeps its current
                // text.
                string msgContent = CMiscHelp.RemoveInputCaratChar(m_PlayerInput);
                if(string.IsNullOrEmpty(msgContent))
                {
                    Debug.Log("waitingRoomChat: msgContent is null");
                    return;
                }
                Debug.Log("waitingRoomChat:" + msgContent);
                
                CChatManager.GetInstance().SendSceneChatMsg( msgContent);
                m_PlayerInput.text = string.Empty;
			}
				break;
		}
	}
    /// <summary>
    /// True shows the preset list and its label and hides the chat log; false does the reverse.
    /// </summary>
    private void _SetChooseMessageWndVisible(bool newVisible)
    {
        m_StaticMessage.SetActive(newVisible);
        m_MessageList.gameObject.SetActive(newVisible);
        m_MessageList.SetActive(-1);
        m_ChatContent.SetActive(!newVisible);
        m_ContentList.gameObject.SetActive(!newVisible);
    }

	/// <summary>
	/// Syncs the chat log cells to the room chat group each frame. User info is refreshed before
	/// the visibility check, so it runs even while the log is hidden. The cell count grows by at
	/// most two per frame: with 10 cells and 15 messages, it becomes 12, then 14, then 15, and only
	/// on that last step does the list scroll to the end.
	/// </summary>
	private void _UpdateChatContent()
	{        
        CChatManager.GetInstance().UpdateUserInfoOfChatData( enumChatChannel.enumChatChannel_Room );
		CChatGroup roomChatGroup = CChatManager.GetInstance().GetChatGroup(enumChatChannel.enumChatChannel_Room);
        if (null == roomChatGroup || null==m_ContentList || !m_ContentList.gameObject.activeSelf)
        {
            return;
        }

		int nCellCount = m_ContentList.GetCount();
		int nChatCount = roomChatGroup.GetCount();

		if( nCellCount < nChatCount )
		{
			int nTargetCount = Mathf.Min(nChatCount, nCellCount+2);
			m_ContentList.SetCount(nTargetCount);
            RefreshAll(roomChatGroup);

			if(nTargetCount == nChatCount)
			{
				m_ContentList.SendMessage("MoveToEnd", SendMessageOptions.DontRequireReceiver);
			}
		}
		else if( nCellCount > nChatCount )
		{
			// When there are more cells than messages, the cell count shrinks to the message count
			// in one step.
			m_ContentList.SetCount(nChatCount);

            RefreshAll(roomChatGroup);
		}
		else if( m_lastIndex != roomChatGroup.GetRefIndex() )
		{
			// With equal counts, cells are redrawn only when the group's ref index changes, and
			// storing the index makes later frames skip the redraw.
			m_lastIndex = roomChatGroup.GetRefIndex();
			 
            RefreshAll(roomChatGroup);
		}
	}
    /// <summary>
    /// Cell i shows group entry i. A missing entry or a missing cell component is skipped, and that
    /// cell keeps whatever it showed before. Every entry that is drawn is marked Read.
    /// </summary>
    private void RefreshAll(CChatGroup roomChatGroup)
    {
        int nCellCount = m_ContentList.GetCount();
        for (int nCellIdx = 0; nCellIdx < nCellCount; ++nCellIdx)
        {
            CChatInfo chatInfo = roomChatGroup.GetInfo(nCellIdx);
            if (null == chatInfo)
            {
                continue;
            }
            uiWaitingRoomChatCell cell = m_ContentList.GetChild(nCellIdx).GetComponent<uiWaitingRoomChatCell>();
            if (null == cell)
            {
                continue;
            }
            // An InfoType equal to enumSystemNoticeType_Count is drawn as a user message; any
            // other notice type is drawn as system text.
            if (chatInfo.MessageInfo.InfoType == enumSystemNoticeType.enumSystemNoticeType_Count)
            {
                cell.SetData(chatInfo);
            }
            else
            {
                cell.AddSystemInfo(chatInfo.MessageInfo.InfoType, chatInfo.MessageInfo.ChatContent);
            }
            if (chatInfo.MessageInfo.State != enumChatMessageState.enumChatMessageState_Read)
            {
                chatInfo.MessageInfo.State = enumChatMessageState.enumChatMessageState_Read;
            }
        }
    }

	
	// Update
	private void UpdateSlideEmotion()
	{
		// Consumes a swipe completed by OnReleasePage. The horizontal move must exceed 10% of the
		// screen width; on a 1280-pixel-wide screen, that is 128 pixels. A move toward the left
		// calls SlideEmotionPage(true). Smaller moves are ignored, and both positions are cleared
		// either way.
		if( m_isSlideOK )
		{
			if( m_beginPosition.x - m_endPosition.x > 0.1f*Screen.width )
			{
				this.SlideEmotionPage( true );
			}
			else if( m_endPosition.x - m_beginPosition.x > 0.1f*Screen.width )
			{
				this.SlideEmotionPage( false );
			}
			
			m_beginPosition = Vector3.zero;
			m_endPosition = Vector3.zero;
			m_isSlideOK = false;
		}
	}

	/// <summary>
	/// Toggles the emoticon window. When the window is open, !true passes false and closes it. When
	/// opening, it closes the preset list, asks PropsEquipBar to ShowSmall, shows page 0 and
	/// highlights its tab.
	/// </summary>
	private void OnClkEmoticon()
	{
		if(m_isEmotionWindowOpen)
		{
			this.HideEmotionPages(!m_isEmotionWindowOpen);
		}
		else
		{
            _SetChooseMessageWndVisible(false);

			//show PropsEquipBar
			Camera cam = CRoot.GetInstance().GetCamera().GetUICamera();
			if(cam != null){
				Transform obj = cam.transform.FindChild("Wnd_WaitingRoom/Panel/PropsEquipBar");
				if(obj != null)
				{
					obj.SendMessage("ShowSmall", SendMessageOptions.DontRequireReceiver);
				}
			}
			
			m_isEmotionWindowOpen = true;
			m_currentEmotionPage = 0;
			m_ListEmoticon.gameObject.SetActive(m_isEmotionWindowOpen);
			m_emotionPages[m_currentEmotionPage].gameObject.SetActive(m_isEmotionWindowOpen);
			
			UISprite sprite = m_PageActiveFlag[m_currentEmotionPage].gameObject.GetComponent<UISprite>();
			if( sprite != null )
			{
				sprite.spriteName = "tabs1";
			}
		}
	}
	
	private void OnPressPage()
	{
		// Only the start point is recorded here; the swipe is judged in the next Update after
		// release.
		m_beginPosition = Input.mousePosition;
	}

	private void OnReleasePage()
	{
		m_isSlideOK = true;
		m_endPosition = Input.mousePosition;
	}

	private void ClickEmotionIcon(GameObject emotion_button)
	{
		if(emotion_button == null)
		{
			return;
		}
		
		// The button name is mapped through CEmotionConfig, and the result is appended to the
		// input; unmapped buttons add nothing.
		string name = CEmotionConfig.GetInstance().GetEmotionParseName(emotion_button.name);
		if( string.IsNullOrEmpty(name) )
		{
			return;
		}
		
		if(m_PlayerInput == null )
		{
			return;
		}
		
		m_PlayerInput.text += name;
	}
	
	/// <summary>
	/// True shows the list and all pages, and false hides them; m_isEmotionWindowOpen takes the
	/// same value. Tabs are reset to "tabs2" only when hiding.
	/// </summary>
	private void HideEmotionPages( bool is_hide )
	{
		m_isEmotionWindowOpen = is_hide;
		
		m_ListEmoticon.gameObject.SetActive(is_hide);
		
		for( int i = 0; i < m_emotionPages.Length; i ++ )
		{
			m_emotionPages[i].gameObject.SetActive(is_hide);
		}
		
		if( !is_hide )
		{
			for( int i = 0; i < m_PageActiveFlag.Length; i ++ )
			{
				UISprite sprite = m_PageActiveFlag[i].gameObject.GetComponent<UISprite>();
				if( sprite != null )
				{
					sprite.spriteName = "tabs2";
				}
			}
		}
	}
	
	/// <summary>
	/// The page index is clamped to 0..1, so only two pages are reachable. Example: on page 0 with
	/// is_left true, tab 0 becomes "tabs2", page 0 is hidden, the index moves to 1, page 1 is
	/// shown, and tab 1 becomes "tabs1". If no move is possible, the current tab is just
	/// re-highlighted.
	/// </summary>
	private void SlideEmotionPage( bool is_left )
	{
		if( m_currentEmotionPage < 0 )
		{
			m_currentEmotionPage = 0;
		}
		if( m_currentEmotionPage >= 2 )
		{
			m_currentEmotionPage = 1;
		}
		
		UISprite sprite = m_PageActiveFlag[m_currentEmotionPage].gameObject.GetComponent<UISprite>();
		if( sprite != null )
		{
			sprite.spriteName = "tabs2";
		}
		
		// left
		if( is_left && m_currentEmotionPage != 1 )
		{
			// The post-increment hides the old page before the index advances.
			m_emotionPages[m_currentEmotionPage ++].SetActive( false );
			m_emotionPages[m_currentEmotionPage].SetActive( true );
		}
		
		// right
		if( !is_left && m_currentEmotionPage != 0 )
		{
			m_emotionPages[m_currentEmotionPage --].SetActive( false );
			m_emotionPages[m_currentEmotionPage].SetActive( true );
		}
		
		sprite = m_PageActiveFlag[m_currentEmotionPage].gameObject.GetComponent<UISprite>();
		if( sprite != null )
		{
			sprite.spriteName = "tabs1";
		}
	}
}
