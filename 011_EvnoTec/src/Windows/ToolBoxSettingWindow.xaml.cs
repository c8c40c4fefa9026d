/*
 * Code-behind for the borderless toolbar settings window. It draws its own chrome, lets the user
 * drag it by a grid and routes F1 to the view model's help delegate. It also guards the alias text
 * boxes: typed characters and the space key are filtered, pastes are checked against length and a
 * forbidden character set, and on losing focus each alias is checked through the row's command
 * view model, which either keeps the text or rolls it back. A size handler spreads the spare list
 * width across the columns, and a converter maps an enum value to a radio button's checked state.
 */
using System.Windows.Input;
using System.Windows.Shell;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using EvnoTec.Windows.Common;
using System;

namespace EvnoTec.Windows
{

    /// <summary>
    /// 展示高级控制窗口
    /// </summary>
    public partial class ToolBoxSettingWindow : Window
    {
        /// <summary>
        /// OnPreviewKeyDown
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // F1 is marked handled only when the data context is the settings view model;
            // otherwise the key goes on to the base handler unhandled.
            if (Key.F1 == e.Key)
            {
                ToolBoxSettingsViewModel myModel = this.DataContext as ToolBoxSettingsViewModel;
                if (null != myModel)
                {
                    myModel.Help();
                    e.Handled = true;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// 初始化ToolBoxSettingWindow类的新实例
        /// </summary>
        public ToolBoxSettingWindow()
        {
            InitializeComponent();
            // With a zero caption height and no glass frame, the system gives no title bar to
            // drag, so Grid_MouseDown supplies dragging; the 6 pixel border keeps resizing
            // available.
            WindowChrome.SetWindowChrome(this, new WindowChrome()
            {
                ResizeBorderThickness = new Thickness(6),
                CaptionHeight = 0,
                GlassFrameThickness = new Thickness(0),
                CornerRadius = new CornerRadius(5),
                UseAeroCaptionButtons = false
            });
        }

        /// <summary>
        /// Close按钮单击事件响应，关闭窗口
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the data context first detaches the bindings from the shared view model
            // before the window closes.
            this.DataContext = null;
            this.Close();
        }

        /// <summary>
        /// 拖动窗口
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, so other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 检测输入
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string sInput = e.Text;
            // Only single-character input is filtered here; longer compositions pass unchecked.
            if (sInput.Length == 1)
            {
                // Blocks these characters as they are typed; backslash, double quote and space are
                // not in this set, and space is stopped separately in TextBox_PreviewKeyDown.
                if (Regex.IsMatch(sInput, @"[<>/:;?*|,=`]"))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// 检测文本改变
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// 检测文本输入
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is stopped at key level, so it never reaches the text.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// DragDrop复制控制
        /// </summary>
        private void TextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            TextBox mytb = sender as TextBox;
            if (null == mytb)
            {
                return;
            }

            // Non-text data objects pass through without checks, and empty text is also let
            // through.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String clipBoardText = e.DataObject.GetData(typeof(String)) as String;
                if (string.IsNullOrEmpty(clipBoardText))
                {
                    return;
                }

                // Only the pasted text is measured, not the combined result: with MaxLength 10,
                // pasting 12 characters is cancelled, while pasting 8 into a box already holding 5
                // passes this check.
                if (false == IllegalCommandCheck(sender, clipBoardText))
                {
                    e.CancelCommand();
                }
                else
                {
                    e.Handled = false;
                }
            }
        }

        /// <summary>
        /// 焦点改变
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox mytb = sender as TextBox;
            if (null == mytb)
            {
                return;
            }

            // The alias is validated when editing ends; the returned result is not used, because
            // the check itself rolls back or stores the value.
            DuplicateCommandCheck(mytb, mytb.Text);
        }

        /// <summary>
        /// 检测新命令别名是否有效
        /// </summary>
        private bool IllegalCommandCheck(object sender, string commandName)
        {
            TextBox mytb = sender as TextBox;
            if (null == mytb)
            {
                return false;
            }

            if (commandName.Length > mytb.MaxLength)
            {
                string sCaption = LocalizeRibbonText.Instance["ID_RB3882"];
                string sMessageText = LocalizeRibbonText.Instance["ID_RB3886"];
                // The warning is queued on the dispatcher, so it appears after the pasting handler
                // has returned and the paste has been cancelled.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, sMessageText, sCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                }));
                return false;
            }

            // This set adds backslash, double quote and space to the typed-character filter, so
            // pasted text is held to a stricter rule.
            if (commandName.IndexOfAny(new char[] { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', ',', '=', '`', ' ' }) != -1)
            {
                string sCaption = LocalizeRibbonText.Instance["ID_RB3882"];
                string sMessageText = LocalizeRibbonText.Instance["ID_RB3887"];
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, sMessageText, sCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                }));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 检测新命令别名是否与老的别名重复
        /// </summary>
        private bool DuplicateCommandCheck(object sender, string commandName)
        {
            TextBox mytb = sender as TextBox;
            if (null == mytb)
            {
                return false;
            }

            // Rows whose data context is not a command view model skip all checks and return true
            // without storing anything.
            ToolBoxSettingsCommandViewModel viewData = mytb.DataContext as ToolBoxSettingsCommandViewModel;
            if (null != viewData)//判断当前被修改的命令是否是宏命令
            {
                string sCaption = LocalizeRibbonText.Instance["ID_RB3882"];
                // A non-empty result means the alias collides with an existing entry; the text is
                // formatted into the message and, on OK, the last confirmed alias is restored.
                string sMacroElementID = viewData.IsMarcoAliaExisted();
                if (false == string.IsNullOrEmpty(sMacroElementID))
                {
                    string sMessageText = LocalizeRibbonText.Instance["ID_RB3883"];
                    sMessageText = string.Format(sMessageText, commandName);

                    MessageBoxResult res = MessageBox.Show(this, sMessageText, sCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                    if (MessageBoxResult.OK == res)
                    {
                        viewData.RecoveryQuickCommand();
                        return false;
                    }
                }
                else
                {
                    // check macro alias duplicate
                    int retCode = viewData.IsMacroAliasNameDuplicate();
                    // Zero means no duplicate; 5 selects one message and any other nonzero code
                    // selects the other.
                    if (0 != retCode)
                    {
                        string sMessageText;
                        if (5 == retCode)
                        {
                            sMessageText = LocalizeRibbonText.Instance["ID_RB3884"];
                        }
                        else
                        {
                            sMessageText = LocalizeRibbonText.Instance["ID_RB3885"];
                        }

                        sMessageText = string.Format(sMessageText, commandName);

                        MessageBoxResult res = MessageBox.Show(this, sMessageText, sCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                        // If the box returns anything but OK, control falls through and the
                        // rejected alias is stored as confirmed.
                        if (MessageBoxResult.OK == res)
                        {
                            viewData.RecoveryQuickCommand();
                            return false;
                        }
                    }
                }
            }

            // Reached only when no rollback happened, so the current alias becomes the value
            // RecoveryQuickCommand will restore next time.
            if (null != viewData)
            {
                viewData.UpdateQuickCommand();
            }

            return true;
        }

        /// <summary>
        /// 实现窗口大小改变时，表头列根据列表控件大小适着调整自己的宽度
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GridView gridView = this.listview.View as GridView;
            if (null != gridView)
            {
                if (gridView.Columns.Count > 1)
                {
                    for (int nIndex = 1; nIndex < gridView.Columns.Count; nIndex++)
                    {
                        // Column 0 keeps its width and the rest share what is left minus 22
                        // pixels; for example, width 622, a first column of 100 and three columns
                        // give (622 - 100 - 22) / 2 = 250 each.
                        gridView.Columns[nIndex].Width = (this.listview.ActualWidth - gridView.Columns[0].Width - 22) / (gridView.Columns.Count - 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 处理ToolBoxSettingsViewModel中枚举值与单选框选择状态的转换
    /// </summary>
    public class ToolBoxSettingEnumToBoolConverter : IValueConverter
    {
        /// <summary>
        /// The button is checked when the bound enum equals the converter parameter; value must not
        /// be null, because Equals is called on it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a newly checked button writes its parameter back; unchecking returns
            // Binding.DoNothing, so the source keeps the value set by the other button.
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
