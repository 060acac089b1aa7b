/*
 * Keeps session counters that decide when interstitial ads are shown and how many undo steps
 * remain. Update adds up idle time whenever the in-game flag is off and shows the no-action
 * interstitial once that time passes the threshold. SetIsGameState(true) and ResetNoActionTime
 * restart the idle timer. RecordBackToHome shows the home interstitial on every second call, while
 * the pass-level and backstep counters are only stored and read here.
 */
using UnityEngine;


public class GamePlayData : MonoSingleton<GamePlayData>
{
    /// <summary>
    /// Seconds of idle time before the no-action interstitial; with 45, the ad fires on the first
    /// frame past 45 seconds and the timer restarts from zero.
    /// </summary>
    private readonly float NoActionADTime = 45;
    /// <summary>
    /// Calls to RecordBackToHome needed for the home interstitial: with 2, the first call only
    /// counts and the second shows the ad and resets the count.
    /// </summary>
    private readonly int BackToHomeADTimes = 2;
    public readonly int PassLevelTimes = 3;
    private readonly int BackStepTimes = 3;
    public const  float INTERSTITIAL_INTERNAL_NO_ACTION = 30;
    /// <summary>
    /// banner广告时间
    /// </summary>
    private const  float BANNER_INTERNAL = 30;
    /// <summary>
    /// 插屏广告时间--胜利
    /// </summary>
    private const int INTERSTITIAL_SUCCESS_INTERNAL = 2;
    /// <summary>
    /// 插屏广告时间--失利
    /// </summary>
    private const int INTERSTITIAL_DEFEAT_INTERNAL = 1;
    /// <summary>
    /// 开屏广告
    /// </summary>
    private const string AD_SPLASH = "splash";
    /// <summary>
    /// banner广告
    /// </summary>
    private const string AD_BANNER = "main";
    /// <summary>
    /// 插屏广告
    /// </summary>
    private const string AD_SWITCH_IN = "switchin";
    /// <summary>
    /// 支付成功播放广告
    /// </summary>
    private const string AD_CANCEL_PAY = "pay";
    /// <summary>
    /// 退出游戏广告
    /// </summary>
    private const string AD_EXIT_GAME = "exit";
    /// <summary>
    /// 过关广告
    /// </summary>
    private const string AD_PASS_LEVEL = "end";
    /// <summary>
    /// 关卡失败广告
    /// </summary>
    private const string AD_LEVEL_DEFEAT = "failed";
    /// <summary>
    /// 无操作步数广告
    /// </summary>
    private const string AD_NO_ACTION = "noaction";
    /// <summary>
    /// 复活广告
    /// </summary>
    public const string AD_REVIVE = "relive";
    /// <summary>
    /// 回首页广告
    /// </summary>
    private const string AD_GO_HOME = "home";
    
    
    //无操作时间记录
    float noActionTime;
    int backToHomeTimes;
    int passLevelTimes;

    /// <summary>
    /// Remaining undo steps; Start overwrites the initial 1 with BackStepTimes.
    /// </summary>
    int backstepTimes = 1;

    /// <summary>
    /// True while a level is being played; the idle timer only runs while this is false.
    /// </summary>
    bool isGameState;



    // Start is called before the first frame update
    void Start()
    {
        backToHomeTimes = 0;
        noActionTime = 0;
        passLevelTimes = 0;
        backstepTimes = BackStepTimes;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isGameState)
        {
            noActionTime += Time.deltaTime;
            if (noActionTime > NoActionADTime)
            {
                noActionTime = 0;
                GameADManager.instance.ShowInterstitial(InterstitialAdType.noaction.ToString());
            }
        }

    }

    public int GetBackToHomeTimes()
    {
        return backToHomeTimes;
    }

    public void ResetBackToHomeTimes()
    {
        backToHomeTimes = 0;
    }

    public void RecordBackToHome()
    {
        backToHomeTimes++;
        if (backToHomeTimes >= BackToHomeADTimes)
        {
            backToHomeTimes = 0;
            Debug.Log("Call back to home Interstitial");
            GameADManager.instance.ShowInterstitial(InterstitialAdType.home.ToString());
        }
    }

    public void ResetNoActionTime()
    {
        noActionTime = 0;
    }

    public int GetPassLevelTimes()
    {
        return passLevelTimes;
    }

    public void RecordPassLevel()
    {
        passLevelTimes++;
    }

    public void ResetPassLevel()
    {
        passLevelTimes = 0;
    }

    public void SetIsGameState(bool isIngame)
    {
        // Entering gameplay clears idle time, so the idle count after leaving gameplay starts
        // fresh.
        if (isIngame)
        {
            noActionTime = 0;
        }
        isGameState = isIngame;
    }

    public void ResetBackstepTimes()
    {
        backstepTimes = BackStepTimes;
    }

    public int GetLeftBackstepTtimes()
    {
        return backstepTimes;
    }

    public void UseBackstep()
    {
        // Decrement then clamp, so calling this at zero leaves the count at zero.
        backstepTimes--;
        if (backstepTimes < 0)
        {
            backstepTimes = 0;
        }
    }
}
