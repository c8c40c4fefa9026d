using System;
using System.Diagnostics;

namespace EvnoTec.ZaldeLix.AutoLisp
{
    public partial class OpenUriCommand
    {
        /// <summary>The parameter is the address to open (a download or help page of the dialog).</summary>
        public bool CanExecute(object parameter)
        {
            return parameter is string uri && Uri.IsWellFormedUriString(uri, UriKind.Absolute);
        }

        /// <summary>Opens the address in the default browser.</summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                Process.Start(new ProcessStartInfo((string)parameter) { UseShellExecute = true });
            }
        }
    }
}
