// Rules the saving rests on, without a scene: a board's saved number and the encrypted save in PlayerPrefs.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SaveRulesTests
{
    [Fact]
    public void BoardDataSavedNumberKeepsStarsAndTime()
    {
        BoardData data = new BoardData();
        data.CompletedStars[0] = true;
        data.CompletedStars[2] = true;
        data.CompletedTime = 95;
        int saved = data.GetSaveInt();

        BoardData loaded = new BoardData();
        loaded.SetSaveInt(saved);
        Assert.True(loaded.Completed);
        Assert.Equal(new[] { true, false, true }, loaded.CompletedStars);
        Assert.Equal(95, loaded.CompletedTime);
        Assert.Equal(2, loaded.GetNumCompletedStars());

        loaded.SetSaveInt(-1);
        Assert.False(loaded.Completed);
        Assert.Equal(-1, loaded.CompletedTime);
    }

    [Fact]
    public void EncryptedSaveGoesThroughPlayerPrefsAndBack()
    {
        TestData.FreshFolder();
        Engine.Reset();
        Globals.savegame = new Savegame();
        Globals.savegame.save.SetInt("s.b.standard-001", 100000042);
        Globals.savegame.save.SetString("s.o.lang", "Norsk");
        Globals.savegame.save.SetBool("s.s.state", true);
        Globals.savegame.SaveItems(false);
        string stored = PlayerPrefs.GetString(Savegame.SAVE_KEY);
        Assert.DoesNotContain("Norsk", stored);
        PlayerPrefs.Save();

        Engine.Reset();
        Savegame loaded = new Savegame();
        loaded.LoadItems(false);
        Assert.Equal(3, loaded.ListSaveItems.Count);
        Assert.Equal(100000042L, System.Convert.ToInt64(loaded.GetSavegameItem("s.b.standard-001", false).Value));
        Assert.Equal("Norsk", loaded.GetSavegameItem("s.o.lang", false).Value);
        Assert.Equal(true, loaded.GetSavegameItem("s.s.state", false).Value);
    }
}
