using System;
using EvnoTec.Internal.Windows;
using EvnoTec.Private.Windows;

namespace EvnoTec.Windows
{
    /// <summary>
    /// Represents a collection of ribbon panel sources.
    /// </summary>
    [PublicApi]
    public class RibbonPanelSourceCollection : RibbonObservableCollection<RibbonPanelSource>, ICloneable
    {
        #region Public and internal methods

        object ICloneable.Clone()
        {
            // Creating the runtime type keeps subclasses as their own type; that type needs a
            // public parameterless constructor.
            RibbonPanelSourceCollection clone = (RibbonPanelSourceCollection)Activator.CreateInstance(GetType());
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// Creates a copy of the RibbonPanelSourceCollection and of its child items.
        /// </summary>
        [PublicApi]
        public new RibbonPanelSourceCollection Clone()
        {
            return (RibbonPanelSourceCollection)((ICloneable)this).Clone();
        }

        /// <summary>
        /// Copies attributes from the specified collection to this collection.
        /// </summary>
        /// <param name="source">The source to copy attributes from.</param>
        [PublicApi]
        public void CopyFrom(RibbonPanelSourceCollection source)
        {
            this.Clear();
            // Each panel is cloned through RibbonPanelSource.Clone, whose CopyFrom sets Id to
            // null, so clones cannot be found by their source Ids.
            foreach (RibbonPanelSource panelSource in source.Items)
            {
                ICloneable cloneablePanelSource = panelSource as ICloneable;
                if (cloneablePanelSource != null)
                    this.Add((RibbonPanelSource)cloneablePanelSource.Clone());
            }
        }

        /// <summary>
        /// Gets a panel source in the collection by its identifier.
        /// </summary>
        /// <param name="id">The identifier to find.</param>
        /// <returns>The panel source matching that identifier; null if it can't be found.</returns>
        [PublicApi]
        public RibbonPanelSource Find(string id)
        {
            // A null or empty id returns null rather than throwing, so a panel whose Id is empty
            // can never be found.
            if (string.IsNullOrEmpty(id))
                return null;

            foreach (RibbonPanelSource panelSource in Items)
            {
                // This is an ordinal, case-sensitive match; the first panel with the Id wins.
                if (string.CompareOrdinal(panelSource.Id, id) == 0)
                    return panelSource;
            }

            return null;
        }

        #endregion
    }
}
