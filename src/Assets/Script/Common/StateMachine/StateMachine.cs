using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Common.StateMachine
{
    /// <summary>
    /// One current state plus a global state that runs beside it. The new state is made current
    /// before its Enter runs, so an Enter may change state again.
    /// </summary>
    public class StateMachine
    {
        private Dictionary<string, State> _states = new Dictionary<string, State>();
        private State _currentState;
        private State _globalState;

        public void AddState<T>() where T : State, new()
        {
            string name = typeof(T).Name;
            if (_states.ContainsKey(name))
                return;

            T state = new T();
            _states.Add(name, state);
            state.Create();
        }

        public void RemoveState<T>() where T : State
        {
            State state;
            if (!_states.TryGetValue(typeof(T).Name, out state))
                return;

            _states.Remove(typeof(T).Name);
            if (_currentState == state)
                _currentState = null;
            if (_globalState == state)
                _globalState = null;
            state.Destory();
        }

        /// <summary>
        /// Exits the current state, then makes the named one current and enters it, also when it is
        /// the current one. An unknown name is logged and changes nothing.
        /// </summary>
        public void ChangeState(string name)
        {
            State state = GetState(name);
            if (state == null)
                return;

            if (_currentState != null)
                _currentState.Exit();
            _currentState = state;
            state.Enter();
        }

        public void SetGlobalStateState(string name)
        {
            State state = GetState(name);
            if (state == null)
                return;

            if (_globalState != null)
                _globalState.Exit();
            _globalState = state;
            state.Enter();
        }

        public void Update()
        {
            if (_currentState != null)
                _currentState.Update();
            if (_globalState != null)
                _globalState.Update();
        }

        private State GetState(string name)
        {
            State state;
            if (!_states.TryGetValue(name, out state))
                Debug.LogError("StateMachine: no state named " + name);
            return state;
        }
    }
}
