// Stand-in for the CAD host's managed API: EvnoTec.ZaldeLix.Runtime.Exception, thrown for a failed native status.
namespace EvnoTec.ZaldeLix.Runtime
{
    public partial class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus)
            : base(errorStatus.ToString())
        {
            ErrorStatus = errorStatus;
        }

        public ErrorStatus ErrorStatus { get; private set; }
    }
}
