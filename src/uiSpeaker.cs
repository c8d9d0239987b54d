/*
 * Feeds queued speaker messages from CSpeaker into the speak box one at a time. Update finds the
 * box under CSpeaker's UI when needed and hides it while speaking is disabled. When m_IsNewSpeaker
 * is set and the queue has data, it pops the next message and clears the flag. A visible box first
 * slides up and is refilled by OnTimerCallback after a short timer, while a hidden box is shown
 * and filled at once. Either way, a MAX_SPEAKER_LIFE_TIME timer then calls OnTimerProc, which sets
 * the flag again so the next message can show.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;

public class uiSpeaker : MonoBehaviour
{
    public uiSpeakBox       m_speakBox;
    private bool            m_IsNewSpeaker;
    private Vector3         m_position;
    private stSpeaker       m_curData;

	void Awake()
    {
        // Clearing this here makes Update look the box up by path even when a reference was
        // assigned in the inspector.
        m_speakBox = null;
        m_IsNewSpeaker = true;
        m_curData = null;
    }

    void Update()
    {
        if (null == m_speakBox)
        {
            GameObject ui = CSpeaker.GetInstance().GetUI();
            Transform box = null != ui ? ui.transform.FindChild("Panel/anchorT/box") : null;
            if (null != box)
            {
                m_speakBox = box.GetComponent<uiSpeakBox>();
                m_position = m_speakBox.transform.localPosition;
            }
        }
        if (null == m_speakBox) return;

        if (!CSpeaker.GetInstance().IsEnable)
        {
            m_speakBox.gameObject.SetActive(false);
            return;
        }
        if (m_IsNewSpeaker)
        {
            if (!CSpeaker.GetInstance().IsEmpty)
            {
                if (m_speakBox.gameObject.activeInHierarchy)
                {
                    Vector3 pos = m_position;
                    pos.y += 74;

                    TweenPosition.Begin(m_speakBox.gameObject, 0.05f, pos);
                    m_curData = CSpeaker.GetInstance().PopSpeaker();
                    m_IsNewSpeaker = false;
                    CTimerManager.GetInstance().CreateTimer(0.06f, OnTimerCallback, 1);
                }
                else
                {
                    m_speakBox.transform.localPosition = m_position;
                    m_speakBox.gameObject.SetActive(true);
                    stSpeaker info = CSpeaker.GetInstance().PopSpeaker();
                    m_speakBox.SetData(info);
                    m_IsNewSpeaker = false;
                    CTimerManager.GetInstance().CreateTimer(Common.MAX_SPEAKER_LIFE_TIME, OnTimerProc, 1);
                }
            }
            else
            {
                m_speakBox.gameObject.SetActive(false);
            }
        }
    }

    void OnTimerProc()
    {
        m_IsNewSpeaker = true;
    }

    void OnTimerCallback()
    {
        if (null == m_curData)
        {
            m_IsNewSpeaker = true;
            return;
        }
        // The new message enters from 50 units below the rest position and tweens back up to it in
        // 0.07 s.
        Vector3 pos = m_position;
        pos.y -= 50;
        m_speakBox.transform.localPosition = pos;

        TweenPosition.Begin(m_speakBox.gameObject, 0.07f, m_position);
        m_speakBox.SetData(m_curData);
        CTimerManager.GetInstance().CreateTimer(Common.MAX_SPEAKER_LIFE_TIME, OnTimerProc, 1);
        m_curData = null;
    }
}
