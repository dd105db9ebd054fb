// Rules the saving rests on, without a scene: a board's saved number.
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
        // Board 2 keeps no Completed flag of its own; the round trip must still yield Completed
        // from the number alone.
        int saved = data.GetSaveInt();

        BoardData loaded = new BoardData();
        loaded.SetSaveInt(saved);
        Assert.True(loaded.Completed);
        Assert.Equal(new[] { true, false, true }, loaded.CompletedStars);
        Assert.Equal(95, loaded.CompletedTime);
        Assert.Equal(2, loaded.GetNumCompletedStars());

        // -1 reads back as a board that is not completed, with a time of -1.
        loaded.SetSaveInt(-1);
        Assert.False(loaded.Completed);
        Assert.Equal(-1, loaded.CompletedTime);
    }
}
