/*
 * On Awake, fills each dialogue label with localized text keyed by marriage_dialogue_ plus the
 * matching ID string.
 */
using ZaldaDor.Framework.Misc;
using UnityEngine;

public class uiInitMarrayTalk : MonoBehaviour
{
    public string[] m_TalkLabelID;
    public UILabel[] m_TalkLabel;

    void Awake()
    {
        if (null != m_TalkLabel && null != m_TalkLabelID)
        {
            // Only as many pairs as the shorter array holds are filled.
            int uiMin = (m_TalkLabel.Length > m_TalkLabelID.Length) ? m_TalkLabelID.Length : m_TalkLabel.Length;
            for (int i = 0; i < uiMin; ++i)
            {
                m_TalkLabel[i].text = CTextHelp.GetInstance().GetText("marriage_dialogue_" + m_TalkLabelID[i]);
            }
        }
    }

}
