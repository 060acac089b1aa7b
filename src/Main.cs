/*
 * Boots the game from one persistent object. Awake keeps it and the UIRoot object alive across
 * scene loads, and Start runs Initialize. Initialize registers the four states, initializes the
 * config, sound, messaging and UI managers, switches to InitState and sets GlobalState as the
 * global state. Update then drives the scheduler and the state machine each frame and quits
 * through the SDK on Escape.
 */
using Assets.Script.Common.StateMachine;
using UnityEngine;

public class Main : MonoSingleton<Main>
{
    public StateMachine StateMachine = new StateMachine();
    public float time = 0f;
    
    private void Awake()
    {
        GameObject.DontDestroyOnLoad(gameObject);
        GameObject.DontDestroyOnLoad(GameObject.Find("/UIRoot"));
    }

    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;
        InitGameState();

        Singleton<ConfigManager>.Instance.LoadConfig();
        MonoSingleton<SoundManager>.Instance.Initialize();
        Singleton<MessageCenter>.Instance.Initialize();
        Singleton<UIManager>.Instance.Initialize();


        ChangeState(InitState.StateName);
        StateMachine.SetGlobalStateState(GlobalState.StateName);
    }

    private void Update()
    {
        Scheduler.Instance.Update();
        StateMachine.Update();
        // time is the sum of scaled frame times since this object's first Update.
        time += UnityEngine.Time.deltaTime;

        // ScreenDebug also listens for Escape, so the same key release toggles its debug panel.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            InlandSdkTools.instance.ExitSDK();
        }
    }

    public void ChangeState(string newStateName)
    {
        StateMachine.ChangeState(newStateName);
    }

    public void InitGameState()
    {
        StateMachine.AddState<InitState>();
        StateMachine.AddState<MenuState>();
        StateMachine.AddState<GameState>();
        StateMachine.AddState<GlobalState>();
    }

    public void UnInitGmaeState()
    {
        StateMachine.RemoveState<InitState>();
        StateMachine.RemoveState<MenuState>();
        StateMachine.RemoveState<GameState>();
        StateMachine.RemoveState<GlobalState>();
    }

    public void OnApplicationPause(bool isPause)
    {

    }

    public void OnApplicationQuit()
    {

    }
}
