/*
 * Gives the ribbon view models INotifyPropertyChanged. NotifyPropertyChanged raises the instance
 * event with the given property name and does nothing when no handler is attached.
 */
using System.ComponentModel;

namespace EvnoTec.ZaldeLix.Ribbon
{
    internal class ViewModelBase : INotifyPropertyChanged
    {
        public static event PropertyChangedEventHandler ToolBoxPropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
