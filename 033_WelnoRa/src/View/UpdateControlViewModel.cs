/*
 * Holds the version number, version text and ignore-button visibility that the update panel binds
 * to. Each setter stores the value and raises PropertyChanged with the property's name through
 * ViewModelBase.
 */
using System.Windows;

namespace WelnoRa.View
{
    public class UpdateControlViewModel : ViewModel.ViewModelBase
    {
        private string versionNumber = string.Empty;
        public string VersionNumber
        {
            get { return versionNumber; }
            set
            {
                versionNumber = value;

                // Raised even when the new value equals the old one.
                NotifyPropertyChanged("VersionNumber");
            }
        }

        private string versionInfo = string.Empty;
        public string VersionInfo
        {
            get { return versionInfo; }
            set
            {
                versionInfo = value;

                NotifyPropertyChanged("VersionInfo");
            }
        }


        /// <summary>
        /// The ignore-update button is visible until a caller sets this to something else.
        /// </summary>
        private Visibility ignoreUpdateButtonVisibility = Visibility.Visible;

        public Visibility IgnoreUpdateButtonVisibility
        {
            get { return ignoreUpdateButtonVisibility; }
            set
            {                
                ignoreUpdateButtonVisibility = value;

                NotifyPropertyChanged("IgnoreUpdateButtonVisibility");

            }
        }
    }
}
