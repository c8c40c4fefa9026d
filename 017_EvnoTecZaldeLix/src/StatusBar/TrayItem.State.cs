using System;

namespace EvnoTec.ZaldeLix.StatusBar
{
    public partial class TrayItem
    {
        /// <summary>The state the item was last sent to; InitialState until then.</summary>
        public string CurrentState
        {
            get { return _currentState ?? InitialState; }
        }

        private string _currentState;

        /// <summary>
        /// Goes to a state; the callback, if any, runs once the item is in it.
        /// </summary>
        public void GoToState(string state, Action completed)
        {
            _currentState = state;
            completed?.Invoke();
        }
    }
}
