/*
 * Status bar type that inherits ToolBarControl unchanged, with an empty constructor.
 */
namespace EvnoTec.Private.Windows.ToolBars
{
    public class StatusBarControl : ToolBarControl
    {
        public StatusBarControl()
        {

        }
    }
}
