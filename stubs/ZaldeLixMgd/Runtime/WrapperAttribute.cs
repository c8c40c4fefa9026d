// Stand-in for the CAD host's managed API: EvnoTec.ZaldeLix.Runtime.WrapperAttribute, names the native class a managed wrapper stands for.
using System;

namespace EvnoTec.ZaldeLix.Runtime
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Enum)]
    public sealed partial class WrapperAttribute : Attribute
    {
        public WrapperAttribute(string wrappedClass)
        {
            WrappedClass = wrappedClass;
        }

        public string WrappedClass { get; private set; }
    }
}
