/*
 * Drives single game parts inside a fresh game domain. Each part prints key=value lines through
 * Out, and each Fact then looks for those lines in the log. Most bodies start the host and let a
 * second of game time pass. They then act either by typing host commands (click, dump, key, wait)
 * or by calling the part directly, and they sample state after further waits. Frames steps the
 * engine itself instead. The sound test reuses a data folder across two runs, so the second run
 * reads what the first one saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The parts Sound, SettingUI, HintUI/HintMessageBoxUI, TestUI, UICommonAnim_Fade/UICommonAnimation,
// Logging and Camera shake: each through the started game, then the rules they rest on.
public class PartsTests
{
    /// <summary>
    /// Scene paths as the click and dump commands and On take them: the menu's bottom buttons, the
    /// setting screen, its sound toggle and the message box.
    /// </summary>
    const string MenuBtns = "/UIRoot/BottomCanvas/MenuUI/FadeObj/BottomObj";
    const string Setting = "/UIRoot/MiddleCanvas/SettingUI";
    const string SoundBtn = Setting + "/items/SettingItem_sound/btn_click_sound/bg";
    const string Box = "/UIRoot/TopCanvas/HintMessageBoxUI";

    static void Out(string key, object value) { Console.WriteLine(key + "=" + value); }
    /// <summary>
    /// Waits go through the host's wait command, the way a typed script advances game time.
    /// </summary>
    static void W(float seconds) { GameRun.Type("wait " + seconds); }
    /// <summary>
    /// Steps the engine directly in whole 1/60 s frames, so a frame count maps to time at 60 frames
    /// a second.
    /// </summary>
    static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.RunFrame(1f / 60); }
    /// <summary>
    /// True when GameObject.Find returns something for the path. Tests use it to see which screen,
    /// or which on/off child, is present.
    /// </summary>
    static bool On(string path) { return GameObject.Find(path) != null; }
    /// <summary>
    /// Strictly between 0 and 1, so a value that has reached either end does not count as fading.
    /// </summary>
    static bool Between01(float a) { return a > 0 && a < 1; }
    static UIManager UI { get { return Singleton<UIManager>.Instance; } }

    // Sources SoundManager has handed out (its pooled sources are inactive children).
    static int Busy()
    {
        var t = SoundManager.Instance.transform;
        // A source counts as busy from when it is handed out until the pool deactivates it again.
        return Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).gameObject.activeSelf);
    }

    static AudioSource Loop()
    {
        // Taken as the current music track. It is null when no looping source is active, so
        // callers use it only while a track is expected.
        return SoundManager.Instance.GetComponentsInChildren<AudioSource>().FirstOrDefault(s => s.gameObject.activeSelf && s.loop);
    }

    // ---- Sound: the two buttons, PlayerPrefs, a restart ----
    static void MuteByButtons()
    {
        Host.Program.Start();
        var music = MyAudioManager.Instance.audioSource;
        GameRun.Type("wait 1");
        Out("music before", music.isPlaying);
        // The menu's Settings button toggles mute; dump then prints the bottom buttons so the test
        // can assert the Sound_off sprite.
        GameRun.Type("click " + MenuBtns + "/Settings\ndump " + MenuBtns);
        // An effect played while muted must take no source: the expected line has busy 0 and the
        // music stopped.
        SoundManager.Instance.PlayerSound("over");
        Out("muted", SoundManager.Instance.IsMute() + " busy " + Busy() + " music " + music.isPlaying);
        UI.ShowGameUI("SettingUI");
        W(0.1f);
        // The setting screen must reflect the mute that the menu set, read from whether obj_on or
        // obj_off is present.
        Out("setting shows", On(SoundBtn + "/obj_on") ? "on" : On(SoundBtn + "/obj_off") ? "off" : "none");
        GameRun.Type("click " + SoundBtn);
        // Each click flips the toggle. The music and the music value saved in PlayerPrefs follow
        // it: 1 when on, 0 when off.
        Out("setting click", (On(SoundBtn + "/obj_on") ? "on" : "off") + " music " + music.isPlaying + " pref " + PlayerPrefs.GetFloat(SoundManager.LOCAL_KEY_MUSIC));
        GameRun.Type("click " + SoundBtn);
        Out("setting click", (On(SoundBtn + "/obj_on") ? "on" : "off") + " music " + music.isPlaying + " pref " + PlayerPrefs.GetFloat(SoundManager.LOCAL_KEY_MUSIC));
        Host.Program.Stop();
    }

    [Fact]
    public void Sound_MenuAndSettingButtonsMuteAndUnmuteAndTheStateIsReadBackAtTheNextStart()
    {
        // The second run reuses this folder, so the restart sees what the first run saved.
        var dir = GameRun.NewDataDir();
        var log = GameRun.Play(MuteByButtons, dir);
        Assert.Contains("music before=True", log);
        Assert.Contains("Settings sprite=Sound_off", log);
        Assert.Contains("muted=True busy 0 music False", log);
        Assert.Contains("setting shows=off", log);
        Assert.Contains("setting click=on music True pref 1", log);
        Assert.Contains("setting click=off music False pref 0", log);
        GameRun.AssertClean(log);

        // The restart only waits and dumps. It must come up muted by itself: the sprite is
        // Sound_off and MyAudioManager never logs a clip switch.
        var restart = GameRun.Play("wait 5\ndump " + MenuBtns, dir);
        Assert.Contains("Settings sprite=Sound_off", restart);
        Assert.DoesNotContain("swith to clip", restart);
        GameRun.AssertClean(restart);
    }

    // ---- Sound: the pool, one track per name, the last track resumed, MyAudioManager ----
    static void PoolAndMusic()
    {
        Host.Program.Start();
        W(1);
        var sm = SoundManager.Instance;
        sm.PlayerSound("copy");
        // A one-shot still holds its source at 0.5 s and has given it back by 1.3 s.
        W(0.5f); Out("one-shot 0.5 s", Busy());
        W(0.8f); Out("one-shot 1.3 s", Busy());
        // Requesting the same track twice still leaves one looping source, at volume 1.
        sm.PlayerBG("music"); sm.PlayerBG("music");
        W(0.1f); Out("tracks", Busy() + " " + Loop().clip.name + " " + Loop().volume);
        var src = Loop();
        sm.StopMusic("music");
        // StopMusic fades rather than cuts: at 0.05 s the volume is strictly between 0 and 1, and
        // by 0.15 s the source is back in the pool.
        W(0.05f); Out("fading out", Between01(src.volume));
        W(0.1f); Out("stopped", Busy());
        sm.PlayerBG("music");
        // While music is muted, a new track request takes no source, and MyAudioManager stops as
        // well.
        sm.SetMusicMute(true);
        sm.PlayerBG("copy");
        W(0.2f); Out("muted", Busy() + " " + MyAudioManager.Instance.audioSource.isPlaying);
        sm.SetMusicMute(false);
        // Unmuting starts the last requested track, copy rather than music. It fades in and
        // reaches volume 1 within another 0.1 s.
        W(0.05f); Out("fading in", Busy() + " " + Loop().clip.name + " " + Between01(Loop().volume));
        W(0.1f); Out("unmuted", Loop().volume + " " + MyAudioManager.Instance.audioSource.isPlaying);
        W(4);
        Host.Program.Stop();
    }

    [Fact]
    public void Sound_PoolTakesBackOneShotsAndFadedLoopsAndUnmutingResumesTheLastTrack()
    {
        var log = GameRun.Play(PoolAndMusic);
        Assert.Contains("one-shot 0.5 s=1", log);
        Assert.Contains("one-shot 1.3 s=0", log);
        Assert.Contains("tracks=1 music 1", log);
        Assert.Contains("fading out=True", log);
        Assert.Contains("stopped=0", log);
        Assert.Contains("muted=0 False", log);
        Assert.Contains("fading in=1 copy True", log);
        Assert.Contains("unmuted=1 True", log);
        // MyAudioManager: at the start, after unmuting, and once more when that clip has ended.
        Assert.True(log.Split(new[] { "swith to clip" }, StringSplitOptions.None).Length - 1 >= 2);
        GameRun.AssertClean(log);
    }

    // ---- Sound rules: one clip within minInterval, the pool growing by four, a reused source's pitch, the effects mute ----
    static void ThrottleAndGrowth()
    {
        Host.Program.Start();
        W(1);
        var sm = SoundManager.Instance;
        // The second call in the same frame and the one 0.05 s later are dropped as repeats within
        // minInterval. At 0.15 s after the first, a second copy does start.
        sm.PlayerSound("copy"); sm.PlayerSound("copy");
        Out("same frame", Busy());
        W(0.05f); sm.PlayerSound("copy"); Out("within 0.1 s", Busy());
        W(0.1f); sm.PlayerSound("copy"); Out("after 0.1 s", Busy());
        // With two copies and over playing, all three pooled sources are busy.
        sm.PlayerSound("over");
        Out("pool", sm.transform.childCount + " busy " + Busy());
        // A fourth sound grows the pool by four, to seven children, of which four are busy.
        sm.PlayerSound("broken");
        Out("grown", sm.transform.childCount + " busy " + Busy());
        W(2);
        // Over is played with a third argument of 0.5, and after the wait its source is back in
        // the pool. Music started afterwards must still report pitch 1.
        sm.PlayerSound("over", 1, 0.5f);
        W(2);
        sm.PlayerBG("music");
        W(0.1f); Out("music pitch", Loop().pitch);
        sm.StopMusic("music");
        W(0.2f);
        // SetSoundMute mutes effects only: IsMute still reports false, and the one active source,
        // this copy, plays at volume 0.
        sm.SetSoundMute(true);
        sm.PlayerSound("copy");
        Out("effects muted", sm.IsMute() + " " + string.Join(" ", sm.GetComponentsInChildren<AudioSource>().Where(s => s.gameObject.activeSelf).Select(s => s.volume)));
        Host.Program.Stop();
    }

    [Fact]
    public void SoundManager_DropsARepeatWithinMinIntervalGrowsThePoolAndKeepsPitchAndEffectsVolumeApart()
    {
        var log = GameRun.Play(ThrottleAndGrowth);
        Assert.Contains("same frame=1", log);
        Assert.Contains("within 0.1 s=1", log);
        Assert.Contains("after 0.1 s=2", log);
        Assert.Contains("pool=3 busy 3", log);
        Assert.Contains("grown=7 busy 4", log);
        Assert.Contains("music pitch=1", log);
        Assert.Contains("effects muted=False 0", log);
        GameRun.AssertClean(log);
    }

    // ---- SettingUI ----
    static void SettingButtons()
    {
        Host.Program.Start();
        W(1);
        UI.CloseGameUI("MenuUI");
        UI.ShowGameUI("SettingUI");
        // Rules, evaluation and no-ads are each expected just to log an [Error] line. GoHome then
        // leaves the screen.
        GameRun.Type("wait 0.1\nclick " + Setting + "/items/SettingItem_rules/btn_click_rules\nclick " + Setting + "/items/SettingItem_evaluation/btn_click\n"
            + "click " + Setting + "/items/SettingItem_noad/btn_click_noad\nclick " + Setting + "/GoHomeBtn");
        // After GoHome the setting screen is neither showing nor in the scene, the menu is back,
        // and GamePlayData has counted one return home.
        Out("after home", UI.IsTheUIShowing("SettingUI") + " " + On(Setting) + " menu " + On("/UIRoot/BottomCanvas/MenuUI") + " returns " + GamePlayData.Instance.GetBackToHomeTimes());
        Host.Program.Stop();
    }

    [Fact]
    public void SettingUI_ButtonsLogAndGoHomeClosesItShowsTheMenuAndCountsAReturnHome()
    {
        var log = GameRun.Play(SettingButtons);
        Assert.Contains("[Error] BtnEvnt_btn_click_rules", log);
        // With carriage returns removed, the trailing newline separates the plain btn_click line
        // from btn_click_rules and btn_click_noad, which share its prefix.
        Assert.Contains("[Error] BtnEvnt_btn_click\n", log.Replace("\r", ""));
        Assert.Contains("[Error] BtnEvnt_btn_click_noad", log);
        // Exactly three [Error] markers: one per logging button and none from anything else in the
        // run.
        Assert.Equal(3, log.Split(new[] { "[Error]" }, StringSplitOptions.None).Length - 1);
        Assert.Contains("after home=False False menu True returns 1", log);
        Assert.DoesNotContain("[Exception]", log);
    }

    // ---- HintUI through HintManager.ShowHint ----
    static void Toasts()
    {
        Host.Program.Start();
        W(1);
        var hints = Singleton<HintManager>.Instance;
        hints.ShowHint("Hello");
        var content = GameObject.Find("/UIRoot/TopCanvas/HintUI/BG/Content").transform;
        // The newest toast is the last child of Content. The test keeps this one item and follows
        // it through reuse.
        var item = content.GetChild(content.childCount - 1).GetComponent<HintItem>();
        // Text and background fade in together. The toast is still at full alpha at 1.55 s and is
        // deactivated by 2.35 s.
        W(0.05f); Out("fading in", item.Txt_info.text + " " + Between01(item.Txt_info.color.a) + " " + Between01(item.Img_BG.color.a));
        W(1.5f); Out("at 1.55 s", item.gameObject.activeSelf + " " + item.Txt_info.color.a);
        W(0.8f); Out("at 2.35 s", item.gameObject.activeSelf);
        // A hint with '#' splits into the main text, an icon sprite name and a second text.
        // Content still has two children and this item is active again, so the ended item was
        // reused.
        hints.ShowHint("Got#Sound_on#x5");
        W(0.2f); Out("icon toast", content.childCount + " " + item.gameObject.activeSelf + " " + item.Txt_info.text + " " + item.Img_ItemIcon.sprite.name + " " + item.Txt_info2.text);
        // A new hint while one is showing ends the current item at once and adds a third child for
        // the new one.
        hints.ShowHint("Plain");
        Out("ended by next", item.isEnd + " " + content.childCount);
        W(0.5f);
        // Once the earlier toasts have ended, a plain hint reuses this item and clears the icon
        // and second text left over from the icon toast.
        hints.ShowHint("Third");
        W(0.2f); Out("reused", content.childCount + " " + item.gameObject.activeSelf + " " + item.Txt_info.text + " icon " + item.Img_ItemIcon.gameObject.activeSelf + " '" + item.Txt_info2.text + "'");
        Host.Program.Stop();
    }

    [Fact]
    public void HintManager_ShowHint_FadesAToastInEndsItAfterTwoSecondsOrByTheNextAndReusesItsItem()
    {
        var log = GameRun.Play(Toasts);
        Assert.Contains("fading in=Hello True True", log);
        Assert.Contains("at 1.55 s=True 1", log);
        Assert.Contains("at 2.35 s=False", log);
        Assert.Contains("icon toast=2 True Got Sound_on x5", log);
        Assert.Contains("ended by next=True 3", log);
        Assert.Contains("reused=3 True Third icon False ''", log);
        GameRun.AssertClean(log);
    }

    // ---- HintMessageBoxUI through HintManager.ShowMessageBox ----
    static void Boxes()
    {
        Host.Program.Start();
        W(1);
        var cases = new[] { Tuple.Create(MessageBoxType.Yes, "Yes"), Tuple.Create(MessageBoxType.YesAndNo, "Cancel"), Tuple.Create(MessageBoxType.None, "Sure") };
        foreach (var c in cases)
        {
            // Every type gets the same numbers and two actions that print, so the effect of each
            // click appears as an ACTION line right after it.
            Singleton<HintManager>.Instance.ShowMessageBox(c.Item1, 8, 9, () => Console.WriteLine("ACTION sure"), () => Console.WriteLine("ACTION cancel"), 10, 1);
            W(0.1f);
            Func<string, string> text = p => GameObject.Find(Box + "/Root/" + p).GetComponent<Text>().text;
            // Checks which of the three buttons are present: Yes alone for MessageBoxType.Yes, and
            // Sure with Cancel for both YesAndNo and None.
            var shown = new[] { "Sure", "Cancel", "Yes" }.Where(b => On(Box + "/Root/" + b)).ToArray();
            Out(c.Item1 + " box", string.Join(",", shown) + " | " + text("TitleBG/Title") + " | " + text("Info") + " | "
                + string.Join(" ", shown.Select(b => text(b + "/" + b + "Txt"))));
            // The button clicked for each case must run its action and close the box. The box is
            // then neither showing in UIManager nor found in the scene.
            GameRun.Type("click " + Box + "/Root/" + c.Item2);
            Out(c.Item1 + " closed", !UI.IsTheUIShowing("HintMessageBoxUI") && !On(Box));
        }
        Host.Program.Stop();
    }

    [Fact]
    public void HintManager_ShowMessageBox_ShowsTheConstStringsAndItsButtonsRunTheirActionAndClose()
    {
        var log = GameRun.Play(Boxes).Replace("\r", "");
        const string texts = " | Congratulations | You have finished every level. More are on the way! | ";
        Assert.Contains("Yes box=Yes" + texts + "OK\n", log);
        Assert.Contains("YesAndNo box=Sure,Cancel" + texts + "OK No moves left. Try again!\n", log);
        Assert.Contains("None box=Sure,Cancel" + texts + "OK No moves left. Try again!\n", log);
        Assert.Contains("Yes\nACTION sure\nYes closed=True", log);
        Assert.Contains("Cancel\nACTION cancel\nYesAndNo closed=True", log);
        Assert.Contains("Sure\nACTION sure\nNone closed=True", log);
        GameRun.AssertClean(log);
    }

    // ---- TestUI ----
    static void TestScreen()
    {
        Host.Program.Start();
        W(1);
        UI.ShowGameUI("TestUI", "a", "b");
        // Click1 slides in: it is still above -95 at 0.5 s and settles at exactly -95 by 1.1 s.
        var click1 = GameObject.Find("/UIRoot/BottomCanvas/TestUI/Click1").transform;
        var title = GameObject.Find("/UIRoot/BottomCanvas/TestUI/Title").GetComponent<Text>();
        W(0.5f); Out("moving in", click1.localPosition.y > -95);
        W(0.6f); Out("moved in", click1.localPosition.y);
        // Each button's click must reach the title, which shows click1 and then click2.
        GameRun.Type("click /UIRoot/BottomCanvas/TestUI/Click1"); Out("title", title.text);
        GameRun.Type("click /UIRoot/BottomCanvas/TestUI/Click2"); Out("title", title.text);
        // The close callback waits for the slide-out. At 0.5 s Click1 is still active and the
        // callback has not run; it later reports y 102, and by 1.1 s Click1 is inactive.
        UI.CloseGameUI("TestUI", () => Out("close callback at", click1.localPosition.y));
        W(0.5f); Out("closing", click1.gameObject.activeInHierarchy);
        W(0.6f); Out("closed", click1.gameObject.activeInHierarchy);
        Host.Program.Stop();
    }

    [Fact]
    public void TestUI_ButtonsBroadcastToItsTitleAndTheCloseCallbackWaitsForTheMove()
    {
        var log = GameRun.Play(TestScreen).Replace("\r", "");
        Assert.Contains("[Log] TestUI OnShow a b", log);
        Assert.Contains("moving in=True", log);
        Assert.Contains("moved in=-95", log);
        Assert.Contains("title=click1", log);
        Assert.Contains("title=click2", log);
        Assert.Contains("closing=True\n", log);
        Assert.Contains("close callback at=102", log);
        Assert.Contains("closed=False", log);
        Assert.True(log.IndexOf("closing=True") < log.IndexOf("close callback at"));
        GameRun.AssertClean(log);
    }

    // ---- UICommonAnim_Fade and UICommonAnimation (no screen of the game derives from them) ----
    static void Fades()
    {
        Host.Program.Start();
        W(1);
        // Each animation is given a bare RectTransform object under TopCanvas through
        // InitializeUI, and the CanvasGroup read right after ShowUI must be at alpha 0.
        foreach (var ui in new UIBase[] { new UICommonAnim_Fade(), new UICommonAnimation() })
        {
            var name = ui.GetType().Name;
            var view = new GameObject(name, typeof(RectTransform));
            view.transform.SetParent(UI.TopCanvas, false);
            ui.InitializeUI(view.transform);
            ui.ShowUI();
            var group = view.GetComponent<CanvasGroup>();
            Out(name + " shown", group.alpha);
            W(0.25f); Out(name + " fading in", Between01(group.alpha));
            // Alpha goes from 0 through values strictly between 0 and 1 to 1 by 0.75 s. CloseUI
            // reverses this, and the callback runs at alpha 0, after the fading-out sample.
            W(0.5f); Out(name + " in", group.alpha);
            ui.CloseUI(() => Out(name + " closed at", group.alpha));
            W(0.2f); Out(name + " fading out", Between01(group.alpha));
            // This wait lets the close finish before the next class runs.
            W(0.5f);
        }
        // A show during the close fade completes the close first, then fades in again.
        var fade = new UICommonAnim_Fade();
        var v = new GameObject("again", typeof(RectTransform));
        fade.InitializeUI(v.transform);
        fade.ShowUI(); W(0.5f);
        fade.CloseUI(() => Out("reshown: close callback at", v.GetComponent<CanvasGroup>().alpha));
        // ShowUI arrives 0.1 s into the close fade. The close callback still runs, at alpha 0, and
        // the view then ends fully shown.
        W(0.1f); fade.ShowUI();
        W(0.5f); Out("reshown", v.GetComponent<CanvasGroup>().alpha);
        Host.Program.Stop();
    }

    [Fact]
    public void UICommonAnimations_FadeInOnShowAndCallBackOnceFadedOut()
    {
        var log = GameRun.Play(Fades).Replace("\r", "");
        foreach (var name in new[] { "UICommonAnim_Fade", "UICommonAnimation" })
        {
            Assert.Contains(name + " shown=0", log);
            Assert.Contains(name + " fading in=True", log);
            Assert.Contains(name + " in=1", log);
            Assert.Contains(name + " fading out=True\n", log);
            Assert.Contains(name + " closed at=0", log);
            Assert.True(log.IndexOf(name + " fading out=") < log.IndexOf(name + " closed at="));
        }
        Assert.Contains("reshown: close callback at=0", log);
        Assert.Contains("reshown=1", log);
        GameRun.AssertClean(log);
    }

    // ---- Logging: ScreenDebug, Escape, LogWriter ----
    static string LogFile()
    {
        // The day file is persistentDataPath/log/log_ followed by today's date as yyyyMMdd.
        return Path.Combine(Application.persistentDataPath, "log", "log_" + DateTime.Today.ToString("yyyyMMdd") + ".txt");
    }

    /// <summary>
    /// Polls up to 40 times at 50 ms, about 2 s, until the file exists and contains last. It
    /// returns the last text read, which may still be empty.
    /// </summary>
    static string ReadLog(string last)
    {
        string text = "";
        for (int i = 0; i < 40 && !text.Contains(last); i++)
        {
            System.Threading.Thread.Sleep(50);
            if (!File.Exists(LogFile())) continue;
            // FileShare.ReadWrite lets the file open even if another handle has it open for
            // writing.
            using (var fs = new FileStream(LogFile(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                text = new StreamReader(fs).ReadToEnd();
        }
        return text;
    }

    static void ShowScreen()
    {
        // Draws the GUI once. GUI.Labels then holds the labels drawn, one per line on screen.
        EngineHost.DrawGUI();
        Out("screen", GUI.Labels.Count + " " + string.Join("|", GUI.Labels.Select(l => l.TrimEnd('\n'))));
    }

    static void Logging()
    {
        Host.Program.Start();
        W(1);
        // Logged before MDebug is first used, this error must not reach the file, and no
        // ScreenDebug exists yet.
        Debug.LogError("before first use");
        Out("screen debug before", UnityEngine.Object.FindObjectOfType<ScreenDebug>() != null);
        MDebug.SetWriteLog(true);
        Debug.Log("a log"); Debug.LogWarning("a warning");
        // 25 errors overflow the screen, which keeps only the newest 21: error 4 to error 24.
        for (int i = 0; i < 25; i++) Debug.LogError("error " + i);
        ShowScreen();
        // Escape typed through the host hides the panel (0 labels). Holding Escape for one engine
        // frame and releasing it shows the 21 lines again.
        GameRun.Type("key Escape");
        ShowScreen();
        // Escape also asks the SDK to exit (Main); the player loop still runs to show the panel again.
        Input.SetKey(KeyCode.Escape, true); Frames(1); Input.SetKey(KeyCode.Escape, false); Frames(1);
        ShowScreen();
        // Newlines become slashes so the whole file sits on the one file= line. It must hold every
        // error tagged " [SYS_Error]: " and none of the info or warning lines.
        Out("file", ReadLog("error 24").Replace("\n", "/"));
        Host.Program.Stop();
    }

    [Fact]
    public void Logging_AfterMDebugErrorsGoToAScreenOf21LinesThatEscapeTogglesAndToTheDayFile()
    {
        var log = GameRun.Play(Logging);
        Assert.Contains("screen debug before=False", log);
        Assert.Contains("screen=21 error 4|error 5|", log);
        Assert.Contains("|error 24\n", log.Replace("\r", ""));
        Assert.Contains("screen=0 \n", log.Replace("\r", ""));
        Assert.Equal(2, log.Split(new[] { "screen=21 " }, StringSplitOptions.None).Length - 1);
        var file = log.Substring(log.IndexOf("file="));
        Assert.Contains(" [SYS_Error]: error 0/", file);
        Assert.Contains(" [SYS_Error]: error 24/", file);
        Assert.DoesNotContain("before first use", file);
        Assert.DoesNotContain("warning", file);
        Assert.DoesNotContain("a log", file);
        Assert.DoesNotContain("[Exception]", log);
    }

    // ---- MDebug's masks ----
    static void Masks()
    {
        Host.Program.Start();
        W(1);
        MDebug.SetWriteLog(true);
        // The screen and the file each filter by their own set of levels.
        MDebug.CurrentScreenLevels = LogLevel.Error | LogLevel.Warning;
        MDebug.CurrentWriteLevels = LogLevel.Error | LogLevel.Info;
        MDebug.Info("info line"); MDebug.Warning("warn line"); MDebug.Error("error line");
        MDebug.SetScreenDebug(false);
        // With the screen off, this error reaches the file but not the screen.
        MDebug.Error("hidden error");
        ShowScreen();
        var text = ReadLog("hidden error");
        // File lines are cut to their [SYS_ tag and sorted, so the order of writing does not
        // matter: error line, hidden error and info line, with no warning.
        Out("file", string.Join("|", text.Split('\n').Where(l => l.Contains("[SYS_")).Select(l => l.Substring(l.IndexOf("[SYS_"))).OrderBy(l => l)));
        Host.Program.Stop();
    }

    [Fact]
    public void MDebug_PassesEachLogThroughTheScreenAndWriteMasks()
    {
        var log = GameRun.Play(Masks);
        Assert.Contains("screen=2 warn line|error line\n", log.Replace("\r", ""));
        Assert.Contains("file=[SYS_Error]: error line|[SYS_Error]: hidden error|[SYS_Info]: info line\n", log.Replace("\r", ""));
    }

    // ---- Camera shake: a fold's end ----
    static void FoldShake()
    {
        Host.Program.Start();
        GameRun.Type("wait 1\nclick /UIRoot/BottomCanvas/MenuUI/FadeObj/MiddleObj/EnterGameBtn\nwait 2");
        int tag;
        // The first BoxCollider whose tag parses as an integer is taken as a block to drag.
        var block = UnityEngine.Object.FindObjectsOfType<BoxCollider>().First(c => int.TryParse(c.tag, out tag));
        var p = Camera.main.WorldToScreenPoint(block.transform.position);
        // Press on the block, move 300 pixels right at the same height, and release: a drag
        // expected to end in a fold.
        GameRun.Type(string.Format("down {0} {1}\nmove {2} {1}\nup", (int)p.x, (int)p.y, (int)p.x + 300));
        var shaker = UnityEngine.Object.FindObjectOfType<CustomShaker>();
        int frames = 0, moved = 0;
        // Over 90 frames, counts the frames with any shake instance and those where the camera is
        // displaced. Frames that land on a zero offset are why the moved range is looser.
        for (int i = 0; i < 90; i++)
        {
            Frames(1);
            if (shaker.ShakeInstances.Count > 0) frames++;
            if (shaker.transform.localPosition != Vector3.zero) moved++;
        }
        Out("shake frames", frames);
        Out("moved frames", moved);
        // Afterwards the shaker must hold no instances and be back at zero position and rotation.
        Out("at rest", shaker.ShakeInstances.Count + " " + (shaker.transform.localPosition == Vector3.zero) + " " + (shaker.transform.localEulerAngles == Vector3.zero));
        Host.Program.Stop();
    }

    [Fact]
    public void CameraShake_AFoldsEndShakesTheCameraForTheFadeOutThenRemovesIt()
    {
        var log = GameRun.Play(FoldShake);
        // Each count is cut from the log after its key, up to the end of that line.
        int frames = int.Parse(log.Split(new[] { "shake frames=" }, StringSplitOptions.None)[1].Split('\n')[0].Trim());
        int moved = int.Parse(log.Split(new[] { "moved frames=" }, StringSplitOptions.None)[1].Split('\n')[0].Trim());
        Assert.InRange(frames, 29, 33);   // fade-out of 0.5 s at 60 frames a second
        Assert.InRange(moved, 20, 33);
        Assert.Contains("at rest=0 True True", log);
        GameRun.AssertClean(log);
    }

    // ---- ShakeInstance: fade in, sustain, fade out ----
    static readonly FieldInfo Factor = typeof(ShakeInstance).GetField("fadeFactor", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>
    /// Each step advances one engine frame, updates the shake by hand and reads the private
    /// fadeFactor. It records the frame of the highest factor and the first frame the state is
    /// deactive; end stays -1 if that never happens within maxFrames.
    /// </summary>
    static void Curve(string name, ShakeInstance shake, int maxFrames)
    {
        int peak = -1, end = -1;
        float max = 0;
        for (int i = 1; i <= maxFrames && end < 0; i++)
        {
            Frames(1);
            shake.Update();
            float f = (float)Factor.GetValue(shake);
            if (f > max) { max = f; peak = i; }
            if (shake.CurrentState == ShakeState.deactive) end = i;
        }
        // max is true when the highest factor lies in [0.99, 1.04), that is, at full strength.
        Out(name, "peak " + peak + " max " + (max >= 0.99f && max < 1.04f) + " end " + end);
    }

    /// <summary>
    /// This body steps the engine without starting the host.
    /// </summary>
    static void ShakeCurves()
    {
        // With a 0.5 s fade-in the peak lands near frame 30, and the 0.25 s fade-out ends the
        // shake about 15 frames later.
        Curve("in 0.5 out 0.25", new ShakeInstance(1, 1, 0.5f, 0.25f), 200);
        // With no fade-in the factor is already below 0.99 at the first read, and the shake ends
        // near frame 15.
        Curve("in 0 out 0.25", new ShakeInstance(1, 1, 0, 0.25f), 200);
        // With no fade-out the shake holds at full strength and never deactivates within 200
        // frames.
        Curve("in 0.5 out 0", new ShakeInstance(1, 1, 0.5f, 0), 200);
        // With neither fade, the first Update returns a zero offset and leaves the state deactive.
        var flat = new ShakeInstance(1, 1, 0, 0);
        Frames(1);
        var offset = flat.Update();
        Out("in 0 out 0", (offset.x == 0 && offset.y == 0 && offset.z == 0) + " " + flat.CurrentState);
    }

    [Fact]
    public void ShakeInstance_FadesInSustainsWithoutAFadeOutAndElseFadesOut()
    {
        var log = GameRun.Play(ShakeCurves);
        Assert.Matches(@"in 0\.5 out 0\.25=peak 3[01] max True end 4[5-7]", log);
        Assert.Matches(@"in 0 out 0\.25=peak 1 max False end 1[56]", log);
        Assert.Matches(@"in 0\.5 out 0=peak 3[01] max True end -1", log);
        Assert.Contains("in 0 out 0=True deactive", log);
    }
}
