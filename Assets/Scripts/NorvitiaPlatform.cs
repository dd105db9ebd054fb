/*
 * Builds the platform layer for the static platformType. The constructor picks iOS, Android-store
 * or desktop/web setup, and each setup instantiates the matching prefab from Globals.sceneLoad, if
 * assigned, and keeps it with DontDestroyOnLoad. After that it runs Setup on the ad and IAP
 * singletons when they exist.
 */
using UnityEngine;
using Prime31;

public class NorvitiaPlatform
{
	/// <summary>
	/// The explicit numbers set the values of PC, Web, WindowsUniversal and None. AmazonUnderground
	/// has no case in the constructor, so it gets no prefab, only the ad and IAP setup.
	/// </summary>
	public enum PlatformType { iOS, GooglePlay, Amazon, PC = 5, MacAppStore, Web = 12, WindowsUniversal = 16, AmazonUnderground, None = 100};
	/// <summary>
	/// Must be set before a NorvitiaPlatform is constructed, since the constructor reads it; it
	/// defaults to GooglePlay.
	/// </summary>
	public static PlatformType platformType = PlatformType.GooglePlay;

	public NorvitiaPlatform()
	{
		switch (platformType)
		{
			case PlatformType.iOS:
				InitIOS();
				break;
			case PlatformType.GooglePlay:
			case PlatformType.Amazon:
				InitAndroid();
				break;
			case PlatformType.PC:
			case PlatformType.MacAppStore:
			case PlatformType.Web:		
			case PlatformType.WindowsUniversal:
				InitPC();
				break;
			case PlatformType.None:
				Globals.Log("Wrong NorvitiaPlatform type.");
				break;
		}

		// These run for every platform type, None included, after any prefab has been
		// instantiated.
		if (NorvitiaAdSystem.Instance != null) NorvitiaAdSystem.Instance.Setup();
		if (NorvitiaIapSystem.Instance != null) NorvitiaIapSystem.Instance.Setup(this);
	}

	void InitIOS()
	{
		if (Globals.sceneLoad.PrefabPlatformiOS != null) UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(Globals.sceneLoad.PrefabPlatformiOS));
	}
	
	void InitAndroid()
	{
		GameObject prefab = null;
		
		// The Flurry session starts for both Amazon and Google Play, before the prefab is chosen.
		FlurryAnalytics.startSession("YOUR_FLURRY_API_KEY", false);
		
		if (platformType == PlatformType.Amazon)
		{
			if (Globals.sceneLoad.PrefabPlatformAmazon != null)
			{
				prefab = UnityEngine.Object.Instantiate(Globals.sceneLoad.PrefabPlatformAmazon);
			}
		}
		else if (platformType == PlatformType.GooglePlay)
		{
			if (Globals.sceneLoad.PrefabPlatformGooglePlay != null)
			{
				prefab = UnityEngine.Object.Instantiate(Globals.sceneLoad.PrefabPlatformGooglePlay);
			}
		}
		
		if (prefab != null) UnityEngine.Object.DontDestroyOnLoad(prefab);
	}
	
	void InitPC()
	{
		GameObject prefab = null;
		
		// Only the four desktop/web types reach this method; each maps to its own prefab field.
		if (platformType == PlatformType.MacAppStore)
		{
			if (Globals.sceneLoad.PrefabPlatformMacAppStore != null)
			{
				prefab = UnityEngine.Object.Instantiate(Globals.sceneLoad.PrefabPlatformMacAppStore);
			}
		}
		else if (platformType == PlatformType.PC)
		{
			if (Globals.sceneLoad.PrefabPlatformPc != null)
			{
				prefab = UnityEngine.Object.Instantiate(Globals.sceneLoad.PrefabPlatformPc);
			}
		}
		else if (platformType == PlatformType.Web)
		{
			if (Globals.sceneLoad.PrefabPlatformWeb != null)
			{
				prefab = UnityEngine.Object.Instantiate(Globals.sceneLoad.PrefabPlatformWeb);
			}
		}
		else if (platformType == PlatformType.WindowsUniversal)
		{
			if (Globals.sceneLoad.PrefabPlatformWindowsUniversal != null)
			{
				prefab = UnityEngine.Object.Instantiate(Globals.sceneLoad.PrefabPlatformWindowsUniversal);
			}
		}
		
		if (prefab != null) UnityEngine.Object.DontDestroyOnLoad(prefab);
	}
	
	public void InitGameCenterIOS()
	{	
	}
	
	public void InitGameCenterOSX()
	{
	}
}
