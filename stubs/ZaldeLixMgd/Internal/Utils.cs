// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Internal): the host's helpers for reading drawings,
// units and value formats.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using EvnoTec.ZaldeLix.DatabaseServices;

namespace EvnoTec.ZaldeLix.Internal
{
    public static partial class Utils
    {
        /// <summary>Whether the drawing was made by the architectural/MEP edition: never, in the stand-in.</summary>
        public static bool IsAmepDrawing(Database db)
        {
            return false;
        }

        /// <summary>Reads a drawing file of the stand-in's text form into db.</summary>
        public static void TryReadDwgFile(Database db, string fileName, FileShare mode, bool allowCPConversion, string password)
        {
            db.ReadDwgFile(fileName, mode, allowCPConversion, password);
        }

        /// <summary>External references are read when asked for (BlockTableRecord.GetXrefDatabase).</summary>
        public static void TryResolveXrefs(Database db, bool useThreadEngine, bool doNewOnly)
        {
        }

        private static double UnitInMillimeters(UnitsValue unit)
        {
            switch (unit)
            {
                case UnitsValue.Inches: return 25.4;
                case UnitsValue.Feet: return 304.8;
                case UnitsValue.Miles: return 1609344.0;
                case UnitsValue.Millimeters: return 1.0;
                case UnitsValue.Centimeters: return 10.0;
                case UnitsValue.Meters: return 1000.0;
                case UnitsValue.Kilometers: return 1000000.0;
                default: return 0;
            }
        }

        /// <summary>The factor that turns a length in units "from" into units "to" (1 when either is unknown).</summary>
        public static double GetUnitsConversion(UnitsValue from, UnitsValue to)
        {
            double f = UnitInMillimeters(from), t = UnitInMillimeters(to);
            return f == 0 || t == 0 ? 1.0 : f / t;
        }

        /// <summary>Days spent editing the drawing.</summary>
        public static double GetTotalEditTime(Database db)
        {
            return db.TotalEditingTime;
        }

        /// <summary>A value formatted by a field format such as "%lu2%pr3" (%prN: N decimals); other values as text.</summary>
        public static string ApplyZcValueFormat(object value, string format)
        {
            if (value == null)
                return "";
            var m = Regex.Match(format ?? "", @"%pr(\d+)");
            if (m.Success && (value is double || value is float || value is int || value is long))
                return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("F" + m.Groups[1].Value, CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>A number with the working drawing's linear precision (LUPREC).</summary>
        public static string getStringWithPrecision(double value)
        {
            var db = HostApplicationServices.WorkingDatabase;
            return value.ToString("F" + (db == null ? 4 : db.Luprec), CultureInfo.InvariantCulture);
        }

        /// <summary>An angle in radians as degrees with the working drawing's angular precision (AUPREC).</summary>
        public static string AngleToString(double radians)
        {
            var db = HostApplicationServices.WorkingDatabase;
            return (radians * 180.0 / Math.PI).ToString("F" + (db == null ? 0 : db.Auprec), CultureInfo.InvariantCulture);
        }
    }

    public static partial class DebugUtil
    {
        /// <summary>Returns the condition, reporting it on standard error when it fails.</summary>
        public static bool Verify(bool condition)
        {
            if (!condition)
                Console.Error.WriteLine("; verify failed: " + Environment.StackTrace.Split('\n')[2].Trim());
            return condition;
        }
    }
}

namespace EvnoTec.ZaldeLix.Internal.DatabaseServices
{
    /// <summary>Only imported by the parts so far.</summary>
    public static partial class DatabaseUtils
    {
    }
}
