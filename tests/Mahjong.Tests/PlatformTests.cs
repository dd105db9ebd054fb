// Platform services through the host's scenes: the upgrade panel and the store, the Norvitia feed and its house ads,
// the ad networks, the rate prompt and analytics, with the server stand-in on a free loopback port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NorvitiaServer;
using Store;
using UnityEngine;
using Xunit;

/// <summary>
/// Field initialisers give every test its own data folder and server. The constructor sets the host
/// map and resets billing and the ad network before the test calls GameHost.Start. Dispose undoes
/// the same three things.
/// </summary>
public class PlatformTests : IDisposable
{
    /// <summary>
    /// Promo is the id of the feed's house promo. PromoUrl is the exact log line written when that
    /// promo's address is opened.
    /// </summary>
    const string Promo = "solitaireepic";
    const string PromoUrl = "OpenURL https://www.games.example/solitaireepic/";

    readonly string data = TestData.FreshFolder();
    readonly Server server = new Server();

    public PlatformTests()
    {
        Environment.SetEnvironmentVariable("WWW_HOST_MAP", server.HostMap);
        Billing.Reset();
        AdNetwork.Reset();
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("WWW_HOST_MAP", null);
        server.Dispose();
        Billing.Reset();
        AdNetwork.Reset();
    }

    static SceneMain Main => SceneMain.Instance;

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            // This check is stricter than a prefix test: output containing "error" anywhere fails
            // the test.
            Assert.DoesNotContain("error", GameHost.Run(command));
        }
    }

    /// <summary>
    /// Only exact matches of the whole log line are counted.
    /// </summary>
    static int Count(string line) => Engine.LogLines.Count(l => l == line);

    /// <summary>
    /// Returns null when no message box is active, so Assert.Null means no message is showing.
    /// </summary>
    static string MessageBoxText() => Main.TheMessageBoxBehaviour.IsActive ? Main.TheMessageBoxBehaviour.LabelMessage.text : null;

    // Taps free pairs of the same type until the board is finished (shuffles at a dead end).
    static void PlayOut()
    {
        Board board = Main.TheBoard;
        Run("wait 2");
        // The loop runs while any tile is unmatched, with a cap of 100 moves. A pair is taken from
        // the free tiles found with IsMatchable.
        for (int moves = 0; moves < 100 && board.BoardList.Any(t => t.State != Tile.TILE_STATE.MATCHED); moves++)
        {
            List<Tile> free = board.BoardList.Where(t => t.State != Tile.TILE_STATE.MATCHED && t.IsMatchable()).ToList();
            Tile[] pair = free.SelectMany(a => free.Where(b => b != a && b.TileType == a.TileType).Select(b => new[] { a, b })).FirstOrDefault();
            Run(pair == null ? new[] { "press GameMenuBehaviour.ButtonShuffle" } : new[] { "tap " + pair[0].name, "tap " + pair[1].name });
        }
        // After the last match the board gets time to reach COMPLETED.
        Run("wait 3");
        Assert.Equal(Board.BOARD_STATE.COMPLETED, board.BoardState);
    }

    // A later launch with the same data folder (the first launch's tutorial message keeps the board from play).
    static void Relaunch()
    {
        GameHost.Quit();
        // The data field is left alone, so the next start reads the same saves. The start is
        // offline whenever the test has cut the network.
        GameHost.Start(Application.internetReachability == NetworkReachability.NotReachable);
    }

    static void PlayFirstBoard()
    {
        Run("press SceneMain.ButtonBoards", "click Item-001", "click Item-001");
        PlayOut();
    }

    [Fact]
    public void UpgradePanelShowsDefaultPricesAndTheUnpaidStoreUnlocksNothing()
    {
        GameHost.Start();
        Run("press GameMenuBehaviour.ButtonUpgrade");
        UpgradeBehaviour upgrade = Main.TheUpgradeBehaviour;
        Assert.True(upgrade.IsActive);
        Assert.Contains("$2.99", upgrade.LabelPack3Button.text);
        Assert.Contains("200", upgrade.LabelPack3Description.text);

        Run("press UpgradeBehaviour.ButtonBuyPack1", "press UpgradeBehaviour.ButtonRestore");
        // With no approval queued, the purchase fails and is logged once. No pack flag, pack board
        // range or message follows, and the waiting panel is closed again.
        Assert.Equal(1, Count("Billing.Purchase pack1: failed (no store here)"));
        Assert.False(upgrade.PanelWaiting.activeSelf);
        Assert.False(upgrade.attemptingPurchase);
        Assert.False(Globals.options.KulKar || Globals.options.KulKar2 || Globals.options.KulKar3);
        Assert.Equal(-1, Main.TheBoardGroupList.pack1BoardNum);
        Assert.Null(MessageBoxText());
    }

    [Fact]
    public void PurchaseTheStoreApprovesUnlocksThePackAndItsBoardsWithThanks()
    {
        GameHost.Start();
        int boards = Main.TheBoardGroupList.ListAllBoardDataItems.Count;
        Billing.ApproveNextPurchase("pack2");
        Run("press GameMenuBehaviour.ButtonUpgrade", "press UpgradeBehaviour.ButtonBuyPack2");

        Assert.True(Globals.options.KulKar2);
        Assert.False(Globals.options.KulKar || Globals.options.KulKar3);
        // Pack 2 adds 200 boards. The thanks text replaces "#" with their range; for example, if
        // pack2BoardNum is 400 it reads "401-600".
        Assert.Equal(boards + 200, Main.TheBoardGroupList.ListAllBoardDataItems.Count);
        int first = Main.TheBoardGroupList.pack2BoardNum + 1;
        Assert.Equal(Globals.textManager.GetText("thanks for your purchase").Replace("#", first + "-" + (first + 199)), MessageBoxText());
        Assert.False(Main.TheUpgradeBehaviour.PanelWaiting.activeSelf);
        Assert.Contains("premium2-001-200", Globals.options.SortBoards);
    }

    [Fact]
    public void FeedOptionsAreReadAndSavedHouseAdsHandedOnImagesCachedAndCodeOnlineShowsItsMessage()
    {
        GameHost.Start();
        Assert.Equal(1, OnlineOptions.showrating);
        Assert.Equal("admob,ironsource", OnlineOptions.interstitialsetup2);
        Assert.Equal(Promo, Main.TheNorvitiaAdBanner.PromoId);
        Assert.True(Main.TheNorvitiaAdBanner.IsReady);
        Assert.True(File.Exists(Path.Combine(data, "solitaireepic-banner.png")));
        Assert.True(File.Exists(Path.Combine(data, "solitaireepic-interstitial.png")));
        Assert.Contains("GET /app/feed/mahjongsolitaireepic.txt", server.Requests);
        Run("press NorvitiaAdInterstitial.ButtonMaybeLater", "press OptionsBehaviour.ButtonCredits");
        // After five presses on the code button a message box opens. Once it is confirmed, the
        // code "online" is typed.
        for (int i = 0; i < 5; i++)
        {
            Run("press CreditsBehaviour.ButtonCode");
        }
        Run("press MessageBoxBehaviour.ButtonConfirm", "type online");
        Assert.Equal("Online options updated.", MessageBoxText());
        GameHost.Quit();

        // Offline at the next start: the options come from the save.
        GameHost.Start(true);
        Assert.Equal(1, OnlineOptions.showrating);
        Assert.Equal("admob,ironsource", OnlineOptions.interstitialsetup2);
    }

    [Fact]
    public void HouseBannerOpensItsAddressAndTheInterstitialIsAnsweredOnce()
    {
        GameHost.Start();
        NorvitiaAdInterstitial interstitial = Main.TheNorvitiaAdInterstitial;
        Assert.True(interstitial.IsActive);
        Assert.Equal("Try Solitaire Epic, our new free game!", interstitial.LabelMessage.text);
        Run("press NorvitiaAdInterstitial.ButtonMaybeLater");
        Assert.False(interstitial.IsActive);
        // "Maybe later" opens nothing, but the interstitial is offered again on the next launch.
        Assert.Equal(0, Count(PromoUrl));

        Run("press SceneMain.ButtonNorvitiaBannerAd");
        Assert.Equal(1, Count(PromoUrl));
        // Once clicked, the banner's promo is no longer ready.
        Assert.False(Main.TheNorvitiaAdBanner.IsReady);
        GameHost.Quit();

        // Maybe later asks again at the next start; the clicked banner is not offered again.
        GameHost.Start();
        Assert.True(Main.TheNorvitiaAdInterstitial.IsActive);
        Assert.False(Main.TheNorvitiaAdBanner.IsReady);
        Run("press NorvitiaAdInterstitial.ButtonYes");
        Assert.Equal(1, Count(PromoUrl));
        Assert.False(Main.TheNorvitiaAdInterstitial.IsActive);
        GameHost.Quit();

        GameHost.Start();
        // After an answer the interstitial is neither shown nor ready on later launches.
        Assert.False(Main.TheNorvitiaAdInterstitial.IsActive);
        Assert.False(Main.TheNorvitiaAdInterstitial.IsReady);
    }

    [Fact]
    public void BannerOnMainAndFinishedPanelsInterstitialsAtStartAndEveryFewBoardsAsTheOnlineOptionsSay()
    {
        GameHost.Start();
        Run("press NorvitiaAdInterstitial.ButtonNo", "press SceneMain.ButtonBoards");
        // The board list shows the banner and the upgrade panel hides it.
        Assert.Equal(new[] { "ShowBanner admob" }, AdNetwork.Requests);
        Assert.True(NorvitiaAdSystem.Instance.isShowingBannerAd);
        Run("press GameMenuBehaviour.ButtonUpgrade");
        Assert.Equal("HideBanner admob", AdNetwork.Requests.Last());

        // Not the first launch: the startup interstitial, in the feed's network order.
        AdNetwork.Reset();
        Relaunch();
        Assert.Equal(new[] { "ShowInterstitial admob" }, AdNetwork.Requests);

        // A board finished when the completed count is a multiple of numlevelsad4: the finished panel's banner, then an interstitial.
        Globals.goalManager.NumCompletedBoards = 2 * OnlineOptions.numlevelsad4;
        Globals.options.LastShownFullscreenAd = 0; // past the spacing after the startup one
        AdNetwork.Reset();
        PlayFirstBoard();
        Run("wait 3");
        // The first two requests after the reset are left out. The last three must come in this
        // order.
        Assert.Equal(new[] { "HideBanner admob", "ShowBanner admob", "ShowInterstitial admob" }, AdNetwork.Requests.Skip(2));
    }

    [Fact]
    public void RatePromptAfterFinishedBoardsYesOpensTheStoreAndUnlocksTheRateBoards()
    {
        GameHost.Start();
        Run("press NorvitiaAdInterstitial.ButtonNo");
        Assert.Equal(1, OnlineOptions.showrating);
        Relaunch();
        PlayFirstBoard();
        // The loop plays RATE_ASK_BOARDS minus one more boards after the first. For example, with
        // 3, boards 1 and 2 end with no message and board 3 brings the prompt.
        for (int i = 1; i < NorvitiaNetwork.RATE_ASK_BOARDS; i++)
        {
            Assert.Null(MessageBoxText());
            Run("press SceneMain.ButtonNext");
            PlayOut();
        }
        Assert.Equal(Globals.textManager.GetText("rate message"), MessageBoxText());
        Run("press MessageBoxBehaviour.ButtonConfirm");

        // Yes opens the store page for Globals.ANDROIDID, sets DidRate, stops further prompts and
        // gives rateBoardNum a value.
        Assert.Equal(1, Count("OpenURL market://details?id=" + Globals.ANDROIDID));
        Assert.True(Globals.options.DidRate);
        Assert.False(Globals.options.RateShow);
        Assert.NotEqual(-1, Main.TheBoardGroupList.rateBoardNum);
    }

    [Fact]
    public void AnalyticsEventsAreLoggedWithTheirParameters()
    {
        GameHost.Start(true);
        // Each analytics service gets the platform event exactly once at start.
        Assert.Equal(1, Count("FlurryAnalytics.logEvent NorvitiaPlatform {Parameter=GooglePlay}"));
        Assert.Equal(1, Count("Analytics.CustomEvent NorvitiaPlatform {Parameter=GooglePlay}"));

        Relaunch();
        PlayFirstBoard();
        // Braces are escaped for Regex. Time and Shuffles accept any digits, Hints must be 0, and
        // the dollar sign anchors the end of the line.
        string board = @" Completed Board \{Board=" + Main.TheBoardList.CurrentBoardData.BoardNumber + @", Time=\d+, Shuffles=\d+, Hints=0\}$";
        Assert.Single(Engine.LogLines, l => Regex.IsMatch(l, "^FlurryAnalytics.logEvent" + board));
        Assert.Single(Engine.LogLines, l => Regex.IsMatch(l, "^Analytics.CustomEvent" + board));
    }

    [Fact]
    public void OnlineOptionsProcessTextReadsKeyValuePairsAndSavesThem()
    {
        GameHost.Start(true);
        // The text mixes separators and spacing: semicolons, CRLF and LF, and spaces around "=".
        // The key "unknown" and the piece "broken", which has no "=", leave every option
        // unchanged. The assertions show showad3=x ends at 0 and untouched showad2 keeps 1.
        OnlineOptions.ProcessText("showad1 = 0;\r\nnumlevelsad4=7;interstitialsetup2=admob;\nshowad3=x;unknown=1;broken");
        Assert.Equal(0, OnlineOptions.showad1);
        Assert.Equal(7, OnlineOptions.numlevelsad4);
        Assert.Equal("admob", OnlineOptions.interstitialsetup2);
        Assert.Equal(0, OnlineOptions.showad3);
        Assert.Equal(1, OnlineOptions.showad2);
        // Read values are saved under "s.oo." plus the key, which is where the offline start in
        // the feed test finds them.
        Assert.Equal(7, Globals.savegame.save.GetInt("s.oo.numlevelsad4", -1));
        Assert.Equal("admob", Globals.savegame.save.GetString("s.oo.interstitialsetup2", string.Empty));
    }

    [Fact]
    public void FullscreenAdsAreSpacedByLastShownFullscreenAd()
    {
        GameHost.Start(true);
        AdNetwork.Reset();
        // The last ad was shown half a minute less than FULLSCREEN_AD_MINUTES ago, so the spacing
        // blocks the call.
        Globals.options.LastShownFullscreenAd = Globals.GetDateTimeNowAsMinutes() - NorvitiaAdSystem.FULLSCREEN_AD_MINUTES + 0.5f;
        NorvitiaAdSystem.Instance.ShowInterstitial();
        Assert.Empty(AdNetwork.Requests);

        // Half a minute past the spacing the interstitial is shown. Showing it resets the time, so
        // the next call right after is blocked.
        Globals.options.LastShownFullscreenAd = Globals.GetDateTimeNowAsMinutes() - NorvitiaAdSystem.FULLSCREEN_AD_MINUTES - 0.5f;
        NorvitiaAdSystem.Instance.ShowInterstitial();
        Assert.Equal(new[] { "ShowInterstitial ironsource" }, AdNetwork.Requests);
        NorvitiaAdSystem.Instance.ShowInterstitial();
        Assert.Single(AdNetwork.Requests); // the one just shown starts the spacing again
    }

    [Fact]
    public void NoAdsOnceAPackIsBought()
    {
        // The pack is owned before the start, so the launch sets KulKar3.
        Billing.SetOwned("pack3");
        GameHost.Start(true);
        Assert.True(Globals.options.KulKar3);
        Globals.options.LastShownFullscreenAd = 0;
        AdNetwork.Reset();

        Run("press SceneMain.ButtonBoards");
        // With a pack owned, none of the banner, interstitial or startup calls sends any request
        // or leaves a banner showing.
        NorvitiaAdSystem.Instance.ShowBannerAd(true, false);
        NorvitiaAdSystem.Instance.ShowInterstitial();
        NorvitiaAdSystem.Instance.ShowStartupInterstitial(false);
        Assert.Empty(AdNetwork.Requests);
        Assert.False(NorvitiaAdSystem.Instance.isShowingBannerAd);
    }

    [Fact]
    public void ANewHousePromoIsOfferedAndItsClickIsAddedToTheClickedOnes()
    {
        GameHost.Start(true);
        NorvitiaAdBanner banner = Main.TheNorvitiaAdBanner;
        string image = "https://cdn.example/app/feed/solitaireepic-banner.png";
        // The already-clicked list holds ids, each led by "|", and starts with the old promo.
        PlayerPrefs.SetString(NorvitiaAdBanner.KEY_ALREADYCLICKED, "|" + Promo);
        // The banner image is placed where the game caches it, so the new promo can be ready
        // without a download.
        File.WriteAllBytes(Path.Combine(data, "solitaireepic-banner.png"), File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "www/app/feed/solitaireepic-banner.png")));
        // The feed text gives the promo id, its address and its image address, one per line.
        banner.ProcessTextFile("mahjongepic2\nhttps://www.games.example/mahjongepic2/\n" + image + "\n");
        Assert.True(banner.IsReady);
        Run("press SceneMain.ButtonNorvitiaBannerAd");
        Assert.Equal(1, Count("OpenURL https://www.games.example/mahjongepic2/"));
        // The click appends "|mahjongepic2" to the stored list, and the old entry is kept.
        Assert.Equal("|" + Promo + "|mahjongepic2", PlayerPrefs.GetString(NorvitiaAdBanner.KEY_ALREADYCLICKED));
    }
}
