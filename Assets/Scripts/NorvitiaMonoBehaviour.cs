/*
 * trans looks up transform only once, on first use, and caches it.
 */
using UnityEngine;

public class NorvitiaMonoBehaviour : MonoBehaviour
{
	private Transform __transform = null;
	public Transform trans
	{
		get
		{
			if (__transform == null)
			{
				__transform = transform;
			}
			return __transform;
		}
	}
}
