/*
 * Runs a countdown coroutine on a given MonoBehaviour, passing the remaining seconds, measured in
 * real time since startup, to a callback once per interval.
 */
using System.Collections;
using UnityEngine;

public class CountDownHelper
{
    /// <summary>
    /// With time 3 and duration 1, the callback sees about 3, 2, 1, then a value at or below zero.
    /// The loop then exits and the final call repeats that last value.
    /// </summary>
    public static IEnumerator CountDownCoroutine(float time, float duration, System.Action<float> callback)
    {
        float timeStart = Time.realtimeSinceStartup;
        float timeLast_F = time;
        while (timeLast_F > 0)
        {
            timeLast_F = time - Time.realtimeSinceStartup + timeStart;
            callback(timeLast_F);
            yield return new WaitForSeconds(duration);
        }
        callback(timeLast_F);
    }

    /// <summary>
    /// Returns null and starts nothing if the target or callback is null or either time is not
    /// positive.
    /// </summary>
    public static Coroutine StartCountDown(MonoBehaviour target, float time, float duration, System.Action<float> callback)
    {
        if (target == null || callback == null || time <= 0 || duration <= 0)
        {
            return null;
        }
        return target.StartCoroutine(CountDownCoroutine(time, duration, callback));
    }
}
