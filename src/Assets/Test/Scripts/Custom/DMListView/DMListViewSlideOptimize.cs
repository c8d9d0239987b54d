/*
 * Tells a tap apart from a drag or a long press on a list area. Start builds a trigger collider
 * child that routes press and release back to this object. While pressed, Update tracks how far
 * the pointer moves along the chosen axis. On release, m_TriggerFunctionName is sent to
 * m_TriggerTarget only for a short press that stayed nearly still.
 */
using UnityEngine;

public class DMListViewSlideOptimize : MonoBehaviour 
{
	public enum SlideDirection
	{
		Vertical,
		Horizontal
	}

	[SerializeField]
	public GameObject		m_TriggerTarget;							// Target game object that receives the message
	[SerializeField]
	public string			m_TriggerFunctionName;						// The message function name to send to the target object 
	[SerializeField]
	public Vector3			m_ControllerPosition;
	[SerializeField]
	public Vector3			m_ColliderCenter;
	[SerializeField]
	public Vector3			m_ColliderSize;
	[SerializeField]
	public SlideDirection	m_Direction			= SlideDirection.Vertical;
	//按下超过这个时间则认为是长按，不触发单击
	private const float		m_MinimizeSlideTime = 1.0f;
	//滑动一定距离时认为用户已经是拖曳物体了，而不是想单击东西
	private const float		m_MinimizeSlideDistance = 30.0f;

	private	 GameObject		m_Controller;
	private	 bool			m_IsPressed;
	private	 float			m_PressPos;
	private	 float			m_PressTime;
	private	 float			m_SlideDistance;

	void Awake()
	{
		m_Controller = null;
		m_IsPressed = false;
		m_PressPos = 0.0f;
		m_PressTime = 0.0f;
		m_SlideDistance = 0.0f;
	}

	// Use this for initialization
	void Start () 
	{
		m_Controller = new GameObject();
		m_Controller.layer = LayerMask.NameToLayer("ui");
		m_Controller.name = "Controller";

		// The child must be parented before the messages below read its parent, which is what
		// makes this object the receiver of _OnPressProc and _OnReleaseProc.
		m_Controller.transform.parent = transform;
		m_Controller.transform.localPosition = m_ControllerPosition;
		m_Controller.transform.localRotation = Quaternion.identity;
		m_Controller.transform.localScale = Vector3.one;

		BoxCollider	c = m_Controller.AddComponent<BoxCollider>();
		c.isTrigger = true;
		c.center = m_ColliderCenter;
		c.size = m_ColliderSize;

		UIButtonMessage	m = m_Controller.AddComponent<UIButtonMessage>();
		m.trigger	= UIButtonMessage.Trigger.OnPress;
		m.target	= m_Controller.transform.parent.gameObject;
		m.functionName	= "_OnPressProc";

		m = m_Controller.AddComponent<UIButtonMessage>();
		m.trigger	= UIButtonMessage.Trigger.OnRelease;
		m.target	= m_Controller.transform.parent.gameObject;
		m.functionName	= "_OnReleaseProc";
	}

	// Update is called once per frame
	void Update () 
	{
		if (m_IsPressed)
		{
			float	fSlideV = m_Direction==SlideDirection.Vertical?
							  Input.mousePosition.y:Input.mousePosition.x;
			float	fDistance = Mathf.Abs(fSlideV - m_PressPos);
			// Keeps the largest distance seen since the press, not the final one, so moving away
			// and back still counts as a slide.
			m_SlideDistance = Mathf.Max( m_SlideDistance,fDistance );
		}
	}

	void _OnPressProc()
	{
		m_IsPressed	= true;
		m_PressPos = m_Direction==SlideDirection.Vertical?
						  Input.mousePosition.y:Input.mousePosition.x;
		// Press time and axis position are the baselines that Update and _OnReleaseProc measure
		// against; resetting m_SlideDistance here discards the previous gesture.
		m_PressTime = Time.timeSinceLevelLoad;
		m_SlideDistance = 0.0f;
	}

	void _OnReleaseProc()
	{
		m_IsPressed = false;

		float	fReleaseTime = Time.timeSinceLevelLoad;
		if (fReleaseTime - m_PressTime > m_MinimizeSlideTime)
		{//长按
			return;
		}

		// The threshold grows with the screen scale but never falls below 30 pixels; e.g. a scale
		// of 2 gives 60, so a press that drifted 45 pixels still counts as a tap.
		float	fScaleY = Mathf.Max(1.0f,ZaldaDor.Framework.Misc.CAppOSHelp.GetRealScaleY());
		if (m_SlideDistance > m_MinimizeSlideDistance * fScaleY)
		{//不是单击,而是滑动
			return;
		}

		if (null != m_TriggerTarget)
		{
			this.m_TriggerTarget.SendMessage(this.m_TriggerFunctionName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
