using System;
using System.Windows.Input;

namespace EvnoTec.ZaldeLix.Ribbon
{
    /// <summary>
    /// Command of the toolbox menu that runs an action; it can always execute.
    /// </summary>
    internal class DelegateUICommand : ICommand
    {
        private readonly Action _execute;

        public DelegateUICommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return _execute != null;
        }

        public void Execute(object parameter)
        {
            _execute?.Invoke();
        }
    }
}
