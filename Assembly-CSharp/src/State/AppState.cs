using System;

namespace State
{
    /// <summary>
    /// One state of the app; entering it runs its entry action.
    /// </summary>
    public class AppState
    {
        readonly Action onEnter;

        public AppState(Action onEnter)
        {
            this.onEnter = onEnter;
        }

        public void Enter()
        {
            onEnter();
        }
    }
}
