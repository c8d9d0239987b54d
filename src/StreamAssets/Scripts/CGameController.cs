using UnityEngine;

// The lasting "GameController" object (made by CVersionWWW): runs a call-back after a delay
// (e.g. the confession window after the scene change); a new scene drops what is pending.
public class CGameController : MonoBehaviour
{
    private System.Action m_DelayCallBack;
    private float m_DelayTime;

    public void SetDelayCallBack(System.Action callBack, float delay)
    {
        m_DelayCallBack = callBack;
        m_DelayTime = delay;
    }

    public void OnChangeScene()
    {
        m_DelayCallBack = null;
    }

    void Update()
    {
        if (null == m_DelayCallBack)
        {
            return;
        }
        m_DelayTime -= Time.deltaTime;
        if (m_DelayTime <= 0f)
        {
            System.Action callBack = m_DelayCallBack;
            m_DelayCallBack = null;
            callBack();
        }
    }
}
