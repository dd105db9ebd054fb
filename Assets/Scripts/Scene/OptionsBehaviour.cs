/*
 * Runs the options panel: copies Globals.options into the sliders and toggles when shown, writes
 * the toggles back and saves when hidden, and handles backgrounds, tilesets, language and board
 * reset. A background or tileset choice passes premium and network checks in SelectedBackground or
 * SelectedTileset, then StartLoading hands the item to the download manager and remembers it.
 * SelectLoadedBackground and SelectLoadedTileset take the loaded texture and make that remembered
 * item current. Awake destroys the fullscreen and Game Center rows when they are unavailable, and
 * later code tests those GameObject fields for null first. Each time the panel shows, the active
 * rows in ListSortItems are stacked downward and the scroll area is sized to fit them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OptionsBehaviour : NorvitiaPanel
{
	/// <summary>
	/// Vertical step between stacked rows, and the collider height given to every checkbox row.
	/// </summary>
	public const float ITEM_HEIGHT = 52.0f;
	
	public tk2dBaseSprite SpriteFlag = null;
	public tk2dUIScrollbar ScollBarMusic = null;
	public tk2dUIScrollbar ScollBarSound = null;
	
	public tk2dUIToggleControl ToggleShadows = null;
	public tk2dUIToggleControl ToggleTime = null;
	
	public tk2dTextMesh LabelButtonLanguage = null;
	public GameObject GoMoreGames = null;
	
	public tk2dUIItem ItemCheckboxSortOnStars = null;
	public BoxCollider ColliderCheckboxSortOnStars = null;
	
	public tk2dUIItem ItemCheckboxQuickMatch = null;
	public BoxCollider ColliderCheckboxQuickMatch = null;
	
	public tk2dUIItem ItemCheckboxMatchesLeft = null;
	public BoxCollider ColliderCheckboxMatchesLeft = null;
	
	public tk2dUIItem ItemCheckboxTime = null;
	public BoxCollider ColliderCheckboxTime = null;
	
	public tk2dUIItem ItemCheckboxShadows = null;
	public BoxCollider ColliderCheckboxShadows = null;
	
	public tk2dUIItem ItemCheckboxNotifications = null;
	public BoxCollider ColliderCheckboxNotifications = null;
	
	public tk2dUIItem ItemCheckboxFullscreen = null;
	public BoxCollider ColliderCheckboxFullscreen = null;
	public GameObject GoCheckboxFullscreen = null;
	
	public tk2dUIItem ItemCheckboxGameCenter = null;
	public BoxCollider ColliderCheckboxGameCenter = null;
	public GameObject GoCheckboxGameCenter = null;

	public tk2dUIToggleControl ToggleFullscreen = null;
	public tk2dUIToggleControl ToggleSortOnStars = null;
	public tk2dUIToggleControl ToggleQuickMatch = null;
	public tk2dUIToggleControl ToggleMatchesLeft = null;
	public tk2dUIToggleControl ToggleNotifications = null;
	public tk2dUIToggleControl ToggleGameCenter = null;
	
	public tk2dUIScrollableArea ScrollableAreaBackground = null;
	public tk2dUIScrollableArea ScrollableAreaTileset = null;
	
	public GameObject[] GoNonBuiltInBackgrounds = null;
	
	public tk2dUIScrollableArea ScrollableArea = null;
	public tk2dUIScrollbar Scrollbar = null;
	
	/// <summary>
	/// UpdateUiElements resets both slider colliders to 240 by 40 each time it runs.
	/// </summary>
	[HideInInspector] public BoxCollider ColliderSliderMusic = null;
	[HideInInspector] public BoxCollider ColliderSliderSound = null;
	[HideInInspector] public BackgroundItem CurrentBackgroundItem = null;
	[HideInInspector] public TilesetItem CurrentTilesetItem = null;
	
	/// <summary>
	/// The item last handed to the download manager; SelectLoadedTileset makes it the current
	/// tileset, so it must be set before that call.
	/// </summary>
	[HideInInspector] public TilesetItem DownloadingTilesetItem = null;
	[HideInInspector] public BackgroundItem DownloadingBackgroundItem = null;
	
	/// <summary>
	/// Holds the background while the mobile-data question is open, so that
	/// MessageBoxBackgroundReply knows what to load on confirm.
	/// </summary>
	[HideInInspector] public BackgroundItem AskBackgroundItem = null;
	
	[HideInInspector] public List<BackgroundItem> ListBackgroundItems = null;
	[HideInInspector] public List<TilesetItem> ListTilesetItems = null;
	
	/// <summary>
	/// Rows laid out top to bottom by OnShow; null entries and inactive objects are skipped, and
	/// the spacing closes up around them.
	/// </summary>
	[HideInInspector] public List<Transform> ListSortItems = null;
	
	/// <summary>
	/// True only for downloads that showed a progress popup; clearing it in SelectLoadedTileset
	/// replaces that popup with a finished message. Cached tilesets never set it, so they load
	/// without a popup.
	/// </summary>
	[HideInInspector]
	public bool IsDownloadingTileset = false;
	[HideInInspector]
	public bool IsDownloadingBackground = false;
	
	/// <summary>
	/// After the first confirmed change, later presses cycle the language without asking again.
	/// </summary>
	bool askedChangeLanguage = false;
	
	/// <summary>
	/// Once set, it is never cleared, so the scroll-in animation stops replaying for the rest of
	/// this component's life.
	/// </summary>
	bool hasMovedScrollbars = false;
	/// <summary>
	/// Count of active rows from the last OnShow, used to size the scrollable content.
	/// </summary>
	int numSortItems = 0;
	
	//================================================================================================================
	#region Panel Utility Methods
	//================================================================================================================
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelRightOptions;
	}
	
	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}
	
	/// <summary>
	/// The fullscreen row is kept only on standalone PC builds. It is removed from ListSortItems
	/// before Destroy, because Destroy is deferred and OnShow would otherwise still lay it out. The
	/// Game Center row is destroyed at once, and its stale list entry then compares equal to null
	/// in Unity, which OnShow's null check skips.
	/// </summary>
	void Awake()
	{
		if (Globals.IsStandalonePcBuild() == false)
		{
			ListSortItems.Remove(GoCheckboxFullscreen.transform);
			GoCheckboxFullscreen.transform.parent = null;
			GameObject.Destroy(GoCheckboxFullscreen);
			GoCheckboxFullscreen = null;
		}
		
		if (KxGameSocial.Instance.HasGameCenter() == false)
		{
			GameObject.DestroyImmediate(GoCheckboxGameCenter);
			GoCheckboxGameCenter = null;
		}
	}
	
	public override void OnShow()
	{
		tk2dUIScrollableArea.ActiveSwipeList = null;
		
		// Controls are seeded from the saved options each time the panel opens; OnHide reads them
		// back.
		ScollBarMusic.Value = Globals.options.MusicVolume;
		ScollBarSound.Value = Globals.options.SoundVolume;
		
		ToggleShadows.IsOn = Globals.options.DarkenLockedTiles;
		ToggleTime.IsOn = Globals.options.ShowTime;
		
		ToggleSortOnStars.IsOn = Globals.options.SortOnStars;
		ToggleQuickMatch.IsOn = Globals.options.QuickMatch;
		ToggleMatchesLeft.IsOn = Globals.options.ShowMatchesLeft;
		ToggleNotifications.IsOn = Globals.options.Notifications;
		
		LabelButtonLanguage.text = Globals.textManager.GetText("LANGUAGENAME");
		LabelButtonLanguage.Commit();
		
		// The optional rows are touched only if Awake kept them.
		if (GoCheckboxFullscreen != null)
			ToggleFullscreen.IsOn = Screen.fullScreen;
		
		if (GoCheckboxGameCenter != null)
			ToggleGameCenter.IsOn = Globals.options.UseGameSocial;
		
		// Only 0 (the start) and 0.5 (where ThreadScrollIn places it) count as untouched; any
		// other value means the player has scrolled.
		if (ScrollableAreaBackground.Value!=0.0f && ScrollableAreaBackground.Value!=0.5f)
		{
			// player has already moved the scrollbars, so no need to do the scroll in procedure again,
			// otherwise we'd get an annoying effect of the player moving the scrollbar while the "scroll in"-procedure
			// is running
			hasMovedScrollbars = true;
		}
		
		if (hasMovedScrollbars==false)
		{
			// Stopping by name first cancels a scroll-in still pending from an earlier show, so
			// two do not run at once.
			StopCoroutine("ThreadScrollIn");
			StartCoroutine("ThreadScrollIn");
		}
		
		SpriteFlag.SetSprite("flag-" + Globals.options.Language);
		
		// The colliders are fitted now, again after 0.25 s, and once more in OnShowFinished.
		UpdateUiElements();
		Invoke("UpdateUiElements", 0.25f);
		
		// Rows start at y = -552 and step down 52 each. With three active rows they sit at -552,
		// -604 and -656, numSortItems is 3, and ContentLength becomes 616 + 156 = 772.
		float CurrY = -552.0f;
		numSortItems = 0;
		for (int n=0; n < ListSortItems.Count; n++)
		{
			Transform theTransform = ListSortItems[n];
			if (theTransform!=null && theTransform.gameObject.activeSelf==true)
			{
				theTransform.localPosition = new Vector3(0, CurrY, 0);
				CurrY -= ITEM_HEIGHT;
				
				numSortItems++;
			}
		}
		
		// this is really ugly ...
		ScrollableArea.ContentLength = 616.0f + numSortItems*ITEM_HEIGHT;
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
		
		// One wheel step moves 25 units expressed as a fraction of the content: 25 / 772 is about
		// 0.032.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 25.0f / ScrollableArea.ContentLength;
		Scrollbar.Value = 0.0f;
	}
	
	public override void OnShowFinished()
	{
		UpdateUiElements();
	}
	
	public override void OnHide()
	{
		// The old value is kept so that the board's tiles are refreshed only when the shadow
		// setting actually changed.
		bool needsRefreshTiles = Globals.options.DarkenLockedTiles;
		Globals.options.DarkenLockedTiles = ToggleShadows.IsOn;
		Globals.options.ShowTime = ToggleTime.IsOn;
		Globals.options.SortOnStars = ToggleSortOnStars.IsOn;
		Globals.options.QuickMatch = ToggleQuickMatch.IsOn;
		Globals.options.ShowMatchesLeft = ToggleMatchesLeft.IsOn;
		Globals.options.Notifications = ToggleNotifications.IsOn;
		
		if (GoCheckboxGameCenter != null)
			Globals.options.UseGameSocial = ToggleGameCenter.IsOn;
		
		Globals.savegame.Save(true, true);
		
		// Switching notifications off also cancels all notifications already scheduled on Android.
		if (Globals.options.Notifications == false)
			Prime31.EtceteraAndroid.cancelAllNotifications();
		
		if (needsRefreshTiles != Globals.options.DarkenLockedTiles)
			SceneMain.Instance.TheBoard.UpdateTilesetStates();
		
		// update time/matchesleft states
		SceneMain.Instance.TextTime.gameObject.SetActive(Globals.options.ShowTime);
		
		// The matches-left text is recomputed only while a board exists and is being played.
		if (SceneMain.Instance.TheBoard!=null && SceneMain.Instance.TheBoard.BoardState==Board.BOARD_STATE.PLAYING)
			SceneMain.Instance.TheBoard.SetMatchesLeftText();
		
		SceneMain.Instance.TextMatchesLeft.gameObject.SetActive(Globals.options.ShowMatchesLeft);
	}
	#endregion
	//================================================================================================================
	
	IEnumerator ThreadScrollIn()
	{
		// Waits 0.1 s, then fakes a swipe on each strip. It presses, marks a swipe as in progress
		// with a negative velocity, and releases so the area glides on its own. Backgrounds start
		// at 0.5 with velocity -50; tilesets start at 1.0 with velocity -22.
		yield return new WaitForSeconds(0.1f);
		
		ScrollableAreaBackground.Value = 0.5f;
		ScrollableAreaBackground.BackgroundButtonDown();
		ScrollableAreaBackground.isSwipeScrollingInProgress=true;
		ScrollableAreaBackground.swipeCurrVelocity=-50;
		ScrollableAreaBackground.BackgroundButtonRelease();
		
		ScrollableAreaTileset.Value = 1.0f;
		ScrollableAreaTileset.BackgroundButtonDown();
		ScrollableAreaTileset.isSwipeScrollingInProgress=true;
		ScrollableAreaTileset.swipeCurrVelocity=-22;
		ScrollableAreaTileset.BackgroundButtonRelease();
	}
	
	void OnEnable()
	{
		// Handlers are attached only while enabled; OnDisable detaches them, so re-enabling never
		// doubles the subscriptions.
		ScollBarMusic.OnScroll += this.MusicOnScroll;
		ScollBarSound.OnScroll += this.SoundOnScroll;
	}
	
	void OnDisable()
	{
		ScollBarMusic.OnScroll -= this.MusicOnScroll;
		ScollBarSound.OnScroll -= this.SoundOnScroll;
	}
	
	/// <summary>
	/// Each checkbox collider is fitted by Globals.FixColliderBounds, then widened by 60 units and
	/// given the row height and a depth of 0.02. Optional rows are handled only when they still
	/// exist.
	/// </summary>
	void UpdateUiElements()
	{
		Globals.FixColliderBounds(ItemCheckboxTime);
		ColliderCheckboxTime.size = new Vector3(ColliderCheckboxTime.size.x+60, ITEM_HEIGHT, 0.02f);
		
		Globals.FixColliderBounds(ItemCheckboxShadows);
		ColliderCheckboxShadows.size = new Vector3(ColliderCheckboxShadows.size.x+60, ITEM_HEIGHT, 0.02f);
		
		Globals.FixColliderBounds(ItemCheckboxSortOnStars);
		ColliderCheckboxSortOnStars.size = new Vector3(ColliderCheckboxSortOnStars.size.x+60, ITEM_HEIGHT, 0.02f);
		
		Globals.FixColliderBounds(ItemCheckboxQuickMatch);
		ColliderCheckboxQuickMatch.size = new Vector3(ColliderCheckboxQuickMatch.size.x+60, ITEM_HEIGHT, 0.02f);
		
		Globals.FixColliderBounds(ItemCheckboxMatchesLeft);
		ColliderCheckboxMatchesLeft.size = new Vector3(ColliderCheckboxMatchesLeft.size.x+60, ITEM_HEIGHT, 0.02f);
		
		Globals.FixColliderBounds(ItemCheckboxNotifications);
		ColliderCheckboxNotifications.size = new Vector3(ColliderCheckboxNotifications.size.x+60, ITEM_HEIGHT, 0.02f);
		
		if (GoCheckboxGameCenter != null)
		{
			Globals.FixColliderBounds(ItemCheckboxGameCenter);
			ColliderCheckboxGameCenter.size = new Vector3(ColliderCheckboxGameCenter.size.x+60, ITEM_HEIGHT, 0.02f);
		}

		if (GoCheckboxFullscreen != null)
		{
			Globals.FixColliderBounds(ItemCheckboxFullscreen);
			ColliderCheckboxFullscreen.size = new Vector3(ColliderCheckboxFullscreen.size.x+60, ITEM_HEIGHT, 0.02f);		
		}
		
		ColliderSliderSound.size = new Vector3(240, 40, 0);
		ColliderSliderMusic.size = new Vector3(240, 40, 0);
	}
	
	void MusicOnScroll(tk2dUIScrollbar scrollbar)
	{
		// Values below 0.05 snap to silence: 0.03 gives 0, while 0.05 stays 0.05. The music player
		// is then updated at once.
		Globals.options.MusicVolume = scrollbar.Value >= 0.05f ? scrollbar.Value : 0.0f;
		SceneMain.Instance.TheMusicPlayer.UpdateVolume();
	}
	
	void SoundOnScroll(tk2dUIScrollbar scrollbar)
	{
		Globals.options.SoundVolume = scrollbar.Value >= 0.05f ? scrollbar.Value : 0.0f;
		// Sound volume goes straight onto the UI audio source, so the change is heard immediately.
		tk2dUIAudioManager.Instance.audioSrc.volume = Globals.options.SoundVolume;
	}
	
	/// <summary>
	/// Case-insensitive linear search that returns the first match, or null when no item has that
	/// name.
	/// </summary>
	public BackgroundItem FindBackgroundItem(string background)
	{
		for (int n=0; n < ListBackgroundItems.Count; n++)
		{
			BackgroundItem backgroundItem = ListBackgroundItems[n];
			if (backgroundItem.Background.ToLower()==background.ToLower())
			{
				return backgroundItem;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Same case-insensitive first-match search over tilesets, returning null when none match.
	/// </summary>
	public TilesetItem FindTilesetItem(string tileset)
	{
		for (int n=0; n < ListTilesetItems.Count; n++)
		{
			TilesetItem tilesetItem = ListTilesetItems[n];
			if (tilesetItem.Tileset.ToLower()==tileset.ToLower())
			{
				return tilesetItem;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Checks run in order. Re-picking the current background just closes the menu. A premium
	/// background is refused when KjoptIngenPakker is true. A downloadable, uncached file needs a
	/// network: with none, a message is shown; over a local network it downloads at once with a
	/// popup; over mobile data it asks first. Cached or built-in backgrounds load directly with no
	/// popup.
	/// </summary>
	public void SelectedBackground(BackgroundItem background)
	{
		if (CurrentBackgroundItem==background)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
			return;
		}
		
		if (background.IsPremium == true && SceneMain.Instance.TheUpgradeBehaviour.KjoptIngenPakker()==true)
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
													   Globals.textManager.GetText("background premium"), 
													   Globals.textManager.GetText("OK"),
													    string.Empty, 
														string.Empty, 
														this.MessageBoxBackgroundPremiumReply);
			return;
		}
		
		if (background.IsDownloadable==true && background.IsFileCached()==false)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
											   			 Globals.textManager.GetText("background no internet"), 
											   		     Globals.textManager.GetText("OK"),
													     string.Empty, 
													     string.Empty, 
													     null);
			}else
			{
				if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
				{
					IsDownloadingBackground = true;
					SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("background downloading"), "progress", true);
					StartLoadingBackground(background);
					SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
				}else
				if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
				{
					AskBackgroundItem = background;
					SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,
											   			 Globals.textManager.GetText("background ask download"), 
											   		     Globals.textManager.GetText("Yes"),
													     Globals.textManager.GetText("No"), 
													     string.Empty, 
													     this.MessageBoxBackgroundReply);
				}
			}
		}else
		{
			StartLoadingBackground(background);
		}
	}
	
	public void StartLoadingTileset(TilesetItem tileset)
	{
		DownloadingTilesetItem = tileset;
		SceneMain.Instance.TheItemDownloadManager.DownloadTileset(tileset);
	}
	
	public void StartLoadingBackground(BackgroundItem background)
	{
		DownloadingBackgroundItem = background;
		SceneMain.Instance.TheItemDownloadManager.DownloadBackground(background);
	}
	
	/// <summary>
	/// Confirming the premium notice opens the upgrade screen through the game menu.
	/// </summary>
	public void MessageBoxBackgroundPremiumReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result==MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
			SceneMain.Instance.TheGameMenuBehaviour.ButtonUpgrade();
	}
	
	/// <summary>
	/// Fires only on confirm, and uses the background stored in AskBackgroundItem when the question
	/// was asked.
	/// </summary>
	public void MessageBoxBackgroundReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result==MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			IsDownloadingBackground = true;
			SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("background downloading"), "progress", true, true);
			StartLoadingBackground(AskBackgroundItem);
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
		}
	}
	
	/// <summary>
	/// Hides the previous selection marker, shows the new one, stores its name in the options, and
	/// puts the texture on the first material instance of the background. The popup switches to
	/// finished only if this load was a user-started download.
	/// </summary>
	public void SelectLoadedBackground(Texture2D t)
	{
		if (IsDownloadingBackground==true)
		{
			IsDownloadingBackground = false;
			SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("background finished"), "check", false);
		}
		
		if (CurrentBackgroundItem!=null)
			CurrentBackgroundItem.SpriteSelected.gameObject.SetActive(false);
		CurrentBackgroundItem = DownloadingBackgroundItem;
		CurrentBackgroundItem.SpriteSelected.gameObject.SetActive(true);
		Globals.options.Background = CurrentBackgroundItem.Background;
		SceneMain.Instance.ScDataBackground.inst.materialInsts[0].mainTexture = t;
		
		// hide options if user selected this
		if (SceneMain.Instance.TheOptionsBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
	}
	
	/// <summary>
	/// Applies the loaded tileset the same way as a background, then loads it into the scene.
	/// </summary>
	public void SelectLoadedTileset(Texture2D t)
	{
		if (IsDownloadingTileset==true)
		{
			IsDownloadingTileset = false;
			SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("download finished"), "check", false);
		}
		
		if (CurrentTilesetItem!=null)
			CurrentTilesetItem.SpriteSelected.gameObject.SetActive(false);
		CurrentTilesetItem = DownloadingTilesetItem;
		CurrentTilesetItem.SpriteSelected.gameObject.SetActive(true);
		Globals.options.Tileset = CurrentTilesetItem.Tileset;
		SceneMain.Instance.ScDataTileset.inst.materialInsts[0].mainTexture = t;
		SceneMain.Instance.LoadTileset(CurrentTilesetItem);
		
		// startupLoadTileset marks the first tileset load of the session. It is set here, so the
		// board load and startup setup below run only once. They are skipped entirely while the
		// tutorial touch message is active.
		if (SceneMain.Instance.startupLoadTileset==false)
		{
			SceneMain.Instance.startupLoadTileset = true;
			
			if (SceneMain.Instance.TheTutorial.TutorialTouchMessage==false)
			{
				SceneMain.Instance.TheBoard.Load(false);
				// If loading leaves the board in state NONE, the startup panel and menu button are
				// shown, and the puzzle menu button is hidden.
				if (SceneMain.Instance.TheBoard.BoardState == Board.BOARD_STATE.NONE)
				{	
					SceneMain.Instance.TheStartupBehaviour.Setup();
					SceneMain.Instance.TransformPanelRightStartup.gameObject.SetActive(true);
					
					SceneMain.Instance.TheGameMenuBehaviour.Activate(-1);
					
					SceneMain.Instance.GoButtonMenu.SetActive(true);
					SceneMain.Instance.GoButtonPuzzleMenu.SetActive(false);
				}
			}
		}
		
		// hide options if user selected this
		if (SceneMain.Instance.TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
	}
	
	/// <summary>
	/// Unlike backgrounds, tilesets have no premium check and no mobile-data question; any
	/// reachable network starts the download at once.
	/// </summary>
	public void SelectedTileset(TilesetItem tileset)
	{
		if (CurrentTilesetItem==tileset)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
			return;
		}
		
		if (tileset.IsDownloadable==true && tileset.IsFileCached()==false)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
											   			 Globals.textManager.GetText("download no internet"), 
											   		     Globals.textManager.GetText("OK"),
													     string.Empty, 
													     string.Empty, 
													     null);
			}else
			{
				IsDownloadingTileset = true;
				SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("downloading"), "progress", true);
				StartLoadingTileset(tileset);
				SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
			}
		}else
		{
			StartLoadingTileset(tileset);
		}
	}
	
	/// <summary>
	/// Flips the fullscreen state and refits the colliders 3 s later.
	/// </summary>
	public void CheckedFullscreen()
	{
		ClickedCheckbox();
		Screen.fullScreen = !Screen.fullScreen;
		Invoke("UpdateUiElements", 3.0f);
	}
	
	public void ClickedCheckbox()
	{
		SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundTileMatch, false);
	}

	/// <summary>
	/// The first press asks for confirmation; nothing changes if the player answers no.
	/// </summary>
	public void ButtonLanguage()
	{
		if (askedChangeLanguage==false)
		{			
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,
										   			 Globals.textManager.GetText("CHANGE LANGUAGE"), 
										   		     Globals.textManager.GetText("Yes"),
												     Globals.textManager.GetText("No"), 
												     string.Empty, 
												     this.MessageBoxChangeLanguageReply);
		}else
		{
			ChangeLanguage();
		}
	}
	
	public void MessageBoxChangeLanguageReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result==MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{	
			askedChangeLanguage = true;
			ChangeLanguage();
		}
	}
	
	/// <summary>
	/// Steps through one fixed cycle: English, Finnish, French, German, Italian, Japanese, Korean,
	/// Norwegian, Brazilian Portuguese, Russian, American Spanish, Swedish, Chinese, Danish, Dutch,
	/// and back to English. Any language not in the switch falls back to English.
	/// </summary>
	public void ChangeLanguage()
	{				
		Globals.GAME_LANGUAGE_TYPE nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
		
		switch (Globals.gameLanguage)
		{
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH;
			break;
		
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH;
			break;
			
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN;
			break;
		
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE;
			break;
			
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN;
			break;
			
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_CHINESE;
			break;
			
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH;
			break;
			
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE;
			break;
			
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_KOREAN;
			break;
			
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_KOREAN:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN;
			break;
			
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH;
			break;
		
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH;
			break;
			
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN;
			break;
			
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
			break;
		
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_CHINESE:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH;
			break;
		}
			
		Globals.gameLanguage = nextLanguage;
		// The option string is derived from the newly set Globals.gameLanguage, so this assignment
		// must follow the one above.
		Globals.options.Language = Globals.GetLanguageString();
		
		SpriteFlag.SetSprite("flag-" + Globals.options.Language);
		UpdateLanguage();
	}
	
	/// <summary>
	/// Applies the language, reloads the texts, relabels the button and every localized text, and
	/// re-lays out the window. Colliders are refit last, after all text has been replaced.
	/// </summary>
	public void UpdateLanguage()
	{
		Globals.SetGameLanguage();
		Globals.textManager.Refresh();
		Globals.ReplacePcBuildText();
		LabelButtonLanguage.text = Globals.textManager.GetText("LANGUAGENAME");
		LabelButtonLanguage.Commit();
		Globals.UpdateAllLocalizedText();
		SceneMain.Instance.ResizedWindow(false);
		
		UpdateUiElements();
	}
	
	void ButtonCredits()
	{
		SceneMain.Instance.TheCreditsBehaviour.Activate(0.01f);
	}
	
	void ButtonHelp()
	{
		SceneMain.Instance.TheHelpBehaviour.Activate(0.01f);
	}
	
	void ButtonMoreGames()
	{
		SceneMain.Instance.TheShareListBehaviour.Activate(0.01f);
	}
	
	/// <summary>
	/// Clearing the boards happens only after the player confirms, in MessageBoxResetBoardsReply.
	/// </summary>
	public void ButtonResetBoards()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,
										   			 Globals.textManager.GetText("RESET BOARDS MESSAGE"), 
										   		     Globals.textManager.GetText("Yes"),
												     Globals.textManager.GetText("No"), 
												     string.Empty, 
												     this.MessageBoxResetBoardsReply);
	}
	
	public void MessageBoxResetBoardsReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result==MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			// The cleared state is saved at once.
			SceneMain.Instance.TheBoardGroupList.ClearBoards();
			Globals.savegame.Save(true, true);
		}
	}
}
