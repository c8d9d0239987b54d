// Stand-in for NGUI's UITweener, TweenColor and TweenPosition: Begin adds (or reuses) the tween on a
// GameObject, which then moves its value from where it is to the target over its duration, frame by
// frame, and switches itself off at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    float mFactor;

    protected abstract void Sample(float factor);
    protected abstract void TakeStart();

    protected static T Prepare<T>(GameObject go) where T : UITweener
    {
        T tw = go.GetComponent<T>();
        if (tw == null) tw = go.AddComponent<T>();
        return tw;
    }

    protected void Play(float time)
    {
        TakeStart();
        duration = time;
        mFactor = 0f;
        enabled = true;
        if (time <= 0f) { Sample(1f); enabled = false; }
    }

    public void Update()
    {
        mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1f;
        Sample(mFactor);
        if (mFactor >= 1f) enabled = false;
    }
}

// Tweens the colour of the widget on its GameObject.
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    UIWidget Widget { get { return GetComponent<UIWidget>(); } }
    protected override void TakeStart() { UIWidget w = Widget; if (w != null) from = w.color; }
    protected override void Sample(float f) { UIWidget w = Widget; if (w != null) w.color = Color.Lerp(from, to, f); }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tw = Prepare<TweenColor>(go);
        tw.to = color;
        tw.Play(duration);
        return tw;
    }
}

// Tweens the local position of its GameObject.
public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void TakeStart() { from = transform.localPosition; }
    protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tw = Prepare<TweenPosition>(go);
        tw.to = pos;
        tw.Play(duration);
        return tw;
    }
}
