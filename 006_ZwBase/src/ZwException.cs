using System;
using ZwBase.Metadata;

namespace ZwBase
{
    /// <summary>
    /// How serious a fault is.
    /// </summary>
    public enum FaultLevel
    {
        fatal
    }

    /// <summary>
    /// Base of ZwBase's exceptions: the class and function where the fault arose, its description and level.
    /// </summary>
    [ProgramInfo("EvdeVio", "0.1")]
    public class ZwException : Exception
    {
        public ZwException(string cls, string func, string desc, FaultLevel level)
            : base(string.Format("{0}.{1}: {2}", cls, func, desc))
        {
            Class = cls;
            Function = func;
            Description = desc;
            Level = level;
        }

        public string Class { get; private set; }

        public string Function { get; private set; }

        public string Description { get; private set; }

        public FaultLevel Level { get; private set; }
    }
}
