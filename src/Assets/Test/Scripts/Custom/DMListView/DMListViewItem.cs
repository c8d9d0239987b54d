/*
 * Holds one list entry's state: an index, which stays -1 until SetIndex is called, and an active
 * flag that picks which of two lengths GetLength reports.
 */
using UnityEngine;

public class DMListViewItem : MonoBehaviour 
{
	private int		m_index				= 0;		// The index of the item
	private bool	m_bActive			= false;
	public	float	m_ActiveLength		= 100.0f;
	public	float	m_DisactiveLength	=  100.0f;

	void Awake()
	{
		m_bActive = false;
		m_index = -1;
	}

	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// fMin becomes the inactive length and fMax the active one; e.g. SetLength(80,120) followed by
	/// SetActive(true) makes GetLength return 120.
	/// </summary>
	public void	SetLength(float fMin,float fMax)
	{
		m_DisactiveLength = fMin;
		m_ActiveLength = fMax;
	}

	public float	GetLength()
	{
		return m_bActive?m_ActiveLength:m_DisactiveLength;
	}

	public bool IsActive()
	{
		return m_bActive;
	}

	public void SetActive(bool b)
	{
		m_bActive = b;
	}

	public void SetIndex(int nIndex)
	{
		m_index = nIndex;
	}

	public int GetIndex()
	{
		return m_index;
	}
}
