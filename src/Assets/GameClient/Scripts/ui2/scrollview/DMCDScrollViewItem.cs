/*
 * Holds one view's active flag, logical index and total item count, and sends OnLogicIndexChanged
 * on its own GameObject so other components there can refresh.
 */
using UnityEngine;

public class DMCDScrollViewItem : MonoBehaviour
{
    public float MaxWidth = -0;
    public float MaxHeight = -0;

	private bool m_bActive = false;
    private int m_logicIndex;
    private int m_MaxCount;

	// Use this for initialization
	void Awake () {
		m_bActive = false;
        // With -100 as the start value, the first SetLogicIndex call with any other index sends
        // the change message.
        m_logicIndex = -100;
        m_MaxCount = 1000;
	}
	
	void Start () {
		
	}

    void Update () {
		
	}

    public bool IsActive()
    {
        return m_bActive;
    }

    public void SetActiveItem(bool b)
    {
        m_bActive = b;
    }

    public int GetLogicIndex() { return m_logicIndex; }
    public void SetLogicIndex(int index)
    {
        int old = m_logicIndex;
        m_logicIndex = index;
        if (index != old)
        {
            gameObject.SendMessage("OnLogicIndexChanged", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void SetMaxItemCount(int val)
    {
        m_MaxCount = val;
        // Sent even when the count is unchanged.
        gameObject.SendMessage("OnLogicIndexChanged", SendMessageOptions.DontRequireReceiver);
    }
    public int GetMaxItemCount() { return m_MaxCount; }


}
