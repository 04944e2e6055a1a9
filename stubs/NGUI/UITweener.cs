// Stand-in for NGUI: UITweener and the tweens the scripts start (TweenAlpha, TweenScale,
// TweenPosition, TweenColor). They animate linearly in Update on unscaled time (deltas of
// Time.realtimeSinceStartup), so menu and HUD fades still run while Time.timeScale is 0.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public delegate void OnFinished(UITweener tween);

    public Style style = Style.Once;
    public float duration = 1f;
    /// <summary>Seconds waited after (re)starting before the tween moves.</summary>
    public float delay;
    /// <summary>Called when a Once tween reaches its end.</summary>
    public OnFinished onFinished;

    float mFactor;
    int mDirection = 1;
    bool mStarted;
    float mDelayLeft;
    int mLastFrame = -10;
    float mLastTime;

    /// <summary>0 at from, 1 at to.</summary>
    public float tweenFactor { get { return mFactor; } }

    /// <summary>Gets or adds the tween T on go and restarts it forward from 0 as a Once tween.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
            comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mDirection = 1;
        comp.style = Style.Once;
        comp.onFinished = null;
        comp.enabled = true;
        return comp;
    }

    /// <summary>Ends a Begin: a tween without duration jumps to its end at once.</summary>
    protected static T Started<T>(T comp) where T : UITweener
    {
        if (comp.duration <= 0f)
        {
            comp.Sample(1f);
            comp.enabled = false;
        }
        return comp;
    }

    /// <summary>Plays on from where the tween stands, toward to (forward) or from (backward).</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1 : -1;
        enabled = true;
        Update();
    }

    /// <summary>Back to the start of the current direction, waiting its delay again.</summary>
    public void Reset()
    {
        mStarted = false;
        mFactor = mDirection < 0 ? 1f : 0f;
        Sample(mFactor);
    }

    float RealDelta()
    {
        float now = Time.realtimeSinceStartup;
        int frame = Time.frameCount;
        // A tween that did not run last frame (just started, or its object was inactive) starts
        // counting now instead of jumping over the time it was away.
        float delta = (frame == mLastFrame || frame == mLastFrame + 1) ? now - mLastTime : 0f;
        mLastFrame = frame;
        mLastTime = now;
        return delta;
    }

    public virtual void Update()
    {
        float delta = RealDelta();
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f)
                return;
            delta = -mDelayLeft;
        }

        mFactor += (duration > 0f ? delta / duration : 1000f) * mDirection;

        if (style == Style.Loop)
        {
            if (mFactor > 1f)
                mFactor -= Mathf.Floor(mFactor);
            else if (mFactor < 0f)
                mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mDirection = -mDirection;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mDirection = -mDirection;
            }
        }

        if (style == Style.Once && (duration <= 0f || mFactor >= 1f || mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor);
            if ((mFactor == 1f && mDirection > 0) || (mFactor == 0f && mDirection < 0))
            {
                enabled = false;
                if (onFinished != null)
                    onFinished(this);
            }
        }
        else
        {
            Sample(mFactor);
        }
    }

    /// <summary>Applies the value at factor (0..1) to the target.</summary>
    protected abstract void Sample(float factor);
}

/// <summary>Fades the UIPanel on its object or else the first UIWidget on it or below it.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float alpha
    {
        get
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (panel != null)
                return panel.alpha;
            UIWidget widget = GetComponentInChildren<UIWidget>();
            return widget != null ? widget.alpha : 0f;
        }
        set
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.alpha = value;
                return;
            }
            UIWidget widget = GetComponentInChildren<UIWidget>();
            if (widget != null)
                widget.alpha = value;
        }
    }

    protected override void Sample(float factor) { alpha = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        return Started(comp);
    }
}

/// <summary>Scales transform.localScale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = go.transform.localScale;
        comp.to = scale;
        return Started(comp);
    }
}

/// <summary>Moves transform.localPosition.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        return Started(comp);
    }
}

/// <summary>Tints the UIWidget on its object.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void Sample(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.color = Color.Lerp(from, to, factor);
    }
}
