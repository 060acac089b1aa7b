/*
 * Runs a scripted game session, dumps the menu's object tree into a text log, and checks that log
 * for the menu entries and an SDK market call with no error markers.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void GameStartsToTheMenuWithItsButtons()
    {
        // The script's steps are separated by newlines, so the dump runs after the wait step.
        var log = GameRun.Play("wait 1\ndump /UIRoot/BottomCanvas/MenuUI");
        foreach (var button in new[] { "EnterGameBtn [Button]", "SelectLevelBtn [Button]", "Settings", "NoAdsBtn [Button]", "RateUsBtn [Button]", "IAPBtn [Button]" })
            Assert.Contains(button, log);
        Assert.Contains("[SDK] showMarket", log);
        // These are plain substring checks, so any error or exception line anywhere in the log
        // fails the test.
        Assert.DoesNotContain("[Error]", log);
        Assert.DoesNotContain("[Exception]", log);
    }
}
