// Through the host: board groups and lists, playing a board, hint, shuffle, finishing; the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    static Board TheBoard
    {
        get { return SceneMain.Instance.TheBoard; }
    }

    /// <summary>
    /// Each command goes through GameHost.Run in order, because string.Join enumerates the lazy
    /// Select once. The outputs are joined with line breaks, so one Contains check can search the
    /// screens of several commands.
    /// </summary>
    static string Run(params string[] commands)
    {
        return string.Join("\n", commands.Select(GameHost.Run));
    }

    static string Text(string id)
    {
        // Carriage returns are dropped and each line break becomes the two characters backslash
        // and n, which is how a multi-line label appears inside one screen line (see the daily
        // group check below).
        return Globals.textManager.GetText(id, string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n");
    }

    // A later launch on a fresh data folder: the first launch (tutorial message) is done and the game closed.
    static void Launch()
    {
        TestData.FreshFolder();
        GameHost.Start();
        GameHost.Quit();
        GameHost.Start();
    }

    // The board list of the first group, then the n-th board in it (from 1).
    static void OpenBoard(int n)
    {
        // In the group list, Item-000 is the daily group and Item-001 is boards 1-100. In the
        // board list, items count from zero in three digits, so n = 50 clicks "Item-049". The
        // two-second wait gives the board time to load.
        Run("press SceneMain.ButtonBoards", "click Item-001", "click Item-" + (n - 1).ToString("D3"), "wait 2");
    }

    // The board numbers the list shows, top to bottom.
    static string[] Numbers(string screen)
    {
        // Each kept line is cut after its first ": ", so "text Item-000/TextBoardNumber: 1" gives
        // "1".
        return screen.Split('\n').Where(l => l.StartsWith("text ") && l.Contains("TextBoardNumber: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
    }

    static List<Tile> Left()
    {
        return TheBoard.BoardList.Where(t => t.State != Tile.TILE_STATE.MATCHED).ToList();
    }

    static List<Tile> Free()
    {
        // These are the unmatched tiles that report themselves matchable; the search below uses
        // the board's own CanTileBeMoved instead.
        return Left().Where(t => t.IsMatchable()).ToList();
    }

    static string Tap(Tile t)
    {
        // The host finds the tile by its GameObject name.
        return Run("tap " + t.name);
    }

    static void TapPair(Tile[] pair)
    {
        // The first tap selects and the second, on a tile of the same type, matches the pair.
        Tap(pair[0]);
        Tap(pair[1]);
    }

    // The pairs to match, in an order that clears the board (a depth-first search by the board's own freedom rule).
    static List<Tile[]> Solution()
    {
        List<Tile> left = Left();
        // Solve leaves winning tiles MATCHED and resets backtracked ones to OPEN, which loses
        // LOCKED and SELECTED states. The snapshot lets every tile get its real state back before
        // the board is used.
        Dictionary<Tile, Tile.TILE_STATE> states = left.ToDictionary(t => t, t => t.State);
        List<Tile[]> order = new List<Tile[]>();
        bool solved = Solve(left, order, new HashSet<string>());
        foreach (KeyValuePair<Tile, Tile.TILE_STATE> kv in states)
        {
            kv.Key.State = kv.Value;
        }
        // This is asserted only after the restore, so a failed search still leaves the board as it
        // was.
        Assert.True(solved, "no way to clear the board");
        return order;
    }

    static bool Solve(List<Tile> left, List<Tile[]> order, HashSet<string> dead)
    {
        // No tiles left means the pairs in order clear the board.
        if (left.Count == 0)
        {
            return true;
        }
        // The key is the sorted names of the remaining tiles. A set seen before has already
        // failed, since a success would have returned at once, so it is cut off here.
        string key = string.Join(",", left.Select(t => t.name).OrderBy(n => n));
        if (!dead.Add(key))
        {
            return false;
        }
        // Tiles set to MATCHED in this search no longer block others, so freedom is judged on the
        // board as it would be after the pairs chosen so far.
        List<Tile> free = left.Where(t => TheBoard.CanTileBeMoved(t, false, false)).ToList();
        foreach (Tile a in free)
        {
            // The ordinal name test keeps one order of each pair, so every unordered pair is tried
            // once.
            foreach (Tile b in free.Where(b => b != a && b.TileType == a.TileType && string.CompareOrdinal(a.name, b.name) < 0))
            {
                a.State = b.State = Tile.TILE_STATE.MATCHED;
                order.Add(new[] { a, b });
                // Each level removes two tiles, so a 16-tile board goes at most eight levels deep.
                if (Solve(left.Where(t => t != a && t != b).ToList(), order, dead))
                {
                    return true;
                }
                order.RemoveAt(order.Count - 1);
                // Undo the trial match before trying the next pair.
                a.State = b.State = Tile.TILE_STATE.OPEN;
            }
        }
        return false;
    }

    // Matches every pair left; the first match starts the clock, then `pause` seconds pass.
    static void Clear(int pause = 0)
    {
        // Clear(41) waits 41 seconds after the first pair only, since pause is zeroed after one
        // use. This pushes the finish time to at least 40.
        foreach (Tile[] pair in Solution())
        {
            TapPair(pair);
            if (pause > 0)
            {
                Run("wait " + pause);
                pause = 0;
            }
        }
        // The final wait lets the board reach its finished state.
        Run("wait 3");
    }

    // The stars the finished panel shows as won this time (1 to 3).
    static int[] NewStars()
    {
        string screen = Run("wait 3", "show");
        Assert.Contains("TransformPanelFinished", screen);
        // The result lists which of StarCompleted1 to StarCompleted3 are shown. For example,
        // sprites 1 and 3 give {1, 3}.
        return new[] { 1, 2, 3 }.Where(n => screen.Contains("sprite StarCompleted" + n + ":")).ToArray();
    }

    [Fact]
    public void BoardGroupsShowDailyGroupsAndUpsell()
    {
        Launch();
        string screen = Run("press SceneMain.ButtonBoards", "show");
        Assert.Contains("panels: TransformPanelRightBoardsGroups", screen);
        // Item-000 is the daily group; its two texts are joined by the escaped line break that
        // Text produces.
        Assert.Contains("text Item-000/TextBoardNumber: " + Text("daily exclusive") + "\\n" + Text("only available today"), screen);
        Assert.Contains("text Item-001/LabelDescription: " + Text("boards") + " 1-100", screen);
        Assert.Contains("text Item-002/LabelDescription: " + Text("boards") + " 101-200", screen);
        // With no stars earned, the progress label is empty.
        Assert.Contains("text Item-001/LabelProgress: \n", screen);
        // The upsell item shows only the first line of its text.
        Assert.Contains("text Item-011/TextBoardNumber: " + Text("BOARD UPSELL").Split("\\n")[0], screen);
    }

    [Fact]
    public void BoardListShowsTimesStarsAndFilters()
    {
        Launch();
        OpenBoard(1);
        Clear();
        int best = TheBoard.LastSetTime;
        string all = Run("press SceneMain.ButtonBoards", "click Item-001", "show");
        Assert.Contains("panels: TransformPanelRightBoards,", all);
        Assert.Contains("text Item-000/TextBoardNumber: 1\n", all);
        // The best time shows as minutes and seconds, so 75 s gives "01:15".
        Assert.Contains(string.Format("text Item-000/TextBestTime: {0:00}:{1:00}\n", best / 60, best % 60), all);
        // The stars-111 sprite goes with the three stars a plain clear of board 1 earns.
        Assert.Contains("sprite SpriteStar: stars-111", all);
        Assert.Contains("text Item-099/TextBoardNumber: 100\n", all);
        Assert.DoesNotContain("Item-001/SpriteClock", all);

        Assert.Equal(new[] { "1" }, Numbers(Run("press BoardList.ButtonListFinished", "show")));
        // Range(2, 99) is boards 2 to 100.
        Assert.Equal(Enumerable.Range(2, 99).Select(n => n.ToString()), Numbers(Run("press BoardList.ButtonListUnfinished", "show")));

        // ButtonListAll drops the filter. The options panel is opened and closed with the same
        // button, around the sort checkbox.
        Run("press BoardList.ButtonListAll", "press GameMenuBehaviour.ButtonOptions", "click CheckboxSortOnStars", "press GameMenuBehaviour.ButtonOptions");
        string[] sorted = Numbers(Run("press SceneMain.ButtonBoards", "click Item-001", "show"));
        // With star sorting on, the starless boards 2-100 come first and three-star board 1 comes
        // last.
        Assert.Equal(Enumerable.Range(2, 99).Select(n => n.ToString()).Append("1"), sorted);

        // Index 1 is board 2.
        BoardData second = SceneMain.Instance.TheBoardGroupList.ListAllBoardDataItems[1];
        second.Completed = true; // kept completed without a star
        second.CompletedTime = 30;
        string finished = Run("press BoardList.ButtonListFinished", "show");
        // Board 2 is completed but has no stars, and the Finished view must still have exactly one
        // SpriteStar line.
        Assert.Single(finished.Split('\n'), l => l.Contains("SpriteStar"));
    }

    [Fact]
    public void PlayBoardSelectsMatchesMovesAndShakes()
    {
        Launch();
        // Both checkboxes are clicked so that TextTime and TextMatchesLeft can be checked on the
        // screen.
        Run("press GameMenuBehaviour.ButtonOptions", "click CheckboxTime", "click CheckboxMatchesLeft", "press GameMenuBehaviour.ButtonOptions");
        OpenBoard(1);
        Assert.Equal("standard/001", SceneMain.Instance.TheBoardList.CurrentBoardData.BoardFile);
        Assert.Equal(16, TheBoard.BoardList.Count);
        // Each tile type is above zero and comes an even number of times, so every tile has a
        // partner.
        Assert.All(TheBoard.BoardList.GroupBy(t => t.TileType), g => Assert.True(g.Key > 0 && g.Count() % 2 == 0));
        // The first pair of a clearing order is free now. `other` is a free tile of a different
        // type, so tapping it cannot make a match.
        Tile[] pair = Solution()[0];
        Tile other = Free().First(t => t.TileType != pair[0].TileType);
        string screen = Run("show");
        Assert.Contains("text TextMatchesLeft: " + TheBoard.NumMatches + "\n", screen);
        // The clock reads zero because it starts only with the first match.
        Assert.Contains("text TextTime: 00:00\n", screen);

        Tap(other);
        Assert.Equal(Tile.TILE_STATE.SELECTED, other.State);
        Assert.Contains("sprite " + other.name + ": tileset-" + other.TileType.ToString("D2") + " 0.00,1.00,0.00,1.00", Run("show"));
        // A tap on a tile of another type drops the earlier selection and selects the new tile.
        Tap(pair[0]);
        Assert.Equal(Tile.TILE_STATE.OPEN, other.State);
        Assert.Same(pair[0], TheBoard.SelectedTile);
        // The matching tap clears the selection, records one UndoMatch with the first tap as
        // TileA, and moves the first tile under TransformUndoList.
        Tap(pair[1]);
        Assert.Null(TheBoard.SelectedTile);
        Assert.Equal(Tile.TILE_STATE.MATCHED, pair[1].State);
        UndoMatch match = Assert.Single(TheBoard.UndoList);
        Assert.Equal(new[] { pair[0], pair[1] }, new[] { match.TileA, match.TileB });
        Assert.Same(TheBoard.TransformUndoList, pair[0].transform.parent);
        // 16 tiles less one pair leaves 14.
        Assert.Equal(14, TheBoard.NumTilesLeft);

        Tile locked = Left().First(t => t.State == Tile.TILE_STATE.LOCKED);
        // The shake lasts less than the half second a command runs: the same touch as `tap`, looked at a frame after.
        Vector3 point = Camera.main.WorldToScreenPoint(locked.GetComponent<Collider>().bounds.center);
        // Press at the tile's screen centre, run one frame, release, then run two more before
        // looking.
        Engine.SetMouse(new Vector3(point.x, point.y, 0), true);
        Engine.Frame();
        Engine.SetMouse(new Vector3(point.x, point.y, 0), false);
        Engine.RunFrames(2);
        // A locked tile shakes along with every tile that locks it, and it stays LOCKED.
        Assert.NotNull(locked.TweenShake);
        Assert.NotEmpty(locked.ListBeingLockedBy);
        Assert.All(locked.ListBeingLockedBy, t => Assert.NotNull(t.TweenShake));
        Assert.Equal(Tile.TILE_STATE.LOCKED, locked.State);

        screen = Run("wait 2", "show");
        Assert.Contains("text TextMatchesLeft: " + TheBoard.NumMatches + "\n", screen);
        Assert.Contains(string.Format("text TextTime: 00:{0:00}\n", TheBoard.LastSetTime), screen);
        // The first match started the clock. Several commands and the two-second wait have passed
        // since, so the time is at least three seconds.
        Assert.True(TheBoard.LastSetTime >= 3);
    }

    [Fact]
    public void HintMarksThePairThatFreesMostTiles()
    {
        Launch();
        OpenBoard(50);
        List<Tile> free = Free();
        // These are all free same-type pairs, each once because of the ordinal name order.
        List<Tile[]> pairs = free.SelectMany(a => free.Where(b => b.TileType == a.TileType && string.CompareOrdinal(a.name, b.name) < 0).Select(b => new[] { a, b })).ToList();
        int most = pairs.Max(p => TheBoard.CalculateHowManyTilesWillBeUnlocked(p));
        string screen = Run("press SceneMain.ButtonHint", "show");
        // The hinted tiles are found by their sprite colour.
        Tile[] hinted = Left().Where(t => t.SpriteTile.color == new Color(0, 1, 1, 1)).ToArray();
        Assert.Equal(2, hinted.Length);
        Assert.Equal(hinted[0].TileType, hinted[1].TileType);
        // The hinted pair must free as many tiles as the best pair. It need not be the same pair
        // when several tie.
        Assert.Equal(most, TheBoard.CalculateHowManyTilesWillBeUnlocked(hinted));
        Assert.Contains("sprite " + hinted[0].name + ": tileset-" + hinted[0].TileType.ToString("D2") + " 0.00,1.00,1.00,1.00", screen);
        Assert.True(TheBoard.HasUsedHint);
        // A hint from the puzzle menu adds to the same count, giving two.
        Run("press SceneMain.ButtonPuzzleMenu", "press PuzzleMenuBehaviour.ButtonHint");
        Assert.Equal(2, TheBoard.NumHintsUsed);
    }

    [Fact]
    public void ShuffleRedealsRemainingTilesAndClearsUndoList()
    {
        Launch();
        OpenBoard(2);
        int tiles = TheBoard.BoardList.Count;
        Tile[] pair = Solution()[0];
        TapPair(pair);
        // One pair is matched first, so the shuffle has a matched pair and an undo entry to deal
        // with.
        Run("wait 2", "press SceneMain.ButtonPuzzleMenu", "press PuzzleMenuBehaviour.ButtonShuffle", "wait 2");
        Assert.Empty(TheBoard.UndoList);
        // The matched pair leaves BoardList, and the remaining count stays the same in BoardList
        // and NumTilesInBoard.
        Assert.Equal(tiles - 2, TheBoard.BoardList.Count);
        Assert.Equal(tiles - 2, TheBoard.NumTilesInBoard);
        Assert.False(pair[0].gameObject.activeSelf);
        Assert.All(TheBoard.BoardList, t => Assert.NotEqual(Tile.TILE_STATE.MATCHED, t.State));
        // After the redeal, types still pair up and a clearing order still exists.
        Assert.All(TheBoard.BoardList.GroupBy(t => t.TileType), g => Assert.True(g.Key > 0 && g.Count() % 2 == 0));
        Assert.NotEmpty(Solution());
        Assert.True(TheBoard.HasUsedShuffle);
        Assert.Equal(1, TheBoard.NumShufflesUsed);

        // A second shuffle from the game menu adds to the count and leaves the same number of
        // tiles active.
        Run("press SceneMain.ButtonMenu", "press GameMenuBehaviour.ButtonShuffle", "wait 2");
        Assert.Equal(2, TheBoard.NumShufflesUsed);
        Assert.Equal(tiles - 2, TheBoard.BoardList.Count(t => t.gameObject.activeInHierarchy));
    }

    [Fact]
    public void FinishingGivesStarsSavesAndNextOpensTheNextBoard()
    {
        Launch();
        int stars = Globals.options.StarsCount;
        OpenBoard(1);
        Clear();
        BoardData board = SceneMain.Instance.TheBoardList.CurrentBoardData;
        Assert.Equal(Board.BOARD_STATE.COMPLETED, TheBoard.BoardState);
        Assert.Equal(new[] { true, true, true }, board.CompletedStars);
        Assert.True(board.Completed);
        Assert.Equal(TheBoard.LastSetTime, board.CompletedTime);
        Assert.True(Globals.goalManager.GoalBoardAllstars1.Obtained);
        Assert.True(Globals.goalManager.GoalFastGamer1.Obtained);
        Assert.Equal(1, Globals.goalManager.NumCompletedBoards);
        string screen = Run("wait 30", "show");
        // The total is the stars before, plus three for the board, plus the StarReward of each
        // goal that is now obtained.
        Assert.Equal(stars + 3 + Globals.goalManager.ListGoals.Where(g => g.Obtained).Sum(g => g.StarReward), Globals.options.StarsCount);
        Assert.Contains("TransformPanelFinished", screen);
        Assert.Contains("TransformPanelStars", screen);
        Assert.Contains("text LabelStars: " + Globals.options.StarsCount + "\n", screen);
        Assert.Contains(string.Format("text TextTime: {0:00}:{1:00}\n", board.CompletedTime / 60, board.CompletedTime % 60), screen);
        Assert.Contains("sprite StarCompleted3:", screen);
        Savegame saved = new Savegame();
        saved.LoadItems(false);
        // A new Savegame reads the stored items back. Board standard/001 is stored under
        // "s.b.standard-001".
        Assert.Equal((long)board.GetSaveInt(), saved.GetSavegameItem("s.b.standard-001", false).Value);
        // With all three stars, the number is 111000000 plus the time, so 25 s would give
        // 111000025.
        Assert.Equal(111000000 + board.CompletedTime, board.GetSaveInt());

        // Next opens board 2 in play and closes the finished panel.
        Run("press SceneMain.ButtonNext", "wait 2");
        Assert.Equal("standard/002", SceneMain.Instance.TheBoardList.CurrentBoardData.BoardFile);
        Assert.Equal(Board.BOARD_STATE.PLAYING, TheBoard.BoardState);
        Assert.DoesNotContain("TransformPanelFinished", Run("show"));
    }

    [Fact]
    public void ABoardOfAPlaceholderSetOpensAndPlays()
    {
        Launch();
        // Item-002 is the group of boards 101-200, and Item-000 is its first board.
        Run("press SceneMain.ButtonBoards", "click Item-002", "click Item-000", "wait 2");
        Assert.Equal("new/new-001", SceneMain.Instance.TheBoardList.CurrentBoardData.BoardFile);
        Assert.Equal(Board.BOARD_STATE.PLAYING, TheBoard.BoardState);
        Assert.Equal(16, TheBoard.NumTilesInBoard); // the layout of standard 001
        TapPair(Solution()[0]);
        Assert.Equal(14, TheBoard.NumTilesLeft);
    }

    [Fact]
    public void FreeTilesHaveNoTileAboveAndAFreeSide()
    {
        Launch();
        OpenBoard(50);
        // BoardTiles is indexed by layer, row and column.
        Func<int, int, int, bool> free = (l, r, c) => TheBoard.CanTileBeMoved(TheBoard.BoardTiles[l, r, c], false, false);
        Assert.True(free(0, 2, 12));   // left end of its row
        Assert.True(free(0, 2, 24));   // right end
        Assert.False(free(0, 2, 16));  // tiles on both sides
        Assert.False(free(0, 2, 14));  // a tile right above it
        Assert.False(free(0, 4, 13));  // a tile above, half a tile to the left
        Assert.True(free(0, 4, 9));    // the tile above is a column too far
        Assert.True(free(1, 4, 13));   // upper layer, nothing to its right
        Assert.True(free(1, 2, 14));   // upper layer, alone

        // Setting a tile to MATCHED directly is enough to take it out of the freedom rule, without
        // any host command.
        TheBoard.BoardTiles[0, 2, 24].State = Tile.TILE_STATE.MATCHED;
        Assert.True(free(0, 2, 22));   // its right neighbour is gone
        TheBoard.BoardTiles[0, 2, 12].State = Tile.TILE_STATE.MATCHED;
        // With its left neighbour gone the tile has a free side, but the tile above still holds
        // it.
        Assert.False(free(0, 2, 14));  // still under a tile
        TheBoard.BoardTiles[1, 2, 14].State = Tile.TILE_STATE.MATCHED;
        Assert.True(free(0, 2, 14));
    }

    [Fact]
    public void StarsFollowTheThreeRulesAndTheBestTimeIsKept()
    {
        Launch();
        OpenBoard(1);
        Assert.Equal(40, TheBoard.StarTime); // 16 tiles x 2.4 s, to the next ten
        Assert.Equal(40, TheBoard.CalculateStarTime());
        BoardData board = SceneMain.Instance.TheBoardList.CurrentBoardData;

        // One match comes before the shuffle so that the shuffle has tiles to redeal.
        TapPair(Solution()[0]);
        Run("wait 2", "press SceneMain.ButtonPuzzleMenu", "press PuzzleMenuBehaviour.ButtonShuffle", "wait 2");
        Clear();
        Assert.Equal(new[] { 1, 3 }, NewStars()); // a shuffle loses the second star only
        Assert.Equal(new[] { true, false, true }, board.CompletedStars);
        int best = board.CompletedTime;
        // The first clear is under the 40-second StarTime.
        Assert.InRange(best, 1, 39);

        OpenBoard(1);
        Clear(41);
        Assert.True(TheBoard.LastSetTime >= 40);
        Assert.Equal(new[] { 1, 2 }, NewStars()); // too slow for the third
        // Stars add up over plays: {1, 3} before and {1, 2} now make all three.
        Assert.Equal(new[] { true, true, true }, board.CompletedStars);
        // The slower time leaves the best time kept.
        Assert.Equal(best, board.CompletedTime);

        OpenBoard(1);
        // The hint is used before any match, so the whole play counts as hinted.
        Run("press SceneMain.ButtonHint");
        Clear();
        Assert.Equal(new[] { 1 }, NewStars()); // a hint loses both
        // The kept time can only drop or stay the same.
        Assert.True(board.CompletedTime <= best);
        Assert.Equal(new[] { true, true, true }, board.CompletedStars);
    }

    [Fact]
    public void GroupsShowTheirStarShare()
    {
        Launch();
        BoardGroupList groups = SceneMain.Instance.TheBoardGroupList;
        List<BoardData> all = groups.ListAllBoardDataItems;
        all[0].CompletedStars[0] = true;
        // Index 949 is board 950, in the group of boards 901-950.
        all[949].CompletedStars[0] = true;
        string screen = Run("press SceneMain.ButtonBoards", "show");
        Assert.Contains("text Item-001/LabelProgress: 1%\n", screen);  // 1 of 300 stars, shown as at least 1%
        Assert.Contains("text Item-002/LabelProgress: \n", screen);
        Assert.Contains("text Item-010/LabelProgress: 1%\n", screen);  // 1 of 150 (boards 901-950)
        Assert.Equal(1, groups.GetGroupPercentage(901, 950));

        // 50 boards times 3 stars is 150 of the group's 300, so 50%. Escape closes the panel, so
        // reopening reads the progress again.
        all.Take(50).ToList().ForEach(b => b.CompletedStars = new[] { true, true, true });
        Assert.Contains("text Item-001/LabelProgress: 50%\n", Run("key Escape", "press SceneMain.ButtonBoards", "show"));
        all.Take(100).ToList().ForEach(b => b.CompletedStars = new[] { true, true, true });
        // A full group gets a markup prefix before its 100%.
        Assert.Contains("text Item-001/LabelProgress: ^cFF0F100%\n", Run("key Escape", "press SceneMain.ButtonBoards", "show"));
    }

    [Fact]
    public void BoardListSortsOnStarsThenNumber()
    {
        Launch();
        List<BoardData> all = SceneMain.Instance.TheBoardGroupList.ListAllBoardDataItems;
        // Each pair is a board number and its star count. For {7, 2}, board 7 gets stars {true,
        // true, false}.
        foreach (int[] b in new[] { new[] { 3, 3 }, new[] { 5, 1 }, new[] { 7, 2 }, new[] { 9, 1 } })
        {
            all[b[0] - 1].Completed = true;
            all[b[0] - 1].CompletedTime = 30;
            all[b[0] - 1].CompletedStars = Enumerable.Range(0, 3).Select(i => i < b[1]).ToArray();
        }
        // The option is set in code, without going through the options panel.
        Globals.options.SortOnStars = true;
        Run("press SceneMain.ButtonBoards", "click Item-001");
        // Boards sort on fewer stars first, then by number: 5 and 9 have one star, 7 has two, 3
        // has three.
        Assert.Equal(new[] { "5", "9", "7", "3" }, Numbers(Run("press BoardList.ButtonListFinished", "show")));
    }
}
