using System;
using System.Windows.Input;

namespace EvnoTec.Windows
{
    /// <summary>
    /// Command of the ToolBox settings dialog: runs its action while IsEnabled is true, and tells
    /// bound buttons when IsEnabled changes.
    /// </summary>
    public class ToolBoxDelegateCommand : ICommand
    {
        private readonly Action _execute;
        private bool _isEnabled = true;

        public ToolBoxDelegateCommand(Action execute)
        {
            _execute = execute;
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value)
                {
                    return;
                }
                _isEnabled = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _isEnabled;
        }

        public void Execute(object parameter)
        {
            if (_isEnabled)
            {
                _execute?.Invoke();
            }
        }
    }
}
