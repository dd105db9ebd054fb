/*
 * Lazily created singleton for social features. Because HasGameCenter returns false, Setup never
 * authenticates and signedIn stays false. Achievements only log an analytics event for goals not
 * yet obtained, and ReportScore only records the last star count, skipping repeats.
 */
using UnityEngine;

public class KxGameSocial
{
	public const string LEADERBOARDS_ID = "grp.mse.stars";
	
	static KxGameSocial s_Instance = null;
	public static KxGameSocial Instance
	{
		get
		{
			if (s_Instance == null) { s_Instance = new KxGameSocial(); }
			return s_Instance;
		}
	}

	bool signedIn = false;
	int lastSubmittedScore = 0;

	public bool HasGameCenter()
	{
		return false;
	}
	
	public void Setup()
	{
		if (HasGameCenter() && Globals.options.UseGameSocial && !signedIn)
		{
			Social.localUser.Authenticate(ProcessAuthentication);
		}
	}
	
	void ProcessAuthentication(bool success)
	{
		if (success)
		{
			signedIn = true;
			Debug.Log("KxGameSocial: Authenticated");
		}
		else
		{
			Debug.Log("KxGameSocial: Failed to authenticate");
		}
	}
	
	public void ReportAchievement(Goal theGoal, int percentComplete)
	{
		if (!theGoal.Obtained)
		{
			SceneMain.Instance.AnalyticsLogEvent("Got Achievement", theGoal.ID);
		}
		if (theGoal.GoalProgress == Goal.GOAL_PROGRESS.SPECIAL)
		{
			return;
		}
	}
	
	public void ReportScore()
	{
		int score = Globals.options.StarsCount;
		if (score == lastSubmittedScore)
		{
			return;
		}
		lastSubmittedScore = score;
	}
	
	public void ShowLeaderboardUI()
	{
		if (!signedIn)
		{
			// This turns the option on before calling Setup, because Setup requires UseGameSocial.
			Globals.options.UseGameSocial = true;
			Setup();
			return;
		}
	}

	public bool HasBelowMountainLion()
	{
		string osvers = SystemInfo.operatingSystem;
		// Matches the OS description for Mac OS X 10.4 through 10.7.
		return (osvers.Contains("Mac OS X 10.4") == true || osvers.Contains("Mac OS X 10.5") == true || osvers.Contains("Mac OS X 10.6") == true || osvers.Contains("Mac OS X 10.7") == true);
	}
}
