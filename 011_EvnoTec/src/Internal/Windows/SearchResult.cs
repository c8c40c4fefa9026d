/*
 * Defines a search-result ribbon command item, allowed in every host control kind, that carries a
 * Path string and raises a property-change notification under PathPropertyName whenever Path is
 * changed.
 */
using System.ComponentModel;
using EvnoTec.Windows;
namespace EvnoTec.Internal.Windows
{
    public class SearchResult : RibbonCommandItem
    {
        public static readonly string PathPropertyName = "Path";
        internal string CurPath { get; private set; }

        [DefaultValue(null)]
        public string Path
        {
            get { return CurPath; }
            set
            {
                // Strings compare by value here, so assigning an equal string raises no
                // notification.
                if (CurPath != value)
                {
                    CurPath = value;
                    NotifyPropertyChanged(PathPropertyName);
                }
            }
        }
        public SearchResult()
        {
            this.SupportedHostControls = RibbonItemHostControls.All;
        }
    }
}
