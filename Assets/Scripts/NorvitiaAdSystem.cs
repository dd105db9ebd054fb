using UnityEngine;

public class NorvitiaAdSystem : MonoBehaviour
{
	/// <summary>
	/// Network names as Store.AdNetwork and interstitialsetup2 spell them. The banner always uses
	/// admob.
	/// </summary>
	private const string NETWORK_IRONSOURCE = "ironsource";
	private const string NETWORK_ADMOB = "admob";
	private const string NETWORK_BANNER = NETWORK_ADMOB;

	// Minutes at least between two fullscreen ads.
	public const float FULLSCREEN_AD_MINUTES = 3.0f;

	[HideInInspector]
	public bool isShowingBannerAd = false;

	private static NorvitiaAdSystem s_Instance = null;
	/// <summary>
	/// Looked up in the scene on each access until one is found, then cached. Null when the scene
	/// has none.
	/// </summary>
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

	/// <summary>
	/// Ads are only shown while no pack is bought.
	/// </summary>
	private bool HasAds()
	{
		// AdCheckUsage 0 turns ads off before the upgrade check. Without SceneMain there are no
		// ads either.
		if (NorvitiaNetwork.Instance != null && NorvitiaNetwork.Instance.AdCheckUsage == 0)
		{
			return false;
		}
		// KjoptIngenPakker decides, as it stands.
		return SceneMain.Instance != null && SceneMain.Instance.TheUpgradeBehaviour.KjoptIngenPakker();
	}

	private bool CanShowFullscreenAd()
	{
		// Both times are in minutes. Last shown at 1000.0 and now 1002.5 gives 2.5, which is below
		// 3, so no ad.
		return HasAds() && Globals.GetDateTimeNowAsMinutes() - Globals.options.LastShownFullscreenAd >= FULLSCREEN_AD_MINUTES;
	}

	/// <summary>
	/// The banner of the main panels (online option showad1).
	/// </summary>
	public void ShowBannerAd()
	{
		ShowBannerAd(false, false);
	}

	/// <summary>
	/// force: the banner of the finished panel (online option showad2); isTest: the credits code, whatever the rules.
	/// </summary>
	public void ShowBannerAd(bool force, bool isTest)
	{
		// isTest skips both the ad check and the online option. Otherwise the option must be
		// exactly 1.
		if (!isTest && (!HasAds() || (force ? OnlineOptions.showad2 : OnlineOptions.showad1) != 1))
		{
			return;
		}
		Store.AdNetwork.ShowBanner(NETWORK_BANNER);
		isShowingBannerAd = true;
	}

	public void HideBannerAd()
	{
		// The flag keeps HideBanner from being sent when no banner was shown.
		if (isShowingBannerAd)
		{
			Store.AdNetwork.HideBanner(NETWORK_BANNER);
			isShowingBannerAd = false;
		}
	}

	/// <summary>
	/// After every few finished boards (FinishedBehaviour checks showad4): the networks in the order of interstitialsetup2.
	/// </summary>
	public void ShowInterstitial()
	{
		if (!CanShowFullscreenAd())
		{
			return;
		}
		// The list is comma separated, in any case and with spaces. With "admob, ironsource",
		// admob is tried first. Unknown names are skipped, and the first network that shows an ad
		// ends the loop.
		foreach (string network in OnlineOptions.interstitialsetup2.ToLower().Split(','))
		{
			if ((network.Trim() == NETWORK_IRONSOURCE || network.Trim() == NETWORK_ADMOB) && ShowInterstitialOn(network.Trim()))
			{
				return;
			}
		}
	}

	/// <summary>
	/// At start, but not on the first launch (online option showad3).
	/// </summary>
	public void ShowStartupInterstitial(bool firstLaunch)
	{
		if (!firstLaunch && OnlineOptions.showad3 == 1)
		{
			ShowInterstitial();
		}
	}

	public void ShowInterstitialIronsource(bool force)
	{
		// force skips both the ad check and the interval.
		if (force || CanShowFullscreenAd())
		{
			ShowInterstitialOn(NETWORK_IRONSOURCE);
		}
	}

	public void ShowInterstitialAdmob(bool force)
	{
		if (force || CanShowFullscreenAd())
		{
			ShowInterstitialOn(NETWORK_ADMOB);
		}
	}

	private bool ShowInterstitialOn(string network)
	{
		if (!Store.AdNetwork.ShowInterstitial(network))
		{
			return false;
		}
		// The time is stamped only when a network showed an ad, so a failed try does not start the
		// interval.
		Globals.options.LastShownFullscreenAd = Globals.GetDateTimeNowAsMinutes();
		return true;
	}
}
