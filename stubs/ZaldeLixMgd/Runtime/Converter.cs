// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Runtime): value to text conversion.
using System.Globalization;
using EvnoTec.ZaldeLix.DatabaseServices;

namespace EvnoTec.ZaldeLix.Runtime
{
    public enum DistanceUnitFormat
    {
        Current = 0,
        Scientific = 1,
        Decimal = 2,
        Engineering = 3,
        Architectural = 4,
        Fractional = 5,
    }

    public static partial class Converter
    {
        public static string DistanceToString(double value)
        {
            return DistanceToString(value, DistanceUnitFormat.Current, -1);
        }

        /// <summary>Decimal and current formats as decimals, scientific as exponent; precision -1 takes LUPREC.</summary>
        public static string DistanceToString(double value, DistanceUnitFormat format, int precision)
        {
            if (precision < 0)
            {
                var db = HostApplicationServices.WorkingDatabase;
                precision = db == null ? 4 : db.Luprec;
            }
            if (format == DistanceUnitFormat.Scientific)
                return value.ToString("E" + precision, CultureInfo.InvariantCulture);
            return value.ToString("F" + precision, CultureInfo.InvariantCulture);
        }
    }
}
