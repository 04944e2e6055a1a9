// Stand-in for NGUI: the AnimationOrTween enums and ActiveAnimation, which plays a clip of a
// Unity Animation component by name (the HUD's character-switch animations).
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }

    public enum EnableCondition { DoNothing = 0, EnableThenPlay, IgnoreDisabledState }

    public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}

/// <summary>
/// Plays a named clip forward on an Animation. Only what the scripts use is stood in: the forward
/// direction and DoNotDisable; an inactive object is played only with EnableThenPlay (it is
/// activated first), as NGUI does. A missing Animation (null) is skipped and null returned.
/// </summary>
public class ActiveAnimation : MonoBehaviour
{
    public Animation target;
    public string clipName;

    public static ActiveAnimation Play(Animation anim, string clipName, AnimationOrTween.Direction playDirection,
        AnimationOrTween.EnableCondition enableBeforePlay, AnimationOrTween.DisableCondition disableCondition)
    {
        if (anim == null)
            return null;
        if (playDirection == AnimationOrTween.Direction.Reverse
            || disableCondition != AnimationOrTween.DisableCondition.DoNotDisable)
            throw new System.NotSupportedException("ActiveAnimation stand-in: only forward play without disabling");
        if (!anim.gameObject.activeInHierarchy)
        {
            if (enableBeforePlay != AnimationOrTween.EnableCondition.EnableThenPlay)
                return null;
            anim.gameObject.SetActive(true);
        }
        ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
        if (aa == null)
            aa = anim.gameObject.AddComponent<ActiveAnimation>();
        aa.target = anim;
        aa.clipName = clipName;
        if (string.IsNullOrEmpty(clipName))
            anim.Play();
        else
            anim.Play(clipName);
        return aa;
    }
}
