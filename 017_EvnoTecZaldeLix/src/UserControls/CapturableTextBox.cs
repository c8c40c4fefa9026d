/*
 * A TextBox subclass that adds no members, so it behaves exactly as TextBox.
 */
using System.Windows.Controls;

namespace EvnoTec.ZaldeLix.UserControls
{
    public class CapturableTextBox : TextBox
    {
    }
}
