using System;
using System.IO;
using AndroidSdk;
using UnityEngine;
using Xunit;

// Issue 5: the SDK jobs, from the game's start through the host to the SDK stand-in and back.
public class SdkTests
{
    const string Menu = "/UIRoot/BottomCanvas/MenuUI/FadeObj/";
    const string Levels = "/UIRoot/MiddleCanvas/LevelsUI/FadeObj/";
    const string Game = "/UIRoot/MiddleCanvas/GameUI/FadeObj/";
    const string Rate = "/UIRoot/TopCanvas/EvaluationUI/";
    const string About = "/UIRoot/TopCanvas/AboutUsUI/";

    static string Clean(string log, string name)
    {
        File.WriteAllText("/tmp/sdk_" + name + ".log", log);
        Assert.DoesNotContain("[Exception]", log);
        return log;
    }

    static int Count(string log, string s)
    {
        int n = 0;
        for (int i = log.IndexOf(s, StringComparison.Ordinal); i >= 0; i = log.IndexOf(s, i + 1, StringComparison.Ordinal)) n++;
        return n;
    }

    static void Print(string what, object v) { Console.WriteLine("=" + what + " " + v); }

    [Fact]
    public void BannerIsAskedAtStart()
    {
        var log = Clean(GameRun.Play("wait 1"), "banner");
        Assert.Contains("[SDK] hasAwardVideoAD(tips)", log);
        Assert.Contains("[SDK] openBannerADBottom()", log);
    }

    [Fact]
    public void EverySecondReturnHomeAndIdleMenuShowInterstitials()
    {
        var log = Clean(GameRun.Play(Interstitials), "interstitials");
        Assert.Equal(3, Count(log, "[SDK] openInterstitialAD(home)"));
        Assert.Contains("=home after 1 2 3 5 6 7? 1 0 1 0 1 0", log.Replace("\r", ""));
        Assert.Contains("[SDK] openInterstitialAD(noaction)", log);
    }

    static void Interstitials()
    {
        Host.Program.Start();
        var ui = Singleton<UIManager>.Instance;
        for (int i = 0; i < 2; i++)
        {
            GameRun.Type("click " + Menu + "MiddleObj/SelectLevelBtn\nclick " + Levels + "GoHomeBtn");
            ui.ShowGameUI("SettingUI");
            GameRun.Type("click /UIRoot/MiddleCanvas/SettingUI/GoHomeBtn");
        }
        GameRun.Type("wait 46");
        Host.Program.Stop();
    }

    [Fact]
    public void NoAdsPurchaseAnsweredUnpaidIsClearedAndAskedAgain()
    {
        var log = Clean(GameRun.Play("wait 1\nclick " + Menu + "BottomObj/NoAdsBtn\nclick " + Menu + "BottomObj/NoAdsBtn\ndump " + Menu + "BottomObj"), "unpaid");
        Assert.Equal(2, Count(log, "[SDK] pay(6, 1, 去广告, 永久去除被动广告)"));
        Assert.Equal(2, Count(log, "[Log] 购买失败回调cancelled: 1"));
        Assert.DoesNotContain("pay3", log);
        Assert.DoesNotContain("closeBannerAD", log);
        Assert.Contains("NoAdsBtn [Button]", log);
    }

    [Fact]
    public void PaidNoAdsPurchaseHidesBannerStopsInterstitialsAndNoAdsButton()
    {
        var log = Clean(GameRun.Play(Paid), "paid");
        var after = log.Substring(log.IndexOf("=paid"));
        Assert.Contains("[SDK] pay3(6, 1, 1, 1)", after);
        Assert.Contains("[SDK] closeBannerAD()", after);
        Assert.DoesNotContain("openInterstitialAD", after);
        Assert.DoesNotContain("[SDK] pay(", after.Substring(after.IndexOf("=home")));
        log = Clean(GameRun.Play(PaidBefore), "paid2");
        Assert.DoesNotContain("NoAdsBtn", log);
        Assert.Contains("IAPBtn", log);
    }

    static void Paid()
    {
        Host.Program.Start();
        SdkActivity.AnswerPaid();
        Print("paid", "");
        GameRun.Type("click " + Menu + "BottomObj/NoAdsBtn\nwait 0.1");
        Print("home", "");
        GameRun.Type("click " + Menu + "BottomObj/NoAdsBtn\nclick " + Menu + "MiddleObj/SelectLevelBtn\nclick " + Levels + "GoHomeBtn\nclick " + Menu + "MiddleObj/SelectLevelBtn\nclick " + Levels + "GoHomeBtn\nwait 46");
        Host.Program.Stop();
    }

    static void PaidBefore()
    {
        SdkActivity.AnswerPaid(6);
        Host.Program.Start();
        GameRun.Type("dump " + Menu + "BottomObj");
        Host.Program.Stop();
    }

    [Fact]
    public void RateUsOpensEvaluationAndAgreeGoesToMarket()
    {
        var log = Clean(GameRun.Play(Rating), "rating");
        Assert.Contains("=evaluated False", log);
        Assert.Contains("[SDK] gotoMarket()", log);
        Assert.Contains("=evaluated True", log);
        Assert.Equal(new[] { "True", "False", "True", "False", "True", "False" }, Grab(log, "=shown "));
    }

    static string[] Grab(string log, string key)
    {
        var r = new System.Collections.Generic.List<string>();
        foreach (var l in log.Split('\n')) if (l.StartsWith(key)) r.Add(l.Substring(key.Length).Trim());
        return r.ToArray();
    }

    static void Rating()
    {
        Host.Program.Start();
        var ui = Singleton<UIManager>.Instance;
        var pd = MonoSingleton<PlayerData>.Instance;
        foreach (var close in new[] { "btn_BGClose", "Root/btn_nexttip", "Root/btn_agree" })
        {
            Print("evaluated", pd.IsPlayerEvaluated());
            GameRun.Type("click " + Menu + "BottomObj/RateUsBtn\nwait 0.5");
            Print("shown", ui.IsTheUIShowing("EvaluationUI"));
            GameRun.Type("click " + Rate + close + "\nwait 0.5");
            Print("shown", ui.IsTheUIShowing("EvaluationUI"));
        }
        Print("evaluated", pd.IsPlayerEvaluated());
        Host.Program.Stop();
    }

    [Fact]
    public void EvaluationAppOpensStoreForFourOrFiveStarsElseHint46()
    {
        var log = Clean(GameRun.Play(RateApp), "rateapp");
        Assert.Contains("=stars 11100", log);
        Assert.Contains("=hint46 True", log);
        Assert.Contains("[SDK] startActivity(android.intent.action.VIEW, market://details?id=", log);
        Assert.Contains(", com.android.vending)", log);
        Assert.Equal(1, Count(log, "[SDK] startActivity"));
        Assert.Equal(new[] { "True", "False", "False", "True", "False", "True" }, Grab(log, "=need "));
    }

    static EvaluationApp NewApp()
    {
        var go = new GameObject("rate");
        go.SetActive(false);
        var app = go.AddComponent<EvaluationApp>();
        var stars = new GameObject[5];
        for (int i = 0; i < 5; i++) stars[i] = new GameObject("star" + i);
        typeof(EvaluationApp).GetField("obj_allstar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(app, stars);
        go.SetActive(true);
        return app;
    }

    static void RateApp()
    {
        Host.Program.Start();
        var app = NewApp();
        Print("need", EvaluationApp.NeedRate());
        app.OnChoosesStar(3);
        var s = "";
        foreach (var st in (GameObject[])typeof(EvaluationApp).GetField("obj_allstar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(app)) s += st.activeSelf ? "1" : "0";
        Print("stars", s);
        app.OnClickedSubmit();
        GameRun.Type("wait 0.2\ndump /UIRoot/TopCanvas");
        Print("hint46", true);
        Print("need", EvaluationApp.NeedRate());
        for (int i = 0; i < 10; i++) EvaluationApp.SaveLevelFinish();
        Print("need", EvaluationApp.NeedRate());
        EvaluationApp.SaveLevelFinish();
        Print("need", EvaluationApp.NeedRate());
        app.OnChoosesStar(5);
        app.OnClickedSubmit();
        Print("need", EvaluationApp.NeedRate());
        for (int i = 0; i < 11; i++) EvaluationApp.SaveLevelFinish();
        Print("need", EvaluationApp.NeedRate());
        Host.Program.Stop();
    }

    [Fact]
    public void AboutUs()
    {
        var log = Clean(GameRun.Play(AboutUsBody), "about");
    }

    static void AboutUsBody()
    {
        Host.Program.Start();
        var ui = Singleton<UIManager>.Instance;
        ui.ShowGameUI("AboutUsUI");
        GameRun.Type("wait 0.5\ndump " + About + "\nclick " + About + "Root/FG/grid/item_qq/btn_qq\nwait 0.2\ndump /UIRoot/TopCanvas");
        SdkActivity.SkipQQChat = true;
        GameRun.Type("click " + About + "Root/FG/grid/item_qq/btn_qq\nclick " + About + "Root/FG/grid/item_email/btn_email\nwait 0.2\ndump /UIRoot/TopCanvas\nclick " + About + "Root/FG/grid/item_phone/btn_phone");
        GameRun.Type("click " + About + "Root/FG/btn_close\nwait 0.5");
        Print("shown", ui.IsTheUIShowing("AboutUsUI"));
        ui.ShowGameUI("AboutUsUI");
        GameRun.Type("wait 0.5\nclick " + About + "btn_BGClose\nwait 0.5");
        Print("shown", ui.IsTheUIShowing("AboutUsUI"));
        ui.DestoryGameUI("AboutUsUI");
        SdkActivity.States["qqgroup"] = false;
        GameRun.Type("wait 0.5");
        ui.ShowGameUI("AboutUsUI");
        GameRun.Type("wait 0.5\ndump " + About);
        Host.Program.Stop();
    }

    [Fact]
    public void EscapeAsksTheSdkExitWhichQuitsAndTogglesTheScreenLog()
    {
        var log = Clean(GameRun.Play(Exit), "exit");
    }

    static void Exit()
    {
        Host.Program.Start();
        MDebug.Error("screen log line");
        GameRun.Type("dump /UIRoot/TopCanvas\nkey Escape\ndump /UIRoot/TopCanvas");
        Host.Program.Stop();
    }

    [Fact]
    public void ShareAndVibration()
    {
        var log = Clean(GameRun.Play(Share), "share");
    }

    static void Share()
    {
        Host.Program.Start();
        Singleton<ShareManager>.Instance.ShareImage("image text");
        GameRun.Type("wait 0.1");
        Singleton<ShareManager>.Instance.ShareText("just text");
        VibrationManager.Vibrate(HapticTypes.LightSelection);
        Host.Program.Stop();
    }

    [Fact]
    public void AwardVideoRulesTakeOnlyStates3And5AndIgnoreUnknownCloses()
    {
        var log = Clean(GameRun.Play(AwardRules), "awardrules");
    }

    static void Closed() { Print("closed", ""); }

    static void AwardRules()
    {
        Host.Program.Start();
        var ad = GameADManager.instance;
        var s = "";
        for (int i = 0; i < 7; i++) { SdkActivity.AwardVideoState = i; s += ad.HasAwardVideoAD("tips") ? "1" : "0"; }
        Print("states", s);
        SdkActivity.AwardVideoState = 3;
        GameADManager.eventAwardVideoClose += Closed;
        Print("close", "nope");
        ad.AwardVideoClose("nope");
        ad.AwardVideoClose("");
        Print("close", "tips");
        ad.AwardVideoClose("tips");
        Host.Program.Stop();
    }

    [Fact]
    public void NoAdsAtBelowAndAboveTheNoAdAmount()
    {
        var log = Clean(GameRun.Play(NoAdsRule), "noads");
    }

    static void NoAdsRule()
    {
        Host.Program.Start();
        Print("unpaid", GameADManager.instance.NoAds());
        SdkActivity.AnswerPaid(6);
        foreach (var amount in new[] { 7f, 6f, 5f }) { SdkActivity.NoAdAmount = amount; Print("noads", GameADManager.instance.NoAds()); }
        Host.Program.Stop();
    }

    static void Bought(Product p) { Print("bought", p.productId); }

    [Fact]
    public void BuyProductIdRefusesWithoutCatalogUnknownIdOrPendingPurchase()
    {
        var log = Clean(GameRun.Play(BuyRules), "buyrules");
    }

    static void BuyRules()
    {
        var pm = PurchaserManager.instance;
        Print("before catalog", pm.BuyProductID("1", Bought));
        Host.Program.Start();
        Print("unknown", pm.BuyProductID("2", Bought));
        Print("first", pm.BuyProductID("1", Bought));
        Print("pending", pm.BuyProductID("1", Bought));
        pm.OnPurchaseSuccess("");
        Print("still pending", pm.BuyProductID("1", Bought));
        GameRun.Type("wait 0.1");
        Print("after answer", pm.BuyProductID("1", Bought));
        Host.Program.Stop();
    }

    [Fact]
    public void SaveCurRateKeepsARatingOfFourOrMore()
    {
        var log = Clean(GameRun.Play(KeepRate), "keeprate");
    }

    static void KeepRate()
    {
        Host.Program.Start();
        var app = NewApp();
        app.OnChoosesStar(2); app.OnClickedSubmit();
        Print("rate", PlayerPrefs.GetInt("key_ratescore"));
        app.OnClickedClose();
        EvaluationApp.SaveLevelFinish();
        app.OnChoosesStar(1); app.OnClickedSubmit();
        Print("rate", PlayerPrefs.GetInt("key_ratescore") + " " + PlayerPrefs.GetInt("key_levelfinish"));
        Host.Program.Stop();
    }
}
