using System;
using System.Diagnostics;
using System.IO;

namespace EvnoTec.ZaldeLix.AutoLisp
{
    public partial class OpenVSCodeFolderCommand
    {
        /// <summary>The parameter is the dialog's context; the folder is the user's VS Code extensions folder.</summary>
        public bool CanExecute(object parameter)
        {
            return parameter is AutoLispExtInstallContext context && Directory.Exists(ExtensionsFolder(context));
        }

        /// <summary>Opens the extensions folder of VS Code (or of VS Code Insiders) in the file explorer.</summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                Process.Start(new ProcessStartInfo(ExtensionsFolder((AutoLispExtInstallContext)parameter)) { UseShellExecute = true });
            }
        }

        private static string ExtensionsFolder(AutoLispExtInstallContext context)
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return Path.Combine(home, context.IsVSCodeInsiders ? ".vscode-insiders" : ".vscode", "extensions");
        }
    }
}
