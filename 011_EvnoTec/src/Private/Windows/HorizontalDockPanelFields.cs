using System.Windows;

namespace EvnoTec.Private.Windows
{
    partial class HorizontalDockPanel
    {
        // The following describes how the Dock property is accessed on the child elements
        /// <summary>The DockProperty DependencyProperty</summary>
        public static readonly DependencyProperty DockProperty = 
            DependencyProperty.RegisterAttached("Dock", typeof(Dock), typeof(HorizontalDockPanel), 
            new FrameworkPropertyMetadata(Dock.Left, new PropertyChangedCallback(OnDockChanged)), 
            new ValidateValueCallback(IsValidDock));

        /// <summary>The ResizePriorityProperty DependencyProperty</summary>
        public static readonly DependencyProperty ResizePriorityProperty = 
            DependencyProperty.RegisterAttached("ResizePriority", typeof(int), typeof(HorizontalDockPanel), 
            new FrameworkPropertyMetadata(0, new PropertyChangedCallback(OnResizePriorityChanged)), 
            new ValidateValueCallback(IsValidResizePriority));

        /// <summary>The ResizeModeProperty DependencyProperty</summary>
        public static readonly DependencyProperty ResizeModeProperty = 
            DependencyProperty.RegisterAttached("ResizeMode", typeof(ResizeMode), typeof(HorizontalDockPanel), 
            new FrameworkPropertyMetadata(ResizeMode.Continuous, new PropertyChangedCallback(OnResizeModeChanged)), 
            new ValidateValueCallback(IsValidResizeMode));

        /// <summary>
        /// Dock Options
        /// </summary>
        public enum Dock
        {
            /// <summary>
            /// Locates the child at the left edge of the container
            /// </summary>
            Left,
            /// <summary>
            /// Located the element in the center (best fit) of the content region
            /// </summary>
            Center,
            /// <summary>
            /// Locates the child at the right edge of the container
            /// </summary>
            Right
        }

        /// <summary>
        /// ResizeMode options
        /// </summary>
        public enum ResizeMode
        {
            /// <summary>
            /// resize with either the desired size or with the MinWidth
            /// </summary>
            Binary,
            /// <summary>
            /// resize with between the desired size and the MinWidth
            /// </summary>
            Continuous
        }

    }
}
