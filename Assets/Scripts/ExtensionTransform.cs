/*
 * Setting a single component of a Transform's local position means copying the Vector3, changing
 * it and assigning it back, since Vector3 is a struct.
 */
using UnityEngine;

public static class ExtensionTransform
{
	public static void SetY(this Transform t, float y)
	{
		Vector3 pos = t.localPosition;
		pos.y = y;
		t.localPosition = pos;
	}

	public static void SetZ(this Transform t, float z)
	{
		Vector3 pos = t.localPosition;
		pos.z = z;
		t.localPosition = pos;
	}

	public static void SetWithCurrentZ(this Transform t, Vector3 v)
	{
		// The x and y come from v, and z stays as it is.
		t.localPosition = new Vector3(v.x, v.y, t.localPosition.z);
	}
}
