using System;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>The options to display the extraction results.</summary>
    [Flags]
    public enum MidaVexDisplayOptions
    {
        ///<summary>No block types, no counting.</summary>
        None = 0,
        ///<summary>Include block types.</summary>
        Block = 1,
        ///<summary> Includes IFC Block.</summary>
        IfcBlock = 2,
        ///<summary>Includes non-block types like arc, text, polyline, circle, dimension etc.</summary>
        NonBlock = 4,
        ///<summary>Only blocks with attribute are included.</summary>
        BlockWithAttributeOnly = 8,
        ///<summary>Show only type combinations that have content.</summary>
        DisplayUsedTypesOnly = 16, // 0x00000010
        ///<summary>Include objects from current drawing.</summary>
        IncludeCurrentDrawing = 32, // 0x00000020
    }
}
