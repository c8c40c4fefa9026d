/*
 * Holds one quick command row in the toolbar settings UI: display name, tooltip, editable alias,
 * visibility and enabled state, each raising change notification through the base class. Alias
 * validation is handed to the shared settings view model's delegates, and the window's focus check
 * calls UpdateQuickCommand or RecoveryQuickCommand to keep or undo an edit against the last
 * confirmed alias.
 */
namespace EvnoTec.Windows
{
    /// <summary>
    /// 工具栏设置快速命令对应的ViewModel类
    /// </summary>
    public class ToolBoxSettingsCommandViewModel : ViewModelBase
    {
        #region 字段

        /// <summary>
        /// Last alias accepted by the window's focus check; it starts empty, so a rollback before
        /// any accepted edit clears the alias.
        /// </summary>
        private string _lastConfirmedText = string.Empty;

        /// <summary>
        /// 名称
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// 提示
        /// </summary>
        private string nameToolTip = string.Empty;

        /// <summary>
        /// 自定义名
        /// </summary>
        private string quickCommand = string.Empty;

        private bool commandVisible;

        /// <summary>
        /// Starts true and is overwritten by the owning panel whenever the panel's Visible changes.
        /// </summary>
        private bool isEnabled = true;
        #endregion 字段
        #region 属性

        /// <summary>
        /// 快速命令ID
        /// </summary>
        public string ElementID { get; set; }

        /// <summary>
        /// 宏ID
        /// </summary>
        public string MacroElementID { get; set; }

        /// <summary>
        /// 快速命令显示名
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// 快速命令的提示
        /// </summary>
        public string NameToolTip
        {
            get
            {
                return nameToolTip;
            }

            set
            {
                nameToolTip = value;
                NotifyPropertyChanged("NameToolTip");
            }
        }

        /// <summary>
        /// 快速命令的自定义名
        /// </summary>
        public string QuickCommand
        {
            get
            {
                return this.quickCommand;
            }

            set
            {
                this.quickCommand = value;
                NotifyPropertyChanged("QuickCommand");
            }
        }

        /// <summary>
        /// 快速命令是否可见
        /// </summary>
        public bool CommandVisible
        {
            get
            {
                return this.commandVisible;
            }

            set
            {
                this.commandVisible = value;
                NotifyPropertyChanged("CommandVisible");
            }
        }

        /// <summary>
        /// 该命令是否可用。此处为了禁用属性界面中自定义名的相关控件。
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                this.isEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }
        #endregion 属性

        #region 非法输入检测

        /// <summary>
        /// 当新命令名输入不合法时恢复老的命令名
        /// </summary>
        public void RecoveryQuickCommand()
        {
            // Setting through the property raises notification, so the bound text box shows the
            // restored alias.
            QuickCommand = _lastConfirmedText;
        }

        /// <summary>
        /// 存储新命令名
        /// </summary>
        public void UpdateQuickCommand()
        {
            _lastConfirmedText = QuickCommand;
        }

        #endregion 非法输入检测

        #region 宏命令名检测
        /// <summary>
        /// 检测命令名有效性
        /// </summary>
        public int IsMacroAliasNameDuplicate()
        {
            // Returns the code from the settings view model's delegate for the current alias; the
            // window treats 0 as no duplicate.
            return ToolBoxSettingsViewModel.Instance.IsMacroAliasNameDuplicate(this.quickCommand);
        }

        /// <summary>
        /// 检查宏名别名是否与已有命令重复
        /// </summary>
        public string IsMarcoAliaExisted()
        {
            // Sends the alias together with this row's macro id; the window treats a non-empty
            // result as a collision.
            return ToolBoxSettingsViewModel.Instance.IsMarcoAliaExisted(this.quickCommand, this.MacroElementID);
        }

        #endregion 宏命令名检测
    }
}
