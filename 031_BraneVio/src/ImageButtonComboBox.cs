using System.Windows.Controls;

namespace BraneVio
{
    /// <summary>
    /// The project list of the factory design panel: a combo box, used through its ComboBox
    /// members (ItemsSource, SelectedIndex, SelectedItem, Text and SelectionChanged).
    /// </summary>
    public class ImageButtonComboBox : ComboBox
    {
    }
}
