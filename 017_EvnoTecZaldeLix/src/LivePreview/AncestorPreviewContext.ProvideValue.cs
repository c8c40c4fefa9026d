using System;
using System.Xaml;

namespace EvnoTec.ZaldeLix.LivePreview
{
    public partial class AncestorPreviewContext
    {
        /// <summary>The root of the markup that holds the extension: the dialog window.</summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var root = serviceProvider?.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider;
            return root?.RootObject;
        }
    }
}
