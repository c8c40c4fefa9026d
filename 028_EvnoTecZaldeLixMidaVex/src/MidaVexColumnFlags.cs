using System;

namespace EvnoTec.ZaldeLix.MidaVex
{
    [Flags]
    public enum MidaVexColumnFlags
    {
        ///<summary>Default value, nothing special.</summary>
        None = 1,
        ///<summary>Do not show the column.</summary>
        Hidden = 2,
        ///<summary>The column is of count mode.</summary>
        Count = 8,
        ///<summary>The column is for internal use.</summary>
        InternalUse = 16, // 0x00000010
        ///<summary>The column is used to indicate existance of a corresponding external link in Link View.</summary>
        ExternalLinkCol = 32, // 0x00000020
    }
}
