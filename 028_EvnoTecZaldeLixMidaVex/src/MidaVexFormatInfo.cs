using EvnoTec.ZaldeLix.DatabaseServices;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>
    /// Value class contains column-as-a-whole information.
    /// </summary>
    public struct MidaVexFormatInfo
    {
        ///<summary>The format how the column is presented.</summary>
        public string Format;

        ///<summary>The valid data type of this column.</summary>
        public DataType DataType;

        ///<summary>The unit type if this column represents dimensional value.</summary>
        public UnitType UnitType;
    }
}
