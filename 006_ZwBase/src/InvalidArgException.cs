/*
 * A fatal ZwException whose message puts the given argument text into "Invalid args : {0}".
 * TypeRegisterEntry throws it for null or empty names.
 */
using ZwBase.Metadata;

namespace ZwBase
{
    [ProgramInfo("EvdeVio", "0.1")]
    public class InvalidArgException : ZwException
    {
        public InvalidArgException(string cls, string func, string arg)
            : base(cls, func, string.Format(s_strDesc, arg), FaultLevel.fatal)
        {

        }

        private static readonly string s_strDesc = "Invalid args : {0}";
    }
}
