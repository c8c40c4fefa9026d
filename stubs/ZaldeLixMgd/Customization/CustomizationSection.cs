// Stand-in for the CAD host's customization object model (EvnoTec.ZaldeLix.Customization.CustomizationSection): one customization file.
// The stand-in reads and writes its own plain text form, one "Kind|field|field..." line an element:
//   MenuGroup|NAME  Partial|PATH  Workspace|NAME  Lisp|FILE  LooseImage|PATH
//   Macro|ID|NAME|COMMAND|ALIAS|CLICOMMAND  DoubleClick|DXFNAME|MACROID
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace EvnoTec.ZaldeLix.Customization
{
    public partial class CustomizationSection
    {
        private readonly Hashtable m_partials = new Hashtable();

        public CustomizationSection(string fileName)
        {
            CUIFileName = fileName;
            Workspaces = new WorkspaceCollection();
            MenuGroup = new MenuGroup();
            PartialCuiFiles = new List<string>();
            LooseImages = new List<string>();
            MacroGroup macros = new MacroGroup();
            MenuGroup.MacroGroups.Add(macros);
            List<string[]> doubleClicks = new List<string[]>();
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] f = line.Split('|');
                switch (f[0])
                {
                    case "MenuGroup": MenuGroupName = f[1]; break;
                    case "Partial": PartialCuiFiles.Add(f[1]); break;
                    case "Workspace": new Workspace(this, f[1]); break;
                    case "Lisp": MenuGroup.LspFiles.Add(f[1]); break;
                    case "LooseImage": LooseImages.Add(f[1]); break;
                    case "Macro":
                        macros.MenuMacros.Add(new MenuMacro { ElementID = f[1], macro = new Macro { Name = f[2], Command = f[3], MacroAlia = f[4], CLICommand = f[5] } });
                        break;
                    case "DoubleClick": doubleClicks.Add(f); break;
                }
            }
            foreach (string[] f in doubleClicks)
                MenuGroup.DoubleClickActions.Add(new DoubleClickAction { DxfName = f[1], DoubleClickCmd = new DoubleClickCmd { MenuMacroReference = macros.MenuMacros.Find(m => m.ElementID == f[2]) } });
        }

        public string CUIFileName { get; private set; }
        public string MenuGroupName { get; set; }
        public List<string> PartialCuiFiles { get; private set; }
        public WorkspaceCollection Workspaces { get; private set; }
        public MenuGroup MenuGroup { get; private set; }
        public List<string> LooseImages { get; private set; }

        public void addPartialCUIToHashtable(CustomizationSection partial)
        {
            m_partials[partial.MenuGroupName ?? partial.CUIFileName] = partial;
        }

        public ICollection getPartialCUIs()
        {
            return m_partials.Values;
        }

        public Workspace getWorkspace(string name)
        {
            int index = Workspaces.IndexOfWorkspaceName(name);
            return index < 0 ? null : Workspaces[index];
        }

        public void renameWorkspace(string oldName, string newName)
        {
            Workspace ws = getWorkspace(oldName);
            if (null != ws)
                ws.Name = newName;
        }

        public void deleteWorkspace(string name)
        {
            Workspaces.Remove(getWorkspace(name));
        }

        // The stand-in keeps no per-workspace configuration beyond the workspace itself.
        public void UpdateWorkspaceConfig(string name, bool makeCurrent, bool save)
        {
        }

        public void addLooseImage(string fileName)
        {
            LooseImages.Add(fileName);
        }

        public void Save()
        {
            List<string> lines = new List<string> { "MenuGroup|" + MenuGroupName };
            PartialCuiFiles.ForEach(p => lines.Add("Partial|" + p));
            Workspaces.ForEach(w => lines.Add("Workspace|" + w.Name));
            foreach (string lisp in MenuGroup.LspFiles)
                lines.Add("Lisp|" + lisp);
            LooseImages.ForEach(i => lines.Add("LooseImage|" + i));
            foreach (MacroGroup group in MenuGroup.MacroGroups)
                foreach (MenuMacro m in group.MenuMacros)
                    lines.Add(string.Join("|", "Macro", m.ElementID, m.macro.Name, m.macro.Command, m.macro.MacroAlia, m.macro.CLICommand));
            foreach (DoubleClickAction d in MenuGroup.DoubleClickActions)
                lines.Add("DoubleClick|" + d.DxfName + "|" + d.DoubleClickCmd.MenuMacroReference.ElementID);
            File.WriteAllLines(CUIFileName, lines);
        }
    }
}
