/*
 * Handles cloud key-value store events. When the main scene is active, the first change after
 * FirstCloudSync is set clears that flag silently, and later changes show a "CLOUD SYNCED" popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NorvitiaiCloudEvents : MonoBehaviour
{
	void keyValueStoreDidChangeEvent(List<object> keys)
	{	
		if (SceneManager.GetActiveScene().name == Globals.SCENE_MAIN && SceneMain.Instance != null)
		{
			if (Globals.options != null && Globals.options.FirstCloudSync)
			{
				Globals.options.FirstCloudSync = false;
				return;
			}
			
			shownPopupCount++;
			
			// The count is incremented before this check, so the popup appears for counts 1 to 4,
			// four times per component.
			if (shownPopupCount < 5)
			{
				SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("CLOUD SYNCED"), "check", false, false, null);
			}
		}
	}
	
	void ubiquityIdentityDidChangeEvent()
	{
		Debug.Log("ubiquityIdentityDidChangeEvent");
	}
	
	void entitlementsMissingEvent()
	{
		Debug.Log("entitlementsMissingEvent");
	}

	/// <summary>
	/// Counts per instance and is never reset.
	/// </summary>
	int shownPopupCount = 0;
}
