/*
 * Drives the in-app purchase panel for three board packs. Awake picks which sections show for the
 * current platform type, and OnShow lays out the anchors and fills each button, header and
 * description from localised templates with store prices or fixed fallbacks. A purchase goes
 * through PurchasePremium, which checks the network, blocks repeat taps with attemptingPurchase,
 * shows a spinning waiting panel and asks the IAP system to buy. PurchaseWasSuccessful then
 * unlocks the pack and thanks the player, and FinishThePurchase stops the spinner and clears the
 * guard. UnlockPurchase persists the pack flags and board-list entries, then rebuilds the board
 * groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeBehaviour : NorvitiaPanel
{
	public GameObject GoUpgrade;
	public GameObject GoNorvitia;
	public GameObject GoPromocode;
	public GameObject GoRestore;

	public tk2dTextMesh LabelNorvitiaMessage;

	public bool wasFullscreen = false;
	/// <summary>
	/// Set when a buy request is sent and cleared only in FinishThePurchase; while it is set,
	/// PurchasePremium ignores further taps.
	/// </summary>
	public bool attemptingPurchase = false;
	private bool didFinishPurchase = false;

	public tk2dUIScrollableArea ScrollableArea;
	public tk2dUIScrollbar Scrollbar;

	public tk2dTextMesh LabelPack1Header;
	public tk2dTextMesh LabelPack1Description;
	public tk2dTextMesh LabelPack1Button;

	public tk2dTextMesh LabelPack2Header;
	public tk2dTextMesh LabelPack2Description;
	public tk2dTextMesh LabelPack2Button;

	public tk2dTextMesh LabelPack3Header;
	public tk2dTextMesh LabelPack3Description;
	public tk2dTextMesh LabelPack3Button;

	public GameObject GoPackButtonBuy1;
	public GameObject GoPackButtonBuy2;
	public GameObject GoPackButtonBuy3;

	public GuiAnchor AnchorControls;
	public GuiAnchor AnchorBackground;

	/// <summary>
	/// When isExiting is set, ButtonContinue quits the application instead of closing the panel;
	/// isNag removes the panel's horizontal offset in OnShow.
	/// </summary>
	public bool isExiting = false;
	public bool isNag = false;

	// This is the waiting panel.
	public GameObject PanelWaiting;
	public tk2dTextMesh LabelWaiting;
	public tk2dBaseSprite SpriteWaiting;
	public Transform TransformSpriteWaiting;
	/// <summary>
	/// Update spins the waiting sprite only while this is true.
	/// </summary>
	public bool RotatingWaiting = false;


	// From NorvitiaPanel
	override public Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelRightUpgrade;
	}

	// From NorvitiaPanel
	override public NorvitiaPanel.PANEL_TYPE GetPanelType()
	{
		return NorvitiaPanel.PANEL_TYPE.MAIN;
	}

	// From NorvitiaPanel - no ads while in the IAP panel.
	override public bool HasAds()
	{
		return false;
	}

	// Use this for initialization
	public void Awake()
	{
		// PC builds show one purchase section and every other platform shows the upgrade section;
		// the promo-code section always starts hidden.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC)
		{
			GoNorvitia.SetActive(true);
		}
		else
		{
			GoUpgrade.SetActive(true);
		}
		GoPromocode.SetActive(false);

		// The restore button is shown for only two platform types.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)
		{
			GoRestore.SetActive(true);
		}
		else
		{
			GoRestore.SetActive(false);
		}
	}

	override public void OnHide()
	{

	}

	override public void OnShow()
	{
		// As a nag the panel sits at zero offset; otherwise both anchors shift 40 units along x
		// before Setup recomputes them.
		if (isNag)
		{
			AnchorControls.anchorOffset = Vector2.zero;
			AnchorBackground.anchorOffset = Vector2.zero;
			AnchorBackground.slicedSpriteSubtractDimensions = Vector2.zero;
		}
		else
		{
			AnchorControls.anchorOffset = new Vector2(40.0f, 0.0f);
			AnchorBackground.anchorOffset = new Vector2(40.0f, 0.0f);
			AnchorBackground.slicedSpriteSubtractDimensions = new Vector2(0.0f, 0.0f);
		}
		AnchorControls.Setup();
		AnchorBackground.Setup();

		string pricePack1 = NorvitiaIapSystem.Instance.GetItemPrice("pack1");
		// A null or empty store price falls back to a fixed string, which replaces "#" in the
		// localised button template.
		pricePack1 = string.IsNullOrEmpty(pricePack1) ? GetBoardPack1DefaultPrice() : pricePack1;
		LabelPack1Button.text = Globals.textManager.GetText("BUTTON BUY PACK").Replace("#", pricePack1);
		LabelPack1Button.maxChars = LabelPack1Button.text.Length;
		LabelPack1Button.Commit();

		string pricePack2 = NorvitiaIapSystem.Instance.GetItemPrice("pack2");
		pricePack2 = string.IsNullOrEmpty(pricePack2) ? GetBoardPack2DefaultPrice() : pricePack2;
		LabelPack2Button.text = Globals.textManager.GetText("BUTTON BUY PACK").Replace("#", pricePack2);
		LabelPack2Button.maxChars = LabelPack2Button.text.Length;
		LabelPack2Button.Commit();

		string pricePack3 = NorvitiaIapSystem.Instance.GetItemPrice("pack3");
		pricePack3 = string.IsNullOrEmpty(pricePack3) ? "$2.99" : pricePack3;
		LabelPack3Button.text = Globals.textManager.GetText("BUTTON BUY PACK").Replace("#", pricePack3);
		LabelPack3Button.maxChars = LabelPack3Button.text.Length;
		LabelPack3Button.Commit();

		LabelPack1Header.text = Globals.textManager.GetText("PACK NUMBER").Replace("#", "#1");
		LabelPack1Header.maxChars = LabelPack1Header.text.Length;
		LabelPack1Header.Commit();

		LabelPack2Header.text = Globals.textManager.GetText("PACK NUMBER").Replace("#", "#2");
		LabelPack2Header.maxChars = LabelPack2Header.text.Length;
		LabelPack2Header.Commit();

		LabelPack3Header.text = Globals.textManager.GetText("PACK NUMBER").Replace("#", "#3");
		LabelPack3Header.maxChars = LabelPack3Header.text.Length;
		LabelPack3Header.Commit();

		LabelPack1Description.text = Globals.textManager.GetText("PACK CONTENTS").Replace("#", SceneMain.Instance.TheBoardGroupList.GetBoardPack1Num().ToString());
		LabelPack1Description.maxChars = LabelPack1Description.text.Length;
		LabelPack1Description.Commit();

		LabelPack2Description.text = Globals.textManager.GetText("PACK CONTENTS").Replace("#", SceneMain.Instance.TheBoardGroupList.GetBoardPack2Num().ToString());
		LabelPack2Description.maxChars = LabelPack2Description.text.Length;
		LabelPack2Description.Commit();

		LabelPack3Description.text = Globals.textManager.GetText("PACK CONTENTS").Replace("#", SceneMain.Instance.TheBoardGroupList.GetBoardPack3Num().ToString());
		LabelPack3Description.maxChars = LabelPack3Description.text.Length;
		LabelPack3Description.Commit();

		// A pack's buy button is hidden once its flag (KulKar, KulKar2 or KulKar3) is set.
		GoPackButtonBuy1.SetActive(!Globals.options.KulKar);
		GoPackButtonBuy2.SetActive(!Globals.options.KulKar2);
		GoPackButtonBuy3.SetActive(!Globals.options.KulKar3);

		// Only the first pack's flag decides which message is shown.
		if (Globals.options.KulKar)
		{
			LabelNorvitiaMessage.text = Globals.textManager.GetText("THANKS FOR YOUR PURCHASE TRIAL");
			LabelNorvitiaMessage.maxChars = LabelNorvitiaMessage.text.Length;
			LabelNorvitiaMessage.Commit();
		}
		else
		{
			// Sums the board counts of all three packs; the sum replaces "<NUM>" and a fixed price
			// replaces "#".
			int numPackBoards = SceneMain.Instance.TheBoardGroupList.GetBoardPack1Num() + SceneMain.Instance.TheBoardGroupList.GetBoardPack2Num() + SceneMain.Instance.TheBoardGroupList.GetBoardPack3Num();
			LabelNorvitiaMessage.text = Globals.textManager.GetText("UPGRADE MESSAGE NO ADS NO BACKGROUNDS").Replace("#", "$4.95").Replace("<NUM>", numPackBoards.ToString());
			LabelNorvitiaMessage.maxChars = LabelNorvitiaMessage.text.Length;
			LabelNorvitiaMessage.Commit();
		}

		// Visible height is the screen height minus 170. The wheel step is 25 units as a fraction
		// of content length, so content 1000 long gives 0.025.
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - 170.0f;
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 25.0f / ScrollableArea.ContentLength;
	}

	public string GetBoardPack1DefaultPrice()
	{
		// The fallback price for the first pack depends on whether standard boards are limited.
		if (Globals.HasLimitedStandardBoards())
		{
			return "$4.99";
		}
		else
		{
			return "$2.99";
		}
	}

	public string GetBoardPack2DefaultPrice()
	{
		return "$2.99";
	}

	public void ButtonRestore()
	{
		StartWaiting(Globals.textManager.GetText("please wait"));
		NorvitiaIapSystem.Instance.RestoreItems();
	}

	public void ButtonContinue()
	{
		if (isExiting)
		{
			Application.Quit();
		}
		else
		{
			// Otherwise the base panel's Activate is called with -1, and the menu buttons are
			// hidden again if the tutorial's touch message flag is set.
			Activate(-1.0f);
			if (SceneMain.Instance.TheTutorial.TutorialTouchMessage)
			{
				SceneMain.Instance.GoButtonMenu.SetActive(false);
				SceneMain.Instance.GoButtonPuzzleMenu.SetActive(false);
			}
		}
	}

	public void ButtonBuyPack1()
	{
		PurchasePremium("pack1");
	}

	public void ButtonBuyPack2()
	{
		PurchasePremium("pack2");
	}

	public void ButtonBuyPack3()
	{
		PurchasePremium("pack3");
	}


	public void ButtonCheckOut()
	{
		// Opens a web page with the lower-cased platform type appended as the query string.
		Application.OpenURL("http://www.tilegames.example/mahjong/?" + NorvitiaPlatform.platformType.ToString().ToLower());
	}

	public void StartWaiting(string message)
	{
		LabelWaiting.text = message;
		LabelWaiting.maxChars = LabelWaiting.text.Length;
		LabelWaiting.Commit();

		// Resets the rotation so each wait starts with the spinner upright.
		TransformSpriteWaiting.localRotation = Quaternion.identity;
		RotatingWaiting = true;
		PanelWaiting.SetActive(true);
	}

	public void StopWaiting()
	{
		PanelWaiting.SetActive(false);
		RotatingWaiting = false;
	}

	#region Norvitia IAP
	/// <summary>
	/// OnSuccess delegate - called when the IAP platform is successful, either because
	/// the user bought something or because it was restored.
	/// </summary>
	/// <param name="restoring">If we successfully restored purchases.</param>
	/// <param name="pack">Which pack was purchased, restored or activated in some way.</param>
	public void PurchaseWasSuccessful(bool restoring, string pack)
	{
		// Unlock runs for both purchases and restores; only a purchase shows the thanks box and
		// logs analytics.
		didFinishPurchase = true;

		// Unlock the ones previously bought - restore system.
		UnlockPurchase(pack);

		// Not restoring, buying.
		if (!restoring)
		{
			// The range stays 0-0 if the board group list is null. For pack2 with pack2BoardNum
			// 300, the message shows 301-500.
			int fromNumber = 0;
			int toNumber = 0;
			if (SceneMain.Instance.TheBoardGroupList != null)
			{
				if (pack == "pack1")
				{
					if (Globals.HasLimitedStandardBoards())
					{
						// With limited standard boards, the first pack's range starts at board 101
						// and spans its own board count, for example 101-150 for 50 boards.
						fromNumber = 101;
						toNumber = fromNumber + SceneMain.Instance.TheBoardGroupList.GetBoardPack1Num() - 1;
					}
					else
					{
						fromNumber = SceneMain.Instance.TheBoardGroupList.pack1BoardNum + 1;
						toNumber = fromNumber + 200 - 1;
					}
				}
				if (pack == "pack2")
				{
					fromNumber = SceneMain.Instance.TheBoardGroupList.pack2BoardNum + 1;
					toNumber = fromNumber + 200 - 1;
				}
				if (pack == "pack3")
				{
					fromNumber = SceneMain.Instance.TheBoardGroupList.pack3BoardNum + 1;
					toNumber = fromNumber + 200 - 1;
				}
			}

			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
					Globals.textManager.GetText("thanks for your purchase").Replace("#", string.Format("{0}-{1}", fromNumber, toNumber)),
					Globals.textManager.GetText("ok"), string.Empty, string.Empty,
					MessageBoxPurchasedReply);

			SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundStar, false);

			SceneMain.Instance.AnalyticsLogEvent("Purchased Pack", pack);
			// Days is today's date minus the install date. Any exception here is swallowed so the
			// rest of the purchase handling still runs.
			try
			{
				SceneMain.Instance.AnalyticsLogEventWithParameters("Purchase Done After Days",
																   new Dictionary<String, object> {
			                                                           {"Days",  Globals.GetIntDateAsDateTime(Globals.GetTodaysDateAsInt()).Subtract(Globals.GetIntDateAsDateTime(Globals.options.InstallDate)).Days }
				});
			}
			catch (Exception)
			{
			}
		}
		else
		{
			// A restore closes the panel only if it is currently active.
			if (IsActive)
			{
				Hide(0.01f, true);
			}
		}
	}

	/// <summary>
	/// Unlocks board packs that were successfully bought or restored.
	/// </summary>
	/// <param name="pack"></param>
	public void UnlockPurchase(string pack)
	{
		// On restoring this happens before options are loaded
		if (Globals.options == null)
		{
			return;
		}

		// Each pack sets its flag and appends one range entry to SortBoards; the Contains check
		// keeps repeats from adding duplicates. The first pack appends "premium-051-250,".
		if (pack.CompareTo("pack1") == 0)
		{
			Globals.options.KulKar = true;
			if (!Globals.options.SortBoards.Contains("premium-051"))
			{
				Globals.options.SortBoards += string.Format("premium-{0:D3}-{1:D3},", 51, 250);
			}
		}
		if (pack.CompareTo("pack2") == 0)
		{
			Globals.options.KulKar2 = true;
			if (!Globals.options.SortBoards.Contains("premium2-001"))
			{
				Globals.options.SortBoards += string.Format("premium2-{0:D3}-{1:D3},", 1, 200);
			}
		}
		if (pack.CompareTo("pack3") == 0)
		{
			Globals.options.KulKar3 = true;
			if (!Globals.options.SortBoards.Contains("premium3-001"))
			{
				Globals.options.SortBoards += string.Format("premium3-{0:D3}-{1:D3},", 1, 200);
			}
		}



		// Flags are set before saving so both the save game and PlayerPrefs store them; the
		// singleton checks let this run before those systems exist.
		if (NorvitiaNetwork.Instance != null)
		{
			NorvitiaNetwork.Instance.SetAdCheckUsage(0);
		}

		if (Globals.savegame != null)
		{
			Globals.savegame.Save(false, true);
		}
		PlayerPrefs.Save();

		if (SceneMain.Instance.TheBoardGroupList != null)
		{
			// Rebuilds the board groups so the newly unlocked boards appear.
			SceneMain.Instance.TheBoardGroupList.ForceSetup();
		}

		if (NorvitiaAdSystem.Instance != null)
		{
			NorvitiaAdSystem.Instance.HideBannerAd();
		}
	}

	/// <summary>
	/// Process has ended.
	/// </summary>
	public void FinishThePurchase()
	{
		// Must run at the end of every attempt; otherwise attemptingPurchase stays set and later
		// buy taps are ignored.
		StopWaiting();
		if (didFinishPurchase)
		{
			didFinishPurchase = false;
		}
		attemptingPurchase = false;
	}

	/// <summary>
	/// Buy a pack through the store.
	/// </summary>
	/// <param name="pack">Which Pack</param>
	public void PurchasePremium(string pack)
	{
		// Check if connectivity is there.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
				                               Globals.textManager.GetText("internet unavailable"),
				                               Globals.textManager.GetText("OK"), string.Empty, string.Empty, null);
			return;
		}

		if (!attemptingPurchase)
		{
			Debug.Log("Attempting purchase.");
			attemptingPurchase = true;

			StartWaiting(Globals.textManager.GetText("please wait"));

			NorvitiaIapSystem.Instance.BuyItem(pack);
		}
	}


	public bool KjoptIngenPakker()
	{
		// Null options count as no packs owned: true here, false in KjoptEnPakke.
		if (Globals.options == null)
		{
			return true;
		}

		// True only when none of the three pack flags is set.
		return (!Globals.options.KulKar && !Globals.options.KulKar2 && !Globals.options.KulKar3);
	}

	public bool KjoptEnPakke()
	{
		if (Globals.options == null)
		{
			return false;
		}

		// True when at least one pack flag is set.
		return (Globals.options.KulKar || Globals.options.KulKar2 || Globals.options.KulKar3);
	}

	public bool IkkeKjoptAllePakker()
	{
		if (Globals.options == null)
		{
			return true;
		}

		// True when at least one of the three flags is missing, and also when options are null.
		return (!Globals.options.KulKar || !Globals.options.KulKar2 || !Globals.options.KulKar3);
	}

	public bool KjoptAllePakker()
	{
		if (Globals.options == null)
		{
			return false;
		}

		// True only when all three pack flags are set; false when options are null.
		return (Globals.options.KulKar && Globals.options.KulKar2 && Globals.options.KulKar3);
	}
	#endregion


	/// <summary>
	/// Message box reply when you have just purchased something.
	/// </summary>
	/// <param name="result">Result.</param>
	public void MessageBoxPurchasedReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		// Any reply to the thanks box closes the panel almost at once.
		Hide(0.01f, true);
	}

	// Update is called once per frame
	void Update()
	{
		if (RotatingWaiting && TransformSpriteWaiting != null)
		{
			// The sprite turns 360 degrees per second around negative z, so the spin speed does
			// not depend on frame rate.
			TransformSpriteWaiting.Rotate(-Vector3.forward * 360.0f * Time.deltaTime);
		}
	}

	/// <summary>
	/// Message box reply for the key entry.
	/// </summary>
	public void MessageBoxKeyReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		// Nothing to do.
	}

	void NorvitiaBuy()
	{
		// Opens the same web page as ButtonCheckOut.
		Application.OpenURL("http://www.tilegames.example/mahjong/?" + NorvitiaPlatform.platformType.ToString().ToLower());
	}

	void NorvitiaRestore()
	{
		// Shows a key-entry message box with OK and CANCEL; its reply handler does nothing.
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.KEY,
					Globals.textManager.GetText("ENTER KEY"),
					Globals.textManager.GetText("OK"),
					Globals.textManager.GetText("CANCEL"),
					string.Empty, MessageBoxKeyReply);
	}
}
