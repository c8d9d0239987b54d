/*
 * Shows one queued gift result message and then destroys itself. Init takes the first entry from
 * CGiftManager, shows its label, schedules destruction after its aniTime, and removes the entry
 * from the queue.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Misc;


public class uiGiftCheck : MonoBehaviour {
    public UILabel m_ShowLabel = null;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void Init()
    {
        CGiftResultInfo info = CGiftManager.GetInstance().GetAnimateFirst();
        m_ShowLabel.text = info.ShowLabel;
        // Stopping before pushing leaves at most one pending timer if Init is called again.
        ZaldaDor.IHelp.GetEventManager().StopEvent(OnGetAnimEnd);
        ZaldaDor.IHelp.GetEventManager().PushOnce(info.aniTime, OnGetAnimEnd);
        CGiftManager.GetInstance().RemoveAnimateList(info);
    }

    void OnGetAnimEnd(bool firstCall, float fTimeDelta, int userData)
    {
        GameObject.Destroy(gameObject);
    }

    void OnShowNext()
    {
        GameObject.Destroy(gameObject);
    }
    void OnDestroy()
    {
        // Runs whether the timer or OnShowNext destroyed the object; it cancels any pending timer
        // and clears CGiftManager.isShow.
        ZaldaDor.IHelp.GetEventManager().StopEvent(OnGetAnimEnd);
        CGiftManager.isShow = false;
    }
}
