using System;
using System.Globalization;

namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    public partial class TransparencyConverter
    {
        /// <summary>An opacity from 0 to 1 shown as a transparency percentage: 0.25 gives 75.</summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double opacity = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return (int)Math.Round((1 - opacity) * 100);
        }
    }
}
