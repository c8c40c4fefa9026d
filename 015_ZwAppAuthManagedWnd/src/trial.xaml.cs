/*
 * Shows the trial or license-expiry window, fills in the remaining days, title and description,
 * and offers buy, activate and continue-trial actions. The constructor takes the state: trial
 * versus license, days left, edition and subscription flags. From these it chooses one of four
 * panels through SelectedPanel and builds the buy-page address. StackPanelVisibilityConverter
 * turns a value that matches its parameter, compared as text, into Visible and anything else into
 * Collapsed. Callers construct the window, call ShowTrialDialog, then read GetAppExitCode and
 * getTrialException. The exit code becomes 1 when the user continues the trial or when launching
 * or showing fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.ComponentModel;
using ZwAppAuthManagedWnd.Properties;

namespace ZwAppAuthManagedWnd
{
    public class StackPanelVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A null value or parameter gives Collapsed. The match uses ordinal string equality,
            // so "Panel2" against "Panel2" gives Visible, but "panel2" does not.
            if (value != null && parameter != null)
            {
                if (value.ToString() == parameter.ToString())
                {
                    return Visibility.Visible;
                }
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Only one-way conversion is supported; converting back always throws.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// trial.xaml 的交互逻辑
    /// </summary>
    public partial class Trial : Window
    {
        public string SelectedPanel
        {
            get { return (string)GetValue(SelectedPanelProperty); }
            set { SetValue(SelectedPanelProperty, value); }
        }

        /// <summary>
        /// The "Panel1" default holds only until the constructor runs, because its four branches
        /// cover every trail/day combination and each one sets a panel.
        /// </summary>
        public static readonly DependencyProperty SelectedPanelProperty =
            DependencyProperty.Register("SelectedPanel",
                typeof(string), typeof(Trial), new PropertyMetadata("Panel1"));

        /// <summary>
        /// Picks a resource format string by trial or license mode and by edition, then inserts
        /// ProductVersion as argument {0}. Editions other than the four named ones use the platform
        /// string.
        /// </summary>
        private string CreateInqueryUrl(string ProductVersion)
        {
            string sInqueryUrl = "";

            if (g_bTrail)
            {
                if (Edition.kPlatform == g_nProduct)
                {
                    sInqueryUrl = Properties.ZwAppAuthResources.ID_Trial_buywebsiteCad;
                }
                else if (Edition.kMechEdition == g_nProduct)
                {
                    sInqueryUrl = Properties.ZwAppAuthResources.ID_Trial_buywebsiteCadM;
                }
                else if (Edition.kArchEdition == g_nProduct)
                {
                    sInqueryUrl = Properties.ZwAppAuthResources.ID_Trial_buywebsiteCadA;
                }
                else if (Edition.kGeoEdition == g_nProduct)
                {
                    sInqueryUrl = Properties.ZwAppAuthResources.ID_Trial_buywebsiteCadGeo;
                }
                else
                {
                    sInqueryUrl = Properties.ZwAppAuthResources.ID_Trial_buywebsiteCad;
                }
            }
            else
            {
                if (Edition.kPlatform == g_nProduct)
                {
                    sInqueryUrl = Properties.ZwAppAuthResources.ID_License_buywebsiteCad;
                }
                else if (Edition.kMechEdition == g_nProduct)
                {
                    sInqueryUrl = Properties.ZwAppAuthResources.ID_License_buywebsiteCadM;
                }
                else if (Edition.kArchEdition == g_nProduct)
                {
                    sInqueryUrl = Properties.ZwAppAuthResources.ID_License_buywebsiteCadA;
                }
                else if (Edition.kGeoEdition == g_nProduct)
                {
                    sInqueryUrl = Properties.ZwAppAuthResources.ID_License_buywebsiteCadGeo;
                }
                else
                {
                    sInqueryUrl = Properties.ZwAppAuthResources.ID_License_buywebsiteCad;
                }
            }

            // An empty resource gives an empty result, which makes BuyButton_Click fall back to
            // its built-in addresses.
            return string.Format(sInqueryUrl, ProductVersion);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove returns once the mouse button is released, and the cursor is reset to the
            // arrow afterwards.
            DragMove();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Starts at 0 and is set to 1 by the Trial button, by a failed license-manager launch and
        /// by an exception in ShowTrialDialog.
        /// </summary>
        private int g_nTrialExitCode = 0;
        private Edition g_nProduct = Edition.kPlatform;
        /// <summary>
        /// Holds the text of the last caught exception. It is cleared before showing the dialog and
        /// before a launch, so callers see only the latest failure.
        /// </summary>
        private string m_sTrialException = string.Empty;
        /// <summary>
        /// True selects the trial wording, trial digit blocks and trial URLs; false selects the
        /// license-expiry ones.
        /// </summary>
        private bool g_bTrail = true;
        private string g_sLicenseManagerSubPath = string.Empty;
        /// <summary>
        /// Null until the constructor's trial or license branch fills it from CreateInqueryUrl.
        /// </summary>
        private string m_sInqueryUrl = null;
        public bool m_bSubscription = false;
        private bool m_bNeedConsult = false;
        private string m_sRenewalLink = string.Empty;

        public Trial(int day, int productType, bool bSubscription, bool bNeedConsult, string strRenewalLink, bool trail, string licenseManagerSubPath)
        {
            // These fields are set before InitializeComponent, while the subscription changes
            // below come after it because they touch controls it creates.
            g_bTrail = trail;
            g_nProduct = (Edition)productType;
            g_sLicenseManagerSubPath = licenseManagerSubPath;

            Resources.MergedDictionaries.Add(ZwAuthStyle.GetResource());
            this.InitializeComponent();

            this.MouseLeftButtonDown += new MouseButtonEventHandler(Window_MouseLeftButtonDown);

            m_bSubscription = bSubscription;
            m_bNeedConsult = bNeedConsult;
            m_sRenewalLink = strRenewalLink;
            // A subscription hides Activate, and the buy button reads as renewal unless
            // consultation is needed.
            if (m_bSubscription)
            {
                ButtonActivate.Visibility = Visibility.Collapsed;
                if (!m_bNeedConsult)
                {
                    tb_BuyButton.Text = Properties.ZwAppAuthResources.ID_Trial_Sub_Renewal;
                }
            }

            string sDayCount;

            try
            {
                if (Properties.ZwAppAuthResources.Culture.Name.ToLower() == "ja" || Properties.ZwAppAuthResources.Culture.Name.ToLower() == "ja-jp")
                {
                    this.FontFamily = new System.Windows.Media.FontFamily("Arial");
                }
            }
            catch (Exception ex)
            {
                if (ex != null)
                {
                    m_sTrialException = "TrialConstruct_" + ex.ToString();
                }
            }


            // Panel table: trial with days left is Panel1, trial at 0 or below is Panel2, license
            // with days left is Panel3, and license at 0 or below is Panel4. For example,
            // trail=false with day=0 gives Panel4.
            if (trail && day > 0)
            {
                SelectedPanel = "Panel1";
                if (m_bSubscription) { tb_warningContent_panel1.Text = Properties.ZwAppAuthResources.ID_Trial_Sub_message1; }
            }
            else if (trail && day <= 0)
            {
                SelectedPanel = "Panel2";
                if (m_bSubscription) { tb_warningContent_panel2.Text = Properties.ZwAppAuthResources.ID_Trial_Sub_message3; }
            }
            else if (!trail && day > 0)
            {
                SelectedPanel = "Panel3";
            }
            else if (!trail && day <= 0)
            {
                SelectedPanel = "Panel4";
                if (m_bSubscription) { tb_warningContent_panel4.Text = Properties.ZwAppAuthResources.ID_Trial_Sub_message3; }
            }

            // Splits the day count into two digit blocks: 7 becomes "0" and "7", and 25 becomes
            // "2" and "5". Text of three or more characters leaves both blocks as the XAML set
            // them.
            sDayCount = day.ToString().Trim();
            if (trail)
            {
                if (sDayCount.Length == 1)
                {
                    tb_day1.Text = "0";
                    tb_day2.Text = sDayCount;
                }
                else if (sDayCount.Length == 2)
                {
                    tb_day1.Text = sDayCount.Substring(0, 1);
                    tb_day2.Text = sDayCount.Substring(1, 1);
                }

                Title = string.Format(Properties.ZwAppAuthResources.ID_Trial_Title);

                if(m_bSubscription)
                {
                    tb_Title.Text = string.Format(Properties.ZwAppAuthResources.ID_Trial_Sub_tb_title, ZwAppAuthResources.ProgramVersionSring);
                }
                else
                {
                    tb_Title.Text = string.Format(Properties.ZwAppAuthResources.ID_Trial_tb_title, ZwAppAuthResources.ProgramVersionSring);
                }

                // Splits the description around the first '{' and the first '}', putting
                // ID_Trial_30day in the middle block. "Ends {0} now" gives "Ends ", the inserted
                // text and " now". With no '{' at all, IndexOf returns -1, so the first block is
                // skipped and the whole string goes after -1+1=0 into the third block.
                var strDescStr = Properties.ZwAppAuthResources.ID_Trial_ended;
                int predataStartPos = strDescStr.IndexOf('{');
                string strpredesc = "";
                string strpostdesc = "";
                if (predataStartPos > 0)
                {
                    strpredesc = strDescStr.Substring(0, predataStartPos);
                    tb_outofdata_part1.Text = strpredesc;
                }
                // The tail block is filled only when '{' sits before the last two characters. With
                // a length of 10, a '{' at 7 passes but one at 8 does not.
                if (predataStartPos < strDescStr.Length - 2)
                {
                    strpostdesc = strDescStr.Substring(strDescStr.IndexOf('}') + 1);
                    tb_outofdata_part3.Text = strpostdesc;
                }
                tb_outofdata_part2.Text = Properties.ZwAppAuthResources.ID_Trial_30day;
                // Empty pieces are collapsed so that no blank block takes up space around the
                // middle text.
                if (!(strpredesc.Length > 0))
                {
                    tb_outofdata_part1.Visibility = Visibility.Collapsed;
                }
                if (!(strpostdesc.Length > 0))
                {
                    tb_outofdata_part3.Visibility = Visibility.Collapsed;
                }
                m_sInqueryUrl = CreateInqueryUrl(ZwAppAuthResources.ProgramVersionSring);
            }
            else
            {
                // The license branch uses the same two-digit split, but writes into the
                // remaining-day blocks.
                if (1 == sDayCount.Length)
                {
                    tb_remainday1.Text = "0";
                    tb_remainday2.Text = sDayCount;
                }
                else if (2 == sDayCount.Length)
                {
                    tb_remainday1.Text = sDayCount.Substring(0, 1);
                    tb_remainday2.Text = sDayCount.Substring(1, 1);
                }

                Title = string.Format(Properties.ZwAppAuthResources.ID_Trial_Title);

                if (m_bSubscription)
                {
                    tb_Title.Text = string.Format(Properties.ZwAppAuthResources.ID_Trial_Sub_tb_title, ZwAppAuthResources.ProgramVersionSring);
                }
                else
                {
                    tb_Title.Text = string.Format(Properties.ZwAppAuthResources.ID_Trial_tb_title, ZwAppAuthResources.ProgramVersionSring);
                }

                // The license description shows only the text after the first '}'. It has no
                // leading block, and with no '}' the whole string is shown.
                var strDescStr = Properties.ZwAppAuthResources.ID_Genuine_ended;
                int predataStartPos = strDescStr.IndexOf('{');
                string strpostdesc = "";
                if (predataStartPos < strDescStr.Length - 2)
                {
                    strpostdesc = strDescStr.Substring(strDescStr.IndexOf('}') + 1);
                    tb_outofdata_part6.Text = strpostdesc;
                }
                if (!(strpostdesc.Length > 0))
                {
                    tb_outofdata_part6.Visibility = Visibility.Collapsed;
                }
                m_sInqueryUrl = CreateInqueryUrl(ZwAppAuthResources.ProgramVersionSring);
            }

            // OEM overrides run after all defaults are set, so any non-empty OEM title, tip or
            // image replaces them. An exception is recorded in m_sTrialException and skips the
            // rest of the overrides.
            try
            {
                if (!string.IsNullOrEmpty(CyvovelAppAuthInfo.AppCustomResFileName))
                {
                    ZwCustomRes zwres = new ZwCustomRes();
                    {
                        // The enum member is converted to its integer and then to a string, which
                        // serves as the lookup key.
                        string sOEMString = zwres.GetOEMString(Convert.ToInt32(ZwCustomRes.ZwOemRes.IDS_ZALDELIX_OEM_TRIAL_TITLE).ToString());
                        if (sOEMString != null && sOEMString != "")
                        {
                            Title = sOEMString;
                        }

                        string sOEMTipString = zwres.GetOEMString(Convert.ToInt32(ZwCustomRes.ZwOemRes.IDS_ZALDELIX_OEM_TRIAL_DIALOG_TIP).ToString());
                        if (sOEMTipString != null && sOEMTipString != "")
                        {
                            tb_Title.Text = sOEMTipString;
                        }

                        object onTab = zwres.GetOEMIcon("IDI_ZALDELIX_OEM_TRIAL_TITLE_LOGO", new System.Drawing.Size(24, 24));
                        if (onTab != null)
                        {
                            this.Icon = onTab as ImageSource;
                        }

                        object onImageTitle = zwres.GetOEMIcon("IDI_ZALDELIX_OEM_RIBBON_APPMENU_LOGO", new System.Drawing.Size(32, 32));
                        if (onImageTitle != null)
                        {
                            Trial_ImageTitle.Source = onImageTitle as ImageSource;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex != null)
                {
                    m_sTrialException = "TrialConstruct_" + ex.ToString();
                }
            }
        }

        /// <summary>
        /// These attributes let the catch below also receive corrupted-state exceptions under the
        /// .NET Framework.
        /// </summary>
        [System.Security.SecurityCritical]
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private void ButtonActivate_Click(object sender, RoutedEventArgs e)
        {
            // The license manager is searched for in the running executable's folder, extended by
            // g_sLicenseManagerSubPath when that is set.
            string pzPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            pzPath = System.IO.Path.GetDirectoryName(pzPath);
            if (!string.IsNullOrEmpty(g_sLicenseManagerSubPath))
            {
                pzPath += System.IO.Path.DirectorySeparatorChar;
                pzPath += g_sLicenseManagerSubPath;
            }

            string CyvovelLicenseManager = System.IO.Path.Combine(pzPath, "ZwLicenseManager.exe");
            string AuthProdConfig = System.IO.Path.Combine(pzPath, "AuthProdConfig.dat");

            // Without the config file nothing is launched and no message is shown; without the
            // executable the user gets a message. The window closes in every case.
            if (System.IO.File.Exists(AuthProdConfig))
            {
                if (System.IO.File.Exists(CyvovelLicenseManager))
                {
                    try
                    {
                        // Cleared first, so after a successful launch the caller sees no stale
                        // error.
                        m_sTrialException = string.Empty;
                        System.Diagnostics.Process.Start(CyvovelLicenseManager);
                    }
                    catch (Exception ex)
                    {
                        g_nTrialExitCode = 1;
                        if (ex != null)
                        {
                            m_sTrialException = @"Activate Start ZwLicenseManager" + ex.ToString();
                        }
                    }
                }
                else
                {
                    string strMsg = Properties.ZwAppAuthResources.ID_Trial_CannotFindFile;
                    Message msg = new Message(strMsg);
                    msg.Owner = this;
                    msg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    msg.ShowDialog();
                }
            }

            Close();
        }

        private void ButtonTrial_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            DialogResult = true;
            g_nTrialExitCode = 1;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing by any other route leaves DialogResult unset, so it becomes false here and
            // ShowDialog returns false.
            if (!DialogResult.HasValue)
            {
                DialogResult = false;
            }
        }

        /// <summary>
        /// Read after ShowTrialDialog returns.
        /// </summary>
        public int GetAppExitCode()
        {
            return g_nTrialExitCode;
        }

        [System.Security.SecurityCritical]
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public void ShowTrialDialog()
        {
            try
            {
                m_sTrialException = string.Empty;
                ShowDialog();
            }
            catch (Exception ex)
            {
                g_nTrialExitCode = 1;
                if (ex != null)
                {
                    m_sTrialException = @"ShowTrialDialog_" + ex.ToString();
                }
            }
        }

        public string getTrialException()
        {
            return m_sTrialException;
        }

        private void BuyButton_Click(object sender, RoutedEventArgs e)
        {
            // Priority order: the renewal link for subscriptions that need no consultation, then
            // the address built in the constructor, then a built-in address. UseShellExecute lets
            // the system's default handler open the address.
            if (m_bSubscription && !m_bNeedConsult && !string.IsNullOrEmpty(m_sRenewalLink))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(m_sRenewalLink) { UseShellExecute = true });
            }
            else if (!string.IsNullOrEmpty(m_sInqueryUrl))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(m_sInqueryUrl) { UseShellExecute = true });
            }
            else
            {
                // This fallback repeats CreateInqueryUrl's branching, trial or license and then
                // edition, with unknown editions using the platform address.
                string sInqueryUrl = "";
                if (g_bTrail)
                {
                    if (Edition.kPlatform == g_nProduct)
                    {
                        sInqueryUrl = @"https://www.vendor.example/form/inquiry-cad?utm_source=client&utm_medium=inquiry&utm_campaign=cad-2026&utm_content=free-trial-popup";
                    }
                    else if (Edition.kMechEdition == g_nProduct)
                    {
                        sInqueryUrl = @"https://www.vendor.example/form/inquiry-cad-mechanical?utm_source=client&utm_medium=inquiry&utm_campaign=cad-mechanical-2026&utm_content=free-trial-popup";
                    }
                    else if (Edition.kArchEdition == g_nProduct)
                    {
                        sInqueryUrl = @"https://www.vendor.example/form/inquiry-cad-architecture?utm_source=client&utm_medium=inquiry&utm_campaign=cad-architecture-2026&utm_content=free-trial-popup";
                    }
                    else if (Edition.kGeoEdition == g_nProduct)
                    {
                        sInqueryUrl = @"https://www.vendor.example/form/inquiry-cad-geo?utm_source=client&utm_medium=inquiry&utm_campaign=cad-geo-2026&utm_content=free-trial-popup";
                    }
                    else
                    {
                        sInqueryUrl = @"https://www.vendor.example/form/inquiry-cad?utm_source=client&utm_medium=inquiry&utm_campaign=cad-2026&utm_content=free-trial-popup";
                    }
                }
                else
                {
                    if (Edition.kPlatform == g_nProduct)
                    {
                        sInqueryUrl = @"https://www.vendor.example/form/inquiry-cad?utm_source=client&utm_medium=inquiry&utm_campaign=cad-2026&utm_content=license-end-popup";
                    }
                    else if (Edition.kMechEdition == g_nProduct)
                    {
                        sInqueryUrl = @"https://www.vendor.example/form/inquiry-cad-mechanical?utm_source=client&utm_medium=inquiry&utm_campaign=cad-mechanical-2026&utm_content=license-end-popup";
                    }
                    else if (Edition.kArchEdition == g_nProduct)
                    {
                        sInqueryUrl = @"https://www.vendor.example/form/inquiry-cad-architecture?utm_source=client&utm_medium=inquiry&utm_campaign=cad-architecture-2026&utm_content=license-end-popup";
                    }
                    else if (Edition.kGeoEdition == g_nProduct)
                    {
                        sInqueryUrl = @"https://www.vendor.example/form/inquiry-cad-geo?utm_source=client&utm_medium=inquiry&utm_campaign=cad-geo-2026&utm_content=license-end-popup";
                    }
                    else
                    {
                        sInqueryUrl = @"https://www.vendor.example/form/inquiry-cad?utm_source=client&utm_medium=inquiry&utm_campaign=cad-2026&utm_content=license-end-popup";
                    }
                }
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(sInqueryUrl) { UseShellExecute = true });
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Leaves DialogResult unset, so Window_Closing makes the result false.
            Close();
        }

        private void MinButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
    }
}
