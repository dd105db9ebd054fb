/*
 * Returns an ID for the device, and only on Android; other platforms get an empty string. It tries
 * the Google Play advertising ID first, then the ANDROID_ID secure setting, and finally a random
 * ID stored in PlayerPrefs. Exceptions at each step are swallowed so that the next fallback still
 * runs.
 */
using System;
using UnityEngine;

public class KxNativeLib
{
	public const string CUSTOM_ADID = "custom_adid";

	public static string GetAdvertisingID()
	{
		string gpsAdId = string.Empty;
		if (Application.platform == RuntimePlatform.Android)
		{
			try
			{
				AndroidJavaClass unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = unityActivity.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaClass advertisingIdClient = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
				AndroidJavaObject adInfo = advertisingIdClient.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
				gpsAdId = adInfo.Call<string>("getId").ToString();
			}
			catch (Exception)
			{
			}
			if (string.IsNullOrEmpty(gpsAdId))
			{
				try
				{
					AndroidJavaClass unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = unityActivity.GetStatic<AndroidJavaObject>("currentActivity");
					var contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
					var settingsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
					//ANDROID_ID
					gpsAdId = settingsSecure.CallStatic<string>("getString", contentResolver, "android_id");
				}
				catch (Exception)
				{
				}
			}
			if (string.IsNullOrEmpty(gpsAdId))
			{
				gpsAdId = CreateCustomAdId();
			}
		}

		return gpsAdId;
	}

	/// <summary>
	/// A stored value is reused, so the ID stays the same across launches once it has been saved.
	/// </summary>
	static string CreateCustomAdId()
	{
		string adId = string.Empty;
		try
		{
			adId = PlayerPrefs.GetString(CUSTOM_ADID, string.Empty);
			if (string.IsNullOrEmpty(adId))
			{
				// Range(0, 16) yields 0 to 15, and "X" formats each as one uppercase hex digit (10
				// becomes "A"), giving a 32-character ID.
				for (int i = 0; i < 32; ++i)
				{
					adId += UnityEngine.Random.Range(0, 16).ToString("X");
				}
				PlayerPrefs.SetString(CUSTOM_ADID, adId);
			}
		}
		catch (Exception)
		{
		}
		// If PlayerPrefs throws, this returns whatever was built so far, possibly empty.
		return adId;
	}
}
