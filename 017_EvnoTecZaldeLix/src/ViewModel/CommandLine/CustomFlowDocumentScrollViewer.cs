using System.Windows.Controls;

namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    /// <summary>
    /// This class exists only so it can be replaced in the code
    /// with a decorated subclass
    /// </summary>
    public class CustomFlowDocumentScrollViewer : FlowDocumentScrollViewer
    {
    }
}
