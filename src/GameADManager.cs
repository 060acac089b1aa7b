/*
 * Wraps the native ad bridge for game code: banner, interstitial and rewarded-video requests go to
 * InlandSdkTools only when the SDK reports an ad module, and most requests are also skipped once
 * the player's paid total reaches the no-ad threshold from PurchaserManager. Rewarded videos
 * follow a fixed order: PlayAwardVideo or ShowAwardVideo starts the video, the native side reports
 * back through InlandSdkTools into ShowAwardVideoCallBack, and then AwardVideoClose runs. Results
 * reach listeners through static events. While enabled, the component listens for changes to the
 * paid total and calls UpdateBannerState, so the banner is hidden once ads are bought off.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;


public class GameADManager : MonoBehaviour
{
    #region Singleton
    private static GameADManager m_Instance = null;
    /// <summary>
    /// Lazily attaches the component to the GameObject named "Main"; if that object does not exist,
    /// this returns null, so callers in such a scene get null.
    /// </summary>
    public static GameADManager instance
    {
        get
        {
            if (m_Instance == null)
            {
                var mainObj = GameObject.Find("Main");
                if (mainObj != null)
                    m_Instance = mainObj.AddComponent<GameADManager>();
            }
            return m_Instance;
        }
    }

    private void Awake()
    {
        // Keeps the first instance; a later component does not replace it, and nothing is
        // destroyed.
        if (m_Instance == null)
        {
            m_Instance = this;
        }
    }
    #endregion

    /// <summary>
    /// Set true after a banner request reaches the SDK and false after a hide; UpdateBannerState
    /// reads it to avoid showing the banner twice.
    /// </summary>
    private bool bannerstate;

    public bool IncludeAD
    {
        get
        {
            return InlandSdkTools.instance.IncludeAD();
        }
    }

    public bool IncentiveAd
    {
        get
        {
            return InlandSdkTools.instance.ShowState("incentive_ad");
        }
    }

    // 判断奖励视频类型是否可播放
    public bool HasAwardVideoAD(string eventtype)
    {
        int state = InlandSdkTools.instance.HasAwardVideoAD(eventtype);
        // Only native states 3 and 5 count as playable; any other value gives false.
        return state == 3 || state == 5;
    }

    /// <summary>
    /// Raised when isOpenAd is assigned, when a reward callback arrives, and just before
    /// PlayAwardVideo shows a video.
    /// </summary>
    public static event Action eventUpdateAdState;

    private bool _isopenad;
    /// <summary>
    /// 是否有广告在运行中 防止出现广告播放时切换音效
    /// </summary>
    public bool isOpenAd
    {
        get
        {
            return _isopenad;
        }

        set
        {
            // Every assignment raises the event, even when the value does not change.
            _isopenad = value;
            if (eventUpdateAdState != null)
                eventUpdateAdState();
        }
    }

    public bool NoAds()
    {
        // Both numbers come from the native side on every call; for example, a total of 6 against
        // a threshold of 6 returns true, so ads are suppressed.
        return PurchaserManager.instance.GetAllMonetary() >= PurchaserManager.NOAD_MONETARY;
    }

    private void OnDisable()
    {
        PurchaserManager.eventUpdateAllMonetary -= Purchaser_eventUpdateBanner;
    }

    private void OnEnable()
    {
        // Subscribed only while the component is enabled, and removed again in OnDisable.
        PurchaserManager.eventUpdateAllMonetary += Purchaser_eventUpdateBanner;
    }

    private void Purchaser_eventUpdateBanner()
    {
        UpdateBannerState();
    }

    public void Initialize()
    {
        IniAds(true);
    }

    public void IniAds(bool isgdpr)
    {
        // Non-mobile platforms return here, so no native queries run in the editor or on desktop.
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return;
        }

        isOpenAd = false;
        // The results are discarded; the loop only sends one hasAwardVideoAD query for each
        // AwardAdType name.
        foreach (AwardAdType adtype in Enum.GetValues(typeof(AwardAdType)))
        {
            HasAwardVideoAD(adtype.ToString());
        }
    }

    public void ShowBannerAd(string eventtype = "main", bool isbottom = true)
    {
        if (!IncludeAD || NoAds())
        {
            return;
        }
        InlandSdkTools.instance.ShowBannerAd(eventtype, isbottom);
        // Set after the call no matter what the native side did with the request.
        bannerstate = true;
    }

    public void HideBannerAd()
    {
        InlandSdkTools.instance.HideBannerAd();
        bannerstate = false;
    }

    public bool ShowAwardVideo(string eventtype)
    {
        if (!IncludeAD)
        {
            return false;
        }
        // Cleared before each show so a later reward callback marks this attempt.
        getaward = false;
        bool state = InlandSdkTools.instance.ShowAwardVideo(eventtype);
        return state;
    }

    private bool getaward;
    public static event Action<string> eventAwardVideoCallBack;
    public static event Action eventAwardVideoClose;

    public void ShowAwardVideoCallBack(string msg)
    {
        //添加自定义统计
        InlandSdkTools.instance.CustomEvent("AD_Finish_" + msg);
        if (eventUpdateAdState != null)
            eventUpdateAdState();
        getaward = true;
        if (eventAwardVideoCallBack != null)
        {
            eventAwardVideoCallBack(msg);
        }
    }

    public void AwardVideoClose(string msg)
    {
        // Acts only for a non-empty name that matches an AwardAdType member; it refreshes that
        // type's ad state and clears getaward before raising the close event.
        if (msg != string.Empty && IsAwardType(msg))
        {
            HasAwardVideoAD(msg);
            if (getaward)
            {
                getaward = false;
            }
            if (eventAwardVideoClose != null)
                eventAwardVideoClose();
        }
    }

    private bool IsAwardType(string msg)
    {
        // With a string argument, Enum.IsDefined matches member names exactly, with case counting.
        return Enum.IsDefined(typeof(AwardAdType), msg);
    }

    #region 选择性播放的广告

    /// <summary>
    /// 播放插屏广告
    /// </summary>
    /// <param name="eventtype">关联后台事件</param>
    public void ShowInterstitial(string eventtype)
    {
        if (!IncludeAD)
        {
            return;
        }

        bool removeads = NoAds();
        if (removeads)
            return;
        InlandSdkTools.instance.ShowInterstitial(eventtype);
    }

    /// <summary>
    /// 播放插屏视频
    /// </summary>
    /// <param name="eventtype">自定义事件</param>
    public void ShowInterstitialVideoAd(string eventtype)
    {
        if (!IncludeAD)
        {
            return;
        }

        bool removeads = NoAds();
        if (removeads)
            return;
        InlandSdkTools.instance.ShowInterstitialVideoAd(eventtype);
    }

    public void UpdateBannerState()
    {
        // Hides the banner when the threshold is met; otherwise it shows the default bottom "main"
        // banner only if one is not already marked as shown.
        bool removeads = NoAds();
        if (removeads)
        {
            HideBannerAd();
        }
        else
        {
            if (!bannerstate)
            {
                ShowBannerAd();
            }
        }
    }

    public void PlayAwardVideo(string eventtype)
    {
        // In the Windows editor, a finished reward is simulated by calling the reward callback and
        // then the close handler at once, with the event type as the message.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            ShowAwardVideoCallBack(eventtype);
            AwardVideoClose(eventtype);
            return;
        }
        // Having no network is only logged; the availability check below still runs.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {//没有网络
            Debug.LogError("这里提示没有网络");
        }

        if (HasAwardVideoAD(eventtype))
        {
            if (eventUpdateAdState != null)
                eventUpdateAdState();
            ShowAwardVideo(eventtype);
        }
        else
        {
            Debug.LogError("这里提示广告没有准备好");
        }
    }
    #endregion
}
