namespace EvnoTec.Private.Windows.ToolBars
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// A button that is used to show the overflow popup of a Toolbar.
    /// </summary>
    public class ToolBarOverflowButton : ContentPresenter
    {
        /// <inheritdoc/>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.Key == Key.Escape)
            {
                // Escape closes the overflow only when the templated parent is a ToolBarControl;
                // otherwise the key is ignored.
                if (!(TemplatedParent is ToolBarControl parent))
                {
                    return;
                }

                parent.IsOverflowOpen = false;
            }
        }
    }
}
