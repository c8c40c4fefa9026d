/*
 * A fatal ZwException that AssemblyTypeRegisterTable throws on a duplicate registration.
 */
using ZwBase.Metadata;

namespace ZwBase
{
    [ProgramInfo("EvdeVio", "0.1")]
    public class MetadataException : ZwException
    {
        public MetadataException(string cls, string func, string desc) :
            base(cls, func, desc, FaultLevel.fatal)
        {
        }
    }
}
