/*
 * Back-converts a multi-binding by copying the incoming value once per target type, so true with
 * three targets gives three trues.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace EvnoTec.ZaldeLix.UserControls
{
    public partial class BoolIntAndConverter : IMultiValueConverter
    {
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return Array.ConvertAll(targetTypes, t => value);
        }
    }
    
}
