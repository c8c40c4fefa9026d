/*
 * Shows a retry prompt with a message and records whether the user chose Retry, Skip or neither,
 * for the caller to read through getActOpt once the window has closed. The constructor picks the
 * message text, widens the window for long messages and, when a custom resource file is
 * configured, swaps in a custom icon. Failures while setting the font or icon are swallowed, so
 * the dialog still opens with its defaults.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZwAppAuthManagedWnd.Properties;

namespace ZwAppAuthManagedWnd
{
    /// <summary>
    /// Retry.xaml 的交互逻辑
    /// </summary>
    public partial class Retry : Window
    {
        /// <summary>
        /// Choices are stored as ints so getActOpt can return them directly: 0 means closed without
        /// a button, 1 Retry and 2 Skip.
        /// </summary>
        enum ActOpt : int
        {
            Close = 0,
            Retry,
            Skip
        }

        /// <summary>
        /// Stays Close (0) unless a button handler overwrites it, so closing from the title bar
        /// reports 0.
        /// </summary>
        private int m_ActOpt = (int)ActOpt.Close;

        public Retry(string strMsg)
        {
            // Merged before InitializeComponent so styles named in the XAML can be found while it
            // loads.
            Resources.MergedDictionaries.Add(ZwAuthStyle.GetResource());
            this.InitializeComponent();
            try
            {
                // A null Culture throws here and lands in the empty catch, leaving the default
                // font.
                if (Properties.ZwAppAuthResources.Culture.Name.ToLower() == "ja" || Properties.ZwAppAuthResources.Culture.Name.ToLower() == "ja-jp")
                {
                    this.FontFamily = new System.Windows.Media.FontFamily("Arial");
                }
            }

            catch (Exception)
            {
            }

            MessageInfo.Text = Properties.ZwAppAuthResources.ID_Retry_Msg;
            // A null or empty strMsg keeps the resource default text.
            if (!string.IsNullOrEmpty(strMsg))
            {
                MessageInfo.Text = strMsg;
            }

            // Runs after the final text is chosen, so the size check sees the message actually
            // shown.
            ResetWindow(MessageInfo.Text);

            try
            {
                if (!string.IsNullOrEmpty(CyvovelAppAuthInfo.AppCustomResFileName))
                {
                    ZwCustomRes zwres = new ZwCustomRes();
                    {
                        object onTab = zwres.GetOEMIcon("IDI_ZALDELIX_OEM_AUTHDIALOG_TITLE_LOGO", new System.Drawing.Size(48, 48));
                        if (onTab != null)
                        {
                            // If the returned object is not an ImageSource, the as-cast yields
                            // null and the icon is cleared.
                            this.Icon = onTab as ImageSource;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }
        private void ButtonSkip_Click(object sender, RoutedEventArgs e)
        {
            m_ActOpt = (int)ActOpt.Skip;
            Close();
        }
        private void ButtonRetry_Click(object sender, RoutedEventArgs e)
        {
            m_ActOpt = (int)ActOpt.Retry;
            Close();
        }

        /// <summary>
        /// Meaningful only after the window has closed, because the button handlers set the value
        /// just before Close.
        /// </summary>
        public int getActOpt()
        {
            return m_ActOpt;
        }

        private void ResetWindow(string strMessage)
        {
            int msgLen = strMessage.Length;
            
            // At 149 characters the XAML size is kept, while at 150 or more the window becomes 420
            // by 300; it is never shrunk.
            if(msgLen >= 150)
            {
                this.Width = 420;
                this.Height = 300;
            }
        }
    }
}
