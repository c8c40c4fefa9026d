/*
 * Builds a temporary installation folder with versions V1 and V2 and their user lists. It adds
 * configuration files for V1/alice, a CryptModule file, and shell scripts standing in for the
 * clean and build batch files. It then writes versionbatconfig.ini beside the test assembly,
 * pointing at that folder. Each test creates and shows a Form1, reaches its private controls
 * through reflection, and drives them as a user would. Dispose closes the form and deletes the ini
 * and the folder. Because the ini lives at one fixed path in the output folder, each test rewrites
 * or deletes that same file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using PdmsVersionControl;
using Xunit;

/// <summary>
/// Starts Form1 as its exe would (the command line names PdmsVersionControl.exe in the test's
/// output folder, beside versionbatconfig.ini) on an installation folder with two versions.
/// </summary>
public class Form1Tests : IDisposable
{
    /// <summary>
    /// "__Internal" binds to a function exported by the running Mono runtime itself, not by a
    /// separate library.
    /// </summary>
    [DllImport("__Internal")]
    static extern int mono_runtime_set_main_args(int argc, string[] argv);

    readonly string ep3d = Path.Combine(Path.GetTempPath(), "ep3d" + Guid.NewGuid().ToString("N"));
    readonly string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "versionbatconfig.ini");
    Form1 form;

    public Form1Tests()
    {
        // Called before any Form1 exists, so the form sees PdmsVersionControl.exe in the output
        // folder as its own path and finds the ini beside it.
        mono_runtime_set_main_args(1, new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PdmsVersionControl.exe") });
        string version = Path.Combine(ep3d, "versioncontrol", "config", "version");
        Write(Path.Combine(version, "versionlist.txt"), "V1\r\nV2\r\n");
        Write(Path.Combine(version, "V1", "userlist.txt"), "alice\r\nbob\r\n");
        Write(Path.Combine(version, "V2", "userlist.txt"), "carol\r\n");
        Write(Path.Combine(version, "V1", "alice", "app.cfg"), "cfg");
        Write(Path.Combine(version, "V1", "alice", "lib", "a.dll"), "dll");
        Write(Path.Combine(version, "V1", "alice", "macro", "x.mac"), "mac");
        Write(Path.Combine(ep3d, "versioncontrol", "config", "CryptModule", "crypt.cfg"), "key");
        // The clean script sleeps a second before logging. The check right after btok can
        // therefore only pass if the form waits for the clean step to finish.
        Script(Path.Combine(ep3d, "build", "PELRILINClean.bat"), "sleep 1; echo cleaned > \"$(dirname \"$0\")/clean.log\"");
        Script(Path.Combine(ep3d, "build", "build_alice.bat"), "echo built > \"$(dirname \"$0\")/build.log\"");
        // Maps user alice of V1 to the build script, given relative to ep3dpath.
        File.WriteAllText(ini, "[PATH]\r\nep3dpath=" + ep3d + "\r\n[V1]\r\nalice=build/build_alice.bat\r\n");
    }

    static void Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    static void Script(string path, string body)
    {
        Write(path, "#!/bin/sh\n" + body + "\n");
        Process.Start("chmod", "+x " + path).WaitForExit();
    }

    public void Dispose()
    {
        form?.Dispose();
        File.Delete(ini);
        Directory.Delete(ep3d, true);
    }

    void Start()
    {
        form = new Form1();
        form.Show();
        // Lets the Load handler and pending messages run before the test inspects the controls.
        Application.DoEvents();
    }

    /// <summary>
    /// Reads a non-public instance property of Form1 by name and casts it to T.
    /// </summary>
    T Control<T>(string name) => (T)typeof(Form1).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

    /// <summary>
    /// Joins list box items with commas, for example "V1,V2".
    /// </summary>
    static string Items(ListBox lb) => string.Join(",", lb.Items.Cast<object>());

    [Fact]
    public void Load_ListsTheVersionsAndTheUsersOfTheChosenOne()
    {
        Start();
        Assert.Equal("V1,V2", Items(Control<ListBox>("lbVersion")));
        Assert.Equal("alice,bob", Items(Control<ListBox>("lbUser")));
        // Choosing V2 is expected to reload the user list and the window title.
        Control<ListBox>("lbVersion").SelectedIndex = 1;
        Assert.Equal("carol", Items(Control<ListBox>("lbUser")));
        Assert.StartsWith("当前版本：V2  当前用户：carol", form.Text);
    }

    [Fact]
    public void Refresh_LoadsTheUsersConfigurationTree_AndAClickCarriesAFoldersCheck()
    {
        Start();
        Control<Button>("btconfig").PerformClick();
        TreeNode root = form.filetree.m_fileTree.Nodes[0];
        Assert.Equal("alice", root.Text);
        // Right after loading, all three files under alice count as selected.
        Assert.Equal(new[] { "a.dll", "app.cfg", "x.mac" }, form.filetree.GetAllSelectConfigFile(root).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
        TreeNode lib = root.Nodes.Cast<TreeNode>().Single(n => n.Text == "lib");
        // Unchecking lib and then passing it to NodeClick must clear its child a.dll, leaving two
        // selected files.
        lib.Checked = false;
        form.filetree.NodeClick(lib);
        Assert.False(lib.Nodes[0].Checked);
        Assert.Equal(new[] { "app.cfg", "x.mac" }, form.filetree.GetAllSelectConfigFile(root).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
    }

    [Fact]
    public void MakeVersion_CleansCopiesTheConfigurationWithAReportAndStartsTheBuildScript()
    {
        Start();
        Control<Button>("btconfig").PerformClick();
        Control<Button>("btok").PerformClick();
        Assert.True(File.Exists(Path.Combine(ep3d, "build", "clean.log")));
        Assert.Equal("dll", File.ReadAllText(Path.Combine(ep3d, "lib", "a.dll")));
        Assert.Equal("mac", File.ReadAllText(Path.Combine(ep3d, "macro", "x.mac")));
        string report = Control<TextBox>("tbReport").Text;
        Assert.Contains("to:" + Path.Combine(ep3d, "lib", "a.dll"), report);
        Assert.Contains("to:" + Path.Combine(ep3d, "app.cfg"), report);
        Assert.Contains(Path.Combine(ep3d, "build", "build_alice.bat"), report);
        // The build script is not awaited, so this polls up to 50 times at 100 ms, about five
        // seconds.
        for (int i = 0; i < 50 && !File.Exists(Path.Combine(ep3d, "build", "build.log")); i++) Thread.Sleep(100);
        Assert.True(File.Exists(Path.Combine(ep3d, "build", "build.log")));
    }

    [Fact]
    public void EncryptDllMenu_OpensTheDialogOnTheCryptModuleFolder()
    {
        Start();
        string shown = null;
        // The menu item opens a modal dialog, so PerformClick only returns after the dialog
        // closes. This Forms timer ticks inside the dialog's message loop, records the folder and
        // file list, and closes it.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            EncryptDLL dlg = Application.OpenForms.OfType<EncryptDLL>().FirstOrDefault();
            if (dlg == null) return;
            shown = dlg.lbFolder.Text + "|" + Items(dlg.lbFiles);
            dlg.Close();
        };
        timer.Start();
        Control<ToolStripMenuItem>("加密dllToolStripMenuItem").PerformClick();
        timer.Stop();
        // The dialog must show the CryptModule folder and list only crypt.cfg.
        Assert.Equal(form.cryptconfPre + "|crypt.cfg", shown);
        Assert.Equal(Path.Combine(ep3d, "versioncontrol", "config", "CryptModule"), form.cryptconfPre);
    }

    [Fact]
    public void MissingConfigIni_LeavesTheInstallFolderEmpty_AndListsNoVersion()
    {
        // Deleted before Start, so the form loads with no ini at all.
        File.Delete(ini);
        Start();
        Assert.Equal("", form.ep3dpath);
        Assert.Empty(Control<ListBox>("lbVersion").Items);
    }
}
