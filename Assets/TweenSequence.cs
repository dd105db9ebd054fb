using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays its items one after another on a single target, then calls onComplete.
/// </summary>
public class TweenSequence
{
	public object target;
	public Action onComplete;

	public List<TweenItem> listTweenItems = new List<TweenItem>();

	public bool isComplete = false;
	public TweenItem currentTweenItem;
	public GoTween currentTween;
	public int index = 0;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="theTarget">The Go.to target Object</param>
	/// <param name="onCompleteHandler">A callback Action. Must be like: void TweenCompleteHandler()</param>
	public TweenSequence(object theTarget, Action onCompleteHandler)
	{
		target = theTarget;
		onComplete = onCompleteHandler;
	}

	/// <summary>
	/// Add a config for a tween to happen over the duration, in the order added.
	/// </summary>
	public void Add(float duration, GoTweenConfig tweenConfig)
	{
		listTweenItems.Add(new TweenItem(duration, tweenConfig));
	}

	public void AddCustom(TweenItem ti)
	{
		listTweenItems.Add(ti);
	}

	/// <summary>
	/// Stop everything in case we are being destroyed.
	/// </summary>
	public void Destroy()
	{
		// Destroy never calls onComplete; Complete does.
		if (currentTween != null)
		{
			currentTween.destroy();
			currentTween = null;
		}
		isComplete = true;
	}

	/// <summary>
	/// Stop & reset
	/// Call the final callback.
	/// </summary>
	public void Complete()
	{
		Destroy();

		// Resets the index so a later Play starts again from the first item.
		index = 0;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Start playing
	/// </summary>
	public void Play()
	{
		// Once past the last item, or with no items at all, the sequence completes and onComplete
		// fires at once.
		if (index < listTweenItems.Count)
		{
			currentTweenItem = listTweenItems[index];

			switch (currentTweenItem.tweenItemType)
			{
				case TweenItem.TWEENITEM_TYPE.NORMAL:
					currentTween = Go.to(target, currentTweenItem.duration,
						currentTweenItem.tweenConfig.onComplete(TweenComplete));
					break;

				case TweenItem.TWEENITEM_TYPE.POSITION:
					Transform transform = target as Transform;
					// A target that is not a Transform skips the move but still advances.
					if (transform != null)
					{
						transform.position = currentTweenItem.positionTarget;
					}
					// Instant items advance by direct call, so each one in a row adds a stack
					// frame through Play.
					TweenComplete(null);
					break;

				case TweenItem.TWEENITEM_TYPE.LOCALPOSITION:
					Transform tLocal = target as Transform;
					if (tLocal != null)
					{
						tLocal.localPosition = currentTweenItem.positionTarget;
					}
					TweenComplete(null);
					break;
				
				// Nothing advances a WAIT or unknown item. The sequence stays here until
				// TweenComplete is called from outside.
				case TweenItem.TWEENITEM_TYPE.WAIT:
					// Nothing to do.
					break;
				default:
					break;
			}
		}
		else
		{
			Complete();
		}
	}

	/// <summary>
	/// A part of the tweens completed.
	/// </summary>
	public void TweenComplete(AbstractGoTween at)
	{
		GoTween gotween = at as GoTween;
		// at is null for instant position items. An already destroyed tween is not destroyed
		// again.
		if (gotween != null && gotween.state != GoTweenState.Destroyed)
		{
			gotween.destroy();
		}
		index++;
		Play();
	}
}

/// <summary>
/// Holds the settings for a sequence item.
/// </summary>
public class TweenItem
{
	public enum TWEENITEM_TYPE
	{
		NORMAL = 1,
		POSITION = 2,
		LOCALPOSITION = 3,
		WAIT = 4,
	}

	public float duration;
	public GoTweenConfig tweenConfig;

	public TWEENITEM_TYPE tweenItemType = TWEENITEM_TYPE.NORMAL;

	/// <summary>
	/// Only POSITION and LOCALPOSITION items read this, and they ignore duration.
	/// </summary>
	public Vector3 positionTarget = Vector3.zero;

	/// <summary>
	/// Constructor.
	/// </summary>
	public TweenItem(float theDuration, GoTweenConfig theTweenConfig)
	{
		duration = theDuration;
		tweenConfig = theTweenConfig;
	}

}
