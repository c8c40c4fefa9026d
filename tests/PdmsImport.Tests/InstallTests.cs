/*
 * Gives each test a fresh temporary root holding an app folder with PdmsImport.exe,
 * ProjectCreation.exe and the Pelrilin tree, plus lastpath.txt naming a pdms folder beside it.
 * Dispose deletes the whole root. The first test fills that pdms folder from the stub installation
 * and writes eight data files. It expects four results: the Pelrilin macro files copied into
 * PMLLIB, ProjectCreation copied under a new name, a batch file derived from ProjectCreation.bat,
 * and a start.pml macro listing each data file. The second test leaves pdms empty and expects
 * nothing to be written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

public class InstallTests : IDisposable
{
    static readonly string Built = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// A new GUID per instance, so tests never share or reuse a folder.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "pdmsimport-" + Guid.NewGuid().ToString("N"));
    readonly string app, pdms;

    public InstallTests()
    {
        app = Path.Combine(root, "app");
        pdms = Path.Combine(root, "pdms");
        Directory.CreateDirectory(app);
        foreach (var f in new[] { "PdmsImport.exe", "ProjectCreation.exe" })
            File.Copy(Path.Combine(Built, f), Path.Combine(app, f));
        CopyTree(Path.Combine(Built, "Pelrilin"), Path.Combine(app, "Pelrilin"));
        File.WriteAllText(Path.Combine(app, "lastpath.txt"), pdms, Encoding.UTF8);
    }

    public void Dispose() { Directory.Delete(root, true); }

    /// <summary>
    /// Copies files and then subfolders recursively; File.Copy without overwrite throws if a target
    /// file already exists.
    /// </summary>
    static void CopyTree(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (var d in Directory.GetDirectories(from)) CopyTree(d, Path.Combine(to, Path.GetFileName(d)));
    }

    [Fact]
    public void MainInstallsIntoTheRememberedPdmsFolderAndStartsProjectCreation()
    {
        // The stub installation sits in the repository's stubs folder, five directory levels above
        // the test output folder.
        CopyTree(Path.GetFullPath(Path.Combine(Built, "..", "..", "..", "..", "..", "stubs", "PdmsInstall")), pdms);
        // Each data file holds only its own name; start.pml is expected to reference them by full
        // path, not by content.
        foreach (var f in new[] { "uda", "conntable", "cata", "SpecCreate", "PipeCompSpecGenerator", "nozzlespec", "sitezone", "equip" })
            File.WriteAllText(Path.Combine(app, f + ".txt"), f + "\n");

        var closed = new List<string>();
        Assert.Equal(0, MonoProgram.Run(Path.Combine(app, "PdmsImport.exe"), app, closed, "Browse For Folder", "Existing Projects"));

        // ep3dproject.bat started the copied ProjectCreation, whose window was then closed
        Assert.Equal(new[] { "Browse For Folder", "Existing Projects" }, closed);
        // Sorted ordinally so the check does not depend on the order GetFiles returns.
        Assert.Equal(new[] { "pelrilincommoncreatetruetype.pmlfnc", "pelrilincommoncreateuda.pmlfnc", "pelrilincommonsetproject.pmlfnc" },
            Directory.GetFiles(Path.Combine(pdms, "PMLLIB", "Pelrilin")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        Assert.True(File.Exists(Path.Combine(pdms, "PelrilinProjectCreation.exe")));
        string[] bat = File.ReadAllLines(Path.Combine(pdms, "ProjectCreation.bat"));
        // ep3dproject.bat must be ProjectCreation.bat minus its last line, then a blank line and
        // the renamed exe with the app folder quoted. For lines "a","b","c" that gives
        // "a\nb\n\nPelrilinProjectCreation.exe \"app\"".
        Assert.Equal(string.Join("\n", bat.Take(bat.Length - 1)) + "\n\nPelrilinProjectCreation.exe \"" + app + "\"",
            File.ReadAllText(Path.Combine(pdms, "ep3dproject.bat")));
        // Builds one "$m <full path>.txt" line per data file.
        Func<string, string> m = f => "$m " + Path.Combine(app, f + ".txt") + "\n";
        // Expected order in start.pml: Admin setup, then Lexicon for uda, Paragon for the five
        // catalogue files, Design for sitezone and equip, and two quits.
        Assert.Equal("Monitor\npml rehash all\nAdmin\ncall !!PELRILINCommonCreateTrueType()\n"
            + "call !!PELRILINCommonSetProject('MDB_DESI', 'MDB_CATA')\nMonitor\n/MDB_DESI\nLexicon\n"
            + "call !!PELRILINCommonCreateUDA()\n" + m("uda") + "Monitor\n/MDB_CATA\nParagon\n"
            + m("conntable") + m("cata") + m("SpecCreate") + m("PipeCompSpecGenerator") + m("nozzlespec")
            + "Monitor\n/MDB_DESI\nDesign\n" + m("sitezone") + m("equip") + "quit\nquit\n",
            File.ReadAllText(Path.Combine(app, "start.pml")));
        // The three success messages are written back to back with no separators.
        Assert.Equal("拷贝系统宏文件成功创建项目生成文件成功创建启动文件成功", File.ReadAllText(Path.Combine(app, "log.txt")));
    }

    [Fact]
    public void MainEndsWithoutCopyingWhenTheFolderHasNoPdmsBat()
    {
        // An empty folder: no installation batch file for PdmsImport to find.
        Directory.CreateDirectory(pdms);

        var closed = new List<string>();
        // Only the folder browser appears, and the program still exits with 0.
        Assert.Equal(0, MonoProgram.Run(Path.Combine(app, "PdmsImport.exe"), app, closed, "Browse For Folder"));

        Assert.Empty(Directory.GetFileSystemEntries(pdms));
        Assert.False(File.Exists(Path.Combine(app, "start.pml")));
        Assert.False(File.Exists(Path.Combine(app, "log.txt")));
    }
}
