/*
 * Drags m_ScrollWnd along one axis while the pointer is inside this panel's clip area. Start
 * scales the clip range once by the smaller real screen scale. Each LateUpdate builds the clip
 * rectangle in screen coordinates. It records an anchor when CheckMouseContains reports a nonzero
 * event, and otherwise moves the window by the pointer's offset from that anchor, within the
 * limits.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class DMScrollWnd : MonoBehaviour 
{
	public enum enumScrollType
	{
		enumScroll_Vertical,
		enumScroll_Horizontal,
	}
	public enumScrollType m_ScrollType;

	public GameObject	m_ScrollWnd;
	public float		m_fMin;
	public float		m_fMax = 200;
	private float		m_clkLabor;
	private float		m_fWndPos;

	private UIPanel m_UIPanel;

	void Awake()
	{
		m_clkLabor = 0;
	}

	// Use this for initialization
	void Start () 
	{
		m_UIPanel = GetComponent<UIPanel>();

		float	x = Mathf.Min(ZaldaDor.Framework.Misc.CAppOSHelp.GetRealScaleX(),ZaldaDor.Framework.Misc.CAppOSHelp.GetRealScaleY());
		float	fScaleX = x;
		float	fScaleY = x;

		Vector4	r = m_UIPanel.clipRange;
		r.x *= fScaleX;
		r.y *= fScaleY;
		r.z *= fScaleX;
		r.w *= fScaleY;
		m_UIPanel.clipRange = r;
	}

	void ResetScroll()
	{
		Vector3 p = m_ScrollWnd.transform.localPosition;
		// Puts the window at its lower limit on the scroll axis, scaled by its local scale in the
		// same way as LateUpdate.
		if (enumScrollType.enumScroll_Vertical == m_ScrollType)
		{
			p.y = m_fMin * m_ScrollWnd.transform.localScale.y;
		}
		else 
		{
			p.x = m_fMin * m_ScrollWnd.transform.localScale.x;
		}
		m_ScrollWnd.transform.localPosition = p;
	}

	// Update is called once per frame
	void LateUpdate () 
	{
		if (null != UICamera.hoveredObject)
		{
			bool	bNeedCheck = false;
			Transform	d = UICamera.hoveredObject.transform;
			// Walks up from the hovered object. Reaching null means the hover is outside this
			// panel, and the frame is skipped; having no hovered object at all lets the drag
			// continue.
			while(null != d)
			{
				if (d == transform)
				{
					bNeedCheck = false;
					break;
				}
				d = d.parent;

			}

			if (null == d)
			{
				bNeedCheck = true;
			}

			if (bNeedCheck)
			{
				return;
			}
		}

		Vector3	localPos = ZaldaDor.Framework.Misc.CMiscHelp.GetLocalPositionReal(m_UIPanel.transform);
		Rect	r = new Rect();
		r.width = m_UIPanel.clipRange.z;
		r.height = m_UIPanel.clipRange.w;
		// The clip offset is added on X but subtracted on Y, turning the panel's upward Y into a
		// downward screen Y measured around the screen centre.
		r.center = new Vector2((0.5f * Screen.width + localPos.x) + m_UIPanel.clipRange.x,
			(0.5f * Screen.height - localPos.y) - m_UIPanel.clipRange.y);

		Vector2	mousePos = Vector2.zero;
		int		eventID = 0;
		if  (!ZaldaDor.Framework.Misc.CInputHelp.CheckMouseContains(r,ref mousePos,ref eventID))
		{
			return ;
		}

		if (0 != eventID)
		{
			m_clkLabor = enumScrollType.enumScroll_Vertical == m_ScrollType?mousePos.y:mousePos.x;
			m_fWndPos = enumScrollType.enumScroll_Vertical == m_ScrollType?
				      m_ScrollWnd.transform.localPosition.y:
					  m_ScrollWnd.transform.localPosition.x;
			return ;
		}

		float	nDy = enumScrollType.enumScroll_Vertical == m_ScrollType?mousePos.y:mousePos.x;
		float	fTempDy = nDy - m_clkLabor;

		Vector3 p = m_ScrollWnd.transform.localPosition;

		if (enumScrollType.enumScroll_Vertical == m_ScrollType)
		{
			float	fMin = m_fMin * m_ScrollWnd.transform.localScale.y;
			float	fMax = m_fMax * m_ScrollWnd.transform.localScale.y;
			// Vertical subtracts the offset and horizontal adds it. For example, anchor 300,
			// pointer 340 and start position 50 give 10, which is then clamped to m_fMin..m_fMax
			// times the local scale (0..200 at scale 1).
			p.y = Mathf.Clamp( Mathf.Round(m_fWndPos - fTempDy),fMin,fMax);
		}
		else 
		{
			float	fMin = m_fMin * m_ScrollWnd.transform.localScale.x;
			float	fMax = m_fMax * m_ScrollWnd.transform.localScale.x;
			p.x = Mathf.Clamp( Mathf.Round(m_fWndPos + fTempDy),fMin,fMax);
		}

		m_ScrollWnd.transform.localPosition = p;
	}
}
