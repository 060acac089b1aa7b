/*
 * Runs the play loop: loads a level, turns swipes on a block into copy moves, and decides when the
 * level is won or stuck. EnterGame and SetLevelInfo load the LevelConfig for the level id into a
 * Level and switch to Playing. Update reads input only in that state, raycasting to find the
 * pressed block by its numeric tag and copying it once the drag passes MinMoveDistance. After each
 * copy attempt, a full grid leads to OnLevelPassed and a stuck grid to OnLevelFailed; both leave
 * Playing, so input stops.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// Only Playing lets Update handle input; every other state ignores it.
/// </summary>
public enum GamePlayState
{
    WaitingStart,
    Playing,
    LevelSuccess,
    NoMove,
    Pause,
}

public class MyGameManager : MonoSingleton<MyGameManager>
{
    private Level _currentLevel;
    private ColoredBlock _currentSelectBlock;

    private int _currentLevelIndex = 1;
    public int CurrentLevelIndex { get { return _currentLevelIndex; } }

    private Vector2 _startMoveMousePos;
    /// <summary>
    /// The initial 2% of screen width is replaced in Start by width divided by ControlSensitivity;
    /// with a 1080-pixel screen and a sensitivity of 20, a swipe must pass 54 pixels.
    /// </summary>
    private float MinMoveDistance = Screen.width * 0.02f;

    /// <summary>
    /// True from a press on a block until a copy direction is taken.
    /// </summary>
    private bool _isInMoving = false;

    private GamePlayState _currentGameState = GamePlayState.WaitingStart;

    public GamePlayState GameState
    {
        get
        {
            return _currentGameState;
        }
    }

    private void Start()
    {
        Application.targetFrameRate = 60;
        MinMoveDistance = Screen.width / MonoSingleton<GameData>.Instance.ControlSensitivity;

        GameADManager.instance.Initialize();
        PurchaserManager.instance.Initialize();
        GameADManager.instance.ShowBannerAd("main",true);
    }


    /// <summary>
    /// 进入关卡
    /// </summary>
    /// <param name="levelID"></param>
    /// <param name="bRestart"></param>
    public void EnterGame(int levelID, bool bRestart = false)
    {
        // A fresh entry resets the game UI and reports a level start; a restart reports only a
        // restart event.
        if (!bRestart)
        {
            Singleton<MessageCenter>.Instance.SendNotification(MessageID.UI_GAME_RESET);
            InlandSdkTools.instance.LevelStart(levelID);
        }
        else
        {
            InlandSdkTools.instance.CustomEventMap(CustomEventType.restart.ToString(), "level", levelID.ToString());
        }

        // The Level object is reused when the same level is entered again, so its restart count
        // carries across restarts; a different id gets a new Level.
        if (_currentLevel == null || _currentLevelIndex != levelID)
        {
            _currentLevel = new Level();
        }
        _currentSelectBlock = null;
        _currentLevelIndex = levelID;

        SetLevelInfo(bRestart);
    }

    public void SetLevelInfo(bool bRestart)
    {
        // Loads the asset from Resources at Levels/<index>, for example Levels/12 for level 12.
        string name = string.Format("Levels/{0}", _currentLevelIndex);
        LevelConfig levelConfig = Resources.Load<LevelConfig>(name);

        if (bRestart)
        {
            _currentLevel.ReStartLevel(levelConfig);
        }
        else
        {
            _currentLevel.StartLevel(levelConfig);
        }
        ChangeGamePlayState(GamePlayState.Playing);
        // Unloading right after Init is possible because Init copies the cell values into its own
        // grid and list.
        Resources.UnloadAsset(levelConfig);
    }

    private void Update()
    {
        if (_currentGameState != GamePlayState.Playing)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            // Converts the pointer to a world point 16 units from the camera and casts a ray from
            // the camera through it, reaching up to 999 units.
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,16));
            
            RaycastHit hitInfo;
            bool isHit = Physics.Raycast(Camera.main.transform.position, mousePos - Camera.main.transform.position, out hitInfo, 999);

            if (isHit)
            {
                _isInMoving = true;
                _startMoveMousePos = Input.mousePosition;

                var hitObj = hitInfo.collider.gameObject;
                int colorIndex;
                // Blocks are identified by a numeric tag; hitting anything else cancels the drag.
                if (!int.TryParse(hitObj.tag, out colorIndex))
                {
                    _isInMoving = false;
                    return;
                }

                // An index that the level does not contain gives null here.
                _currentSelectBlock = _currentLevel.GetColoredBlockByIndex(colorIndex);
            }
        }

        if (Input.GetMouseButton(0) && _isInMoving)
        {
            // 水平
            if (Mathf.Abs(Input.mousePosition.x - _startMoveMousePos.x) > MinMoveDistance)
            {
                if (Input.mousePosition.x > _startMoveMousePos.x)
                {
                    _currentLevel.CopyBlocks(CopyDirection.Right, _currentSelectBlock);
                    _isInMoving = false;
                }
                else
                {
                    _currentLevel.CopyBlocks(CopyDirection.Left, _currentSelectBlock);
                    _isInMoving = false;
                }
            }
            // 垂直
            else if (Mathf.Abs(Input.mousePosition.y - _startMoveMousePos.y) > MinMoveDistance)
            {
                if (Input.mousePosition.y > _startMoveMousePos.y)
                {
                    _currentLevel.CopyBlocks(CopyDirection.Up, _currentSelectBlock);
                    _isInMoving = false;
                }
                else
                {
                    _currentLevel.CopyBlocks(CopyDirection.Down, _currentSelectBlock);
                    _isInMoving = false;
                }
            }

            // Runs once after any copy attempt, successful or not: a full grid wins, otherwise the
            // stuck check runs and also flags blocks that can no longer copy.
            if (!_isInMoving)
            {
                if (_currentLevel.IsFull())
                {
                    // Time is measured from the Level's last Init, so a restart resets it.
                    float usedTime = (Time.time - _currentLevel.StartTime);
                    OnLevelPassed(usedTime);
                }
                else if (_currentLevel.IsNoMove())
                {
                    OnLevelFailed();
                }
            }
        }
    }

    public Level GetCurrentLevel()
    {
        return _currentLevel;
    }

    /// <summary>
    /// 跳过当前关卡;进入下一关卡
    /// </summary>
    public void SkipCurrentLevel()
    {
        InlandSdkTools.instance.CustomEventMap(CustomEventType.skip.ToString(), "level", _currentLevelIndex.ToString());

        // Skipping records the level as passed with a used time of 1, then enters the next level
        // through the normal path.
        MonoSingleton<PlayerData>.Instance.PassLevel(_currentLevelIndex, 1);
        MonoSingleton<PlayerData>.Instance.NextLevel();
        EnterGame(MonoSingleton<PlayerData>.Instance.CurrentEnterLv);
        Singleton<MessageCenter>.Instance.SendNotification(MessageID.UI_GAME_SKIP_LEVEL_END);
    }

    public void OnLevelPassed(float usedTime)
    {
        Singleton<MessageCenter>.Instance.SendNotification(MessageID.UI_GAME_LEVEL_PASSED);

        InlandSdkTools.instance.LevelFinish(_currentLevelIndex);

        // On every 20th level (20, 40, and so on), the undo allowance is restored only if the
        // level was already finished; this check runs before PassLevel is called for it.
        if (_currentLevelIndex % 20 == 0 && MonoSingleton<PlayerData>.Instance.IsLevelFinished(_currentLevelIndex))
        {
            MonoSingleton<GamePlayData>.Instance.ResetBackstepTimes();
        }
        // Leaving Playing here stops Update from handling input while the end sequence runs.
        ChangeGamePlayState(GamePlayState.LevelSuccess);
        MonoSingleton<PlayerData>.Instance.PassLevel(_currentLevelIndex, usedTime);
        MonoSingleton<PlayerData>.Instance.NextLevel();
        MonoSingleton<GamePlayData>.Instance.RecordPassLevel();

        StartCoroutine(GameOver());
    }

    public void OnLevelFailed()
    {
        // NoMove stops input; UndoOneStep switches back to Playing.
        ChangeGamePlayState(GamePlayState.NoMove);
        SendPlayReplayAni();
    }

    public void ChangeGamePlayState(GamePlayState state)
    {
        _currentGameState = state;
    }

    public void ReStartLevelGame()
    {
        EnterGame(MonoSingleton<PlayerData>.Instance.CurrentEnterLv,true);

        // Restart hints are skipped once a hint was shown for this level. The first restart sends
        // one message, and every restart beyond TooManyRestartCount sends another: with a limit of
        // 3, restarts 4, 5 and later all send it.
        if (!_currentLevel.IsShowTips())
        {
            if (_currentLevel.CurrentRestartCount == 1)
            {
                Debug.Log("first restart");
                Singleton<MessageCenter>.Instance.SendNotification(MessageID.UI_GAME_RESTART_LEVEL_FIRST);
            }
            else if (_currentLevel.CurrentRestartCount > MonoSingleton<GameData>.Instance.TooManyRestartCount)
            {
                Debug.Log("too many restart");
                Singleton<MessageCenter>.Instance.SendNotification(MessageID.UI_GAME_RESTART_LEVEL_MANY);
            }
        }
    }

    public void UndoOneStep()
    {
        InlandSdkTools.instance.CustomEventMap(CustomEventType.undo.ToString(), "level", _currentLevelIndex.ToString());
        // The state goes back to Playing before the undo, so undoing from a stuck position
        // re-enables input.
        ChangeGamePlayState(GamePlayState.Playing);
        _currentLevel.BackOneStep();
    }

    void SendPlayReplayAni()
    {
        Singleton<MessageCenter>.Instance.SendNotification(MessageID.UI_GAME_GAMEFAILED);
    }

    void SendPlayHintAni()
    {
        Singleton<MessageCenter>.Instance.SendNotification(MessageID.UI_GAME_GAMEHINT);
    }

    void SendUndoEnable()
    {
        Singleton<MessageCenter>.Instance.SendNotification(MessageID.UI_GAME_UNDODISPLAY);
    }

    public IEnumerator GameOver()
    {
        // Waits 1 second before the success animation, then 2 more before the game over UI and
        // sound.
        yield return new WaitForSeconds(1.0f);
        MonoSingleton<GameDrawManager>.Instance.AddDrawAction(GameDrawManager.DrawActionType.Success);

        yield return new WaitForSeconds(2.0f);
        ShowGameOverUI();
        MonoSingleton<SoundManager>.Instance.PlayerSound("levelpass", 1.0f, 1.0f);
        // The evaluation screen is considered only when ShowMarket allows it, for CurrentEnterLv 6
        // or 11, when that level is not yet finished and the player has not evaluated.
        if (InlandSdkTools.instance.ShowMarket())
        {
            if (MonoSingleton<PlayerData>.Instance.CurrentEnterLv == 6 && !MonoSingleton<PlayerData>.Instance.IsLevelFinished(6) && !MonoSingleton<PlayerData>.Instance.IsPlayerEvaluated())
            {
                Singleton<UIManager>.Instance.ShowGameUI("EvaluationUI");

            }
            if (MonoSingleton<PlayerData>.Instance.CurrentEnterLv == 11 && !MonoSingleton<PlayerData>.Instance.IsLevelFinished(11) && !MonoSingleton<PlayerData>.Instance.IsPlayerEvaluated())
            {
                Singleton<UIManager>.Instance.ShowGameUI("EvaluationUI");

            }
        }
    }

    public void ShowGameOverUI()
    {
        Singleton<UIManager>.Instance.ShowGameUI("GameOverUI");
    }

    public void ShowTip()
    {
        if (_currentLevel != null)
        {
            // Restarts before setting the flag, so this restart can still send restart messages;
            // later restarts of the same level send none.
            ReStartLevelGame();
            _currentLevel.SetShowTips(true);
            InlandSdkTools.instance.CustomEventMap(CustomEventType.hint.ToString(), "level", _currentLevelIndex.ToString());
        }
    }

    public int GetCurrentLevelRestartCount()
    {
        if (_currentLevel != null)
        {
            return _currentLevel.CurrentRestartCount;
        }
        else
        {
            return 0;
        }
    }

    public void PauseGame()
    {
        // Clears all drawing and enters Pause, so Update ignores input until something such as
        // EnterGame or UndoOneStep sets Playing again.
        MonoSingleton<GameDrawManager>.Instance.AddDrawAction(GameDrawManager.DrawActionType.ClearAll);
        ChangeGamePlayState(GamePlayState.Pause);
    }

    public void ClearGame()
    {
        MonoSingleton<GameDrawManager>.Instance.AddDrawAction(GameDrawManager.DrawActionType.ClearAll);
    }

    public bool CanUseBackStep()
    {
        // Undo needs a current level with at least one applied move; the backstep allowance in
        // GamePlayData is not checked here.
        if (_currentLevel != null && _currentLevel.CanBackStep())
        {
            return true;
        }

        return false;
    }
}
