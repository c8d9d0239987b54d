/*
 * Holds one row of room cells, gives each cell the room index it should show, and resets the
 * cells.
 */
using UnityEngine;

public class uiRoomRow : MonoBehaviour
{
    public uiRoomCell[] m_uiRoomCells;

    int m_index;//行列表中的位置index

    void Awake()
    {

    }

	// Use this for initialization
	void Start ()
    {
	
	}

    void OnDisable()
    {
        
    }
    
    public void UpdateRoomCell()
    {
        for (int i = 0; i < m_uiRoomCells.Length; ++i)
        {
            m_uiRoomCells[i].Reset();
        }
    }

    public void Init(int rowIndex)
    {
        m_index = rowIndex;

        for (int i = 0; i < m_uiRoomCells.Length; ++i)
        {
            // Rows 0 and 3 give every cell index -1; any other row r starts at (r-1) times the
            // cell count, e.g. with four cells row 2 gets indices 4 to 7.
            if (m_index == 0 || m_index == 3)
            {
                m_uiRoomCells[i].SetIndex(-1);
            }
            else
            {
                m_uiRoomCells[i].SetIndex((rowIndex - 1) * m_uiRoomCells.Length + i);
            }

            m_uiRoomCells[i].Reset();
        }
    }
}
