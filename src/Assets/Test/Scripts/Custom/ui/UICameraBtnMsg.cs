/*
 * Forwards the chosen button event as a message carrying the sender. It goes to the UI camera's
 * object, or to this object when no UI camera is found.
 */
using UnityEngine;

/// <summary>
/// Attach this script to a UI button to forward its OnClick(), OnPress() and hover events as messages to the UI camera's game object.
/// </summary>

public class UICameraBtnMsg : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public string functionName;
	public Trigger trigger;
	public bool includeChildren = false;

	bool mStarted = false;
	bool mHighlighted = false;

	void Start()
	{
		mStarted = true;
	}

	void OnEnable()
	{
		// Re-checks hover on re-enable only if the object was highlighted before, so a pointer
		// that left while it was disabled still fires OnMouseOut.
		if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject));
	}

	void OnHover(bool isOver)
	{
		if (enabled)
		{
			// && binds tighter than ||, so this fires on entering for OnMouseOver and on leaving
			// for OnMouseOut.
			if (isOver && trigger == Trigger.OnMouseOver ||
				!isOver && trigger == Trigger.OnMouseOut) Send();
			mHighlighted = isOver;
		}
	}

	void OnPress(bool isPressed)
	{
		if (enabled)
		{
			if (isPressed && trigger == Trigger.OnPress ||
				!isPressed && trigger == Trigger.OnRelease) Send();
		}
	}

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
			return;
		Camera uiCamera = ZaldaDor.IHelp.GetUICamera();
		GameObject go = (null != uiCamera)?uiCamera.gameObject:gameObject;

		if (includeChildren)
		{
			// GetComponentsInChildren includes the object itself, so the root also receives the
			// message.
			Transform[] transforms = go.GetComponentsInChildren<Transform>();
			for (int i = 0, imax = transforms.Length; i < imax; ++i)
			{
				Transform t = transforms[i];
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
