/*
 * Right-hand share panel of the main menu: each button method opens an external page or store
 * search. Showing the panel clears the static active swipe list.
 */
using UnityEngine;

public class ShareListBehaviour : NorvitiaPanel
{
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelRightShare;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}

	public override void OnShow()
	{
		tk2dUIScrollableArea.ActiveSwipeList = null;
	}

	void ButtonWebsite()
	{
		Application.OpenURL("http://www.examplestudio.example/");
	}

	void ButtonMoreGames()
	{
		// With no connection, only a one-button message box appears. On platforms other than the
		// two store types, nothing opens. The analytics event at the end is logged in every case.
		if ( Application.internetReachability == NetworkReachability.NotReachable )
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
					Globals.textManager.GetText("internet unavailable"),
					Globals.textManager.GetText("OK"),
					string.Empty,
					string.Empty,
					null
				);
		}
		else if ( NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay )
		{
			Application.OpenURL("market://search?q=pub:\"Example Studio\"");
		}
		else if ( NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon )
		{
			Application.OpenURL("amzn://apps/android?p=com.examplestudio.android.jigsawpuzzleepic&showAll=1");
		}
		SceneMain.Instance.AnalyticsLogEvent("Tapped Share", "More Games");
	}

	void ButtonFacebook()
	{
		Application.OpenURL("http://www.facebook.com/examplestudiogames/");
	}

	void ButtonNewsletter()
	{
		Application.OpenURL("http://www.examplestudio.example/newsletter/");
	}
}
