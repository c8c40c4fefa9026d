namespace EvnoTec.Windows
{
    /// <summary>
    /// Represents a break between the main panel and the slide out panel of a ribbon panel.
    /// </summary>
    /// <remarks>
    /// Items that follow a RibbonPanelBreak item are placed in the slide out panel.
    /// </remarks>
    [PublicApi]
    public class RibbonPanelBreak : RibbonItem
    {
        /// <summary>
        /// Gets the supported sub panel style for this ribbon item.
        /// </summary>
        [PublicApi]
        public override RibbonSupportedSubPanelStyle SupportedSubPanel
        {
            // Reports None because a panel break only marks where RebuildCollections switches from
            // main panel items to slide-out items.
            get { return RibbonSupportedSubPanelStyle.None; }
        }
    }
}
