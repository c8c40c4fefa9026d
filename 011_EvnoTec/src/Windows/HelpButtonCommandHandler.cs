/*
 * Command that passes its parameter to ComponentManager.InvokeHelp, always reports itself
 * executable, and raises CanExecuteChanged after each execution so bound controls requery.
 */
using System;
using System.Windows.Input;

namespace EvnoTec.Windows
{
	internal class HelpButtonCommandHandler : ICommand
	{
		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			ComponentManager.InvokeHelp(parameter);
			RaiseCanExecuteChanged();
		}

		private void RaiseCanExecuteChanged()
		{
			EventHandler handler = CanExecuteChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
