/*
 * Full-size viewer for the target user's photos, swiped left or right between them. Two textures
 * work as a double buffer: m_active0 says which one shows m_curPicIndex, and the other shows
 * m_OldFadeOut while a 0.3 s slide runs. Update runs in order: DoLoadImage binds textures,
 * DoCheckUIMove turns a finished drag into MoveOneTick, OnUIMoving animates, and CheckIfHead sets
 * the head button. For the player's own photos it can also set the current one as head photo or
 * delete it, each by pushing a data array; both are refused while a slide runs.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor;

public class uiPhotoView : MonoBehaviour {
	
	public GameObject m_ObjCardRoot;
	
	public GameObject m_btnAsHead;
	public GameObject m_btnDelete;
	public GameObject m_objWait;
	public UITexture m_Texture0;
	public UITexture m_Texture1;
	public UIPanel m_PanelImage;
	
	// Default Position
	public Vector3 m_DefaultLocal;
	
	// State Record
	private int m_curPicIndex;
	/// <summary>
	/// Index of the photo sliding out, or -1 when there is none.
	/// </summary>
	private int m_OldFadeOut;
	/// <summary>
	/// True when m_Texture0 holds the current photo, false when m_Texture1 does.
	/// </summary>
	private bool m_active0;
	
	
	// MouseMove State
	private bool m_bClkingInside;
	/// <summary>
	/// Largest-magnitude offset from the press point on each axis during the current drag.
	/// </summary>
	private Vector2 m_MaxOffset;
	private Vector2 m_ClkPos;
	
	// Moving To Other Pic
	private float m_fTime;
	/// <summary>
	/// True slides toward the previous index, with the content moving rightward.
	/// </summary>
	private bool m_bToLower;
	
	// ID Return to Card View or Edit
	private int m_BReturnViewPage;
	
	// Use this for initialization
	void Awake(){
		// m_BReturnViewPage set to 0 makes cancel return to the edit page; OnOpen sets it back to
		// 1.
		m_BReturnViewPage = 1;
		m_curPicIndex = 0;
		m_OldFadeOut = -1;
		m_active0 = true;
		m_bClkingInside = false;
		m_MaxOffset = Vector2.zero;
		m_ClkPos = Vector2.zero;
		// m_fTime holds the slide's elapsed seconds, or -1 when idle; checks compare against -0.5
		// rather than exactly -1.
		m_fTime = -1.0f;
	}
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
		// First Request Pic
		DoLoadImage();
		
		// Check Move
		DoCheckUIMove();
		
		// DoUIMove
		OnUIMoving();
		
		// Check Head
		CheckIfHead();
	}
	
	void DoLoadImage()
	{
		CPlayerPhotoLib targetPhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(logicCardManager.GetInstance().GetTargetUserID());
		// Default Pic
		if (0 == targetPhotoLib.GetPhotoCount())
		{
			// With no photos nothing is shown, and the fade-out texture is left as it was.
			m_Texture0.mainTexture = null;
			m_Texture0.gameObject.SetActive(false);
			return;
		}
		
		// Clamped to 0..7, so at most eight photos can be viewed.
		m_curPicIndex = Mathf.Clamp(m_curPicIndex, 0 , 7);
		// Prefers the big texture and falls back to the small one.
		Texture2D textureActive = targetPhotoLib.GetTexture(m_curPicIndex,true);
		if (null == textureActive) textureActive = targetPhotoLib.GetTexture(m_curPicIndex,false);
		if (null == textureActive)
		{
			// Request
			m_objWait.SetActive(true);
			float timeFull = Time.timeSinceLevelLoad;
			float waitRoatate = 360.0f - 360.0f * (timeFull - Mathf.Floor(timeFull));
			m_objWait.transform.localEulerAngles = new Vector3(0.0f,0.0f, waitRoatate);
		}
		else
		{
			m_objWait.SetActive(false);
			if (m_active0)
			{
				m_Texture0.mainTexture = textureActive;
				m_Texture0.gameObject.SetActive(true);
			}
			else
			{
				m_Texture1.mainTexture = textureActive;
				m_Texture1.gameObject.SetActive(true);
			}
		}
		
		// The other buffer shows the fading photo once it has loaded; it is hidden while that
		// photo is loading or when no slide is under way.
		if ((0 <= m_OldFadeOut) && (targetPhotoLib.GetPhotoCount() > m_OldFadeOut))
		{
			Texture2D textureOther = targetPhotoLib.GetTexture(m_OldFadeOut,true);
			if (null == textureOther) textureOther = targetPhotoLib.GetTexture(m_OldFadeOut,false);
			if (null == textureOther) 
			{
				// Request
				if (m_active0)
				{
					m_Texture1.gameObject.SetActive(false);
				}
				else
				{
					m_Texture0.gameObject.SetActive(false);
				}
			}
			else
			{
				if (m_active0)
				{
					m_Texture1.mainTexture = textureOther;
					m_Texture1.gameObject.SetActive(true);
				}
				else
				{
					m_Texture0.mainTexture = textureOther;
					m_Texture0.gameObject.SetActive(true);
				}
			}
		}
		else
		{
			if (m_active0)
			{
				m_Texture1.gameObject.SetActive(false);
			}
			else
			{
				m_Texture0.gameObject.SetActive(false);
			}
		}
	}
	
	void OnUIMoving()
	{
		if (m_fTime < -0.5f) return;
		m_fTime += Time.deltaTime;
		// At 0.3 s the current texture snaps to 0 and the other is parked at ±640 and hidden,
		// ending the slide.
		if (m_fTime >= 0.3f)
		{
			// Destroy State
			if (m_active0)
			{
				m_Texture0.transform.localPosition = Vector3.zero;
				float newLocalX = m_bToLower ? 640 : -640;
				m_Texture1.transform.localPosition = new Vector3(newLocalX,0.0f,0.0f);
				m_Texture1.gameObject.SetActive(false);
			}
			else
			{
				m_Texture1.transform.localPosition = Vector3.zero;
				float newLocalX = m_bToLower ? 640 : -640;
				m_Texture0.transform.localPosition = new Vector3(newLocalX,0.0f,0.0f);
				m_Texture0.gameObject.SetActive(false);
			}
			m_fTime = -1.0f;
		}
		else
		{
			// A rate of 3.3 per second comes near 1 by 0.3 s, and the final snap covers the
			// remainder. E.g. at 0.15 s the rate is 0.495, so a rightward slide puts the incoming
			// photo at about -323 and the outgoing one at about 317.
			float curRate = 3.3f * m_fTime;
			if (m_bToLower)
			{
				// Slide RightWard
				float toLeft = Mathf.Lerp(-640.0f,0.0f,curRate);
				float toRight = Mathf.Lerp(0.0f,640.0f,curRate);
				if (m_active0)
				{
					m_Texture0.transform.localPosition = new Vector3(toLeft, 0.0f,0.0f);
					m_Texture1.transform.localPosition = new Vector3(toRight, 0.0f,0.0f);
				}
				else 
				{
					m_Texture1.transform.localPosition = new Vector3(toLeft, 0.0f,0.0f);
					m_Texture0.transform.localPosition = new Vector3(toRight, 0.0f,0.0f);
				}
			}
			else
			{
				// Slide LeftWard
				float toRight = Mathf.Lerp(640.0f, 0.0f,curRate);
				float toLeft = Mathf.Lerp(0.0f, -640.0f,curRate);
				if (m_active0)
				{
					m_Texture0.transform.localPosition = new Vector3(toRight, 0.0f,0.0f);
					m_Texture1.transform.localPosition = new Vector3(toLeft, 0.0f,0.0f);
				}
				else 
				{
					m_Texture1.transform.localPosition = new Vector3(toRight, 0.0f,0.0f);
					m_Texture0.transform.localPosition = new Vector3(toLeft, 0.0f,0.0f);
				}
			}
		}
	}
	
	void DoCheckUIMove()
	{
		CPlayerPhotoLib targetPhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(logicCardManager.GetInstance().GetTargetUserID());
		// Swiping needs at least two photos.
		if (targetPhotoLib.GetPhotoCount() <= 1) return;
		float widthBasic = (float)Screen.width / 960.0f;
		float heightBasic = (float)Screen.height / 640.0f;
		// The image area is the left 640x640 of the 960x640 layout, scaled to the screen.
		Rect vImageRect = new Rect(0.0f,0.0f,640.0f,640.0f);
		vImageRect.x *= widthBasic;
		vImageRect.width *= widthBasic;
		vImageRect.y *= heightBasic;
		vImageRect.height *= heightBasic;
		
		Vector2 vecMousePos = Vector2.zero;
		int mousePosFlag = CInputHelp.GetMousePosition(false, ref vecMousePos);
		// A non-negative flag means a pointer is down.
		bool bClked = ( 0 <= mousePosFlag) ? true : false;
		bool bClkedInside = ((bClked)&&(vImageRect.Contains(vecMousePos))) ? true:false;
		// Mouse Up
		if (m_bClkingInside && (!bClked))
		{
			// On release, a horizontal drag of at least 20 scaled units changes photo. E.g. at 960
			// px width, dragging from x=100 to 130 gives 30, and a positive offset moves to the
			// previous photo.
			m_bClkingInside = bClked;
			float MaxOffsetX = m_MaxOffset.x;
			if (20.0f * widthBasic <= Mathf.Abs(MaxOffsetX))
			{
				MoveOneTick((0.0f < MaxOffsetX) ? true : false);
			}
			m_MaxOffset.x = 0.0f;
			m_MaxOffset.y = 0.0f;
		}
		else
		{
			if (bClked)
			{
				if (m_bClkingInside)
				{
					// Clking Move
					float offsetX = vecMousePos.x - m_ClkPos.x;
					float offsetY = vecMousePos.y - m_ClkPos.y;
					// Keeps whichever offset has the greater magnitude, so a swipe that drifts
					// back still counts.
					m_MaxOffset.x = (Mathf.Abs(m_MaxOffset.x) < Mathf.Abs(offsetX)) ? offsetX : m_MaxOffset.x;
					m_MaxOffset.y = (Mathf.Abs(m_MaxOffset.y) < Mathf.Abs(offsetY)) ? offsetY : m_MaxOffset.y;
				}
				else if (bClkedInside && (!m_bClkingInside))
				{
					// Tracking starts only on a press inside the image; a press that begins
					// outside is ignored until it is released.
					m_bClkingInside = true;
					m_ClkPos = vecMousePos;
					m_MaxOffset = Vector2.zero;
				}
			}
		}
	}
	
	/// <summary>
	/// Flips the buffer, starts the timer and wraps the index. With 3 photos at 0, moving lower
	/// gives current 2 and fade-out 0; moving up from 2 gives 0 and fade-out 2.
	/// </summary>
	void MoveOneTick(bool bToLower)
	{
		CPlayerPhotoLib targetPhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(logicCardManager.GetInstance().GetTargetUserID());
		int tot = targetPhotoLib.GetPhotoCount();
		if (1 >= tot) return;
		m_bToLower = bToLower;
		m_fTime = 0.0f;
		m_active0 = !m_active0;
		if (bToLower)
		{
			m_curPicIndex = (tot + m_curPicIndex - 1) % tot;
			m_OldFadeOut = (m_curPicIndex + 1) % tot;
		}
		else 
		{
			m_curPicIndex = (m_curPicIndex + 1) % tot;
			m_OldFadeOut = (tot + m_curPicIndex - 1) % tot;
		}
	}
	
	// Setting Toggle
	void SetReturnCardPage(int BAsViewPage)
	{
		m_BReturnViewPage = BAsViewPage;
	}
	
	/// <summary>
	/// Resets viewing to the first photo with no slide, requests big photos, and sizes the clip to
	/// 640 units times the smaller real screen scale.
	/// </summary>
	void OnOpen()
	{
		// Default Position
		m_PanelImage.transform.localPosition = m_DefaultLocal;
		
		CPlayerPhotoLib library = CPhotoManager.GetInstance().GetPlayerPhotoLib(logicCardManager.GetInstance().GetTargetUserID());
		library.RequestBigPhotos();
		
		m_BReturnViewPage = 1;
		
		bool bTargetIsMe = logicCardManager.GetInstance().IfTargetMySelf();
		m_btnAsHead.SetActive(bTargetIsMe);
		
		m_objWait.SetActive(false);
		m_curPicIndex = 0;
		m_OldFadeOut = -1;
		m_active0 = true;
		m_Texture0.transform.localPosition = Vector3.zero;
		
		float widthBasic = CAppOSHelp.GetRealScaleX();
		float heightBasic = CAppOSHelp.GetRealScaleY();
		
		float scaleFactor = Mathf.Min(widthBasic, heightBasic);
		// Default Clip
		Vector4 ClipRange = m_PanelImage.clipRange;
		ClipRange.x = 0.0f;
		ClipRange.y = 0.0f;
		ClipRange.z = 640.0f * scaleFactor;
		ClipRange.w = 640.0f * scaleFactor;
		m_PanelImage.clipRange = ClipRange;
		Vector3 localPanelPosition = m_PanelImage.transform.localPosition;
		// Only x is scaled; the position was first reset from m_DefaultLocal, so repeated opens do
		// not compound the scale.
		localPanelPosition.x *= scaleFactor;
		m_PanelImage.transform.localPosition = localPanelPosition;
		
		// if edit
		bool bIfEdit = logicCardManager.GetInstance().IsInEdit();
		// Delete shows only for the player's own photos, in edit mode, when any exist.
		m_btnDelete.SetActive(bTargetIsMe && bIfEdit && (0 != library.GetPhotoCount()));
		
	}
	
	
	/// <summary>
	/// Jumps straight to an index with no slide.
	/// </summary>
	void OnSetActiveIndex(int index)
	{
		int Optimized = Mathf.Clamp(index, 0 , 7);
		m_curPicIndex = Optimized;
		m_OldFadeOut = -1;
		m_active0 = true;
	}
	
	void OnClkCancel()
	{
		// For the player's own card, edit mode or a page flag of 0 returns to the edit page; every
		// other case returns to the view page.
		if (logicCardManager.GetInstance().IfTargetMySelf())
		{
			// Back
			if ((0 == m_BReturnViewPage)||logicCardManager.GetInstance().IsInEdit())
			{
				m_ObjCardRoot.SendMessage("OnClkEdit",SendMessageOptions.DontRequireReceiver);
			}
			else 
			{
				m_ObjCardRoot.SendMessage("OnClkView",SendMessageOptions.DontRequireReceiver);	
			}
		}
		else 
		{
			m_ObjCardRoot.SendMessage("OnClkView",SendMessageOptions.DontRequireReceiver);	
		}
	}
	
	void OnClkSetAsHead()
	{
		bool bTargetIsMe = logicCardManager.GetInstance().IfTargetMySelf();
		if (!bTargetIsMe) return;
		// Refused while a slide runs, so the index is never mid-change.
		if (m_fTime > -0.5f) return;
		CPlayerPhotoLib targetPhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(logicCardManager.GetInstance().GetTargetUserID());
		if ((0 > m_curPicIndex)||(targetPhotoLib.GetPhotoCount() <= m_curPicIndex)) return;
		long nCurPhotoID = targetPhotoLib.GetPhotoID(m_curPicIndex);
		CUserCardParams cardParams = logicCardManager.GetInstance().AllocUserCard(logicCardManager.GetInstance().GetTargetUserID());
		long oldPhotoID = cardParams.GetLong(enumCardParams.enumCardParam_HeadPhotoID,0);
		// Pushes 1012, 16 and the photo ID only when the ID differs from the card's current head
		// photo ID.
		if (nCurPhotoID != oldPhotoID)
		{
			CDataArray byteArray = new CDataArray();	
		    byteArray.Push(1012);
		    byteArray.Push(16);
			byteArray.Push(nCurPhotoID);
			byteArray.Flush();
		}
	}
	
	/// <summary>
	/// Reads the main role's library, which for the player's own card is the target's. The head
	/// button shows only when the current photo is not already the head.
	/// </summary>
	void CheckIfHead()
	{
		bool bTargetIsMe = logicCardManager.GetInstance().IfTargetMySelf();
		if (!bTargetIsMe)
		{
			m_btnAsHead.SetActive(false);
			return;
		}
		long myselfID = IHelp.GetMainRole().GetUserId();
		CPlayerPhotoLib targetPhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(myselfID);
		if ((0 > m_curPicIndex)||(targetPhotoLib.GetPhotoCount() <= m_curPicIndex))
		{
			m_btnAsHead.SetActive(false);
			return;
		}
		long nCurPhotoID = targetPhotoLib.GetPhotoID(m_curPicIndex);
		CUserCardParams myCardParams = logicCardManager.GetInstance().AllocUserCard(myselfID);
		long oldPhotoID = myCardParams.GetLong(enumCardParams.enumCardParam_HeadPhotoID,0);
		if (nCurPhotoID != oldPhotoID)
		{
			m_btnAsHead.SetActive(true);
		}
		else
		{
			m_btnAsHead.SetActive(false);
		}
	}
	
	void OnClkDelete()
	{
		bool bTargetIsMe = logicCardManager.GetInstance().IfTargetMySelf();
		if (!bTargetIsMe)
		{
			m_btnDelete.SetActive(false);
			return;
		}
		// Refused while a slide runs; an ID of 0 is also skipped.
		if (m_fTime > -0.5f) return;
		long myselfID = IHelp.GetMainRole().GetUserId();
		CPlayerPhotoLib targetPhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(myselfID);
		int totCount = targetPhotoLib.GetPhotoCount();
		if ((0 > m_curPicIndex)||(totCount <= m_curPicIndex))
		{
			m_btnDelete.SetActive(false);
			return;
		}
		long nCurPhotoID = targetPhotoLib.GetPhotoID(m_curPicIndex);
		if (0 == nCurPhotoID)
		{
			return;
		}
		// With one photo the delete button hides. Deleting the last of several moves the index
		// back one so it still points at a photo once the list shrinks, e.g. index 2 of 3 becomes
		// 1.
		if (1 == totCount)
		{
			m_btnDelete.SetActive(false);
		}
		else 
		{
			if ((m_curPicIndex + 1) == totCount)
			{
				m_curPicIndex -- ;
			}
		}
		
		if (0 == (totCount - 1))
		{
			m_Texture0.mainTexture = null;
		}
		
		// Both buffers and the spinner stay hidden until DoLoadImage rebinds them on a later
		// frame.
		m_Texture0.gameObject.SetActive(false);
		m_Texture1.gameObject.SetActive(false);
		m_objWait.gameObject.SetActive(false);
		
		CDataArray byteArray = new CDataArray();	
		byteArray.Push(1051);
	    byteArray.Push((long)nCurPhotoID);
		
	    byteArray.Flush();
	}
}
