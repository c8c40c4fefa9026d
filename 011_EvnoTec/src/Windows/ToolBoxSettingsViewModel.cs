/*
 * Single shared view model for the toolbar settings window. Host code plugs in delegates for
 * loading, saving, help and macro alias checks, while the window binds to the panels, display
 * style, column and icon size choices, and six commands. Any notification raised through
 * ViewModelBase, except SelectedPanel, enables Apply and sets a changed flag. Apply pushes the
 * display style to ComponentManager.ToolBox, calls Save, clears that flag and records the icon
 * size; Confirm and Cancel apply or roll back, then close through ToolBoxSettingService. Switching
 * display style also locks or restores the column choice.
 */
using System;
using System.Linq;
using System.Windows;
using EvnoTec.Internal.Windows;
using EvnoTec.Windows.Common;

namespace EvnoTec.Windows
{
    /// <summary>
    /// 工具栏设置的ViewModel类
    /// </summary>
    public class ToolBoxSettingsViewModel : ViewModelBase
    {
        #region 字段

        /// <summary>
        /// Set by any ToolBoxPropertyChanged notification and cleared after Apply; Confirm and
        /// Cancel use it to decide whether to save or roll back.
        /// </summary>
        private bool _IsSettingPropertyChanged = false;

        /// <summary>
        /// Lazy holds the single instance, and the private constructor means every access goes
        /// through Instance.
        /// </summary>
        private static Lazy<ToolBoxSettingsViewModel> _instance = new Lazy<ToolBoxSettingsViewModel>(() => { return new ToolBoxSettingsViewModel(); });

        private ToolboxSettingButtonStyle dispalyStyle = ToolboxSettingButtonStyle.IconOnly;

        private System.Collections.ObjectModel.ObservableCollection<ToolBoxSettingsPanel> panels = new System.Collections.ObjectModel.ObservableCollection<ToolBoxSettingsPanel>();

        private bool textVisible;

        private ToolBoxSettingsPanel selectedPanel;

        private System.Collections.ObjectModel.ObservableCollection<string> numberOfColumns;

        private bool numberOfColumnComboBoxEnable = true;

        private System.Collections.ObjectModel.ObservableCollection<string> iconSizes;

        private bool iconSizeComboBoxEnable;

        private string selectedIconSize = string.Empty;

        /// <summary>
        /// Column count remembered when TextOnly forces one column, restored when leaving TextOnly.
        /// </summary>
        private string lastSelectedColumn = string.Empty;

        private string selectedColumn = string.Empty;

        #endregion 字段

        #region 属性

        /// <summary>
        /// 设置窗口展示委托
        /// </summary>
        public Action<Window> Show { get; set; }

        /// <summary>
        /// 加载设置委托
        /// </summary>
        public Func<bool> Load { get; set; }

        /// <summary>
        /// 保持设置委托
        /// </summary>
        public Func<bool> Save { get; set; }

        /// <summary>
        /// 获得帮助委托
        /// </summary>
        public Action Help { get; set; }

        /// <summary>
        /// 判断宏别名是否重复的委托
        /// </summary>
        public Func<string, int> IsMacroAliasNameDuplicate { get; set; }

        /// <summary>
        /// 判断宏别名是否与已有命令重复委托
        /// </summary>
        public Func<string, string, string> IsMarcoAliaExisted { get; set; }

        /// <summary>
        /// 应用命令
        /// </summary>
        public ToolBoxDelegateCommand ToolBoxApplyCommand { get; set; }

        /// <summary>
        /// 确认命令
        /// </summary>
        public ToolBoxDelegateCommand ToolBoxConfirmCommand { get; set; }

        /// <summary>
        /// 取消命令
        /// </summary>
        public ToolBoxDelegateCommand ToolBoxCancelCommand { get; set; }

        /// <summary>
        /// 帮助命令
        /// </summary>
        public ToolBoxDelegateCommand ToolBoxHelpCommand { get; set; }

        /// <summary>
        /// 全选命令
        /// </summary>
        public ToolBoxDelegateCommand SelectAllCommand { get; set; }

        /// <summary>
        /// 全取消命令
        /// </summary>
        public ToolBoxDelegateCommand SelectNoneCommand { get; set; }

        /// <summary>
        /// 单例属性
        /// </summary>
        public static ToolBoxSettingsViewModel Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// 显示样式
        /// </summary>
        public ToolboxSettingButtonStyle DispalyStyle
        {
            get { return this.dispalyStyle; }

            set
            {
                if (this.dispalyStyle == value)
                {
                    return;
                }

                // Example: with SelectedColumn "3", switching to TextOnly stores "3", forces "1"
                // and disables the combo box; switching back to IconOnly or IconAndText restores
                // "3".
                if (ToolboxSettingButtonStyle.TextOnly == value)
                {
                    // 当前列数量
                    this.lastSelectedColumn = this.SelectedColumn;
                    this.SelectedColumn = "1";
                    this.NumberOfColumnComboBoxEnable = false;
                }
                else
                {
                    // Empty when TextOnly has not been chosen since the last Reset, so the current
                    // column stays.
                    if (!string.IsNullOrEmpty(this.lastSelectedColumn))
                    {
                        this.SelectedColumn = this.lastSelectedColumn;
                    }

                    this.NumberOfColumnComboBoxEnable = true;
                }

                // The icon size choice only applies to IconOnly, matching SetToolBoxPanelStatus,
                // which reads SelectedIconSize only in that case.
                this.IconSizeComboBoxEnable = (ToolboxSettingButtonStyle.IconOnly == value) ? true : false;

                // The field is written after the dependent properties, so their notifications go
                // out before DispalyStyle's own.
                this.dispalyStyle = value;
                NotifyPropertyChanged("DispalyStyle");
            }
        }

        /// <summary>
        /// 文本是否显示
        /// </summary>
        public bool TextVisible
        {
            get
            {
                return textVisible;
            }

            set
            {
                textVisible = value;
                NotifyPropertyChanged("TextVisible");
            }
        }

        /// <summary>
        /// 默认值
        /// 界面关闭的时候使用这个属性重置IconSize.
        /// </summary>
        private int DefaultIconSize
        {
            get;
            set;
        }

        /// <summary>
        /// 工具栏面板列表
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ToolBoxSettingsPanel> Panels
        {
            get { return this.panels; }

            set
            {
                this.panels = value;
                NotifyPropertyChanged("Panels");
            }
        }

        /// <summary>
        /// 当前工具栏面板
        /// </summary>
        public ToolBoxSettingsPanel SelectedPanel
        {
            get { return this.selectedPanel; }

            set
            {
                this.selectedPanel = value;
                NotifyPropertyChanged("SelectedPanel");
            }
        }

        /// <summary>
        /// 可选列数
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> NumberOfColumns
        {
            get { return this.numberOfColumns; }

            set
            {
                if (this.numberOfColumns == value)
                {
                    return;
                }

                this.numberOfColumns = value;
                NotifyPropertyChanged("NumberOfColumns");
            }
        }

        /// <summary>
        /// 列数是否允许选择
        /// </summary>
        public bool NumberOfColumnComboBoxEnable
        {
            get
            {
                return this.numberOfColumnComboBoxEnable;
            }

            set
            {
                if (this.numberOfColumnComboBoxEnable == value)
                {
                    return;
                }

                this.numberOfColumnComboBoxEnable = value;
                NotifyPropertyChanged("NumberOfColumnComboBoxEnable");
            }
        }

        /// <summary>
        /// 可选图标大小
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> IconSizes
        {
            get { return this.iconSizes; }

            set
            {
                if (this.iconSizes == value)
                {
                    return;
                }

                this.iconSizes = value;
                NotifyPropertyChanged("IconSizes");
            }
        }

        /// <summary>
        /// 图标大小是否允许选择
        /// </summary>
        public bool IconSizeComboBoxEnable
        {
            get
            {
                return this.iconSizeComboBoxEnable;
            }

            set
            {
                if (this.iconSizeComboBoxEnable == value)
                {
                    return;
                }

                this.iconSizeComboBoxEnable = value;
                NotifyPropertyChanged("IconSizeComboBoxEnable");
            }
        }

        /// <summary>
        /// 选择的图标大小
        /// </summary>
        public string SelectedIconSize
        {
            get
            {
                return this.selectedIconSize;
            }

            set
            {
                if (this.selectedIconSize == value)
                {
                    return;
                }

                this.selectedIconSize = value;
                NotifyPropertyChanged("SelectedIconSize");
            }
        }

        /// <summary>
        /// 选择的列数
        /// </summary>
        public string SelectedColumn
        {
            get
            {
                return this.selectedColumn;
            }

            set
            {
                if (this.selectedColumn == value)
                {
                    return;
                }

                this.selectedColumn = value;
                NotifyPropertyChanged("SelectedColumn");
            }
        }

        #endregion 属性

        #region 构造函数

        private ToolBoxSettingsViewModel()
        {
            this.ToolBoxApplyCommand = new ToolBoxDelegateCommand(Apply);
            this.ToolBoxConfirmCommand = new ToolBoxDelegateCommand(Confirm);
            this.ToolBoxCancelCommand = new ToolBoxDelegateCommand(Cancel);
            this.ToolBoxHelpCommand = new ToolBoxDelegateCommand(ToolBoxHelp);
            this.SelectAllCommand = new ToolBoxDelegateCommand(SelectAll);
            this.SelectNoneCommand = new ToolBoxDelegateCommand(SelectNone);

            // Subscribed before the defaults below are assigned, so those assignments already
            // reach OnToolBoxPropertyChange.
            ViewModelBase.ToolBoxPropertyChanged += OnToolBoxPropertyChange;

            // Columns are offered as the strings "1" to "5", with "1" selected; the icon sizes are
            // two localized labels, with the first selected.
            this.NumberOfColumns = new System.Collections.ObjectModel.ObservableCollection<string>() { "1", "2", "3", "4", "5" };
            this.SelectedColumn = this.numberOfColumns.FirstOrDefault();
            this.IconSizes = new System.Collections.ObjectModel.ObservableCollection<string>() { LocalizeRibbonText.Instance["ID_RB2195"], LocalizeRibbonText.Instance["ID_RB2196"] };
            this.SelectedIconSize = this.iconSizes.FirstOrDefault();
        }

        #endregion 构造函数

        #region 命令的处理方法

        /// <summary>
        /// 执行Apply命令
        /// </summary>
        private void Apply()
        {
            // Without a Save delegate nothing happens, so Apply stays enabled and the changed flag
            // stays set.
            if (null == this.Save)
            {
                return;
            }

            // The display style is pushed to the toolbox before saving; Save's result is not
            // checked, and the flag and Apply button are reset either way. Recording the icon size
            // last makes it the value Cancel rolls back to.
            this.SetToolBoxPanelStatus();
            this.Save();
            this.ResetToolBoxSettingButtonStatus();
            this.RecordDefaultDisplayStyle();
        }

        /// <summary>
        /// 执行Confirm命令
        /// </summary>
        private void Confirm()
        {
            // Unchanged settings skip Apply and only close the window.
            if (true == _IsSettingPropertyChanged)
            {
                this.Apply();
            }

            // Closing depends on ToolBoxSettingService.Init having been given the window.
            ToolBoxSettingService.Instance.CloseWindow();
        }

        /// <summary>
        /// 执行Cancel命令
        /// </summary>
        private void Cancel()
        {
            if (true == _IsSettingPropertyChanged)
            {
                // Only the icon size field is restored; other edits stay in this object and the
                // changed flag is not cleared.
                this.ResetDisplayStyle();
            }

            ToolBoxSettingService.Instance.CloseWindow();
        }

        /// <summary>
        /// 执行Help命令
        /// </summary>
        private void ToolBoxHelp()
        {
            if (null != this.Help)
            {
                this.Help();
            }
        }

        /// <summary>
        /// 执行SelectAll命令
        /// </summary>
        private void SelectAll()
        {
            this.MultipleSelect(true);
        }

        /// <summary>
        /// 执行SelectNone命令
        /// </summary>
        private void SelectNone()
        {
            this.MultipleSelect(false);
        }

        /// <summary>
        /// 执行SelectAll或者SelectNone命令
        /// </summary>
        /// <param name="bState">是否选择全部</param>
        private void MultipleSelect(bool bState)
        {
            // With no selected panel, both Select All and Select None do nothing.
            if (null == this.selectedPanel)
            {
                return;
            }

            foreach (ToolBoxSettingsCommandViewModel item in this.selectedPanel.Items)
            {
                item.CommandVisible = bState;
            }

            // Select All also shows a hidden panel, which through the panel's Visible setter
            // re-enables its rows; Select None leaves panel visibility unchanged.
            if (bState == true && null != this.selectedPanel && false == this.selectedPanel.Visible)
            {
                this.selectedPanel.Visible = true;
            }
        }


        #endregion 命令的处理方法

        #region 私有方法

        /// <summary>
        /// ToolBox属性改变的处理方法
        /// </summary>
        /// <param name="sender">触发该方法的对象</param>
        /// <param name="e">事件参数</param>
        private void OnToolBoxPropertyChange(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Sender and arguments are ignored, so any notification counts as an edit; the check
            // avoids reassigning when both values are already set.
            if (false == this.ToolBoxApplyCommand.IsEnabled || false == _IsSettingPropertyChanged)
            {
                this.ToolBoxApplyCommand.IsEnabled = true;
                _IsSettingPropertyChanged = true;
            }
        }

        /// <summary>
        /// 判断快速命令是否可见
        /// </summary>
        /// <param name="panel">面板列表</param>
        /// <returns>是否可见，true表示可见</returns>
        private bool CheckIsTheQuickCommandVisible(ToolBoxSettingsPanel panel)
        {
            // Returns true on the first visible row; an empty panel gives false.
            foreach (var tempComd in panel.Items)
            {
                if (tempComd.CommandVisible)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion 私有方法

        #region 公共方法

        /// <summary>
        /// 重置ToolBoxSettingsViewModel
        /// </summary>
        public void Reset()
        {
            // Fields are cleared directly, bypassing the setters, so no PropertyChanged
            // notification is raised and the settings are not marked changed.
            lastSelectedColumn = string.Empty;
            this.selectedPanel = null;
            this.panels.Clear();
        }

        /// <summary>
        /// 重置ToolBoxSettingsViewModel的ToolBoxSettingButton状态
        /// </summary>
        public void ResetToolBoxSettingButtonStatus()
        {
            // Marks the current settings as the saved baseline; later notifications enable Apply
            // again.
            this.ToolBoxApplyCommand.IsEnabled = false;
            _IsSettingPropertyChanged = false;
        }

        /// <summary>
        /// 记录显示样式的默认值
        /// </summary>
        public void RecordDefaultDisplayStyle()
        {
            // Stores the position of the current label in IconSizes, or -1 if it is not found.
            this.DefaultIconSize = IconSizes.IndexOf(this.SelectedIconSize);
        }

        /// <summary>
        /// 重置显示样式
        /// </summary>
        public void ResetDisplayStyle()
        {
            // Indexes outside 0 to 1, the range of the two icon sizes, fall back to 0: for
            // example, -1 becomes 0 and 1 stays 1. The field is written directly, so no
            // notification reaches the UI or the changed flag.
            this.selectedIconSize = IconSizes[(DefaultIconSize > 1 || DefaultIconSize < 0) ? 0 : DefaultIconSize];
        }

        /// <summary>
        /// 加载设置
        /// </summary>
        /// <returns>是否存储成功，true表示成功，false表示失败</returns>
        public bool LoadToolBoxSettings()
        {
            // A missing Load delegate counts as failure, the same as Load returning false.
            if (null == Load || false == Load())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 设置ToolBox的状态
        /// </summary>
        public void SetToolBoxPanelStatus()
        {
            // With no toolbox in ComponentManager the style is not applied, but Apply still calls
            // Save afterwards.
            if (null == ComponentManager.ToolBox)
            {
                return;
            }

            // IconAndText and TextOnly clear SmallIconOnly to null; only IconOnly sets it, and
            // only TextOnly uses HidePanel instead of CollapsePanels.
            switch (this.DispalyStyle)
            {
                case ToolboxSettingButtonStyle.IconAndText:
                    ComponentManager.ToolBox.ToolBoxPanelTextVisiblity = System.Windows.Visibility.Visible;
                    ComponentManager.ToolBox.AutoHideMode = RibbonAutoHideMode.CollapsePanels;
                    ComponentManager.ToolBox.SmallIconOnly = null;

                    break;
                case ToolboxSettingButtonStyle.IconOnly:
                    ComponentManager.ToolBox.ToolBoxPanelTextVisiblity = System.Windows.Visibility.Collapsed;
                    ComponentManager.ToolBox.AutoHideMode = RibbonAutoHideMode.CollapsePanels;
                    // True when the first icon size entry is selected, false for the second or
                    // when the label is not in the list.
                    ComponentManager.ToolBox.SmallIconOnly = (IconSizes.IndexOf(SelectedIconSize) == 0) ? true : false;

                    break;
                case ToolboxSettingButtonStyle.TextOnly:
                    ComponentManager.ToolBox.ToolBoxPanelTextVisiblity = System.Windows.Visibility.Visible;
                    ComponentManager.ToolBox.AutoHideMode = RibbonAutoHideMode.HidePanel;
                    ComponentManager.ToolBox.SmallIconOnly = null;

                    break;
                default:
                    break;
            }
        }

        #endregion 公共方法
    }
}
