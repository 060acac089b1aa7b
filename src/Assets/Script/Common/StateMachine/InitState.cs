/*
 * Startup state: on entry it loads PlayerData, then at once switches to MenuState. Its Exit and
 * Update add nothing beyond the base State.
 */
namespace Assets.Script.Common.StateMachine
{
    public class InitState : State
    {
        public static string StateName
        {
            get { return typeof(InitState).Name; }
        }

        public override void Enter()
        {
            base.Enter();

            LoadGameData();

            // The switch happens inside Enter, so InitState is left as soon as the data has
            // loaded.
            Main.Instance.ChangeState(MenuState.StateName);
        }

        public override void Exit()
        {
            base.Exit();

        }

        public override void Update()
        {
            base.Update();

        }

        void LoadGameData()
        {
            MonoSingleton<PlayerData>.Instance.LoadData();
        }

    }
}
