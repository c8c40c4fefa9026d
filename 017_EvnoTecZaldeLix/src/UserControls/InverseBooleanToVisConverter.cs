/*
 * Maps a boolean to the inverse visibility: true collapses the element, and false or any
 * non-boolean input shows it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvnoTec.ZaldeLix.UserControls
{
    public class InverseBooleanToVisConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			object input;
			if ((input = value) is bool)
			{
				bool isNullOrEmpty = (bool)input;
				return isNullOrEmpty ? Visibility.Collapsed : Visibility.Visible;
			}
			return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
			object input;
			// ConvertBack returns true only for Visible. Collapsed, Hidden and non-Visibility
			// input all return false.
			if ((input = value) is Visibility)
			{
				Visibility myVisibility = (Visibility)input;
				return myVisibility == Visibility.Visible;
			}
			return false;
        }
    }
}
