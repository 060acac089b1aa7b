/// <summary>
/// Maps a UI name to a new instance of the matching UIBase controller, and returns null for names
/// not listed. UIManager caches the result per name, so each call made here yields a fresh
/// controller.
/// </summary>
public class UIManager_GetUIClass
{
    public UIBase GetUIClass(string name)
    {
        UIBase gameUI = null;

        switch (name)
        {
            case "TestUI": gameUI = new TestUI(); break;
            case "HintUI": gameUI = new HintUI(); break;
            case "HintMessageBoxUI": gameUI = new HintMessageBoxUI(); break;
            case "MenuUI": gameUI = new MenuUI(); break;
            case "LevelsUI": gameUI = new LevelsUI(); break;
            case "GameUI": gameUI = new GameUI(); break;
            case "GameOverUI": gameUI = new GameOverUI(); break;
            case "SettingUI": gameUI = new SettingUI(); break;
            case "EvaluationUI": gameUI = new EvaluationUI(); break;
            case "AboutUsUI": gameUI = new AboutUsUI(); break;
            default: break;
        }


        return gameUI;
    }
}
