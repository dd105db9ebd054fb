/*
 * Drives the top star-count panel. AddStars updates the saved count at once, queues the amount and
 * slides the panel in. Update then plays each queued amount as a counter bump, sound and scale
 * pulse, one at a time and only while no tween runs. When the queue empties and the panel was not
 * opened by an outside Show, it hides itself. Finishing the slide-out deactivates the panel and
 * saves the game.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarsBehaviour : MonoBehaviour
{

	public tk2dTextMesh LabelStars;
	public AudioSource StarAudioSource;

	public GoTween tweenFadeIn;
	public GoTween tweenFadeOut;
	public TweenSequence tweenSequence;

	public bool isShowing;

	/// <summary>
	/// Show from outside passes true so the panel stays up; AddStars passes false so it hides after
	/// the last queued popup.
	/// </summary>
	public bool wasCalledFromShow = false;

	public List<int> ListQueuedPopups = new List<int>();
	/// <summary>
	/// Number shown on the label, lagging behind the saved count until queued popups play. A value
	/// of -1 means unset; it is filled from the saved count on the first Show or AddStars and reset
	/// to -1 when Hide starts.
	/// </summary>
	public int originalStarsCount = -1;

	public void Show( bool setWasCalledFromShow = true )
	{
		wasCalledFromShow = setWasCalledFromShow;
		SceneMain.Instance.TransformPanelStars.gameObject.SetActive(true);

		if ( originalStarsCount == -1 )
		{
			originalStarsCount = Globals.options.StarsCount;
		}

		if ( isShowing == false )
		{

			isShowing = true;

			// A slide-out in progress is destroyed; the panel is then reset to the hidden position
			// below and slides in again.
			if ( tweenFadeOut != null )
			{
				tweenFadeOut.destroy();
				tweenFadeOut = null;
			}

	    	// If a slide-in or pulse is still running, isShowing is set but no new slide starts.
	    	if ( tweenFadeIn == null && tweenSequence == null && tweenFadeOut == null )
	    	{
				SetTextStars();
				SceneMain.Instance.TransformPanelStars.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);

	        	tweenFadeIn = Go.to (SceneMain.Instance.TransformPanelStars, 1f, new GoTweenConfig()
	                .localPosition(new Vector3(0, 0, SceneMain.Instance.TransformPanelStars.localPosition.z))
	                .setEaseType(GoEaseType.SineOut)
	                .onComplete(TweenCompleteFadeIn)
	            );
			}
		}
	}

	public void Hide()
	{
		wasCalledFromShow = false;

		// Hide is ignored while a slide-in or pulse runs. wasCalledFromShow is still cleared, so
		// OnCompleteTweenSequence hides the panel once the queue empties.
		if ( isShowing == true && tweenSequence == null && tweenFadeIn == null )
		{
			originalStarsCount = -1;

			isShowing = false;

	    	tweenFadeOut = Go.to( SceneMain.Instance.TransformPanelStars, 1f, new GoTweenConfig()
	                .localPosition(new Vector3(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE.x, SceneMain.POSITION_TOP_SMALL_PANEL_HIDE.y, SceneMain.Instance.TransformPanelStars.localPosition.z))
	                .setEaseType(GoEaseType.SineOut)
	                .onComplete(TweenCompleteFadeOut)
	            );
		}

	}

	public void AddStars(int addStars)
	{
		if ( originalStarsCount == -1 )
		{
			originalStarsCount = Globals.options.StarsCount;
		}
		// Example: with a count of 10, AddStars(3) then AddStars(2) saves 15 at once. The label
		// shows 10, then 13, then 15.
		Globals.options.StarsCount += addStars;
		ListQueuedPopups.Add(addStars);
		if ( isShowing == false )
		{
			Show(false);
		}
	}

	void Update()
	{
		// Waiting for all three tweens to be null makes popups play one after another; the head
		// item is removed only in OnCompleteTweenSequence.
		if ( ListQueuedPopups.Count > 0 && tweenFadeIn == null && tweenFadeOut == null && tweenSequence == null )
		{
			originalStarsCount += ListQueuedPopups[0];
			SetTextStars();
			StarAudioSource.clip = SceneMain.Instance.TheSoundCore.SoundStar;
			SceneMain.Instance.TheSoundCore.PlaySound(StarAudioSource);
			tweenSequence = new TweenSequence(LabelStars.transform, OnCompleteTweenSequence);
	    	tweenSequence.Add(0.5f, new GoTweenConfig().scale(Vector3.one * 1.2f).setEaseType(GoEaseType.SineInOut));
	    	tweenSequence.Add(0.5f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.SineInOut));
	    	tweenSequence.Play();
		}
	}

	void SetTextStars()
	{
		LabelStars.text = originalStarsCount.ToString();
		// maxChars matches the new text length before Commit rebuilds the mesh.
		LabelStars.maxChars = LabelStars.text.Length;
		LabelStars.Commit();
	}

	void OnCompleteTweenSequence()
	{
		ListQueuedPopups.RemoveAt(0);
		tweenSequence = null;

		if ( ListQueuedPopups.Count == 0 && wasCalledFromShow == false )
		{
			Hide();
		}
	}

	public void TweenCompleteFadeIn( AbstractGoTween at )
	{
		tweenFadeIn = null;
	}

	public void TweenCompleteFadeOut( AbstractGoTween at )
	{
		// The selection is captured before Save and re-applied after it, so the board keeps the
		// tile it had selected.
		Tile selectedTile = SceneMain.Instance.TheBoard != null ? SceneMain.Instance.TheBoard.SelectedTile : null;
		tweenFadeOut = null;
		SceneMain.Instance.TransformPanelStars.gameObject.SetActive(false);
		Globals.savegame.Save(true, true);
		if ( selectedTile != null )
		{
			selectedTile.SetState(Tile.TILE_STATE.SELECTED);
			SceneMain.Instance.TheBoard.SelectedTile = selectedTile;
		}
	}
}
