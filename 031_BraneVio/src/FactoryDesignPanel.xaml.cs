/*
 * Fills a chain of selectors (project, user, password, module, design library) from the PELRILIN
 * environment and passes the chosen values to PelriLinInterface.StartZWCADEP3DPlant or
 * StartPelrilinDbManager. Init seeds every box from sys\CurrentProject.ini, and it runs again
 * whenever ProjectRefreshService raises its refresh event. Each later box depends on the earlier
 * ones. Choosing a project clears everything below it and reloads the users. Choosing a user
 * clears the password, modules and libraries. Typing a password validates it and loads the
 * modules, and choosing a module loads the design libraries.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BraneVio
{
    /// <summary>
    /// FactoryDesignPanel.xaml 的交互逻辑
    /// </summary>
    public partial class FactoryDesignPanel : UserControl
    {
        public FactoryDesignPanel()
        {
            InitializeComponent();
            Init();
            // 订阅项目刷新事件
            BraneVio.Services.ProjectRefreshService.OnRefreshRequested += Refresh;
        }
        
        /// <summary>
        /// Handler for ProjectRefreshService.OnRefreshRequested; it rebuilds every box from
        /// CurrentProject.ini and discards whatever the user has picked since the last load.
        /// </summary>
        private void Refresh(object sender, EventArgs e)
        {
            Init();
        }
        
        ~FactoryDesignPanel()
        {
            // 取消订阅
            BraneVio.Services.ProjectRefreshService.OnRefreshRequested -= Refresh;
        }

        /// <summary>
        /// Boxes are filled in this order (project, user, password, module, design library) because
        /// setting a selection can run the handlers below, and those handlers clear the later
        /// boxes. Filling a later box first would let that clearing wipe its values.
        /// </summary>
        public void Init()
        {
            string projectName, userName;
            
            //初始化时读取current project文件，给控件赋初值
            string pelrilinEnv = PelriLinInterface.getPelrilinEnv();
            // The file is <env>\sys\CurrentProject.ini; any key that is missing reads as an empty
            // string because of the "" defaults.
            pelrilinEnv = System.IO.Path.Combine(pelrilinEnv, "sys", "CurrentProject.ini");
            IniFileHelper iniFileHelper = new IniFileHelper(pelrilinEnv);
            projectName = iniFileHelper.Read("Project", "Name", "");
            userName = iniFileHelper.Read("Project", "User", "");
            string password = iniFileHelper.Read("Project", "Password", "");
            // The ini holds the password in encoded form; only the decoded value is shown and
            // validated.
            password = PelriLinInterface.DecryptPelrilinPassword(password);
            string moduleName = iniFileHelper.Read("Project", "Module", "");
            // The saved library comes from the design section, not the Project section used above.
            string designDatabase = iniFileHelper.Read("design", "CurSelDatabase", "");

            // 项目名称下拉框
            if (ProjectNameComboBox != null)
            {
                // 获取相关项目并赋值
                var (projects, _) = PelriLinInterface.GetPelrilinProjects();
                List<string> projectList = projects;

                // 获取current project中项目索引
                int selectIndex =-1;
                // This is an exact, case-sensitive match. For a saved name "A" in the list
                // ["B","A"], the index becomes 1; a name not in the list leaves -1, so nothing is
                // selected.
                for (int i = 0; i < projectList.Count; i++)
                {
                    if (projectList[i] == projectName)
                    {
                        selectIndex = i;
                        break;
                    }
                }
                ProjectNameComboBox.ItemsSource = projectList;
                ProjectNameComboBox.SelectedIndex = selectIndex;
                
                // When the saved project is not in the list, the other boxes are emptied and
                // loading stops. The user must pick a project, which reloads the users through
                // ProjectNameComboBoxSelectionChanged.
                if(selectIndex == -1)
                {
                    UserNameComboBox.ItemsSource = null;
                    ModuleNameComboBox.ItemsSource = null;
                    DesignLibraryComboBox.ItemsSource = null;
                    PasswordTextBox.Password = "";
                    return;
                }
            }

            // 用户名称下拉框
            if (UserNameComboBox != null)
            {
                // 获取当前项目相关的用户列表并赋值
                List<string> userList2 = PelriLinInterface.GetPelrilinProjectUsers(projectName);

                // The saved user is preselected the same way, or nothing is selected if that user
                // is not in the project's list.
                int selIndex = -1;
                for (int i = 0; i < userList2.Count; i++)
                {
                    if (userList2[i] == userName)
                    {
                        selIndex = i;
                        break;
                    }
                }
                UserNameComboBox.ItemsSource = userList2;
                UserNameComboBox.SelectedIndex = selIndex;
            }
            //密码框
            if (PasswordTextBox != null)
            {
                // The password is set only after the user selection, because
                // UserNameComboBoxSelectionChanged clears the password when the user changes.
                PasswordTextBox.Password = password;
            }

            // 模块名称下拉框
            if (ModuleNameComboBox != null)
            {
                // Modules are listed only when the saved user and password validate. On failure,
                // the module and library lists are emptied and Init ends, so the design library
                // block never runs.
                var check = PelriLinInterface.ValidateUserPassword(userName, password);
                if(!check)
                {
                    ModuleNameComboBox.ItemsSource = null;
                    DesignLibraryComboBox.ItemsSource = null;
                    return;
                }
                List<string> moduleList = PelriLinInterface.GetPelrilinAvailableModules(projectName, userName, password);

                int selIndex = -1;
                for (int i = 0; i < moduleList.Count; i++)
                {
                    if (moduleList[i] == moduleName)
                    {
                        selIndex = i;
                        break;
                    }
                }
                ModuleNameComboBox.ItemsSource = moduleList;
                ModuleNameComboBox.SelectedIndex = selIndex;
            }

            // 设计库下拉框
            if (DesignLibraryComboBox != null)
            {
                // Libraries are looked up with the module name saved in the ini, not with the
                // module box's current selection.
                List<string> designLibraryList2 = PelriLinInterface.GetPelrilinAvailableDesignLibs(projectName, userName, moduleName);
                // Unlike the other boxes, the default index here is 0: a saved library that is not
                // in the list selects the first entry instead of none.
                int selectIndex = 0;
                for (int i = 0; i < designLibraryList2.Count; i++)
                {
                    if (designLibraryList2[i] == designDatabase)
                    {
                        selectIndex = i;
                        break;
                    }
                }
                DesignLibraryComboBox.ItemsSource = designLibraryList2;
                DesignLibraryComboBox.SelectedIndex = selectIndex;
            }
        }

        private void OpenProjectButtonClick(object sender, RoutedEventArgs e)
        {
            // Text is the displayed value; a missing box yields null, which IsNullOrEmpty treats
            // as an empty field.
            string projectName = ProjectNameComboBox?.Text;
            string userName = UserNameComboBox?.Text;
            string userPsw = PasswordTextBox?.Password;
            string moduleName = ModuleNameComboBox?.Text;
            string designLibrary = DesignLibraryComboBox?.Text;

            // The checks run in box order and stop at the first empty field, so only one message
            // is shown.
            if (string.IsNullOrEmpty(projectName))
            {
                MessageBox.Show("请选择项目");
                return;
            }

            if (string.IsNullOrEmpty(userName))
            {
                MessageBox.Show("请选择用户");
                return;
            }

            if (string.IsNullOrEmpty(userPsw))
            {
                MessageBox.Show("请输入密码");
                return;
            }

            if (string.IsNullOrEmpty(moduleName))
            {
                MessageBox.Show("请选择模块");
                return;
            }

            if (string.IsNullOrEmpty(designLibrary))
            {
                MessageBox.Show("请选择设计库");
                return;
            }

            // Launching happens only when PELRILIN reports it can be used.
            bool canStar = PelriLinInterface.CanUsePelrilin();
            if (canStar)
            {
                PelriLinInterface.StartZWCADEP3DPlant(projectName, userName, userPsw, moduleName, designLibrary);
            }
            else
            {
                // Without a usable PELRILIN, the whole launcher process ends with exit code 0 and no
                // message.
                Environment.Exit(0);
            }
        }

        private void ManageDatabaseButtonClick(object sender, RoutedEventArgs e)
        {
            // These are the same checks as in OpenProjectButtonClick, except that the design
            // library is not required; it is passed on even when empty.
            string projectName = ProjectNameComboBox?.Text;
            string userName = UserNameComboBox?.Text;
            string userPsw = PasswordTextBox?.Password;
            string moduleName = ModuleNameComboBox?.Text;
            string designLibrary = DesignLibraryComboBox?.Text;

            if (string.IsNullOrEmpty(projectName))
            {
                MessageBox.Show("请选择项目");
                return;
            }

            if (string.IsNullOrEmpty(userName))
            {
                MessageBox.Show("请选择用户");
                return;
            }

            if (string.IsNullOrEmpty(userPsw))
            {
                MessageBox.Show("请输入密码");
                return;
            }

            if (string.IsNullOrEmpty(moduleName))
            {
                MessageBox.Show("请选择模块");
                return;
            }

            bool canStar = PelriLinInterface.CanUsePelrilin();
            if (canStar)
            {
                PelriLinInterface.StartPelrilinDbManager(projectName, userName, userPsw, moduleName, designLibrary);
            }
            else
            {
                // As with opening a project, an unusable PELRILIN ends the process with exit code
                // 0.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Resets the user box and fills it with the project's users without preselecting any, so a
        /// user must be chosen before a password means anything.
        /// </summary>
        private void reloadUserCommboxWithProjectName(string projectName)
        {
            UserNameComboBox.ItemsSource = null;
            UserNameComboBox.SelectedIndex = -1;
            UserNameComboBox.Text = "";

            // 加载用户列表
            List<string> userList = PelriLinInterface.GetPelrilinProjectUsers(projectName);
            int selIndex = -1;

            UserNameComboBox.ItemsSource = userList;
            UserNameComboBox.SelectedIndex = selIndex;
        }

        /// <summary>
        /// Called on a project change: the user, password, modules and libraries tied to the old
        /// project are blanked before the users are reloaded, so no stale choice remains to launch
        /// with.
        /// </summary>
        private void reloadCommboxWithProjectName(string projectName)
        {
            UserNameComboBox.ItemsSource = null;
            UserNameComboBox.SelectedIndex = -1;
            UserNameComboBox.Text = "";

            PasswordTextBox.Password = "";

            ModuleNameComboBox.ItemsSource = null;
            ModuleNameComboBox.SelectedIndex = -1;
            ModuleNameComboBox.Text = "";

            DesignLibraryComboBox.ItemsSource = null;
            DesignLibraryComboBox.SelectedIndex = -1;
            DesignLibraryComboBox.Text = "";


            reloadUserCommboxWithProjectName(projectName);
        }

        private void ProjectNameComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 项目名称选择变更事件
            if (ProjectNameComboBox != null)
            {
                // A null selection, as left by SelectedIndex -1 or by clearing ItemsSource, is
                // ignored here, so those resets do not clear the other boxes again.
                if (ProjectNameComboBox.SelectedItem != null)
                {
                    string selString = ProjectNameComboBox.SelectedItem?.ToString();

                    if (selString.Length > 0)
                    {
                        reloadCommboxWithProjectName(selString);
                    }
                }
            }
        }

        private void ProjectListButtonClick(object sender, RoutedEventArgs e)
        {
        }
        private void UserNameComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 用户名称选择变更事件
            if (UserNameComboBox != null)
            {
                if (UserNameComboBox.SelectedItem != null)
                {
                    string selString = UserNameComboBox.SelectedItem?.ToString();

                    // A new user makes the old password, modules and libraries meaningless; they
                    // are cleared here but are not reloaded until a password is typed.
                    if (selString.Length > 0)
                    {
                        PasswordTextBox.Password = "";

                        ModuleNameComboBox.ItemsSource = null;
                        ModuleNameComboBox.SelectedIndex = -1;
                        ModuleNameComboBox.Text = "";

                        DesignLibraryComboBox.ItemsSource = null;
                        DesignLibraryComboBox.SelectedIndex = -1;
                        DesignLibraryComboBox.Text = "";
                    }
                }
            }
        }
        /// <summary>
        /// Returns the selected project only when both the displayed text and the selected item are
        /// non-empty; otherwise it returns an empty string, which then goes into the
        /// PelriLinInterface lookups.
        /// </summary>
        private string getCurProjectName()
        {
            string ProjectName = "";
            if (ProjectNameComboBox != null)
            {
                if (ProjectNameComboBox.SelectedItem != null)
                {
                    string combxxx = ProjectNameComboBox.Text;
                    string selString = ProjectNameComboBox.SelectedItem?.ToString();
                    if (combxxx.Length > 0 && selString.Length > 0)
                    {
                        return selString;
                    }
                }
            }
            return ProjectName;
        }
        /// <summary>
        /// Follows the same rule as getCurProjectName, applied to the user box.
        /// </summary>
        private string getCurUserName()
        {
            string UserName = "";
            if (UserNameComboBox != null)
            {
                if (UserNameComboBox.SelectedItem != null)
                {
                    string combxxx = UserNameComboBox.Text;
                    string selString = UserNameComboBox.SelectedItem?.ToString();
                    if (combxxx.Length > 0 && selString.Length > 0)
                    {
                        return selString;
                    }
                }
            }
            return UserName;
        }

        /// <summary>
        /// Runs on every password change, including values set in code, so each keystroke validates
        /// the current user and password and rebuilds the module list.
        /// </summary>
        private void PasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // 密码变更事件
            if (PasswordTextBox != null)
            {
                if (PasswordTextBox.Password != null)
                {
                    string newPassword = PasswordTextBox.Password;

                    string userName = getCurUserName();
                    string projectName = getCurProjectName();


                    // 加载模块列表
                    ModuleNameComboBox.ItemsSource = null;
                    ModuleNameComboBox.SelectedIndex = -1;

                    var check = PelriLinInterface.ValidateUserPassword(userName, newPassword);
                    if(!check)
                    {
                        ModuleNameComboBox.ItemsSource = null;
                        DesignLibraryComboBox.ItemsSource = null;
                        return;
                    }

                    // The new module list has no preselection; picking a module then loads its
                    // libraries.
                    List<string> moduleList = PelriLinInterface.GetPelrilinAvailableModules(projectName, userName, newPassword);
                    int selIndex = -1;

                    ModuleNameComboBox.ItemsSource = moduleList;
                    ModuleNameComboBox.SelectedIndex = selIndex;
                }
            }
        }
        
        private void ModuleNameComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 模块名称选择变更事件
            if (ModuleNameComboBox != null)
            {
                if (ModuleNameComboBox.SelectedItem != null)
                {
                    string selString = ModuleNameComboBox.SelectedItem?.ToString();

                    string userName = getCurUserName();
                    string projectName = getCurProjectName();


                    // 加载设计库列表
                    List<string> designLibraryListTemp = PelriLinInterface.GetPelrilinAvailableDesignLibs(projectName, userName, selString);
                    int selectIndex = -1;
                    DesignLibraryComboBox.ItemsSource = designLibraryListTemp;
                    DesignLibraryComboBox.SelectedIndex = selectIndex;
                }
            }
        }

        private void DesignLibraryComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
