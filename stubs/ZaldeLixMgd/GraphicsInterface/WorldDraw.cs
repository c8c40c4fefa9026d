// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.GraphicsInterface): drawing of entities on screen. The
// stand-in has no screen: it keeps what was drawn.
using System.Collections.Generic;

namespace EvnoTec.ZaldeLix.GraphicsInterface
{
    public partial class WorldDraw
    {
        public WorldGeometry Geometry { get; } = new WorldGeometry();
    }

    public partial class WorldGeometry
    {
        public List<Drawable> Drawn { get; } = new List<Drawable>();

        public bool Draw(Drawable value)
        {
            Drawn.Add(value);
            return false;
        }
    }
}
