// Board state through the host's scenes: undo, restart, dead ends, pan and zoom, save and resume and the daily board,
// then the rules they rest on: the unsolvable check.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardStateTests
{
    /// <summary>
    /// Both shorthands read SceneMain.Instance on every use, so after a GameHost.Start they point
    /// at the new scene's objects.
    /// </summary>
    static SceneMain Main => SceneMain.Instance;
    static Board B => Main.TheBoard;

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            // Any command whose output contains "error" anywhere, in lower case, fails the test.
            Assert.DoesNotContain("error", GameHost.Run(command));
        }
    }

    // A later launch (the first one offers the tutorial, which holds back taps on the board).
    static void LaterLaunch()
    {
        TestData.FreshFolder();
        GameHost.Start();
        GameHost.Quit();
        GameHost.Start();
    }

    // Board n of the first group, from the board groups, on a later launch.
    static void OpenBoard(int n)
    {
        LaterLaunch();
        // Item-000 is the daily item, so Item-001 opens the first group; boards inside it are
        // numbered from zero. For example, n = 5 taps Item-004 and expects the file standard/005.
        Run("press SceneMain.ButtonBoards", "click Item-001", "click Item-" + (n - 1).ToString("D3"), "wait 2");
        Assert.Equal("standard/" + n.ToString("D3"), Main.TheBoardList.CurrentBoardData.BoardFile);
    }

    static Tile[] FreePair()
    {
        // Tries every ordered pair of distinct free tiles of one type and takes the first. First
        // throws when no free pair exists, which fails the test rather than tapping nothing.
        return B.MatchableList.SelectMany(a => B.MatchableList.Where(b => b != a && b.TileType == a.TileType).Select(b => new[] { a, b })).First();
    }

    // Matches free pairs, then waits until the last has flown to the undo list.
    static void MatchPairs(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Tile[] pair = FreePair();
            Run("tap " + pair[0].name, "tap " + pair[1].name);
        }
        Run("wait 1");
    }

    static Tile TileAt(int layer, int row, int column) => B.BoardList.Single(t => t.Layer == layer && t.Row == row && t.Column == column);

    // An order in which every tile but the kept ones can be matched two by two, each pair free at its turn by the
    // game's own rule (Board.CanTileBeMoved, with the tiles matched before it marked matched for the look).
    static List<Tile[]> PlanPairs(List<Tile> rest)
    {
        // An empty rest is the only success case; a null result means no order exists from this
        // position.
        if (rest.Count == 0)
        {
            return new List<Tile[]>();
        }
        // A depth-first search with backtracking that tries top-layer tiles first. Its cost grows
        // fast with the tile count, so keep it to small boards.
        List<Tile> free = rest.Where(t => B.CanTileBeMoved(t, false, false)).OrderByDescending(t => t.Layer).ToList();
        for (int i = 0; i < free.Count; i++)
        {
            for (int j = i + 1; j < free.Count; j++)
            {
                Tile.TILE_STATE stateA = free[i].State, stateB = free[j].State;
                // The pair is marked matched only so CanTileBeMoved treats it as gone for the
                // deeper search. Both states are put back before either result is used, so the
                // board is left as it was.
                free[i].State = free[j].State = Tile.TILE_STATE.MATCHED;
                List<Tile[]> tail = PlanPairs(rest.Where(t => t != free[i] && t != free[j]).ToList());
                free[i].State = stateA;
                free[j].State = stateB;
                if (tail != null)
                {
                    // The pair goes in front of the tail because it is free now, before any of the
                    // tail's pairs are matched.
                    tail.Insert(0, new[] { free[i], free[j] });
                    return tail;
                }
            }
        }
        return null;
    }

    // Sets the tile types through the game's objects: a type per planned pair (repeating past the
    // tileset's count), then the kept tiles' own types.
    static List<Tile[]> DealAllBut(Tile[] kept, int[] keptTypes)
    {
        List<Tile[]> plan = PlanPairs(B.BoardList.Except(kept).ToList());
        Assert.NotNull(plan);
        List<Tile[]> groups = plan.Concat(kept.Select(t => new[] { t })).ToList();
        for (int g = 0; g < groups.Count; g++)
        {
            foreach (Tile t in groups[g])
            {
                // Planned pairs get types 1..NumTiles and then wrap around: with 36 types, pair g
                // = 36 gets 36 % 36 + 1 = 1 again. Type 0 is never dealt. Kept tiles take
                // keptTypes in the order of kept. TileType and OriginalTileType are set together
                // so they agree.
                t.TileType = t.OriginalTileType = g < plan.Count ? g % Main.TheTileset.NumTiles + 1 : keptTypes[g - plan.Count];
                t.SetupSprite(false);
            }
        }
        B.UpdateBoard();
        return plan;
    }

    static void Tap(IEnumerable<Tile[]> pairs)
    {
        foreach (Tile[] pair in pairs)
        {
            Run("tap " + pair[0].name, "tap " + pair[1].name);
        }
    }

    /// <summary>
    /// Names are compared rather than tiles because a new GameHost.Start builds new Tile objects.
    /// </summary>
    static string[] UndoNames() => B.UndoList.Select(u => u.TileA.name + "+" + u.TileB.name).ToArray();

    [Fact]
    public void TapOnAMatchInTheUndoListReturnsItAndEveryLaterMatch()
    {
        OpenBoard(1);
        MatchPairs(3);
        // The list runs oldest first, so tapping the second match should leave only the first.
        UndoMatch first = B.UndoList[0], second = B.UndoList[1], third = B.UndoList[2];

        // The second match sits below the screen's edge until the list is scrolled up.
        Run("press SceneMain.ButtonPuzzleMenu", "drag 0 50 TransformUndoList", "tap " + second.TileB.name, "wait 1");

        Assert.Equal(new[] { first }, B.UndoList);
        Assert.Equal(Tile.TILE_STATE.MATCHED, first.TileA.State);
        foreach (Tile t in new[] { second.TileA, second.TileB, third.TileA, third.TileB })
        {
            Assert.NotEqual(Tile.TILE_STATE.MATCHED, t.State);
            Assert.Same(B.TransformTiles, t.transform.parent);
            Assert.Equal(t.OriginalPosition, t.transform.localPosition);
        }
        // Board 1 has 16 tiles (see the restart tests); with one match kept, 14 stay on the board.
        Assert.Equal(14, B.BoardList.Count(t => t.State != Tile.TILE_STATE.MATCHED && t.transform.parent == B.TransformTiles));
    }

    [Fact]
    public void RestartAsksThenReturnsTheBoardToItsStart()
    {
        OpenBoard(1);
        int[] types = B.BoardList.Select(t => t.TileType).ToArray();
        Tile.TILE_STATE[] states = B.BoardList.Select(t => t.State).ToArray();
        MatchPairs(2);
        Assert.NotEqual("00:00", Main.TextTime.text);

        Run("press SceneMain.ButtonPuzzleMenu", "press PuzzleMenuBehaviour.ButtonRestart");
        Assert.True(Main.TheMessageBoxBehaviour.IsActive);
        Assert.Equal(Globals.textManager.GetText("RESTART BOARD MESSAGE"), Main.TheMessageBoxBehaviour.LabelMessage.text);
        Assert.Equal(2, B.UndoList.Count);

        Run("press MessageBoxBehaviour.ButtonConfirm", "wait 1");
        Assert.Empty(B.UndoList);
        Assert.Equal(types, B.BoardList.Select(t => t.TileType));
        Assert.Equal(states, B.BoardList.Select(t => t.State));
        Assert.All(B.BoardList, t => Assert.Equal(t.OriginalPosition, t.transform.localPosition));
        Assert.Equal("00:00", Main.TextTime.text);
        Assert.Equal(0f, B.BoardTime);
    }

    [Fact]
    public void RestartAfterAShuffleBuildsTheWholeBoardAgain()
    {
        OpenBoard(1);
        MatchPairs(1);
        Run("press SceneMain.ButtonPuzzleMenu", "press PuzzleMenuBehaviour.ButtonShuffle", "wait 2");
        Assert.Equal(14, B.NumTilesInBoard);

        Run("press SceneMain.ButtonPuzzleMenu", "press PuzzleMenuBehaviour.ButtonRestart", "press MessageBoxBehaviour.ButtonConfirm", "wait 2");
        Assert.Equal(16, B.NumTilesInBoard);
        Assert.Equal(16, B.BoardList.Count(t => t.State != Tile.TILE_STATE.MATCHED && t.TileType > 0));
        Assert.False(B.HasUsedShuffle);
        Assert.Empty(B.UndoList);
    }

    [Fact]
    public void ADeadEndShowsTheNoMoreMatchesPanelAndThePuzzleMenu()
    {
        OpenBoard(5);
        // Every tile its own type but one free pair: once that pair is matched, no free tile has a partner.
        Tile[] pair = B.MatchableList.Take(2).ToArray();
        Tile[] others = B.BoardList.Except(pair).ToArray();
        for (int i = 0; i < others.Length; i++)
        {
            // Types 2..19 for the 18 other tiles: each is unique, so none of them can ever pair.
            others[i].TileType = others[i].OriginalTileType = i + 2;
            others[i].SetupSprite(false);
        }
        pair[0].TileType = pair[1].TileType = pair[0].OriginalTileType = pair[1].OriginalTileType = 1;
        B.UpdateBoard();

        Tap(new[] { pair });
        Run("wait 1");
        string screen = GameHost.Show();
        // The first line of Show lists the active panels.
        Assert.Contains("TransformPanelNoMoreMatches", screen.Split('\n')[0]);
        Assert.Contains("TransformPanelLeftPuzzleMenu", screen.Split('\n')[0]);
        Assert.Equal("0", Main.TextMatchesLeft.text);
        Assert.Equal(18, B.BoardList.Count(t => t.State != Tile.TILE_STATE.MATCHED));
    }

    [Fact]
    public void DragAndPinchMoveAndZoomTheBoardWithinItsBounds()
    {
        OpenBoard(1);
        Transform board = B.transform;
        float fit = board.localScale.x;
        Run("pinch 100000");
        Assert.Equal(2f, board.localScale.x);
        Run("drag 3000 -3000");
        Rect screen = Main.tk2dCameraGame.ScreenExtents;
        // The drag stops where the enlarged board's spare size runs out. For example, fit 1,
        // background scale 1 and a screen 800 wide give spare 1 and a limit of (int)(800 * 1 / 2)
        // = 400.
        float spare = (2f - fit) * B.TransformBackground.localScale.x;
        Assert.Equal((int)(screen.width * spare / 2), board.localPosition.x);
        Assert.Equal((int)(-screen.height * spare / 2), board.localPosition.y);
        Run("pinch -100000");
        Assert.Equal(fit, board.localScale.x);
        Assert.Equal(Vector3.zero, board.localPosition);

        // The undo list scrolls with the puzzle menu open, from the newest match down to the oldest.
        MatchPairs(3);
        Run("press SceneMain.ButtonPuzzleMenu", "drag 0 200 TransformUndoList");
        // With three matches the list stops two row heights above its start, however far the drag
        // goes.
        Assert.Equal(B.UndoListPositionStartY + 2 * Main.TheTileset.UndoListHeight, B.TransformUndoList.localPosition.y);
    }

    [Fact]
    public void TheBoardAutosavesEvery40TilesSavesOnPauseAndQuitAndComesBack()
    {
        // Board 50 must hold at least 46 tiles for the 23 matches below. The 21st match falls
        // after the autosave at 40 tiles and is not in it.
        OpenBoard(50);
        MatchPairs(21);
        string[] autosaved = UndoNames().Take(20).ToArray();

        // Killed without a pause or quit: what comes back is the autosave after 40 matched tiles.
        GameHost.Start();
        Assert.Equal("standard/050", Main.TheBoardList.CurrentBoardData.BoardFile);
        Assert.Equal(autosaved, UndoNames());

        // A pause saves at once; quitting saves, and the next start resumes the board as it was.
        MatchPairs(1);
        Run("pause");
        Savegame paused = new Savegame();
        paused.LoadItems(false);
        // Undo entries are saved joined by '|': the 20 restored plus the one new match give 21.
        Assert.Equal(21, ((string)paused.GetSavegameItem("s.s.undos", false).Value).Split('|').Length);
        Run("resume");
        MatchPairs(1);
        string[] undos = UndoNames();
        float time = B.BoardTime;
        GameHost.Quit();
        GameHost.Start();
        Assert.Equal(undos, UndoNames());
        // Compared to two decimal places only.
        Assert.Equal(time, B.BoardTime, 2);
    }

    [Fact]
    public void TheDailyItemOpensTodaysBoardThatCountsForTheDailyGoalsUntilANewDay()
    {
        LaterLaunch();
        BoardGroupList groups = Main.TheBoardGroupList;
        // GetTodaysDailyBoard is zero-based and the file number is one-based: 4 gives daily-005.
        string today = "daily/daily-" + (groups.GetTodaysDailyBoard(0) + 1).ToString("D3");
        Run("press SceneMain.ButtonBoards", "click Item-000", "wait 2");
        Assert.Same(groups.DailyBoardData, Main.TheBoardList.CurrentBoardData);
        Assert.Equal(today, groups.DailyBoardData.BoardFile);
        Assert.Contains("Loading board: " + today, Engine.LogLines.Last(l => l.Contains("Loading board")));

        Tap(DealAllBut(new Tile[0], new int[0]));
        Run("wait 1");
        Assert.True(groups.DailyBoardData.Completed);
        Assert.Equal(1, Globals.goalManager.NumDailyExclusiveCompletedBoards);
        Assert.Equal(1, Globals.goalManager.NumCompletedDailyExclusivesInRow);
        Assert.True(Globals.goalManager.GoalDailyExclusive1.Obtained);
        string note = Globals.textManager.GetText("notification daily");
        Assert.Contains(Engine.LogLines, l => l.StartsWith("EtceteraAndroid.scheduleNotification") && l.EndsWith(note));

        // Later the same day it is still done; a save left by yesterday's run makes today a new day and clears it.
        GameHost.Quit();
        GameHost.Start();
        Assert.True(Main.TheBoardGroupList.DailyBoardData.Completed);
        DateTime yesterday = DateTime.Now.AddDays(-1);
        // The day is packed as year * 10000 + month * 100 + day, two digits each for month and
        // day.
        Globals.savegame.save.SetInt("s.o.LastDailyDay", yesterday.Year * 10000 + yesterday.Month * 100 + yesterday.Day);
        Globals.savegame.SaveItems(false);
        // Both the save items and PlayerPrefs are written before the start that reads them.
        PlayerPrefs.Save();
        GameHost.Start();
        Assert.False(Main.TheBoardGroupList.DailyBoardData.Completed);
        // Clearing the day's completion keeps the running count of completed dailies.
        Assert.Equal(1, Globals.goalManager.NumDailyExclusiveCompletedBoards);
    }

    [Fact]
    public void TwoStackedTilesLeftAreSetSideBySideAndReshuffledWithTheMessage()
    {
        OpenBoard(5);
        // The top tile covers the one under it. With equal types and nothing else left, they can
        // never be matched where they stand.
        Tile top = TileAt(1, 2, 19), under = TileAt(0, 2, 19);
        Tap(DealAllBut(new[] { top, under }, new[] { 20, 20 }));
        Run("wait 2");

        Assert.Equal(Globals.textManager.GetText("message unsolvable"), Main.ThePopupMessageBehaviour.LabelMessage.text);
        // They are moved side by side on layer 0, row 7, two columns apart.
        Assert.Equal(new[] { 16, 18 }, new[] { top, under }.Select(t => t.Column).OrderBy(c => c));
        foreach (Tile t in new[] { top, under })
        {
            Assert.Equal(0, t.Layer);
            Assert.Equal(7, t.Row);
            Assert.Same(t, B.BoardTiles[0, 7, t.Column]);
            Assert.Equal(Tile.TILE_STATE.OPEN, t.State);
        }
        Assert.Null(B.BoardTiles[1, 2, 19]);
        Assert.Equal(top.TileType, under.TileType);

        Tap(new[] { new[] { top, under } });
        Run("wait 2");
        Assert.Equal(Board.BOARD_STATE.COMPLETED, B.BoardState);
    }

    [Fact]
    public void TwoEqualStacksLeftWithoutAMatchAreADeadEndNotReshuffled()
    {
        OpenBoard(5);
        // Two covered stacks with four distinct types: no pair exists anywhere, so this must stay
        // a dead end with no reshuffle.
        Tile[] kept = { TileAt(0, 2, 19), TileAt(1, 2, 19), TileAt(0, 12, 15), TileAt(1, 12, 15) };
        Tap(DealAllBut(kept, new[] { 20, 21, 22, 23 }));
        Run("wait 1");

        Assert.True(Main.TransformPanelNoMoreMatches.gameObject.activeSelf);
        Assert.Equal(new[] { 19, 19, 15, 15 }, kept.Select(t => t.Column));
        Assert.Equal(new[] { 20, 21, 22, 23 }, kept.Select(t => t.TileType));
        Assert.Equal(0, B.NumShufflesUsed);
    }
}
