using System;
using System.Globalization;

namespace EvnoTec.ZaldeLix.UserControls
{
    public partial class BoolAndConverter
    {
        /// <summary>True only when every value is the boolean true.</summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values != null && Array.TrueForAll(values, v => v is bool b && b);
        }
    }
}
