/*
 * Fills the credits panel's labels with localized text each time it is shown, and keeps a
 * code-entry path behind five taps on a button. The fifth tap shows a message box whose callback
 * opens the on-screen keyboard. Update polls that keyboard and, once it reports done, passes the
 * typed text to SjekkTeksten. SjekkTeksten maps exact words to actions: cache reset, goal grants,
 * ad tests, and save upload, download or merge through coroutines. Anything else goes to
 * SjekkTallet, which validates a letter code and raises stars, completed boards and purchase
 * unlocks from it. codeCounter, keyboard and previousKey are the state these calls share.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CreditsBehaviour : NorvitiaPanel
{
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelRightCredits;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}

	/// <summary>
	/// Re-reads every text on each show rather than once, so the labels always match what
	/// textManager returns at that moment.
	/// </summary>
	public override void OnShow()
	{
		// The " HD" part appears only when Globals.Is4x is true, giving name + " HD v" + version.
		LabelCreditsVersion.text = Globals.GAMENAME + (Globals.Is4x ? " HD" : string.Empty) + " v" + Globals.VERSION;
		// maxChars is set to the string's own length before Commit so the mesh has room for every
		// character; a smaller limit would cut the text.
		LabelCreditsVersion.maxChars = LabelCreditsVersion.text.Length;
		LabelCreditsVersion.Commit();

		LabelCreditsCreated.text = Globals.textManager.GetText("credits created by", string.Empty);
		LabelCreditsCreated.maxChars = LabelCreditsCreated.text.Length;
		LabelCreditsCreated.Commit();

		LabelCreditsArt.text = Globals.textManager.GetText("credits art by", string.Empty);
		LabelCreditsArt.maxChars = LabelCreditsArt.text.Length;
		LabelCreditsArt.Commit();

		LabelCreditsMusic.text = Globals.textManager.GetText("credits music by", string.Empty);
		LabelCreditsMusic.maxChars = LabelCreditsMusic.text.Length;
		LabelCreditsMusic.Commit();

		LabelCreditsThanksHeader.text = Globals.textManager.GetText("CREDITS THANKS TO", string.Empty);
		LabelCreditsThanksHeader.maxChars = LabelCreditsThanksHeader.text.Length;
		LabelCreditsThanksHeader.Commit();

		LabelCreditsThanksMessage.text = Globals.textManager.GetText("CREDITS THANKS", string.Empty);
		LabelCreditsThanksMessage.maxChars = LabelCreditsThanksMessage.text.Length;
		LabelCreditsThanksMessage.Commit();

		// The thanks header gets its text but is then hidden, so only the thanks message shows.
		LabelCreditsThanksHeader.gameObject.SetActive(false);

		LabelCreditsMusicExtra.text = string.Empty;
		LabelCreditsMusicExtra.Commit();

		// The wheel step is a fixed 25 units of content expressed as a fraction: with a content
		// length of 500 each wheel step moves the bar by 0.05.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = (25.0f / ScrollableArea.ContentLength);
		// Every show starts scrolled to the top.
		Scrollbar.Value = 0.0f;

		// Taps from an earlier visit do not count toward the five needed.
		codeCounter = 0;
	}

	/// <summary>
	/// Taps 1 to 4 only count and return; tap 5 resets the count and shows the prompt, so every
	/// fifth tap opens it.
	/// </summary>
	public void ButtonCode()
	{
		codeCounter++;
		if (codeCounter < 5)
		{
			return;
		}
		codeCounter = 0;

		// skrivInnTall runs as the message box's callback and opens the keyboard after the box is
		// answered.
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Press OK to enter code.", Globals.textManager.GetText("OK", string.Empty), string.Empty, string.Empty, skrivInnTall);
	}

	/// <summary>
	/// Reads the code from the message box's own text field, only when the box was confirmed,
	/// normalizes it as Update does and reports an invalid code if SjekkTeksten rejects it.
	/// </summary>
	private void skrivInnTallDesktop(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			string text = SceneMain.Instance.TheMessageBoxBehaviour.TextInput.Text.ToLower().Replace(" ", string.Empty).Trim();
			if (!SjekkTeksten(text))
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Invalid code.", Globals.textManager.GetText("OK", string.Empty), string.Empty, string.Empty, null);
			}
		}
	}
	/// <summary>
	/// Non-null while a code entry is open; Update polls it and clears it once it reports done.
	/// </summary>
	private TouchScreenKeyboard keyboard;
	/// <summary>
	/// Last text seen before the keyboard reported done; Update checks it before the final text.
	/// </summary>
	private string previousKey = string.Empty;
	/// <summary>
	/// Opens the keyboard whatever result the message box returned; the argument is not read.
	/// </summary>
	private void skrivInnTall(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		// Empty start text, default layout, no autocorrection, single line, not secure, not an
		// alert, empty placeholder.
		keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
	}

	/// <summary>
	/// TouchScreenKeyboard signals completion only through its done flag, so it is polled each
	/// frame.
	/// </summary>
	private void Update() 
	{
		if (keyboard != null)
		{
			if (previousKey != keyboard.text && !keyboard.done)
			{
				previousKey = keyboard.text;
			}
			if (keyboard.done)
			{
				// Both strings are lowercased with spaces removed, so "Reset Cache" matches
				// "resetcache".
				string text = keyboard.text.ToLower().Replace(" ", string.Empty).Trim();
				string text2 = previousKey.ToLower().Replace(" ", string.Empty).Trim();

				// The in-progress text is tried first and the final text only if that fails, so a
				// command runs at most once; the error box appears only when both fail.
				if (!SjekkTeksten(text2))
				{
					if (!SjekkTeksten(text))
					{
						SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Invalid code.", Globals.textManager.GetText("OK", string.Empty), string.Empty, string.Empty, null);
					}
				}
				// Clearing the field stops polling, so each keyboard session is handled once.
				keyboard = null;
			}
		}
	}

	/// <summary>
	/// Returns true when the text was taken as a command. Exact words are checked first, then
	/// length-based save codes, then SjekkTallet. Because of this order a 7-letter text containing
	/// "save" is always an upload code and never reaches SjekkTallet.
	/// </summary>
	private bool SjekkTeksten(string text)
	{
		if (text.Equals("online"))
		{
			// Counts as handled whatever the network check finds.
			NorvitiaNetwork.Instance.CheckCode();
			return true;
		}
		else if (text.Equals("resetcache"))
		{
			ResetCache();
			return true;
		}
		else if (text.Equals("dailyrow"))
		{
			// Each level is null-checked, so the command still returns true when the goal manager
			// or either goal is absent.
			if (Globals.goalManager != null)
			{
				if (Globals.goalManager.GoalDailyExclusiveInRow1 != null)
				{
					Globals.goalManager.GoalDailyExclusiveInRow1.ObtainedGoal();
				}
				if (Globals.goalManager.GoalDailyExclusiveInRow2 != null)
				{
					Globals.goalManager.GoalDailyExclusiveInRow2.ObtainedGoal();
				}
			}
			return true;
		}
		else if (text.Equals("adtest"))
		{
			// Runs the IronSource SDK's integration check.
			IronSource.Agent.validateIntegration();
			return true;
		}
		else if (text.Equals("adironsource"))
		{
			// With no ad system instance the command does nothing but still counts as handled.
			if(NorvitiaAdSystem.Instance != null)
			{
				NorvitiaAdSystem.Instance.ShowInterstitialIronsource(true);
			}
			return true;
		}
		else if (text.Equals("adadmob"))
		{
			if(NorvitiaAdSystem.Instance != null)
			{
				NorvitiaAdSystem.Instance.ShowInterstitialAdmob(true);
			}
			return true;
		}
		else if (text.Equals("adbanner"))
		{
			if(NorvitiaAdSystem.Instance != null)
			{
				NorvitiaAdSystem.Instance.ShowBannerAd(true, true);
			}
			return true;
		}
		else if (text.Equals("sendsave"))
		{
			// Saving first makes GetSaveAsString return current progress.
			Globals.savegame.Save(true, true);
			string theSave = "Save:\n\n'" + Globals.savegame.GetSaveAsString() + "'\n\nDevice: " + SystemInfo.deviceModel + ", " + SystemInfo.operatingSystem + "\nVersion: 2.2.2 - " + 56 + "\n\nEnd.";
			// The request runs as a coroutine; the "OK!" box appears at once without waiting for
			// the reply.
			StartCoroutine(ThreadSendSave(theSave));
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "OK!", Globals.textManager.GetText("OK", string.Empty), string.Empty, string.Empty, null);
			return true;
		}
		else if (text.Equals("loadsave"))
		{
			// Stopping by name before starting keeps at most one ThreadLoadSave running; the
			// string form of StopCoroutine only stops coroutines started with a string, which is
			// why both calls use one.
			StopCoroutine("ThreadLoadSave");
			StartCoroutine("ThreadLoadSave");
			return true;
		}
		else if (text.Contains("save") && text.Length == 7)
		{
			Globals.savegame.Save(true, true);
			StartCoroutine(ThreadUploadSave(text));
			return true;
		}
		else if (text.Contains("load") && text.Length == 7)
		{
			StartCoroutine(ThreadDownloadSave(text));
			return true;
		}
		else if (text.Contains("merge") && text.Length == 8)
		{
			StartCoroutine(ThreadMergeSave(text));
			return true;
		}
		else if (SjekkTallet(text))
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Updated!", Globals.textManager.GetText("OK", string.Empty), string.Empty, string.Empty, null);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Deletes the cached 1x, 2x and 4x files for each listed tileset, and backgrounds 00 to 39 at
	/// each scale, under persistentDataPath. The paths follow the shape of
	/// DownloadManager.GetCachedPath, so afterwards IsCached fails for them and DownloadManager
	/// fetches them again.
	/// </summary>
	private void ResetCache()
	{
		try
		{
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic1-1x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic1-2x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic1-4x.bin");

			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic2-1x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic2-2x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic2-4x.bin");

			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic3-1x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic3-2x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic3-4x.bin");

			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic4-1x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic4-2x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic4-4x.bin");

			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic5-1x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic5-2x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic5-4x.bin");

			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic6-1x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic6-2x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-classic6-4x.bin");

			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-alphabet-1x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-alphabet-2x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-alphabet-4x.bin");

			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-colors-1x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-colors-2x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-colors-4x.bin");

			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-flags-1x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-flags-2x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-flags-4x.bin");

			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-food-1x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-food-2x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-food-4x.bin");

			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-images-1x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-images-2x.bin");
			DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "tilesets/" + "sctileset-images-4x.bin");

			for (int i=0;i<40;i++)
			{
				// PadLeft gives two digits: i = 7 yields "scbackground-07-1x.bin".
				DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "backgrounds/" + "scbackground-" + i.ToString().PadLeft(2, '0') + "-1x.bin");
				DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "backgrounds/" + "scbackground-" + i.ToString().PadLeft(2, '0') + "-2x.bin");
				DownloadManager.DeleteCachedFile(Application.persistentDataPath + "/" + "backgrounds/" + "scbackground-" + i.ToString().PadLeft(2, '0') + "-4x.bin");
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Posts the code to the save service. On an acceptable reply it replaces the stored "save"
	/// preference, drops the in-memory save and quits the app; otherwise it shows "Error!".
	/// </summary>
	private IEnumerator ThreadDownloadSave(string code)
	{
		WWWForm form = new WWWForm();
		form.AddField("Key", "YOUR_SAVE_SERVICE_KEY");

		// "abcload" is sent as "abc".
		form.AddField("Code", code.ToLower().Replace("load", string.Empty).Replace("save", string.Empty));
		form.AddField("Game", Globals.GAMENAME);

		WWW www = new WWW(Globals.GetHttpsUrl("https://www.savegames.example/downloadsave.php"), form);

		yield return www;

		// The reply counts only if it is non-empty, has no error, is not the word "error" in any
		// case and is at least 100 characters long; anything shorter is treated as a failure, not
		// as a save.
		if (www != null && !string.IsNullOrEmpty(www.text) && 
			string.IsNullOrEmpty(www.error) && www.text.ToLower() != "error" && www.text.Length >= 100)
		{
			// PlayerPrefs.Save writes the new string to disk before Application.Quit runs.
			PlayerPrefs.SetString("save", www.text.Trim());
			PlayerPrefs.Save();
			Globals.savegame = null;

			Application.Quit();
		}
		else
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Error!", Globals.textManager.GetText("OK", string.Empty), string.Empty, string.Empty, null);
		}
	}
	/// <summary>
	/// Posts the current save string with its code, the game name and a device and version note.
	/// The box shows "Success!" when the reply is "success" in any case, otherwise the error text,
	/// or the reply itself if there is no error, in quotes.
	/// </summary>
	private IEnumerator ThreadUploadSave(string code)
	{
		WWWForm form = new WWWForm();
		form.AddField("Save", Globals.savegame.GetSaveAsString());
		form.AddField("Key", "YOUR_SAVE_SERVICE_KEY");

		// "abcsave" is sent as "abc".
		form.AddField("Code", code.ToLower().Replace("load", string.Empty).Replace("save", string.Empty));
		form.AddField("Game", Globals.GAMENAME);
		form.AddField("Info", "Device: " + SystemInfo.deviceModel + ", " + SystemInfo.operatingSystem + ". Version: " + Globals.VERSION + " - " + Globals.VERSIONCODE);

		WWW www = new WWW(Globals.GetHttpsUrl("https://www.savegames.example/uploadsave.php"), form);

		yield return www;
		if (www != null)
		{
			Globals.Log(www.text);
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, www.text.ToLower() == "success" ? "Success!" : "'" + (string.IsNullOrEmpty(www.error) ? www.text : www.error) + "'", Globals.textManager.GetText("OK", string.Empty), string.Empty, string.Empty, null);
		}
	}
	/// <summary>
	/// Posts the prepared report text; the reply is not read.
	/// </summary>
	private IEnumerator ThreadSendSave(string save)
	{
		WWWForm form = new WWWForm();
		form.AddField("Save", save);
		form.AddField("Key", "YOUR_LOG_SERVICE_KEY");

		WWW www = new WWW(Globals.GetHttpsUrl("https://www.savegames.example/logmail.php"), form);

		yield return www;
	}

	/// <summary>
	/// Fetches a fixed save file with a plain GET. Any non-empty reply without an error replaces
	/// the stored save and quits; unlike ThreadDownloadSave there is no length or "error" check,
	/// and a failure shows nothing.
	/// </summary>
	private IEnumerator ThreadLoadSave()
	{
		WWW www = new WWW(Globals.GetHttpsUrl("https://www.savegames.example/save.txt"));

		yield return www;

		if (www != null && !string.IsNullOrEmpty(www.text) && 
			string.IsNullOrEmpty(www.error))
		{
			PlayerPrefs.SetString("save", www.text);
			PlayerPrefs.Save();
			Globals.savegame = null;

			Application.Quit();
		}
	}

	/// <summary>
	/// Makes the same request as ThreadDownloadSave but stores the reply under "c.save". It then
	/// has Globals.savegame Load and Save before flushing PlayerPrefs and quitting.
	/// </summary>
	private IEnumerator ThreadMergeSave(string code)
	{
		WWWForm form = new WWWForm();
		form.AddField("Key", "YOUR_SAVE_SERVICE_KEY");

		// "abcmerge" is sent as "abc".
		form.AddField("Code", code.ToLower().Replace("load", string.Empty).Replace("save", string.Empty).Replace("merge", string.Empty));
		form.AddField("Game", Globals.GAMENAME);

		WWW www = new WWW(Globals.GetHttpsUrl("https://www.savegames.example/downloadsave.php"), form);

		yield return www;

		if (www != null && !string.IsNullOrEmpty(www.text) && 
			string.IsNullOrEmpty(www.error) && www.text.ToLower() != "error" && www.text.Length >= 100)
		{
			string key = "c.save";
			PlayerPrefs.SetString(key, www.text.Trim());
			Globals.savegame.Load(true, true);
			Globals.savegame.Save(true, true);
			PlayerPrefs.Save();

			Application.Quit();
		}
		else
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Error!", Globals.textManager.GetText("OK", string.Empty), string.Empty, string.Empty, null);
		}
	}

	/// <summary>
	/// Validates a lowercase letter code and applies its values. It returns false on a bad
	/// checksum, a past week or any exception; a code shorter than 5 letters throws on indexing and
	/// so returns false.
	/// </summary>
	private bool SjekkTallet(string tallet)
	{
		try
		{
			if (string.IsNullOrEmpty(tallet))
			{
				return false;
			}
			// Checksum: every letter but the last counts as its alphabet index (a = 0), and that
			// sum mod 26 must equal the last letter's index. E.g. for "bcd", 1 + 2 = 3, so the
			// last letter must be "d".
			int haha = 0;
			for (int i=0;i<tallet.Length-1;i++)
			{
				haha += (int)tallet[i] - 97;
			}
			haha = haha % 26;
			if (haha != (int)tallet[tallet.Length-1] - 97)
			{
				return false;
			}

			// The first letter sets the last valid week as index × 2 + 2, wrapped past 52. E.g.
			// "c" gives 2 × 2 + 2 = 6, so the code is accepted only while the ISO week is 6 or
			// lower.
			int d = ((int)tallet[0] - 97) * 2;
			int dd = d + 2;
			int week = GetIso8601WeekOfYear(System.DateTime.Now);
			if (dd > 52)
			{
				dd -= 52;
			}
			// Week 53 is treated as week 1.
			if (week > 52)
			{
				week -= 52;
			}
			if (week > dd)
			{
				return false;
			}

			// Letters at index 1 and 2, read as base 26 and times 100, give a floor for stars:
			// "ab" gives 1 × 100 = 100. The count is only raised, never lowered.
			string star = tallet[1].ToString() + tallet[2].ToString();
			int starz = fromBase26(star) * 100;
			starz = Mathf.Clamp(starz, 0, 100000);
			if (starz > Globals.options.StarsCount)
			{
				Globals.options.StarsCount = starz;
			}

			// Letters at index 3 and 4, times 10, give a floor for completed boards: "bb" gives 27
			// × 10 = 270.
			star = tallet[3].ToString() + tallet[4].ToString();
			starz = fromBase26(star) * 10;
			starz = Mathf.Clamp(starz, 0, 100000);
			if (starz > Globals.goalManager.NumCompletedBoards)
			{
				Globals.goalManager.NumCompletedBoards = starz;
			}

			// Codes of 8 or more letters carry a pack level at index 5 and 6. A level of 1 or more
			// unlocks pack1, 10 or more adds pack2, and 100 or more adds pack3.
			if (tallet.Length >= 8)
			{
				star = tallet[5].ToString() + tallet[6].ToString();
				starz = fromBase26(star);
				starz = Mathf.Clamp(starz, 0, 999);
				if (starz >= 1)
				{
					SceneMain.Instance.TheUpgradeBehaviour.UnlockPurchase("pack1");
				}
				if (starz >= 10)
				{
					SceneMain.Instance.TheUpgradeBehaviour.UnlockPurchase("pack2");
				}
				if (starz >= 100)
				{
					SceneMain.Instance.TheUpgradeBehaviour.UnlockPurchase("pack3");
				}
			}

			// Every accepted code also marks the rating prompt as done.
			Globals.options.RateShow = false;
			Globals.options.RateAskCount = 0;
			Globals.options.DidRate = true;

			// pack1 is unlocked for every accepted code, whatever the pack level.
			SceneMain.Instance.TheUpgradeBehaviour.UnlockPurchase("pack1");
			// Goals are rechecked so the raised counts can complete goals at once.
			Globals.goalManager.CheckGoals();
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Shifts each character by way and sends anything past "z" to "a" and anything below "a" to
	/// "z": "z" with +1 becomes "a", "a" with -1 becomes "z", and "y" with +3 also becomes "a".
	/// </summary>
	public string RotateString(string text, int way)
	{
		string txt = string.Empty;

		for (int i=0;i<text.Length;i++)
		{
			char next = text[i];
			next = (char)((int)next + way);
			if (next > 122)
			{
				next = (char)97;
			}
			if (next < 97)
			{
				next = (char)122;
			}
			txt += next;
		}

		return txt;
	}

	/// <summary>
	/// Writes the absolute value in base 26 with a = 0, most significant digit first: 27 becomes
	/// "bb". Zero gives an empty string.
	/// </summary>
	public string toBase26(int number)
	{
		number = Mathf.Abs(number);
		string text = string.Empty;

		while (number > 0)
		{
			int num = number % 26;
			text = (char)(num + 97) + text;

			number = (number - num) / 26;
		}

		return text;
	}

	/// <summary>
	/// Reads lowercase letters as base 26 with a = 0: "bb" gives 1 × 26 + 1 = 27. Null or empty
	/// gives 0, and so does "aa".
	/// </summary>
	public int fromBase26(string number)
	{
		int d = 0;
		if (number != null && number.Length > 0)
		{
			d = (int)((int)number[0] - 97);
			for (int i=1;i<number.Length;i++)
			{
				d *= 26;
				d += (int)((int)number[i] - 97);
			}
		}
		return d;
	}

	/// <summary>
	/// Returns an ISO week from 1 to 53; SjekkTallet uses it to date letter codes.
	/// </summary>
	public int GetIso8601WeekOfYear(System.DateTime time)
	{
		// If its Monday, Tuesday or Wednesday, then it'll 
		// be the same week# as whatever Thursday, Friday or Saturday are,
		// and we always get those right
		System.DayOfWeek day = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
		if (day >= System.DayOfWeek.Monday && day <= System.DayOfWeek.Wednesday)
		{
			time = time.AddDays(3);
		}
		// Return the week of our adjusted day
		return System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, System.Globalization.CalendarWeekRule.FirstFourDayWeek, System.DayOfWeek.Monday);
	}

	/// <summary>
	/// Set in the scene. OnShow fills the version, role, thanks and music-extra labels; the Url and
	/// Names labels are not changed here.
	/// </summary>
	public tk2dTextMesh LabelCreditsVersion;
	public tk2dTextMesh LabelCreditsCreated;
	public tk2dTextMesh LabelCreditsArt;
	public tk2dTextMesh LabelCreditsMusic;

	/// <summary>
	/// Its ContentLength sets the wheel step in OnShow.
	/// </summary>
	public tk2dUIScrollableArea ScrollableArea;
	public tk2dUIScrollbar Scrollbar;

	public tk2dTextMesh LabelCreditsUrl;

	public tk2dTextMesh LabelCreditsNamesCreated;
	public tk2dTextMesh LabelCreditsNamesArt;
	public tk2dTextMesh LabelCreditsNamesMusic;
	public tk2dTextMesh LabelCreditsMusicExtra;

	public tk2dTextMesh LabelCreditsThanksHeader;
	public tk2dTextMesh LabelCreditsThanksMessage;

	/// <summary>
	/// Taps on the hidden button since the last show; it returns to 0 at five taps.
	/// </summary>
	private int codeCounter = 0;
}
