using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>
    /// The interface of a definition of an object type.
    /// </summary>
    public interface IMidaVexObjectTypeDef : IXmlSerializable
    {
        string GlobalName { get; }

        string DisplayName { get; set; }

        /// <summary>
        /// Properties and PropertyMap describe the same set. PropertyMap is keyed by GlobalName.
        /// </summary>
        IMidaVexObjectPropertyDef[] Properties { get; }

        Dictionary<string, IMidaVexObjectPropertyDef> PropertyMap { get; }

        bool IsInUse { get; set; }

        void AddProperties(ObjectId id);

        void AddProperty(IMidaVexObjectPropertyDef prop);

        void RemoveProperty(IMidaVexObjectPropertyDef prop);

        /// <summary>
        /// Returns the values keyed by property GlobalName. unitsFactor and trans convert lengths
        /// and positions from the source drawing into the target's units and space.
        /// </summary>
        Dictionary<string, object> GetAllPropValues(DBObject obj, double unitsFactor, Matrix3d trans);

        /// <summary>
        /// Craete a copy of this TypeDef
        /// </summary>
        /// <returns>The copy of this TypeDef</returns>
        IMidaVexObjectTypeDef CreateCopy();

        /// <summary>
        /// Craete a copy of this TypeDef the copy only has the properties as given in the given list.
        /// </summary>
        /// <param name="propGlobalNames">The list that contains the global names of the properties that need to be copy.</param>
        /// <returns></returns>
        IMidaVexObjectTypeDef CreateCopy(List<string> propGlobalNames);
    }
}
