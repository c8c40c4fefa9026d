/*
 * Settings window for automatic patch checks. It loads the stored auto-check flag and the day,
 * week or month frequency from SettingRegreditCfg into the check box and radio buttons. On
 * confirm, it writes both values back together, but only when either one changed. All three ways
 * out (close, cancel, confirm) go through CloseSettingDialog, which ends the whole application in
 * Config mode instead of closing just this window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelnoRa.View
{
    /// <summary>
    /// settingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SettingDialog : Window
    {
        /// <summary>
        /// Values as loaded at open time; ConfirmClick compares against them to decide whether to
        /// save.
        /// </summary>
        private int m_iAutoUpdate = 0;
        private int m_iDayCheck = 0;

        public SettingDialog()
        {
            InitializeComponent();
            Init();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            CloseSettingDialog();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the borderless window be dragged by pressing the left button on the grid.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        private void Init()
        {
            Model.SettingRegreditCfg setting = Model.SettingRegreditCfg.Instance;
            m_iAutoUpdate = (int)setting.AutoState;
            m_iDayCheck = (int)setting.DayCheck;

            // Only 1 counts as enabled; any other stored state leaves the box unchecked.
            checkBox.IsChecked = (m_iAutoUpdate == 1);
            // A stored frequency outside the three cases leaves every radio button unchecked.
            switch ((Model.SettingRegreditCfg.CheckFrequency)m_iDayCheck)
            {
                case Model.SettingRegreditCfg.CheckFrequency.AutoCheckDay:
                    dayCheck.IsChecked = true;
                    break;
                case Model.SettingRegreditCfg.CheckFrequency.AutoCheckWeek:
                    weekCheck.IsChecked = true;
                    break;
                case Model.SettingRegreditCfg.CheckFrequency.AutoCheckMonth:
                    monthCheck.IsChecked = true;
                    break;
            }
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            // Day (0) is also the fallback when no radio button is checked.
            int iDayCheck = 0;  //日
            if (dayCheck.IsChecked.GetValueOrDefault() == true)
            {
                iDayCheck = 0;
            }
            else if (weekCheck.IsChecked.GetValueOrDefault() == true)
            {
                iDayCheck = 1;
            }
            else if (monthCheck.IsChecked.GetValueOrDefault())
            {
                iDayCheck = 2;
            }

            int iAutoCheck = checkBox.IsChecked.GetValueOrDefault() ? 1 : 0;   //是否自动检测需要下载的最新补丁更新

            //有修改自动检查 日周月检查 同时修改
            if (iAutoCheck != m_iAutoUpdate || iDayCheck != m_iDayCheck)
            {
                // Both values are written in one call, even if only one of them changed.
                Model.SettingRegreditCfg.Instance.SetCheckFrequency(iAutoCheck, iDayCheck);
            }

            CloseSettingDialog();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {           
            CloseSettingDialog();
        }

        private void CloseSettingDialog()
        {
            // In Config mode the dialog is what the application is showing, so closing it shuts
            // the application down.
            if(Model.LocalConfig.Instance.Mode == Model.LocalConfig.ModeType.Config)
            {
                Application.Current.Shutdown();
            }
            else
            {
                base.Close();
            }
        }

    }
}
