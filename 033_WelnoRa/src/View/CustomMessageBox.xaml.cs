using System.Windows;

namespace WelnoRa.View
{
    /// <summary>
    /// The updater's message box: one text and an OK button, modal over its owner.
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        public CustomMessageBox()
        {
            InitializeComponent();
            Title = ZwUpdateResourceManager.GetLanguageResource("ID_Title_OnlineUpdate");
        }

        public bool? ShowCustomMessageBox(Window owner, string message)
        {
            if (owner != null && owner.IsVisible)
            {
                Owner = owner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            MessageText.Text = message;
            return ShowDialog();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
