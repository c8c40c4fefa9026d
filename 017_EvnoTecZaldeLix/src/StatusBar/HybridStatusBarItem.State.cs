using System;

namespace EvnoTec.ZaldeLix.StatusBar
{
    public partial class HybridStatusBarItem
    {
        /// <summary>The state the item was last sent to; null until then.</summary>
        public string CurrentState { get; private set; }

        /// <summary>
        /// Goes to a state; the callback, if any, runs once the item is in it.
        /// </summary>
        public void GoToState(string state, Action completed)
        {
            CurrentState = state;
            completed?.Invoke();
        }
    }
}
