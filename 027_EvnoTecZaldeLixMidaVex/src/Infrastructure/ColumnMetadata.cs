/*
 * Registers two attached properties that let any DependencyObject, such as a column, carry a
 * string identifier and a filter visibility without subclassing. The static Get and Set methods
 * are the accessors XAML and code use to read and write them.
 */
using System.Windows;

namespace EvnoTec.ZaldeLix.MidaVex.Infrastructure
{
    public static class ColumnMetadata
    {
        public static readonly DependencyProperty ColumnIdProperty =
            DependencyProperty.RegisterAttached(
                "ColumnId",
                typeof(string),
                typeof(ColumnMetadata),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Elements with no value set report Collapsed, and ColumnId defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty FilterVisibilityProperty =
            DependencyProperty.RegisterAttached(
                "FilterVisibility",
                typeof(Visibility),
                typeof(ColumnMetadata),
                new PropertyMetadata(Visibility.Collapsed));

        public static void SetColumnId(DependencyObject element, string value)
        {
            // A null identifier is stored as an empty string, so GetColumnId returns empty rather
            // than null for values set through this method.
            element.SetValue(ColumnIdProperty, value ?? string.Empty);
        }

        public static string GetColumnId(DependencyObject element)
        {
            return (string)element.GetValue(ColumnIdProperty);
        }

        public static void SetFilterVisibility(DependencyObject element, Visibility value)
        {
            element.SetValue(FilterVisibilityProperty, value);
        }

        public static Visibility GetFilterVisibility(DependencyObject element)
        {
            return (Visibility)element.GetValue(FilterVisibilityProperty);
        }
    }
}
