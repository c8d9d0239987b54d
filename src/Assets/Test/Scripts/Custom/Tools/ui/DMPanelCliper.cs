/*
 * Once, at startup, rescales the panel's clip rectangle and this object's local position from a
 * 960x640 layout to the current screen size.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class DMPanelCliper : MonoBehaviour 
{
	public enum Allign
	{
		Both,		//Width,Height同时缩放。（游戏的比例和设备支持比一样）
		Min,		//比较小的短边和设备的适配，另外一条边自动平铺
	}

	public Allign	m_Allign = Allign.Min;

	// Use this for initialization
	void Start () 
	{
		float	fScaleX = GetLocalScaleX();
		float	fScaleY = GetLocalScaleY();

		UIPanel	panel = GetComponent<UIPanel>();
		if (null != panel)
		{
			Vector4	clip = panel.clipRange;
			clip.x *= fScaleX;
			clip.y *= fScaleY;

			clip.z *= fScaleX;
			clip.w *= fScaleY;
			panel.clipRange = clip;
		}

		Vector3	localPos = transform.localPosition;
		localPos.x *= fScaleX;
		localPos.y *= fScaleY;
		transform.localPosition = localPos;
	}

	float GetLocalScaleX()
	{
		float	fScaleX = Screen.width / 960.0f;
		// In Min mode both axes share the smaller ratio, which keeps proportions. For example, a
		// 1920x1080 screen gives ratios of 2.0 and 1.6875, so both axes use 1.6875, whereas Both
		// keeps 2.0 for X.
		if (Allign.Min == m_Allign)
		{
			float	fScaleY = Screen.height / 640.0f;
			return Mathf.Min(fScaleX,fScaleY);
		}
		return fScaleX;
	}

	float GetLocalScaleY()
	{
		float	fScaleY = Screen.height / 640.0f;
		if (Allign.Min == m_Allign)
		{
			float	fScaleX = Screen.width / 960.0f;
			return Mathf.Min(fScaleX,fScaleY);
		}
		return fScaleY;
	}
}
