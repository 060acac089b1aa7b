namespace Assets.Script.Common.StateMachine
{
    /// <summary>
    /// A state of the StateMachine, keyed by its type name. Create and Destory run when it is added
    /// and removed, Enter and Exit when it becomes current and stops being current.
    /// </summary>
    public abstract class State
    {
        public virtual void Create()
        {
        }

        public virtual void Destory()
        {
        }

        public virtual void Enter()
        {
        }

        public virtual void Exit()
        {
        }

        public virtual void Update()
        {
        }
    }
}
