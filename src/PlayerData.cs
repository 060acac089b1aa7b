/*
 * Keeps the player's level progress, per-level best times and star total in PlayerPrefs. The
 * entered level and the highest unlocked level both start at 1; LoadData (through Initialize)
 * reads them and SaveData writes them, and SaveData is called by NextLevel, ManualLevel and an
 * application pause. PassLevel writes per-level records at once under the key level plus the
 * number, but the star total it changes is stored only on the next SaveData. The class also picks
 * the app language from the system language and caches a device tier in Awake.
 */
using UnityEngine;

public class PlayerData : MonoSingleton<PlayerData>
{
    [System.Serializable]
    public class LevelData
    {
        public float passTime;
        public int stars;
    }


    /// <summary>
    /// Levels run from 1 to this value; NextLevel stops here, and IsAllLevelFinished checks only
    /// this level's record.
    /// </summary>
    public const int MAX_LEVEL_NUM = 237;
    
    private int _currentUnLockedLevel = 1;

    private int _currentEnterLv = 1;

    public System.Action SaveDataMsg = null;

    public int CurrentEnterLv
    {
        get
        {
            return _currentEnterLv;
        }
    }

    public int CurrentUnlockLevel
    {
        get
        {
            return _currentUnLockedLevel;
        }

        // The setter only raises the unlocked level; a lower value is ignored.
        set
        {
            if (value > _currentUnLockedLevel)
            {
                _currentUnLockedLevel = value;
            }
        }
    }

    public void LoadCurrentLevel()
    {
        _currentEnterLv = PlayerPrefs.GetInt("_currentEnterLv", 1);
    }

    public  void SaveCurrentLevel()
    {
        PlayerPrefs.SetInt("_currentEnterLv",_currentEnterLv);
    }

    public void LoadCurrentUnlockedLevel()
    {
        _currentUnLockedLevel = PlayerPrefs.GetInt("_currentUnLockedLevel", 1);
    }

    public void SaveCurrentUnlockedLevel()
    {
        PlayerPrefs.SetInt("_currentUnLockedLevel", _currentUnLockedLevel);
    }

    public void Initialize()
    {
        LoadData();
    }

    /// <summary>
    /// At the last level nothing changes and nothing is saved.
    /// </summary>
    public void NextLevel()
    {
 
        if (_currentEnterLv < MAX_LEVEL_NUM)
        {
            _currentEnterLv++;
            if (_currentEnterLv > _currentUnLockedLevel)
            {
                _currentUnLockedLevel = _currentEnterLv;
            }

            SaveData();
        }
    }


    /// <summary>
    /// Null until a language is set or first read.
    /// </summary>
    EAppLanguage? _currenLanguage;

    public EAppLanguage CurrentLanguage 
    {
        get
        {
            // The system language is taken on the first read, unless a language was set before.
            if (_currenLanguage == null)
            switch (Application.systemLanguage)
            {
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                case SystemLanguage.Chinese:
                    _currenLanguage = EAppLanguage.Chinese;
                    break;
                default:
                    _currenLanguage = EAppLanguage.English;
                    break;
            }
                return _currenLanguage.Value;
            }
        set => _currenLanguage = value;
    }



    public void SaveData()
    {
        SaveCurrentLevel();
        SaveCurrentUnlockedLevel();
        if (SaveDataMsg != null)
        {
            SaveDataMsg();
        }

        PlayerPrefs.SetInt("getstars" , playerGetStarNum);
    }

    public void LoadData()
    {
        LoadCurrentLevel();
        LoadCurrentUnlockedLevel();
        playerGetStarNum = PlayerPrefs.GetInt("getstars", 0);
      
    }



    public void OnApplicationPause(bool pause)
    {

        // Saving on pause keeps progress when the app goes to the background.
        if (pause)
        {

            SaveData();
        }
    }

    public void ManualLevel(int level)
    {
        // Only an unlocked level can be entered this way; a higher request is ignored and nothing
        // is saved.
        if (level <= _currentUnLockedLevel)
        {
            _currentEnterLv = level;
            SaveData();
        }
    }

    public void PassLevel(int level ,float time)
    {
        string key = "level" + level.ToString();

        if (PlayerPrefs.HasKey(key))
        {
            string jsStr = PlayerPrefs.GetString(key);

            LevelData oldData = JsonUtility.FromJson<LevelData>(jsStr);

            // A record is replaced only by a faster time, and the star total drops by the old
            // stars and rises by the new: 2 old stars and 3 new add 1.
            if(time < oldData.passTime)
            {
                playerGetStarNum -= oldData.stars;
                oldData.passTime = time;
                oldData.stars = CountLevelStars(level, time);
                playerGetStarNum += oldData.stars;

                string dataStr = JsonUtility.ToJson(oldData);
                Debug.Log("new Record . star is "+ oldData.stars + "  time is "+ oldData.passTime);

                PlayerPrefs.SetString(key, dataStr);
            }
        }
        else
        {
            LevelData newData = new LevelData();

            newData.passTime = time;
            newData.stars = CountLevelStars(level, time);

            string dataStr = JsonUtility.ToJson(newData);
            PlayerPrefs.SetString(key, dataStr);
            PlayerPrefs.SetString(key, dataStr);

            playerGetStarNum += newData.stars;
        }
    }

    public int CountLevelStars (int level , float time)
    {
        int stars = 1;

        // Levels up to 5 give 3 stars for any time.
        if(level <= 5)
        {
            stars = 3;

        }
        else
        {
            float threeStarTime;
            if (level < 64)
            {
                threeStarTime = (level - 10) * 2 + 30;
            }
            else
            {
                threeStarTime = (level - 64) * 3 + 40;
            }

            // For level 20 the limit is (20 - 10) * 2 + 30 = 50, so a time under 50 gives 3 stars,
            // 50 to 100 gives 2, and over 100 gives 1.
            if (time > threeStarTime * 2)
            {
                stars = 1;
            }
            else if(time < threeStarTime)
            {
                stars = 3;
            }
            else
            {
                stars = 2;
            }
        }

        return stars;
    }

    public LevelData GetLevelData (int level)
    {
        string jsStr = PlayerPrefs.GetString("level"+level.ToString());

        LevelData levelData = JsonUtility.FromJson<LevelData>(jsStr);

        return levelData;
    }

    public int GetPlayerGetStarNum()
    {
        return playerGetStarNum;
    }


    public bool IsAllLevelFinished()
    {
        // Only the last level's record is checked, not the earlier levels.
        if (PlayerPrefs.HasKey("level"+ MAX_LEVEL_NUM))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    int playerGetStarNum = 0;

    public bool CheckAndroidHighDevice()
    {
        int processorFrequency = SystemInfo.processorFrequency;   //CPU主频
        int systemMem = SystemInfo.systemMemorySize;    //系统内存

        // processorFrequency is in MHz and systemMemorySize in MB, so this asks for more than 2
        // GHz and at least 4 GB.
        if (processorFrequency > 2000 && systemMem >= 4096)
        {
            return true;
        }

        return false;
    }

    int deviceLevelCache = 0;
    public int GetDeviceLevel()
    {
       return deviceLevelCache;
    }


    /// <summary>
    /// The device tier is computed once here; GetDeviceLevel returns 1 for a high device and 0
    /// otherwise.
    /// </summary>
    private void Awake()
    {
        if (CheckAndroidHighDevice())
        {
            deviceLevelCache = 1;
        }
        else
        {
            deviceLevelCache = 0;
        }
    }


    public bool IsLevelFinished(int level)
    {
        if (PlayerPrefs.HasKey("level" + level))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void RecordPlayerEvaluate()
    {
        PlayerPrefs.SetInt("key_GotoMarket", 1);
    }

    public bool IsPlayerEvaluated()
    {
        // Only the key's presence counts, not its stored value.
        if (PlayerPrefs.HasKey("key_GotoMarket"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }



}
