/*
 * A countdown driven by Update each frame. Start(0.5f, 1.5f) sets a total of 2, so after 1 second
 * GetPercentage gives 0.5.
 */
using UnityEngine;

public class kTimer
{
	float duration = 0;
	float elapsed = 0;

	// the given times run one after another
	public void Start(params float[] times)
	{
		duration = 0;
		for (int i = 0; i < times.Length; i++)
		{
			duration += times[i];
		}
		elapsed = 0;
	}

	public void Update()
	{
		elapsed += Time.deltaTime;
	}

	public void Restart()
	{
		elapsed = 0;
	}

	public float GetPercentage()
	{
		// With a total of zero the timer reads as complete, and IsFinished is true at once.
		if (duration <= 0)
		{
			return 1;
		}
		return Mathf.Clamp01(elapsed / duration);
	}

	public float GetPercentageInv()
	{
		return 1 - GetPercentage();
	}

	public bool IsFinished()
	{
		return elapsed >= duration;
	}
}
