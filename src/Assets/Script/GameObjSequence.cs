/*
 * Shows the objects in arrayGameObj one at a time, each for its matching arrayTime seconds, then
 * messages endTarget when the list runs out. A negative m_timeLabor marks the sequence as idle,
 * and PlayNext activates the current object and advances the index.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Framework.Misc;

public class GameObjSequence : MonoBehaviour
{
    public GameObject[] arrayGameObj;
    public float[] arrayTime;
    public GameObject endTarget;
    public string endTargetFuncName;
    private float m_timeLabor;
    private int m_activeIndex;

    // Use this for initialization
    private void Start()
    {
        m_timeLabor = -1.0f;
        m_activeIndex = 0;
        // Null or mismatched arrays never start, and m_timeLabor stays at -1 so Update does
        // nothing.
        if (null != arrayGameObj && null != arrayTime && arrayGameObj.Length == arrayTime.Length)
        {
            PlayNext();
        }
    }

    //Update
    private void Update()
    {
        if (-0.5f > m_timeLabor) return;
        m_timeLabor -= Time.deltaTime;
        if (0.0f > m_timeLabor)
        {
            PlayNext();
        }
    }

    private void PlayNext()
    {
        if (arrayGameObj.Length <= m_activeIndex)
        {
            m_timeLabor = -1.0f;
            // 发送Message
            if (null != endTarget)
            {
                endTarget.SendMessage(endTargetFuncName, SendMessageOptions.DontRequireReceiver);
            }
            return;
        }

        // Negative durations clamp to 0, so that object gives way after the next frame's tick.
        m_timeLabor = Mathf.Max(0.0f, arrayTime[m_activeIndex]);

        for (int i = 0; i < arrayGameObj.Length; ++i)
        {
            CMiscHelp.SetActive(arrayGameObj[i], i == m_activeIndex);
        }

        ++m_activeIndex;
    }

}
