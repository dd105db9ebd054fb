using System.Collections;
using UnityEngine;

public class NorvitiaNetwork : MonoBehaviour
{
	/// <summary>
	/// Number of eligible finished boards between rating prompts.
	/// </summary>
	public const int RATE_ASK_BOARDS = 3;

	// The ad system shows no ads while this is 0 (a pack was bought).
	[HideInInspector]
	public int AdCheckUsage = 1;

	private bool hasCheckedHouseAds = false;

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

	/// <summary>
	/// Reads the online options and, once a run, the house banner and interstitial from the Norvitia feed.
	/// </summary>
	public void CheckFeed()
	{
		// Nothing is requested offline or when the game has no feed.
		if (Globals.HasNorvitiaFeed() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			StartCoroutine(ThreadCheckFeed(false));
		}
	}

	/// <summary>
	/// The credits code "online": reads the online options again and shows the message they bring.
	/// </summary>
	public void CheckCode()
	{
		StartCoroutine(ThreadCheckFeed(true));
	}

	private IEnumerator ThreadCheckFeed(bool showCode)
	{
		WWW www = new WWW(Globals.GetHttpsUrl(OnlineOptions.feedurl + Globals.GAMEID + ".txt"));
		yield return www;

		// Options are applied only from a non-empty reply without error.
		if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
		{
			OnlineOptions.ProcessText(www.text);
			// The message box appears only for the credits code, and only when the feed brings
			// both a code and a message.
			if (showCode && !string.IsNullOrEmpty(OnlineOptions.code) && !string.IsNullOrEmpty(OnlineOptions.codemessage))
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, OnlineOptions.codemessage, Globals.textManager.GetText("OK"), string.Empty, string.Empty, null);
			}
		}

		// House ads are read only on the normal path and only until one file has arrived.
		if (showCode || hasCheckedHouseAds)
		{
			yield break;
		}

		// Both requests start before either is awaited, so they download side by side.
		WWW wwwBanner = new WWW(Globals.GetHttpsUrl(OnlineOptions.feedurl + Globals.GAMEID + "-banner.txt"));
		WWW wwwInterstitial = new WWW(Globals.GetHttpsUrl(OnlineOptions.feedurl + Globals.GAMEID + "-interstitial.txt"));
		yield return wwwBanner;
		yield return wwwInterstitial;

		if (string.IsNullOrEmpty(wwwBanner.error) && !string.IsNullOrEmpty(wwwBanner.text))
		{
			// The flag is set only on success, so a failed read is retried on the next CheckFeed.
			hasCheckedHouseAds = true;
			SceneMain.Instance.TheNorvitiaAdBanner.ProcessTextFile(wwwBanner.text);
		}
		if (string.IsNullOrEmpty(wwwInterstitial.error) && !string.IsNullOrEmpty(wwwInterstitial.text))
		{
			hasCheckedHouseAds = true;
			SceneMain.Instance.TheNorvitiaAdInterstitial.ProcessTextFile(wwwInterstitial.text);
		}
	}

	/// <summary>
	/// Called when a board is finished: every few boards, while the online options allow it, asks the player to rate the game.
	/// </summary>
	public void AskRate(bool canRate)
	{
		if (!canRate || !Globals.IsRateBuild() || OnlineOptions.showrating != 1 || !Globals.options.RateShow)
		{
			return;
		}

		// The count rises only on boards where asking is allowed. Boards 1 and 2 return here, and
		// board 3 asks and resets.
		Globals.options.RateAskCount++;
		if (Globals.options.RateAskCount < RATE_ASK_BOARDS)
		{
			return;
		}
		Globals.options.RateAskCount = 0;

		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("rate message"), Globals.textManager.GetText("Yes"), Globals.textManager.GetText("No"), string.Empty, MessageBoxRateReply);
	}

	private void MessageBoxRateReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		// Any reply ends the prompts for good. The options and PlayerPrefs are saved at once so
		// the choice survives a quit.
		Globals.options.RateShow = false;
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			Globals.options.DidRate = true;
			Application.OpenURL(GetStoreUrl());
			SceneMain.Instance.TheBoardGroupList.ForceSetup();
		}
		Globals.savegame.Save(false, true);
		PlayerPrefs.Save();
	}

	private string GetStoreUrl()
	{
		// Android stores open their own app page. Every other platform gets the website.
		switch (NorvitiaPlatform.platformType)
		{
			case NorvitiaPlatform.PlatformType.GooglePlay:
				return "market://details?id=" + Globals.ANDROIDID;
			case NorvitiaPlatform.PlatformType.Amazon:
				return "amzn://apps/android?p=" + Globals.ANDROIDID;
		}
		return Globals.WEBSITE;
	}

	public void SetAdCheckUsage(int value)
	{
		AdCheckUsage = value;
	}
}
