using UnityEngine;

public class NorvitiaIapSystem : MonoBehaviour
{
	private static NorvitiaIapSystem s_Instance = null;
	public static NorvitiaIapSystem Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(NorvitiaIapSystem)) as NorvitiaIapSystem;
			}
			return s_Instance;
		}
	}

	public void Setup(NorvitiaPlatform platform)
	{
	}

	public void UpdatePurchasedItems()
	{
	}

	public string GetItemPrice(string item)
	{
		return string.Empty;
	}

	public void BuyItem(string item)
	{
	}

	public void RestoreItems()
	{
	}
}
