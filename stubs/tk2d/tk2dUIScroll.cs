// Stand-in for 2D Toolkit's tk2dUIScrollableArea and tk2dUIScrollbar.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes
    {
        XAxis,
        YAxis
    }

    public static tk2dUIScrollableArea ActiveSwipeList;

    public GameObject contentContainer;
    public Axes scrollAxes = Axes.YAxis;
    public bool isSwipeScrollingInProgress;
    public float swipeCurrVelocity;

    float value;

    public float ContentLength { get; set; }
    public float VisibleAreaLength { get; set; }

    float Range
    {
        get { return Mathf.Max(0f, ContentLength - VisibleAreaLength); }
    }

    public float Value
    {
        get { return value; }
        set
        {
            this.value = Mathf.Clamp01(value);
            if (contentContainer != null)
            {
                Vector3 position = contentContainer.transform.localPosition;
                if (scrollAxes == Axes.XAxis)
                {
                    position.x = -this.value * Range;
                }
                else
                {
                    position.y = this.value * Range;
                }
                contentContainer.transform.localPosition = position;
            }
        }
    }

    public void UpdateScrollbarPosition()
    {
        if (contentContainer == null || Range <= 0f)
        {
            value = 0f;
            return;
        }
        Vector3 position = contentContainer.transform.localPosition;
        value = Mathf.Clamp01(scrollAxes == Axes.XAxis ? -position.x / Range : position.y / Range);
    }

    public void StopScrolling()
    {
        isSwipeScrollingInProgress = false;
        swipeCurrVelocity = 0f;
    }

    /// <summary>
    /// This body is empty, as is BackgroundButtonRelease, so in this stub pressing the background
    /// starts no drag or swipe, unlike 2D Toolkit.
    /// </summary>
    public void BackgroundButtonDown()
    {
    }

    public void BackgroundButtonRelease()
    {
    }
}

public class tk2dUIScrollbar : MonoBehaviour
{
    public enum Axes
    {
        YAxis
    }

    public Axes scrollAxes = Axes.YAxis;
    public float scrollBarLength;
    public float WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT;

    float value;

    public event Action<tk2dUIScrollbar> OnScroll;

    public float Value
    {
        get { return value; }
        set
        {
            this.value = Mathf.Clamp01(value);
            OnScroll?.Invoke(this);
        }
    }
}
