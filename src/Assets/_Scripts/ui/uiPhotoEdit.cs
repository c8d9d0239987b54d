/*
 * Lets the player crop a newly taken or picked photo to a square and upload it. Each frame, Update
 * shows the photo manager's active texture scaled so its long side is 640 units. Over it sits a
 * square selector as long as the short side, which CheckMouseMoveSelect lets the player drag along
 * the long axis only. OnClkOK clips the file at the selector's offset, queues an upload and stores
 * the path in m_CurPath. Update then polls that path's state and, on success, pushes the photo ID,
 * moves the file and its "_s" companion into the user's photo folder and sends OnClkEdit to the
 * card root. Cancel and rechoose delete the local file and clear the active photo.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.IO;
using ZaldaDor.Logic;
using ZaldaDor.Framework.URL;
using ZaldaDor;

public class uiPhotoEdit : MonoBehaviour
{
	// Root Card
	public GameObject m_ObjCardRoot;
	public UITexture m_TextureTarget;
	public UITexture m_TextureSelect;
	
	/// <summary>
	/// True when the photo is taller than it is wide; the selector then slides vertically,
	/// otherwise horizontally.
	/// </summary>
	private bool m_bTypeVertical;
	/// <summary>
	/// These are the bounds for the selector's centre along its sliding axis, recomputed whenever a
	/// new texture is laid out.
	/// </summary>
	private float m_fRangeMin;
	private float m_fRangeMax;
	/// <summary>
	/// Local path of the photo whose upload is pending; while it is non-empty, Update polls its
	/// post state every frame.
	/// </summary>
	private string m_CurPath;
	/// <summary>
	/// True while a drag that began inside the selector is still held.
	/// </summary>
	private bool m_bClked;
	
	void Awake()
	{
		m_bTypeVertical = true;
		m_bClked = false;
		m_CurPath = null;
	}
		
	// Use this for initialization
	void Start () {
		m_TextureTarget.gameObject.SetActive(false);
		m_TextureSelect.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
		// Check Upload Photo
		if (!string.IsNullOrEmpty(m_CurPath))
		{
			// Clearing m_CurPath in both finished branches stops the polling; any other state just
			// waits for the next frame.
			enumUrlState state = CURLManager.GetInstance().GetPostState(m_CurPath);
			if (enumUrlState.enumUrlState_Success == state)
			{
				// Send Event to upload
				int suffixInd = m_CurPath.IndexOf('_');
				// The photo ID is the text after the first underscore, e.g. "abc_123" gives index
				// 3 and Substring(4, 3) = "123".
				string strPhotoIDInPath = m_CurPath.Substring(suffixInd+1, m_CurPath.Length - suffixInd - 1);
				long photoID = 0;
				CMiscHelp.ToLong(strPhotoIDInPath, ref photoID);
				CDataArray byteArray = new CDataArray();	
				byteArray.Push(1050);
			    byteArray.Push((long)photoID);
				
			    byteArray.Flush();
				// Move File
				string oldDir = "Photos/" + IHelp.GetMainRole().GetUserId().ToString();
				CWriteVar.CreateDirectory(oldDir);
				// The moved file keeps its relative name inside "Photos/<user id>/".
				CWriteVar.MoveFile(m_CurPath, oldDir + "/" + m_CurPath);
				CWriteVar.MoveFile(m_CurPath +"_s", oldDir + "/" + m_CurPath + "_s");
				m_CurPath = null;
				
				m_TextureTarget.mainTexture = null;
				m_TextureSelect.gameObject.SetActive(false);
				m_TextureTarget.gameObject.SetActive(false);
				
				m_ObjCardRoot.SendMessage("OnClkEdit",SendMessageOptions.DontRequireReceiver);
			}
			else if (enumUrlState.enumUrlState_Failed == state)
			{
				IHelp.GetLogManager().LogFile("Upload Failed!");
				// No retry is made, and the file stays where it was.
				m_CurPath = null;
			}
		}
		// Check Texture
		Texture2D texture = CPhotoManager.GetInstance().GetCurActivePhoto();
		if (null != texture)
		{
			// Layout runs only when the target was hidden or the texture changed, so the
			// selector's dragged position is not reset every frame.
			bool bRefresh = !m_TextureTarget.gameObject.activeSelf || (texture != m_TextureTarget.mainTexture);
			
			m_TextureSelect.gameObject.SetActive(true);
			m_TextureTarget.gameObject.SetActive(true);
			
			m_TextureTarget.mainTexture = texture;
			
			
			if (bRefresh)
			{
				Vector3 localScale = m_TextureTarget.transform.localScale;
				float vHRatio = (float)texture.width / (float)texture.height;
				m_bTypeVertical = (1.0f > vHRatio) ? true:false;
				// Fits the long side to 640 units: a 480x640 photo has ratio 0.75, so it is
				// vertical with scale 480x640; a square photo has ratio 1 and counts as
				// horizontal.
				localScale.x = m_bTypeVertical ? 640.0f * vHRatio : 640.0f;
				localScale.y = m_bTypeVertical ? 640.0f : 640.0f / vHRatio;
				
				float fSelectLength = Mathf.Min(localScale.x, localScale.y);
				
				// Vertical: the centre moves within ±(320 - half the selector), e.g. ±80 for a 480
				// selector. Horizontal: a 640x480 photo gives -240..-80, and a square one gives
				// -160..-160, so its selector cannot move.
				if (m_bTypeVertical)
				{
					m_fRangeMax = 320.0f - 0.5f * fSelectLength;
					m_fRangeMin = -m_fRangeMax;
				}
				else
				{
					m_fRangeMin = 0.5f * fSelectLength - 480.0f;
					m_fRangeMax = 640.0f - 0.5f * fSelectLength - 480.0f;
				}
					
				m_TextureTarget.transform.localScale = localScale;
				m_TextureSelect.transform.localScale = new Vector3(fSelectLength, fSelectLength, 1.0f);
				// -160 is the midpoint of the horizontal range and 0 that of the vertical one, so
				// the selector starts centred on the image.
				m_TextureSelect.transform.localPosition = new Vector3(-160.0f, 0.0f, -1.0f);
			}
			
			// Runs only while a texture is shown, so drags do nothing otherwise.
			CheckMouseMoveSelect();
		}
		else
		{
			m_TextureSelect.gameObject.SetActive(false);
			m_TextureTarget.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Converts the selector from the 960x640 virtual layout (origin at the centre, y up) to a
	/// screen rectangle measured from the top-left and scaled by the real screen size. For example,
	/// on 1920x1280 a 480 selector at (-160, 0) gives x=160, y=160 and size 960. A first click
	/// inside it starts a drag that follows the pointer until GetMousePosition returns -1.
	/// </summary>
	void CheckMouseMoveSelect()
	{
		if (!m_bClked)
		{
			Vector2 leftTop = Vector2.zero;
			leftTop.x = m_TextureSelect.transform.localPosition.x + 480f;
			leftTop.y = 320f - m_TextureSelect.transform.localPosition.y;
		
			
			float widthBasic = (float)Screen.width / 960f;
			float heightBasic = (float)Screen.height / 640f;
			Rect selectRect = new Rect();
			selectRect.x = widthBasic * (leftTop.x - 0.5f*m_TextureSelect.transform.localScale.x);
			selectRect.y = heightBasic * (leftTop.y - 0.5f*m_TextureSelect.transform.localScale.y);
			selectRect.width = widthBasic * m_TextureSelect.transform.localScale.x;
			selectRect.height = heightBasic * m_TextureSelect.transform.localScale.y;
			if (CInputHelp.IsRectAreaFirstClicked(selectRect))
			{
				m_bClked = true;
			}
		}
		else 
		{ 
			Vector2 mousePos = new Vector2();
			int mouseInd = CInputHelp.GetMousePosition(false, ref mousePos);
			if (-1 == mouseInd)
			{
				m_bClked = false;
			}
			else
			{
				Vector2 positioninNGUI = CInputHelp.ToNGUIPosition(mousePos);
				Vector3 newLocalPosition = m_TextureSelect.transform.localPosition;
				if (m_bTypeVertical)
				{
					// Only the long axis moves, clamped to the range set in Update and rounded to
					// whole units so the clip offsets are integral.
					newLocalPosition.y = Mathf.Round(Mathf.Clamp(positioninNGUI.y, m_fRangeMin, m_fRangeMax));
				}
				else
				{
					newLocalPosition.x = Mathf.Round(Mathf.Clamp(positioninNGUI.x, m_fRangeMin, m_fRangeMax));
				}
				m_TextureSelect.transform.localPosition = newLocalPosition;
			}
		}
	}

	/// <summary>
	/// Clip offsets are in the 640-unit display space, measured from the image's top or left edge.
	/// </summary>
	void OnClkOK()
	{
		Texture2D texture = CPhotoManager.GetInstance().GetCurActivePhoto();
		if (null == texture) return;
		
		Rect clipRect = new Rect();
		if (m_bTypeVertical)
		{
			clipRect.x = 0.0f;
			clipRect.width = 640.0f;
			// E.g. a selector at y=80 with height 480 gives 320 - 80 - 240 = 0, the top; at y=-80
			// it gives 160.
			clipRect.y = Mathf.Round(320.0f - m_TextureSelect.transform.localPosition.y - 0.5f * m_TextureSelect.transform.localScale.y);
			clipRect.height = 640.0f;
		}
		else
		{
			clipRect.y = 0.0f;
			clipRect.height = 640.0f;
			// E.g. a selector at x=-240 with width 480 gives -240 - 240 + 480 = 0, the left edge;
			// at -80 it gives 160.
			clipRect.x = Mathf.Round(m_TextureSelect.transform.localPosition.x - 0.5f * m_TextureSelect.transform.localScale.x+480.0f);
			clipRect.width = 640.0f;
		}
		string localPath = CPhotoManager.GetInstance().GetCurActivePhotoLocalPath();
		if(CMonoSnapLib.ClipPhoto(localPath,clipRect))
		{
			IHelp.GetLogManager().LogFile("Clip Success!");
			
			// Upload Photo Server
			m_CurPath = localPath;
			// Storing the path above hands the upload over to Update's polling.
			CURLManager.GetInstance().PushPostTask(localPath, ".jpg");
		}
		else
		{
			IHelp.GetLogManager().LogFile("Clip Failed!");
		}
		// The user guide advances whether or not the clip succeeded.
		this.GetComponent<UserGuideCheckStep>().OnContinueUserGuide();
	}
	
	void OnClkCancel()
	{
		// Back To CardRoot
		this.GetComponent<UserGuideCheckStep>().OnContinueUserGuide();
		// Clearing the active photo makes Update hide both textures on the next frame.
		string localPath = CPhotoManager.GetInstance().GetCurActivePhotoLocalPath();
		if (!string.IsNullOrEmpty(localPath))
		{
			CIOVar.DeleteFile(localPath);
			CPhotoManager.GetInstance().SetCurActivePhoto(null, string.Empty);
		}
		// Cannel
		m_ObjCardRoot.SendMessage("OnClkEdit",SendMessageOptions.DontRequireReceiver);
		return ;
	}

	void OnClkRechoose()
	{
		// Cannel
		string localPath = CPhotoManager.GetInstance().GetCurActivePhotoLocalPath();
		if (!string.IsNullOrEmpty(localPath))
		{
			CIOVar.DeleteFile(localPath);
			CPhotoManager.GetInstance().SetCurActivePhoto(null, string.Empty);
			m_TextureTarget.gameObject.SetActive(false);
			m_TextureSelect.gameObject.SetActive(false);
		}
		// Reopens whichever source was used last, camera or photo library; nothing opens if no
		// object named "uiCamera" with a CMonoSnapLib exists.
		bool bChooseCamera = CPhotoManager.GetInstance().IfCurChooseCamera();
		
		GameObject objCamera = GameObject.Find("uiCamera");
		CMonoSnapLib snapLib = ((null != objCamera) ? objCamera.GetComponent<CMonoSnapLib>() : null);
		if (null != snapLib)
		{
			if (bChooseCamera)
			{
				snapLib.SnapFromCamera(snapLib.GetDoneCallback(), snapLib.GetCancelCallback());
			}
			else
			{
				snapLib.SnapFromPhotoLib(snapLib.GetDoneCallback(), snapLib.GetCancelCallback());
			}
		}
		
	}	
}
