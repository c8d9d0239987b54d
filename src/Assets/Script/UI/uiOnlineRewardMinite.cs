/*
 * On Awake, writes each minute value followed by the localized Minite text into its label.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;

public class uiOnlineRewardMinite : MonoBehaviour
{
    public int[] m_Minite;
    public UILabel[] m_Labels;
    void Awake()
    {
        if (null != m_Labels && null != m_Minite)
        {
            // Pairs stop at the shorter array, so any extra labels keep their text.
            int uiMin = (m_Labels.Length > m_Minite.Length) ? m_Minite.Length : m_Labels.Length;
            for (int i = 0; i < uiMin; ++i)
            {
                m_Labels[i].text = m_Minite[i] + CTextHelp.GetInstance().GetText("Minite");
            }
        }
    }

    void Start () {
	
	}
	
	void Update () {
	
	}
}
