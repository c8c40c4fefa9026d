/*
 * WPF control that hosts the toolbox's ribbon control and takes its look from a default style
 * keyed on its own type. When the ribbon's host window is a ZwToolBoxPaletteSet, it listens for
 * host size changes and keeps its minimum width equal to the host's width.
 */
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.Windows;
using System.Windows.Controls;
using System.Windows;

namespace EvnoTec.ZaldeLix.Ribbon
{
    internal class ZwToolBoxControlDockContainer : Control
    {
        /// <summary>
        /// DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ToolboxControlProperty = DependencyProperty.Register("ToolboxControl", typeof(RibbonControl), typeof(ZwToolBoxControlDockContainer), new UIPropertyMetadata(null));

        internal ZwToolBoxPaletteSet ToolBoxPaletteSet { get; set; }

        public RibbonControl ToolboxControl
        {
            get { return (RibbonControl)GetValue(ToolboxControlProperty); }
            set { SetValue(ToolboxControlProperty, value); }
        }

        static ZwToolBoxControlDockContainer()
        {
            // 设置模板样式
            FrameworkPropertyMetadata data = new FrameworkPropertyMetadata(typeof(ZwToolBoxControlDockContainer));
            // Overriding the default style key makes WPF look up a theme style for this type
            // rather than the base Control's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ZwToolBoxControlDockContainer), data);
        }

        public ZwToolBoxControlDockContainer(RibbonControl toolboxControl)
        {
            ToolboxControl = toolboxControl;
            // If no ribbon control is given, or its host is not a ZwToolBoxPaletteSet, nothing is
            // subscribed and the minimum width never follows the host.
            ToolBoxPaletteSet = ToolboxControl?.HostWindow as ZwToolBoxPaletteSet;
            if (ToolBoxPaletteSet != null)
            {
                ToolBoxPaletteSet.HostSizeChanged += OnHostSizeChanged;
            }
        }

        private void OnHostSizeChanged(object sender, EvnoTec.Internal.Windows.RibbonHostWindowSizeEventArgs e)
        {
            // Only the width is tracked, so the container cannot be narrower than the host's last
            // reported width.
            MinWidth = e.Size.Width;
        }
    }
}
