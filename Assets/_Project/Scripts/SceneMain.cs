/*
 * Runs the main game scene: it holds the scene's references to the board, lists, menus, popups,
 * ads, sound and cameras, and other code reaches them through SceneMain.Instance. Start loads the
 * savegame once per process, applies options and the background, reschedules reminder
 * notifications and then starts the LateStart coroutine, which lays out panels again and reopens a
 * saved board. Button handlers send UI input on to the board and panel behaviours. The panel
 * helpers slide transforms between the static hide positions, which SetupPositions computes from
 * the camera height. SetTileset picks tile metrics by tileset id and platform, LoadTileset applies
 * them to the board, and Update handles the Escape and Menu keys while pause and quit save the
 * game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class SceneMain : MonoBehaviour
{
	public const float LEFT_MENU_WIDTH = 100;
	public float BOARD_OFFSET_OPEN = 400f;
	public GameObject	PrefabSceneLoad;
	public Camera		CameraGame;
	public tk2dCamera	tk2dCameraGame;

	public tk2dSprite       SpriteBackground;
    public Tileset			TheTileset;
	public Board			TheBoard;
	public BoardList		TheBoardList;
	public BoardGroupList TheBoardGroupList;
	public GoalList			TheGoalList;
	public OptionsBehaviour				TheOptionsBehaviour;
	public UpgradeBehaviour				TheUpgradeBehaviour;
	public CreditsBehaviour				TheCreditsBehaviour;
	public GameMenuBehaviour			TheGameMenuBehaviour;
	public PuzzleMenuBehaviour			ThePuzzleMenuBehaviour;
	public MessageBoxBehaviour			TheMessageBoxBehaviour;
	public HelpBehaviour				TheHelpBehaviour;
	public PopupMessageBehaviour ThePopupMessageBehaviour;
	public StarsBehaviour TheStarsBehaviour;
	public StartupBehaviour				TheStartupBehaviour;
    public ItemDownloadManager TheItemDownloadManager;
	public FinishedBehaviour TheFinishedBehaviour;
	public PopupProgressBehaviour		ThePopupProgressBehaviour;
	public NorvitiaAdInterstitial TheNorvitiaAdInterstitial;
	public NorvitiaAdBanner TheNorvitiaAdBanner;
	public ShareListBehaviour TheShareListBehaviour;
	public string						TheBackground;
	public tk2dTextMesh				TextTime;
	public tk2dTextMesh				TextTimeShadow;
	public tk2dTextMesh				TextMatchesLeft;
	public tk2dTextMesh				TextMatchesLeftShadow;
	public DragRecognizer			FingerGesturesDragRecognizer;
	public tk2dFontData					FontNormal;
	public tk2dFontData					FontNormal26;

    public SoundCore TheSoundCore;
    public MusicPlayer TheMusicPlayer;

	public Transform				TransformPanelRightBoards;
	public Transform				TransformPanelRightBoardsGroups;
	public Transform				TransformPanelRightOptions;
	public Transform				TransformPanelRightGoals;
	public Transform				TransformPanelRightUpgrade;
	public Transform				TransformPanelRightCredits;
	public Transform				TransformPanelRightStartup;
	public Transform				TransformPanelRightHelp;
	public Transform TransformPanelRightShare;
	public Transform				TransformPanelLeftGameMenu;
	public Transform				TransformPanelLeftPuzzleMenu;
	public Transform				TransformPanelNoMoreMatches;
	public Transform				TransformPanelFinished;
	public Transform				TransformPanelFps;
	public Transform				TransformPanelMessageBox;
	public Transform				TransformPanelPopupMessage;
	public Transform				TransformPanelPopupProgress;
	public Transform TransformPanelStars;
	public tk2dSlicedSprite SpriteBlackBackground;
	public tk2dSlicedSprite SpriteOverlayBlackBackground;

	public GameObject GoButtonMenu;
	public GameObject GoButtonPuzzleMenu;

	public Transform TransformPanelFinishedWindow;
	public Transform TransformPanelUpsell;
	public Transform TransformPanelNorvitiaAdBanner;
	public Transform TransformPanelNorvitiaAdInterstitial;

	public tk2dSpriteCollectionData	ScDataBackground;
	public tk2dSpriteCollectionData	ScDataTileset;
	public tk2dSpriteCollectionData	SpriteCollectionMain;
	public tk2dSpriteCollectionData SpriteCollectionBoards;
	public TextBehavior TextBehaviourUpsellBanner;

	/// <summary>
	/// Resting offset of the undo list when hidden; HideUndoList tweens the list here and
	/// ShowUndoList tweens it back to the origin.
	/// </summary>
	public static Vector3 UNDO_LIST_HIDDEN = new Vector3(0, -60, 0);
	/// <summary>
	/// SetupPositions overwrites the HIDE positions below from the camera's screen extents each
	/// time it runs, so code that reads them before Start sees zero vectors. UNDO_LIST_HIDDEN and
	/// POSITION_COMPLETELY_HIDDEN are not recomputed.
	/// </summary>
	public static Vector3 POSITION_BAR_PANEL_SHOW = new Vector3(0, 0, 0);
	public static Vector3 POSITION_BAR_PANEL_HIDE = new Vector3(0, 0, 0);
	public static Vector3 POSITION_EXTRA_BAR_PANEL_SHOW = new Vector3(0, 0, 0);
	public static Vector3 POSITION_EXTRA_BAR_PANEL_HIDE = new Vector3(0, 0, 0);
	public static Vector3 POSITION_MAIN_PANEL_SHOW = new Vector3(0, 0, 0);
	public static Vector3 POSITION_MAIN_PANEL_HIDE = new Vector3(0, 0, 0);
	public static Vector3 POSITION_BOTTOM_PANEL_HIDE = new Vector3(0, 0, 0);
	public static Vector3 POSITION_BOTTOM_SMALL_PANEL_HIDE = new Vector3(0, 0, 0);
	public static Vector3 POSITION_TOP_SMALL_PANEL_HIDE = new Vector3(0, 0, 0);
	public static Vector3 POSITION_COMPLETELY_HIDDEN = new Vector3(0, NorvitiaPanel.HIDDEN_Y, 0);
	public static Vector3 POSITION_HINT_HIDDEN = new Vector3(0, 0, 0);

	public Tutorial TheTutorial;
	public GameObject GoUndoList;
	public GoTween TweenUndoList;
	/// <summary>
	/// True while the undo list is shown or sliding in, false once HideUndoList has started; only
	/// ShowUndoList and HideUndoList change it.
	/// </summary>
	public bool IsShowingUndoList;
	public NorvitiaPanel CurrentBarPanel;
	public NorvitiaPanel CurrentExtraBarPanel;
	/// <summary>
	/// When this is non-null, ButtonUpsell does nothing and Escape is sent to this panel instead of
	/// the game menu or the exit count.
	/// </summary>
	public NorvitiaPanel CurrentMainPanel;

	public bool startupLoadTileset = false;
	/// <summary>
	/// Set once the startup pass of LateStart has reopened any saved board and requested the
	/// startup interstitial.
	/// </summary>
	public bool hasRunLateStartStartup = false;
	/// <summary>
	/// Decided in Start and read by LateStart, which shows the message box a few frames later and
	/// then clears the flag.
	/// </summary>
	private bool showUpdateMessage = false;

	/// <summary>
	/// Keeps the first-launch state for LateStart, because Start clears Globals.options.FirstLaunch
	/// and saves before the coroutine reaches the ad call.
	/// </summary>
	private bool wasFirstLaunch = false;

	/// <summary>
	/// Cached by the Instance getter; it stays null until the first lookup finds a SceneMain in the
	/// scene.
	/// </summary>
	private static SceneMain s_Instance = null;
    /// <summary>
    /// Lazily finds the scene's SceneMain on first use and caches it. If none exists yet it returns
    /// null and searches again on the next call.
    /// </summary>
    public static SceneMain Instance {
        get {
            if (s_Instance == null) {
                //  FindObjectOfType(...) returns the first SceneMain object in the scene.
                s_Instance =  FindObjectOfType(typeof (SceneMain)) as SceneMain;
            }
            // Return the instance.
            return s_Instance;
        }
    }

	#region Monostate

	/// <summary>
	/// Saving is skipped during the first 5 seconds of play time (Time.time), so a pause right at
	/// launch does not write a save before Start has built one. On resume the feed is checked again
	/// and the black overlay is turned off at once, with no fade.
	/// </summary>
	private void OnApplicationPause(bool paused) {
		if(paused) {
			if(Time.time > 5.0f) {
				if(Globals.savegame != null) {
					Globals.savegame.Save(false, true);
				}
			}
			Set30fps();
		}
		else {
			NorvitiaNetwork.Instance.CheckFeed();
			SpriteOverlayBlackBackground.gameObject.SetActive(false);

			// Delayed by 3 seconds, the same delay Start uses, so the frame rate change comes
			// after the resume work.
			Invoke("InvokeSet60fps", 3.0f);
		}
	}

	private void Set30fps() {
	}

	private void InvokeSet60fps() {
	}

	/// <summary>
	/// Saves with the same arguments as the pause path, but without the 5 second guard.
	/// </summary>
	private void OnApplicationQuit() {
		if(Globals.savegame != null) {
			Globals.savegame.Save(false, true);
		}
	}
	#endregion

	#region Unity methods
	/// <summary>
	/// The order matters: the overlay fade starts first, and SetupPositions reads
	/// tk2dCameraGame.ScreenExtents, so it runs after the resolution scale is set on the cameras.
	/// </summary>
	void Start () {
		FadeOutOverlayBlack();


		tk2dUIManager.KxCheckForModification();

		Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);
		SetupPositions();

		// Globals.savegame is static, so this block runs only for the first scene load in a
		// process. A local load always comes first; a scheduled cloud load then runs on top of it,
		// and the flag is cleared so it runs only once.
		if(Globals.savegame == null) {
			Globals.savegame = new Savegame();
			Globals.savegame.Load(false, true);
			if(Globals.ScheduledCloudLoad) {
				Globals.savegame.Load(true, true);
				Globals.ScheduledCloudLoad = false;
			}
			Globals.SetGameLanguage();
			Globals.textManager.Refresh();
			Globals.ReplacePcBuildText();
		}

		NorvitiaIapSystem.Instance.UpdatePurchasedItems();

		// Needs the savegame and options loaded above, because it reads volumes, text visibility
		// and the chosen background from Globals.options.
		SetupOptions();

		NorvitiaNetwork.Instance.CheckFeed();

		// On the first launch only, the platform is logged and the startup panel and tutorial
		// touch message are shown; the flag itself is cleared further down, after the
		// update-message check, which also tests it.
		if(Globals.options.FirstLaunch) {
			wasFirstLaunch = true;
			AnalyticsLogEvent("NorvitiaPlatform", NorvitiaPlatform.platformType.ToString());
			TheBoardList.OnShow();
			TheTutorial.TutorialTouchMessage = true;
			TheStartupBehaviour.Setup();
			TransformPanelRightStartup.gameObject.SetActive(true);
			TheStartupBehaviour.ShowTutorialMessage();
		}
		ProcessNotifications();
		Destroy(TransformPanelFps.gameObject);

		// Every branch writes the marker "h", so the update message can be considered at most
		// once. It is shown only when there is an update message, this is not the first launch,
		// the marker was not already set, and either standard boards are not limited or
		// KjoptEnPakke returns true.
		if(Globals.HasUpdateMessage() && !Globals.options.FirstLaunch && Globals.options.ShownUpdateMessage != "h") {
			if(!Globals.HasLimitedStandardBoards() || Instance.TheUpgradeBehaviour.KjoptEnPakke()) {
				Globals.options.ShownUpdateMessage = "h";
				showUpdateMessage = true;
			}
			else {
				Globals.options.ShownUpdateMessage = "h";
			}
		}
		else {
			Globals.options.ShownUpdateMessage = "h";
		}
		if(Globals.options.FirstLaunch) {
			Globals.options.FirstLaunch = false;
		}
		// Persists the option changes made above (first launch flag, update marker, notification
		// ids).
		Globals.savegame.Save(false, false);

		// Started by name so ResizedWindow can stop it with StopCoroutine("LateStart"). The first
		// flag marks the startup pass and the second is the fromInitialFullscreen value.
		StartCoroutine("LateStart", new bool[] { true, false });
		Invoke("InvokeSet60fps", 3.0f);
	}

	/// <summary>
	/// Replaces the three reminder notifications on each start. The base time is now, unless the
	/// hour is before 10 or after 22, in which case it becomes 11:00 today. Example: at 23:30 the
	/// 7-day reminder lands at 11:00 seven days on, about 6 days 11.5 hours away; at 14:00 it lands
	/// exactly 7 days away. Any exception is swallowed, so a notification failure never stops
	/// Start.
	/// </summary>
	private void ProcessNotifications() {
		try {
			DateTime notificationStart = DateTime.Now;
			if(notificationStart.Hour < 10 || notificationStart.Hour > 22) {
				notificationStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 11, 0, 0, DateTime.Now.Kind);
			}
			TimeSpan diff7 = notificationStart.AddDays(7.0f).Subtract(DateTime.Now);
			TimeSpan diff10 = notificationStart.AddDays(10.0f).Subtract(DateTime.Now);
			TimeSpan diff14 = notificationStart.AddDays(14.0f).Subtract(DateTime.Now);

			// An id of -1 means none was stored; the stored ids come from the scheduling calls
			// below and are cancelled before new ones are scheduled.
			if(Globals.options.AndroidWeeklyNotificationId != -1) {
				EtceteraAndroid.cancelNotification(Globals.options.AndroidWeeklyNotificationId);
			}
			if(Globals.options.AndroidWeeklyNotificationId10 != -1) {
				EtceteraAndroid.cancelNotification(Globals.options.AndroidWeeklyNotificationId10);
			}
			if(Globals.options.AndroidWeeklyNotificationId14 != -1) {
				EtceteraAndroid.cancelNotification(Globals.options.AndroidWeeklyNotificationId14);
			}
			EtceteraAndroid.cancelAllNotifications();
			// One configuration object is reused and only secondsFromNow is changed between calls,
			// so all three reminders share the same title, text, icons and extra data. The
			// returned ids are kept in options for cancelling on the next start.
			if(Globals.options.Notifications) {
				string secondLine = Globals.textManager.GetText("notification weekly", string.Empty).Replace("#", Globals.GAMENAME);
				AndroidNotificationConfiguration notification = new AndroidNotificationConfiguration((long)diff7.TotalSeconds, Globals.GAMENAME, secondLine, secondLine);
				notification.extraData = "notification weekly";
				notification.sound = false;
				notification.vibrate = false;
				notification.smallIcon = "notification_small_icon";
				notification.largeIcon = "notification_large_icon";
				notification.secondsFromNow = (long)diff7.TotalSeconds;
				notification.requestCode = -1;
				Globals.options.AndroidWeeklyNotificationId = EtceteraAndroid.scheduleNotification(notification);
				notification.secondsFromNow = (long)diff10.TotalSeconds;
				notification.requestCode = -1;
				Globals.options.AndroidWeeklyNotificationId10 = EtceteraAndroid.scheduleNotification(notification);
				notification.secondsFromNow = (long)diff14.TotalSeconds;
				notification.requestCode = -1;
				Globals.options.AndroidWeeklyNotificationId14 = EtceteraAndroid.scheduleNotification(notification);
			}
		}
		catch {
		}
	}

	/// <summary>
	/// param[0] is true only for the call from Start, and param[1] is the fromInitialFullscreen
	/// value passed by ResizedWindow. Layout runs once at once and again after two end-of-frame
	/// waits and 0.1 seconds, so positions and background scale use the camera extents as they
	/// stand by then.
	/// </summary>
	IEnumerator LateStart(bool[] param) {
		LateStartCode();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.1f);

		LateStartCode();
		// Each anchor is set up inside its own try block, so one null or failing anchor does not
		// stop the others from being set up.
		foreach(GuiAnchor ga in Globals.ListGuiAnchor) {
			try {
				if(ga != null) {
					ga.Setup();
				}
			}
			catch {
			}
		}

		// Startup pass: reopen a saved board if the save holds "s.s.state", then mark startup done
		// and ask for the startup interstitial. Resize pass: restart a board that is being played,
		// unless the resize came from the initial fullscreen switch.
		if(param[0]) {
			bool hasSave = Globals.savegame.save.GetBool("s.s.state", false, false);
			if(hasSave) {
				TheBoard.ShowLoadedBoard();
			}
			hasRunLateStartStartup = true;
			if(NorvitiaAdSystem.Instance != null) {
				NorvitiaAdSystem.Instance.ShowStartupInterstitial(wasFirstLaunch);
			}
			Invoke("LateResetFullscreen", 1.0f);
		}
		else {
			if(TheBoard.BoardState == Board.BOARD_STATE.PLAYING && !param[1]) {
				TheBoard.StartBoard();
			}
		}

		if(showUpdateMessage) {
			showUpdateMessage = false;
			// Both branches of the condition pass the same text.
			TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Instance.TheUpgradeBehaviour.KjoptEnPakke()?"^cFF0FNew in this version:^cFFFF\n\n- 25 new free boards!\n\nEnjoy!":"^cFF0FNew in this version:^cFFFF\n\n- 25 new free boards!\n\nEnjoy!"
				, Globals.textManager.GetText("OK", string.Empty));
		}
	}

	void LateStartCode() {
		SetupPositions();
		SetBackgroundScale();
	}

	void LateResetFullscreen() {
	}

	/// <summary>
	/// Hide positions are measured from the visible screen height. Example: with a height of 640,
	/// the main panel hides at y = 650 and the bottom panel at y = -650, while the small panels
	/// hide at y = -330 (bottom) and 330 (top). The bar panels and hint always hide 110 units to
	/// the side.
	/// </summary>
	void SetupPositions() {
		POSITION_BAR_PANEL_HIDE = new Vector3(-110, 0, 0);
		POSITION_EXTRA_BAR_PANEL_HIDE = new Vector3(110, 0, 0);
		POSITION_MAIN_PANEL_HIDE = new Vector3(0, tk2dCameraGame.ScreenExtents.height + 10, 0);
		POSITION_BOTTOM_PANEL_HIDE = new Vector3(0, -(tk2dCameraGame.ScreenExtents.height + 10), 0);
		POSITION_BOTTOM_SMALL_PANEL_HIDE = new Vector3(0, -(tk2dCameraGame.ScreenExtents.height / 2.0f + 10), 0);
		POSITION_TOP_SMALL_PANEL_HIDE = new Vector3(0, tk2dCameraGame.ScreenExtents.height / 2.0f + 10, 0);
		POSITION_HINT_HIDDEN = new Vector3(110, 0, 0);
	}

	/// <summary>
	/// Applies the saved options to audio, HUD text and the background; it is also public so it can
	/// be called again after options change. A downloadable background that is not cached is
	/// preceded by the default, so a background is always set; the chosen one is loaded next only
	/// when the network is reachable. An unknown background id falls back to the default.
	/// </summary>
	public void SetupOptions() {
		if(TheMusicPlayer != null) {
			TheMusicPlayer.UpdateVolume();
		}
		tk2dUIAudioManager.Instance.audioSrc.volume = Globals.options.SoundVolume;

		TextTime.gameObject.SetActive(Globals.options.ShowTime);
		TextMatchesLeft.gameObject.SetActive(Globals.options.ShowMatchesLeft);
		BackgroundItem currentBackground = TheOptionsBehaviour.FindBackgroundItem(Globals.options.Background);
		if(currentBackground != null) {
			currentBackground.Init();
			if(currentBackground.IsDownloadable && !currentBackground.IsFileCached()) {
				LoadBackground(Globals.OPTION_DEFAULT_BACKGROUND);
				if(Application.internetReachability != NetworkReachability.NotReachable) {
					LoadBackground(Globals.options.Background);
				}
			}
			else {
				LoadBackground(Globals.options.Background);
			}
		}
		else {
			LoadBackground(Globals.OPTION_DEFAULT_BACKGROUND);
		}
	}
	#endregion

	#region Gestures
	void OnTap(TapGesture gesture) {
	}

	void OnDrag(DragGesture gesture) {
		TheBoard.OnDrag(gesture);
	}

	public void OnPinch(PinchGesture gesture) {
		TheBoard.OnPinch(gesture);
	}
	#endregion

	#region Panels

	/// <summary>
	/// Ignored while the tutorial match message is up. The game menu is activated only from the
	/// HIDING state, so a second tap while it is opening or open does nothing, and the tutorial is
	/// told the menu was opened.
	/// </summary>
	public void ButtonMenu() {
		if(!Instance.TheTutorial.TutorialMatchMessage) {
			if(Instance.TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING) {
				Instance.TheGameMenuBehaviour.Activate();
			}

			if(Instance.TheTutorial.TutorialMenuMessage) {
				Instance.TheTutorial.ShowingMenu();
			}
		}
	}

	/// <summary>
	/// Same gating as ButtonMenu, but for the puzzle menu.
	/// </summary>
	public void ButtonPuzzleMenu() {
		if(!Instance.TheTutorial.TutorialMatchMessage) {
			if(Instance.ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING) {
				Instance.ThePuzzleMenuBehaviour.Activate();
			}
			if(Instance.TheTutorial.TutorialMenuMessage) {
				Instance.TheTutorial.ShowingMenu();
			}
		}
	}

	public void ButtonNorvitiaBannerAd() {
		if(TheNorvitiaAdBanner != null) {
			TheNorvitiaAdBanner.ButtonClickedAd();
		}
	}

	/// <summary>
	/// Blocked while any main panel is current. The game menu is opened first if it is not already
	/// showing, and then the upgrade panel is opened.
	/// </summary>
	public void ButtonUpsell() {
		if(CurrentMainPanel != null) {
			return;
		}

		if(TheGameMenuBehaviour.PanelState != NorvitiaPanel.PANEL_STATE.SHOWING) {
			TheGameMenuBehaviour.Activate();
		}
		TheUpgradeBehaviour.Activate();
	}

	/// <summary>
	/// Hints are given only while a board is being played.
	/// </summary>
	public void ButtonHint() {
		if(TheBoard.BoardState == Board.BOARD_STATE.PLAYING) {
			TheBoard.Hint();
		}
	}

	public void ButtonShuffle() {
		TheGameMenuBehaviour.ButtonShuffle();
	}

	/// <summary>
	/// With no current board the list scroll is reset to the top before the board group list opens.
	/// </summary>
	public void ButtonBoards() {
		if(TheGameMenuBehaviour.PanelState != NorvitiaPanel.PANEL_STATE.SHOWING) {
			TheGameMenuBehaviour.Activate(0.01f);
		}
		if(Instance.TheBoardList.CurrentBoardData == null) {
			Instance.TheBoardList.LastScrollbarIndex = 0;
		}
		Instance.TheBoardGroupList.Activate(0.01f);
	}
	
	public void ButtonRestartBoard() {
		if(TheBoard.BoardState == Board.BOARD_STATE.PLAYING) {
			TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("RESTART BOARD MESSAGE", string.Empty), Globals.textManager.GetText("Yes", string.Empty), Globals.textManager.GetText("No", string.Empty), string.Empty, MessageBoxRestartBoardReply);
		}
	}

	/// <summary>
	/// Rebuilds the current board from its file, which resets it fully; with no current board it
	/// sends the player to the board list instead.
	/// </summary>
	public void ButtonRestart() {
		if(TheBoard != null && TheBoardList.CurrentBoardData != null) {
			TheBoard.CreateBoard(TheBoardList.CurrentBoardData.BoardFile);
		}
		else {
			Instance.TheBoardList.LastScrollbarIndex = 0;
			ButtonBoards();
		}
	}

	/// <summary>
	/// The ad check runs before the early return, so with typead4 equal to 2 an ad can be shown
	/// even while tile match animations are still running. With no current board, or when the daily
	/// board was played, the player goes back to the board list instead of moving to a next board.
	/// </summary>
	public void ButtonNext() {
		if(OnlineOptions.typead4 == 2) {
			Instance.TheFinishedBehaviour.ShowAdIfAny();
		}
		if(TheBoard.ListAnimationTileMatch.Count != 0) {
			return;
		}
		else if(Instance.TheBoardList.CurrentBoardData == null || Instance.TheBoardList.CurrentBoardData == Instance.TheBoardGroupList.DailyBoardData) {
			Instance.TheBoardList.LastScrollbarIndex = 0;
			ButtonBoards();
		}
		else {
			TheBoardList.SelectNextBoard();
		}
	}

	/// <summary>
	/// After a shuffle the board is rebuilt from its file through ButtonRestart; otherwise
	/// RestartBoard is used. Either way the puzzle menu is opened afterwards. Any reply other than
	/// CONFIRM does nothing.
	/// </summary>
	public void MessageBoxRestartBoardReply(MessageBoxBehaviour.MSGBOX_RESULT result) {
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM) {
            if(TheBoard.HasUsedShuffle) {
                ButtonRestart();
            }
            else {
                TheBoard.RestartBoard();
            }
            Instance.ThePuzzleMenuBehaviour.Activate();
		}
	}
	#endregion

	#region Tileset and background
	/// <summary>
	/// The id "classic" is treated as "classic1". An id that FindTilesetItem does not find is
	/// ignored, and the current tileset stays.
	/// </summary>
	public void LoadTileset(string tileset) {
		if(tileset == "classic") {
			tileset = "classic1";
		}
		TilesetItem currentTileset = TheOptionsBehaviour.FindTilesetItem(tileset);
		if(currentTileset != null) {
			currentTileset.Init();
			TheOptionsBehaviour.SelectedTileset(currentTileset);
		}
	}

	/// <summary>
	/// An id that is not found is ignored; SetupOptions handles the fallback to the default.
	/// </summary>
	public void LoadBackground(string background) {
		BackgroundItem currentbackground = TheOptionsBehaviour.FindBackgroundItem(background);
		if(currentbackground != null) {
			currentbackground.Init();
			TheOptionsBehaviour.SelectedBackground(currentbackground);
		}
	}

	/// <summary>
	/// Scales the background evenly so its height fills the screen height. Example: screen height
	/// 640 and a sprite 320 units tall give a scale of 2 on all three axes, so a wider screen may
	/// show more or less of the sprite's width.
	/// </summary>
	public void SetBackgroundScale() {
		float scaleFactor = tk2dCameraGame.ScreenExtents.height / SpriteBackground.CurrentSprite.GetBounds().size.y;
		SpriteBackground.scale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
	}

	/// <summary>
	/// Builds new tile metrics each call. The id is lowercased before the switch, and an id
	/// matching no case keeps the defaults of a new Tileset. Each value has a 4x-platform form and
	/// a normal form. On PC builds the collider is derived from tile size; for example, "classic1"
	/// off 4x gives 18 * 2 + 5 = 41 by 27 * 2.2 + 5 = 64.4.
	/// </summary>
	public void SetTileset(string tileset) {
        bool isPc = Globals.IsPcBuild();
        bool is4x = tk2dSystem.CurrentPlatform == Globals.TK2DSYSTEM_4X;
		TheTileset = new Tileset();
		TheTileset.ID = tileset.ToLower();
		switch(TheTileset.ID) {
			case "classic":
			case "classic1":
				TheTileset.TileWidth = is4x?14.5f:18.0f;
				TheTileset.TileHeight = is4x?21.5f:27.0f;
				TheTileset.TileLayerWidth = is4x?3:4;
				TheTileset.TileLayerHeight = is4x?3.5f:5.0f;
				TheTileset.NumTiles = 42;
				TheTileset.UndoScale = is4x?0.85f:0.75f;
				TheTileset.MatchOffset = is4x?12:13;
				TheTileset.UndoListHeight = is4x?42:44;
				TheTileset.ColliderSize = new Vector3(is4x?48:60, is4x?62:78, 1);
				TheTileset.ColliderCenter = new Vector3(1, 0);
				TheTileset.ColorDarken = new Color(0.5f, 0.5f, 0.5f, 1.0f);
				if(isPc) {
					TheTileset.ColliderSize = new Vector3((is4x?TheTileset.TileWidth * 2:TheTileset.TileWidth * 2) + 5, (is4x?TheTileset.TileHeight * 2:TheTileset.TileHeight * 2.2f) + 5, 1);
					TheTileset.ColliderCenter = new Vector3(is4x?3:3, is4x?1.5f:0);
				}
				break;
			case "classic2":
				TheTileset.TileWidth = is4x?13.75f:21.0f;
				TheTileset.TileHeight = is4x?17f:26.0f;
				TheTileset.TileLayerWidth = is4x?0:0;
				TheTileset.TileLayerHeight = is4x?3.5f:6.0f;
				TheTileset.NumTiles = 42;
				TheTileset.UndoScale = is4x?0.95f:0.7f;
				TheTileset.MatchOffset = is4x?13:15;
				TheTileset.UndoListHeight = is4x?38:44;
				TheTileset.ColliderSize = new Vector3(is4x?43:66, is4x?50:78, 1);
				TheTileset.ColliderCenter = new Vector3(1, 0);
				TheTileset.ColorDarken = new Color(0.5f, 0.5f, 0.5f, 1.0f);
				if(isPc) {
					TheTileset.ColliderSize = new Vector3((is4x?TheTileset.TileWidth * 2.1f:TheTileset.TileWidth * 2.1f) + 5, (is4x?TheTileset.TileHeight * 2.2f:TheTileset.TileHeight * 2.2f) + 5, 1);
					TheTileset.ColliderCenter = new Vector3(is4x?1:1.5f, is4x?0.5f:1);
				}
				break;
			case "classic3":
				TheTileset.TileWidth = is4x?14.25f:18.0f;
				TheTileset.TileHeight = is4x?21.5f:26.0f;
				TheTileset.TileLayerWidth = is4x?3:4;
				TheTileset.TileLayerHeight = is4x?3.5f:5.0f;
				TheTileset.NumTiles = 42;
				TheTileset.UndoScale = is4x?0.85f:0.75f;
				TheTileset.MatchOffset = is4x?12:13;
				TheTileset.UndoListHeight = is4x?42:44;
				TheTileset.ColliderSize = new Vector3(is4x?48:60, is4x?62:78, 1);
				TheTileset.ColliderCenter = new Vector3(1, 0);
				TheTileset.ColorDarken = new Color(0.5f, 0.5f, 0.5f, 1.0f);
				if(isPc) {
					TheTileset.ColliderSize = new Vector3((is4x?TheTileset.TileWidth * 2.1f:TheTileset.TileWidth * 2.1f) + 5, (is4x?TheTileset.TileHeight * 2:TheTileset.TileHeight * 2) + 5, 1);
					TheTileset.ColliderCenter = new Vector3(is4x?2:4, is4x?0.5f:0);
				}
				break;
			case "classic4":
				TheTileset.TileWidth = is4x?10.25f:20.5f;
				TheTileset.TileHeight = is4x?14.0f:28.0f;
				TheTileset.TileLayerWidth = is4x?0:0;
				TheTileset.TileLayerHeight = is4x?4.5f:9.0f;
				TheTileset.NumTiles = 42;
				TheTileset.UndoScale = is4x?1:0.68f;
				TheTileset.MatchOffset = is4x?10.5f:14;
				TheTileset.UndoListHeight = is4x?35:45;
				TheTileset.ColliderSize = new Vector3(is4x?32:60, is4x?43:82, 1);
				TheTileset.ColliderCenter = new Vector3(1, 0);
				TheTileset.ColorDarken = new Color(0.5f, 0.5f, 0.5f, 1.0f);
				if(isPc) {
					TheTileset.ColliderSize = new Vector3((is4x?TheTileset.TileWidth * 2:TheTileset.TileWidth * 2.15f) + 5, (is4x?TheTileset.TileHeight * 2.1f:TheTileset.TileHeight * 2.2f) + 5, 1);
					TheTileset.ColliderCenter = new Vector3(is4x?1:2, is4x?0.5f:2);
				}
				break;
            case "classic5":
                TheTileset.TileWidth = is4x?14.25f:18.0f;
                TheTileset.TileHeight = is4x?21.5f:26.0f;
                TheTileset.TileLayerWidth = is4x?3:4;
                TheTileset.TileLayerHeight = is4x?3.5f:5.0f;
                TheTileset.NumTiles = 42;
                TheTileset.UndoScale = is4x?0.85f:0.75f;
                TheTileset.MatchOffset = is4x?12:13;
                TheTileset.UndoListHeight = is4x?42:44;
                TheTileset.ColliderSize = new Vector3(is4x?48:60, is4x?62:78, 1);
                TheTileset.ColliderCenter = new Vector3(1, 0);
                TheTileset.ColorDarken = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                if(isPc) {
                    TheTileset.ColliderSize = new Vector3((is4x?TheTileset.TileWidth * 2.1f:TheTileset.TileWidth * 2.1f) + 5, (is4x?TheTileset.TileHeight * 2:TheTileset.TileHeight * 2) + 5, 1);
                    TheTileset.ColliderCenter = new Vector3(is4x?2:4, is4x?0.5f:0);
                }
                break;
			case "flags":
				TheTileset.TileWidth = is4x?13.5f:17.5f;
				TheTileset.TileHeight = is4x?20.0f:26.5f;
				TheTileset.TileLayerWidth = is4x?4:4;
				TheTileset.TileLayerHeight = is4x?3.5f:5.0f;
				TheTileset.NumTiles = 42;
				TheTileset.UndoScale = is4x?0.9f:0.75f;
				TheTileset.MatchOffset = is4x?12:13;
				TheTileset.UndoListHeight = is4x?42:44;
				TheTileset.ColliderSize = new Vector3(is4x?45:60, is4x?59:78, 1);
				TheTileset.ColliderCenter = new Vector3(1, 0);
				TheTileset.ColorDarken = new Color(0.25f, 0.25f, 0.25f, 1.0f);
				if(isPc) {
					TheTileset.ColliderSize = new Vector3((is4x?TheTileset.TileWidth * 2:TheTileset.TileWidth * 2.1f) + 5, (is4x?TheTileset.TileHeight * 2:TheTileset.TileHeight * 2.2f) + 5, 1);
					TheTileset.ColliderCenter = new Vector3(is4x?2.5f:2, is4x?1:0);
				}
				break;
			case "alphabet":
				TheTileset.TileWidth = is4x?14.5f:18.0f;
				TheTileset.TileHeight = is4x?21.0f:27.0f;
				TheTileset.TileLayerWidth = is4x?3.5f:4;
				TheTileset.TileLayerHeight = is4x?3.5f:5.0f;
				TheTileset.NumTiles = 35;
				TheTileset.UndoScale = is4x?0.85f:0.75f;
				TheTileset.MatchOffset = is4x?12:13;
				TheTileset.UndoListHeight = is4x?42:44;
				TheTileset.ColliderSize = new Vector3(is4x?48:60, is4x?62:78, 1);
				TheTileset.ColliderCenter = new Vector3(1, 0);
				TheTileset.ColorDarken = new Color(0.5f, 0.5f, 0.5f, 1.0f);
				if(isPc) {
					TheTileset.ColliderSize = new Vector3((is4x?TheTileset.TileWidth * 2.1f:TheTileset.TileWidth * 2.1f) + 5, (is4x?TheTileset.TileHeight * 2:TheTileset.TileHeight * 2) + 5, 1);
					TheTileset.ColliderCenter = new Vector3(is4x?2:4, is4x?0.5f:0);
				}
				break;
			case "colors":
				TheTileset.TileWidth = is4x?14.5f:17.5f;
				TheTileset.TileHeight = is4x?16f:19.0f;
				TheTileset.TileLayerWidth = is4x?3:4;
				TheTileset.TileLayerHeight = is4x?4.0f:5.0f;
				TheTileset.NumTiles = 42;
				TheTileset.UndoScale = is4x?0.85f:0.75f;
				TheTileset.MatchOffset = is4x?12:13;
				TheTileset.UndoListHeight = is4x?32:34;
				TheTileset.ColliderSize = new Vector3(is4x?50:60, is4x?48:58, 1);
				TheTileset.ColliderCenter = new Vector3(1, 1);
				TheTileset.ColorDarken = new Color(0.25f, 0.25f, 0.25f, 1.0f);
				if(isPc) {
					TheTileset.ColliderSize = new Vector3((is4x?TheTileset.TileWidth * 2:TheTileset.TileWidth * 2) + 5, (is4x?TheTileset.TileHeight * 2:TheTileset.TileHeight * 2) + 5, 1);
					TheTileset.ColliderCenter = new Vector3(is4x?3:4, is4x?1:1);
				}
				break;
			case "images":
				TheTileset.TileWidth = is4x?15.0f:19.0f;
				TheTileset.TileHeight = is4x?22:28;
				TheTileset.TileLayerWidth = is4x?3:4;
				TheTileset.TileLayerHeight = is4x?3.5f:5.0f;
				TheTileset.NumTiles = 42;
				TheTileset.UndoScale = is4x?0.85f:0.75f;
				TheTileset.MatchOffset = is4x?13:14;
				TheTileset.UndoListHeight = is4x?43:46;
				TheTileset.ColliderSize = new Vector3(is4x?48:60, is4x?62:78, 1);
				TheTileset.ColliderCenter = new Vector3(1, 0);
				TheTileset.ColorDarken = new Color(0.5f, 0.5f, 0.5f, 1.0f);
				if(isPc) {
					TheTileset.ColliderSize = new Vector3((is4x?TheTileset.TileWidth * 2:TheTileset.TileWidth * 2) + 5, (is4x?TheTileset.TileHeight * 2:TheTileset.TileHeight * 2.2f) + 5, 1);
					TheTileset.ColliderCenter = new Vector3(is4x?3:3, is4x?1.5f:0);
				}
				break;
			case "food":
				TheTileset.TileWidth = is4x?15.0f:19.0f;
				TheTileset.TileHeight = is4x?22:28;
				TheTileset.TileLayerWidth = is4x?1:2;
				TheTileset.TileLayerHeight = is4x?3.5f:5.0f;
				TheTileset.NumTiles = 42;
				TheTileset.UndoScale = is4x?0.85f:0.75f;
				TheTileset.MatchOffset = is4x?13:14;
				TheTileset.UndoListHeight = is4x?43:46;
				TheTileset.ColliderSize = new Vector3(is4x?48:60, is4x?62:78, 1);
				TheTileset.ColliderCenter = new Vector3(1, 0);
				TheTileset.ColorDarken = new Color(0.5f, 0.5f, 0.5f, 1.0f);
				if(isPc) {
					TheTileset.ColliderSize = new Vector3((is4x?TheTileset.TileWidth * 2:TheTileset.TileWidth * 2) + 5, (is4x?TheTileset.TileHeight * 2:TheTileset.TileHeight * 2.2f) + 5, 1);
					TheTileset.ColliderCenter = new Vector3(is4x?3:3, is4x?1.5f:0);
				}
				break;
		}
	}

	/// <summary>
	/// Applies a chosen tileset in order: metrics first, then the board sprites, then unused assets
	/// are unloaded. During play the undo list is redrawn, tile states are refreshed, and the board
	/// is started again.
	/// </summary>
	public void LoadTileset(TilesetItem tileset) {
		SetTileset(tileset.Tileset);

		TheBoard.SetTileset();
		Resources.UnloadUnusedAssets();
		if(TheBoard.BoardState == Board.BOARD_STATE.PLAYING) {
			TheBoard.UpdateUndoList();
		}
		TheBoard.UpdateTilesetStates();

		if(TheBoard.BoardState == Board.BOARD_STATE.PLAYING) {
			TheBoard.StartBoard();
		}
	}
	#endregion

	#region Panels
	/// <summary>
	/// Does nothing if the panel is already active. It places the panel at the bottom hide position
	/// and slides it to the origin over 1 second, keeping its z. It then opens the puzzle menu if
	/// that is hidden and slides in the undo list.
	/// </summary>
	public void ShowPanelNoMoreMatches() {
		if(!TransformPanelNoMoreMatches.gameObject.activeSelf) {
			TransformPanelNoMoreMatches.SetWithCurrentZ(POSITION_BOTTOM_SMALL_PANEL_HIDE);
			TransformPanelNoMoreMatches.gameObject.SetActive(true);
			Go.to(TransformPanelNoMoreMatches, 1.0f, new GoTweenConfig().localPosition(new Vector3(0, 0, TransformPanelNoMoreMatches.localPosition.z)).setEaseType(GoEaseType.SineOut));
			if(ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING) {
				ThePuzzleMenuBehaviour.Activate();
			}
			ShowUndoList();
		}
	}

	/// <summary>
	/// newStars is passed straight to the finished behaviour. The window drops from the top, the
	/// screen dims to half black, the stars show and a banner ad is requested. The window sits 5
	/// units higher when a banner is showing.
	/// </summary>
	public void ShowPanelFinished(bool[] newStars) {
		if(!TransformPanelFinished.gameObject.activeSelf) {
			TransformPanelFinished.SetWithCurrentZ(POSITION_MAIN_PANEL_HIDE);
			TransformPanelFinished.gameObject.SetActive(true);
			Go.to(TransformPanelFinished, 1.0f, new GoTweenConfig().localPosition(new Vector3(0, 0, TransformPanelFinished.localPosition.z)).setEaseType(GoEaseType.SineOut));
			FadeInBlack();
			TheFinishedBehaviour.Show(newStars);
			TheStarsBehaviour.Show();
			if(NorvitiaAdSystem.Instance != null) {
				NorvitiaAdSystem.Instance.ShowBannerAd(true, false);
			}
			TextTime.gameObject.SetActive(false);
			if(NorvitiaAdSystem.Instance != null && NorvitiaAdSystem.Instance.isShowingBannerAd) {
				TransformPanelFinishedWindow.SetY(5);
			}
			else {
				TransformPanelFinishedWindow.SetY(0);
			}

			// The upsell appears only when standard boards are limited and KjoptIngenPakker
			// returns true. It appears every interval boards from the 8th on: the interval is 1 on
			// WindowsUniversal, so every count from 8 up, and 2 elsewhere, so 8, 10, 12 and so on,
			// but not 9.
			if(Globals.HasLimitedStandardBoards() && Instance.TheUpgradeBehaviour.KjoptIngenPakker()) {
				int interval = NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal?1:2;
				if(Globals.goalManager.NumCompletedBoards >= interval && Globals.goalManager.NumCompletedBoards % interval == 0 && Globals.goalManager.NumCompletedBoards >= 8) {
					if(TheNorvitiaAdBanner != null && TheNorvitiaAdBanner.IsReady) {
						TransformPanelNorvitiaAdBanner.gameObject.SetActive(true);
					}
					TransformPanelUpsell.SetWithCurrentZ(POSITION_BOTTOM_SMALL_PANEL_HIDE);
					TransformPanelUpsell.gameObject.SetActive(true);
					Go.to(TransformPanelUpsell, 1.0f, new GoTweenConfig().localPosition(new Vector3(0, 0, TransformPanelUpsell.localPosition.z)).setEaseType(GoEaseType.SineOut));
				}
			}
		}
	}

	/// <summary>
	/// Undoes ShowPanelFinished at once, without tweens for the panels. The panels are moved fully
	/// off screen, the dim fades out, and the time text follows the ShowTime option again.
	/// </summary>
	public void HidePanelFinished() {
		TransformPanelFinished.gameObject.SetActive(false);
		TransformPanelFinished.SetWithCurrentZ(POSITION_COMPLETELY_HIDDEN);
		FadeOutBlack();
		TheStarsBehaviour.Hide();
		if(NorvitiaAdSystem.Instance != null) {
			NorvitiaAdSystem.Instance.HideBannerAd();
		}
		TextTime.gameObject.SetActive(Globals.options.ShowTime);
		TransformPanelNorvitiaAdBanner.gameObject.SetActive(false);
		TransformPanelUpsell.gameObject.SetActive(false);
		TransformPanelUpsell.SetWithCurrentZ(POSITION_COMPLETELY_HIDDEN);
	}

	/// <summary>
	/// Slides the panel back down over 0.5 seconds; TweenCompletedHidePanelNoMoreMatches
	/// deactivates it when the tween ends. Pass false to leave the undo list showing.
	/// </summary>
	public void HidePanelNoMoreMatches(bool hideUndoList = true) {
		if(TransformPanelNoMoreMatches.gameObject.activeSelf) {
			TransformPanelNoMoreMatches.gameObject.SetActive(true);
			Go.to(TransformPanelNoMoreMatches, 0.5f, new GoTweenConfig().localPosition(new Vector3(POSITION_BOTTOM_SMALL_PANEL_HIDE.x, POSITION_BOTTOM_SMALL_PANEL_HIDE.y, TransformPanelNoMoreMatches.localPosition.z)).setEaseType(GoEaseType.SineOut).onComplete(TweenCompletedHidePanelNoMoreMatches));
			if(hideUndoList) {
				HideUndoList();
			}
		}
	}

	public void TweenCompletedHidePanelNoMoreMatches(AbstractGoTween at) {
		TransformPanelNoMoreMatches.gameObject.SetActive(false);
	}

	/// <summary>
	/// Opaque black at once, with no tween; FadeOutBlack can fade it back out.
	/// </summary>
	public void MakeScreenBlack() {
		SpriteBlackBackground.color = new Color(0, 0, 0, 1);
		SpriteBlackBackground.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Starts from transparent and fades to 50% black over 1 second, which dims rather than hides
	/// the scene.
	/// </summary>
	public void FadeInBlack() {
		SpriteBlackBackground.color = new Color(0, 0, 0, 0);
		SpriteBlackBackground.gameObject.SetActive(true);
		Go.to(SpriteBlackBackground, 1.0f, new GoTweenConfig().colorProp("color", new Color(0, 0, 0, 0.5f)));
	}

	/// <summary>
	/// Fades to transparent over 0.5 seconds, and the completion callback deactivates the sprite so
	/// it no longer draws.
	/// </summary>
	public void FadeOutBlack() {
		Go.to(SpriteBlackBackground, 0.5f, new GoTweenConfig().colorProp("color", new Color(0, 0, 0, 0)).onComplete(TweenFadeOutBlackCompleted));
	}

	/// <summary>
	/// A running fade is first forced to its end and destroyed, so two fades never drive the same
	/// colour at once. The overlay then snaps to black, holds for 0.75 seconds, fades out over 1.5
	/// seconds and is deactivated, 2.25 seconds in all.
	/// </summary>
	public void FadeOutOverlayBlack() {
		if(SpriteOverlayBlackBackground == null) {
			return;
		}

		if(TweenFadeoutBlack != null) {
			TweenFadeoutBlack.complete();
			TweenFadeoutBlack.destroy();
			TweenFadeoutBlack = null;
		}
		SpriteOverlayBlackBackground.color = Color.black;
		TweenFadeoutBlack = Go.to(SpriteOverlayBlackBackground, 1.50f, new GoTweenConfig().colorProp("color", new Color(0, 0, 0, 0)).setDelay(0.75f).onComplete(TweenFadeOutOverlayBlackCompleted));
	}
	GoTween TweenFadeoutBlack;

	public void TweenFadeOutBlackCompleted(AbstractGoTween tween) {
		SpriteBlackBackground.gameObject.SetActive(false);
	}

	public void TweenFadeOutOverlayBlackCompleted(AbstractGoTween tween) {
		SpriteOverlayBlackBackground.gameObject.SetActive(false);
	}

	/// <summary>
	/// Any running undo-list tween is destroyed first, so a show right after a hide does not fight
	/// it.
	/// </summary>
	public void ShowUndoList() {
		if(TweenUndoList != null) {
			TweenUndoList.destroy();
			TweenUndoList = null;
		}
		IsShowingUndoList = true;
		TweenUndoList = Go.to(GoUndoList.transform, 0.5f, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.SineOut));
	}

	/// <summary>
	/// Refuses to hide while tile match animations are pending, so the list stays visible until
	/// they finish. Otherwise it slides down in 0.25 seconds, half as long as ShowUndoList takes.
	/// </summary>
	public void HideUndoList() {
		if(TheBoard.ListAnimationTileMatch.Count != 0) {
			return;
		}

		if(TweenUndoList != null) {
			TweenUndoList.destroy();
			TweenUndoList = null;
		}
		IsShowingUndoList = false;
		TweenUndoList = Go.to(GoUndoList.transform, 0.25f, new GoTweenConfig().localPosition(UNDO_LIST_HIDDEN).setEaseType(GoEaseType.SineOut));
	}
	#endregion

	#region Misc
	/// <summary>
	/// Takes the next source from the sound core and sets spatialBlend to 0, which in Unity makes
	/// it fully 2D. The source is returned so the caller can stop a looping clip.
	/// </summary>
	public AudioSource PlaySoundClip(AudioClip theSound, bool loop = false) {
		AudioSource audioSource = TheSoundCore.GetNextAudioSource();
		audioSource.clip = theSound;
		audioSource.loop = loop;
		audioSource.spatialBlend = 0;
		TheSoundCore.PlaySound(audioSource);
		return audioSource;
	}

	/// <summary>
	/// Wraps the single value under the key "Parameter" and sends the event to both Flurry and
	/// Unity Analytics.
	/// </summary>
	public void AnalyticsLogEvent(string name, string parameter) {
		FlurryAnalyticsLogEventWithParameters(name, new Dictionary<string, object> { { "Parameter", parameter } });
		UnityAnalyticsLogEventWithParameters(name, new Dictionary<string, object> { { "Parameter", parameter } });
	}

	public void AnalyticsLogEventWithParameters(string eventName, Dictionary<string, object> eventParameters) {
		FlurryAnalyticsLogEventWithParameters(eventName, eventParameters);
		UnityAnalyticsLogEventWithParameters(eventName, eventParameters);
	}

	/// <summary>
	/// Flurry takes string values, so each value is turned into a string with Convert.ToString. Any
	/// exception is swallowed, so analytics never breaks the caller.
	/// </summary>
	private void FlurryAnalyticsLogEventWithParameters(string eventName, Dictionary<string, object> eventParameters) {
		try {
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			foreach(KeyValuePair<string, object> item in eventParameters) {
				parameters.Add(item.Key, Convert.ToString(item.Value));
			}
			FlurryAnalytics.logEvent(eventName, parameters);
		}
		catch(Exception e) {
		}
	}

	/// <summary>
	/// A result other than Ok is only logged; exceptions are swallowed here too.
	/// </summary>
	private void UnityAnalyticsLogEventWithParameters(string eventName, Dictionary<string, object> eventParameters) {
		try {
			UnityEngine.Analytics.AnalyticsResult analyticsResult = UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParameters);
			if(analyticsResult != UnityEngine.Analytics.AnalyticsResult.Ok) {
				Globals.Log("Unity Analytics Failed: " + analyticsResult);
			}
		}
		catch(Exception e) {
		}
	}

	/// <summary>
	/// Restarts LateStart as a resize pass. Stopping by name works because Start also started it by
	/// name, so only one layout pass runs at a time.
	/// </summary>
	public void ResizedWindow(bool fromInitialFullscreen) {
		Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);
		StopCoroutine("LateStart");
		StartCoroutine("LateStart", new bool[] { false, fromInitialFullscreen });

		Globals.Log("Resized window.");
	}

	void Update() {
		UpdateKeys();
		UpdateResize();
	}

	void UpdateResize() {
	}

	IEnumerator ThreadWaitFullscreen() {
		yield return new WaitForSeconds(0.75f);

		if(!Screen.fullScreen) {
			Screen.SetResolution(1024, 720, false);
		}
		else {
			Screen.SetResolution(Screen.resolutions[Screen.resolutions.Length - 1].width, Screen.resolutions[Screen.resolutions.Length - 1].height, true);
		}
		
		ResizedWindow(true);
	}

	private int numBackExitTapped = 0;
	void InvokeResetExitTaps() {
		numBackExitTapped = 0;
	}
	/// <summary>
	/// Escape is handled in priority order: the message box, then the board list (back to the
	/// groups), then the current main panel, then the game menu on PC. Otherwise it counts taps
	/// toward quitting: two taps quit, and each tap schedules a reset of the count 5 seconds later,
	/// so a tap at 0 s and one at 4 s quit, but taps at 0 s and 6 s do not.
	/// </summary>
	void UpdateKeys() {
		if(Input.GetKeyUp(KeyCode.Escape)) {
			if(TheMessageBoxBehaviour.IsActive) {
				TheMessageBoxBehaviour.ButtonBack();
			}
			else if(TheBoardList.IsActive) {
				TheBoardGroupList.Activate(-1);
			}
			else if(CurrentMainPanel != null) {
				if(!TheUpgradeBehaviour.IsActive || !TheUpgradeBehaviour.IsActive || !TheUpgradeBehaviour.isExiting || !TheUpgradeBehaviour.isNag) {
					CurrentMainPanel.Activate(-1);
				}
			}
			else if(Globals.IsPcBuild()) {
				TheGameMenuBehaviour.Activate(-1);
			}
			else {
				Invoke("InvokeResetExitTaps", 5.0f);
				numBackExitTapped++;
				if(numBackExitTapped >= 2) {
					Application.Quit();
				}
			}
		}
		// The Menu key opens the puzzle menu only when its button is active in the hierarchy and
		// no tutorial is active or waiting for a touch.
		if(Input.GetKeyUp(KeyCode.Menu) && !TheTutorial.IsActive && !TheTutorial.TutorialTouchMessage) {
			if(GoButtonPuzzleMenu.activeInHierarchy) {
				ThePuzzleMenuBehaviour.Activate(-1);
			}
		}
	}
	#endregion
}
