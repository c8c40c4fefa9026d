/*
 * Runs Import.exe through the Mono harness in a throwaway folder tree and checks what it leaves
 * behind. The app folder is root/app/bin/x and the data folder is root/app/temp/pdms, and
 * lastpack.txt in the app folder names the target project. The test expects four results. uda.txt
 * gains a UTF-8 byte order mark and is copied into the project's pdms folder. The stale pipe.txt
 * there is gone. ProjectCreation.exe and a log are written there. The next program, a shell
 * script, is started with the project as its working folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

public class PackageTests
{
    static readonly string Built = AppDomain.CurrentDomain.BaseDirectory;

    [Fact]
    public void MainReencodesPackagesAndRunsPdmsImportInTheRememberedFolder()
    {
        string root = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"));
        string app = Path.Combine(root, "app", "bin", "x");
        string data = Path.Combine(root, "app", "temp", "pdms");
        string target = Path.Combine(root, "project");
        Directory.CreateDirectory(app);
        Directory.CreateDirectory(data);
        Directory.CreateDirectory(Path.Combine(target, "pdms"));
        File.Copy(Path.Combine(Built, "Import.exe"), Path.Combine(app, "Import.exe"));
        File.Copy(Path.Combine(Built, "ProjectCreation.exe"), Path.Combine(app, "ProjectCreation.exe"));
        // The next program of the chain, as a script that notes the folder it runs in
        string next = Path.Combine(app, "PdmsImport.exe");
        File.WriteAllText(next, "#!/bin/sh\npwd > ran.txt\n");
        Process.Start("chmod", "+x \"" + next + "\"").WaitForExit();
        // Written without a byte order mark, so the three-byte check below can only pass if Import
        // added one.
        File.WriteAllText(Path.Combine(data, "uda.txt"), "中文 uda\n", new UTF8Encoding(false));
        File.WriteAllText(Path.Combine(data, "sitezone.txt"), "site\n", new UTF8Encoding(false));
        File.WriteAllText(Path.Combine(target, "pdms", "pipe.txt"), "stale pipe of an earlier export\n");
        File.WriteAllText(Path.Combine(app, "lastpack.txt"), target, Encoding.UTF8);

        var closed = new List<string>();
        // closed collects the titles of windows the harness closed; the run must end with exit
        // code 0.
        Assert.Equal(0, MonoProgram.Run(Path.Combine(app, "Import.exe"), app, closed, "Browse For Folder"));

        Assert.Equal(new[] { "Browse For Folder" }, closed);
        byte[] uda = File.ReadAllBytes(Path.Combine(data, "uda.txt"));
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, new[] { uda[0], uda[1], uda[2] });
        Assert.Equal("中文 uda\n", File.ReadAllText(Path.Combine(data, "uda.txt")));
        Assert.Equal(uda, File.ReadAllBytes(Path.Combine(target, "pdms", "uda.txt")));
        Assert.True(File.Exists(Path.Combine(target, "pdms", "sitezone.txt")));
        Assert.False(File.Exists(Path.Combine(target, "pdms", "pipe.txt")));
        Assert.True(File.Exists(Path.Combine(target, "pdms", "ProjectCreation.exe")));
        Assert.Equal("Ep3d目录拷贝文件成功\n", File.ReadAllText(Path.Combine(target, "pdms", "log.txt")));
        // pwd ends its output with a newline, which Trim removes before comparing with the project
        // path.
        Assert.Equal(target, File.ReadAllText(Path.Combine(target, "ran.txt")).Trim());
        Directory.Delete(root, true);
    }
}
