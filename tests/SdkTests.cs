/*
 * Drives a started game through GameRun.Play, typing clicks, waits and dumps into it. It checks
 * the SDK calls, analytics events and UI in the returned log. Mark writes "=name value" lines and
 * Do marks and then types; Parts and Values cut the log back up at those marks, so each scenario's
 * marks must come in the order its test indexes them. PassLevel and Fold take the place of play:
 * one reports a pass to MyGameManager and clicks through the screens that follow, the other swipes
 * a block found in a dump. The last tests call the ad, purchase and rating classes directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AndroidSdk;
using UnityEngine;
using Xunit;

// The SDK's part, from the game's start through the host to the SDK stand-in ("[SDK] ..." lines) and
// its answers back; then the rules they rest on.
public class SdkTests
{
    /// <summary>
    /// Scene paths under /UIRoot; click and dump take these full paths.
    /// </summary>
    const string Menu = "/UIRoot/BottomCanvas/MenuUI/FadeObj/";
    const string Game = "/UIRoot/MiddleCanvas/GameUI/FadeObj/";
    const string Rate = "/UIRoot/TopCanvas/EvaluationUI/";
    const string About = "/UIRoot/TopCanvas/AboutUsUI/";
    /// <summary>
    /// Opens the level list from the menu and goes straight back home.
    /// </summary>
    const string ToLevels = "click " + Menu + "MiddleObj/SelectLevelBtn\nclick /UIRoot/MiddleCanvas/LevelsUI/FadeObj/GoHomeBtn\n";
    /// <summary>
    /// Enters the game from the menu and waits half a second.
    /// </summary>
    const string ToGame = "click " + Menu + "MiddleObj/EnterGameBtn\nwait 0.5\n";

    /// <summary>
    /// Counts literal, non-overlapping matches. Regex.Escape keeps the brackets and parentheses in
    /// SDK lines from acting as pattern syntax.
    /// </summary>
    static int Count(string log, string s) { return Regex.Matches(log, Regex.Escape(s)).Count; }

    // What follows each marker line "=name" in the log, up to the next marker.
    static string[] Parts(string log, string name) { return log.Replace("\r", "").Split(new[] { "\n=" + name + " " }, StringSplitOptions.None).Skip(1).Select(p => p.Split(new[] { "\n=" }, 2, StringSplitOptions.None)[0]).ToArray(); }

    // The values marked under name, in order.
    static string Values(string log, string name) { return string.Join(" ", Parts(log, name).Select(p => p.Split('\n')[0].Trim())); }

    /// <summary>
    /// Writes the marker on its own line. Parts splits on a newline, the name and one space, so
    /// "=home " with an empty value still starts a part. For example, Mark("shown", true) writes
    /// "=shown True", which Values reads back as "True".
    /// </summary>
    static void Mark(string name, object v) { Console.WriteLine("=" + name + " " + v); }

    // Marks a part of the log, then types lines into the running game.
    static void Do(string name, string lines) { Mark(name, ""); GameRun.Type(lines); }
    /// <summary>
    /// Types with no marker, so the output joins the part of the last mark.
    /// </summary>
    static void Do(string lines) { GameRun.Type(lines); }

    // A dump, not printed to the log.
    static string Look()
    {
        // Console output goes to a StringWriter during the dump and is put back afterwards. The
        // dump text is returned and stays out of the log Parts reads.
        var log = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        GameRun.Type("dump");
        Console.SetOut(log);
        return w.ToString();
    }

    // What MyGameManager.Update does once a swipe fills the board: the level is passed.
    static void PassLevel(string close = "Root/btn_nexttip")
    {
        // Reports the pass directly to MyGameManager, then waits 3.5 s for the end screens.
        MonoSingleton<MyGameManager>.Instance.OnLevelPassed(1f);
        Do("wait 3.5");
        // The rating mark records whether EvaluationUI came up. If it did, it is closed with the
        // given button before OK is clicked on GameOverUI.
        bool rating = Singleton<UIManager>.Instance.IsTheUIShowing("EvaluationUI");
        Mark("rating", rating);
        Do((rating ? "click " + Rate + close + "\nwait 0.5\n" : "") + "click /UIRoot/TopCanvas/GameOverUI/boxbg/OK\nwait 0.5");
    }

    // Swipes the first block that can fold (the game's own rule) without filling the board.
    static void Fold()
    {
        var lv = MonoSingleton<MyGameManager>.Instance.GetCurrentLevel();
        // Empty cells are those holding -1 in the level grid.
        int empty = lv.getData().LevelGridInfo.Sum(c => c.Count(v => v == -1));
        // Tries blocks in index order and directions 1 to 4. It takes the first block that can
        // copy in that direction and has fewer cells than the board has empty, so the copy cannot
        // fill the board. If none qualifies, nothing is swiped.
        foreach (var k in lv.GetColoredBlockIndexes())
            for (int d = 1; d <= 4; d++)
                if (lv.CanCopyBlockAtDir((CopyDirection)d, lv.GetColoredBlockByIndex(k)) && lv.GetColoredBlockByIndex(k).childBlockPositions.Count < empty)
                {
                    // The block's screen position comes from a dump line "block k at (x,y)".
                    var m = Regex.Match(Look(), "block " + k + @" at \((-?\d+),(-?\d+)\)");
                    int x = int.Parse(m.Groups[1].Value), y = int.Parse(m.Groups[2].Value);
                    // Drags 150 units from the block: direction 1 adds to y, 2 subtracts from y, 3
                    // subtracts from x and 4 adds to x.
                    Do(string.Format("down {0} {1}\nmove {2} {3}\nup\nwait 0.7", x, y, x + (d == 3 ? -150 : d == 4 ? 150 : 0), y + (d == 1 ? 150 : d == 2 ? -150 : 0)));
                    return;
                }
    }

    [Fact]
    public void BannerIsAskedAtStart()
    {
        var log = GameRun.AssertClean(GameRun.Play("wait 1")).Replace("\r", "");
        // The four calls must appear back to back in this order.
        Assert.Contains("[SDK] includeAD()\n[SDK] getPayAmount()\n[SDK] getNoAdAmount()\n[SDK] openBannerADBottom()", log);
    }

    [Fact]
    public void InterstitialsEverySecondReturnHomeAfterFourPassesAndOnAnIdleMenu()
    {
        var log = GameRun.AssertClean(GameRun.Play(Interstitials));
        // Six returns home, from levels, game and settings in turn, give 0,1,0,1,0,1: one
        // interstitial on every second return, whatever screen it came from.
        Assert.Equal(new[] { 0, 1, 0, 1, 0, 1 }, Parts(log, "home").Select(p => Count(p, "[SDK] openInterstitialAD(home)")));
        // Across the rating parts, the end video plays only after the fourth pass.
        Assert.Equal(new[] { 0, 0, 0, 1 }, Parts(log, "rating").Select(p => Count(p, "[SDK] showInterstitialVideoAd(end)")));
        // The 46 s idle wait on the menu brings exactly one no-action interstitial, and no other
        // part of the log has one.
        Assert.Equal(1, Count(Parts(log, "idle")[0], "[SDK] openInterstitialAD(noaction)"));
        Assert.Equal(1, Count(log, "[SDK] openInterstitialAD(noaction)"));
    }

    static void Interstitials()
    {
        Host.Program.Start();
        // Each entry picks the screen to return home from; each return is marked "home".
        foreach (var from in new[] { "levels", "game", "setting", "levels", "game", "setting" })
        {
            if (from == "levels") Do("home", ToLevels);
            if (from == "game") Do("home", ToGame + "click " + Game + "GoHomeBtn");
            // Settings is opened through UIManager, so the mark is written before it and its home
            // button is clicked unmarked.
            if (from == "setting") { Mark("home", ""); Singleton<UIManager>.Instance.ShowGameUI("SettingUI"); Do("click /UIRoot/MiddleCanvas/SettingUI/GoHomeBtn"); }
        }
        // The pass mark ends the last home part before the level passes begin.
        Do("pass", ToGame);
        for (int i = 1; i <= 4; i++) PassLevel();
        // Goes home and waits 46 s idle on the menu.
        Do("idle", "click " + Game + "GoHomeBtn\nwait 46");
        Host.Program.Stop();
    }

    [Fact]
    public void RewardVideosFromGameUIGiveHintSkipReplayAndUndoRefill()
    {
        var log = GameRun.AssertClean(GameRun.Play(Rewards));
        var p = Parts(log, "video");
        // p[0] to p[2] follow the hint, skip and replay clicks. Skip reaches level 2, so replay's
        // events name level 2.
        Assert.Contains("[SDK] openAwardVideoAD(tips)", p[0]);
        Assert.Contains("[SDK] CustomEvent(AD_Finish_tips)", p[0]);
        Assert.Contains("[SDK] CustomEventMap(hint_reward, level, 1)", p[0]);
        Assert.Contains("[SDK] openAwardVideoAD(skip)", p[1]);
        Assert.Contains("[SDK] CustomEventMap(skip_reward, level, 1)", p[1]);
        Assert.Contains("Title text=\"Level 2\"", p[1]);
        Assert.Contains("[SDK] openAwardVideoAD(reset)", p[2]);
        Assert.Contains("[SDK] CustomEventMap(restart_reward, level, 2)", p[2]);
        Assert.Contains("[SDK] CustomEventMap(restart, level, 2)", p[2]);
        var undo = Parts(log, "undo");
        // Per undo: the count reads 2 and then 1. The third dump holds no digit count. The fourth
        // click opens the back video, and the count then reads 3.
        Assert.Equal(new[] { "2", "1", "", "3" }, undo.Select(s => Regex.Match(s, "Count\\s+Text text=\"(\\d)\"").Groups[1].Value));
        Assert.Equal(new[] { 0, 0, 0, 1 }, undo.Select(s => Count(s, "[SDK] openAwardVideoAD(back)")));
        Assert.Contains("[SDK] CustomEventMap(undo_reward, level, 2)", undo[3]);
    }

    static void Rewards()
    {
        Host.Program.Start();
        Do(ToGame);
        // Each click waits 0.7 s and then dumps the title.
        foreach (var btn in new[] { "BottomObj/HintBtn", "BottomObj/SkipBtn", "ReplayBtn" })
            Do("video", "click " + Game + btn + "\nwait 0.7\ndump " + Game + "Title");
        for (int i = 0; i < 4; i++)
        {
            // A fold first gives the undo a move to take back.
            Fold();
            Do("undo", "click " + Game + "BottomObj/UndoBtn\nwait 0.7\ndump " + Game + "BottomObj/UndoBtn");
        }
        Host.Program.Stop();
    }

    [Fact]
    public void NoAdsPurchaseAnsweredUnpaidIsClearedAndAskedAgain()
    {
        // Two NoAds clicks, each answered unpaid, then a dump of the menu's bottom row.
        var log = GameRun.AssertClean(GameRun.Play("wait 1\nclick " + Menu + "BottomObj/NoAdsBtn\nclick " + Menu + "BottomObj/NoAdsBtn\ndump " + Menu + "BottomObj"));
        // Each click asks to pay again, and each answer logs the cancelled line.
        Assert.Equal(2, Count(log, "[SDK] pay(6, 1, 去广告, 永久去除被动广告)"));
        Assert.Equal(2, Count(log, "[Log] 购买失败回调cancelled: 1"));
        Assert.DoesNotContain("pay3", log);
        // An unpaid answer neither confirms the purchase with pay3 nor closes the banner, and the
        // NoAds button stays.
        Assert.DoesNotContain("closeBannerAD", log);
        Assert.Contains("NoAdsBtn [Button]", log);
    }

    [Fact]
    public void PaidNoAdsPurchaseHidesTheBannerStopsInterstitialsAndTheNoAdsButton()
    {
        var log = GameRun.AssertClean(GameRun.Play(Paid), "这里处理本地消费记录  以及友盟支付信息上传统计");
        // p[0] is the first purchase. p[1] covers a second click and then moves between menu,
        // levels and game, including a 46 s idle wait.
        var p = Parts(log, "paid");
        Assert.Contains("[SDK] pay(6, 1, 去广告, 永久去除被动广告)", p[0]);
        Assert.Contains("[SDK] pay3(6, 1, 1, 1)", p[0]);
        Assert.Contains("[SDK] closeBannerAD()", p[0]);
        Assert.DoesNotContain("[SDK] pay(", p[1]);
        Assert.Contains("Call back to home Interstitial", p[1]);
        // After paying, the only interstitial text in p[1] and the rating parts is the home
        // callback line.
        Assert.DoesNotContain("Interstitial", p[1].Replace("Call back to home Interstitial", "") + string.Concat(Parts(log, "rating")));
        // A second run that starts already paid.
        log = GameRun.AssertClean(GameRun.Play(PaidAtStart));
        Assert.DoesNotContain("NoAdsBtn", log);
        Assert.DoesNotContain("openBannerAD", log);
        Assert.Contains("IAPBtn", log);
    }

    static void Paid()
    {
        Host.Program.Start();
        // The SDK answers later purchases as paid.
        SdkActivity.AnswerPaid();
        Do("paid", "click " + Menu + "BottomObj/NoAdsBtn\nwait 0.1");
        Do("paid", "click " + Menu + "BottomObj/NoAdsBtn\n" + ToLevels + ToGame + "click " + Game + "GoHomeBtn\nwait 46\n" + ToGame);
        for (int i = 1; i <= 4; i++) PassLevel();
        Host.Program.Stop();
    }

    static void PaidAtStart()
    {
        // Set before Start, so the game sees the paid total at launch.
        SdkActivity.AnswerPaid(6);
        Host.Program.Start();
        Do("wait 1\ndump " + Menu + "BottomObj");
        Host.Program.Stop();
    }

    [Fact]
    public void RatingOpensFromRateUsAndAfterLevels5And10UntilRatedAndAgreeGoesToMarket()
    {
        var log = GameRun.AssertClean(GameRun.Play(Rating));
        // Each Rate Us opening shows EvaluationUI, and each of the two close buttons hides it.
        Assert.Equal("True False True False", Values(log, "shown"));
        // Rating comes up only after the fifth pass: not after the first four, and not after level
        // 10 once rated.
        Assert.Equal("False False False False True False", Values(log, "rating"));
        Assert.Equal("False True", Values(log, "evaluated"));
        Assert.Equal(1, Count(log, "[SDK] gotoMarket()"));
        // Agree, in the fifth rating part, opens the market once.
        Assert.Contains("[SDK] gotoMarket()", Parts(log, "rating")[4]);
        // A fresh run started at level 10 does show rating after that level is passed.
        Assert.Equal("True", Values(GameRun.AssertClean(GameRun.Play(RatingAt10)), "rating"));
    }

    // Starts at level n, unlocked through PlayerData as progress would.
    static void StartAt(int n)
    {
        Host.Program.Start();
        // Unlocks n and makes it the current level before entering the game.
        MonoSingleton<PlayerData>.Instance.CurrentUnlockLevel = n;
        MonoSingleton<PlayerData>.Instance.ManualLevel(n);
        Do(ToGame);
    }

    static void RatingAt10()
    {
        StartAt(10);
        PassLevel();
        Host.Program.Stop();
    }

    static void Rating()
    {
        Host.Program.Start();
        foreach (var close in new[] { "btn_BGClose", "Root/btn_nexttip" })
        {
            Do("click " + Menu + "BottomObj/RateUsBtn\nwait 0.5");
            Mark("shown", Singleton<UIManager>.Instance.IsTheUIShowing("EvaluationUI"));
            Do("click " + Rate + close + "\nwait 0.5");
            Mark("shown", Singleton<UIManager>.Instance.IsTheUIShowing("EvaluationUI"));
        }
        Mark("evaluated", MonoSingleton<PlayerData>.Instance.IsPlayerEvaluated());
        Do(ToGame);
        for (int i = 1; i <= 4; i++) PassLevel();
        // The fifth pass closes rating with agree.
        PassLevel("Root/btn_agree");
        Mark("evaluated", MonoSingleton<PlayerData>.Instance.IsPlayerEvaluated());
        Do("click " + Game + "GoHomeBtn");
        MonoSingleton<PlayerData>.Instance.CurrentUnlockLevel = 10;
        MonoSingleton<PlayerData>.Instance.ManualLevel(10);
        Do(ToGame);
        PassLevel();
        Host.Program.Stop();
    }

    /// <summary>
    /// Reads the private star array by reflection.
    /// </summary>
    static GameObject[] Stars(EvaluationApp app) { return (GameObject[])typeof(EvaluationApp).GetField("obj_allstar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(app); }

    // The rating prompt on an object of its own (no view holds it) with five stars, as in a prefab.
    static EvaluationApp NewApp()
    {
        var go = new GameObject("rate");
        // The object is inactive while the component is added, so Unity holds back Awake until
        // SetActive(true), after the star array is set.
        go.SetActive(false);
        var app = go.AddComponent<EvaluationApp>();
        typeof(EvaluationApp).GetField("obj_allstar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(app, Enumerable.Range(0, 5).Select(i => new GameObject("star" + i)).ToArray());
        go.SetActive(true);
        return app;
    }

    [Fact]
    public void EvaluationAppOpensTheStoreForFourOrFiveStarsElseHint46AndAsksAgainOnlyAfterALowRating()
    {
        var log = GameRun.AssertClean(GameRun.Play(RateApp));
        // All five stars are lit at first; choosing 3 leaves the first three lit.
        Assert.Equal("11111 11100", Values(log, "stars"));
        var p = Parts(log, "submit");
        // Three stars give a thank-you hint and no store.
        Assert.Contains("Info text=\"Thank you for rating us!\"", p[0]);
        Assert.DoesNotContain("startActivity", p[0]);
        // Five stars open the store page through an Android VIEW intent.
        Assert.Matches(@"\[SDK\] startActivity\(android.intent.action.VIEW, market://details\?id=[\w.]+, com.android.vending\)", p[1]);
        Assert.DoesNotContain("HintItem", p[1]);
        // need is True at first, False after a 3-star rating, still False after 10 level finishes,
        // and True after the 11th. It is False after 5 stars and still False after 11 more
        // finishes.
        Assert.Equal("True False False True False False", Values(log, "need"));
    }

    static void RateApp()
    {
        Host.Program.Start();
        var app = NewApp();
        Mark("stars", string.Concat(Stars(app).Select(s => s.activeSelf ? "1" : "0")));
        Mark("need", EvaluationApp.NeedRate());
        app.OnChoosesStar(3);
        Mark("stars", string.Concat(Stars(app).Select(s => s.activeSelf ? "1" : "0")));
        Mark("submit", 3);
        app.OnClickedSubmit();
        // Dumps HintUI after 0.2 s, then waits 3 s before the next check.
        Do("wait 0.2\ndump /UIRoot/TopCanvas/HintUI\nwait 3");
        Mark("need", EvaluationApp.NeedRate());
        for (int i = 0; i < 10; i++) EvaluationApp.SaveLevelFinish();
        Mark("need", EvaluationApp.NeedRate());
        EvaluationApp.SaveLevelFinish();
        Mark("need", EvaluationApp.NeedRate());
        app.OnChoosesStar(5);
        Mark("submit", 5);
        app.OnClickedSubmit();
        Do("wait 0.2\ndump /UIRoot/TopCanvas");
        Mark("need", EvaluationApp.NeedRate());
        for (int i = 0; i < 11; i++) EvaluationApp.SaveLevelFinish();
        Mark("need", EvaluationApp.NeedRate());
        Host.Program.Stop();
    }

    [Fact]
    public void AboutUsQQCopiesWhenTheChatFailsEmailCopiesPhoneCallsBothButtonsClose()
    {
        var log = GameRun.AssertClean(GameRun.Play(AboutUs));
        // Parts: 0 is the opening dump, 1 the first QQ click, 2 the QQ click with the chat
        // succeeding, 3 e-mail, 4 phone, and 5 the dump after the rebuild.
        var p = Parts(log, "about");
        Assert.Contains("item_qq", p[0]);
        // The chat call fails by default, so the QQ number is copied and a hint says so.
        Assert.Contains("[SDK] skipQQChat(100000001)\n[SDK] copyContent(100000001)", p[1]);
        Assert.Contains("Info text=\"QQ 100000001 copied\"", p[1]);
        // With SkipQQChat set the chat succeeds and nothing is copied.
        Assert.EndsWith("[SDK] skipQQChat(100000001)", p[2]);
        Assert.DoesNotContain("copyContent", p[2]);
        Assert.Contains("[SDK] copyContent(support@studio.example)", p[3]);
        Assert.Contains("Info text=\"E-mail support@studio.example copied\"", p[3]);
        Assert.Contains("[SDK] callPhone(000-00000000)", p[4]);
        // Both the close button and the background close the screen.
        Assert.Equal("False False", Values(log, "shown"));
        // Rebuilt after destruction with the qqgroup state false, the view drops the QQ item and
        // keeps e-mail.
        Assert.DoesNotContain("item_qq", p[5]);
        Assert.Contains("item_email", p[5]);
    }

    static void AboutUs()
    {
        Host.Program.Start();
        var ui = Singleton<UIManager>.Instance;
        const string grid = "click " + About + "Root/FG/grid/";
        ui.ShowGameUI("AboutUsUI");
        Do("about", "wait 0.5\ndump " + About);
        Do("about", grid + "item_qq/btn_qq\nwait 0.2\ndump /UIRoot/TopCanvas/HintUI");
        SdkActivity.SkipQQChat = true;
        Do("about", grid + "item_qq/btn_qq");
        Do("about", grid + "item_email/btn_email\nwait 0.2\ndump /UIRoot/TopCanvas/HintUI");
        Do("about", grid + "item_phone/btn_phone");
        Do("click " + About + "Root/FG/btn_close\nwait 0.5");
        Mark("shown", ui.IsTheUIShowing("AboutUsUI"));
        ui.ShowGameUI("AboutUsUI");
        Do("wait 0.5\nclick " + About + "btn_BGClose\nwait 0.5");
        Mark("shown", ui.IsTheUIShowing("AboutUsUI"));
        ui.ShowGameUI("AboutUsUI");
        // Destroying the view makes the next show build it again, so the changed state is read.
        ui.DestoryGameUI("AboutUsUI");
        SdkActivity.States["qqgroup"] = false;
        Do("wait 0.5");
        ui.ShowGameUI("AboutUsUI");
        Do("about", "wait 0.5\ndump " + About);
        Host.Program.Stop();
    }

    [Fact]
    public void EscapeAsksTheSdkExitWhichQuitsTheGameAndTogglesTheScreenLog()
    {
        var log = GameRun.AssertClean(GameRun.Play(Exit), "screen log line").Replace("\r", "");
        var p = Parts(log, "exit");
        // Before Escape the screen log shows the error line. After Escape the SDK exit is called,
        // the screen log is gone and a quit is requested.
        Assert.Contains("GUI screen log line", p[0]);
        Assert.Contains("[SDK] exit()\n", p[1]);
        Assert.DoesNotContain("GUI ", p[1]);
        Assert.Equal("True", Values(log, "quit"));
        Assert.EndsWith("[Host] the game quit\n", log);
    }

    static void Exit()
    {
        Host.Program.Start();
        // An error line for the screen log to show.
        MDebug.Error("screen log line");
        Do("exit", "dump /UIRoot/TopCanvas");
        Do("exit", "key Escape\ndump /UIRoot/TopCanvas");
        Mark("quit", EngineHost.QuitRequested);
        Host.Program.Stop();
    }

    [Fact]
    public void ShareHandsAScreenshotWithTheTextAndTheTextAloneToNatShare()
    {
        var log = GameRun.AssertClean(GameRun.Play(Share));
        // The image share carries a 1080x1920 screenshot and the text; the text share carries the
        // text alone.
        Assert.Contains("[NatShare] Share image 1080x1920 text: image text", log);
        Assert.Contains("[NatShare] Share text: just text", log);
    }

    static void Share()
    {
        Host.Program.Start();
        Singleton<ShareManager>.Instance.ShareImage("image text");
        Do("wait 0.1");
        Singleton<ShareManager>.Instance.ShareText("just text");
        Host.Program.Stop();
    }

    [Fact]
    public void VibrationReadsTheSdkLevelFromBuildVersion()
    {
        // Vibration reads SDK_INT, which is answered as 28.
        Assert.Contains("[SDK] Build$VERSION.SDK_INT = 28", GameRun.AssertClean(GameRun.Play(Vibrate)));
    }

    static void Vibrate()
    {
        Host.Program.Start();
        VibrationManager.Vibrate(HapticTypes.LightSelection);
        Host.Program.Stop();
    }

    [Fact]
    public void AnalyticsLevelStartFinishAndCustomEventsReachTheSdk()
    {
        var log = GameRun.AssertClean(GameRun.Play(Analytics));
        foreach (var call in new[] { "startLevel(level_1)", "CustomEventMap(go_home, level, 1)", "CustomEvent(go_select_level)",
            "CustomEventMap(custom_level, level, 1)", "finishLevel(level_1)", "startLevel(level_2)", "CustomEvent(go_rate_us)" })
            Assert.Contains("[SDK] " + call, log);
        // level_1 starts twice: on entering the game, and again when Item0 is chosen from the
        // level list.
        Assert.Equal(2, Count(log, "[SDK] startLevel(level_1)"));
    }

    static void Analytics()
    {
        Host.Program.Start();
        // Enters the game, goes home, opens the level list and picks its first item.
        Do(ToGame + "click " + Game + "GoHomeBtn\nclick " + Menu + "MiddleObj/SelectLevelBtn\nwait 0.5\nclick /UIRoot/MiddleCanvas/LevelsUI/FadeObj/MiddleObj/ScrollView/Viewport/Content/Item0/Btn\nwait 0.5");
        PassLevel();
        Do("click " + Game + "GoHomeBtn\nclick " + Menu + "BottomObj/RateUsBtn");
        Host.Program.Stop();
    }

    [Fact]
    public void HasAwardVideoAdTakesOnlyStates3And5AndAwardVideoCloseIgnoresUnknownNames()
    {
        var log = GameRun.AssertClean(GameRun.Play(AwardRules));
        // Award video states 0 to 6: only 3 and 5 count as available.
        Assert.Equal("0001010", Values(log, "states"));
        var p = Parts(log, "close");
        Assert.DoesNotContain("[SDK]", p[0]);
        // Unknown and empty names neither reach the SDK nor raise the close event. "tips" does
        // both, and the handler's closed mark follows it.
        Assert.Equal("nope tips closed", Values(log, "close"));
        Assert.Contains("[SDK] hasAwardVideoAD(tips)", p[1]);
    }

    static void Closed() { Mark("close", "closed"); }

    static void AwardRules()
    {
        Host.Program.Start();
        var ad = GameADManager.instance;
        var s = "";
        for (int i = 0; i < 7; i++) { SdkActivity.AwardVideoState = i; s += ad.HasAwardVideoAD("tips") ? "1" : "0"; }
        Mark("states", s);
        // The handler marks "close closed", which ends the tips part.
        GameADManager.eventAwardVideoClose += Closed;
        Mark("close", "nope");
        ad.AwardVideoClose("nope");
        ad.AwardVideoClose("");
        Mark("close", "tips");
        ad.AwardVideoClose("tips");
        Host.Program.Stop();
    }

    [Fact]
    public void NoAdsOnlyOnceThePaidTotalReachesTheNoAdAmount()
    {
        // Unpaid: False. Paid 6 with the required amount set to 7, 6 and 5: False, True, True.
        Assert.Equal("False False True True", Values(GameRun.AssertClean(GameRun.Play(NoAdsRule)), "noads"));
    }

    static void NoAdsRule()
    {
        Host.Program.Start();
        Mark("noads", GameADManager.instance.NoAds());
        SdkActivity.AnswerPaid(6);
        foreach (var amount in new[] { 7f, 6f, 5f }) { SdkActivity.NoAdAmount = amount; Mark("noads", GameADManager.instance.NoAds()); }
        Host.Program.Stop();
    }

    /// <summary>
    /// The purchase callback does nothing here.
    /// </summary>
    static void Bought(Product p) { }

    [Fact]
    public void BuyProductIdRefusesBeforeTheCatalogAnUnknownIdAndWhilePendingAndAnEmptyIdGivesNothing()
    {
        var log = GameRun.AssertClean(GameRun.Play(BuyRules), "这里提示错误的商品信息");
        // Refused before Start, for unknown id 2, and while the first purchase is pending. Still
        // refused after the empty-id success, and allowed again only after the 0.1 s wait.
        Assert.Equal("False False True False False True", Values(log, "buy"));
        Assert.Equal(2, Count(log, "[SDK] pay("));
        // The fourth part holds the error logged by the empty-id success.
        Assert.Contains("[Error] 这里提示错误的商品信息", Parts(log, "buy")[3]);
        // No purchase is confirmed.
        Assert.DoesNotContain("pay3", log);
    }

    static void BuyRules()
    {
        var pm = PurchaserManager.instance;
        Mark("buy", pm.BuyProductID("1", Bought));
        Host.Program.Start();
        Mark("buy", pm.BuyProductID("2", Bought));
        Mark("buy", pm.BuyProductID("1", Bought));
        Mark("buy", pm.BuyProductID("1", Bought));
        pm.OnPurchaseSuccess("");
        Mark("buy", pm.BuyProductID("1", Bought));
        Do("wait 0.1");
        Mark("buy", pm.BuyProductID("1", Bought));
        Host.Program.Stop();
    }

    [Fact]
    public void SaveCurRateKeepsARatingOfFourOrMore()
    {
        // First pair: a 2-star submit after one finish stores score 2 and leaves the finish count
        // at 0. Second pair, after close, one finish and a 1-star submit: score 4, count 1.
        Assert.Equal("2 0 4 1", Values(GameRun.AssertClean(GameRun.Play(KeepRate)), "rate"));
    }

    static void KeepRate()
    {
        Host.Program.Start();
        var app = NewApp();
        EvaluationApp.SaveLevelFinish();
        app.OnChoosesStar(2);
        app.OnClickedSubmit();
        Mark("rate", PlayerPrefs.GetInt("key_ratescore") + " " + PlayerPrefs.GetInt("key_levelfinish"));
        app.OnClickedClose();
        EvaluationApp.SaveLevelFinish();
        app.OnChoosesStar(1);
        app.OnClickedSubmit();
        Mark("rate", PlayerPrefs.GetInt("key_ratescore") + " " + PlayerPrefs.GetInt("key_levelfinish"));
        Host.Program.Stop();
    }
}
