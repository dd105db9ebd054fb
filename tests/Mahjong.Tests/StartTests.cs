// First launch, later launch and the tutorial, through the host.
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class StartTests
{
    static Board TheBoard { get { return SceneMain.Instance.TheBoard; } }

    // A free pair of the same type, named as the host's tap finds them.
    static string[] FreePair()
    {
        var free = TheBoard.BoardList.Where(t => t.IsMatchable()).ToList();
        // This takes the first type with at least two free tiles. If no free pair exists, First
        // throws.
        var pair = free.GroupBy(t => t.TileType).First(g => g.Count() >= 2).Take(2).ToArray();
        return new[] { pair[0].name, pair[1].name };
    }

    static void MatchAPair()
    {
        foreach (string tile in FreePair())
        {
            // Taps go by GameObject name, then a wait lets the match finish.
            GameHost.Run("tap " + tile);
        }
        GameHost.Run("wait 2");
    }

    [Fact]
    public void FirstLaunchShowsTheStartupPanelAndSetsUpTheGame()
    {
        // The folder is kept so the saved preferences file can be read after quitting.
        string data = TestData.FreshFolder();
        GameHost.Start();

        string screen = GameHost.Show();
        Assert.Contains("panels: TransformPanelRightStartup", screen);
        Assert.Contains("LabelTutorialMessage: " + Globals.textManager.GetText("tutorial touch"), screen);
        Assert.Equal("classic1", SceneMain.Instance.TheOptionsBehaviour.CurrentTilesetItem.Tileset);
        Assert.Equal("ScBackground-01", SceneMain.Instance.TheOptionsBehaviour.CurrentBackgroundItem.Background);
        // A first launch leaves three scheduled notifications and clears FirstLaunch before the
        // test looks.
        Assert.Equal(3, EtceteraAndroid.ScheduledNotifications.Count);
        Assert.NotNull(NorvitiaNetwork.Instance);
        Assert.False(Globals.options.FirstLaunch);

        GameHost.Run("quit");
        // Quitting writes playerprefs.txt in the data folder with a save entry.
        Assert.Contains("save=", File.ReadAllText(Path.Combine(data, "playerprefs.txt")));
    }

    [Fact]
    public void TutorialOpensItsBoardAndFollowsTheMatches()
    {
        TestData.FreshFolder();
        GameHost.Start();
        GameHost.Run("press StartupBehaviour.ButtonTutorialTouch");
        Assert.Equal("standard/tutorial", SceneMain.Instance.TheBoardList.CurrentBoardData.BoardFile);
        Assert.Contains(Globals.textManager.GetText("tutorial match"), GameHost.Show());

        MatchAPair();
        // After two matches the tutorial moves on to its last message.
        MatchAPair();
        Assert.Contains(Globals.textManager.GetText("tutorial last"), GameHost.Show());

        // Match pairs until the board leaves PLAYING; the tutorial is then no longer active.
        while (TheBoard.BoardState == Board.BOARD_STATE.PLAYING)
        {
            MatchAPair();
        }
        Assert.False(SceneMain.Instance.TheTutorial.IsActive);
        Assert.Equal(Board.BOARD_STATE.COMPLETED, TheBoard.BoardState);
        Assert.Contains("TransformPanelFinished", GameHost.Show());
    }

    [Fact]
    public void LaterLaunchRestoresOptionsProgressAndTheBoardInPlay()
    {
        TestData.FreshFolder();
        GameHost.Start();
        GameHost.Run("press StartupBehaviour.ButtonTutorialTouch");
        // Finishing the tutorial first makes this a normal later run.
        while (TheBoard.BoardState == Board.BOARD_STATE.PLAYING)
        {
            MatchAPair();
        }
        Globals.options.MusicVolume = 0.25f;
        GameHost.Run("press SceneMain.ButtonBoards");
        // Item-001 is boards 1-100 and Item-000 is board 1, which is played to the end.
        GameHost.Run("click Item-001");
        GameHost.Run("click Item-000");
        while (TheBoard.BoardState == Board.BOARD_STATE.PLAYING)
        {
            MatchAPair();
        }
        GameHost.Run("press SceneMain.ButtonNext");
        string boardFile = SceneMain.Instance.TheBoardList.CurrentBoardData.BoardFile;
        // One match on the next board leaves it in play with a single undo entry.
        MatchAPair();
        // Tiles are recorded as name=type and sorted, so the check after restart does not depend
        // on list order.
        string[] tilesLeft = TheBoard.BoardList.Where(t => t.State != Tile.TILE_STATE.MATCHED).Select(t => t.name + "=" + t.TileType).OrderBy(s => s).ToArray();
        int time = (int)TheBoard.BoardTime;
        GameHost.Run("quit");

        // Start runs again without FreshFolder, so the same data folder is read back.
        GameHost.Start();
        Assert.Equal(0.25f, Globals.options.MusicVolume);
        Assert.True(SceneMain.Instance.TheBoardGroupList.ListAllBoardDataItems.First(b => b.BoardFile == "standard/001").Completed);
        Assert.Equal(Board.BOARD_STATE.PLAYING, TheBoard.BoardState);
        Assert.Equal(boardFile, SceneMain.Instance.TheBoardList.CurrentBoardData.BoardFile);
        Assert.Equal(tilesLeft, TheBoard.BoardList.Where(t => t.State != Tile.TILE_STATE.MATCHED).Select(t => t.name + "=" + t.TileType).OrderBy(s => s).ToArray());
        Assert.Single(TheBoard.UndoList);
        // Only whole seconds of the board clock are compared.
        Assert.Equal(time, (int)TheBoard.BoardTime);
    }

    [Fact]
    public void LaterLaunchWithoutABoardShowsTheStartupPanel()
    {
        TestData.FreshFolder();
        GameHost.Start();
        // Quitting right after the first launch leaves no board in play.
        GameHost.Run("quit");

        GameHost.Start();
        Assert.Contains("panels: TransformPanelRightStartup", GameHost.Show());
        // The startup panel returns without the tutorial message, and with the menu button active.
        Assert.DoesNotContain(Globals.textManager.GetText("tutorial touch"), GameHost.Show());
        Assert.NotEqual(Board.BOARD_STATE.PLAYING, TheBoard.BoardState);
        Assert.True(SceneMain.Instance.GoButtonMenu.activeSelf);
    }
}
