/*
 * Groups quick command rows under one toolbar panel with a header and a visibility flag; changing
 * Visible cascades to each row's IsEnabled, so the row controls follow the panel.
 */
using System.Collections.ObjectModel;

namespace EvnoTec.Windows
{
    /// <summary>
    /// 表示工具栏设置界面中的面板
    /// </summary>
    public class ToolBoxSettingsPanel : ViewModelBase
    {
        private string header = string.Empty;

        private bool visible = true;

        private ObservableCollection<ToolBoxSettingsCommandViewModel> items = new ObservableCollection<ToolBoxSettingsCommandViewModel>();

        /// <summary>
        /// 面板ID
        /// </summary>
        public string ElementID { get; set; }
    
        /// <summary>
        /// 面板显示名
        /// </summary>
        public string Header
        {
            get 
            { 
                return this.header; 
            }
            set
            {
                this.header = value;
                NotifyPropertyChanged("Header");
            }
        }

        /// <summary>
        /// 面板可见
        /// </summary>
        public bool Visible
        {
            get
            {
                return this.visible;
            }

            set
            {
                // Returning on an unchanged value avoids touching every item and raising a
                // notification, which would otherwise mark the settings as changed.
                if (this.visible == value)
                {
                    return;
                }

                this.visible = value;

                foreach (ToolBoxSettingsCommandViewModel item in items)
                {
                    item.IsEnabled = value;
                }

                NotifyPropertyChanged("Visible");
            }
        }
        
        /// <summary>
        /// 面板所包含的快速命令集合
        /// </summary>
        public ObservableCollection<ToolBoxSettingsCommandViewModel> Items
        {
            get
            {
                return this.items;
            }
            set
            {
                // A replacement collection is not synced with Visible; its rows keep their own
                // IsEnabled.
                this.items = value;
                NotifyPropertyChanged("Items");
            }
        }
    }
}
