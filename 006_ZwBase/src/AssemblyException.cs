using System;
using ZwBase.Metadata;

namespace ZwBase
{
    /// <summary>
    /// Exception is throwing when dealing with all kind of meta data
    /// </summary>
    [ProgramInfo("EvdeVio", "0.1")]
    public class AssemblyException : ZwException
    {
        /// <summary>
        /// Raised when an assembly cannot be obtained during metadata handling.
        /// </summary>
        public AssemblyException(string cls, string func, string desc) :
            base(cls, func, desc, FaultLevel.fatal)
        {
        }
    }
}
