// Stand-in for GoKit's GoEaseType, with the easing curves of the types the game uses.
using System;

/// <summary>
/// Only seven ease types exist in this stub, unlike GoKit, whose GoEaseType also has variants such
/// as QuadIn and BounceIn.
/// </summary>
public enum GoEaseType
{
    Linear,
    Lerp,
    SineOut,
    SineInOut,
    QuadOut,
    ExpoIn,
    BounceOut
}

internal static class GoEase
{
    public static float Evaluate(GoEaseType type, float t)
    {
        switch (type)
        {
            case GoEaseType.SineOut:
                return (float)Math.Sin(t * Math.PI / 2.0);
            case GoEaseType.SineInOut:
                return (float)(-(Math.Cos(Math.PI * t) - 1.0) / 2.0);
            case GoEaseType.QuadOut:
                return t * (2f - t);
            case GoEaseType.ExpoIn:
                return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1.0));
            case GoEaseType.BounceOut:
                return BounceOut(t);
            default:
                return t;
        }
    }

    private static float BounceOut(float t)
    {
        const float n = 7.5625f;
        const float d = 2.75f;
        if (t < 1f / d)
        {
            return n * t * t;
        }
        if (t < 2f / d)
        {
            t -= 1.5f / d;
            return n * t * t + 0.75f;
        }
        if (t < 2.5f / d)
        {
            t -= 2.25f / d;
            return n * t * t + 0.9375f;
        }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}
