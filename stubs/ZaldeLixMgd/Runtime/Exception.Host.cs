// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Runtime): the host exception's other constructors.
namespace EvnoTec.ZaldeLix.Runtime
{
    public partial class Exception
    {
        public Exception() : this(ErrorStatus.NotApplicable) { }

        public Exception(ErrorStatus errorStatus, string message) : base(message)
        {
            ErrorStatus = errorStatus;
        }
    }
}
