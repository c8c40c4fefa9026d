/*
 * Turns a bound value into a brush for WPF binding: red when the value converts to true, black
 * otherwise. It works one way only.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace WelnoRa.View
{
    public class ColorConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // System.Convert.ToBoolean turns null into false, so an unset value is painted black.
            return new SolidColorBrush(System.Convert.ToBoolean(value) ? Colors.Red : Colors.Black);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so the binding must be one-way.
            throw new NotSupportedException();
        }
    }
}
