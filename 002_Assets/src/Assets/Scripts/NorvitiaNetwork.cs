using UnityEngine;

public class NorvitiaNetwork : MonoBehaviour
{
	private static NorvitiaNetwork s_Instance = null;
	public static NorvitiaNetwork Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(NorvitiaNetwork)) as NorvitiaNetwork;
			}
			return s_Instance;
		}
	}

	public void CheckFeed()
	{
	}

	public void CheckCode()
	{
	}

	public void AskRate(bool canRate)
	{
	}

	public void SetAdCheckUsage(int value)
	{
	}
}
