/*
 * Keeps the player's options as instance fields and moves them to and from the shared save store
 * under "s.o." keys. Save pushes every field into the in-memory item list. Load pulls them back;
 * when checkIcloud is true it compares many fields with the cloud copy, and the last bool argument
 * decides whether the higher value (or true) wins or the lower value (or false) wins. After
 * reading, Load renames the "classic" tileset, clears Unity's asset cache while ResetCache is
 * below 5, and, on a local load with a live scene, loads the tileset and falls back to the default
 * on any error. StarsCount is kept as a list of increments whose sum is the total.
 */
using System.Collections.Generic;
using UnityEngine;

public class Options
{
    public bool FirstLaunch = true;
    public bool FirstCloudSync = true;
    /// <summary>
    /// Serves both as the field initializer and as the fallback in Load, so the two cannot drift
    /// apart.
    /// </summary>
    private const float DefaultSoundVolume = 0.65f;
    public float SoundVolume = DefaultSoundVolume;
    private const float DefaultMusicVolume = 0.4f;
    public float MusicVolume = DefaultMusicVolume;
    public bool DarkenLockedTiles = true;
    public bool ShowTime = false;
    public string Background = string.Empty;
    public string Tileset = string.Empty;
    public int RateAskCount = 0;
    public bool RateShow = true;
    /// <summary>
    /// Increments whose sum is StarsCount. Only the sum is saved, never the list itself.
    /// </summary>
    private List<int> ListStarsCount = new List<int>();
    public bool TutorialUndoShown = false;
    public bool TutorialHintShown = false;
	public int AndroidDailyNotificationId = -1;
	public int AndroidWeeklyNotificationId = -1;
	public int AndroidWeeklyNotificationId10 = -1;
	public int AndroidWeeklyNotificationId14 = -1;
	public string Language = string.Empty;
    public bool DidRate = false;
    public bool KulKar = false;
    public bool KulKar2 = false;
    public bool KulKar3 = false;
    public bool HasChangedBackgroundTileset = false;
    public bool ShownReminderChangeBackground = false;
    public string ShownUpdateMessage = string.Empty;
    public string RegistrationKey = string.Empty;
    public bool QuickMatch = false;
    public bool ShowMatchesLeft = false;
    public bool SortOnStars = false;
    public int InstallDate = -1;
    public bool Notifications = true;
    public float LastShownFullscreenAd = 0f;
    public int LastDailyDay = 0;
    /// <summary>
    /// Load clears the cache whenever the stored ResetCache is below this value and then stores
    /// this value. Raising the constant therefore triggers exactly one more cache clean on the next
    /// load.
    /// </summary>
    private const int ResetCacheDefault = 5;
    public int ResetCache = 0;
    public bool ResetFullscreen = false;
    public bool UseGameSocial = false;
    public string SortBoards = string.Empty;
    public int LastUpdateCheck = -1;

    public int StarsCount
    {
        get
        {
            // Sums every recorded increment; an empty list gives 0.
            int total = 0;
            for (int i = 0; i < ListStarsCount.Count; i++)
            {
                total += ListStarsCount[i];
            }
            return total;
        }
        set
        {
            // The first assignment splits the value into two halves plus a 1 for odd values. For
            // example, 7 becomes [3, 3, 1], which sums back to 7, and 0 becomes [0, 0].
            if (ListStarsCount.Count == 0)
            {
                ListStarsCount.Add(value / 2);
                ListStarsCount.Add(value / 2);
                if ((value % 2) != 0)
                {
                    ListStarsCount.Add(1);
                }
            }
            else
            {
                // Later assignments append the difference from the current sum. With [3, 3, 1] and
                // a new value of 10, the entry 3 is appended; lowering the value appends a
                // negative entry.
                int starsCountBefore = StarsCount;
                ListStarsCount.Add(value - starsCountBefore);
                //Clean List To Max Entries
                if (ListStarsCount.Count > 20)
                {
                    // Folding the oldest entry into the next one keeps the sum unchanged while
                    // capping the list at 20 entries.
                    ListStarsCount[1] += ListStarsCount[0];
                    ListStarsCount.RemoveAt(0);
                }
            }
        }
    }

    /// <summary>
    /// StarsCount is written as its summed total. Like all setters here, this only updates the
    /// in-memory list; Savegame.SaveItems does the actual storing.
    /// </summary>
    public void Save()
    {
        Globals.savegame.save.SetBool("s.o.FirstLaunch", FirstLaunch);
        Globals.savegame.save.SetBool("s.o.FirstCloudSync", FirstCloudSync);
        Globals.savegame.save.SetFloat("s.o.MusicVolume", MusicVolume);
        Globals.savegame.save.SetFloat("s.o.SoundVolume", SoundVolume);
        Globals.savegame.save.SetBool("s.o.DarkenLockedTiles", DarkenLockedTiles);
        Globals.savegame.save.SetBool("s.o.ShowTime", ShowTime);
        Globals.savegame.save.SetString("s.o.Background", Background);
        Globals.savegame.save.SetString("s.o.Tileset", Tileset);
        Globals.savegame.save.SetInt("s.o.RateAskCount", RateAskCount);
        Globals.savegame.save.SetBool("s.o.RateShow", RateShow);
        Globals.savegame.save.SetInt("s.o.StarsCount", StarsCount);
        Globals.savegame.save.SetBool("s.o.TutorialUndoShown", TutorialUndoShown);
        Globals.savegame.save.SetBool("s.o.TutorialHintShown", TutorialHintShown);
        Globals.savegame.save.SetInt("s.o.AndroidDailyNotificationId", AndroidDailyNotificationId);
        Globals.savegame.save.SetInt("s.o.AndroidWeeklyNotificationId", AndroidWeeklyNotificationId);
        Globals.savegame.save.SetInt("s.o.AndroidWeeklyNotificationId10", AndroidWeeklyNotificationId10);
        Globals.savegame.save.SetInt("s.o.AndroidWeeklyNotificationId14", AndroidWeeklyNotificationId14);
        Globals.savegame.save.SetString("s.o.Language", Language);
        Globals.savegame.save.SetBool("s.o.DidRate", DidRate);
        Globals.savegame.save.SetBool("s.o.KulKar", KulKar);
        Globals.savegame.save.SetBool("s.o.KulKar2", KulKar2);
        Globals.savegame.save.SetBool("s.o.KulKar3", KulKar3);
        Globals.savegame.save.SetBool("s.o.HasChangedBackgroundTileset", HasChangedBackgroundTileset);
        Globals.savegame.save.SetBool("s.o.ShownReminderChangeBackground", ShownReminderChangeBackground);
        Globals.savegame.save.SetString("s.o.ShownUpdateMessage", ShownUpdateMessage);
        Globals.savegame.save.SetString("s.o.RegistrationKey", RegistrationKey);
        Globals.savegame.save.SetBool("s.o.QuickMatch", QuickMatch);
        Globals.savegame.save.SetBool("s.o.ShowMatchesLeft", ShowMatchesLeft);
        Globals.savegame.save.SetBool("s.o.SortOnStars", SortOnStars);
        Globals.savegame.save.SetInt("s.o.InstallDate", InstallDate);
        Globals.savegame.save.SetBool("s.o.Notifications", Notifications);
        Globals.savegame.save.SetFloat("s.o.LastShownFullscreenAd", LastShownFullscreenAd);
        Globals.savegame.save.SetInt("s.o.LastDailyDay", LastDailyDay);
        Globals.savegame.save.SetInt("s.o.ResetCache", ResetCache);
        Globals.savegame.save.SetBool("s.o.ResetFullscreen", ResetFullscreen);
        Globals.savegame.save.SetBool("s.o.UseGameSocial", UseGameSocial);
        Globals.savegame.save.SetString("s.o.SortBoards", SortBoards);
        Globals.savegame.save.SetInt("s.o.LastUpdateCheck", LastUpdateCheck);
    }

    /// <summary>
    /// With checkIcloud false, every value comes from the local list or its default. With
    /// checkIcloud true, the fields passed checkIcloud are compared with the cloud list; the rest
    /// always read locally.
    /// </summary>
    public void Load(bool checkIcloud)
    {
        // Passing false means the lower value wins, so FirstLaunch stays true only if both the
        // local and the cloud copy are true.
        FirstLaunch = Globals.savegame.save.GetBool("s.o.FirstLaunch", true, checkIcloud, false);
        FirstCloudSync = Globals.savegame.save.GetBool("s.o.FirstCloudSync", true, checkIcloud, false);
        // The volumes ignore the cloud copy even on a cloud load.
        MusicVolume = Globals.savegame.save.GetFloat("s.o.MusicVolume", DefaultMusicVolume);
        SoundVolume = Globals.savegame.save.GetFloat("s.o.SoundVolume", DefaultSoundVolume);
        DarkenLockedTiles = Globals.savegame.save.GetBool("s.o.DarkenLockedTiles", true, checkIcloud, true);
        ShowTime = Globals.savegame.save.GetBool("s.o.ShowTime", false, checkIcloud, true);
        Background = Globals.savegame.save.GetString("s.o.Background", Globals.OPTION_DEFAULT_BACKGROUND, checkIcloud, true);
        Tileset = Globals.savegame.save.GetString("s.o.Tileset", Globals.OPTION_DEFAULT_TILESET, checkIcloud, true);
        RateAskCount = Globals.savegame.save.GetInt("s.o.RateAskCount", 0, checkIcloud);
        RateShow = Globals.savegame.save.GetBool("s.o.RateShow", true, checkIcloud, false);
        // This goes through the StarsCount setter. On a fresh Options it seeds the halves list; on
        // a second Load it appends the difference. GetInt's default argument makes the higher of
        // the local and cloud totals win.
        StarsCount = Globals.savegame.save.GetInt("s.o.StarsCount", 0, checkIcloud);
        TutorialUndoShown = Globals.savegame.save.GetBool("s.o.TutorialUndoShown", false, checkIcloud, true);
        TutorialHintShown = Globals.savegame.save.GetBool("s.o.TutorialHintShown", false, checkIcloud, true);
		AndroidDailyNotificationId = Globals.savegame.save.GetInt("s.o.AndroidDailyNotificationId", -1);
		AndroidWeeklyNotificationId = Globals.savegame.save.GetInt("s.o.AndroidWeeklyNotificationId", -1);
		AndroidWeeklyNotificationId10 = Globals.savegame.save.GetInt("s.o.AndroidWeeklyNotificationId10", -1);
		AndroidWeeklyNotificationId14 = Globals.savegame.save.GetInt("s.o.AndroidWeeklyNotificationId14", -1);
		Language = Globals.savegame.save.GetString("s.o.Language", "default", checkIcloud, true);
        DidRate = Globals.savegame.save.GetBool("s.o.DidRate", false, checkIcloud, true);
        HasChangedBackgroundTileset = Globals.savegame.save.GetBool("s.o.HasChangedBackgroundTileset", false, checkIcloud, true);
        ShownReminderChangeBackground = Globals.savegame.save.GetBool("s.o.ShownReminderChangeBackground", false, checkIcloud, true);
        ShownUpdateMessage = Globals.savegame.save.GetString("s.o.ShownUpdateMessage", "h");
        RegistrationKey = Globals.savegame.save.GetString("s.o.RegistrationKey", string.Empty, checkIcloud, true);
        QuickMatch = Globals.savegame.save.GetBool("s.o.QuickMatch", false, checkIcloud, false);
        ShowMatchesLeft = Globals.savegame.save.GetBool("s.o.ShowMatchesLeft", false, checkIcloud, false);
        SortOnStars = Globals.savegame.save.GetBool("s.o.SortOnStars", false, checkIcloud, false);
        // With no stored value, the install date becomes today's date. On a cloud load, the
        // smaller of the local and cloud values wins.
        InstallDate = Globals.savegame.save.GetInt("s.o.InstallDate", Globals.GetTodaysDateAsInt(), checkIcloud, false);
        Notifications = Globals.savegame.save.GetBool("s.o.Notifications", true, checkIcloud, true);
        LastShownFullscreenAd = Globals.savegame.save.GetFloat("s.o.LastShownFullscreenAd", 0f);
        // With no stored value this is today's date, and it never consults the cloud copy.
        LastDailyDay = Globals.savegame.save.GetInt("s.o.LastDailyDay", Globals.GetTodaysDateAsInt());
        ResetCache = Globals.savegame.save.GetInt("s.o.ResetCache", 0);
        ResetFullscreen = Globals.savegame.save.GetBool("s.o.ResetFullscreen", false);
        // The default depends on the platform type: it is false only for the MacAppStore value and
        // true otherwise.
        UseGameSocial = Globals.savegame.save.GetBool("s.o.UseGameSocial", NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.MacAppStore);
        SortBoards = Globals.savegame.save.GetString("s.o.SortBoards", string.Empty);
        LastUpdateCheck = Globals.savegame.save.GetInt("s.o.LastUpdateCheck", 56);
        KulKar = Globals.savegame.save.GetBool("s.o.KulKar", false, checkIcloud, true);
        KulKar2 = Globals.savegame.save.GetBool("s.o.KulKar2", false, checkIcloud, true);
        KulKar3 = Globals.savegame.save.GetBool("s.o.KulKar3", false, checkIcloud, true);

		// A stored "classic" tileset name is replaced by "classic1" before any of the loading
		// below uses it.
		if (Tileset == "classic")
        {
			Tileset = "classic1";
        }
        // A save without an entry reads 0 here, so the cache is cleaned on its first load.
        // ResetCache is then set to 5, but that only persists after the next Save.
        if (ResetCache < ResetCacheDefault)
        {
            Globals.Log("Reset Cache: " + Caching.CleanCache());
            // If the device has no network when the cache is cleared, the tileset also reverts to
            // the default.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Tileset = Globals.OPTION_DEFAULT_TILESET;
            }
            ResetCache = ResetCacheDefault;
        }

        // Tileset loading runs only on a local load with an existing main scene, so a cloud load
        // merges the values without loading anything.
        if (!checkIcloud && SceneMain.Instance != null)
        {
            bool badTileSet = false;
			if (string.IsNullOrEmpty (Tileset)) {
				Tileset = Globals.OPTION_DEFAULT_TILESET;
			}
            try
            {
				// The board group list setup is run first if it has not run yet, before the
				// tileset is loaded.
				if (SceneMain.Instance.TheBoardGroupList != null && !SceneMain.Instance.TheBoardGroupList.hasRunSetup)
                {
					SceneMain.Instance.TheBoardGroupList.ForceSetup();
                }
                SceneMain.Instance.LoadTileset(Tileset);
            }
            catch (System.Exception exception)
            {
                // Any failure is logged, the option reverts to the default tileset, and badTileSet
                // triggers the second load below.
                NorvitiaExceptionHandler.Instance.CrashLog("Error Tileset 1 '" + Tileset + "': " + exception.Message, exception.StackTrace, string.Empty);
                Tileset = Globals.OPTION_DEFAULT_TILESET;
                badTileSet = true;
            }
            try
            {
				// The default tileset is loaded if the first attempt failed or a tileset download
				// is in progress. In the download case, the Tileset field still keeps the chosen
				// name.
				if (badTileSet || SceneMain.Instance.TheOptionsBehaviour.IsDownloadingTileset)
                {
                    SceneMain.Instance.LoadTileset(Globals.OPTION_DEFAULT_TILESET);
                }
            }
            catch (System.Exception exception)
            {
                // A failure here is only logged; Tileset keeps whatever value it had.
                NorvitiaExceptionHandler.Instance.CrashLog("Error Tileset 2 '" + Tileset + "': " + exception.Message, exception.StackTrace, string.Empty);
            }
        }
    }

    public Options()
    {
    }
}
