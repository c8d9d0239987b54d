/*
 * Gives each cell of a calendar row its day index: the row index times the cell count, plus the
 * cell's place.
 */
using UnityEngine;

// A row of the sign-in calendar: five days.
public class uiSignInGroup : MonoBehaviour
{
    public uiSignInItem[] m_Items;

    public void SetIndex(int index)
    {
        for (int i = 0; i < m_Items.Length; i++)
        {
            // Row 2 of five cells gets 10 to 14.
            m_Items[i].SetIndex(index * m_Items.Length + i);
        }
    }

    public uiSignInItem GetItem(int index)
    {
        return (0 <= index && index < m_Items.Length) ? m_Items[index] : null;
    }
}
