/*
 * Creates a new local project: the click handler reads the project number, name and directory from
 * the form and, only when all three are non-empty, calls CreatePelrilinLocalProject, requests a
 * project refresh and confirms with a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BraneVio
{
    public partial class CreateLocalProjectPanel : System.Windows.Controls.UserControl
    {
        public CreateLocalProjectPanel()
        {
            InitializeComponent();
            Init();
        }

        void Init()
        {
        }


        private void CreateLocalProjectButtonClick(object sender, RoutedEventArgs e)
        {
            String LocalProjectNumber = LocalProjectNumberTextBox?.Text;
            String ProjectNumber = LocalProjectNameTextBox?.Text;
            String ProjectPath = LocalProjectPathControl?.DirectoryPath;
            // With any field empty the click is silently ignored.
            if (LocalProjectNumber.Length>0&&ProjectNumber.Length>0&&ProjectPath.Length>0)
            {
                PelriLinInterface.CreatePelrilinLocalProject(LocalProjectNumber, ProjectNumber, ProjectPath);
                BraneVio.Services.ProjectRefreshService.RequestRefresh();
                MessageBox.Show("创建完成！");
            }
        }
    }
}
