using ZwBase.Metadata;

namespace ZwBase
{
    /// <summary>
    /// throwing if two thread operate the same instance
    /// </summary>
    [ProgramInfo("EvdeVio", "0.1")]
    public class MultithreadConflict : ZwException
    {
        /// <summary>
        /// Always fatal; desc should name the shared instance involved.
        /// </summary>
        public MultithreadConflict(string cls, string func, string desc) : 
            base(cls, func, desc, FaultLevel.fatal)
        { 
        }
    }
}
