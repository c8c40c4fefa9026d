using System.Windows.Markup;
using EvnoTec.ZaldeLix.Internal;

namespace EvnoTec.ZaldeLix.LivePreview
{
    /// <summary>
    /// This object is used to contain the rules for a given command, as well as general identifying properties.
    /// </summary>
    [ContentProperty("Content")]
    public class LivePreviewRule : IPreviewContext
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the rule for this preview context. 
        /// </summary>
        public string Content { get; set; }
        #endregion

        #region IPreviewContext Members

        /// <summary>
        /// Gets or sets the preview context's name. 
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the context. Not required. 
        /// </summary>
        public string Description { get; set; }
        #endregion
    }
}
