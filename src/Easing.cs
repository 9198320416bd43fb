using UnityEngine;

/// <summary>
/// Quadratic easing of time / duration, clamped to 0..1.
/// </summary>
public static class Easing
{
    public enum EasingType
    {
        EASE_IN,
        EASE_OUT
    }

    public static float ease(EasingType type, float time, float duration)
    {
        // A zero or negative duration counts as already finished.
        float x = duration <= 0f ? 1f : Mathf.Clamp01(time / duration);

        switch (type)
        {
            case EasingType.EASE_IN:
                return x * x;
            case EasingType.EASE_OUT:
                return 1f - (1f - x) * (1f - x);
            default:
                return x;
        }
    }
}
