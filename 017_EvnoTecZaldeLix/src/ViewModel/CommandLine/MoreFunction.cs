/*
 * Defines the attached boolean flag ShowContextMenuOnClick, which can be set on any
 * DependencyObject; this class only stores and reads the flag.
 */
using System.Windows;

namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    public static class MoreFunction
    {
        /// <summary>
        /// Defaults to false, so elements never given the flag read false from the getter.
        /// </summary>
        public static readonly DependencyProperty ShowContextMenuOnClickProperty =
            DependencyProperty.RegisterAttached("ShowContextMenuOnClick", typeof(bool), typeof(MoreFunction), new PropertyMetadata(false));

        public static bool GetShowContextMenuOnClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowContextMenuOnClickProperty);
        }

        public static void SetShowContextMenuOnClick(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowContextMenuOnClickProperty, value);
        }
    }
}
