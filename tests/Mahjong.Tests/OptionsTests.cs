// Through the host: options, language, tilesets and backgrounds from the server stand-in, reset, goals, help,
// notifications, music and resize, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using Store;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test launches the game through GameHost with its own data folder, so a saved setting from
/// one test never reaches another. Dispose clears the host map and billing state, and xUnit calls
/// it after every test.
/// </summary>
public class OptionsTests : IDisposable
{
    /// <summary>
    /// This path is relative to the test output folder. Tests read the same asset files the server
    /// returns, so a cached copy can be compared byte for byte with its source.
    /// </summary>
    const string Assets = "www/app/assets/mahjongsolitaireepic/";

    /// <summary>
    /// The server is created once per test and kept across later launches in that test. Its
    /// Requests list therefore counts every fetch since the first start, which Requests and the
    /// "downloaded only once" assertions rely on.
    /// </summary>
    NorvitiaServer.Server server;
    /// <summary>
    /// This holds the current data folder. It is replaced on each Start unless sameData is true, so
    /// a relaunch finds its saves and cached downloads.
    /// </summary>
    string data;

    // A fresh data folder (or the same one: a later launch), the server stand-in on a free loopback port, then the game.
    void Start(bool offline = false, string wwwRoot = null, bool sameData = false)
    {
        if (!sameData)
        {
            data = TestData.FreshFolder();
        }
        // Port 0 lets the OS pick a free port. The null check keeps a relaunch on the same server,
        // so requests from the first launch still count.
        server = server ?? new NorvitiaServer.Server(0, wwwRoot);
        // The variable is set before GameHost.Start, so the launch already sees this server's host
        // map.
        Environment.SetEnvironmentVariable("WWW_HOST_MAP", server.HostMap);
        // This clears any purchase approval or owned pack that an earlier test left behind.
        Billing.Reset();
        GameHost.Start(offline);
    }

    public void Dispose()
    {
        server?.Dispose();
        Environment.SetEnvironmentVariable("WWW_HOST_MAP", null);
        Billing.Reset();
    }

    /// <summary>
    /// Stops at the first command whose output starts with "error". The failure message names that
    /// command and its output, so a broken step in a long chain is easy to find.
    /// </summary>
    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            string output = GameHost.Run(command);
            Assert.False(output.StartsWith("error"), command + ": " + output);
        }
    }

    // The text of that id in the current language, as show prints it.
    static string Text(string id)
    {
        string text = Globals.textManager.GetText(id);
        Assert.False(string.IsNullOrEmpty(text), "no text " + id);
        // Drops carriage returns and writes each line feed as a literal backslash-n. For example,
        // "Goal\r\nDone" becomes "Goal\\nDone". That is why the goal popup test joins its texts
        // with "\\n".
        return text.Replace("\r", string.Empty).Replace("\n", "\\n");
    }

    static SceneMain Main
    {
        get { return SceneMain.Instance; }
    }

    static OptionsBehaviour Options
    {
        get { return SceneMain.Instance.TheOptionsBehaviour; }
    }

    int Requests(string file)
    {
        // Counts requests whose path ends with a slash followed by the file name. The slash keeps
        // "x-2x.png" from matching "ax-2x.png".
        return server.Requests.Count(r => r.EndsWith("/" + file));
    }

    // Closes the feed's house ad as a player would, then opens the board.
    static void OpenBoard()
    {
        // The board list opens Item-001 and then Item-000 inside it. The final wait gives the
        // board time to set up before any tile is tapped.
        Run("press NorvitiaAdInterstitial.ButtonMaybeLater", "press SceneMain.ButtonBoards", "click Item-001", "click Item-000", "wait 2");
    }

    static object Saved(string key)
    {
        // Reads from a new Savegame loaded from storage rather than from the running game's copy.
        // A value only shows up here once the game has written it out. The result is null when the
        // key was never stored or has been removed.
        Savegame saved = new Savegame();
        saved.LoadItems(false);
        SavegameItem item = saved.GetSavegameItem(key, false);
        return item == null ? null : item.Value;
    }

    // A later launch (the first one offers the tutorial), as a player comes back.
    void LaterLaunch()
    {
        // The first launch is only there to be quit. The second start uses the same data folder
        // and the same server.
        Start();
        Run("quit");
        Start(sameData: true);
    }

    // Opens the first board of the first group and taps free pairs of one type (shuffling when there is none) to its end.
    static void PlayBoard()
    {
        OpenBoard();
        Board board = Main.TheBoard;
        // The cap of 50 moves means a board that never completes fails the assertion below instead
        // of looping forever.
        for (int moves = 0; moves < 50 && board.BoardState == Board.BOARD_STATE.PLAYING; moves++)
        {
            // Finds the first ordered pair of two different matchable tiles with equal TileType.
            // The result is null when no such pair exists, which leads to a shuffle.
            Tile[] pair = board.MatchableList.SelectMany(a => board.MatchableList.Where(b => b != a && b.TileType == a.TileType).Select(b => new[] { a, b })).FirstOrDefault();
            Run(pair == null ? new[] { "press GameMenuBehaviour.ButtonShuffle" } : new[] { "tap " + pair[0].name, "tap " + pair[1].name });
        }
        Assert.Equal(Board.BOARD_STATE.COMPLETED, board.BoardState);
    }

    [Fact]
    public void OptionsShowValuesVolumesApplyAtOnceCheckboxesAppliedAndSavedOnClose()
    {
        Start();
        Run("press GameMenuBehaviour.ButtonOptions");
        Assert.Contains("TransformPanelRightOptions", GameHost.Show());
        // These are the defaults on a fresh data folder: music at 0.4, shadows on, time display
        // off.
        Assert.Equal(0.4f, Options.ScollBarMusic.Value);
        Assert.True(Options.ToggleShadows.IsOn);
        Assert.False(Options.ToggleTime.IsOn);

        Run("slide ScollBarMusic 0.2", "slide ScollBarSound 0.3");
        // The sliders act on the audio sources right away, while the panel is still open.
        Assert.Equal(0.2f, Main.TheMusicPlayer.TheAudioSource.volume);
        Assert.Equal(0.3f, tk2dUIAudioManager.Instance.audioSrc.volume);
        Run("click CheckboxTime", "click CheckboxShadows", "click CheckboxSortOnStars", "click CheckboxQuickMatch", "click CheckboxMatchesLeft");
        // Clicking a checkbox only flips it. Globals.options keeps its old value until the panel
        // closes.
        Assert.False(Globals.options.ShowTime);

        // Pressing the options button a second time closes the panel. Closing applies the
        // checkboxes, shows the time and matches-left labels, and saves everything.
        Run("press GameMenuBehaviour.ButtonOptions");
        Assert.True(Main.TextTime.gameObject.activeSelf && Main.TextMatchesLeft.gameObject.activeSelf);
        // Each value is read back from storage under "s.o." plus its key. The shadows checkbox is
        // saved as DarkenLockedTiles, now false. The sound volume is stored as the string "0.3".
        Assert.Equal(new object[] { true, false, true, true, true, "0.3" },
            new[] { "ShowTime", "DarkenLockedTiles", "SortOnStars", "QuickMatch", "ShowMatchesLeft", "SoundVolume" }.Select(k => Saved("s.o." + k)));

        Run("quit");
        // The relaunch shows that the music volume, which was set only by the slider, and the
        // checkbox values were loaded from the save.
        Start(sameData: true);
        Assert.Equal(0.2f, Main.TheMusicPlayer.TheAudioSource.volume);
        Assert.True(Globals.options.ShowTime && Globals.options.QuickMatch && !Globals.options.DarkenLockedTiles);
    }

    [Fact]
    public void LanguageAsksOnceMovesOnReloadsEveryTextAndIsKept()
    {
        Start();
        // The English text is kept so it can be compared after the switch, proving the texts were
        // reloaded.
        string english = Text("tutorial touch");
        Run("press GameMenuBehaviour.ButtonOptions", "press OptionsBehaviour.ButtonLanguage");
        Assert.Contains(Text("CHANGE LANGUAGE"), GameHost.Show());
        // Confirming the first change moves from English to Finnish. The flag sprite, the button
        // label and the open tutorial label all pick up the new language.
        Run("press MessageBoxBehaviour.ButtonConfirm");
        string screen = GameHost.Show();
        Assert.Equal("finnish", Globals.options.Language);
        Assert.Contains("sprite SpriteFlag: flag-finnish", screen);
        Assert.Contains("text LabelButtonLanguage: Suomi", screen);
        Assert.Contains("text LabelTutorialMessage: " + Text("tutorial touch"), screen);
        Assert.NotEqual(english, Text("tutorial touch"));

        // The second press asks nothing and goes straight on to French, so the confirmation
        // appears only once.
        Run("press OptionsBehaviour.ButtonLanguage");
        Assert.False(Main.TheMessageBoxBehaviour.IsActive);
        Assert.Equal("french", Globals.options.Language);

        // Closing the panel before quitting saves the language, and the relaunch then shows it on
        // the flag and the button.
        Run("press GameMenuBehaviour.ButtonOptions", "quit");
        Start(sameData: true);
        Run("press GameMenuBehaviour.ButtonOptions");
        Assert.Contains("sprite SpriteFlag: flag-french", GameHost.Show());
        Assert.Contains("text LabelButtonLanguage: Français", GameHost.Show());
    }

    [Fact]
    public void TilesetDownloadsOnceIsCachedAndApplied()
    {
        Start();
        // The flags tileset is not on disk yet, so clicking it starts a download and shows the
        // downloading text.
        Run("press GameMenuBehaviour.ButtonOptions", "click flags");
        Assert.Contains(Text("downloading"), GameHost.Show());
        Run("wait 5");
        Assert.Contains(Text("download finished"), GameHost.Show());
        // The download is stored under the tilesets folder with a .bin extension. Its bytes are
        // identical to the PNG the server sent.
        string cached = Path.Combine(data, "tilesets", "sctileset-flags-2x.bin");
        Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, Assets + "tilesets/sctileset-flags-2x.png")), File.ReadAllBytes(cached));
        Assert.Equal("flags", Globals.options.Tileset);
        Assert.Equal("flags", Main.TheTileset.ID);
        Assert.Equal(512, Main.ScDataTileset.inst.materialInsts[0].mainTexture.width);

        Run("press GameMenuBehaviour.ButtonOptions", "click classic1");
        Assert.Equal("classic1", Main.TheTileset.ID);
        // Going back to flags after classic1 loads it from the cache. The server was asked for the
        // file only once.
        Run("click flags");
        Assert.Equal("flags", Main.TheTileset.ID);
        Assert.Equal(1, Requests("sctileset-flags-2x.png"));

        // Without internet an uncached tileset cannot be fetched. The message appears and the
        // saved choice stays flags.
        Application.internetReachability = NetworkReachability.NotReachable;
        Run("click classic3");
        Assert.Contains(Text("download no internet"), GameHost.Show());
        Assert.Equal("flags", Globals.options.Tileset);
    }

    [Fact]
    public void BackgroundDownloadsOnWifiAsksOnMobileDataIsCachedAndApplied()
    {
        Start();
        Run("press GameMenuBehaviour.ButtonOptions", "click ScBackground-03");
        Assert.Contains(Text("background downloading"), GameHost.Show());
        Run("wait 5");
        Assert.Contains(Text("background finished"), GameHost.Show());
        // A background is cached the same way, as a .bin file under the backgrounds folder.
        Assert.True(File.Exists(Path.Combine(data, "backgrounds", "scbackground-03-2x.bin")));
        Assert.Equal("ScBackground-03", Globals.options.Background);
        Assert.Equal(1024, Main.ScDataBackground.inst.materialInsts[0].mainTexture.width);

        // On mobile data the game asks before downloading. Nothing is requested until the player
        // confirms.
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Run("press GameMenuBehaviour.ButtonOptions", "click ScBackground-04");
        Assert.Contains(Text("background ask download"), GameHost.Show());
        Assert.Equal(0, Requests("scbackground-04-2x.jpg"));
        Run("press MessageBoxBehaviour.ButtonConfirm", "wait 1");
        Assert.Equal("ScBackground-04", Globals.options.Background);
        Assert.Equal(1, Requests("scbackground-04-2x.jpg"));
    }

    [Fact]
    public void ResetBoardsClearsEveryBoardsProgressAndSavesIt()
    {
        LaterLaunch();
        PlayBoard();
        // Finishing the board stores its progress under "s.b.standard-001"; after the reset that
        // key is gone from storage.
        Assert.NotNull(Saved("s.b.standard-001"));
        Run("press GameMenuBehaviour.ButtonOptions", "press OptionsBehaviour.ButtonResetBoards");
        Assert.Contains(Text("RESET BOARDS MESSAGE"), GameHost.Show());
        Run("press MessageBoxBehaviour.ButtonConfirm");
        Assert.DoesNotContain(Main.TheBoardGroupList.ListAllBoardDataItems, b => b.Completed);
        Assert.Null(Saved("s.b.standard-001"));
    }

    [Fact]
    public void GoalsListProgressAndRewardsAndAReachedGoalPopsAndAddsItsStars()
    {
        LaterLaunch();
        Run("press GameMenuBehaviour.ButtonGoals");
        string screen = GameHost.Show();
        Assert.Contains(Globals.goalManager.GoalCompleteBoards1.GetDescription(), screen);
        // A fresh launch shows the complete-boards goal at 0 of 3 with a reward of 3 stars.
        Assert.Contains(Text("progress") + " 0 / 3", screen);
        Assert.Contains(Text("reward") + " 3", screen);
        Globals.options.StarsCount = 250; // starman6 appears at 250 stars
        // Pressing twice closes the goals panel and opens it again, so the list is rebuilt with
        // 250 stars and starman6 gets its description.
        Run("press GameMenuBehaviour.ButtonGoals", "press GameMenuBehaviour.ButtonGoals");
        Assert.Equal(Globals.goalManager.GoalStarman6.GetDescription(), Globals.goalManager.GoalStarman6.GoalItem.LabelGoalDescription.text);
        // Stars go back to 0 so the star total checked after the board comes only from that board
        // and its goals.
        Globals.options.StarsCount = 0;

        Run("press GameMenuBehaviour.ButtonGoals");
        PlayBoard();
        GoalManager goals = Globals.goalManager;
        Run("wait 1");
        // The popup joins the heading and the goal description with the same "\\n" form that Text
        // produces.
        Assert.Contains(Text("goal completed") + "\\n" + goals.GoalFastGamer1.GetDescription(), GameHost.Show());
        // The wait lets every queued goal popup finish before the reached goals are counted.
        Run("wait 24");
        List<Goal> reached = goals.ListGoals.Where(g => g.Obtained).ToList();
        // xUnit's Subset checks that the second set is contained in the first, so all three
        // fast-gamer goals must be among the reached ones.
        Assert.Subset(new HashSet<Goal>(reached), new HashSet<Goal> { goals.GoalFastGamer1, goals.GoalFastGamer2, goals.GoalFastGamer3 });
        // The star count must equal the board's completed stars plus the StarReward of every
        // reached goal.
        Assert.Equal(Main.TheBoardList.CurrentBoardData.GetNumCompletedStars() + reached.Sum(g => g.StarReward), Globals.options.StarsCount);

        Run("press GameMenuBehaviour.ButtonGoals");
        // One finished board moves the complete-boards goal to 1 of 3. Fast gamer 3 is shown as
        // obtained.
        Assert.Contains(Text("progress") + " 1 / 3", GameHost.Show());
        Assert.True(Globals.goalManager.GoalFastGamer3.GoalItem.SpriteObtained.gameObject.activeInHierarchy);
    }

    [Fact]
    public void HelpTextAndShareButtonsOpenTheirAddressesOrSayOffline()
    {
        Start();
        Run("press GameMenuBehaviour.ButtonOptions", "press OptionsBehaviour.ButtonHelp");
        Assert.Contains("TransformPanelRightHelp", GameHost.Show());
        Assert.Contains(Text("HELP STARS"), GameHost.Show());
        // The first press opens the share panel. Only the three ShareListBehaviour buttons write
        // OpenURL lines, checked here in press order.
        Run("press OptionsBehaviour.ButtonMoreGames", "press ShareListBehaviour.ButtonWebsite", "press ShareListBehaviour.ButtonMoreGames", "press ShareListBehaviour.ButtonNewsletter");
        Assert.Contains("TransformPanelRightShare", GameHost.Show());
        Assert.Equal(new[] { "OpenURL http://www.examplestudio.example/", "OpenURL market://search?q=pub:\"Example Studio\"", "OpenURL http://www.examplestudio.example/newsletter/" },
            Engine.LogLines.Where(l => l.StartsWith("OpenURL")));

        Application.internetReachability = NetworkReachability.NotReachable;
        Run("press ShareListBehaviour.ButtonMoreGames");
        Assert.Contains(Text("internet unavailable"), GameHost.Show());
        // Offline, the button shows a message instead, and the count of opened addresses stays at
        // three.
        Assert.Equal(3, Engine.LogLines.Count(l => l.StartsWith("OpenURL")));
    }

    [Fact]
    public void WeeklyNotificationsAtStartAllCancelledWhenTurnedOff()
    {
        Start();
        string weekly = Text("notification weekly").Replace("#", Globals.GAMENAME);
        DateTime now = DateTime.Now;
        DateTime from = now.Hour < 10 || now.Hour > 22 ? now.Date.AddHours(11) : now; // outside 10:00 to 22:00 the game counts from 11:00
        // Each delay is turned into days from the base time and rounded. For example, at 23:30 the
        // base is 11:00 the same day, and a notification a week later rounds to 7.
        Assert.Equal(new double[] { 7, 10, 14 }, EtceteraAndroid.ScheduledNotifications.Values.Select(n => Math.Round((now.AddSeconds(n.secondsFromNow) - from).TotalDays)));
        Assert.All(EtceteraAndroid.ScheduledNotifications.Values, n => Assert.Equal(weekly, n.subtitle));

        // Turning notifications off only takes effect when the panel closes. Closing cancels every
        // scheduled one, and none come back on the relaunch.
        Run("press GameMenuBehaviour.ButtonOptions", "click CheckboxNotifications", "press GameMenuBehaviour.ButtonOptions");
        Assert.Empty(EtceteraAndroid.ScheduledNotifications);
        Run("quit");
        Start(sameData: true);
        Assert.Empty(EtceteraAndroid.ScheduledNotifications);
    }

    [Fact]
    public void SongsFollowEachOtherAtMusicVolumeAndSoundsPlayAtSoundVolume()
    {
        LaterLaunch();
        AudioSource music = Main.TheMusicPlayer.TheAudioSource;
        AudioClip first = music.clip;
        Assert.True(music.isPlaying);
        // Six seconds of waiting is enough for the first song to end; another clip then plays at
        // the default volume of 0.4.
        Run("wait 6");
        Assert.True(music.isPlaying);
        Assert.NotEqual(first, music.clip);
        Assert.Equal(0.4f, music.volume);

        Run("press GameMenuBehaviour.ButtonOptions", "slide ScollBarSound 0.3", "press GameMenuBehaviour.ButtonOptions");
        OpenBoard();
        Board board = Main.TheBoard;
        // First here, unlike FirstOrDefault, makes the test fail at once if the new board offers
        // no pair.
        Tile[] pair = board.MatchableList.SelectMany(a => board.MatchableList.Where(b => b != a && b.TileType == a.TileType).Select(b => new[] { a, b })).First();
        Run("tap " + pair[0].name, "tap " + pair[1].name, "press SceneMain.ButtonHint");
        SoundCore sound = Main.TheSoundCore;
        // A tile tap plays one of the two hit clips. The match and the hint each use their own
        // clip. All play at the sound volume set above, 0.3, and not at the music volume.
        Assert.Contains(sound.AudioSources, s => (s.clip == sound.SoundTileHit1 || s.clip == sound.SoundTileHit2) && s.volume == 0.3f);
        Assert.Contains(sound.AudioSources, s => s.clip == sound.SoundTileMatch && s.volume == 0.3f);
        Assert.Contains(sound.AudioSources, s => s.clip == sound.SoundHint && s.volume == 0.3f && s.isPlaying);

        MusicPlayer player = Main.TheMusicPlayer;
        // An empty entry is placed between two real songs, and random picking is turned on.
        player.Songs = new[] { player.Songs[0], null, player.Songs[1] };
        player.PickRandomSong = true;
        Run("wait 20"); // random songs go on past an empty entry once the others have played
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void ResizeRedoesTheLayoutAndOnlyAPcBuildHasTheFullscreenCheckbox()
    {
        LaterLaunch();
        Run("press GameMenuBehaviour.ButtonOptions", "press GameMenuBehaviour.ButtonOptions");
        // Outside a PC build the fullscreen checkbox is not created at all, so neither the field
        // nor any object by that name exists.
        Assert.Null(Options.GoCheckboxFullscreen);
        Assert.DoesNotContain(Engine.AllGameObjects, g => g.name == "CheckboxFullscreen");
        Transform boards = Main.TheGameMenuBehaviour.ListButtons[0].transform;
        // This is the first menu button's place at the starting screen size. It moves to (-350,
        // 226) after the resize to 800 by 600.
        Assert.Equal(new Vector2(-462, 310), (Vector2)boards.localPosition);
        GameObject label = new GameObject("AnchoredLabel"); // no anchor, so it keeps its place plus the offsets
        label.transform.localPosition = new Vector3(100, 50, 0);
        GuiAnchor anchor = label.AddComponent<GuiAnchor>();
        anchor.anchorOffset = new Vector2(10, 5);
        anchor.tk2dTextMesh = label.AddComponent<tk2dTextMesh>();
        anchor.tk2dTextMesh.text = "abc";
        anchor.tk2dUIScrollableArea = label.AddComponent<tk2dUIScrollableArea>();
        anchor.tk2dUIScrollableAreaVisibleAreaLengthSubtract = 100;
        Run("wait 1", "resize 800 600");
        Assert.Equal(new Vector2(-350, 226), (Vector2)boards.localPosition);
        Vector2 text = anchor.tk2dTextMesh.GetEstimatedMeshBoundsForString("abc").size;
        // The expected place is the start plus the offset plus the estimated text size: (100 + 10
        // + text width, 50 + 5 + text height).
        Assert.Equal(new Vector2(110 + text.x, 55 + text.y), (Vector2)label.transform.localPosition);
        Assert.Equal(500, anchor.tk2dUIScrollableArea.VisibleAreaLength); // Y axis: the height less 100
        Assert.Equal(610, SceneMain.POSITION_MAIN_PANEL_HIDE.y);

        // A new start as a PC build. Here the options panel does show the fullscreen checkbox, and
        // each press toggles Screen.fullScreen.
        GameHost.Start(false, NorvitiaPlatform.PlatformType.PC);
        Run("press GameMenuBehaviour.ButtonOptions");
        Assert.True(Options.GoCheckboxFullscreen.activeInHierarchy);
        Assert.False(Options.ToggleFullscreen.IsOn);
        Run("press OptionsBehaviour.CheckedFullscreen");
        Assert.True(Screen.fullScreen);
        Run("press OptionsBehaviour.CheckedFullscreen");
        Assert.False(Screen.fullScreen);
    }

    // ---- the rules ----

    [Fact]
    public void DownloadManagerRetriesThreeTimesThenFailsOnAnImageUnder100Pixels()
    {
        // A private web root under the temp folder, so the altered image is served in place of the
        // real one.
        string root = Path.Combine(Path.GetTempPath(), "mahjong-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "app/assets/mahjongsolitaireepic/tilesets"));
        byte[] png = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, Assets + "tilesets/sctileset-food-2x.png"));
        // PNG keeps the image width big-endian in bytes 16 to 19. Writing 0 and 99 into the two
        // low bytes makes a width under 65536 read as 99 pixels.
        png[18] = 0;
        png[19] = 99;
        File.WriteAllBytes(Path.Combine(root, "app/assets/mahjongsolitaireepic/tilesets/sctileset-food-2x.png"), png);
        Start(wwwRoot: root);
        Run("press GameMenuBehaviour.ButtonOptions", "click food", "wait 6");
        // One first try plus MAX_RETRIES retries. For example, with 3 retries the server sees 4
        // requests.
        Assert.Equal(DownloadManager.MAX_RETRIES + 1, Requests("sctileset-food-2x.png"));
        Assert.Contains(Text("download failed"), GameHost.Show());
        // A failed download leaves no tilesets folder behind, and the tileset stays classic1.
        Assert.False(Directory.Exists(Path.Combine(data, "tilesets")));
        Assert.Equal("classic1", Main.TheTileset.ID);
    }

    [Fact]
    public void SelectedBackgroundPremiumNeedsAPackThenDownloads()
    {
        Start();
        Run("press GameMenuBehaviour.ButtonOptions", "click ScBackground-09");
        Assert.Contains(Text("background premium"), GameHost.Show());
        Run("press MessageBoxBehaviour.ButtonConfirm");
        Assert.Contains("TransformPanelRightUpgrade", GameHost.Show());
        // Confirming the premium message only opens the upgrade panel; nothing is downloaded
        // without the pack.
        Assert.Equal(0, Requests("scbackground-09-2x.jpg"));

        Billing.ApproveNextPurchase("pack1");
        // After the approved purchase the thanks message is confirmed. The same background then
        // downloads once and is kept.
        Run("press UpgradeBehaviour.ButtonBuyPack1", "press MessageBoxBehaviour.ButtonConfirm", "press GameMenuBehaviour.ButtonOptions", "click ScBackground-09", "wait 1");
        Assert.Equal(1, Requests("scbackground-09-2x.jpg"));
        Assert.Equal("ScBackground-09", Globals.options.Background);
    }

    [Fact]
    public void SelectedBackgroundOfflineSaysSoUnlessTheCachePathHoldsIt()
    {
        Start(offline: true);
        Directory.CreateDirectory(Path.Combine(data, "backgrounds"));
        // A cached copy of background 06 is placed by hand under the name the game uses for its
        // cache: lower case with .bin.
        File.Copy(Path.Combine(AppContext.BaseDirectory, Assets + "backgrounds/scbackground-06-2x.jpg"), Path.Combine(data, "backgrounds/scbackground-06-2x.bin"));
        Run("press GameMenuBehaviour.ButtonOptions", "click ScBackground-05");
        Assert.Contains(Text("background no internet"), GameHost.Show());
        // Background 05 has no cached copy and is refused offline. Background 06 loads from the
        // cache with no request made at all.
        Run("press MessageBoxBehaviour.ButtonConfirm", "click ScBackground-06");
        Assert.Equal("ScBackground-06", Globals.options.Background);
        Assert.Equal(1024, Main.ScDataBackground.inst.materialInsts[0].mainTexture.width);
        Assert.Empty(server.Requests);
    }

    [Fact]
    public void GoalProgressAndCheckGoalsObtainEachReachedGoalOnce()
    {
        Start();
        GoalManager goals = Globals.goalManager;
        Assert.False(goals.CheckGoals()); // no board completed: no fastest time yet
        goals.NumCompletedBoards = 10;
        goals.FastestTimeOnAnyBoard = 100;
        Assert.True(goals.CheckGoals());
        // With 10 boards and a fastest time of 100, exactly these four goals are obtained, in list
        // order.
        Assert.Equal(new[] { "completeboards1", "completeboards2", "fastgamer1", "fastgamer2" }, goals.ListGoals.Where(g => g.Obtained).Select(g => g.ID));
        // The second call finds nothing new, because a goal already obtained is not counted again.
        Assert.False(goals.CheckGoals());
    }
}
