using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A value that moves from `from` to `to` over `duration` seconds after `delay`, stepped each frame
/// on Time.deltaTime while the component is enabled (enabled = false pauses it, true plays on).
/// Once stops (disabling itself) at the end, Loop starts over, PingPong goes back and forth.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    public float delay = 0f;

    private float elapsed;
    private bool forward = true;

    protected abstract void Sample(float factor);

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = elapsed - delay;
        if (t < 0)
            return;
        float f = duration > 0 ? t / duration : 1;
        if (style == Style.Loop)
            f %= 1;
        else if (style == Style.PingPong)
            f = 1 - Math.Abs(f % 2 - 1);
        else if (f >= 1)
        {
            f = 1;
            enabled = false;
        }
        Sample(forward ? f : 1 - f);
    }

    /// <summary>
    /// Back to the start of the current direction, to play again from there.
    /// </summary>
    public void ResetToBeginning()
    {
        elapsed = 0;
        Sample(forward ? 0 : 1);
    }

    /// <summary>
    /// From the start of the given direction (true: from -> to), playing.
    /// </summary>
    public void RePlay(bool forward)
    {
        this.forward = forward;
        ResetToBeginning();
        enabled = true;
    }

    public void PlayReverse()
    {
        RePlay(false);
    }
}

/// <summary>
/// The alpha of the Graphic on its object; onUpdate hears each value.
/// </summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    public Action<float> onUpdate;

    protected override void Sample(float factor)
    {
        float a = Mathf.Lerp(from, to, factor);
        Graphic g = GetComponent<Graphic>();
        if (g != null)
            g.color = new Color(g.color.r, g.color.g, g.color.b, a);
        if (onUpdate != null)
            onUpdate(a);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}

/// <summary>
/// Euler angles.
/// </summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float factor)
    {
        transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
    }
}
