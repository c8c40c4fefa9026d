using System.Windows.Markup;

namespace EvnoTec.ZaldeLix.LivePreview
{
    /// <summary>
    /// Provides the ancestor window that contains the markup extension.
    /// </summary>
    public partial class AncestorPreviewContext : MarkupExtension
    {
    }
}
