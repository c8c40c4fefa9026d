namespace EvnoTec.Private.Windows.ToolBars
{
    using System;
    using EvnoTec.Windows.ToolBars;

    /// <summary>A popup control whose content is used in <see cref="ToolBarHistoryButton"/>.</summary>
    internal class ToolBarHistoryButtonPopup : RibbonListButtonPopup
    {
        /// <inheritdoc/>
        protected override void OnClosed(EventArgs e)
        {
            // The base close runs first, so the owning history button raises its drop-down closed
            // event only after the popup has finished closing.
            base.OnClosed(e);

            (DataContext as ToolBarHistoryButton)?.RaiseDropDownClosed();
        }
    }
}
