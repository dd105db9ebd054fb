// Stand-in for GoKit's Go: starts tweens, which a hidden runner object advances every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
    private static readonly List<GoTween> tweens = new List<GoTween>();
    private static GoTweenRunner runner;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        if (runner == null)
        {
            // No runner (first use, or it was destroyed with the rest of the world): old tweens are stale.
            tweens.Clear();
            GameObject go = new GameObject("GoKit");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<GoTweenRunner>();
        }
        GoTween tween = new GoTween(target, duration, config);
        tweens.Add(tween);
        return tween;
    }

    internal static void Advance(float deltaTime)
    {
        foreach (GoTween tween in tweens.ToArray())
        {
            try
            {
                tween.Advance(deltaTime);
            }
            catch (Exception e)
            {
                if (tween.state == GoTweenState.Running)
                {
                    tween.destroy();
                }
                Debug.Log("GoKit tween failed: " + e);
            }
        }
    }

    internal static void Remove(GoTween tween)
    {
        tweens.Remove(tween);
    }
}

internal class GoTweenRunner : MonoBehaviour
{
    private void Update()
    {
        Go.Advance(Time.deltaTime);
    }
}
