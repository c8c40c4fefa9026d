using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Microsoft.VisualBasic;

namespace PdmsVersionControl
{
    [Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class Form1 : Form
    {
        //用户
        public UserList user;
        //版本
        public VersionList version;
        public FileTree filetree;
        public string ep3dpath;
        public string versionconfPre;
        public string cryptconfPre;
        public string PelrilinPre;
        public Form1()
        {
            Load += new EventHandler(Form1_Load);
            user = new UserList();
            version = new VersionList();
            filetree = new FileTree();
            // The installation folder comes from versionbatconfig.ini, which must be readable
            // before the paths below are built.
            ep3dpath = Utils.GetPelrilinPath();
            versionconfPre = Path.Combine(ep3dpath, "versioncontrol", "config", "version");
            cryptconfPre = Path.Combine(ep3dpath, "versioncontrol", "config", "CryptModule");
            PelrilinPre = ep3dpath;
            InitializeComponent();



        }
        /// <summary>
        /// 界面上添加用户
        /// </summary>
        /// <param name="listbox"></param>
        /// <param name="users"></param>
        private void AddUser(ListBox listbox, List<string> users)
        {
            listbox.Items.Clear();
            if (users.Count != 0)
            {
                for (int i = 0; i <= users.Count - 1; i++)
                {
                    listbox.Items.Add(users[i]);
                }
                // Selecting the first entry raises SelectedIndexChanged, so the title shows a user
                // as soon as a version is chosen.
                listbox.SetSelected(0, true);
            }
        }

        private void AddVersion(ListBox listbox, List<string> versions)
        {
            if (versions.Count != 0)
            {
                for (int i = 0; i <= versions.Count - 1; i++)
                {
                    listbox.Items.Add(versions[i]);
                }
                // Selecting the first version raises lbVersion_SelectedIndexChanged, which fills
                // the user list right at load time. AddVersion does not clear the list first.
                listbox.SetSelected(0, true);
            }
        }


        private void Form1_Load(object sender, EventArgs e)
        {
            this.Text = "版本控制";
            StartPosition = FormStartPosition.CenterScreen;
            version.GetVersionListFile = Path.Combine(versionconfPre, "versionlist.txt");
            version.ReadVersions();
            AddVersion(this.lbVersion, version.GetVersionLists);

            // The tree view is handed to FileTree here, after InitializeComponent has created it.
            filetree.m_fileTree = this.tvfileconfig;


        }

        private void lbVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Text = ("当前版本：" + lbVersion.SelectedItem + "  " + "当前用户：" + lbUser.SelectedItem
                + "\r\n");
            user.GetUserListFile = Path.Combine(versionconfPre, Convert.ToString(lbVersion.SelectedItem), "userlist.txt");
            user.ReadUsers();
            AddUser(this.lbUser, user.getUsers);
        }

        private void lbUser_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Text = ("当前版本：" + lbVersion.SelectedItem + "  " + "当前用户：" + lbUser.SelectedItem
                 + "\r\n");
        }

        private void btconfig_Click(object sender, EventArgs e)
        {
            filetree.LoadFile(Path.Combine(versionconfPre, Convert.ToString(lbVersion.SelectedItem), Convert.ToString(lbUser.SelectedItem)));

        }

        private void tvfileconfig_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            filetree.NodeClick(e.Node);
        }

        //得到某文件夹的所有文件
        private void Getallfiles(string p, ref List<string> res)
        {
            DirectoryInfo OtherFolder = new DirectoryInfo(p);
            DirectoryInfo[] AllNTFolders = OtherFolder.GetDirectories();
            FileInfo[] Allfiles = OtherFolder.GetFiles();
            string path;
            for (int i = 0; i < Allfiles.Length; i++)
            {
                path = Allfiles[i].FullName;
                res.Add(path);
            }
            foreach (DirectoryInfo nextFolder in AllNTFolders)
            {
                Getallfiles(nextFolder.FullName, ref res);
            }
        }

        private void btok_Click(object sender, EventArgs e)
        {
            // Runs the clean-up script and waits for it to finish (Wait is true, no timeout), so
            // the copies below are not removed by it afterwards.
            Interaction.Shell(Path.Combine(Path.GetFullPath(PelrilinPre), "build", "PELRILINClean.bat"), AppWinStyle.NormalFocus, true, -1);
            if (filetree.m_fileTree.Nodes.Count > 0)
            {
                filetree.GetAllSelectConfigFile(filetree.m_fileTree.Nodes[0]);
                // Source root for the copy: config\version\<version>\<user>. Its relative layout
                // is mirrored under the installation folder.
                string pdmspath = Path.GetFullPath(Path.Combine(versionconfPre, Convert.ToString(lbVersion.SelectedItem), Convert.ToString(lbUser.SelectedItem)));
                // An empty string from Dir means the folder is missing; nothing is copied in that
                // case, but the build step below still runs.
                if (FileSystem.Dir(pdmspath, FileAttribute.Directory) != "")
                {
                    DirectoryInfo dir = new DirectoryInfo(Path.GetFullPath(Path.Combine(versionconfPre, Convert.ToString(lbVersion.SelectedItem), Convert.ToString(lbUser.SelectedItem))));
                    List<string> files = new List<string>();
                    Getallfiles(pdmspath, ref files);

                    for (int i = 0; i <= files.Count - 1; i++)
                    {
                        string sourcepath = files[i];
                        // Maps a source file into the installation folder by swapping the root
                        // prefix, e.g. <root>\version\V1\A\lib\x.dll becomes <ep3dpath>\lib\x.dll.
                        // Replace acts on every match, and both paths must use the same form for
                        // it to match at all.
                        string destpath = files[i].Replace(pdmspath, PelrilinPre);
                        if (Directory.Exists(Path.GetDirectoryName(destpath)) == false)
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(destpath));
                        }
                        // Overwrites any existing file; a locked or read-only target throws and
                        // stops the remaining copies.
                        File.Copy(sourcepath, destpath, true);
                        tbReport.Text = tbReport.Text + files[i] + "   to:" + destpath + "\r\n";
                    }
                }

            }

            string path = Path.Combine(PelrilinPre, "build", "ep3dbuild.bat");
            // An empty selection converts to an empty string, so the build script is looked up
            // only when a version is selected. lbUser.SelectedItem is dereferenced below and must
            // not be null.
            if (Convert.ToString(lbVersion.SelectedItem) != "")
            {
                // The ini section is the version and the key is the user; the value is a script
                // path relative to the installation folder.
                path = Utils.GetPelrilinDesignBuildPath(lbVersion.SelectedItem.ToString(), lbUser.SelectedItem.ToString());
                if (path != "")
                {
                    tbReport.Text = tbReport.Text + PelrilinPre + Path.DirectorySeparatorChar + path + "\r\n";
                    // Starts the build script without waiting, so the handler returns while the
                    // script is still running.
                    Interaction.Shell(PelrilinPre + Path.DirectorySeparatorChar + path, AppWinStyle.NormalFocus, false, -1);

                }
                else
                {
                    // The lookup failed here, so the logged path is the installation folder with a
                    // trailing separator and no script name.
                    tbReport.Text = tbReport.Text + PelrilinPre + Path.DirectorySeparatorChar + path + "\r\n";
                }

            }
        }

        private void 加密dllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EncryptDLL encryptdlldlg = new EncryptDLL();
            encryptdlldlg.ShowDialog();
        }




    }
}
