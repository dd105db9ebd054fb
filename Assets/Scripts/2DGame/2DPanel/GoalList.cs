/*
 * Builds and refreshes the scrollable goals panel from the goal manager's list. Setup lays out one
 * row for each goal whose appear threshold has been met. It reuses a goal's existing row or spawns
 * one from the "PoolMain" pool, then sizes the scroll area to the row count. It runs once, guarded
 * by hasSetup. OnShow clears that flag so the layout is rebuilt, may reset the daily streak, and
 * then rewrites each row's obtained marker, description, reward and progress, the star total and
 * the leaderboard button.
 */
using UnityEngine;

public class GoalList : NorvitiaPanel
{
    /// <summary>
    /// Vertical spacing between rows: each placed row moves the next one down by this amount, and
    /// the same value sizes the scroll content.
    /// </summary>
    public const float ITEM_HEIGHT = 60;
    /// <summary>
    /// Subtracted from the camera's screen height to get the visible scroll length.
    /// </summary>
    public const float LIST_OFFSET = 6;

    public tk2dSlicedSprite SpriteBackground;
    public tk2dUIScrollbar Scrollbar;
    public Transform PrefabGoalItem;
    public Transform TransformListParent;
    public tk2dUIScrollableArea ScrollableArea;
    public BoxCollider ColliderScrollableArea;
    /// <summary>
    /// Set true at the end of Setup, so later Setup calls do nothing until OnShow clears it.
    /// </summary>
    public bool hasSetup = false;

    public tk2dTextMesh LabelButtonLeaderboards;
    public GameObject GoButtonLeaderBoards;
    public tk2dTextMesh LabelStars;

    /// <summary>
    /// Even rows get this faint tint. Odd rows get the fully transparent ITEM_UNSELECTED_2, and
    /// their background is also switched off.
    /// </summary>
    public static Color ITEM_UNSELECTED_1 = new Color(1, 1, 1, 0.1f);
    public static Color ITEM_UNSELECTED_2 = new Color(1, 1, 1, 0f);

    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelRightGoals;
    }

    public override PANEL_TYPE GetPanelType()
    {
        return PANEL_TYPE.MAIN;
    }

    void Start()
    {
        Setup();
    }

    void Setup()
    {
        if (hasSetup)
            return;

        PathologicalGames.SpawnPool poolMain = PathologicalGames.PoolManager.Pools["PoolMain"];

        float y = 0;

        int curCount = 0;
        for (int i = 0; i < Globals.goalManager.ListGoals.Count; i++)
        {
            Goal curGoal = Globals.goalManager.ListGoals[i];
            
            // An appear value of -1 lists the goal always. Otherwise the goal is skipped until its
            // progress reaches that value: dailyexclusive4 (appear 10) stays out while fewer than
            // 10 daily boards are done. Skipped goals advance neither y nor curCount, so the
            // listed rows stay contiguous.
            if(curGoal.GoalAppearValue != -1 &&
               curGoal.GetGoalProgress() < curGoal.GoalAppearValue)
                continue;

            // The row is stored on the goal, so a later rebuild moves the same row instead of
            // spawning another one.
            Transform curItemTransform = (curGoal.GoalItem != null) ? curGoal.GoalItem.transform : poolMain.Spawn(PrefabGoalItem);
            curItemTransform.parent = TransformListParent;
            // Names follow the listed position, zero-padded: the eighth listed row becomes
            // Item-007.
            curItemTransform.name = "Item-" + curCount.ToString().PadLeft(3, '0');
            curItemTransform.localPosition = new Vector3(0, y, 0);
            GoalItem curItem = curItemTransform.GetComponent<GoalItem>();
            curGoal.GoalItem = curItem;
            curItem.SpriteBackground.color = (curCount % 2 == 0) ? ITEM_UNSELECTED_1 : ITEM_UNSELECTED_2;
            curItem.SpriteBackground.gameObject.SetActive(curCount % 2 == 0);

            curItem.LabelGoalDescription.text = curGoal.Description;
            // maxChars is set to the text length before Commit so the whole string is rendered.
            curItem.LabelGoalDescription.maxChars = curItem.LabelGoalDescription.text.Length;
            curItem.LabelGoalDescription.Commit();

            curItem.LabelGoalReward.text = Globals.textManager.GetText("reward", " ") + curGoal.StarReward.ToString();
            curItem.LabelGoalReward.maxChars = curItem.LabelGoalReward.text.Length;
            curItem.LabelGoalReward.Commit();

            y -= ITEM_HEIGHT;
            curCount++;
        }

        // Content length is one row more than the listed rows, plus a fixed 47. For example, 20
        // rows give 60*21+47 = 1307, and the fixed wheel percentage becomes 25/1307, about 0.019.
        ScrollableArea.ContentLength = ITEM_HEIGHT * (curCount + 1) + 47;
        ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - LIST_OFFSET;
        Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 25f / ScrollableArea.ContentLength;

        hasSetup = true;
    }

    public override void OnShow()
    {
        tk2dUIScrollableArea.ActiveSwipeList = null;

        hasSetup = false; // a goal may have reached its appear value since
        Setup();

        if (SceneMain.Instance.TheBoardGroupList != null)
        {
            // The daily streak counter is zeroed when the last completed daily exclusive is
            // neither the board returned for offset -1 nor the one for offset 0. Board file names
            // are PATH_DAILY plus index+1 padded to three digits, so index 4 yields PATH_DAILY
            // followed by 005.
            int curIndex = SceneMain.Instance.TheBoardGroupList.GetTodaysDailyBoard(-1);
            string yesterdaysBoardFile = BoardGroupList.PATH_DAILY + (curIndex + 1).ToString().PadLeft(3, '0');

            curIndex = SceneMain.Instance.TheBoardGroupList.GetTodaysDailyBoard(0);
            string curBoardFile = BoardGroupList.PATH_DAILY + (curIndex + 1).ToString().PadLeft(3, '0');

            if (Globals.goalManager != null &&
                Globals.goalManager.PreviousCompletedDailyExclusive != yesterdaysBoardFile &&
                Globals.goalManager.PreviousCompletedDailyExclusive != curBoardFile)
                Globals.goalManager.NumCompletedDailyExclusivesInRow = 0;
        }

        // Only goals that got a row in Setup are refreshed. The description here comes from
        // GetDescription, which substitutes the goal's numbers into its template.
        for (int i = 0; i < Globals.goalManager.ListGoals.Count; i++)
        {
            Goal curGoal = Globals.goalManager.ListGoals[i];
            if (curGoal.GoalItem != null)
            {
                curGoal.GoalItem.SpriteObtained.gameObject.SetActive(curGoal.Obtained);

                curGoal.GoalItem.LabelGoalDescription.text = curGoal.GetDescription();
                curGoal.GoalItem.LabelGoalDescription.maxChars = curGoal.GoalItem.LabelGoalDescription.text.Length;
                curGoal.GoalItem.LabelGoalDescription.Commit();

                curGoal.GoalItem.LabelGoalReward.text = Globals.textManager.GetText("reward", " ") + curGoal.StarReward.ToString();
                curGoal.GoalItem.LabelGoalReward.maxChars = curGoal.GoalItem.LabelGoalReward.text.Length;
                curGoal.GoalItem.LabelGoalReward.Commit();

                // With ShowProgress set, the label reads the progress text followed by, for
                // example, 12 / 50 for completeboards3 after 12 boards. Without it, the label is
                // empty and maxChars becomes 0.
                if (!curGoal.ShowProgress)
                    curGoal.GoalItem.LabelGoalProgress.text = string.Empty;
                else
                    curGoal.GoalItem.LabelGoalProgress.text = Globals.textManager.GetText("progress", " ") + curGoal.GetGoalProgress() + " / " + curGoal.GoalValue.ToString();
                curGoal.GoalItem.LabelGoalProgress.maxChars = curGoal.GoalItem.LabelGoalProgress.text.Length;
                curGoal.GoalItem.LabelGoalProgress.Commit();
            }
        }        

        LabelStars.text = Globals.options.StarsCount.ToString();
        LabelStars.maxChars = LabelStars.text.Length;
        LabelStars.Commit();

        // The leaderboard button is shown, labelled GameCenter, only when Game Center is
        // available. Otherwise it is hidden.
        bool HasGameservices = false;

        if (KxGameSocial.Instance.HasGameCenter())
        {
            GoButtonLeaderBoards.SetActive(true);
            LabelButtonLeaderboards.text = "GameCenter";
            LabelButtonLeaderboards.Commit();
            
            HasGameservices = true;
        }

        if (!HasGameservices)
            GoButtonLeaderBoards.SetActive(false);
    }

    public void ButtonLeaderboards()
    {
    }
}
