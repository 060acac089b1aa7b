// Stand-in for the in-house Android SDK behind InlandSdkTools (the activity's methods): prints each call, answers from plain settings; billing answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AndroidSdk
{
    /// <summary>
    /// Answers the game's Android calls: every method prints its name and arguments, and results
    /// come from the public static settings, which code can change before a call. GetConfig*
    /// converts a stored value with the invariant culture and gives the type's default for a
    /// missing or null key. pay reports OnPurchaseFailed until AnswerPaid has been called; after
    /// that it reports OnPurchaseSuccess and adds the price to PaidTotal. openAwardVideoAD sends
    /// its two callbacks only while AwardVideoState is 3 or 5. Both go through
    /// UnityPlayer.UnitySendMessage, so the InlandSdk object gets them when EngineHost next starts
    /// a frame, not during the call.
    /// </summary>
    public class SdkActivity
    {
        public static bool IncludeAD = true;
        public static int AwardVideoState = 3;
        public static bool ShowMarket = true, ShowLogin = false, ShowBuy = true, ShowADTip = false, HasNative = false;
        public static bool SkipQQChat = false, CopyContent = true;
        public static float NoAdAmount = 6f;
        public static Dictionary<string, bool> States = new Dictionary<string, bool> { { "incentive_ad", true }, { "pay_estimate", true }, { "qqgroup", true } };
        public static Dictionary<string, object> Config = new Dictionary<string, object>();
        public static Func<long> StandardTime = () => (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;

        static bool paid;
        public static float PaidTotal { get; private set; }

        public static void AnswerPaid(float amount = 0f) { paid = true; PaidTotal += amount; }

        static void P(string method, params object[] args) { Console.WriteLine("[SDK] " + method + "(" + string.Join(", ", args) + ")"); }
        static void Send(string method, string arg) { UnityPlayer.UnitySendMessage("InlandSdk", method, arg); }

        static T Get<T>(string method, string key, T def)
        {
            object v;
            T r = Config.TryGetValue(key, out v) && v != null ? (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture) : def;
            P(method, key);
            return r;
        }

        public void startLevel(string level) { P("startLevel", level); }
        public void failLevel(string level) { P("failLevel", level); }
        public void finishLevel(string level) { P("finishLevel", level); }
        public void pay3(double money, string productId, int num, double coin) { P("pay3", money, productId, num, coin); }
        public void CustomEvent(string eventId) { P("CustomEvent", eventId); }
        public void CustomEventMap(string eventId, string key, string val) { P("CustomEventMap", eventId, key, val); }
        public long getStandardTime() { P("getStandardTime"); return StandardTime(); }
        public float getPayAmount() { P("getPayAmount"); return paid ? PaidTotal : 0f; }
        public float getNoAdAmount() { P("getNoAdAmount"); return NoAdAmount; }
        public void exit() { P("exit"); Application.Quit(); }
        public void gotoMarket() { P("gotoMarket"); }
        public void gameForum() { P("gameForum"); }
        public void share(string appName) { P("share", appName); }
        public void callPhone(string number) { P("callPhone", number); }
        public bool copyContent(string content) { P("copyContent", content); return CopyContent; }
        public bool skipQQChat(string number) { P("skipQQChat", number); return SkipQQChat; }
        public void joinQQGroup(string group) { P("joinQQGroup", group); }
        public bool includeAD() { P("includeAD"); return IncludeAD; }
        public int hasAwardVideoAD(string eventType) { P("hasAwardVideoAD", eventType); return AwardVideoState; }
        public bool showState(string key) { P("showState", key); bool v; return States.TryGetValue(key, out v) && v; }
        public bool showLogin() { P("showLogin"); return ShowLogin; }
        public bool showBuy() { P("showBuy"); return ShowBuy; }
        public bool showMarket() { P("showMarket"); return ShowMarket; }
        public bool showADTip() { P("showADTip"); return ShowADTip; }
        public void useCDKEY(string code) { P("useCDKEY", code); }
        public void checkPay() { P("checkPay"); }
        public void openBannerADBottom() { P("openBannerADBottom"); }
        public void openBannerADTop() { P("openBannerADTop"); }
        public void closeBannerAD() { P("closeBannerAD"); }
        public void openInterstitialAD(string eventType) { P("openInterstitialAD", eventType); }
        public void showInterstitialVideoAd(string eventType) { P("showInterstitialVideoAd", eventType); }
        public bool hasNative(string eventType) { P("hasNative", eventType); return HasNative; }
        public void showNativeAd(string eventType, int x, int y, int w, int h) { P("showNativeAd", eventType, x, y, w, h); }
        public void hideNativeAd() { P("hideNativeAd"); }
        public void closeNativeAd() { P("closeNativeAd"); }
        public void setNativeAdSize(int width, int height) { P("setNativeAdSize", width, height); }
        public string GetConfigString(string key) { return Get("GetConfigString", key, ""); }
        public int GetConfigInt(string key) { return Get("GetConfigInt", key, 0); }
        public long GetConfigLong(string key) { return Get("GetConfigLong", key, 0L); }
        public float GetConfigFloat(string key) { return Get("GetConfigFloat", key, 0f); }
        public double GetConfigDouble(string key) { return Get("GetConfigDouble", key, 0d); }
        public bool GetConfigBoolean(string key) { return Get("GetConfigBoolean", key, false); }

        public void startActivity(Intent intent)
        {
            P("startActivity", intent.action, intent.data, intent.package);
        }

        public bool openAwardVideoAD(string eventType)
        {
            P("openAwardVideoAD", eventType);
            if (AwardVideoState != 3 && AwardVideoState != 5) return false;
            Send("ShowAwardVideoCallBack", eventType);
            Send("AwardVideoClose", eventType);
            return true;
        }

        public void pay(int price, string productId, string productName, string productDesc)
        {
            P("pay", price, productId, productName, productDesc);
            if (!paid) { Send("OnPurchaseFailed", "cancelled: " + productId); return; }
            PaidTotal += price;
            Send("OnPurchaseSuccess", productId);
        }
    }
}
