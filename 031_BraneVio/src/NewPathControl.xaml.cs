/*
 * Lets the user pick a folder in the Windows Forms folder browser and exposes the path as
 * DirectoryPath, which UploadMYSQLProjectPanel reads as its local cache path.
 */
using System.Windows;
using System.Windows.Controls;

namespace BraneVio
{
    /// <summary>
    /// DirectoryPathControl.xaml 的交互逻辑
    /// </summary>
    public partial class DirectoryPathControl : UserControl
    {
        public string DirectoryPath
        {
            get
            {
                // Returns the text box contents, so a path typed by hand counts as much as one
                // chosen in the dialog; it returns an empty string when the box is missing.
                if(DirectoryPathTextBox != null)
                {
                    return DirectoryPathTextBox.Text;
                }

                return string.Empty;
            }
        }

        public DirectoryPathControl()
        {
            InitializeComponent();
        }

        private void DirectoryPathButtonClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.Description = "选择文件夹";
            // Cancelling the dialog leaves the current text unchanged.
            if (System.Windows.Forms.DialogResult.OK == folderBrowserDialog.ShowDialog())
            {
                if (DirectoryPathTextBox != null)
                {
                    DirectoryPathTextBox.Text = folderBrowserDialog.SelectedPath;
                }
            }
        }
    }
}
