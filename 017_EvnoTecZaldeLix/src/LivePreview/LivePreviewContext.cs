using System.Collections.Generic;

namespace EvnoTec.ZaldeLix.LivePreview
{
    /// <summary>
    /// Holds the rules and controls of a live preview context. 
    /// </summary>
    public class LivePreviewContext
    {
        #region Public Properties
        /// <summary>
        /// Gets the list of rules for this live preview context. 
        /// </summary>
        public List<LivePreviewRule> Rules { get; private set; }

        /// <summary>
        /// Gets the list of controls for this live preview context. 
        /// </summary>
        public List<LivePreviewControl> Controls { get; private set; }

        /// <summary>
        /// Gets or sets the ordering of this live preview context in case of multiple matches. 
        /// </summary>
        public int Ordering { get; set; }
        #endregion
    }
}
