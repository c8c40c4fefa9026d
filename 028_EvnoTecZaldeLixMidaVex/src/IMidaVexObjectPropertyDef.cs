using EvnoTec.ZaldeLix.DatabaseServices;
using System.Xml.Serialization;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>
    /// The interface of a definition of an object property
    /// </summary>
    public interface IMidaVexObjectPropertyDef : IXmlSerializable
    {
        /// <summary>
        /// GlobalName identifies the property. Settings and PropertyMap use it as the key, and
        /// DisplayName is the text shown.
        /// </summary>
        string GlobalName { get; }

        string DisplayName { get; }

        int CategoryId { get; }

        string Category { get; }

        /// <summary>
        /// This unit type decides how the value is scaled and formatted.
        /// </summary>
        UnitType UnitType { get; }

        object GetValue(object obj);
    }
}
