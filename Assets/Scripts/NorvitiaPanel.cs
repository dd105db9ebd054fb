/*
 * Base class for sliding UI panels of three types, where each type has one current panel recorded
 * on SceneMain. Activate toggles between Show and Hide. Showing first hides whichever panel of the
 * same type is current, then records this one. Bar and extra-bar panels tween with Go, while main
 * panels snap into place and call the finish handler directly. Main panels also swap with the
 * board: the board is hidden when a main panel finishes showing and shown when it hides.
 * Subclasses supply the transform and type and may override the ad and lifecycle hooks.
 */
using UnityEngine;

public abstract class NorvitiaPanel : NorvitiaMonoBehaviour
{
	public const float PANEL_SHOW_TIME = 0.5f;
	public const float PANEL_HIDE_TIME = 0.5f;

	public bool IsActive = false;

	public enum PANEL_STATE { SHOWING = 1, HIDING };
	/// <summary>
	/// Starts as HIDING, so the first Activate shows the panel.
	/// </summary>
	public PANEL_STATE PanelState = PANEL_STATE.HIDING;

	public const int HIDDEN_Y = 5000;

	public enum PANEL_TYPE { BAR = 1, MAIN, EXTRA_BAR };
	
	public GoTween TweenPanel = null;
	
	
	/// <summary>
	/// A value of -1 means use PANEL_SHOW_TIME or PANEL_HIDE_TIME; any other value forces that
	/// duration.
	/// </summary>
	public void Activate(float forceLength = -1)
	{
		// Destroys any tween still running so the old and new tweens do not both move the
		// transform.
		if (TweenPanel != null)
		{
			TweenPanel.destroy();
			TweenPanel = null;
		}

		switch (this.PanelState)
		{
			case PANEL_STATE.SHOWING:
				Hide(forceLength == -1 ? PANEL_HIDE_TIME : forceLength);
				break;
			case PANEL_STATE.HIDING:
				Show(forceLength == -1 ? PANEL_SHOW_TIME : forceLength);
				break;
		}
	}
	
	public void Show(float length)
	{
		ShowPanel(GetPanelType(), GetPanelTransform(), length);
		if (NorvitiaAdSystem.Instance != null)
		{
			// A main panel with ads shows the banner, and any panel without ads hides it. A bar
			// that has ads leaves the banner as it is.
			if (GetPanelType() == PANEL_TYPE.MAIN && HasAds())
			{
				NorvitiaAdSystem.Instance.ShowBannerAd();
			}
			else if (HasAds() == false)
			{
				NorvitiaAdSystem.Instance.HideBannerAd();
			}
		}

		OnShow();
	}
	
	public void Hide(float length, bool hideAd = true)
	{
		HidePanel(GetPanelType(), GetPanelTransform(), length);
		// Hiding a bar also hides the current main panel over the same duration.
		if (GetPanelType() == PANEL_TYPE.BAR)
		{
			if (SceneMain.Instance.CurrentMainPanel != null)
			{
				SceneMain.Instance.CurrentMainPanel.Hide(length);
			}
		}

		if (GetPanelType() == PANEL_TYPE.MAIN)
		{
			SceneMain.Instance.TheBoard.Show();
		}

		if (NorvitiaAdSystem.Instance != null)
		{
			// The banner stays up when hideAd is false, which is how ShowPanel hides the previous
			// panel, or when the board is completed.
			if (hideAd && GetPanelType() == PANEL_TYPE.MAIN && SceneMain.Instance.TheBoard.BoardState != Board.BOARD_STATE.COMPLETED)
			{
				NorvitiaAdSystem.Instance.HideBannerAd();
			}
		}

		OnHide();
	}
	
	public void ShowPanel(PANEL_TYPE panelType, Transform thePanel, float length)
	{
		Vector3 theHide = GetHidePosition(panelType);
		Vector3 theShow = GetShowPosition(panelType);
		
		NorvitiaPanel currentPanel = GetCurrentPanel(panelType);
		
		// A y of 5000 marks a parked panel; it is moved to its hide position first so the tween
		// starts from there. The cast truncates, so 5000.7 also matches.
		if ((int)thePanel.localPosition.y == HIDDEN_Y)
		{
			thePanel.SetWithCurrentZ(theHide);
		}
		
		thePanel.gameObject.SetActive(true);
		if (currentPanel != null)
		{
			// hideAd is false so the banner is not hidden while one panel replaces another.
			currentPanel.Hide(length, false);
		}
		
		GoTweenConfig config = new GoTweenConfig();
		config.localPosition(new Vector3(theShow.x, theShow.y, thePanel.localPosition.z), false);
		config.setEaseType(GoEaseType.SineOut);
		config.onCompleteHandler = new System.Action<AbstractGoTween>(TweenFinishedShowPanel);
		
		// This must come after the previous panel's Hide, because its HidePanel sets the same slot
		// to null.
		SetCurrentPanel(panelType, this);
		
		if (panelType == PANEL_TYPE.BAR || panelType == PANEL_TYPE.EXTRA_BAR)
		{
			TweenPanel = Go.to(thePanel, length, config);
		}
		else
		{
			// Main panels skip the tween: the finish handler, which hides the board, runs before
			// the position is set.
			TweenFinishedShowPanel(null);
			thePanel.localPosition = new Vector3(theShow.x, theShow.y, thePanel.localPosition.z);
		}
		PanelState = PANEL_STATE.SHOWING;
		IsActive = true;
	}
	
	public void HidePanel(PANEL_TYPE panelType, Transform thePanel, float length)
	{
		Vector3 theHide = GetHidePosition(panelType);
		GoTweenConfig config = new GoTweenConfig();
		config.localPosition(new Vector3(theHide.x, theHide.y, thePanel.localPosition.z), false);
		config.setEaseType(GoEaseType.SineOut);
		config.onCompleteHandler = new System.Action<AbstractGoTween>(TweenFinishedHidePanel);
		
		// This sets the slot for this type to null whichever panel it held.
		SetCurrentPanel(panelType, null);
		
		if (panelType == PANEL_TYPE.BAR || panelType == PANEL_TYPE.EXTRA_BAR)
		{
			TweenPanel = Go.to(thePanel, length, config);
		}
		else
		{
			// For main panels, this deactivates the GameObject at once, before the position is
			// moved.
			TweenFinishedHidePanel(null);
			thePanel.localPosition = new Vector3(theHide.x, theHide.y, thePanel.localPosition.z);
		}
		PanelState = PANEL_STATE.HIDING;
	}


	/// <summary>
	/// Returns null for a type with no case.
	/// </summary>
	public NorvitiaPanel GetCurrentPanel(PANEL_TYPE panelType)
	{
		NorvitiaPanel currentPanel = null;
		switch (panelType)
		{
			case PANEL_TYPE.MAIN:
				currentPanel = SceneMain.Instance.CurrentMainPanel;
				break;
			case PANEL_TYPE.BAR:
				currentPanel = SceneMain.Instance.CurrentBarPanel;
				break;
			case PANEL_TYPE.EXTRA_BAR:
				currentPanel = SceneMain.Instance.CurrentExtraBarPanel;
				break;
		}
		return currentPanel;
	}

	public void SetCurrentPanel(PANEL_TYPE panelType, NorvitiaPanel setPanel)
	{
		switch (panelType)
		{
			case PANEL_TYPE.MAIN:
				SceneMain.Instance.CurrentMainPanel = setPanel;
				break;
			case PANEL_TYPE.BAR:
				SceneMain.Instance.CurrentBarPanel = setPanel;
				break;
			case PANEL_TYPE.EXTRA_BAR:
				SceneMain.Instance.CurrentExtraBarPanel = setPanel;
				break;
		}
	}

	public Vector3 GetShowPosition(PANEL_TYPE panelType)
	{
		// Vector3.zero is the fallback for a type with no case; the same holds in GetHidePosition.
		Vector3 theShow = Vector3.zero;
		switch (panelType)
		{
			case PANEL_TYPE.MAIN:
				theShow = SceneMain.POSITION_MAIN_PANEL_SHOW;
				break;
			case PANEL_TYPE.BAR:
				theShow = SceneMain.POSITION_BAR_PANEL_SHOW;
				break;
			case PANEL_TYPE.EXTRA_BAR:
				theShow = SceneMain.POSITION_EXTRA_BAR_PANEL_SHOW;
				break;
		}
		return theShow;
	}

	public Vector3 GetHidePosition(PANEL_TYPE panelType)
	{
		Vector3 theHide = Vector3.zero;
		switch (panelType)
		{
			case PANEL_TYPE.MAIN:
				theHide = SceneMain.POSITION_MAIN_PANEL_HIDE;
				break;
			case PANEL_TYPE.BAR:
				theHide = SceneMain.POSITION_BAR_PANEL_HIDE;
				break;
			case PANEL_TYPE.EXTRA_BAR:
				theHide = SceneMain.POSITION_EXTRA_BAR_PANEL_HIDE;
				break;
		}
		return theHide;
	}

	public void TweenFinishedShowPanel(AbstractGoTween at)
	{
		TweenPanel = null;
		OnShowFinished();
		if (GetPanelType() == PANEL_TYPE.MAIN)
		{
			SceneMain.Instance.TheBoard.Hide();
		}
	}

	/// <summary>
	/// IsActive becomes true at the start of a show but false only when the hide finishes.
	/// </summary>
	public void TweenFinishedHidePanel(AbstractGoTween at)
	{
		TweenPanel = null;
		OnHideFinished();
		GetPanelTransform().gameObject.SetActive(false);
		IsActive = false;
	}

	public abstract Transform GetPanelTransform();

	public abstract PANEL_TYPE GetPanelType();

	/// <summary>
	/// Panels have ads unless a subclass returns false.
	/// </summary>
	public virtual bool HasAds() { return true; }


	public virtual void OnShow() { }
	public virtual void OnHide() { }
	public virtual void OnShowFinished() { }
	public virtual void OnHideFinished() { }
}
