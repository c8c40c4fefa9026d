// Stand-in for the CAD host's customization object model: EvnoTec.ZaldeLix.Customization.Workspace and WorkspaceCollection.
using System;
using System.Collections.Generic;

namespace EvnoTec.ZaldeLix.Customization
{
    public partial class Workspace
    {
        // A new workspace joins the section's workspaces.
        public Workspace(CustomizationSection parent, string name)
        {
            Name = name;
            parent.Workspaces.Add(this);
        }

        public string Name { get; set; }
    }

    public partial class WorkspaceCollection : List<Workspace>
    {
        // Names match ignoring case; -1 when none does.
        public int IndexOfWorkspaceName(string name)
        {
            return FindIndex(w => 0 == string.Compare(w.Name, name, StringComparison.CurrentCultureIgnoreCase));
        }

        public string[] GetWorkspaceNames()
        {
            return ConvertAll(w => w.Name).ToArray();
        }
    }
}
