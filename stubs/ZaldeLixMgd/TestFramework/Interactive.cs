// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.TestFramework.Interactive): only named by the parts' aliases.
namespace EvnoTec.ZaldeLix.TestFramework.Interactive
{
    public static partial class InteractiveTest
    {
    }
}
