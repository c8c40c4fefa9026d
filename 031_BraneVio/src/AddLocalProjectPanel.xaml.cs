/*
 * Registers an existing local project: the click handler reads the project number, name and
 * directory from the form and, only when all three are non-empty, passes them to
 * PelriLinInterface, requests a project refresh and confirms with a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BraneVio
{
    public partial class AddLocalProjectPanel : System.Windows.Controls.UserControl
    {
        public AddLocalProjectPanel()
        {
            InitializeComponent();
            Init();
        }

        void Init()
        {
        }


        private void AddLocalProjectButtonClick(object sender, RoutedEventArgs e)
        {
            String LocalProjectNumber = LocalProjectNumberTextBox?.Text;
            String ProjectNumber = LocalProjectNameTextBox?.Text;
            String ProjectPath = LocalProjectPathControl?.DirectoryPath;
            // If any field is empty the click does nothing and no message is shown.
            if (LocalProjectNumber.Length>0&&ProjectNumber.Length>0&& ProjectPath.Length>0)
            {
                PelriLinInterface.AddPelrilinLocalProject(LocalProjectNumber, ProjectNumber, ProjectPath);
                BraneVio.Services.ProjectRefreshService.RequestRefresh();
                MessageBox.Show("添加完成！");
            }
        }
    }
}
