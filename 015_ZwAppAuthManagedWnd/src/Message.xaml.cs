using System.Windows;

namespace ZwAppAuthManagedWnd
{
    /// <summary>
    /// A plain message box in the dialogs' style, with one OK button.
    /// </summary>
    public partial class Message : Window
    {
        public Message(string strMsg)
        {
            Resources.MergedDictionaries.Add(ZwAuthStyle.GetResource());
            InitializeComponent();
            Title = Properties.ZwAppAuthResources.ID_Trial_Title;
            MessageText.Text = strMsg;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
