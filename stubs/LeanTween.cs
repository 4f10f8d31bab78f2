// Replacement for LeanTween, outside code that can't be had here: the calls the scripts make. Each tween takes its
// value to the end over its time, with its ease, on the engine stand-in's frame clock, then calls its on-complete.
using System;
using UnityEngine;

public enum LeanTweenType { linear, easeInOutSine, easeInBack }

public class LTDescr
{
    LeanTweenType ease;
    Action onComplete;

    internal LTDescr(float time, Action<float> apply)
    {
        float start = Host.time;
        Host.Each(() =>
        {
            float done = time > 0 ? Math.Min(1, (Host.time - start) / time) : 1;
            apply(Eased(done));
            if (done < 1)
                return false;
            onComplete?.Invoke();
            return true;
        });
    }

    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }

    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }

    // The engine stand-in has one clock, so estimated and scaled time are the same.
    public LTDescr setUseEstimatedTime(bool useEstimatedTime) => this;

    float Eased(float t) => ease switch
    {
        LeanTweenType.easeInOutSine => (float)(1 - Math.Cos(Math.PI * t)) / 2,
        LeanTweenType.easeInBack => 2.70158f * t * t * t - 1.70158f * t * t,
        _ => t,
    };
}

public static class LeanTween
{
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform transform = gameObject.transform;
        float from = transform.localPosition.x;
        return new LTDescr(time, e => transform.localPosition.x = from + (to - from) * e);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform transform = gameObject.transform;
        Vector3 from = transform.localScale;
        return new LTDescr(time, e => transform.localScale = new Vector3(
            from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.z + (to.z - from.z) * e));
    }
}
