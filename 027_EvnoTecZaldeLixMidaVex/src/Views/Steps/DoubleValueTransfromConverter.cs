/*
 * Formats bound values for display using the MidaVexFormatInfo passed as converter parameter:
 * non-string data goes through MidaVexRefineDataTable.ConvertValue, string data is flattened to
 * one line.
 */
namespace EvnoTec.ZaldeLix.MidaVex.Views.Steps
{
    public class DoubleValueTransfromConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
                return value;
            MidaVexFormatInfo formatInfo = (MidaVexFormatInfo)parameter;
            // CRLF is replaced before lone CR and LF, so "a\r\nb" becomes "a b", not two spaces.
            return formatInfo.DataType != EvnoTec.ZaldeLix.DatabaseServices.DataType.String ? MidaVexRefineDataTable.ConvertValue(value, formatInfo) : System.Convert.ChangeType(value, typeof (string)).ToString().Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
        }

        public object ConvertBack(object value, System.Type targetTypes, object parameter, System.Globalization.CultureInfo culture) => throw new System.NotSupportedException();
    }
}
