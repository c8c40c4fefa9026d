using System;
using System.Windows;
using System.Windows.Data;

namespace EvnoTec.ZaldeLix.LivePreview
{
    public partial class SelectionPreviewBinding
    {
        /// <summary>
        /// A binding from the element to Path on its Live Preview target (the Target attached
        /// property), through Converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            string path = string.IsNullOrEmpty(Path) ? "(0)" : "(0)." + Path;
            var binding = new Binding
            {
                RelativeSource = RelativeSource.Self,
                Path = new PropertyPath(path, LivePreviewBindings.TargetProperty),
                Converter = Converter
            };
            return binding.ProvideValue(serviceProvider);
        }
    }
}
