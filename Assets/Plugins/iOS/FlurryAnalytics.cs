/*
 * Declares a gender enum whose members take the implicit values 0, 1 and 2.
 */
using UnityEngine;


namespace Prime31
{
	public enum FlurryGender
	{
		Male,
		Female,
		Unknown
	}
}
