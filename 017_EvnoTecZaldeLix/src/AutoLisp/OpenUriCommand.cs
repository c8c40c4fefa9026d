/*
 * Part of a link-opening command; declares the ICommand CanExecuteChanged event that WPF command
 * sources subscribe to.
 */
using System;
using System.Windows.Input;

namespace EvnoTec.ZaldeLix.AutoLisp
{
	public partial class OpenUriCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
    }
}
