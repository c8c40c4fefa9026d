using System;
using System.Collections.Generic;
using System.IO;
using EvnoTec.ZaldeLix.Customization;
using EvnoTec.ZaldeLix.Internal.Windows;
using Xunit;

public class CustSectionManagerTests : IDisposable
{
    private readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly string m_main;

    // A main file with one partial, as the host keeps them.
    public CustSectionManagerTests()
    {
        Directory.CreateDirectory(m_dir);
        m_main = Path.Combine(m_dir, "main.cuix");
        string partial = Path.Combine(m_dir, "custom.cuix");
        File.WriteAllLines(m_main, new[] {
            "MenuGroup|ACAD", "Partial|" + partial, "Partial|relative.cuix", "Workspace|Drafting", "Lisp|acad.lsp",
            "Macro|ID_Line|Line|^C^C_line|L|LINE", "Macro|ID_Copy|Copy|^C^C_copy|CP|", "Macro|ID_Props|Properties|_properties||",
            "DoubleClick|LINE|ID_Props" });
        File.WriteAllLines(partial, new[] { "MenuGroup|CUSTOM", "Lisp|custom.lsp", "Lisp|", "Macro|ID_MyCopy|My copy|^C^C_mycopy|CP|MYCOPY" });
        CustSectionManager.unloadAllCUIX();
        Document.MainCuiFileName = m_main;
    }

    public void Dispose()
    {
        CustSectionManager.unloadAllCUIX();
        Directory.Delete(m_dir, true);
    }

    [Fact]
    public void WorkspacesAreCreatedRenamedAndDeletedInTheMainFile()
    {
        CustSectionManager.createWorkspace("3D Modeling");
        Assert.Equal(new[] { "Drafting", "3D Modeling" }, QuickAccessToolbarService.WorkspaceList);
        Assert.Equal("Drafting", CustSectionManager.getCaseSensitiveWorkspaceName("DRAFTING"));

        // another spelling of an existing name renames it
        CustSectionManager.createWorkspace("drafting");
        Assert.Equal(new[] { "drafting", "3D Modeling" }, QuickAccessToolbarService.WorkspaceList);

        // renaming onto an existing name replaces that workspace; the file is saved
        CustSectionManager.workspaceRename("3D Modeling", "Drafting");
        Assert.Equal(new[] { "Drafting" }, QuickAccessToolbarService.WorkspaceList);
        CustSectionManager.workspaceDelete("Drafting");
        Assert.Empty(QuickAccessToolbarService.WorkspaceList);

        CustSectionManager.unloadAllCUIX();
        Assert.Empty(CustSectionManager.MainCUIX.Workspaces);
    }

    [Fact]
    public void AliasesOfMainAndPartialFilesAreListedOnceWithTheLastDefinition()
    {
        List<string> alias, names, macros;
        CustSectionManager.getAllMaroAlias(out alias, out names, out macros);

        Assert.Equal(new[] { "L", "CP" }, alias);
        Assert.Equal(new[] { "LINE", "MYCOPY" }, names);
        Assert.Equal(new[] { "^C^C_line", "^C^C_mycopy" }, macros);

        string existed;
        Assert.True(CustSectionManager.isMarcoAliaExisted("l", "ID_Other", out existed));
        Assert.Equal("Line", existed);
        Assert.False(CustSectionManager.isMarcoAliaExisted("L", "ID_Line", out existed));
    }

    [Fact]
    public void DoubleClickActionsAndLispFilesComeFromMainAndLoadedPartials()
    {
        Assert.Equal(new[] { "LINE,_properties" }, CustSectionManager.getDoubleClickActions());
        Assert.Equal(new[] { "acad.lsp", "custom.lsp" }, CustSectionManager.getLispFilesList());
        Assert.NotNull(CustSectionManager.getCustSectionByGroupName("CUSTOM"));
        Assert.Null(CustSectionManager.getCustSectionByGroupName("custom"));
    }
}
