namespace EvnoTec.Private.Windows.ToolBars
{
    using System.Windows;
    using EvnoTec.Windows;

    /// <summary>
    /// A button that must be displayed and rendered by <see cref="ToolBarControl"/>.
    /// </summary>
    internal class ToolBarToggleButton : KeyboardActivatableToggleButton
    {
        /// <inheritdoc/>
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);

            // IsChecked is read after the base handler, and each branch forwards the state to the
            // popup: true opens it and false closes it. A null state raises neither.
            if (DataContext is IRibbonPopup popup)
            {
                if (IsChecked == true)
                {
                    popup.OnOpened(e);
                }
                else if (IsChecked == false)
                {
                    popup.OnClosed(e);
                }
            }
        }
    }
}
