// Stand-in for the CAD host's quick access toolbar (EvnoTec.ZaldeLix.Internal.Windows.QuickAccessToolbarService): keeps the workspace list it shows.
namespace EvnoTec.ZaldeLix.Internal.Windows
{
    public static partial class QuickAccessToolbarService
    {
        public static string[] WorkspaceList { get; private set; }

        public static void SetWorkspaceList(string[] names)
        {
            WorkspaceList = names;
        }
    }
}
