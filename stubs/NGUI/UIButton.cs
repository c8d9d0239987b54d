// Stand-in for NGUI's buttons: UIButton (enabled state through its collider), UIButtonScale (only switched
// on and off by the game), UIButtonMessage (on a touch, sends its functionName to its target or its own
// GameObject, as NGUI's does), UICheckbox and UICheckButton (keep isChecked; a click toggles it; UICheckButton
// then sends the new state to its eventReceiver's functionName, as NGUI's check box does).
using UnityEngine;

public class UIButton : MonoBehaviour
{
    bool mEnabled = true;

    // A button takes touches while its collider is on, as in NGUI.
    public bool isEnabled
    {
        get { Collider c = GetComponent<Collider>(); return c != null ? c.enabled : mEnabled; }
        set { mEnabled = value; Collider c = GetComponent<Collider>(); if (c != null) c.enabled = value; }
    }
}

public class UIButtonScale : MonoBehaviour { }

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnPress, OnRelease }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
    void OnPress(bool isPressed) { if (enabled && trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UICheckbox : MonoBehaviour
{
    public bool isChecked = true;
    void OnClick() { if (enabled) isChecked = !isChecked; }
}

public class UICheckButton : MonoBehaviour
{
    public bool isChecked;
    public GameObject eventReceiver;
    public string functionName;

    // as NGUI's check box: the new state goes to the receiver's function
    void OnClick()
    {
        if (!enabled) return;
        isChecked = !isChecked;
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, isChecked, SendMessageOptions.DontRequireReceiver);
    }
}
