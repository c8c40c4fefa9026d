namespace EvnoTec.Windows
{
    /// <summary>
    /// Represents a row break in a ribbon panel.
    /// </summary>
    [PublicApi]
    public class RibbonRowBreak : RibbonItem
    {
        /// <summary>
        /// Gets the supported sub panel style for this ribbon item.
        /// </summary>
        [PublicApi]
        public override RibbonSupportedSubPanelStyle SupportedSubPanel
        {
            // Reports only the RibbonRowPanel style, unlike RibbonPanelBreak, which reports None.
            get { return RibbonSupportedSubPanelStyle.RibbonRowPanel; }
        }
    }
}
