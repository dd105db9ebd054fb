// Through the host: credits and its codes against the server stand-in, message boxes, the back and menu keys, the
// cloud-sync popup; then the rules they rest on. No test makes a valid number code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CreditsKeysTests : IDisposable
{
    /// <summary>
    /// Created by the first Start of a test and kept across later Starts, so request counts and
    /// uploaded codes span every data folder the test uses.
    /// </summary>
    NorvitiaServer.Server server;

    public void Dispose()
    {
        server?.Dispose();
        // Clearing the host map means no later test in the process reads this test's port.
        Environment.SetEnvironmentVariable("WWW_HOST_MAP", null);
    }

    static SceneMain Main
    {
        get { return SceneMain.Instance; }
    }

    static MessageBoxBehaviour Box
    {
        get { return SceneMain.Instance.TheMessageBoxBehaviour; }
    }

    /// <summary>
    /// Fails with the command and its result when a result begins with "error"; the outputs are
    /// joined by newlines, so callers can split them again.
    /// </summary>
    static string Run(params string[] commands)
    {
        List<string> output = new List<string>();
        foreach (string command in commands)
        {
            string result = GameHost.Run(command);
            Assert.False(result.StartsWith("error"), command + ": " + result);
            output.Add(result);
        }
        return string.Join("\n", output);
    }

    /// <summary>
    /// A missing id gives an empty string; carriage returns are dropped and line feeds become a
    /// literal backslash-n, the form the tests look for in show output.
    /// </summary>
    static string Text(string id)
    {
        return Globals.textManager.GetText(id, string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n");
    }

    // A fresh data folder (or the same one), the server stand-in on a free loopback port, then the game.
    string Start(bool sameData = false, string data = null)
    {
        // The data argument counts only with sameData; otherwise a new folder is made and returned
        // for a later restart on it.
        data = sameData ? data : TestData.FreshFolder();
        server = server ?? new NorvitiaServer.Server();
        Environment.SetEnvironmentVariable("WWW_HOST_MAP", server.HostMap);
        GameHost.Start();
        return data;
    }

    // A later launch: the first launch (tutorial message) done and closed.
    void Launch()
    {
        string data = Start();
        GameHost.Quit();
        // Restarting on the first folder skips the first-launch tutorial.
        Start(true, data);
    }

    // What the player does to enter a code on the open credits panel; returns the message box's text after it, if any.
    static string Code(string code)
    {
        // The code box opens after five presses of the code button; the assertion fails the test
        // if they did not open it with the OK prompt.
        for (int i = 0; i < 5; i++)
        {
            Run("press CreditsBehaviour.ButtonCode");
        }
        Assert.Equal("Press OK to enter code.", Box.LabelMessage.CommittedText);
        // Confirm opens the keyboard, the code is typed, and the one-second wait gives the code
        // time to act before the box is read.
        Run("press MessageBoxBehaviour.ButtonConfirm", "type " + code, "wait 1");
        // Null means the code closed the box without a message, as the load codes and dailyrow do.
        return Box.IsActive ? Box.LabelMessage.CommittedText : null;
    }

    int Requests(string request)
    {
        // Matches whole "METHOD /path" strings, such as "POST /uploadsave.php".
        return server.Requests.Count(r => r == request);
    }

    static string SavedValue(string key)
    {
        // A new Savegame loaded from storage shows what was written there, not what Globals holds
        // in memory.
        Savegame saved = new Savegame();
        saved.LoadItems(false);
        SavegameItem item = saved.GetSavegameItem(key, false);
        // Convert.ToString turns a stored true into "True" and 1000 into "1000"; a missing key
        // gives null.
        return item == null ? null : Convert.ToString(item.Value);
    }

    static List<Tile> Left()
    {
        return Main.TheBoard.BoardList.Where(t => t.State != Tile.TILE_STATE.MATCHED).ToList();
    }

    // Board 1 of the first group, then one free pair matched.
    static void PlayOnePair()
    {
        Run("press SceneMain.ButtonBoards", "click Item-001", "click Item-000", "wait 2");
        // Takes the first tile type with at least two matchable tiles; First throws if none has
        // two, and the matched pair lowers Left by two.
        Tile[] pair = Left().Where(t => t.IsMatchable()).GroupBy(t => t.TileType).First(g => g.Count() >= 2).Take(2).ToArray();
        Run("tap " + pair[0].name, "tap " + pair[1].name, "wait 1");
    }

    // ---- the jobs ----

    [Fact]
    public void CreditsShowTextsAndVersion_AndSaveCodeRoundTripsThroughTheServer()
    {
        Start();
        string screen = Run("press OptionsBehaviour.ButtonCredits", "show");
        Assert.Contains("TransformPanelRightCredits", screen.Split('\n')[1]);
        Assert.Contains("text LabelCreditsVersion: Mahjong Solitaire Epic v2.2.2", screen);
        Assert.Contains("text LabelCreditsCreated: " + Text("credits created by"), screen);
        Assert.Contains("text LabelCreditsNamesCreated: Norvitia Games", screen);
        Assert.Contains("text LabelCreditsThanksMessage: " + Text("CREDITS THANKS"), screen);

        // No box appears; dailyrow obtains the in-a-row goals, which the save uploaded next then
        // carries.
        Assert.Null(Code("dailyrow"));
        Assert.Equal("Success!", Code("saveabc"));
        Assert.Equal(1, Requests("POST /uploadsave.php"));

        // Another device: load abc replaces its save and quits; the next start has the uploaded progress.
        string other = Start();
        Run("press OptionsBehaviour.ButtonCredits");
        Assert.False(Globals.goalManager.GoalDailyExclusiveInRow1.Obtained);
        Assert.Null(Code("loadabc"));
        Assert.True(Engine.QuitRequested);
        // A load code ends in a quit request, so the progress shows only after restarting on that
        // folder.
        Start(true, other);
        Assert.True(Globals.goalManager.GoalDailyExclusiveInRow1.Obtained);
        Assert.True(Globals.goalManager.GoalDailyExclusiveInRow2.Obtained);
    }

    [Fact]
    public void MessageBoxesAnswerTheirCallers()
    {
        Launch();
        // OK: the credits' box, whose OK opens the code keyboard.
        Run("press OptionsBehaviour.ButtonCredits");
        for (int i = 0; i < 5; i++)
        {
            Run("press CreditsBehaviour.ButtonCode");
        }
        // An OK-only box hides its cancel button.
        Assert.False(Box.GoButtonCancel.activeSelf);
        TouchScreenKeyboard before = TouchScreenKeyboard.Current;
        Run("press MessageBoxBehaviour.ButtonConfirm");
        Assert.False(Box.IsActive);
        // Confirming opened a new on-screen keyboard, so Current is a different object.
        Assert.NotSame(before, TouchScreenKeyboard.Current);
        // Clears the code entry before the board part begins.
        Run("type nothing", "press MessageBoxBehaviour.ButtonConfirm", "key Escape");

        // Yes/No: restarting the board; No and back leave it, Yes restarts it.
        PlayOnePair();
        int left = Left().Count;
        Run("press SceneMain.ButtonRestartBoard", "press MessageBoxBehaviour.ButtonCancel");
        Assert.False(Box.IsActive);
        Run("press SceneMain.ButtonRestartBoard", "key Escape");
        Assert.False(Box.IsActive);
        Assert.Equal(left, Left().Count);
        Run("press SceneMain.ButtonRestartBoard", "press MessageBoxBehaviour.ButtonConfirm", "wait 1");
        // Restart returns the pair matched by PlayOnePair, so two more tiles are left.
        Assert.Equal(left + 2, Left().Count);

        // KEY: the key entry upper-cases, strips spaces and keeps at most its length.
        Run("press UpgradeBehaviour.NorvitiaRestore", "click TextInput", "type ab cd-ef gh ij kl mn op qr st uv wx yz 12 34 56");
        // The typed text strips and upper-cases to 33 characters, keeping the hyphen; only the
        // first 30 stay, so "456" is dropped.
        Assert.Equal("ABCD-EFGHIJKLMNOPQRSTUVWXYZ123", Box.TextInput.Text);
        Run("press MessageBoxBehaviour.ButtonCancel");
        Assert.False(Box.IsActive);
    }

    [Fact]
    public void EscapeClosesInOrder_TwiceOnTheBoardQuits_MenuTogglesThePuzzleMenu()
    {
        Launch();
        // Escape unwinds one layer at a time: the box, then the board list back to the groups,
        // then no main panel, without quitting.
        Run("press SceneMain.ButtonBoards", "click Item-001", "press OptionsBehaviour.ButtonResetBoards");
        Assert.True(Box.IsActive);
        Run("key Escape");
        Assert.False(Box.IsActive);
        Assert.True(Main.TheBoardList.IsActive);
        Run("key Escape");
        Assert.False(Main.TheBoardList.IsActive);
        Assert.True(Main.TheBoardGroupList.IsActive);
        Run("key Escape");
        Assert.Null(Main.CurrentMainPanel);
        Assert.False(Engine.QuitRequested);

        Run("press SceneMain.ButtonBoards", "click Item-000", "wait 2");
        // The puzzle menu button shows only once a board is open, and the Menu key toggles that
        // menu.
        Assert.True(Main.GoButtonPuzzleMenu.activeInHierarchy);
        Run("key Menu");
        Assert.True(Main.ThePuzzleMenuBehaviour.IsActive);
        Run("key Menu");
        Assert.False(Main.ThePuzzleMenuBehaviour.IsActive);

        // After six seconds one Escape on the board does not quit; a second right after it does.
        Run("wait 6", "key Escape");
        Assert.False(Engine.QuitRequested);
        Run("key Escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void CloudSync_FirstSilent_ThenPopups_AtMostFour()
    {
        Start();
        // Counts queued popups carrying the cloud-synced text.
        Func<int> popups = () => Main.ThePopupMessageBehaviour.ListQueuedMessages.Count(m => m.Message == Globals.textManager.GetText("CLOUD SYNCED"));
        Run("cloud save");
        Assert.Equal(0, popups());
        // The first sync shows nothing and clears FirstCloudSync.
        Assert.False(Globals.options.FirstCloudSync);
        for (int i = 0; i < 6; i++)
        {
            Run("cloud save");
        }
        // Six more syncs queue only four popups.
        Assert.Equal(4, popups());
        Assert.Contains("LabelMessage: " + Text("CLOUD SYNCED"), Run("show"));
    }

    // ---- the rules they rest on ----

    [Fact]
    public void CodeDispatch_LocalCodes_EachReachesItsBranch_UnknownIsInvalid()
    {
        string data = Start();
        Run("press OptionsBehaviour.ButtonCredits");

        string tileset = Path.Combine(data, "tilesets", "sctileset-classic2-2x.bin");
        string background = Path.Combine(data, "backgrounds", "scbackground-09-2x.bin");
        foreach (string file in new[] { tileset, background })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "cached");
        }
        Assert.Null(Code("resetcache"));
        Assert.False(File.Exists(tileset));
        Assert.False(File.Exists(background));

        Assert.Null(Code("Daily Row"));
        Assert.True(Globals.goalManager.GoalDailyExclusiveInRow1.Obtained);
        Assert.True(Globals.goalManager.GoalDailyExclusiveInRow2.Obtained);

        // The online code fetches the feed at least once more than before.
        int feed = server.Requests.Count(r => r.StartsWith("GET /app/feed/"));
        Code("online");
        Assert.True(server.Requests.Count(r => r.StartsWith("GET /app/feed/")) > feed);

        // Counts log lines starting with a prefix; the banner count is taken first because a
        // banner may already have been shown.
        Func<string, int> logged = line => Engine.LogLines.Count(l => l.StartsWith(line));
        int banners = logged("AdNetwork.ShowBanner");
        Assert.Null(Code("adtest"));
        Assert.Null(Code("adironsource"));
        Assert.Null(Code("adadmob"));
        Assert.Null(Code("adbanner"));
        // The four ad codes close without a message, and each leaves exactly one log line of its
        // own.
        Assert.Equal(1, logged("IronSource.Agent.validateIntegration"));
        Assert.Equal(1, logged("AdNetwork.ShowInterstitial ironsource"));
        Assert.Equal(1, logged("AdNetwork.ShowInterstitial admob"));
        Assert.Equal(banners + 1, logged("AdNetwork.ShowBanner"));

        Assert.Equal("OK!", Code("sendsave"));
        // sendsave posts once to the log endpoint and answers OK!.
        Assert.Equal(1, Requests("POST /logmail.php"));

        Assert.Equal("Invalid code.", Code("hello"));
        // An empty code is invalid too, and no invalid code quits.
        Assert.Equal("Invalid code.", Code(""));
        Assert.False(Engine.QuitRequested);
    }

    [Fact]
    public void CodeDispatch_SaveLoadMerge_LengthRules_ServerErrors_Merge_LoadSave()
    {
        Start();
        Run("press OptionsBehaviour.ButtonCredits");
        // Only save/load plus three letters and merge plus three reach the server; other lengths are refused as codes.
        foreach (string code in new[] { "saveab", "saveabcd", "loadab", "loadabcd", "mergeab", "mergeabcd" })
        {
            Assert.Equal("Invalid code.", Code(code));
        }
        // Refused lengths never post to the server.
        Assert.DoesNotContain(server.Requests, r => r.StartsWith("POST"));
        // Codes nobody uploaded: the server answers error.
        Assert.Equal("Error!", Code("loadzzz"));
        Assert.Equal("Error!", Code("mergezzz"));
        // Load and merge both ask downloadsave, once each.
        Assert.Equal(2, Requests("POST /downloadsave.php"));
        Assert.False(Engine.QuitRequested);

        Code("dailyrow");
        // Upper case and a space still upload under xyz, with the goals from dailyrow.
        Assert.Equal("Success!", Code("SAVE XYZ"));

        // Merge on another device: its own progress stays, the uploaded goals are added, saved, then it quits.
        string other = Start();
        Globals.options.StarsCount = 1000;
        // The pause writes the 1000 stars to storage before the merge reads it.
        Run("wait 3", "pause", "resume", "press OptionsBehaviour.ButtonCredits");
        Assert.Null(Code("mergexyz"));
        Assert.True(Engine.QuitRequested);
        // The merged save holds the uploaded goal and still holds the local stars.
        Assert.Equal("True", SavedValue("s.g.dailyexclusiveinrow1"));
        Assert.Equal("1000", SavedValue("s.o.StarsCount"));
        Start(true, other);
        Assert.True(Globals.goalManager.GoalDailyExclusiveInRow2.Obtained);

        // loadsave: save.txt becomes the save, then it quits.
        Start();
        Run("press OptionsBehaviour.ButtonCredits");
        Assert.Null(Code("loadsave"));
        Assert.True(Engine.QuitRequested);
        Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "www", "save.txt")), PlayerPrefs.GetString("save"));
        Assert.Equal(1, Requests("GET /save.txt"));
    }

    [Fact]
    public void NumberCode_WrongCheckLetter_IsRefused()
    {
        Start();
        Run("press OptionsBehaviour.ButtonCredits");
        int stars = Globals.options.StarsCount;
        // A wrong check letter grants nothing: stars, purchase state and rating flag stay as they
        // were.
        Assert.Equal("Invalid code.", Code("zzzzzzza"));
        Assert.Equal(stars, Globals.options.StarsCount);
        Assert.False(Main.TheUpgradeBehaviour.KjoptEnPakke());
        Assert.False(Globals.options.DidRate);
    }

    [Fact]
    public void Keys_ExitTapsResetAfterFiveSeconds_PcEscapeTogglesGameMenu_MenuOnlyWithItsButton()
    {
        Launch();
        // With no board open the puzzle menu button is hidden and Menu does nothing.
        Assert.False(Main.GoButtonPuzzleMenu.activeInHierarchy);
        Run("key Menu");
        Assert.False(Main.ThePuzzleMenuBehaviour.IsActive);

        // Escapes 5.5 seconds apart never count as a double press, so nothing quits.
        Run("key Escape", "wait 5.5", "key Escape", "wait 5.5", "key Escape");
        Assert.False(Engine.QuitRequested);

        // On PC, Escape toggles the game menu instead, and two more presses still do not quit.
        NorvitiaPlatform.platformType = NorvitiaPlatform.PlatformType.PC;
        bool menu = Main.TheGameMenuBehaviour.IsActive;
        Run("key Escape");
        Assert.NotEqual(menu, Main.TheGameMenuBehaviour.IsActive);
        Run("key Escape");
        Assert.Equal(menu, Main.TheGameMenuBehaviour.IsActive);
        Run("key Escape", "key Escape");
        Assert.False(Engine.QuitRequested);
    }
}
