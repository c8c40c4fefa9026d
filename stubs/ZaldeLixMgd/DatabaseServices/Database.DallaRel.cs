// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): the drawing's layer, text style and
// registered application tables (made on first use unless the drawing read holds one, with layer "0" and text style "Standard"), the current layer
// and text style, and the current dimension style's values.
using System;
using System.Linq;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class Database
    {
        private ObjectId m_layerTableId, m_textStyleTableId, m_regAppTableId, m_clayer, m_textstyle;

        public ObjectId LayerTableId
        {
            get { return Table(ref m_layerTableId, () => new LayerTable(), () => new LayerTableRecord { Name = "0" }); }
            internal set { m_layerTableId = value; }
        }

        public ObjectId TextStyleTableId
        {
            get { return Table(ref m_textStyleTableId, () => new TextStyleTable(), () => new TextStyleTableRecord { Name = "Standard" }); }
            internal set { m_textStyleTableId = value; }
        }

        public ObjectId RegAppTableId
        {
            get { return Table(ref m_regAppTableId, () => new RegAppTable(), null); }
            internal set { m_regAppTableId = value; }
        }

        // The current layer (CLAYER): layer "0" unless set.
        public ObjectId Clayer
        {
            get { return m_clayer.IsNull ? ((SymbolTable)Lookup(LayerTableId.Handle.Value))["0"] : m_clayer; }
            set { m_clayer = value; }
        }

        // The current text style (TEXTSTYLE): "Standard" unless set.
        public ObjectId Textstyle
        {
            get { return m_textstyle.IsNull ? ((SymbolTable)Lookup(TextStyleTableId.Handle.Value))["Standard"] : m_textstyle; }
            set { m_textstyle = value; }
        }

        // The current dimension style's values (not kept in the drawing file).
        public DimStyleTableRecord DimstyleData { get; set; } = new DimStyleTableRecord { Name = "Standard" };

        // A table made on first use belongs to the drawing, not to the transaction running then.
        private ObjectId Table(ref ObjectId id, Func<SymbolTable> newTable, Func<SymbolTableRecord> firstRecord)
        {
            if (!id.IsNull)
                return id;
            var table = newTable();
            // A drawing read from its file may hold the table without naming it in its header.
            var read = Objects.FirstOrDefault(o => o.GetType() == table.GetType());
            if (read != null)
                return id = read.ObjectId;
            id = AddObject(table, ObjectId.Null, null);
            if (firstRecord != null)
                table.Add(firstRecord());
            var top = TransactionManager.TopTransaction;
            if (top != null)
                top.m_added.RemoveAll(o => o == table || o.OwnerId == table.ObjectId);
            return id;
        }
    }
}
