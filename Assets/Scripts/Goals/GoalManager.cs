/*
 * Owns the fixed list of goals and the statistics their progress is measured against. The
 * constructor creates every tier in the order the goals panel lists them. SetCompletedBoard
 * updates board counts, the fastest time and the daily-exclusive streak, reschedules the Android
 * daily reminder, and then runs CheckGoals, which completes each goal that CheckReachedGoal finds
 * met. Combo goals are completed from SetMatchedTile using match timestamps instead. Save and Load
 * persist the statistics under "s.stats." keys and leave each goal's obtained flag to the goal
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Prime31;

public class GoalManager
{
    /// <summary>
    /// Each named tier is also added to ListGoals. The combo fields are used directly by
    /// SetMatchedTile.
    /// </summary>
    public Goal GoalCompleteBoards1;
    public Goal GoalCompleteBoards2;
    public Goal GoalCompleteBoards3;
    public Goal GoalCompleteBoards4;
    public Goal GoalCompleteBoards5;

    public Goal GoalDailyExclusive1;
    public Goal GoalDailyExclusive2;
    public Goal GoalDailyExclusive3;
    public Goal GoalDailyExclusive4;
    public Goal GoalDailyExclusive5;
    public Goal GoalDailyExclusiveInRow1;
    public Goal GoalDailyExclusiveInRow2;

    public Goal GoalFastGamer1;
    public Goal GoalFastGamer2;
    public Goal GoalFastGamer3;

    public Goal GoalStarman1;
    public Goal GoalStarman2;
    public Goal GoalStarman3;
    public Goal GoalStarman4;
    public Goal GoalStarman5;
    public Goal GoalStarman6;
    public Goal GoalStarman7;
    public Goal GoalStarman8;
    public Goal GoalStarman9;
    public Goal GoalStarman10;

    public Goal GoalCombo1;
    public Goal GoalCombo2;
    public Goal GoalCombo3;

    public Goal GoalBoardAllstars1;

    /// <summary>
    /// Order here is both the display order in the goals panel and the order CheckGoals evaluates.
    /// </summary>
    public List<Goal> ListGoals = new List<Goal>();

    public int NumCompletedBoards = 0;
    public int NumDailyExclusiveCompletedBoards = 0;
    /// <summary>
    /// Lowest CompletedTime seen so far; 0 means no board has been completed yet.
    /// </summary>
    public int FastestTimeOnAnyBoard = 0;
    public int NumCompletedDailyExclusivesInRow = 0;
    /// <summary>
    /// BoardFile of the last completed daily exclusive, empty until the first one. It decides
    /// whether the streak continues or restarts.
    /// </summary>
    public string PreviousCompletedDailyExclusive = string.Empty;

    /// <summary>
    /// Arguments are the ID (the save key suffix), the text ID of the description template, the
    /// game services ID, the star reward, the show-progress flag, GoalValue, GoalValue2, the
    /// progress source and the appear value. Tiers share a text ID, so all five completeboards
    /// goals use one template with different numbers.
    /// </summary>
    public GoalManager()
    {
        //Goal and stats
        GoalCompleteBoards1 = new Goal("completeboards1", "completeboards", "ACHIEVEMENT_ID_COMPLETEBOARDS1", 1, true, 3, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_BOARDS, -1);
        ListGoals.Add(GoalCompleteBoards1);

        GoalCompleteBoards2 = new Goal("completeboards2", "completeboards", "ACHIEVEMENT_ID_COMPLETEBOARDS2", 2, true, 10, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_BOARDS, -1);
        ListGoals.Add(GoalCompleteBoards2);

        GoalCompleteBoards3 = new Goal("completeboards3", "completeboards", "ACHIEVEMENT_ID_COMPLETEBOARDS3", 3, true, 50, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_BOARDS, -1);
        ListGoals.Add(GoalCompleteBoards3);

        GoalCompleteBoards4 = new Goal("completeboards4", "completeboards", "ACHIEVEMENT_ID_COMPLETEBOARDS4", 4, true, 100, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_BOARDS, -1);
        ListGoals.Add(GoalCompleteBoards4);

        GoalCompleteBoards5 = new Goal("completeboards5", "completeboards", "ACHIEVEMENT_ID_COMPLETEBOARDS5", 5, true, 300, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_BOARDS, -1);
        ListGoals.Add(GoalCompleteBoards5);


        GoalDailyExclusive1 = new Goal("dailyexclusive1", "dailyexclusive", "ACHIEVEMENT_ID_DAILYEXCLUSIVE1", 1, true, 1, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS, -1);
        ListGoals.Add(GoalDailyExclusive1);

        GoalDailyExclusive2 = new Goal("dailyexclusive2", "dailyexclusives", "ACHIEVEMENT_ID_DAILYEXCLUSIVE2", 2, true, 10, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS, -1);
        ListGoals.Add(GoalDailyExclusive2);

        GoalDailyExclusive3 = new Goal("dailyexclusive3", "dailyexclusives", "ACHIEVEMENT_ID_DAILYEXCLUSIVE3", 3, true, 20, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS, -1);
        ListGoals.Add(GoalDailyExclusive3);

        // These two tiers have appear value 10, so they are listed only after 10 daily exclusives
        // are completed.
        GoalDailyExclusive4 = new Goal("dailyexclusive4", "dailyexclusives", "xxx", 4, true, 30, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS, 10);
        ListGoals.Add(GoalDailyExclusive4);

        GoalDailyExclusive5 = new Goal("dailyexclusive5", "dailyexclusives", "xxx", 5, true, 50, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS, 10);
        ListGoals.Add(GoalDailyExclusive5);

        GoalDailyExclusiveInRow1 = new Goal("dailyexclusiveinrow1", "dailyexclusiveinrow", "ACHIEVEMENT_ID_DAILYEXCLUSIVEINROW1", 1, true, 3, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS_ROW, -1);
        ListGoals.Add(GoalDailyExclusiveInRow1);

        GoalDailyExclusiveInRow2 = new Goal("dailyexclusiveinrow2", "dailyexclusiveinrow", "ACHIEVEMENT_ID_DAILYEXCLUSIVEINROW2", 2, true, 7, -1, Goal.GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS_ROW, -1);
        ListGoals.Add(GoalDailyExclusiveInRow2);


        // For fastest-time tiers a lower GoalValue is harder, because CheckReachedGoal needs the
        // best time at or below it.
        GoalFastGamer1 = new Goal("fastgamer1", "fastgamer", "ACHIEVEMENT_ID_FASTGAMER1", 1, false, 180, -1, Goal.GOAL_PROGRESS.FASTEST_TIME_COMPLETED, -1);
        ListGoals.Add(GoalFastGamer1);

        GoalFastGamer2 = new Goal("fastgamer2", "fastgamer", "ACHIEVEMENT_ID_FASTGAMER2", 2, false, 120, -1, Goal.GOAL_PROGRESS.FASTEST_TIME_COMPLETED, -1);
        ListGoals.Add(GoalFastGamer2);

        GoalFastGamer3 = new Goal("fastgamer3", "fastgamer", "ACHIEVEMENT_ID_FASTGAMER3", 3, false, 60, -1, Goal.GOAL_PROGRESS.FASTEST_TIME_COMPLETED, -1);
        ListGoals.Add(GoalFastGamer3);

        GoalStarman1 = new Goal("starman1", "starman", "ACHIEVEMENT_ID_STARMAN1", 1, true, 25, -1, Goal.GOAL_PROGRESS.STAR_COUNT, -1);
        ListGoals.Add(GoalStarman1);

        GoalStarman2 = new Goal("starman2", "starman", "ACHIEVEMENT_ID_STARMAN2", 2, true, 50, -1, Goal.GOAL_PROGRESS.STAR_COUNT, -1);
        ListGoals.Add(GoalStarman2);

        GoalStarman3 = new Goal("starman3", "starman", "ACHIEVEMENT_ID_STARMAN3", 3, true, 100, -1, Goal.GOAL_PROGRESS.STAR_COUNT, -1);
        ListGoals.Add(GoalStarman3);

        GoalStarman4 = new Goal("starman4", "starman", "ACHIEVEMENT_ID_STARMAN4", 4, true, 250, -1, Goal.GOAL_PROGRESS.STAR_COUNT, -1);
        ListGoals.Add(GoalStarman4);

        GoalStarman5 = new Goal("starman5", "starman", "ACHIEVEMENT_ID_STARMAN5", 5, true, 500, -1, Goal.GOAL_PROGRESS.STAR_COUNT, -1);
        ListGoals.Add(GoalStarman5);

        // Starman tiers 6 to 10 appear once the star count reaches 250.
        GoalStarman6 = new Goal("starman6", "starman", "xxx", 6, true, 750, -1, Goal.GOAL_PROGRESS.STAR_COUNT, 250);
        ListGoals.Add(GoalStarman6);

        GoalStarman7 = new Goal("starman7", "starman", "xxx", 7, true, 1000, -1, Goal.GOAL_PROGRESS.STAR_COUNT, 250);
        ListGoals.Add(GoalStarman7);

        GoalStarman8 = new Goal("starman8", "starman", "xxx", 8, true, 1250, -1, Goal.GOAL_PROGRESS.STAR_COUNT, 250);
        ListGoals.Add(GoalStarman8);

        GoalStarman9 = new Goal("starman9", "starman", "xxx", 9, true, 1500, -1, Goal.GOAL_PROGRESS.STAR_COUNT, 250);
        ListGoals.Add(GoalStarman9);

        GoalStarman10 = new Goal("starman10", "starman", "xxx", 10, true, 2000, -1, Goal.GOAL_PROGRESS.STAR_COUNT, 250);
        ListGoals.Add(GoalStarman10);

        // For combo tiers, GoalValue is the time window and GoalValue2 the match count shown in
        // the description. SetMatchedTile uses its own literal counts of 5, 10 and 15.
        GoalCombo1 = new Goal("combo1", "combo", "ACHIEVEMENT_ID_COMBO1", 1, false, 7, 5, Goal.GOAL_PROGRESS.COMBO, -1);
        ListGoals.Add(GoalCombo1);

        GoalCombo2 = new Goal("combo2", "combo", "ACHIEVEMENT_ID_COMBO2", 2, false, 14, 10, Goal.GOAL_PROGRESS.COMBO, -1);
        ListGoals.Add(GoalCombo2);

        GoalCombo3 = new Goal("combo3", "combo", "ACHIEVEMENT_ID_COMBO3", 3, false, 21, 15, Goal.GOAL_PROGRESS.COMBO, -1);
        ListGoals.Add(GoalCombo3);

        GoalBoardAllstars1 = new Goal("boardallstars1", "boardallstars", "ACHIEVEMENT_ID_BOARDALLSTARS1", 1, false, 1, -1, Goal.GOAL_PROGRESS.THREE_STARS, -1);
        ListGoals.Add(GoalBoardAllstars1);
        
    }

    public void Save()
    {
        Globals.savegame.save.SetInt("s.stats.NumCompletedBoards", NumCompletedBoards, true);
        Globals.savegame.save.SetInt("s.stats.NumDailyExclusiveCompletedBoards", NumDailyExclusiveCompletedBoards, true);
        Globals.savegame.save.SetInt("s.stats.FastestTimeOnAnyBoard", FastestTimeOnAnyBoard, true);
        Globals.savegame.save.SetInt("s.stats.NumCompletedDailyExclusivesInRow", NumCompletedDailyExclusivesInRow, true);
        Globals.savegame.save.SetString("s.stats.PreviousCompletedDailyExclusive", PreviousCompletedDailyExclusive, true);

        for (int i = 0; i < ListGoals.Count; i++)
            ListGoals[i].Save();
    }

    public void Load(bool checkIcloud)
    {
        // Each statistic defaults to 0, and the previous board file to empty, when nothing is
        // stored.
        NumCompletedBoards = Globals.savegame.save.GetInt("s.stats.NumCompletedBoards", 0, checkIcloud, true, false);
        NumDailyExclusiveCompletedBoards = Globals.savegame.save.GetInt("s.stats.NumDailyExclusiveCompletedBoards", 0, checkIcloud, true, false);
        FastestTimeOnAnyBoard = Globals.savegame.save.GetInt("s.stats.FastestTimeOnAnyBoard", 0, checkIcloud, false, false); // don't report because it could be an old value
        NumCompletedDailyExclusivesInRow = Globals.savegame.save.GetInt("s.stats.NumCompletedDailyExclusivesInRow", 0, checkIcloud, true, false);
        PreviousCompletedDailyExclusive = Globals.savegame.save.GetString("s.stats.PreviousCompletedDailyExclusive", string.Empty, checkIcloud, true);

        for (int i = 0; i < ListGoals.Count; i++)
            ListGoals[i].Load(checkIcloud);
    }

    /// <summary>
    /// Returns true if at least one goal not obtained before this call is reached, although
    /// ObtainedGoal shows the popup only in the main scene. Reached goals that are already obtained
    /// are still passed to ObtainedGoal, so their achievement gets its one-time re-report.
    /// </summary>
    public bool CheckGoals()
    {
        bool PopupDone = false;
        for (int i = 0; i < ListGoals.Count; i++)
        {
            Goal curGoal = ListGoals[i];
            if (CheckReachedGoal(curGoal))
            {              
                if (!curGoal.Obtained)
                    PopupDone = true;

                curGoal.ObtainedGoal();
            }
        }

        return PopupDone;
    }

    private bool CheckReachedGoal(Goal g)
    {
        // THREE_STARS is met once any board is completed with all stars. Otherwise it falls
        // through and fails the final comparison, because its progress is -1.
        if (g.GoalProgress == Goal.GOAL_PROGRESS.THREE_STARS) //If the goal is to complete a board with 3 stars. Check for a complete board with three stars
        {
            if (SceneMain.Instance.TheBoardGroupList.CountNumAllStarsCompletedBoards() >= 1)
                return true;
        }

        // These sources are never met here. Combo goals are completed from SetMatchedTile instead.
        if (g.GoalProgress == Goal.GOAL_PROGRESS.ALL ||
            g.GoalProgress == Goal.GOAL_PROGRESS.COMBO ||
            g.GoalProgress == Goal.GOAL_PROGRESS.SPECIAL)
            return false;

        // Lower times are better. With a best time of 95, fastgamer1 (180) and fastgamer2 (120)
        // are reached, but fastgamer3 (60) is not.
        if (g.GoalProgress == Goal.GOAL_PROGRESS.FASTEST_TIME_COMPLETED)
            return g.GetGoalProgress() > 0 && g.GetGoalProgress() <= g.GoalValue; // zero: no board completed yet

        // Counter goals are met at or above the target: 12 completed boards reach completeboards1
        // (3) and completeboards2 (10).
        return g.GetGoalProgress() >= g.GoalValue;
    }

    public void SetCompletedBoard(BoardData theBoard)
    {
        if (theBoard != null)
        {
            NumCompletedBoards++;

            if (theBoard.IsDailyExclusive)
                NumDailyExclusiveCompletedBoards++;

            // A value of 0 or less means no time yet, so the first completed board always sets it.
            if (FastestTimeOnAnyBoard <= 0 || theBoard.CompletedTime < FastestTimeOnAnyBoard)
                FastestTimeOnAnyBoard = theBoard.CompletedTime;

            if (theBoard.IsDailyExclusive)
            {
                // The first daily exclusive starts the streak at 1. Completing the same board
                // again changes nothing. If the previous board was yesterday's, the streak grows;
                // otherwise it restarts at 1.
                if (PreviousCompletedDailyExclusive == string.Empty)
                {
                    PreviousCompletedDailyExclusive = theBoard.BoardFile;
                    NumCompletedDailyExclusivesInRow = 1;
                }
                else if (PreviousCompletedDailyExclusive != theBoard.BoardFile)
                {
                    int yesterdayIndex = SceneMain.Instance.TheBoardGroupList.GetTodaysDailyBoard(-1);
                    string yesterdaysBoardFile = BoardGroupList.PATH_DAILY + (yesterdayIndex + 1).ToString().PadLeft(3, '0');

                    if (PreviousCompletedDailyExclusive == yesterdaysBoardFile)
                    {
                        PreviousCompletedDailyExclusive = theBoard.BoardFile;
                        NumCompletedDailyExclusivesInRow++;
                    }
                    else
                    {
                        PreviousCompletedDailyExclusive = theBoard.BoardFile;
                        NumCompletedDailyExclusivesInRow = 1;
                    }
                }

                //refresh notification
                try
                {
                    // The reminder is set 48 hours after now, or after 11:00 today when now falls
                    // outside the window; a time in the 22:00 hour is kept. Completing at 15:00
                    // gives exactly 48 hours. Completing at 23:30 gives 11:00 two days later,
                    // about 35.5 hours away.
                    DateTime now = DateTime.Now;

                    //Outside 10:00 to 22:00, use 11:00 instead
                    if(now.Hour < 10 || now.Hour > 22)
                        now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 11, 0, 0, DateTime.Now.Kind);

                    DateTime newDateTime = now.AddHours(48);
                    TimeSpan diff = newDateTime.Subtract(DateTime.Now);

                    // The stored reminder is cancelled first. A new one is scheduled only when
                    // notifications are enabled, and its id is kept for the next cancel.
                    if (Globals.options.AndroidDailyNotificationId != -1)
                        EtceteraAndroid.cancelNotification(Globals.options.AndroidDailyNotificationId);

                    if (Globals.options.Notifications)
                    {
                        string Message = Globals.textManager.GetText("notification daily", string.Empty);
                        // The delay is passed as whole seconds counted from now.
                        AndroidNotificationConfiguration note = new AndroidNotificationConfiguration((long)diff.TotalSeconds, Globals.GAMENAME, Message, Message);
                        note.extraData = "notification daily";
                        note.sound = false;
                        note.vibrate = false;
                        note.smallIcon = "notification_small_icon";
                        note.largeIcon = "notification_large_icon";
                        note.requestCode = -1;

                        Globals.options.AndroidDailyNotificationId = EtceteraAndroid.scheduleNotification(note);
                    }
                }
                catch
                {
                }

            }
        }

        // Runs even when theBoard is null or rescheduling threw, since the empty catch swallows
        // any exception.
        CheckGoals();
    }


    /// <summary>
    /// For each tier, the match 5, 10 or 15 entries back from the end of the undo list must lie
    /// within GoalValue seconds of Time.time. For example, a fifth-last match at 100.0 with the
    /// time now 105.0 gives 5 &lt;= 7 and completes combo1. A TimeMatched of -1 or less skips the
    /// tier. ObtainedGoal is called directly because CheckReachedGoal never passes COMBO goals.
    /// </summary>
    public void SetMatchedTile(List<UndoMatch> UndoList)
    {
        if (GoalCombo1 != null && UndoList.Count >= 5)
        {
            float f = UndoList[UndoList.Count - 5].TimeMatched;
            if (f > -1 && Time.time - f <= GoalCombo1.GoalValue)            
                GoalCombo1.ObtainedGoal();            
        }

        if (GoalCombo2 != null && UndoList.Count >= 10)
        {
            float f = UndoList[UndoList.Count - 10].TimeMatched;
            if (f > -1 && Time.time - f <= GoalCombo2.GoalValue)            
                GoalCombo2.ObtainedGoal();            
        }

        if (GoalCombo3 != null && UndoList.Count >= 15)
        {
            float f = UndoList[UndoList.Count - 15].TimeMatched;
            if (f > -1 && Time.time - f <= GoalCombo3.GoalValue)            
                GoalCombo3.ObtainedGoal();            
        }
    }
}
