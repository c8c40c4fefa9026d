using System;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>Options for a data extraction job.</summary>
    [Flags]
    public enum ExtractFlags
    {
        /// <summary>
        /// Default behaviour: no nested blocks, no xrefs, and both model and paper space are
        /// included.
        /// </summary>
        None = 0,
        ///<summary>Drill into nested blocks.</summary>
        Nested = 1,
        ///<summary>Drill into Xref's.</summary>
        Xref = 2,
        ///<summary>Direct dependant xref/nested xref or indirect xref/nexted xref include entities in modelspace and paperspace</summary>
        XrefDependent = 4,
        ///<summary>Only consider entities in Modelspace.</summary>
        ModelSpaceOnly = 8,
        ///<summary>Extract data from the current database the specified block within.</summary>
        ExtractBlockOnly = 16, // 0x00000010
    }
}
