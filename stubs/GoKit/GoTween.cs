// Stand-in for GoKit's AbstractGoTween, GoTween and GoTweenState.
using System;
using UnityEngine;

/// <summary>
/// There is no Paused state here, unlike GoKit's GoTweenState.
/// </summary>
public enum GoTweenState
{
    Running,
    Complete,
    Destroyed
}

/// <summary>
/// Only complete and destroy are declared here, while GoKit's AbstractGoTween also offers play,
/// pause, rewind and reverse.
/// </summary>
public abstract class AbstractGoTween
{
    public GoTweenState state { get; protected set; }

    public abstract void complete();

    public abstract void destroy();
}

public class GoTween : AbstractGoTween
{
    private readonly object target;
    private readonly float duration;
    private readonly GoEaseType easeType;
    private readonly Func<object, Action<float>>[] properties;
    private readonly Action<AbstractGoTween> onCompleteHandler;
    private Action<float>[] appliers;
    private float delayLeft;
    private float elapsed;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        easeType = config.easeType;
        properties = config.properties.ToArray();
        onCompleteHandler = config.onCompleteHandler;
        delayLeft = config.delay;
        state = GoTweenState.Running;
    }

    internal void Advance(float deltaTime)
    {
        if (state != GoTweenState.Running)
        {
            return;
        }
        if (TargetGone())
        {
            destroy();
            return;
        }
        if (delayLeft > 0f)
        {
            delayLeft -= deltaTime;
            if (delayLeft > 0f)
            {
                return;
            }
            deltaTime = -delayLeft;
            delayLeft = 0f;
        }
        Begin();
        elapsed += deltaTime;
        if (elapsed >= duration)
        {
            Finish();
            return;
        }
        Apply(GoEase.Evaluate(easeType, elapsed / duration));
    }

    public override void complete()
    {
        if (state != GoTweenState.Running)
        {
            return;
        }
        if (TargetGone())
        {
            destroy();
            return;
        }
        Begin();
        Finish();
    }

    public override void destroy()
    {
        state = GoTweenState.Destroyed;
        Go.Remove(this);
    }

    private bool TargetGone()
    {
        return target == null || (target is UnityEngine.Object unityObject && unityObject == null);
    }

    // Start values are read when the tween starts moving, after its delay.
    private void Begin()
    {
        if (appliers != null)
        {
            return;
        }
        appliers = new Action<float>[properties.Length];
        for (int i = 0; i < properties.Length; i++)
        {
            appliers[i] = properties[i](target);
        }
    }

    private void Apply(float t)
    {
        foreach (Action<float> apply in appliers)
        {
            apply(t);
        }
    }

    private void Finish()
    {
        Apply(1f);
        state = GoTweenState.Complete;
        Go.Remove(this);
        if (onCompleteHandler != null)
        {
            onCompleteHandler(this);
        }
    }
}
