/*
 * Export options dialog. It fills its controls with localized texts and writes the network-path
 * checkbox state straight into the shared migration context. It closes with DialogResult true on
 * OK and false on Cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelroVex
{
    /// <summary>
    /// Interaction logic for FrmExport.xaml
    /// </summary>
    public partial class frmExport : Window, IMigratorGUI
    {
        /// <summary>
        /// The setter discards assignments, so Purpose reports Export whatever is set.
        /// </summary>
        public AppOperation Purpose
        {
            get { return AppOperation.Export; }
            set
            {
            }
        }

        private ZaldeLixMigrateContext m_migCtx = null;

        /// <summary>
        /// InitializeComponent must run first because LoadDialogResources writes into the XAML
        /// controls. The context is stored before the click handler is attached, since that handler
        /// writes into it.
        /// </summary>
        public frmExport(ZaldeLixMigrateContext ctx)
        {
            InitializeComponent();
            LoadDialogResources();
            m_migCtx = ctx;

            InitCheckButtonEventHandler();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// WPF's DragMove throws unless the left button is down, which is why the check is needed.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //窗体无边框后，标题栏拖动支持
            if (e.LeftButton == MouseButtonState.Pressed) this.DragMove();

        }
        private void LoadDialogResources()
        {
            this.imgTitle.Source = MigResourceUtil.GetWpfIco("ExportIco");
            this.labTitle.Text = string.Format(MigResourceUtil.GetString("EDLGPrompt"), WelroVexApp.GetMigApp().ProductFullDisplayName, WelroVexApp.GetMigApp().CurrentProduct);
            this.Title = MigResourceUtil.GetString("EDLGTitle");
            this.btnOk.Content = MigResourceUtil.GetString("ExportOKButton");
            this.btnCancel.Content = MigResourceUtil.GetString("CancelButton");
            this.titleTextBlock.Text = MigResourceUtil.GetString("EDLGTitle");
            //赋值控件的内容
            this.chbNetPath.ToolTip = MigResourceUtil.GetString("EDLGNetPath");
        }

        //初始化界面处理
        protected void InitCheckButtonEventHandler()
        {
            this.chbNetPath.Click += new System.Windows.RoutedEventHandler(MigConfigChanged);
        }

        protected void MigConfigChanged(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }
            // The value is applied to the context immediately on click, and Cancel does not undo
            // it.
            m_migCtx.IsExportNetPath = checkBox.IsChecked.Value;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // For a window shown with ShowDialog, setting DialogResult also closes it, so no Close
            // call is needed here.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
