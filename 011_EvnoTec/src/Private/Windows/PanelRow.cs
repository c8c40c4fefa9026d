using System.Collections.ObjectModel;
using System.Windows;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// Represents a row in the ribbon palette - which is a logical row and not
    /// the same as a row in a grid.
    /// </summary>
    internal class PanelRow
    {
        #region Attributes

        /// <summary>
        /// Gets the items of the palette - these are the items we have wrapped.
        /// </summary>
        internal Collection<ItemElement> Items
        {
            get
            {
                // Returns the same collection instance as ElementsList, so changes through either
                // property are seen by both.
                return this.ElementsList;
            }
        }

        internal double Height { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Initialized empty so Items is never null unless ElementsList is set to null.
        /// </summary>
        internal Collection<ItemElement> ElementsList { get; set; } = new Collection<ItemElement>();
        #endregion
    }
}
