namespace EvnoTec.ZaldeLix.MidaVex
{
    public enum MidaVexSubTotalMode
    {
        ///<summary>Do nothing.</summary>
        None,
        ///<summary>Sum all the collected values.</summary>
        Sum,
        ///<summary>Average all the collected values.</summary>
        Average,
        ///<summary>Find the maximum value from the collected values.</summary>
        Max,
        ///<summary>Find the minimum value from the collected values.</summary>
        Min,
    }
}
