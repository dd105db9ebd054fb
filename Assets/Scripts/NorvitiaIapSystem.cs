using UnityEngine;

public class NorvitiaIapSystem : MonoBehaviour
{
	/// <summary>
	/// Every pack checked on update and restore.
	/// </summary>
	private static readonly string[] PACKS = { "pack1", "pack2", "pack3" };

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

	/// <summary>
	/// Unlocks the packs the store says are owned.
	/// </summary>
	public void UpdatePurchasedItems()
	{
		// Unlocks quietly, with no purchase feedback, unlike RestoreItems.
		foreach (string pack in PACKS)
		{
			if (Store.Billing.IsOwned(pack))
			{
				SceneMain.Instance.TheUpgradeBehaviour.UnlockPurchase(pack);
			}
		}
	}

	/// <summary>
	/// The store's price, or empty when it has none (the upgrade panel then shows its default).
	/// </summary>
	public string GetItemPrice(string item)
	{
		return Store.Billing.GetPrice(item);
	}

	public void BuyItem(string item)
	{
		// FinishThePurchase runs whether the purchase succeeded or failed, so the upgrade panel
		// always leaves its buying state.
		if (Store.Billing.Purchase(item))
		{
			SceneMain.Instance.TheUpgradeBehaviour.PurchaseWasSuccessful(false, item);
		}
		SceneMain.Instance.TheUpgradeBehaviour.FinishThePurchase();
	}

	public void RestoreItems()
	{
		foreach (string pack in PACKS)
		{
			if (Store.Billing.IsOwned(pack))
			{
				// true marks these as restores.
				SceneMain.Instance.TheUpgradeBehaviour.PurchaseWasSuccessful(true, pack);
			}
		}
		SceneMain.Instance.TheUpgradeBehaviour.FinishThePurchase();
	}
}
