// Stand-in for GoKit's GoTweenConfig: what a tween animates, its ease, delay and completion callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only position, path, scale, rotation and color tweens exist here, while GoKit's GoTweenConfig
/// also has floatProp, vector3Prop, setIterations and more.
/// </summary>
public class GoTweenConfig
{
    // Each entry reads its start value from the target and returns the setter for an eased 0..1 progress.
    internal readonly List<Func<object, Action<float>>> properties = new List<Func<object, Action<float>>>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal float delay;

    public Action<AbstractGoTween> onCompleteHandler;

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(target =>
        {
            Transform transform = TransformOf(target);
            Vector3 start = transform.localPosition;
            Vector3 end = isRelative ? start + endValue : endValue;
            return t => transform.localPosition = Lerp(start, end, t);
        });
        return this;
    }

    /// <summary>
    /// Takes only the path here, while GoKit's positionPath also accepts relative and look-at
    /// options.
    /// </summary>
    public GoTweenConfig positionPath(GoSpline path)
    {
        properties.Add(target =>
        {
            Transform transform = TransformOf(target);
            return t => transform.position = path.GetPoint(t);
        });
        return this;
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(target =>
        {
            Transform transform = TransformOf(target);
            Vector3 start = transform.localScale;
            Vector3 end = isRelative ? start + endValue : endValue;
            return t => transform.localScale = Lerp(start, end, t);
        });
        return this;
    }

    public GoTweenConfig scale(float endValue)
    {
        return scale(new Vector3(endValue, endValue, endValue));
    }

    /// <summary>
    /// There is no isRelative flag here, unlike GoKit's rotation.
    /// </summary>
    public GoTweenConfig rotation(Vector3 endValue)
    {
        properties.Add(target =>
        {
            Transform transform = TransformOf(target);
            Vector3 start = transform.eulerAngles;
            Vector3 delta = new Vector3(AngleDelta(start.x, endValue.x), AngleDelta(start.y, endValue.y), AngleDelta(start.z, endValue.z));
            return t => transform.eulerAngles = start + delta * t;
        });
        return this;
    }

    public GoTweenConfig colorProp(string propertyName, Color endValue)
    {
        properties.Add(target =>
        {
            Func<Color> get = null;
            Action<Color> set = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = target.GetType(); type != null && get == null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(propertyName, flags);
                FieldInfo field = type.GetField(propertyName, flags);
                if (property != null && property.PropertyType == typeof(Color) && property.CanRead && property.CanWrite)
                {
                    get = () => (Color)property.GetValue(target);
                    set = c => property.SetValue(target, c);
                }
                else if (field != null && field.FieldType == typeof(Color))
                {
                    get = () => (Color)field.GetValue(target);
                    set = c => field.SetValue(target, c);
                }
            }
            if (get == null)
            {
                throw new MissingMemberException(target.GetType().Name, propertyName);
            }
            Color start = get();
            return t => set(new Color(
                start.r + (endValue.r - start.r) * t,
                start.g + (endValue.g - start.g) * t,
                start.b + (endValue.b - start.b) * t,
                start.a + (endValue.a - start.a) * t));
        });
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }

    private static Transform TransformOf(object target)
    {
        if (target is Component component)
        {
            return component.transform;
        }
        throw new InvalidOperationException("GoKit: a transform tween needs a Transform or Component target, not " + target.GetType().Name);
    }

    private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return a + (b - a) * t;
    }

    // The shortest signed turn from one angle to another, in degrees.
    private static float AngleDelta(float from, float to)
    {
        float delta = (to - from) % 360f;
        if (delta > 180f)
        {
            delta -= 360f;
        }
        else if (delta < -180f)
        {
            delta += 360f;
        }
        return delta;
    }
}
