/*
 * Backs the toolbox window's menu by mapping four lock options onto bits of the LOCKUI system
 * variable, and adds lock-all and unlock-all commands plus commands that call delegates supplied
 * by the view. Each getter reads the variable fresh and caches the bit in a field. Each setter
 * compares with that cache, flips one bit and raises a notification. The lock-all and unlock-all
 * commands write the variable directly without notifying, so RefreshMenu re-raises all six bound
 * properties to bring the menu up to date.
 */
using System;
using EvnoTec.ZaldeLix.ApplicationServices.Core;
using EvnoTec.ZaldeLix.EditorInput;

namespace EvnoTec.ZaldeLix.Ribbon
{
    internal class ToolBoxWindowViewModel : ViewModelBase
    {
        #region Static fields

        /// <summary>
        /// The four lock bits are 0x1 for fixed toolbar, 0x2 for fixed window, 0x4 for floated
        /// toolbar and 0x8 for floated window. LockAll, 0xf, is their union.
        /// </summary>
        public static readonly uint LockFloatedToolbar = 0x0004;
        public static readonly uint LockFixedToolbar = 0x0001;
        public static readonly uint LockFloatedWindow = 0x0008;
        public static readonly uint LockFixedWindow = 0x0002;
        public static readonly uint LockAll = 0x000f;
        public static readonly uint UnLockAll = 0x0000;
        public static readonly string LockUISystemVariableName = "LOCKUI";

        #endregion

        private bool _isLockFloatedToolbar = false;
        private bool _isLockFixedToolbar = false;
        private bool _isLockFloatedWindow = false;
        private bool _isLockFixedWindow = false;

        #region 对外接口

        /// <summary>
        /// These delegates may stay unset, because their handlers invoke them with ?. and then do
        /// nothing.
        /// </summary>
        public Action ShowToolBoxSetting { get; set; }

        public Action ShowToolBoxOpacitySetting { get; set; }

        public Action CloseToolBoxWindow { get; set; }

        #endregion

        #region 绑定属性

        public bool IsLockFloatedToolbar
        {
            get
            {
                // The cached field is refreshed only when this getter runs, so the setter's
                // comparison uses the value last read here, not a fresh read.
                _isLockFloatedToolbar = (LockUISystemVariable & LockFloatedToolbar) != 0;
                return _isLockFloatedToolbar;
            }
            set
            {
                if (_isLockFloatedToolbar == value)
                {
                    return;
                }

                // The other three lock properties follow this same get and set pattern, each on
                // its own bit.
                _isLockFloatedToolbar = value;
                SetSystemVariable(LockFloatedToolbar, _isLockFloatedToolbar);
                NotifyPropertyChanged("IsLockFloatedToolbar");
            }
        }

        public bool IsLockFixedToolbar
        {
            get
            {
                _isLockFixedToolbar = (LockUISystemVariable & LockFixedToolbar) != 0;
                return _isLockFixedToolbar;
            }
            set
            {
                if (_isLockFixedToolbar == value)
                {
                    return;
                }

                _isLockFixedToolbar = value;
                SetSystemVariable(LockFixedToolbar, _isLockFixedToolbar);
                NotifyPropertyChanged("IsLockFixedToolbar");
            }
        }

        public bool IsLockFloatedWindow
        {
            get
            {
                _isLockFloatedWindow = (LockUISystemVariable & LockFloatedWindow) != 0;
                return _isLockFloatedWindow;
            }
            set
            {
                if (_isLockFloatedWindow == value)
                {
                    return;
                }

                _isLockFloatedWindow = value;
                SetSystemVariable(LockFloatedWindow, _isLockFloatedWindow);
                NotifyPropertyChanged("IsLockFloatedWindow");
            }
        }

        public bool IsLockFixedWindow
        {
            get
            {
                _isLockFixedWindow = (LockUISystemVariable & LockFixedWindow) != 0;
                return _isLockFixedWindow;
            }
            set
            {
                if (_isLockFixedWindow == value)
                {
                    return;
                }

                _isLockFixedWindow = value;
                SetSystemVariable(LockFixedWindow, _isLockFixedWindow);
                NotifyPropertyChanged("IsLockFixedWindow");
            }
        }

        /// <summary>
        /// 全锁定
        /// </summary>
        public bool IsLockAllEnabled
        {
            get
            {
                // Enabled unless every bit is already set. For example, 0x7 leaves it enabled,
                // while 0xf disables it.
                return (LockUISystemVariable == LockAll) ? false : true;
            }
        }

        public bool IsUnLockAllEnabled
        {
            get
            {
                // Enabled unless the variable is already 0.
                return (LockUISystemVariable == UnLockAll) ? false : true;
            }
        }

        #endregion

        #region 内部方法

        private short LockUISystemVariable
        {
            get
            {
                object val = Application.GetSystemVariable(LockUISystemVariableName);
                if (val == null)
                {
                    // A missing variable counts as all unlocked.
                    return 0;
                }
                // This unboxing cast works only when the system variable is boxed as a short.
                return (short)val;
            }
        }

        #endregion

        #region Commands

        public DelegateUICommand ToolBoxSettingCommand
        {
            get;
            set;
        }

        public DelegateUICommand ToolBoxOpacityCommand
        {
            get;
            set;
        }

        public DelegateUICommand CloseToolBoxCommand
        {
            get;
            set;
        }

        public DelegateUICommand ToolBoxHelpCommand
        {
            get;
            set;
        }

        public DelegateUICommand LockAllCommand
        {
            get;
            set;
        }

        public DelegateUICommand UnLockAllCommand
        {
            get;
            set;
        }

        #endregion

        #region Construct

        public ToolBoxWindowViewModel()
        {
            // Each command just runs its handler below, so the view must set the Show and Close
            // delegates for those commands to do anything.
            ToolBoxSettingCommand = new DelegateUICommand(ToolBoxSettingCommandHandler);
            ToolBoxOpacityCommand = new DelegateUICommand(ToolBoxOpacityCommandHandler);
            CloseToolBoxCommand = new DelegateUICommand(CloseToolBoxCommandHandler);
            ToolBoxHelpCommand = new DelegateUICommand(ToolBoxHelpCommandHandler);

            LockAllCommand = new DelegateUICommand(LockAllCommandHandler);
            UnLockAllCommand = new DelegateUICommand(UnLockAllCommandHandler);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 刷新菜单项状态.
        /// </summary>
        public void RefreshMenu()
        {
            NotifyPropertyChanged("IsLockFloatedToolbar");
            NotifyPropertyChanged("IsLockFixedToolbar");
            NotifyPropertyChanged("IsLockFloatedWindow");
            NotifyPropertyChanged("IsLockFixedWindow");

            NotifyPropertyChanged("IsLockAllEnabled");
            NotifyPropertyChanged("IsUnLockAllEnabled");
        }

        #endregion

        #region 针对属性修改时判断与相应系统变量相关联 

        /// <summary>
        /// The variable is read fresh so that the other bits are kept. For example, 0x5 with
        /// LockFloatedWindow set becomes 0x5 | 0x8 = 0xD, and 0x5 with LockFixedToolbar cleared
        /// becomes 0x5 &amp; ~0x1 = 0x4.
        /// </summary>
        private void SetSystemVariable(uint lockType, bool bIsLock)
        {
            uint value = (uint)LockUISystemVariable;
            if (bIsLock)
            {
                value |= lockType;
            }
            else
            {
                value &= ~lockType;
            }

            Application.SetSystemVariable(LockUISystemVariableName, (int)value);
        }

        #endregion

        #region Private methods

        private void ToolBoxSettingCommandHandler()
        {
            ShowToolBoxSetting?.Invoke();
        }

        private void ToolBoxOpacityCommandHandler()
        {
            ShowToolBoxOpacitySetting?.Invoke();
        }

        private void CloseToolBoxCommandHandler()
        {
            CloseToolBoxWindow?.Invoke();
        }

        private void ToolBoxHelpCommandHandler()
        {
            // Opens help at the "TOOLBOX" topic.
            EvnoTec.ZaldeLix.ApplicationServices.Application.InvokeHelp(null, "TOOLBOX");
        }

        private void LockAllCommandHandler()
        {
            // Writes 15 directly. Bound menu items change only after RefreshMenu.
            Application.SetSystemVariable(LockUISystemVariableName, (int)LockAll);
        }

        private void UnLockAllCommandHandler()
        {
            Application.SetSystemVariable(LockUISystemVariableName, (int)UnLockAll);
        }
        #endregion

    }
}
