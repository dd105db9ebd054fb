/*
 * Startup panel. Setup shows the title and shows Play only when this is not the first launch.
 * ShowTutorialMessage drops the center anchor, hides the menu buttons and starts a one-second
 * timer that Update uses to pulse the message and its shadow in and out. Touching the message
 * switches the tutorial from the touch step to the match step and fades the logo and title. When
 * the title fade ends, the tutorial board is loaded, this panel is deactivated and the match
 * message starts.
 */
using UnityEngine;

public class StartupBehaviour : NorvitiaPanel
{
	public Transform TransformPanel;
	public GoTween CurrentTween;
	public tk2dBaseSprite SpriteLogo;
	public tk2dBaseSprite SpriteTitle;
	public GameObject ButtonTutorialMessage;
	public GameObject GoButtonPlay;
	public GuiAnchor CenterGuiAnchor;
	public tk2dTextMesh LabelTutorialMessage;
	public tk2dTextMesh LabelTutorialShadowMessage;
	public kTimer TimerTutorial;
	public bool FadeIn;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelRightStartup;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}

	public void Setup()
	{
		SpriteTitle.gameObject.SetActive(true);
		GoButtonPlay.SetActive(!Globals.options.FirstLaunch);
	}

	public void ShowTutorialMessage()
	{
		// The anchor component is destroyed and the field nulled, so nothing later holds the
		// destroyed reference.
		Destroy(CenterGuiAnchor);
		CenterGuiAnchor = null;
		FadeIn = true;
		ButtonTutorialMessage.SetActive(true);
		// Both labels start fully transparent; with FadeIn true, Update raises their alpha over
		// the first second.
		LabelTutorialMessage.color = new Color(1, 1, 1, 0);
		LabelTutorialMessage.Commit();
		LabelTutorialShadowMessage.color = new Color(0, 0, 0, 0);
		LabelTutorialShadowMessage.Commit();
		LabelTutorialMessage.gameObject.SetActive(true);
		TimerTutorial = new kTimer();
		TimerTutorial.Start(1f);
		SceneMain.Instance.GoButtonMenu.SetActive(false);
		SceneMain.Instance.GoButtonPuzzleMenu.SetActive(false);
	}

	void ButtonTutorialTouch()
	{
		// Touches are ignored while the upgrade panel is active, leaving the tutorial flags
		// unchanged.
		if ( SceneMain.Instance.TheUpgradeBehaviour.IsActive )
		{
			return;
		}

		SceneMain.Instance.TheTutorial.TutorialTouchMessage = false;
		SceneMain.Instance.TheTutorial.TutorialMatchMessage = true;
		// Clearing the timer stops Update from changing the label colours.
		TimerTutorial = null;
		LabelTutorialMessage.gameObject.SetActive(false);
		ButtonTutorialMessage.SetActive(false);
		Go.to( SpriteLogo, 0.5f, new GoTweenConfig().colorProp("color", new Color(1, 1, 1, 0)));
    	// The logo fade runs the same 0.5 s without a callback, so the board loads when both fades
    	// end.
    	Go.to( SpriteTitle, 0.5f, new GoTweenConfig().colorProp("color", new Color(1, 1, 1, 0)).onComplete(TweenCompleteFadingOut));
	}

	void Update()
	{
		if ( TimerTutorial != null )
		{
			TimerTutorial.Update();
			if ( FadeIn )
			{
				LabelTutorialMessage.color = new Color(1, 1, 1, TimerTutorial.GetPercentage());
			}
			else
			{
				LabelTutorialMessage.color = new Color(1, 1, 1, TimerTutorial.GetPercentageInv());
			}
			LabelTutorialMessage.Commit();
			if ( FadeIn )
			{
				LabelTutorialShadowMessage.color = new Color(0, 0, 0, TimerTutorial.GetPercentage());
			}
			else
			{
				LabelTutorialShadowMessage.color = new Color(0, 0, 0, TimerTutorial.GetPercentageInv());
			}
			LabelTutorialShadowMessage.Commit();
			// Each time the one-second timer finishes, it restarts and FadeIn flips. The alpha
			// then alternates between GetPercentage and GetPercentageInv, pulsing while the
			// message is shown.
			if ( TimerTutorial.IsFinished() )
			{
				TimerTutorial.Restart();
				FadeIn = !FadeIn;
			}
		}
	}

	public void TweenCompleteFadingOut( AbstractGoTween at )
	{
		SceneMain.Instance.TheBoardList.SelectedBoard(SceneMain.Instance.TheBoardGroupList.TutorialBoardData, true);
		SceneMain.Instance.TransformPanelRightStartup.gameObject.SetActive(false);
		SceneMain.Instance.TheTutorial.StartTutorialMatchMessage();
	}

}
