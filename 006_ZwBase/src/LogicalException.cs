/*
 * LogicalException is a fatal ZwException built from a caller-given class, function and
 * description. InputStreamException and IllogicalOperationException pass those values through
 * unchanged, so catching LogicalException also catches both of them.
 */
using ZwBase.Metadata;

namespace ZwBase
{
    [ProgramInfo("EvdeVio", "0.1")]
    public class LogicalException : ZwException
    {
        public LogicalException(string cls, string func, string desc)
            : base(cls, func, desc, FaultLevel.fatal)
        {
        }
    }

    [ProgramInfo("EvdeVio", "0.1")]
    public class InputStreamException : LogicalException
    {
        public InputStreamException(string cls, string func, string desc)
            : base(cls, func, desc)
        {
        }
    }

    [ProgramInfo("EvdeVio", "0.1")]
    public class IllogicalOperationException : LogicalException
    {
        public IllogicalOperationException(string cls, string func, string desc)
            : base(cls, func, desc)
        {
        }
    }
}
