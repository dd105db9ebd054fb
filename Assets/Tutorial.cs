/*
 * Runs the in-game tutorial overlay: one message label with a shadow copy shown over a darkened
 * background sprite, plus a separate undo hint. StartTutorialMatchMessage shows the first text and
 * hides the menu buttons, and each Match call counts down MatchesLeft. Each change of text is a
 * 0.5 second fade-out of label and shadow, and the shadow tween's onComplete callback swaps the
 * text and fades back in. The Tutorial*Message flags record the current stage. LastMatch and
 * TweenCompleteLastFadeOut end the run by hiding the message and clearing IsActive.
 */
using System;
using UnityEngine;


public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Set by StartTutorialMatchMessage and cleared by CloseTutorial or by the final fade-out
	/// callback.
	/// </summary>
	public bool IsActive;

	/// <summary>
	/// Stage flags; TutorialTouchMessage is only ever cleared here and is read by the upgrade
	/// panel's continue button.
	/// </summary>
	public bool TutorialTouchMessage = false;
	public bool TutorialMatchMessage = false;
	public bool TutorialMenuMessage = false;
	public bool TutorialCloseMessage = false;
	public bool TutorialUndoMessage = false;
	public bool TutorialLastMessage = false;

	public tk2dBaseSprite SpriteTutorialBackground;
	public tk2dBaseSprite SpriteTutorialUndoBackground;

	public GameObject GoTutorialMessage;
	public tk2dTextMesh LabelTutorialMessage;
	public tk2dTextMesh LabelTutorialMessageShadow;

	public GameObject GoTutorialUndoMessage;
	public tk2dTextMesh LabelTutorialUndoMessage;
	public tk2dTextMesh LabelTutorialUndoMessageShadow;

	/// <summary>
	/// Once set, CleanupTweenMenuBounce destroys it and nulls the reference.
	/// </summary>
	public GoTween TweenButtonMenuBounce;

	/// <summary>
	/// Shared countdown for Match and LastMatch; only StartTutorialMatchMessage resets it to 2.
	/// </summary>
	int MatchesLeft = 2;

	public void CloseTutorial()
	{
		// Guarded, so a second call does nothing.
		if (IsActive)
		{
			IsActive = false;
			TutorialTouchMessage = false;
			TutorialMatchMessage = false;
			TutorialMenuMessage = false;
			TutorialCloseMessage = false;
			TutorialUndoMessage = false;
			TutorialLastMessage = false;

			GoTutorialMessage.SetActive(false);

			CleanupTweenMenuBounce();
		}
	}

	public void CleanupTweenMenuBounce()
	{
		if (TweenButtonMenuBounce != null)
		{
			TweenButtonMenuBounce.destroy();
			TweenButtonMenuBounce = null;
			// Resets both menu buttons to unit scale so they are not left at whatever size the
			// bounce tween stopped at.
			SceneMain.Instance.GoButtonMenu.transform.localScale = Vector3.one;
			SceneMain.Instance.GoButtonPuzzleMenu.transform.localScale = Vector3.one;
		}
	}

	public void StartTutorialMatchMessage()
	{
		IsActive = true;
		MatchesLeft = 2;

		GoTutorialMessage.SetActive(true);

		LabelTutorialMessage.text = Globals.textManager.GetText("tutorial match");
		// maxChars is set to the new text length each time so the mesh has room for the whole
		// string.
		LabelTutorialMessage.maxChars = LabelTutorialMessage.text.Length;
		LabelTutorialMessageShadow.text = LabelTutorialMessage.text;
		LabelTutorialMessageShadow.maxChars = LabelTutorialMessageShadow.text.Length;

		// Both labels start fully transparent and tween to alpha 1 over 0.5 seconds, white text
		// over a black shadow.
		LabelTutorialMessage.colorCommit = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		LabelTutorialMessageShadow.colorCommit = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 1.0f))
			);
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 1.0f))
			);

		// Fades the background to black at half alpha behind the message.
		Go.to(SpriteTutorialBackground, 0.5f, new GoTweenConfig()
			.colorProp("color", new Color(0.0f, 0.0f, 0.0f, 0.5f))
			);

		// Menu buttons stay hidden during the match stage until StartTutorialMenuMessage turns
		// them back on.
		SceneMain.Instance.GoButtonMenu.SetActive(false);
		SceneMain.Instance.GoButtonPuzzleMenu.SetActive(false);
	}

	public void Match()
	{
		MatchesLeft--;
		// Starting from 2, the first call leaves 1 and the second reaches 0 and begins the switch
		// to the last message.
		if (MatchesLeft <= 0)
		{
			StartTutorialLastMessage();
		}
	}

	public void LastMatch()
	{
		// MatchesLeft is not reset here, so once Match has brought it to 0, the first call takes
		// it to -1 and fades everything out at once.
		MatchesLeft--;
		if (MatchesLeft <= 0)
		{
			TutorialLastMessage = false;

			Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig()
				.colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 0.0f))
				);
			// Only the shadow tween carries the callback, and both tweens last 0.5 seconds, so the
			// callback runs once per fade.
			Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig()
				.colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 0.0f))
				.onComplete(TweenCompleteLastFadeOut)
				);

			Go.to(SpriteTutorialBackground, 0.5f, new GoTweenConfig()
				.colorProp("color", new Color(0.0f, 0.0f, 0.0f, 0.0f))
				);
		}
	}

	public void ShowingMenu()
	{
		CleanupTweenMenuBounce();
		
		// The stage flags change at once, while the text swap waits for TweenCompleteMenuFadeOut.
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 0.0f))
			);
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 0.0f))
			.onComplete(TweenCompleteMenuFadeOut)
			);

		TutorialMenuMessage = false;
		TutorialCloseMessage = true;
	}

	public void ClosingMenu()
	{
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 0.0f))
			);
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 0.0f))
			.onComplete(TweenCompleteCloseFadeOut)
			);

		TutorialCloseMessage = false;
		TutorialLastMessage = true;
	}

	public void ShowUndoMessage()
	{
		// No hint is shown while the board's undo list is empty.
		if (SceneMain.Instance.TheBoard.UndoList.Count <= 0)
		{
			return;
		}

		TutorialUndoMessage = true;

		LabelTutorialUndoMessage.text = Globals.textManager.GetText("tutorial undo");
		LabelTutorialUndoMessage.maxChars = LabelTutorialUndoMessage.text.Length;
		// These labels are committed explicitly because no colour tween runs on them here.
		LabelTutorialUndoMessage.Commit();
		LabelTutorialUndoMessageShadow.text = LabelTutorialUndoMessage.text;
		LabelTutorialUndoMessageShadow.maxChars = LabelTutorialUndoMessageShadow.text.Length;
		LabelTutorialUndoMessageShadow.Commit();
		GoTutorialUndoMessage.SetActive(true);
	}

	public void HideUndoMessage()
	{
		GoTutorialUndoMessage.SetActive(false);
	}

	public void Undoed()
	{
		// Stored in the global options, so the undo hint is recorded as shown.
		Globals.options.TutorialUndoShown = true;
		TutorialUndoMessage = false;

		Go.to(LabelTutorialUndoMessage, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 0.0f))
			);
		Go.to(LabelTutorialUndoMessageShadow, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 0.0f))
			.onComplete(TweenCompleteUndoFadeOut)
			);

		Go.to(SpriteTutorialUndoBackground, 0.5f, new GoTweenConfig()
			.colorProp("color", new Color(0.0f, 0.0f, 0.0f, 0.0f))
			);
	}

	public void StartTutorialLastMessage()
	{
		// Only fades out; TweenCompleteMatchFadeOut then sets the last-stage text and fades it in.
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 0.0f))
			);
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 0.0f))
			.onComplete(TweenCompleteMatchFadeOut)
			);
	}

	public void StartTutorialMenuMessage()
	{
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 0.0f))
			);
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 0.0f))
			.onComplete(TweenCompleteMatchFadeOut)
			);

		SceneMain.Instance.GoButtonMenu.SetActive(true);
		SceneMain.Instance.GoButtonPuzzleMenu.SetActive(true);
	}

	/// <summary>
	/// The tween argument is not used; this hides the undo hint after its fade-out.
	/// </summary>
	public void TweenCompleteUndoFadeOut(AbstractGoTween at)
	{
		GoTutorialUndoMessage.SetActive(false);
	}

	public void TweenCompleteLastFadeOut(AbstractGoTween at)
	{
		GoTutorialMessage.SetActive(false);
		IsActive = false;
	}

	public void TweenCompleteMenuFadeOut(AbstractGoTween at)
	{
		// Same swap pattern in each callback: set text and maxChars, reset alpha to 0, then fade
		// in over 0.5 seconds.
		LabelTutorialMessage.text = Globals.textManager.GetText("tutorial close");
		LabelTutorialMessage.maxChars = LabelTutorialMessage.text.Length;
		LabelTutorialMessageShadow.text = LabelTutorialMessage.text;
		LabelTutorialMessageShadow.maxChars = LabelTutorialMessageShadow.text.Length;

		LabelTutorialMessage.colorCommit = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		LabelTutorialMessageShadow.colorCommit = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 1.0f))
			);
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 1.0f))
			);
	}

	public void TweenCompleteCloseFadeOut(AbstractGoTween at)
	{
		LabelTutorialMessage.text = Globals.textManager.GetText("tutorial last");
		LabelTutorialMessage.maxChars = LabelTutorialMessage.text.Length;
		LabelTutorialMessageShadow.text = LabelTutorialMessage.text;
		LabelTutorialMessageShadow.maxChars = LabelTutorialMessageShadow.text.Length;

		LabelTutorialMessage.colorCommit = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		LabelTutorialMessageShadow.colorCommit = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 1.0f))
			);
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 1.0f))
			);
	}

	public void TweenCompleteMatchFadeOut(AbstractGoTween at)
	{
		// Moves from the match stage to the last stage before the new text appears.
		TutorialMatchMessage = false;
		TutorialLastMessage = true;

		LabelTutorialMessage.text = Globals.textManager.GetText("tutorial last");
		LabelTutorialMessage.maxChars = LabelTutorialMessage.text.Length;
		LabelTutorialMessageShadow.text = LabelTutorialMessage.text;
		LabelTutorialMessageShadow.maxChars = LabelTutorialMessageShadow.text.Length;

		LabelTutorialMessage.colorCommit = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		LabelTutorialMessageShadow.colorCommit = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		Go.to(LabelTutorialMessage, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 1.0f))
			);
		Go.to(LabelTutorialMessageShadow, 0.5f, new GoTweenConfig()
			.colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 1.0f))
			);
	}

}
