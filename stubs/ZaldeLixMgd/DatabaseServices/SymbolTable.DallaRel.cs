// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): the layer, text style and registered
// application tables, the dimension style data, copies of objects, and blocks that collect entities before they
// join a drawing.
using System.Collections.Generic;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class LayerTable : SymbolTable { }

    public partial class LayerTableRecord : SymbolTableRecord
    {
        public bool IsOff { get; set; }

        public bool IsFrozen { get; set; }

        public bool IsLocked { get; set; }

        public int ColorIndex { get; set; } = 7;
    }

    public partial class TextStyleTable : SymbolTable { }

    public partial class TextStyleTableRecord : SymbolTableRecord
    {
        // The width factor.
        public double XScale { get; set; } = 1;
    }

    public partial class RegAppTable : SymbolTable { }

    public partial class RegAppTableRecord : SymbolTableRecord { }

    // The values of a dimension style.
    public partial class DimStyleTableRecord : SymbolTableRecord
    {
        public double Dimasz { get; set; } = 2.5;

        public double Dimtxt { get; set; } = 2.5;

        public ObjectId Dimldrblk { get; set; }
    }

    public partial class DBObject
    {
        // A copy that belongs to no drawing yet.
        public virtual object Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.m_database = null;
            copy.m_handle = 0;
            copy.OwnerId = ObjectId.Null;
            return copy;
        }
    }

    public partial class BlockTable
    {
        // A block joining the drawing brings the entities appended to it before.
        internal override void AddOwned(DBObject child, string key)
        {
            base.AddOwned(child, key);
            var block = child as BlockTableRecord;
            if (block == null)
                return;
            foreach (var entity in block.m_pending)
                block.AppendEntity(entity);
            block.m_pending.Clear();
        }
    }

    public partial class BlockTableRecord
    {
        internal readonly List<Entity> m_pending = new List<Entity>();
    }
}
