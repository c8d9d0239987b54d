/*
 * Moves m_Anchor between two local positions to show progress; m_Anchor must be assigned.
 */
using UnityEngine;

public class DMProcessBar : MonoBehaviour 
{
	public	Transform	m_Anchor;

	public	Vector3		m_localPosStart;
	public	Vector3		m_localPosEnd;

	public void SetStep(float fStep)
	{
		float	fS = Mathf.Clamp(fStep,0.0f,1.0f);
		// The step is clamped to 0..1 and the result rounded to whole units; e.g. 0.333 between 0
		// and 100 gives 33.
		Vector3	p = Vector3.Lerp(m_localPosStart,m_localPosEnd,fS);
		p.x = Mathf.Round(p.x);
		p.y = Mathf.Round(p.y);
		p.z = Mathf.Round(p.z);
		m_Anchor.localPosition = p;
	}
}
