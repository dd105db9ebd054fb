/*
 * Builds and manages a scrollable list of board rows for the chosen board group, filtered by
 * completion state and optionally sorted by star count. ShowList rebuilds the list from scratch.
 * It toggles the filter tab sprites and despawns the previous pooled rows. It then gathers the
 * group's slice of the global board data, fills one row per entry through CreateItem, sizes the
 * scroll area and highlights the current board. Choosing a row goes through SelectedBoard, which
 * may open the upgrade screen, ask for confirmation while a timed game runs, or call LoadBoard
 * directly. LastScrollbarIndex is shared state that decides where the next rebuild scrolls to.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class BoardList : NorvitiaPanel
{
	/// <summary>
	/// Vertical step between rows in list units; also drives the scroll offset and the content
	/// length.
	/// </summary>
	public const float ITEM_HEIGHT = 50;
	/// <summary>
	/// Subtracted from the camera's screen height to get the visible scroll length.
	/// </summary>
	public const float LIST_OFFSET = 40;
	public float BoardScale = 2f;
	
	public tk2dSlicedSprite SpriteBackground;
	public tk2dBaseSprite SpriteButtonListAll;
	public tk2dBaseSprite SpriteButtonListFinished;
	public tk2dBaseSprite SpriteButtonListUnfinished;
	
	public tk2dBaseSprite SpriteSelectedButtonListAll;
	public tk2dBaseSprite SpriteSelectedButtonListFinished;
	public tk2dBaseSprite SpriteSelectedButtonListUnfinished;
	
	public tk2dUIScrollbar Scrollbar;
	
	public Transform PrefabBoardItem;
	public Transform TransformListParent;
	
	public tk2dUIScrollableArea ScrollableArea;
	
	/// <summary>
	/// Filter last passed to ShowList; OnShow reapplies it.
	/// </summary>
	public Board.LIST_TYPE ListType = Board.LIST_TYPE.ALL;
	/// <summary>
	/// Filtered and possibly sorted entries; an entry's index here is its row position, which
	/// MarkSelectedBoard and LoadBoard store in LastScrollbarIndex.
	/// </summary>
	public List<BoardData> ListCurrentBoardData = new List<BoardData>();
	
	/// <summary>
	/// Board treated as selected; it is highlighted only while it has a row and appears in the
	/// current filtered list.
	/// </summary>
	public BoardData CurrentBoardData;
	/// <summary>
	/// Board waiting on the load confirmation reply; cleared once the reply confirms.
	/// </summary>
	public BoardData MessageBoxBoardData;

	/// <summary>
	/// Supplies the 1-based inclusive FromBoard..ToBoard range read from ListAllBoardDataItems; it
	/// must be set before ShowList runs.
	/// </summary>
	public BoardGroupItem boardGroupItem;
	
	/// <summary>
	/// Rows spawned by ShowList, kept so ClearSpawnedItems can return them to the pool.
	/// </summary>
	List<BoardItem> ListSpawnedItems = new List<BoardItem>();
	
	//skins
	public static Color ITEM_UNSELECTED_1 = new Color(1,1,1,0.1f);
	/// <summary>
	/// Rows alternate: even rows get the faint white of ITEM_UNSELECTED_1 with their background
	/// shown, odd rows get alpha 0 with the background hidden.
	/// </summary>
	public static Color ITEM_UNSELECTED_2 = new Color(1,1,1,0);
	public static Color ITEM_SELECTED = new Color(186/255f,28/255f,42/255f,1); //BA1C2A
	public static Color ITEM_DAILY = new Color(32/255f,91/255f,111/255f,1);
	public static Color ITEM_PROMO = new Color(32/255f,91/255f,111/255f,1);
	
	/// <summary>
	/// Row to scroll near: content is shifted so this row sits third from the top, e.g. index 5
	/// gives y = 50 * 3 = 150, while indices 0 and 1 give 0.
	/// </summary>
	public int LastScrollbarIndex = 0;
	
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelRightBoards;
	}
	
	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}
	
	public override void OnShow()
	{
		tk2dUIScrollableArea.ActiveSwipeList = null;
		ShowList(ListType);
	}
	
	public void ClearSpawnedItems()
	{
		// Same pool that CreateItem spawns from, so despawned rows can be reused on the next
		// rebuild.
		SpawnPool pool = PoolManager.Pools["PoolMain"];
		
		for (int i = 0; i < ListSpawnedItems.Count; ++i)
		{
			BoardItem theBoardItem = ListSpawnedItems[i];
			// Resets the background so a pooled row returns without a selection or daily
			// highlight.
			theBoardItem.SpriteBackground.color = ITEM_UNSELECTED_1;
			theBoardItem.SpriteBackground.gameObject.SetActive(false);
			
			
			pool.Despawn(theBoardItem.trans);
		}
		
		ListSpawnedItems.Clear();
	}
	
	public void ShowList(Board.LIST_TYPE theListType)
	{
		this.ListType = theListType;
		// Stops any scrolling motion before the content under it is replaced.
		ScrollableArea.StopScrolling();
		
		// Hides all six tab sprites, then shows the selected variant for the active filter and the
		// plain variant for the other two.
		SpriteButtonListAll.gameObject.SetActive(false);
		SpriteButtonListFinished.gameObject.SetActive(false);
		SpriteButtonListUnfinished.gameObject.SetActive(false);
		
		SpriteSelectedButtonListAll.gameObject.SetActive(false);
		SpriteSelectedButtonListFinished.gameObject.SetActive(false);
		SpriteSelectedButtonListUnfinished.gameObject.SetActive(false);
		
		if (ListType == Board.LIST_TYPE.ALL)
        {
			SpriteSelectedButtonListAll.gameObject.SetActive(true);
			SpriteButtonListFinished.gameObject.SetActive(true);
			SpriteButtonListUnfinished.gameObject.SetActive(true);
		}
		else if (ListType == Board.LIST_TYPE.FINISHED)
		{
			SpriteSelectedButtonListFinished.gameObject.SetActive(true);
			SpriteButtonListAll.gameObject.SetActive(true);
			SpriteButtonListUnfinished.gameObject.SetActive(true);
		}
		else if (ListType ==  Board.LIST_TYPE.UNFINISHED)
		{
			SpriteSelectedButtonListUnfinished.gameObject.SetActive(true);
			SpriteButtonListAll.gameObject.SetActive(true);
			SpriteButtonListFinished.gameObject.SetActive(true);
		}
		
		ClearSpawnedItems();
					
		ListCurrentBoardData.Clear();

		// Converts the 1-based inclusive range to indices, e.g. FromBoard 11 and ToBoard 20 read
		// indices 10 through 19, ten boards.
		for (int i=boardGroupItem.FromBoard-1; i < boardGroupItem.ToBoard; i++){
			BoardData theBoardData = SceneMain.Instance.TheBoardGroupList.ListAllBoardDataItems[i];

			if (ListType == Board.LIST_TYPE.ALL)
			{
				ListCurrentBoardData.Add(theBoardData);
			}
			else if (ListType == Board.LIST_TYPE.FINISHED && theBoardData.Completed)
			{
				ListCurrentBoardData.Add(theBoardData);
			}
			else if (ListType == Board.LIST_TYPE.UNFINISHED && !theBoardData.Completed)
			{
				ListCurrentBoardData.Add(theBoardData);
			}
		}

		// Orders by completed stars ascending, ties by board number, so boards with fewer stars
		// come first.
		if (Globals.options.SortOnStars)
			ListCurrentBoardData.Sort(delegate(BoardData A, BoardData B) {
				int res = A.GetNumCompletedStars().CompareTo(B.GetNumCompletedStars());
				if (res != 0)
					return res;
				return A.BoardNumber.CompareTo(B.BoardNumber);
			});

		// Rows stack downward: row 0 at y 0, row 1 at -50, row 2 at -100.
		float y = 0;
		for (int i = 0; i < ListCurrentBoardData.Count; ++i)
		{
			CreateItem(ListCurrentBoardData[i], i, y, true, true, TransformListParent, null);
			
			y -= ITEM_HEIGHT;
		}
		
		
		
		// Content length is rows times 50 plus 47, e.g. 10 rows give 547.
		ScrollableArea.ContentLength = ITEM_HEIGHT * ListCurrentBoardData.Count + 47;
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - LIST_OFFSET;
		
		// Scrolls to the row stored in LastScrollbarIndex before the scrollbar is synced to the
		// content position.
		ExtensionTransform.SetY(ScrollableArea.contentContainer.transform, ITEM_HEIGHT * (LastScrollbarIndex <= 1 ? 0 : LastScrollbarIndex - 2));
		
		ScrollableArea.UpdateScrollbarPosition();
		
		// Makes one wheel step move 25 units, as a fraction of the content, e.g. 25 / 547 ≈ 0.046.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 25f / ScrollableArea.ContentLength;
		
		// May move the scroll again to the current board if it is in this list.
		MarkSelectedBoard();
	}
	
	
	/// <summary>
	/// Reuses bi's transform when given, otherwise spawns a row from the pool, and links BoardData
	/// and BoardItem both ways. addSpawnList decides whether ClearSpawnedItems will later despawn
	/// the row; setSprite decides whether the board picture is reassigned. i sets the row name and
	/// the alternating colour.
	/// </summary>
	public BoardItem CreateItem(BoardData current, int i, float y, bool addSpawnList, bool setSprite, Transform parent, BoardItem bi)
	{
		tk2dFontData theNormalFont = SceneMain.Instance.FontNormal;
		tk2dFontData theNormalFont26 = SceneMain.Instance.FontNormal26;
		
		SpawnPool pool = PoolManager.Pools["PoolMain"];

		Transform whichTrans = null;

		if (bi != null) {
			whichTrans = bi.trans;
			current.BoardItem = bi;
		}
		else
		{
			whichTrans = pool.Spawn(this.PrefabBoardItem);
			current.BoardItem = whichTrans.GetComponent<BoardItem>();
		}
		
		current.BoardItem.BoardData = current;
		
		if (addSpawnList)
			ListSpawnedItems.Add(current.BoardItem);

		current.BoardItem.trans.parent = parent;		
		// Zero-padded name, e.g. i = 7 gives "Item-007".
		current.BoardItem.trans.name = "Item-" + i.ToString().PadLeft(3, '0');
		current.BoardItem.trans.localPosition = new Vector3(0, y, 0);
		current.BoardItem.trans.gameObject.SetActive(true);
		
		current.BoardItem.SpriteBackground.color = i % 2 == 0 ? ITEM_UNSELECTED_1 : ITEM_UNSELECTED_2;
		current.BoardItem.SpriteBackground.gameObject.SetActive(i % 2 == 0);
		
		if (setSprite)
		{
			// Sprite name comes from BoardFile with each listed folder segment removed wherever it
			// appears and the remaining slashes turned into dashes, e.g. "standard/a/b" becomes
			// "a-b".
			current.BoardItem.SpriteBoard.SetSprite(SceneMain.Instance.SpriteCollectionBoards, current.BoardFile.Replace("standard/", string.Empty).Replace("premium/", string.Empty).Replace("premium2/", string.Empty).Replace("premium3/", string.Empty).Replace("pack1/", string.Empty).Replace("pack2/", string.Empty).Replace("daily/", string.Empty).Replace("rate/", string.Empty).Replace("new/", string.Empty).Replace("/", "-"));
		}
		
		// Halves the picture only when its scale is exactly one; an upsell row sets it back to
		// one, so a pooled row reused later is halved again.
		if (current.BoardItem.SpriteBoard.scale == Vector3.one)
			current.BoardItem.SpriteBoard.scale = new Vector3(0.5f, 0.5f, 0.5f);
		
		// Restores the normal font, because daily and upsell rows switch this text to the 26 font.
		if (current.BoardItem.TextBoardNumber.font != theNormalFont)
			current.BoardItem.TextBoardNumber.font = theNormalFont;
		
		// Daily rows show a label instead of the board number; while unfinished, a second line is
		// added under it.
		if (current.IsDailyExclusive)
		{
			current.BoardItem.SpriteBackground.color = ITEM_DAILY;
			current.BoardItem.SpriteBackground.gameObject.SetActive(true);
			
			if (current.Completed)
				current.BoardItem.TextBoardNumber.text = Globals.textManager.GetText("daily exclusive", string.Empty);
			else
				current.BoardItem.TextBoardNumber.text = Globals.textManager.GetText("daily exclusive", string.Empty) + "\n" + Globals.textManager.GetText("only available today", string.Empty);
			
			
			current.BoardItem.TextBoardNumber.font = theNormalFont26;
		}
		else
		{
			current.BoardItem.TextBoardNumber.text = current.BoardNumber.ToString();
		}
		
		//upsell
		if (current.BoardFile == BoardGroupList.BOARD_UPSELL)
		{
			// Upsell row: its text is the localized message with <NUM> replaced by the number of
			// boards in packs not yet unlocked.
			current.BoardItem.SpriteBackground.color = ITEM_PROMO;
			current.BoardItem.SpriteBackground.gameObject.SetActive(true);
			
			current.BoardItem.SpriteBoard.scale = new Vector3(1, 1, 1);
			
			current.BoardItem.TextBoardNumber.font = theNormalFont26;
			
			string s = Globals.textManager.GetText("BOARD UPSELL", string.Empty);

			// When KjoptAllePakker is true, only the message's first CRLF-separated line is kept.
			if (SceneMain.Instance.TheUpgradeBehaviour.KjoptAllePakker()) {
				string[] ss = s.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
				if (ss.Length >= 1)
					s = ss [0];
			}

			//how many upsell boards to unlock?
			int num = 0;
			
			// Each pack's count is added only while its flag is false, e.g. pack 1 locked with 20
			// boards and pack 3 locked with 15 gives 35.
			if (!Globals.options.KulKar)
			{
				num += SceneMain.Instance.TheBoardGroupList.GetBoardPack1Num();
			}
			
			if (!Globals.options.KulKar2)
			{
				num += SceneMain.Instance.TheBoardGroupList.GetBoardPack2Num();
			}
			
			if (!Globals.options.KulKar3)
			{
				num += SceneMain.Instance.TheBoardGroupList.GetBoardPack3Num();
			}

			current.BoardItem.TextBoardNumber.text = s.Replace("<NUM>", num.ToString());
		}
		
		
		if (current.IsNew && !current.Completed)
		{
			// Adds the tag only to new boards that are not completed.
			current.BoardItem.TextBoardNumber.text += " ^cFF0F" + Globals.textManager.GetText("NEW BOARD", string.Empty);
		}

		// Sizes maxChars to the final text so Commit renders the whole string.
		current.BoardItem.TextBoardNumber.maxChars = current.BoardItem.TextBoardNumber.text.Length;
		current.BoardItem.TextBoardNumber.Commit();
		
		
		if (current.Completed)
		{
			// Formats CompletedTime as minutes and seconds, e.g. 125 gives "02:05".
			current.BoardItem.TextBestTime.text = string.Format("{0:00}:{1:00}", current.CompletedTime / 60, current.CompletedTime % 60);
			current.BoardItem.TextBestTime.maxChars = current.BoardItem.TextBestTime.text.Length;
			current.BoardItem.TextBestTime.Commit();
			
			current.BoardItem.SpriteClock.gameObject.SetActive(true);
			
			// Builds the name from the three star flags, e.g. first and third earned give
			// "stars-101"; no stars hides the sprite.
			string spriteName = string.Format("stars-{0}{1}{2}", (current.CompletedStars[0] ? 1 : 0) , (current.CompletedStars[1] ? 1 : 0), (current.CompletedStars[2] ? 1 : 0) );
			if (spriteName != "stars-000")
			{
				current.BoardItem.SpriteStar.SetSprite(spriteName);
				current.BoardItem.SpriteStar.gameObject.SetActive(true);
			}
			else
			{
				current.BoardItem.SpriteStar.gameObject.SetActive(false);
			}
		}
		else
		{
			// Blanks the time and hides the clock and star, so a reused pooled row shows nothing
			// left over from a completed board.
			current.BoardItem.TextBestTime.text = string.Empty;
			current.BoardItem.TextBestTime.maxChars = current.BoardItem.TextBestTime.text.Length;
			current.BoardItem.TextBestTime.Commit();
			
			current.BoardItem.SpriteClock.gameObject.SetActive(false);
			current.BoardItem.SpriteStar.gameObject.SetActive(false);
		}
		
		
		return current.BoardItem;
	}	
	
	/// <summary>
	/// Does nothing unless the current board has a row and is in the filtered list; otherwise it
	/// highlights that row and scrolls so it sits third from the top.
	/// </summary>
	public void MarkSelectedBoard()
	{
		if (CurrentBoardData != null && CurrentBoardData.BoardItem != null && ListCurrentBoardData.Contains(CurrentBoardData))
		{
			CurrentBoardData.BoardItem.SpriteBackground.color = ITEM_SELECTED;
			CurrentBoardData.BoardItem.SpriteBackground.gameObject.SetActive(true);
			
			LastScrollbarIndex = ListCurrentBoardData.IndexOf(CurrentBoardData);
			ExtensionTransform.SetY(ScrollableArea.contentContainer.transform, ITEM_HEIGHT * (LastScrollbarIndex <= 1 ? 0 : LastScrollbarIndex - 2));
			
			ScrollableArea.UpdateScrollbarPosition();
		}
	}
	
	public void SetCurrentBoard(string file)
	{
		// A result of -1 leaves the selection unchanged.
		int index = SceneMain.Instance.TheBoardGroupList.FindBoardData(file);
		if (index != -1)
			CurrentBoardData = SceneMain.Instance.TheBoardGroupList.ListAllBoardDataItems[index];
	}
	
	public void SelectNextBoard()
	{
		// -2 means no board to advance from; the tutorial gives -1, so the increment below picks
		// index 0.
		int index = -2;
		if (CurrentBoardData == SceneMain.Instance.TheBoardGroupList.TutorialBoardData)
		{
			index = -1;			
		}
		else if (CurrentBoardData != null)
		{
			index = SceneMain.Instance.TheBoardGroupList.FindBoardData(CurrentBoardData.BoardFile);
		}

		// With star sorting on, the current board is ignored: the whole list is sorted and the
		// index is set one before the board with fewest stars, so the increment lands on it.
		if (Globals.options.SortOnStars) {
			List<BoardData> list = new List<BoardData>(SceneMain.Instance.TheBoardGroupList.ListAllBoardDataItems);
			
			list.Sort(delegate(BoardData A, BoardData B) {
				int res = A.GetNumCompletedStars().CompareTo(B.GetNumCompletedStars());
				if (res != 0)
					return res;
				return A.BoardNumber.CompareTo(B.BoardNumber);
			});	
			
			index = SceneMain.Instance.TheBoardGroupList.ListAllBoardDataItems.IndexOf(list[0]);
			index--;
		}

		if (index != -2)
		{
			index++;
			// Wraps from the last board back to index 0.
			if (index >= SceneMain.Instance.TheBoardGroupList.ListAllBoardDataItems.Count)
				index = 0;

			SelectedBoard(SceneMain.Instance.TheBoardGroupList.ListAllBoardDataItems[index], true);
			// Stores the index in the full list, overwriting the filtered index that LoadBoard may
			// have just set.
			LastScrollbarIndex = index;
		}
	}

	public void SelectedGroup(BoardGroupItem bgi){
		// Resets the scroll and stores the group before Activate, so the next rebuild reads the
		// new group's range from the top.
		LastScrollbarIndex = 0;
		boardGroupItem = bgi;

		Activate (0.01f);
	}

	public void SelectedBoard(BoardData boardData, bool forceOpen = false)
	{
		// With no tileset loaded, the default tileset is loaded and the board is not opened; the
		// player must select again.
		if (SceneMain.Instance.TheTileset == null)
		{
			SceneMain.Instance.TheOptionsBehaviour.CurrentTilesetItem = null;
			Globals.options.Tileset = Globals.OPTION_DEFAULT_TILESET;
			SceneMain.Instance.LoadTileset(Globals.options.Tileset);
			return;
		}
		
		if (boardData.BoardFile == BoardGroupList.BOARD_UPSELL)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonUpgrade();
		}
		else if (SceneMain.Instance.TheBoard.BoardState == Board.BOARD_STATE.PLAYING && SceneMain.Instance.TheBoard.StartedTime)
		{
			// Kept for MessageBoxLoadBoardReply, which loads it on confirmation.
			MessageBoxBoardData = boardData;
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,  Globals.textManager.GetText("message load board", string.Empty), Globals.textManager.GetText("Yes", string.Empty),  Globals.textManager.GetText("No", string.Empty), string.Empty, MessageBoxLoadBoardReply);
		}
		else
		{
			LoadBoard(boardData);
		}
	}
	
	public void MessageBoxLoadBoardReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		// Any other reply leaves MessageBoxBoardData set until the next prompt replaces it.
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			if (MessageBoxBoardData != null)
				LoadBoard(MessageBoxBoardData);

			MessageBoxBoardData = null;
		}
	}
	
	void LoadBoard(BoardData boardData)
	{
		// IndexOf gives -1 when the board is not in the filtered list; MarkSelectedBoard then
		// changes the index only if the board is present.
		LastScrollbarIndex = ListCurrentBoardData.IndexOf(boardData);
		CurrentBoardData = boardData;
		MarkSelectedBoard();
		SceneMain.Instance.TheBoard.Show();
		SceneMain.Instance.TheBoard.CreateBoard(boardData.BoardFile, false);
		
		// Only while the panel is showing is it hidden and the game menu closed.
		if (this.PanelState == PANEL_STATE.SHOWING)
		{
			this.Hide(0.01f, true);
			SceneMain.Instance.TheGameMenuBehaviour.DeactivateActiveButton();
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
		}
		
		if (SceneMain.Instance.CurrentBarPanel != null && SceneMain.Instance.CurrentBarPanel.PanelState == PANEL_STATE.SHOWING)
		{
			SceneMain.Instance.CurrentBarPanel.Activate(-1);
		}
		
		SceneMain.Instance.TransformPanelRightStartup.gameObject.SetActive(false);
	}
	
	public void ButtonListAll()
	{
		// Each filter button resets the scroll so the new list opens at the top.
		LastScrollbarIndex = 0;
		ShowList(Board.LIST_TYPE.ALL);
	}
	
	public void ButtonListFinished()
	{
		LastScrollbarIndex = 0;
		ShowList(Board.LIST_TYPE.FINISHED);
	}
	
	public void ButtonListUnfinished()
	{
		LastScrollbarIndex = 0;
		ShowList(Board.LIST_TYPE.UNFINISHED);
	}
}
