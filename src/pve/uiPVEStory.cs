/*
 * Shows one PVE story dialog line with an NPC head texture loaded by name; continuing removes the
 * dialog and asks the PVE manager for the next story step.
 */
using UnityEngine;

public class uiPVEStory : MonoBehaviour {
	
	public UITexture	m_uiHead;
	public UILabel m_uiDialog;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnContinue()
	{
		
		// Destroy takes effect at the end of the frame, so the next story step is still requested.
		GameObject.Destroy(this.gameObject);
		ZaldaDor.Logic.CPveManager.GetInstance().NextPveStory();
	}
	
	public void Init(string dialog,string headName)
	{
		m_uiDialog.text = dialog;
		m_uiHead.mainTexture = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().CreateResource("ui/pveStage/PVE_NPC/"+headName,false) as Texture2D;
	}
}
