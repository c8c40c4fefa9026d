using System.ComponentModel;

namespace WelnoRa.ViewModel
{
    /// <summary>
    /// Simple view model base class to be used for all respective view models.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {

        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
