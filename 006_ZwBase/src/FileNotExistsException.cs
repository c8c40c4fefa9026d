using System;
using ZwBase.Metadata;

namespace ZwBase
{
    /// <summary>
    /// A file that an operation needs is not there; desc names it.
    /// </summary>
    [ProgramInfo("EvdeVio", "0.1")]
    public class FileNotExistsException : ZwException
    {
        public FileNotExistsException(string cls, string func, string desc)
            : base(cls, func, desc, FaultLevel.fatal)
        {
        }
    }
}
