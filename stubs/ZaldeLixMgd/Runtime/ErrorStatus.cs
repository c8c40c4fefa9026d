// Stand-in for the CAD host's managed API: EvnoTec.ZaldeLix.Runtime.ErrorStatus, the status codes of native calls.
namespace EvnoTec.ZaldeLix.Runtime
{
    public enum ErrorStatus
    {
        OK = 0,
        InvalidInput = 3,
    }
}
