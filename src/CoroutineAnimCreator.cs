/*
 * Coroutine factories for simple tweens of position, rotation, colour and a DigitSprite number,
 * plus a delayed action. The tweens measure time with realtimeSinceStartup or unscaledDeltaTime,
 * so they keep running while Time.timeScale is 0, map progress through an optional curve that
 * defaults to linear 0 to 1, and end by setting the exact target.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

class CoroutineAnimCreator
{
    public static IEnumerator PositionToTarget(Transform obj, float duration, Vector3 to, AnimationCurve curve = null, Action callBack = null)
    {
        // Being an iterator, the body runs on the first MoveNext, so the start time and position
        // are taken then, not when the method is called.
        float timeStart = Time.realtimeSinceStartup;
        Vector3 from = obj.localPosition;
        Vector3 dis = to - from;

        if (curve == null)
        {
            curve = new AnimationCurve();
            curve.AddKey(0, 0);
            curve.AddKey(1, 1);
        }

        // The callback sits in finally so it still runs if the loop throws.
        try
        {
            // Each frame applies the progress measured before the yield, so the value trails real
            // time by one frame until the final assignment snaps to the target; a zero duration
            // makes progress NaN or infinite, the loop is skipped and the object jumps straight to
            // the target.
            float progress = (Time.realtimeSinceStartup - timeStart) / duration;
            while (progress < 1)
            {
                yield return null;

                float curveValue = curve.Evaluate(progress);
                obj.localPosition = from + dis * curveValue;
                progress = (Time.realtimeSinceStartup - timeStart) / duration;
            }

            obj.localPosition = to;
        }
        finally
        {
            if(callBack != null)
            {
                callBack();
            }
        }
    }

    public static IEnumerator RotationToTarget(Transform obj, float duration, Vector3 to, AnimationCurve curve = null, Action callBack = null) 
    {
        float timeStart = Time.realtimeSinceStartup;
        Quaternion fromRot = obj.localRotation;
        // The target is given as Euler angles; intermediate frames use Quaternion.Lerp between the
        // start and target rotations.
        Quaternion toRot = Quaternion.Euler(to);

        if (curve == null)
        {
            curve = new AnimationCurve();
            curve.AddKey(0, 0);
            curve.AddKey(1, 1);
        }

        float progress = (Time.realtimeSinceStartup - timeStart) / duration;
        while (progress < 1)
        {
            yield return null;
            
            obj.localRotation = Quaternion.Lerp(fromRot, toRot, curve.Evaluate(progress));
            progress = (Time.realtimeSinceStartup - timeStart) / duration;
        }

        obj.localRotation = toRot;
        if (callBack != null)
        {
            callBack();
        }
    }
    
    public static IEnumerator ColorToTarget(Graphic obj, float duration, Color to, AnimationCurve curve = null, Action callBack = null)
    {
        float timeStart = Time.realtimeSinceStartup;
        Color from = obj.color;
        // All four channels, alpha included, move by the same curve value.
        Color dis = to - from;

        if (curve == null)
        {
            curve = new AnimationCurve();
            curve.AddKey(0, 0);
            curve.AddKey(1, 1);
        }

        float progress = (Time.realtimeSinceStartup - timeStart) / duration;
        while (progress < 1)
        {
            yield return null;

            float curveValue = curve.Evaluate(progress);
            obj.color = from + dis * curveValue;
            progress = (Time.realtimeSinceStartup - timeStart) / duration;
        }

        obj.color = to;
        if(callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// Unlike PositionToTarget, the start point is passed in and no callback is taken.
    /// </summary>
    public static IEnumerator Move(Transform obj, float duration, Vector3 from, Vector3 to, AnimationCurve curve = null)
    {
        float timeStart = Time.realtimeSinceStartup;
        Vector3 dis = to - from;

        if (curve == null)
        {
            curve = new AnimationCurve();
            curve.AddKey(0, 0);
            curve.AddKey(1, 1);
        }

        float progress = (Time.realtimeSinceStartup - timeStart) / duration;
        while (progress < 1)
        {
            yield return null;

            float curveValue = curve.Evaluate(progress);
            obj.localPosition = from + dis * curveValue;
            progress = (Time.realtimeSinceStartup - timeStart) / duration;
        }

        obj.localPosition = to;
    }
    
    public static IEnumerator DelayAction(float delay, Action action)
    {
        // WaitForSeconds uses scaled time, unlike the tweens here, so this delay stalls while
        // timeScale is 0.
        yield return new WaitForSeconds(delay);
        action();
    }

    public static IEnumerator DigitSpriteNumScroll(DigitSprite text, long from, long to, float duration, AnimationCurve curve = null)
    {
        if(curve == null)
        {
            curve = new AnimationCurve();
            curve.AddKey(0, 0);
            curve.AddKey(1, 1);
        }

        float elapsedTime = 0.0f;
        // Elapsed time is advanced before evaluation; going from 100 to 200 at curve value 0.5
        // shows 150, and the long cast truncates fractional steps toward zero.
        while (elapsedTime < duration)
        {
            elapsedTime += Time.unscaledDeltaTime;
            float curveValue = curve.Evaluate(elapsedTime / duration);

            text.Value = from + (long)((to - from) * curveValue);

            yield return null;
        }

        text.Value = to;
    }
}
