// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Colors): a colour value (named by the parts' aliases only).
namespace EvnoTec.ZaldeLix.Colors
{
    public partial struct ColorValue
    {
    }
}
