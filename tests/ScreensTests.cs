/*
 * Opens and closes each registered screen in a started game. It checks both UIManager's record and
 * whether the view object is active. OpenAndCloseEach prints one SCREEN line per open and per
 * close. The test then looks for each line, and for no error or exception, in the log GameRun.Play
 * returns.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Every registered screen opens from its view in a started game and closes again.
public class ScreensTests
{
    /// <summary>
    /// Screen names as UIManager knows them. TestUI is shown with two arguments, the rest with
    /// none.
    /// </summary>
    static readonly string[] screens = { "MenuUI", "LevelsUI", "GameUI", "GameOverUI", "HintUI", "HintMessageBoxUI",
        "SettingUI", "EvaluationUI", "TestUI", "AboutUsUI" };

    /// <summary>
    /// Looks for a direct child of that name on the bottom, middle and then top canvas.
    /// Transform.Find also finds inactive children, so activeInHierarchy decides the result.
    /// </summary>
    static bool Active(string name)
    {
        var ui = Singleton<UIManager>.Instance;
        var view = new[] { ui.BottomCanvas, ui.MiddleCanvas, ui.TopCanvas }.Select(c => c.Find(name)).FirstOrDefault(t => t != null);
        return view != null && view.gameObject.activeInHierarchy;
    }

    static void OpenAndCloseEach()
    {
        Host.Program.Start();
        GameRun.Type("wait 1");
        // GameOverUI shows the stars of the level before the current one.
        MonoSingleton<PlayerData>.Instance.PassLevel(1, 10);
        MonoSingleton<PlayerData>.Instance.NextLevel();
        var ui = Singleton<UIManager>.Instance;
        foreach (var name in screens)
        {
            // Closes first in case the start left the screen up, then waits 1.5 s for any close
            // tween to finish.
            ui.CloseGameUI(name);
            GameRun.Type("wait 1.5");
            if (name == "TestUI") ui.ShowGameUI(name, "a", "b");
            else ui.ShowGameUI(name);
            GameRun.Type("wait 0.5");
            Console.WriteLine("SCREEN " + name + " open " + (ui.IsTheUIShowing(name) && Active(name)));
            ui.CloseGameUI(name);
            GameRun.Type("wait 1.5");
            // Closed means neither tracked as showing nor active.
            Console.WriteLine("SCREEN " + name + " closed " + !(ui.IsTheUIShowing(name) || Active(name)));
        }
        Host.Program.Stop();
    }

    [Fact]
    public void EachScreenOpensFromItsViewAndCloses()
    {
        var log = GameRun.Play(OpenAndCloseEach);
        foreach (var name in screens)
        {
            Assert.Contains("SCREEN " + name + " open True", log);
            Assert.Contains("SCREEN " + name + " closed True", log);
        }
        Assert.DoesNotContain("[Error]", log);
        Assert.DoesNotContain("[Exception]", log);
    }
}
