/*
 * Builds the ordered list of reachable boards, loads and saves their progress, and shows them as a
 * scrolling panel. The panel has a daily row on top, rows of up to 100 boards each, and an
 * optional upsell row last. Load runs Setup once (again after ForceSetup). Setup creates the
 * tutorial, daily and upsell records, appends board ranges chosen by option flags, moves ranges
 * named in the SortBoards option to the end, and numbers boards by position. ShowList rebuilds the
 * group rows from pooled prefabs and links each BoardData to its row.
 */
using System;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class BoardGroupList : NorvitiaPanel
{
	public const string BOARD_UPSELL = "upsell";
	public const string PATH_DAILY = "daily/daily-";
	public const int NUM_DAILY = 120;

	public const int NUM_RATE = 25;
	public const int NUM_STANDARD = 50;
	public const int NUM_NEW_FREE = 400;
	public const int NUM_NEW = 850;
	public const int NUM_PREMIUM_FREE = 50;
	public const int NUM_PREMIUM = 200;
	public const int NUM_PREMIUM2 = 200;
	public const int NUM_PREMIUM3 = 200;


	/// <summary>
	/// Sets the boards per group row, and is also the 100 in GetGroupPercentage, so changing it
	/// changes both the grouping and the percentage scale.
	/// </summary>
	public const int NUM_GROUP_ITEMS = 100;
	public const float ITEM_HEIGHT = 50.0f;
	public const float LIST_OFFSET = 40.0f;

	public tk2dSlicedSprite SpriteBackground;

	public tk2dUIScrollbar Scrollbar;
	public Transform PrefabBoardItem;
	public Transform PrefabBoardGroupItem;
	public Transform TransformListParent;
	public tk2dUIScrollableArea ScrollableArea;
	public BoxCollider ColliderScrollableArea;
	
	public List<BoardData> ListAllBoardDataItems = new List<BoardData>();

	public BoardData TutorialBoardData;
	public BoardData DailyBoardData;
	public BoardData UpsellBoardData;

	public static Color ITEM_UNSELECTED_1 = new Color(1, 1, 1, 0.1f);
	public static Color ITEM_UNSELECTED_2 = new Color(1, 1, 1, 0);

	private BoardItem DailyBoardItem;
	private BoardItem UpsellBoardItem;

	private List<Transform> ListSpawnedItems = new List<Transform>();

	/// <summary>
	/// Keeps the daily and upsell BoardItem objects spawned only once; later ShowList calls reuse
	/// them.
	/// </summary>
	private bool hasCreatedBoardItems;

	public bool hasRunSetup;

	public int rateBoardNum = -1;
	public int pack1BoardNum = -1;
	public int pack2BoardNum = -1;
	public int pack3BoardNum = -1;

    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelRightBoardsGroups;
    }

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}
	
	private void CreateBoardItems()
	{
		if (!hasCreatedBoardItems)
		{
			SpawnPool pool = PoolManager.Pools["PoolMain"];
			Transform boardItemTransform = pool.Spawn(PrefabBoardItem);
			DailyBoardItem = boardItemTransform.GetComponent<BoardItem>();
			DailyBoardItem.trans.gameObject.SetActive(false);
			DailyBoardItem.trans.parent = TransformListParent;

			boardItemTransform = pool.Spawn(PrefabBoardItem);
			UpsellBoardItem = boardItemTransform.GetComponent<BoardItem>();
			UpsellBoardItem.trans.gameObject.SetActive(false);
			UpsellBoardItem.trans.parent = TransformListParent;
			hasCreatedBoardItems = true;
		}
	}

	public void ForceSetup()
	{
		hasRunSetup = false;
		// Clearing the flag makes Load rerun Setup, so the list is rebuilt from the current option
		// flags before progress is read.
		Load(false);
	}

	public void Load(bool checkIcloud)
	{
		if (!hasRunSetup)
		{
			Setup();
		}
		for (int i = 0; i < ListAllBoardDataItems.Count; i++)
		{
			BoardData theData = ListAllBoardDataItems[i];
			theData.Load(checkIcloud);
		}
	}

	public void Save()
	{
		for (int i = 0; i < ListAllBoardDataItems.Count; i++)
		{
			BoardData theData = ListAllBoardDataItems[i];
			theData.Save();
		}
		// The daily board is outside the main list, so it is saved on its own; the tutorial and
		// upsell records are not saved here.
		if (DailyBoardData != null)
		{
			DailyBoardData.Save();
		}
	}

	public void ClearBoards()
	{
		for (int i = 0; i < ListAllBoardDataItems.Count; i++)
		{
			BoardData theData = ListAllBoardDataItems[i];
			if (theData != null)
			{
				theData.ClearBoard();
				theData.ClearSave();
			}
		}

		if (DailyBoardData != null)
		{
			DailyBoardData.ClearBoard();
			DailyBoardData.ClearSave();
		}

	}

	public int GetTodaysDailyBoard(int offset)
	{
		// Counts whole days since a fixed start, adds offset and one, and wraps to 0..119. Callers
		// add one more for the 1-based file number, so a result of 4 selects daily/daily-005.
		return ((int)(DateTime.Now - new DateTime(2014, 1, 1)).TotalDays + offset + 1) % NUM_DAILY;
	}

	public int GetBoardPack1Num()
	{
		if (Globals.HasLimitedStandardBoards())
		{
			return 650;
		}
		return NUM_PREMIUM;
	}
	
	public int GetBoardPack2Num()
	{
		return NUM_PREMIUM2;
	}
	
	public int GetBoardPack3Num()
	{
		return NUM_PREMIUM3;
	}

	private void Setup()
	{
		CreateBoardItems();

		int dailyBoard = GetTodaysDailyBoard(0);

		TutorialBoardData = new BoardData();
		TutorialBoardData.BoardItem = null;
		TutorialBoardData.BoardFile = "standard/tutorial";

		UpsellBoardData = new BoardData();
		UpsellBoardData.BoardItem = null;
		UpsellBoardData.BoardFile = BOARD_UPSELL;
		
		DailyBoardData = new BoardData();
		DailyBoardData.BoardItem = null;
		DailyBoardData.BoardFile = PATH_DAILY + (dailyBoard + 1).ToString().PadLeft(3, '0');
		// Always keep the same daily exclusive indicator
		DailyBoardData.IsDailyExclusive = true;
		DailyBoardData.Load(false);
		// The daily progress is loaded first. If the stored LastDailyDay differs from today, it is
		// wiped from storage and memory so the new day's board starts unplayed, and then today is
		// recorded.
		if (Globals.options.LastDailyDay != Globals.GetTodaysDateAsInt())
		{
			// Clear out the daily board, it's a new day!
			string actualFile = DailyBoardData.BoardFile.Replace("/", "-");
            NorvitiaSave tempSave = new NorvitiaSave();
            tempSave.DeleteKey("s.b." + actualFile);
            DailyBoardData.ClearBoard();
		}
		Globals.options.LastDailyDay = Globals.GetTodaysDateAsInt();
		
		// Clearing first stops repeated Setup calls from duplicating boards.
		ListAllBoardDataItems.Clear();

		// Ranges are appended in this order, which becomes the default order. Each range is
		// half-open and 1-based in file names: (0, 50) gives 001 to 050, and the paid premium
		// range (50, 250) gives 051 to 250.
		AddBoardData("standard/", 0, NUM_STANDARD, false);
		AddBoardData("premium/premium-", 0, NUM_PREMIUM_FREE, false);

		if (Globals.options.DidRate)
			AddBoardData("rate/rate-", 0, NUM_RATE, true);

		if (Globals.options.KulKar)
		{
			AddBoardData("premium/premium-", NUM_PREMIUM_FREE, NUM_PREMIUM_FREE + NUM_PREMIUM, true);
		}
		if (Globals.options.KulKar2)
		{
			AddBoardData("premium2/premium2-", 0, NUM_PREMIUM2, true);
		}
		if (Globals.options.KulKar3)
		{
			AddBoardData("premium3/premium3-", 0, NUM_PREMIUM3, true);
		}
		AddBoardData("new/new-", 0, NUM_NEW_FREE, true);
		// New boards past NUM_NEW_FREE are added unless standard boards are limited; in that case
		// they need the KulKar flag.
		if (!Globals.HasLimitedStandardBoards() || Globals.options.KulKar)
		{
			AddBoardData("new/new-", NUM_NEW_FREE, NUM_NEW, true);
		}

		// Each range entry is appended only if its start, such as new-501, is absent, so a saved
		// order is kept and only missing ranges are added.
		if (!Globals.options.SortBoards.Contains("new-501"))
		{
			Globals.options.SortBoards += "new-501-550,";
		}
		if (!Globals.options.SortBoards.Contains("new-551"))
		{
			Globals.options.SortBoards += "new-551-600,";
		}
		if (!Globals.options.SortBoards.Contains("new-601"))
		{
			Globals.options.SortBoards += "new-601-625,";
		}
		if (!Globals.options.SortBoards.Contains("new-626"))
		{
			Globals.options.SortBoards += "new-626-650,";
		}
		if (!Globals.options.SortBoards.Contains("new-651"))
		{
			Globals.options.SortBoards += "new-651-675,";
		}
		if (!Globals.options.SortBoards.Contains("new-676"))
		{
			Globals.options.SortBoards += "new-676-700,";
		}
		if (!Globals.options.SortBoards.Contains("new-701"))
		{
			Globals.options.SortBoards += "new-701-725,";
		}
		if (!Globals.options.SortBoards.Contains("new-726"))
		{
			Globals.options.SortBoards += "new-726-750,";
		}
		if (!Globals.options.SortBoards.Contains("new-751"))
		{
			Globals.options.SortBoards += "new-751-775,";
		}
		if (!Globals.options.SortBoards.Contains("new-776"))
		{
			Globals.options.SortBoards += "new-776-800,";
		}
		if (!Globals.options.SortBoards.Contains("new-801"))
		{
			Globals.options.SortBoards += "new-801-825,";
		}
		if (!Globals.options.SortBoards.Contains("new-826"))
		{
			Globals.options.SortBoards += "new-826-850,";
		}
		if (!Globals.options.SortBoards.Contains("new-851"))
		{
			Globals.options.SortBoards += "new-851-875,";
		}
		if (!Globals.options.SortBoards.Contains("new-876"))
		{
			Globals.options.SortBoards += "new-876-900,";
		}
		if (!Globals.options.SortBoards.Contains("new-901"))
		{
			Globals.options.SortBoards += "new-901-925,";
		}
		if (!Globals.options.SortBoards.Contains("new-926"))
		{
			Globals.options.SortBoards += "new-926-950,";
		}

		if (!string.IsNullOrEmpty(Globals.options.SortBoards))
		{
			// Entries are comma-separated folder-start-end triples: new-501-550 splits into three
			// parts. A line with another part count, or a number that parses to -1, is skipped.
			string[] lines = Globals.options.SortBoards.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);
			if (lines != null)
			{
				foreach (var line in lines)
				{
					if (string.IsNullOrEmpty(line))
						continue;

					string[] partsLine = line.Split(new string[] {"-"}, StringSplitOptions.RemoveEmptyEntries);
					if (partsLine != null && partsLine.GetUpperBound(0) == 2)
					{
						string partsLineFolder = partsLine[0];
						int partsLineStart = Globals.TryParseInt(partsLine[1], -1);
						int partsLineEnd = Globals.TryParseInt(partsLine[2], -1);
						if (partsLineStart != -1 && partsLineEnd != -1)
						{
							// Reposition the boards to end of list
							for (int i = partsLineStart; i <= partsLineEnd; i++)
							{
								// Builds names like new/new-501. Each found board is removed and
								// re-added at the end, so listed ranges end up last, in listed
								// order and ascending within each range. Boards that were never
								// added are skipped.
								int foundIndex = FindBoardData(string.Format("{0}/{0}-{1:D3}", partsLineFolder, i));
								if (foundIndex != -1)
								{
									BoardData foundBoardData = ListAllBoardDataItems[foundIndex];
									ListAllBoardDataItems.RemoveAt(foundIndex);
									ListAllBoardDataItems.Add(foundBoardData);
								}
							}
						}
					}
				}
			}
		}

		// This sets the board number based on the final result, and locations :)
		for (int i = 0; i < ListAllBoardDataItems.Count; i++)
		{
			BoardData theData = ListAllBoardDataItems[i];
			if (theData != null)
			{
				// Numbers are reassigned here because AddBoardData numbered boards by insertion
				// order, before the reordering.
				theData.BoardNumber = i + 1;
			}
		}

		// These hold 0-based list indexes of the first board in each paid range, or -1 when that
		// range was not added.
		rateBoardNum = FindBoardData("rate/rate-001");
		pack1BoardNum = FindBoardData("premium/premium-051");
		pack2BoardNum = FindBoardData("premium2/premium2-001");
		pack3BoardNum = FindBoardData("premium3/premium3-001");

		ShowList();
	}

	private void AddBoardData(string path, int startNum, int endNum, bool isNew)
	{
		for (int i = startNum; i < endNum; i++)
		{
			BoardData newData = new BoardData();
			// This number is provisional; Setup overwrites it after reordering.
			newData.BoardFile = path + (i + 1).ToString().PadLeft(3, '0');
			newData.BoardNumber = ListAllBoardDataItems.Count + 1;
			newData.IsNew = isNew;
			ListAllBoardDataItems.Add(newData);
		}
	}

	public void DespawnItems()
	{
		SpawnPool pool = PoolManager.Pools["PoolMain"];
		for (int i = 0; i < ListSpawnedItems.Count; i++)
		{
			pool.Despawn(ListSpawnedItems[i]);
		}
		ListSpawnedItems.Clear();
	}

	public void ShowList()
	{
		int counter = 0;
		float yPosition = 0;

		// Only group rows are in ListSpawnedItems; the daily and upsell items are not added to it
		// here and are reused instead.
		DespawnItems();

		// Daily Board
		CreateSpecialItem(true, false, 0, yPosition);
		yPosition -= ITEM_HEIGHT;
		counter++;

		// i is the 1-based first board of each group. With 250 boards the rows are 1-100, 101-200
		// and 201-250, since endNum is clamped to the count.
		for (int i = 1, j = ListAllBoardDataItems.Count; i < j; i += NUM_GROUP_ITEMS)
		{
			int endNum = i + NUM_GROUP_ITEMS - 1;
			if (endNum > j)
				endNum = j;

			BoardGroupItem theGroup = CreateItem(i, endNum, counter, yPosition);
			yPosition -= ITEM_HEIGHT;
			counter++;

			// z walks 0-based indexes, so group 101-200 links entries 100 to 199.
			for (int z = i - 1; z < endNum; z++)
			{
				ListAllBoardDataItems[z].BoardGroupItem = theGroup;
			}

			if (i == 1)
			{
				SceneMain.Instance.TheBoardList.boardGroupItem = theGroup;
			}
		}

		// Upsell Board
		if (SceneMain.Instance.TheUpgradeBehaviour.IkkeKjoptAllePakker())
		{
			CreateSpecialItem(false, true, counter, yPosition);
			yPosition -= ITEM_HEIGHT;
			counter++;
		}
		else if (UpsellBoardItem != null)
		{
			UpsellBoardItem.trans.gameObject.SetActive(false);
		}

		// The length counts every row added, daily and upsell included, plus a fixed margin. The
		// wheel step is 25 units expressed as a fraction of it.
		ScrollableArea.ContentLength = (ITEM_HEIGHT * counter) + 47.0f;
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - LIST_OFFSET;
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 25.0f / ScrollableArea.ContentLength;

		if (SceneMain.Instance.TheBoardList.CurrentBoardData != null && SceneMain.Instance.TheBoardList.CurrentBoardData.BoardGroupItem != null)
		{
			SceneMain.Instance.TheBoardList.CurrentBoardData.BoardGroupItem.SpriteBackground.color = BoardList.ITEM_SELECTED;
			SceneMain.Instance.TheBoardList.CurrentBoardData.BoardGroupItem.SpriteBackground.gameObject.SetActive(true);
			if (Scrollbar != null && Scrollbar.gameObject.activeInHierarchy)
			{
				// Update the scroll position so the board they were last on is in view
				int currIndex = ListSpawnedItems.IndexOf(SceneMain.Instance.TheBoardList.CurrentBoardData.BoardGroupItem.trans);
				ScrollableArea.contentContainer.transform.SetY(ITEM_HEIGHT * (currIndex <= 1 ? 0 : (currIndex - 1)));
				ScrollableArea.UpdateScrollbarPosition();
			}
		}

		hasRunSetup = true;
	}

	public void CreateSpecialItem(bool isDaily, bool isUpsell, int counter, float y)
	{
		if (isDaily)
		{
			int dailyBoard = GetTodaysDailyBoard(0);
			// If the day changed while the list stayed loaded, the daily file switches to the new
			// board and its in-memory progress is cleared.
			string previousBoardFile = DailyBoardData.BoardFile;
			DailyBoardData.BoardFile = PATH_DAILY + (dailyBoard + 1).ToString().PadLeft(3, '0');
			if (string.IsNullOrEmpty(previousBoardFile) == false && DailyBoardData.BoardFile != previousBoardFile)
			{
				DailyBoardData.ClearBoard();
			}
			DailyBoardItem = SceneMain.Instance.TheBoardList.CreateItem(DailyBoardData, counter, y, false, true, TransformListParent, DailyBoardItem);
		}
		else if (isUpsell)
		{
			UpsellBoardItem = SceneMain.Instance.TheBoardList.CreateItem(UpsellBoardData, counter, y, false, false, TransformListParent, UpsellBoardItem);
			UpsellBoardItem.SpriteBoard.SetSprite(SceneMain.Instance.SpriteCollectionMain, "info");
		}
    }

	public BoardGroupItem CreateItem(int fromBoard, int toBoard, int counter, float y)
	{
		SpawnPool pool = PoolManager.Pools["PoolMain"];
		Transform p = pool.Spawn(PrefabBoardGroupItem);
		
		p.parent = TransformListParent;
		p.name = "Item-" + counter.ToString().PadLeft(3, '0');
		p.localPosition = new Vector3(0, y, 0);
		
		BoardGroupItem item = p.GetComponent<BoardGroupItem>();

		ListSpawnedItems.Add(item.trans);
		
		item.FromBoard = fromBoard;
		item.ToBoard = toBoard;
		// Even counters show a faint background and odd ones hide it, giving stripes. Counter 0 is
		// the daily row, so the first group row (counter 1) is plain.
		item.SpriteBackground.color = counter % 2 == 0 ? ITEM_UNSELECTED_1 : ITEM_UNSELECTED_2;
		item.SpriteBackground.gameObject.SetActive(counter % 2 == 0);
		
		item.LabelDescription.text = string.Format("{0} {1}-{2}", Globals.textManager.GetText("boards", string.Empty), fromBoard, toBoard);
		// maxChars is matched to the text length so the mesh fits exactly this label.
		item.LabelDescription.maxChars = item.LabelDescription.text.Length;
		item.LabelDescription.Commit();

        int per = GetGroupPercentage(fromBoard, toBoard);
		string progressText = string.Empty;
		// No stars shows nothing, a full 100 gets a fixed markup prefix, and anything else shows
		// the plain percentage.
		if (per == 0)
		{
			progressText = string.Empty;
		}
		else if (per == BoardGroupList.NUM_GROUP_ITEMS)
		{
			progressText = "^cFF0F" + per.ToString() + "%";
		}
		else
		{
			progressText = per.ToString() + "%";
		}
		item.LabelProgress.text = progressText;
		item.LabelProgress.maxChars = item.LabelProgress.text.Length;
		item.LabelProgress.Commit();

		return item;
	}

	public override void OnShow()
	{
        tk2dUIScrollableArea.ActiveSwipeList = null;
		ShowList();
	}

	public int CountNumAllStarsCompletedBoards()
	{
		int numAll3StarComplete = 0;
		for (int i = 0; i < ListAllBoardDataItems.Count; i++)
		{
			BoardData theData = ListAllBoardDataItems[i];
			if (theData.CompletedStars[0] && theData.CompletedStars[1] && theData.CompletedStars[2])
			{
				numAll3StarComplete++;
			}
		}
		return numAll3StarComplete;
	}

	public int GetGroupPercentage(int fromBoard, int toBoard)
	{
		int numStars = 0;
		int per = 0;

		for (int i = fromBoard - 1; i < toBoard; i++)
		{
			BoardData theData = ListAllBoardDataItems[i];
			if (theData != null)
			{
				if (theData.CompletedStars[0])
					numStars++;
				if (theData.CompletedStars[1])
					numStars++;
				if (theData.CompletedStars[2])
					numStars++;
			}
		}
		// The result is the integer percent of possible stars, three per board. For group 1-100, 5
		// stars gives 500/300 = 1, and 2 stars gives 0, which is raised to 1 so any progress
		// shows.
		per = (numStars * NUM_GROUP_ITEMS) / ((toBoard - fromBoard + 1) * 3);
		if (numStars != 0 && per == 0)
		{
			per = 1;
		}
		return per;
	}

	public int FindBoardData(string file)
	{
		for (int i = 0; i < ListAllBoardDataItems.Count; i++)
		{
			BoardData theData = ListAllBoardDataItems[i];
			// Matches the exact file name and returns the first 0-based index, or -1 when no board
			// matches.
			if (theData.BoardFile == file)
				return i;
		}
		return -1;
	}
}
