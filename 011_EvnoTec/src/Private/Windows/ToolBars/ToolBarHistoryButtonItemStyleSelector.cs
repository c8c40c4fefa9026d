namespace EvnoTec.Private.Windows.ToolBars
{
    using System.Windows;
    using EvnoTec.Windows;

    /// <summary>Selects the item styles for the list displayed by <see cref="ToolBarHistoryButton"/>.</summary>
    internal class ToolBarHistoryButtonItemStyleSelector : RibbonListButtonItemStyleSelector
    {
        /// <summary>Gets the item style to use in collection host.</summary>
        /// <param name="obj">Item to get item style for.</param>
        /// <param name="container">Collection host control container.</param>
        /// <returns>Style to use for item.</returns>
        public override Style SelectStyle(object obj, DependencyObject container)
        {
            // Separators keep the base list style, and every other entry gets the history list
            // item style.
            if (obj is RibbonSeparator)
            {
                return base.SelectStyle(obj, container);
            }

            // The strict lookup is used, so a missing "ToolBarHistoryButtonListItemStyle" resource
            // is not silently replaced with a null style.
            return (Style)RibbonUtil.GetGenericResourceStrict("ToolBarHistoryButtonListItemStyle");
        }
    }
}
