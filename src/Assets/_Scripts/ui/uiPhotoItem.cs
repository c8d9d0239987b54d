/*
 * One slot of the player's own photo grid. Its index comes from the sixth character of the
 * GameObject name, so names need at least six characters and indexes are single digits. Each frame
 * the slot shows an add button when the player has no photo at its index. Otherwise it shows the
 * small texture or, while that loads, a spinning wait icon.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor;

public class uiPhotoItem : MonoBehaviour {
	
	public GameObject m_Btn;
	public GameObject m_ShowBtn;
	public UITexture m_Texture;
	public GameObject m_WndWait;
	
	private int m_MyIndes;
	
	// Use this for initialization
	void Start () {
		
		CMiscHelp.ToInt(gameObject.name.ToCharArray()[5].ToString(), ref m_MyIndes);
		m_Texture.gameObject.SetActive(false);
		m_WndWait.SetActive(false);
		m_Btn.SetActive(false);
		m_ShowBtn.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
		CPlayerPhotoLib photoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(IHelp.GetMainRole().GetUserId());
		if (photoLib == null) return;
		if (photoLib.GetPhotoCount() <= m_MyIndes)
		{
			m_Texture.gameObject.SetActive(false);
			m_WndWait.SetActive(false);
			m_Btn.SetActive(true);
			m_ShowBtn.SetActive(false);
		}
		else
		{
			m_Btn.SetActive(false);
			m_ShowBtn.SetActive(true);
			Texture2D texture = photoLib.GetTexture(m_MyIndes, false);
			if (null != texture)
			{
				if (texture != m_Texture.mainTexture)
				{
					m_Texture.mainTexture = texture;
				}
				m_WndWait.SetActive(false);
				m_Texture.gameObject.SetActive(true);
			}
			else
			{
				float timeFull = Time.timeSinceLevelLoad;
				// One full turn per second: the angle falls from 360 to 0 as the fractional part
				// of the time rises, e.g. 2.25 s gives 270.
				float waitRoatate = 360.0f - 360.0f * (timeFull - Mathf.Floor(timeFull));
				m_WndWait.transform.localEulerAngles = new Vector3(0.0f,0.0f, waitRoatate);
				m_WndWait.SetActive(true);
				m_Texture.gameObject.SetActive(false);
			}
		}
	}
}
