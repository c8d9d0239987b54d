/*
 * A placeholder page with no data; enabling or disabling the component shows or hides the
 * inherited m_uiRoot.
 */
using UnityEngine;

public class uiWaitForMore : uiActivityPage
{

	// Use this for initialization
	void Start ()
    {	
	}
    void OnEnable()
    {
        if (null != m_uiRoot)
        {
            m_uiRoot.SetActive(true);
        }
    }
    void OnDisable()
    {
        if (null != m_uiRoot)
        {
            m_uiRoot.SetActive(false);
        }
    }
    protected override void OnInitialPage()
    {
    }

    protected override void OnReleasePage()
    {

    }
}
