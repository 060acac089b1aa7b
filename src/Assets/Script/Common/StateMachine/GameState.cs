/*
 * Defines the in-game state. On entry it starts the level chosen in PlayerData, may show an
 * interstitial ad, opens GameUI and sets the GamePlayData game flag. On exit it closes GameUI.
 */
namespace Assets.Script.Common.StateMachine
{
    public class GameState : State
    {
        public static string StateName
        {
            get { return typeof(GameState).Name; }
        }

        public override void Enter()
        {
            base.Enter();

            // EnterGame runs before the UI opens, so the level is started, and any ad shown,
            // before GameUI appears.
            EnterGame();
            OpenGameUI();
            MonoSingleton<GamePlayData>.Instance.SetIsGameState(true);
        }

        public override void Exit()
        {
            base.Exit();

            CloseGameUI();
        }

        public override void Update()
        {
            base.Update();
        }


        void OpenGameUI()
        {
            Singleton<UIManager>.Instance.ShowGameUI("GameUI");
        }

        void CloseGameUI()
        {
            Singleton<UIManager>.Instance.CloseGameUI("GameUI");
        }
        public void EnterGame()
        {
            MonoSingleton<MyGameManager>.Instance.EnterGame(MonoSingleton<PlayerData>.Instance.CurrentEnterLv);
            // When the count from GetPassLevelTimes exceeds the PassLevelTimes threshold, the
            // counter is reset and an "end" interstitial is requested.
            if (MonoSingleton<GamePlayData>.Instance.GetPassLevelTimes() > MonoSingleton<GamePlayData>.Instance.PassLevelTimes)
            {
                MonoSingleton<GamePlayData>.Instance.ResetPassLevel();
                GameADManager.instance.ShowInterstitialVideoAd(InterstitialVideoAdType.end.ToString());
            }
        }

    }
}
