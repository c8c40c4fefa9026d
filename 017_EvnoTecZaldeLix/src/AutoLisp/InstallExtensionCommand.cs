/*
 * Part of an install command; declares the ICommand CanExecuteChanged event that WPF command
 * sources subscribe to.
 */
using System;
using System.Windows.Input;

namespace EvnoTec.ZaldeLix.AutoLisp
{
	public partial class InstallExtensionCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
    }
}
