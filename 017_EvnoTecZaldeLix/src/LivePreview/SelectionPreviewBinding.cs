using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace EvnoTec.ZaldeLix.LivePreview
{
    /// <summary>
    /// Defines a binding where the Path is bound to the Live Preview control previewing an element.  
    /// </summary>
    public partial class SelectionPreviewBinding : MarkupExtension
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the property path (e.g. Typename).
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the converter used on the value.
        /// </summary>
        public IValueConverter Converter { get; set; }
        #endregion
    }
}
