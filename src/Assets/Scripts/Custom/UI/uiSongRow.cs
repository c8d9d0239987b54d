using UnityEngine;

public class uiSongRow : MonoBehaviour 
{
    public uiSongCell[] m_uiCells;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetIndex(int index, int m_catalogue)
    {
        for (int i = 0; i < m_uiCells.Length; ++i)
        {
            // Row 2, cell 1 shows song 9. This assumes four cells per row.
            m_uiCells[i].SetIndex((index * 4) + i, m_catalogue);
        }
    }
}
