/*
 * Bridges C# to the Android activity through JNI. Each bridge method first calls IniAnroid to
 * cache the current activity, then invokes a Java method by name with boxed arguments, and returns
 * its typed result where there is one. The methods cover level and custom-event analytics,
 * payments and CDKEY redemption, banner, interstitial, rewarded and native ads, store and share
 * links, time, and remote configuration. A second group of one-string methods receives results
 * from the native side and forwards them unchanged to the PurchaserManager or GameADManager
 * singletons. Every Java call assumes that Android's UnityPlayer class and its currentActivity
 * exist.
 */
using System;
using UnityEngine;


public class InlandSdkTools : MonoBehaviour
{
    #region Singleton

    private static InlandSdkTools m_Instance = null;
    /// <summary>
    /// Lookup order is the cached instance, then any existing component in the scene, then a new
    /// GameObject created under "Main". It returns null when none of these exist.
    /// </summary>
    public static InlandSdkTools instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(InlandSdkTools)) as InlandSdkTools;
                if (m_Instance == null && GameObject.Find("Main") != null)
                {
                    // The GameObject constructor attaches the component at creation, and the
                    // object is then parented to "Main" and renamed "InlandSdk".
                    m_Instance = new GameObject(typeof(InlandSdkTools).ToString(), typeof(InlandSdkTools)).GetComponent<InlandSdkTools>();
                    m_Instance.transform.parent = GameObject.Find("Main").transform;
                    m_Instance.gameObject.name = "InlandSdk";
                }
            }
            return m_Instance;
        }
    }

    private void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = this;
        }
    }
    #endregion


    /// <summary>
    /// jc holds UnityPlayer and jo holds its currentActivity, both filled on first use.
    /// </summary>
    AndroidJavaClass jc;
    AndroidJavaObject jo;
    /// <summary>
    /// Checks only jo, so once the activity is fetched it is reused for the lifetime of this
    /// component.
    /// </summary>
    void IniAnroid()
    {
        if (jo == null)
        {
            jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }


    /// <summary>
    /// 进行游戏进关卡，通知sdk
    /// </summary>
    /// <param name="bigID"></param>
    /// <param name="smallID"></param>
    public void LevelStart(int bigID, int smallID)
    {
        // For example, bigID 3 and smallID 2 give "level_3_2".
        string clevel = string.Format("level_{0}_{1}", bigID, smallID);
        IniAnroid();
        jo.Call("startLevel", new object[] { clevel });
    }

    /// <summary>
    /// 进行游戏进关卡，通知sdk
    /// </summary>
    /// <param name="bigID"></param>
    public void LevelStart(int bigID)
    {
        // For example, bigID 3 gives "level_3".
        string clevel = string.Format("level_{0}", bigID);
        IniAnroid();
        jo.Call("startLevel", new object[] { clevel });
    }

    /// <summary>
    /// 进行关卡失败，通知
    /// </summary>
    /// <param name="bigID"></param>
    /// <param name="smallID"></param>
    public void LevelFail(int bigID, int smallID)
    {
        // Makes two native calls: "failLevel" with "level_3_2", and then a custom event
        // "levelfail_3_2", for the example 3, 2.
        string clevel = string.Format("level_{0}_{1}", bigID, smallID);
        IniAnroid();
        jo.Call("failLevel", new object[] { clevel });
        string levelfail = string.Format("levelfail_{0}_{1}", bigID, smallID);
        CustomEvent(levelfail);
    }

    /// <summary>
    /// 进行关卡失败，通知
    /// </summary>
    /// <param name="bigID"></param>
    public void LevelFail(int bigID)
    {
        string clevel = string.Format("level_{0}", bigID);
        IniAnroid();
        jo.Call("failLevel", new object[] { clevel });
        // For example, bigID 3 sends "level_3" to failLevel and "levelfail_3" as a custom event.
        string levelfail = string.Format("levelfail_{0}", bigID);
        CustomEvent(levelfail);
    }

    /// <summary>
    /// 进行关卡历成功，通知
    /// </summary>
    /// <param name="bigID"></param>
    /// <param name="smallID"></param>
    public void LevelFinish(int bigID, int smallID)
    {
        string clevel = string.Format("level_{0}_{1}", bigID, smallID);
        IniAnroid();
        jo.Call("finishLevel", new object[] { clevel });
    }

    /// <summary>
    /// 进行关卡历成功，通知
    /// </summary>
    /// <param name="bigID"></param>
    public void LevelFinish(int bigID)
    {
        string clevel = string.Format("level_{0}", bigID);
        IniAnroid();
        jo.Call("finishLevel", new object[] { clevel });
    }

    /// <summary>
    /// 进行玩家充值成功后，调用此方法
    /// </summary>
    /// <param name="money"></param>
    /// <param name="productId"></param>
    /// <param name="num"></param>
    /// <param name="coin"></param>
    public void Pay(double money, string productId, int num, double coin)
    {
        IniAnroid();
        // The arguments cross JNI as a double, a string, an int and a double, in this order, to
        // "pay3".
        jo.Call("pay3", new object[] { money, productId, num, coin });
    }

    /// <summary>
    /// 进行自定义commbon事件统计，通知
    /// </summary>
    /// <param name="eventid"></param>
    public void CustomEvent(string eventid)
    {
        IniAnroid();
        jo.Call("CustomEvent", new object[] { eventid });
    }

    /// <summary>
    /// 进行自定义commbon事件统计，通知
    /// </summary>
    /// <param name="eventid"></param>
    /// <param name="key"></param>
    /// <param name="val"></param>
    public void CustomEventMap(string eventid, string key, string val)
    {
        IniAnroid();
        jo.Call("CustomEventMap", new object[] { eventid,key,val });
    }

    public void GetStandardTime()
    {
        IniAnroid();
        // The native value is read as milliseconds since 1970-01-01 and stored in curdateTime.
        long receiveData = jo.Call<long>("getStandardTime");
        curdateTime = MillisecondsToDateTime(receiveData);
    }

    /// <summary>
    /// Written only by GetStandardTime.
    /// </summary>
    private DateTime curdateTime;

    /// <summary>
    /// Returns the local device clock, not the time fetched by GetStandardTime.
    /// </summary>
    public DateTime NowTime
    {
        get
        {
            return DateTime.Now;
        }
    }


    /// <summary>
    /// Counts ticks from 1970-01-01 with no time-zone conversion and truncates to whole seconds;
    /// for example, 1970-01-01 00:01:30.9 gives 90. If an exception occurs, it returns 0.
    /// </summary>
    private ulong GetUnixSeconds(DateTime dt)
    {
        ulong retval = 0;
        try
        {
            DateTime st = new DateTime(1970, 1, 1);
            TimeSpan t = new TimeSpan(dt.Ticks - st.Ticks);
            retval = (ulong)t.TotalSeconds;
        }
        catch (Exception)
        {

        }
        return retval;
    }

    /// <summary>
    /// For example, 1500 gives 1970-01-01 00:00:01.5, with DateTimeKind Unspecified.
    /// </summary>
    private DateTime MillisecondsToDateTime(long dtVal)
    {
        DateTime dt = new DateTime(1970, 1, 1);
        dt = dt.AddMilliseconds(dtVal);
        return dt;
    }


    public float GetPayAmount()
    {
        IniAnroid();
        // PurchaserManager reads this as the player's total paid amount.
        return jo.Call<float>("getPayAmount");
    }

    public float GetNoAdAmount()
    {
        IniAnroid();
        // PurchaserManager reads this as the paid total at which ads are removed.
        return jo.Call<float>("getNoAdAmount");
    }

    /// <summary>
    /// 调用退出游戏界面，直接调用一次
    /// </summary>
    public void ExitSDK()
    {
        IniAnroid();
        jo.Call("exit");
    }

    /// <summary>
    /// Set true before the store opens and cleared in GotoMarketCallBack.
    /// </summary>
    public bool IsGotoMarket;
    public void GotoMarket()
    {
        IsGotoMarket = true;
        IniAnroid();
        jo.Call("gotoMarket");
    }

    public void GameFourum()
    {
        IniAnroid();
        jo.Call("gameForum");
    }

    public void Share(string appname)
    {
        IniAnroid();
        jo.Call("share", new object[] { appname });
    }

    public void CallPhone(string phonenumber)
    {
        IniAnroid();
        jo.Call("callPhone", new object[] { phonenumber });
    }

    /// <summary>
    /// 输入文本复制到剪切板
    /// </summary>
    /// <param name="content">需要复制的文本内容</param>
    /// <returns>成功返回true, 反之false</returns>
    public bool CopyContent(string content)
    {
        IniAnroid();
        return jo.Call<bool>("copyContent", new object[] { content });
    }

    public bool skipQQChat(string number)
    {
        IniAnroid();
        return jo.Call<bool>("skipQQChat", new object[] { number });
    }

    public bool joinQQGroup(string qqgroup)
    {
        // The Java call's result is not read; this method returns false.
        IniAnroid();
        jo.Call("joinQQGroup", new object[] { qqgroup });
        return false;
    }

    /// <summary>
    /// 判断是否有广告模块
    /// </summary>
    /// <returns></returns>
    public bool IncludeAD()
    {
        IniAnroid();
        return jo.Call<bool>("includeAD");
    }

    /// <summary>
    /// 判断是否有视频播放资源
    /// </summary>
    /// <param name="eventtype"></param>
    /// <returns>广告状态值</returns>
    public int HasAwardVideoAD(string eventtype)
    {
        IniAnroid();
        return jo.Call<int>("hasAwardVideoAD", new object[] { eventtype });
    }

    public bool ShowState(string key)
    {
        IniAnroid();
        return jo.Call<bool>("showState", new object[] { key });
    }

    public bool ShowLogin()
    {
        IniAnroid();

        return jo.Call<bool>("showLogin");
    }

    public bool ShowBuy()
    {
        IniAnroid();

        return jo.Call<bool>("showBuy");
    }

    public bool ShowMarket()
    {
        IniAnroid();

        return jo.Call<bool>("showMarket");
    }

    public bool ShowAdTip()
    {
        IniAnroid();

        return jo.Call<bool>("showADTip");
    }

    /// <summary>
    /// 输入的CDKEY兑换成奖励
    /// </summary>
    public void UseCDKEY(string code)
    {
        IniAnroid();
        jo.Call("useCDKEY", new object[] { code });
    }

    /// <summary>
    /// 购买道具
    /// </summary>
    /// <param name="product"></param>
    public void BuyProduct(Product product)
    {
        IniAnroid();
        // The float price is truncated to an int, so 6.9 becomes 6. The arguments go to "pay" in
        // this order: price, id, name, description.
        jo.Call("pay", new object[] { (Int32)product.price, product.productId, product.productName, product.productDesc });
    }

    /// <summary>
    /// 检查是否有没消耗的支付项目
    /// </summary>
    public void CheckPay()
    {
        IniAnroid();
        jo.Call("checkPay");
    }

    /// <summary>
    /// 显示banner广告
    /// </summary>
    /// <param name="eventtype">自定义事件</param>
    /// <param name="isbottom">是否属于底部</param>
    public void ShowBannerAd(string eventtype = "main", bool isbottom = true)
    {

        IniAnroid();
        // Only isbottom reaches the native side, choosing between the bottom and top banner
        // methods; eventtype is not sent.
        if (isbottom)
            jo.Call("openBannerADBottom");
        else
            jo.Call("openBannerADTop");
    }

    /// <summary>
    /// 隐藏banner广告
    /// </summary>
    public void HideBannerAd()
    {
        IniAnroid();
        jo.Call("closeBannerAD");
    }

    /// <summary>
    /// 播放奖励视频
    /// </summary>
    /// <param name="eventtype"></param>
    public bool ShowAwardVideo(string eventtype)
    {
        IniAnroid();
        // The native boolean is passed back unchanged to GameADManager.ShowAwardVideo.
        return jo.Call<bool>("openAwardVideoAD", new object[] { eventtype });
    }


    /// <summary>
    /// 显示插屏广告，每个游戏界面请求一次
    /// </summary>
    public void ShowInterstitial(string eventtype)
    {
        IniAnroid();
        jo.Call("openInterstitialAD", new object[] { eventtype });
    }

    /// <summary>
    /// 显示插屏视频，每个游戏界面请求一次
    /// </summary>
    /// <param name="eventtype"></param>
    public void ShowInterstitialVideoAd(string eventtype)
    {
        IniAnroid();
        jo.Call("showInterstitialVideoAd", new object[] { eventtype });
    }

    #region Native 广告
    public bool HasNative(string eventtype)
    {
        IniAnroid();
        return jo.Call<bool>("hasNative", new object[] { eventtype});
    }

    public void ShowNativeAd(string eventType, int x, int y, int w, int h)
    {
        IniAnroid();
        // Position and size are passed as ints without any conversion.
        jo.Call("showNativeAd", new object[] { eventType, x, y, w, h });
    }

    public void HideNativeAd()
    {
        IniAnroid();
        jo.Call("hideNativeAd");
    }

    public void CloseNativeAd()
    {
        IniAnroid();
        jo.Call("closeNativeAd");
    }

    public void SetNativeAdSize(int width, int height)
    {
        IniAnroid();
        jo.Call("setNativeAdSize", new object[] { width, height });
    }

    #endregion

    /// <summary>
    /// This method and the ones that follow up to GotoMarketCallBack each take one string from the
    /// native side and only forward it to the matching singleton.
    /// </summary>
    public void CheckPayCallBack(string productId)
    {
        PurchaserManager.instance.CheckPayCallBack(productId);
    }

    public void OnPurchaseSuccess(string productId)
    {
        PurchaserManager.instance.OnPurchaseSuccess(productId);
    }

    public void OnPurchaseFailed(string msg)
    {
        PurchaserManager.instance.OnPurchaseFailed(msg);
    }

    public void ShowAwardVideoCallBack(string msg)
    {
        // Continues the rewarded-video flow in GameADManager; it is expected before
        // AwardVideoClose for the same type.
        GameADManager.instance.ShowAwardVideoCallBack(msg);
    }

    public void AwardVideoClose(string msg)
    {
        GameADManager.instance.AwardVideoClose(msg);
    }

    /// <summary>
    /// 兑换码兑换结果
    /// </summary>
    /// <param name="productId">商品ID</param>
    public void UseRedemptionSuccess(string productId)
    {
        PurchaserManager.instance.UseRedemptionSuccess(productId);
    }

    /// <summary>
    /// 兑换码失败
    /// </summary>
    /// <param name="msg">失败原因</param>
    public void UseRedemptionFailed(string msg)
    {
        PurchaserManager.instance.UseRedemptionFailed(msg);
    }
    public void GotoMarketCallBack(string productId)
    {
        // Ends the flag started in GotoMarket.
        IsGotoMarket = false;
        Debug.LogError("评价结束 需要送金币 并且保存状态");
    }
    #region configcenter
    /// <summary>
    /// 获取字符串配置
    /// </summary>
    public string GetConfigString(string key)
    {
        // Each config getter calls its type-specific Java method, and the generic type of Call
        // must match that Java method's return type.
        IniAnroid();
        return jo.Call<string>("GetConfigString", new object[] { key });
    }

    /// <summary>
    /// 获取int配置
    /// </summary>
    public int GetConfigInt(string key)
    {
        IniAnroid();
        return jo.Call<int>("GetConfigInt", new object[] { key });
    }

    /// <summary>
    /// 获取Long配置
    /// </summary>
    public Int64 GetConfigLong(string key)
    {
        IniAnroid();
        return jo.Call<Int64>("GetConfigLong", new object[] { key });
    }

    /// <summary>
    /// 获取float配置
    /// </summary>
    public float GetConfigFloat(string key)
    {
        IniAnroid();
        return jo.Call<float>("GetConfigFloat", new object[] { key });
    }

    /// <summary>
    /// 获取double配置
    /// </summary>
    public double GetConfigDouble(string key)
    {
        IniAnroid();
        return jo.Call<double>("GetConfigDouble", new object[] { key });
    }

    /// <summary>
    /// 获取bool配置
    /// </summary>
    public bool GetConfigBoolean(string key)
    {
        IniAnroid();
        return jo.Call<bool>("GetConfigBoolean", new object[] { key });
    }
    #endregion
}
