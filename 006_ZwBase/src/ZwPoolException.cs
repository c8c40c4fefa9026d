using ZwBase.Metadata;

namespace ZwBase
{
    /// <summary>
    /// There's no such special override-ness with C#, but if a base class has a virtual method, 
    /// then a derived class that doesn't implement (nor new) it will end up calling the base class's method.
    /// </summary>
    [ProgramInfo("EvdeVio", "0.1")]
    public class VirtualFunctionNotOverrideException : LogicalException
    {
        /// <summary>
        /// Message names both, e.g. cls "A", func "F" gives: function "F" should be overriden by
        /// class "A".
        /// </summary>
        public VirtualFunctionNotOverrideException(string cls, string func)
            : base(cls, func, string.Format("function \"{0}\" should be overriden by class \"{1}\"", func, cls))
        {
        }
    }

    [ProgramInfo("EvdeVio", "0.1")]
    public class ExcutingUnreachableCodeException : LogicalException
    {
        /// <summary>
        /// Meant for branches that must never run; the message joins cls and func with a dot.
        /// </summary>
        public ExcutingUnreachableCodeException(string cls, string func)
            : base(cls, func, string.Format("function \"{0}.{1}\" should never be invoked", cls, func))
        {
        }
    }
}
