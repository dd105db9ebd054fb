using System;
using UnityEngine;

public static class kTools
{
	/// <summary>
	/// Returns a random number with the maximum now inclusive.
	/// </summary>
	public static int Random(int minInclusive, int maxInclusive)
	{
		// The int overload of Range excludes its max, hence the +1. Random(1, 6) calls Range(1, 7)
		// and returns 1 to 6. A maxInclusive of int.MaxValue wraps to int.MinValue.
		return UnityEngine.Random.Range(minInclusive, maxInclusive + 1);
	}

	/// <summary>
	/// Returns the new Vector3 with floats rounded to closest int values.
	/// </summary>
	/// <param name="org">The original vector to get values from.</param>
	/// <returns>Rounded Vector3 instance.</returns>
	public static Vector3 RoundToIntVector3(Vector3 org)
	{
		// Mathf.RoundToInt rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
		return new Vector3(Mathf.RoundToInt(org.x), Mathf.RoundToInt(org.y), Mathf.RoundToInt(org.z));
	}

	/// <summary>
	/// Same as the Vector3 version, for a Vector4.
	/// </summary>
	/// <returns>Rounded Vector4 instance.</returns>
	public static Vector4 RoundToIntVector4(Vector4 org)
	{
		return new Vector4(Mathf.RoundToInt(org.x), Mathf.RoundToInt(org.y), Mathf.RoundToInt(org.z), Mathf.RoundToInt(org.w));
	}
}
