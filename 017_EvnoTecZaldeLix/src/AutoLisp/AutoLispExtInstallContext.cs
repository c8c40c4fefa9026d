/*
 * Holds what the AutoLISP extension install view binds to: an Insiders-build flag and three link
 * strings, each settable only inside the class.
 */
using EvnoTec.Internal;
using Microsoft.Win32;
using System.Windows;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace EvnoTec.ZaldeLix.AutoLisp
{
	public class AutoLispExtInstallContext : INotifyPropertyChanged
    {
        #region "Visibility Binding"

        public bool IsVSCodeInsiders { get; private set; }

        #endregion

        #region "Properties"
        public string VSCodeDownloadUri { get; private set; }

        public string OnlineHelpUri { get; private set; }

        public string AutolispExtDownloadUri { get; private set; }

        #endregion

     
        /// <summary>
        /// Declared for INotifyPropertyChanged so WPF bindings can subscribe to property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
