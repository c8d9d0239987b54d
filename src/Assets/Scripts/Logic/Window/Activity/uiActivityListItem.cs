/*
 * A selectable entry in the activity list: InitItem stores the entry's index and selection
 * callback and sets its name and background, while the private active and inactive handlers
 * restyle the label and background, and only the active handler reports the stored index to the
 * callback.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

public class uiActivityListItem : MonoBehaviour 
{
    public delegate void OnSelectedCallback(int index);

    public GameObject m_bgActive;
    public GameObject m_bgDisactive;
    public UILabel m_Description;

    private int m_curIndex;
    private OnSelectedCallback m_selectedCallback;
    private Color m_ColorActive = new Color(0.232f, 0.163f, 0f, 1f);
    private Color m_ColorDisactive = new Color(1f, 1f, 0f, 1f);

	// Use this for initialization
	void Awake() 
	{
        // Reset here so that activating before InitItem reports nothing.
        m_curIndex = -1;
        m_selectedCallback = null;
	}

    // Update is called once per frame
	void Update() 
	{

    }
	
    public void InitItem(int index, string activityName, bool bActive, OnSelectedCallback listener) 
    {
        m_curIndex = index;
        m_selectedCallback = listener;
        m_bgActive.SetActive(bActive);
        m_bgDisactive.SetActive(!bActive);
        m_Description.text = activityName;
    }

    /// <summary>
    /// Active look: dark label with no outline at scale 19, then the listener is told which index
    /// was selected.
    /// </summary>
    private void OnActive() 
    {
        m_bgDisactive.SetActive(false);
        m_bgActive.SetActive(true);
		
        m_Description.effectStyle = UILabel.Effect.None;
        m_Description.color = m_ColorActive;
        CMiscHelp.SetObjectScale(m_Description.gameObject, 19, 19);

        if (null != m_selectedCallback) {
            m_selectedCallback(m_curIndex);
        }
    }

    /// <summary>
    /// Inactive look: yellow outlined label at scale 16; no callback fires.
    /// </summary>
    private void OnDisactive() 
    {
        m_bgActive.SetActive(false);
        m_bgDisactive.SetActive(true);

        m_Description.effectStyle = UILabel.Effect.Outline;
        m_Description.effectDistance = new Vector2(0f, 0.5f);
        m_Description.color = m_ColorDisactive;
        CMiscHelp.SetObjectScale(m_Description.gameObject, 16, 16);
    }	
}
