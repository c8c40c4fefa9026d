/*
 * Applies a RibbonItemStyle to an element as soon as the attached QuickAccessToolBarItemStyle
 * property is set on it. The property-changed callback does the work, so the getter and setter are
 * plain property access.
 */
namespace EvnoTec.Private.Windows.ToolBars
{
    using System.Windows;
    using EvnoTec.Internal.Windows;

    /// <summary>
    /// A helper that is used to select an item style for every toolbar display object.
    /// </summary>
    internal class ToolBarItemStyleHelper
    {
        internal static readonly DependencyProperty QuickAccessToolBarItemStyleProperty =
            DependencyProperty.RegisterAttached(
                "QuickAccessToolBarItemStyle",
                typeof(RibbonItemStyle),
                typeof(ToolBarItemStyleHelper),
                new PropertyMetadata(null, OnToolBarItemStyleChanged));

        internal static RibbonItemStyle GetQuickAccessToolBarItemStyle(DependencyObject obj)
        {
            return (RibbonItemStyle)obj.GetValue(QuickAccessToolBarItemStyleProperty);
        }

        internal static void SetQuickAccessToolBarItemStyle(DependencyObject obj, RibbonItemStyle value)
        {
            obj.SetValue(QuickAccessToolBarItemStyleProperty, value);
        }

        /// <summary>
        /// Only FrameworkElement targets are styled. A null or non-RibbonItemStyle new value does
        /// nothing, and the previous style is not undone here.
        /// </summary>
        private static void OnToolBarItemStyleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                (e.NewValue as RibbonItemStyle)?.Apply(element);
            }
        }
    }
}
