using System;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary> Represents the output target for a specific output control request.</summary>
    [Flags]
    public enum MidaVexOutputFlags
    {
        ///<summary>Output nothing, can be used to enable/disable output control.</summary>
        None = 0,
        ///<summary>Output the data to an external file.</summary>
        File = 1,
        ///<summary>Save the data to an internal data structure MidaVexRefineDataTable for RDR engine to consume.</summary>
        Table = 2,
    }
}
