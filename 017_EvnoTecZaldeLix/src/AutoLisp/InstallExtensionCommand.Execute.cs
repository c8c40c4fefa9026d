using System.Diagnostics;

namespace EvnoTec.ZaldeLix.AutoLisp
{
    public partial class InstallExtensionCommand
    {
        /// <summary>The parameter is the dialog's context, which names the extension to install.</summary>
        public bool CanExecute(object parameter)
        {
            return parameter is AutoLispExtInstallContext context && !string.IsNullOrEmpty(context.AutolispExtDownloadUri);
        }

        /// <summary>
        /// Installs the AutoLISP extension with the VS Code command line (code, or code-insiders
        /// for the Insiders build).
        /// </summary>
        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            var context = (AutoLispExtInstallContext)parameter;
            string code = context.IsVSCodeInsiders ? "code-insiders" : "code";
            Process.Start(new ProcessStartInfo(code, "--install-extension \"" + context.AutolispExtDownloadUri + "\"") { UseShellExecute = true });
        }
    }
}
