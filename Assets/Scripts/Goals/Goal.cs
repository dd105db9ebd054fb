/*
 * Holds one achievement: its identifiers, star reward, target values, where its progress is read
 * from, and whether it has been obtained. GetGoalProgress maps the progress source to a counter on
 * the goal manager or options. GetDescription fills a localized template, and ObtainedGoal shows
 * the completion popup and reports the achievement. Save and Load persist only the obtained flag,
 * under "s.g." plus the ID.
 */
using UnityEngine;
using PathologicalGames;
using UnityEngine.SceneManagement;

public class Goal
{
    public enum GOAL_PROGRESS //Where to get the goal progress from
    {
        NONE,
        ALL,
        NUM_COMPLETED_BOARDS, //get goal progress from boards completed
        NUM_COMPLETED_DAILY_BOARDS, //get goal progress from daily boards completed
        NUM_COMPLETED_DAILY_BOARDS_ROW,
        FASTEST_TIME_COMPLETED,
        STAR_COUNT,
        THREE_STARS,
        COMBO,
        SPECIAL
    }

    public string ID = string.Empty;
    public string TextID = string.Empty;
    public string GameservicesID = string.Empty;
    public bool Obtained = false;
    public int StarReward = 0;
    public string Description = string.Empty;
    public bool ShowProgress = false;
    public int GoalValue = 0;
    public int GoalValue2 = 0;
    /// <summary>
    /// Selects the counter GetGoalProgress reads, and so decides how GoalManager tests this goal.
    /// </summary>
    public GOAL_PROGRESS GoalProgress = GOAL_PROGRESS.NONE;
    /// <summary>
    /// -1 keeps the goal always listed in the goals panel. Any other value hides the goal until its
    /// progress reaches this number.
    /// </summary>
    public int GoalAppearValue = -1;
    /// <summary>
    /// Not saved, so the repeat report for an already obtained goal happens at most once for each
    /// Goal instance.
    /// </summary>
    private bool TempReported = false;
    public GoalItem GoalItem;

    public Goal(string theID, string theTextID, string theGameservicesID, int theStarReward, bool theShowProgress, int theGoalValue, int theGoalValue2, GOAL_PROGRESS theGoalProgress, int theGoalAppearValue)
    {
        ID = theID;
        TextID = theTextID;
        GameservicesID = theGameservicesID;
        StarReward = theStarReward;
        ShowProgress = theShowProgress;
        GoalValue = theGoalValue;
        GoalValue2 = theGoalValue2;
        GoalProgress = theGoalProgress;
        GoalAppearValue = theGoalAppearValue;
    }

    public void ObtainedGoal()
    {
        // An already obtained goal only re-reports its achievement at 100, and only the first time
        // this runs.
        if (Obtained)
        {
            if (!TempReported)
            {
                KxGameSocial.Instance.ReportAchievement(this, 100);
                TempReported = true;
            }

            return;
        }

        // A first completion is recorded only in the main scene with SceneMain present. Elsewhere
        // Obtained stays false, so a later check can complete the goal then.
        if (SceneManager.GetActiveScene().name == Globals.SCENE_MAIN && SceneMain.Instance != null)
        {            
            SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("goal completed", string.Empty) + "\n" + GetDescription(), "star-list-on", false, false, this);
            KxGameSocial.Instance.ReportAchievement(this, 100);
            Obtained = true;
        }
    }

    public int GetGoalProgress()
    {
        // Stays -1 for NONE, ALL, THREE_STARS, COMBO and SPECIAL, which have no counter here.
        int Progress = -1;
        switch (GoalProgress)
        {
            case GOAL_PROGRESS.NUM_COMPLETED_BOARDS: Progress = Globals.goalManager.NumCompletedBoards; break;
            case GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS: Progress = Globals.goalManager.NumDailyExclusiveCompletedBoards; break;
            case GOAL_PROGRESS.NUM_COMPLETED_DAILY_BOARDS_ROW: Progress = Globals.goalManager.NumCompletedDailyExclusivesInRow; break;
            case GOAL_PROGRESS.FASTEST_TIME_COMPLETED: Progress = Globals.goalManager.FastestTimeOnAnyBoard; break;
            case GOAL_PROGRESS.STAR_COUNT: Progress = Globals.options.StarsCount; break;
        }

        return Progress;
    }

    public string GetDescription()
    {
        // "#" becomes GoalValue and "%" becomes GoalValue2. For combo1 that puts 7 and 5 into the
        // combo template shared by all three combo tiers.
        return Globals.textManager.GetText("goal description " + TextID, string.Empty).Replace("#", GoalValue.ToString()).Replace("%", GoalValue2.ToString());
    }

    /// <summary>
    /// Save whether this goal is obtained
    /// </summary>
    public void Save()
    {
        Globals.savegame.save.SetBool("s.g." + ID, Obtained, true);
    }

    /// <summary>
    /// Load saved data for this goal
    /// </summary>
    public void Load(bool checkIcloud)
    {
        // A missing key loads as not obtained; checkIcloud is passed through to the save system.
        Obtained = Globals.savegame.save.GetBool("s.g." + ID, false, checkIcloud, true);
    }
}
