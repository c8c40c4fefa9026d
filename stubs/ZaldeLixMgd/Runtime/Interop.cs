// Stand-in for the CAD host's managed API: EvnoTec.ZaldeLix.Runtime.Interop, turns native status codes into exceptions.
namespace EvnoTec.ZaldeLix.Runtime
{
    public static partial class Interop
    {
        public static void Check(ErrorStatus status)
        {
            if (status != ErrorStatus.OK)
                throw new Exception(status);
        }
    }
}
