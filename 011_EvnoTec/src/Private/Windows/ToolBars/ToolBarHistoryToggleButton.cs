namespace EvnoTec.Private.Windows.ToolBars
{
    using System.Windows;
    using EvnoTec.Windows.ToolBars;

    /// <summary>A button that must be displayed and rendered by <see cref="ToolBarHistoryButton"/>.</summary>
    internal class ToolBarHistoryToggleButton : MenuToggleButton
    {
        /// <inheritdoc/>
        protected override void OnChecked(RoutedEventArgs e)
        {
            (DataContext as ToolBarHistoryButton)?.RaiseDropDownOpening();

            // The opening event is raised before the base check handling, so handlers can prepare
            // the list before the drop-down shows.
            base.OnChecked(e);
        }
    }
}
