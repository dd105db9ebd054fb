using UnityEngine;

public class NorvitiaAdSystem : MonoBehaviour
{
	[HideInInspector]
	public bool isShowingBannerAd = false;

	private static NorvitiaAdSystem s_Instance = null;
	public static NorvitiaAdSystem Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(NorvitiaAdSystem)) as NorvitiaAdSystem;
			}
			return s_Instance;
		}
	}

	public void Setup()
	{
	}

	public void ShowBannerAd()
	{
	}

	public void ShowBannerAd(bool force, bool isTest)
	{
	}

	public void HideBannerAd()
	{
	}

	public void ShowInterstitial()
	{
	}

	public void ShowStartupInterstitial(bool firstLaunch)
	{
	}

	public void ShowInterstitialIronsource(bool force)
	{
	}

	public void ShowInterstitialAdmob(bool force)
	{
	}
}
