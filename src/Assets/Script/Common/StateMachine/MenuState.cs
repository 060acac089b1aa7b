/*
 * Menu state: entering it opens MenuUI and clears the GamePlayData game flag that GameState sets.
 * Leaving it closes MenuUI again.
 */
using UnityEngine;

namespace Assets.Script.Common.StateMachine
{
    public class MenuState : State
    {

        public static string StateName
        {
            get { return typeof(MenuState).Name; }
        }

        public override void Enter()
        {
            base.Enter();

            OpenMenuUI();
            MonoSingleton<GamePlayData>.Instance.SetIsGameState(false);
        }

        public override void Exit()
        {
            base.Exit();

            CloseMenuUI();
        }

        public override void Update()
        {
            base.Update();

        }

        void OpenMenuUI()
        {
            // UIManager takes the same name both as the prefab name under Prefabs/UI/ and as the
            // controller key.
            Singleton<UIManager>.Instance.ShowGameUI("MenuUI");
        }
        void CloseMenuUI()
        {
            Singleton<UIManager>.Instance.CloseGameUI("MenuUI");
        }
    }
}
