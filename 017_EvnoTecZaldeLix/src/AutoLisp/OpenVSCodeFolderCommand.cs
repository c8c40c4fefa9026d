/*
 * Part of a folder-opening command; declares the ICommand CanExecuteChanged event that WPF command
 * sources subscribe to.
 */
using System;
using Microsoft.Win32;
using System.Windows.Input;

namespace EvnoTec.ZaldeLix.AutoLisp
{
	public partial class OpenVSCodeFolderCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
    }
}
