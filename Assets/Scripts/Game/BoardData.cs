/*
 * Stores one board's progress, its three star flags and best time, as one integer under a key
 * built from the board file path with slashes changed to dashes. Load decodes that integer with
 * SetSaveInt, and a value of -1 (the read default) marks the board unplayed.
 */
using System;
using UnityEngine;

public class BoardData
{
	public string BoardFile = string.Empty; // This is the location on disk, such as: standard/001
	public int BoardNumber = -1; // This is the sort order Number, such as 1 through 50 for standard.
	public BoardItem BoardItem;
	public BoardGroupItem BoardGroupItem;
	public bool Completed;
	public bool[] CompletedStars = new bool[3];
	public int CompletedTime = -1;
	public bool IsDailyExclusive;
	public bool IsNew;

    public BoardData()
    {
	}

	public void Load(bool checkIcloud)
	{
		string actualFile = BoardFile.Replace("/", "-");
		int theValue = Globals.savegame.save.GetInt("s.b."+actualFile, -1, checkIcloud);
		SetSaveInt(theValue);
	}
	public void Save()
	{
		// Unfinished boards are not written, so any record already stored for them is left in
		// place.
		if (Completed)
		{
			string actualFile = BoardFile.Replace("/", "-");
			Globals.savegame.save.SetInt("s.b."+actualFile, GetSaveInt());
		}
	}

	public void ClearSave()
	{
		string actualFile = BoardFile.Replace("/", "-");
        Globals.savegame.save.DeleteKey("s.b." + actualFile);
	}

	public void ClearBoard()
	{
		CompletedTime = -1;
		CompletedStars[2] = false;
		CompletedStars[1] = false;
		CompletedStars[0] = false;
		Completed = false;
	}

	public int GetSaveInt()
	{
		// Stars fill the top three of nine decimal digits and the time fills the lower six. For
		// example, stars[2]=true, stars[1]=false, stars[0]=true and time 345 give 100000000 +
		// 1000000 + 345 = 101000345.
		return (CompletedStars[2] ? 1 : 0) * 100000000 + (CompletedStars[1] ? 1 : 0) * 10000000 + (CompletedStars[0] ? 1 : 0) * 1000000 + CompletedTime * 1;
	}

	public void SetSaveInt(int theValue)
	{
		if (theValue == -1)
		{
			ClearBoard();
			return;
		}

		// Padding to nine digits lets short values decode. 345 becomes 000000345, which means no
		// stars and time 345, while 101000345 gives star digits 1,0,1 and time 345.
		string tV = theValue.ToString().PadLeft(9, '0');
		try
		{
			CompletedTime = int.Parse(tV.Substring(3));
			CompletedStars[2] = (int.Parse(tV[0].ToString()) == 1);
			CompletedStars[1] = (int.Parse(tV[1].ToString()) == 1);
			CompletedStars[0] = (int.Parse(tV[2].ToString()) == 1);
			Completed = true;
		}
		catch (Exception)
		{

		}
	}

	public int GetNumCompletedStars()
	{
		int r = 0;
		if (CompletedStars[0])
			r++;
		if (CompletedStars[1])
			r++;
		if (CompletedStars[2])
			r++;
		return r;
	}
}
