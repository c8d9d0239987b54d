/*
 * Shows thumbnails of the card's target user. Slot i shows a texture only when both the photo
 * library and the user card hold more than i photos. The texture is looked up by the card's photo
 * ID at i, and a spinner stands in while it loads. The BoxColliders on each thumbnail's parent
 * stay off until OnOpen turns them on.
 */
using UnityEngine;
using ZaldaDor.Logic;

public class uiPhotoRoot : MonoBehaviour {
	
	public UITexture[ ] m_PhotoItems;
	/// <summary>
	/// Indexed in step with m_PhotoItems, so it needs at least as many entries.
	/// </summary>
	public UITexture[ ] m_PhotoWaits;
	
	// Flag
	private bool m_bEnableViewBigPhoto;
	
	// Use this for initialization
	void Awake(){
		m_bEnableViewBigPhoto = false;
	}
	
	void Start () {
		for (int i =0;i<m_PhotoItems.Length;i++)
		{
			m_PhotoItems[i].gameObject.SetActive(false);
			
			m_PhotoItems[i].transform.parent.GetComponent<BoxCollider>().enabled = m_bEnableViewBigPhoto;
			
		}
	}
	
	void OnOpen()
	{
		m_bEnableViewBigPhoto = true;
		for (int i =0;i<m_PhotoItems.Length;i++)
		{
			m_PhotoItems[i].transform.parent.GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		long targetID = logicCardManager.GetInstance().GetTargetUserID();
		CPlayerPhotoLib playerInfo = CPhotoManager.GetInstance().GetPlayerPhotoLib(targetID);
		int photoCnt = playerInfo.GetPhotoCount();
		float timeFull = Time.timeSinceLevelLoad;
		// Same spinner angle as the other photo views, one turn per second, computed once and
		// shared by all slots.
		float waitRoatate = 360.0f - 360.0f * (timeFull - Mathf.Floor(timeFull));
		Vector3 rotateVector =new Vector3(0.0f,0.0f,waitRoatate);
		CUserCardParams cardInfo = logicCardManager.GetInstance().GetUserCardInfo(targetID);
		for (int i =0;i<m_PhotoItems.Length;i++)
		{
			if ((photoCnt <= i)||(cardInfo.GetPhotoCount()<=i))
			{
				m_PhotoWaits[i].gameObject.SetActive(false);
				m_PhotoItems[i].gameObject.SetActive(false);
			}
			else
			{
				Texture2D texture = playerInfo.GetTextureByPhotoID(cardInfo.GetPhotoID(i), false);
				if (null != texture)
				{
					m_PhotoItems[i].mainTexture = texture;
					m_PhotoItems[i].gameObject.SetActive(true);
					m_PhotoWaits[i].gameObject.SetActive(false);
				}
				else
				{
					m_PhotoItems[i].gameObject.SetActive(false);
					m_PhotoWaits[i].gameObject.transform.localEulerAngles = rotateVector;
					m_PhotoWaits[i].gameObject.SetActive(true);
				}
			}
		}
	}
}
