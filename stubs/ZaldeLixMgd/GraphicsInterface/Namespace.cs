// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.GraphicsInterface): only imported by the parts so far.
namespace EvnoTec.ZaldeLix.GraphicsInterface
{
    public partial class Drawable : Runtime.RXObject
    {
    }
}
