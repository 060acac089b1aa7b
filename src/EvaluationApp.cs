/*
 * Star-rating panel backed by two PlayerPrefs counters. OnEnable resets the choice to five stars,
 * OnChoosesStar changes it, and UpdateStarNum lights the first curstar star objects. Submitting
 * saves the rating; on Android a rating of 4 or more opens the app's store page through an intent,
 * and otherwise a localized hint is shown. SaveLevelFinish counts finished levels, and NeedRate
 * combines that count with the stored rating.
 */
using System;
using UnityEngine;

public class EvaluationApp : MonoBehaviour {
    [SerializeField]
    private GameObject[] obj_allstar;

    const string key_levelfinish = "key_levelfinish";
    const string key_ratescore = "key_ratescore";

    int curstar = 5;     

    void OnEnable()
    {
        curstar = 5;
        UpdateStarNum();
    }

    public void OnChoosesStar(int idx)
    {
        curstar = idx;
        UpdateStarNum();
    }

    void UpdateStarNum()
    {
        for (int i = 0; i < obj_allstar.Length; i++)
        {
            // For example, curstar 3 with five stars activates indices 0, 1 and 2 and hides 3 and
            // 4.
            obj_allstar[i].SetActive(i < curstar);
        }
    }

    public void OnClickedSubmit()
    {
        SaveCurRate(curstar);

        // A rating of 4 or more on any platform other than Android also falls through to the hint.
        if (curstar >= 4 && Application.platform == RuntimePlatform.Android)
        {
            string packageName = "com.android.vending";
            string appPackage = Application.identifier;
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_VIEW"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "market://details?id="+ appPackage);
            intentObject.Call<AndroidJavaObject>("setData", uriObject);
            // Restricts the intent to the package named above rather than letting any handler of
            // the market URI take it.
            intentObject.Call<AndroidJavaObject>("setPackage", packageName);
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
        else
        {
            Singleton<HintManager>.Instance.ShowHint(CommonFunction.GetConstString(46, MonoSingleton<PlayerData>.Instance.CurrentLanguage));
        }
    }

    public void OnClickedClose()
    {
        // Closing is saved as a 4, which makes later saves no-ops and keeps NeedRate false from
        // then on.
        SaveCurRate(4);
    }

    public static void SaveLevelFinish()
    {
        int count = PlayerPrefs.GetInt(key_levelfinish);
        // A missing key reads as 0, so the first call stores 1.
        PlayerPrefs.SetInt(key_levelfinish, ++count);
    }

    static int GetLevelFinish()
    {
        return PlayerPrefs.GetInt(key_levelfinish);
    }

    static void SaveCurRate(int score)
    {
        int lastRate = PlayerPrefs.GetInt(key_ratescore);
        // A stored 4 or more is final. For example, stored 2, then submit 5, stores 5 and resets
        // the count; a later submit of 1 is ignored.
        if (lastRate >= 4) return;

        PlayerPrefs.SetInt(key_ratescore, score);
        // Resetting the count makes NeedRate wait for another 11 finished levels after a low
        // rating.
        PlayerPrefs.SetInt(key_levelfinish, 0);
    }
    
    static int GetCurRate()
    {
        return PlayerPrefs.GetInt(key_ratescore);
    }

    public static bool NeedRate()
    {
        int lastrate = GetCurRate();
        // Asks when no rating is stored (PlayerPrefs returns 0 for a missing key) or when more
        // than 10 levels have been finished since a rating below 4.
        if(lastrate == 0 || (lastrate < 4 && GetLevelFinish() > 10))
        {
            return true;
        }

        return false;
    }
}
