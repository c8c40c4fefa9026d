// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): single-line text, multiline text,
// attribute definitions and attribute references.
using System;
using System.Text.RegularExpressions;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class DBText : Entity
    {
        public string TextString { get; set; } = "";

        public Point3d Position { get; set; }

        public double Height { get; set; } = 2.5;

        public double Rotation { get; set; }

        public ObjectId TextStyleId { get; set; }

        public override Extents3d GeometricExtents
        {
            get { return new Extents3d(Position, new Point3d(Position.X + MText.EstimateWidth(TextString, Height), Position.Y + Height, Position.Z)); }
        }
    }

    public partial class AttributeDefinition : DBText
    {
        public string Tag { get; set; } = "";

        public string Prompt { get; set; } = "";

        public bool Constant { get; set; }

        public bool Invisible { get; set; }

        public bool IsMTextAttributeDefinition { get; set; }

        public MText MTextAttributeDefinition
        {
            get { return IsMTextAttributeDefinition ? new MText { Contents = TextString } : null; }
            set { TextString = value == null ? "" : value.Contents; IsMTextAttributeDefinition = value != null; }
        }
    }

    public partial class AttributeReference : DBText
    {
        public string Tag { get; set; } = "";

        public bool Invisible { get; set; }

        public bool IsMTextAttribute { get; set; }

        public MText MTextAttribute
        {
            get { return IsMTextAttribute ? new MText { Contents = TextString } : null; }
            set { TextString = value == null ? "" : value.Contents; IsMTextAttribute = value != null; }
        }

        /// <summary>Takes tag, text and place from its definition, moved by the block reference's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition definition, Matrix3d blockTransform)
        {
            Tag = definition.Tag;
            TextString = definition.TextString;
            Height = definition.Height;
            Invisible = definition.Invisible;
            IsMTextAttribute = definition.IsMTextAttributeDefinition;
            Position = definition.Position.TransformBy(blockTransform);
        }
    }

    public partial class MText : Entity
    {
        public string Contents { get; set; } = "";

        /// <summary>The contents without formatting codes ({\f...;}, \P paragraph breaks).</summary>
        public string Text
        {
            get
            {
                string s = Regex.Replace(Contents ?? "", @"\\P", "\n");
                s = Regex.Replace(s, @"\\[A-Za-z][^;\\{}]*;", "");
                return s.Replace("{", "").Replace("}", "");
            }
        }

        public double TextHeight { get; set; } = 2.5;

        public ObjectId TextStyleId { get; set; }

        public Point3d Location { get; set; }

        /// <summary>The wrapping width; 0 for none.</summary>
        public double Width { get; set; }

        /// <summary>The width of the longest line (0.7 of the height a character).</summary>
        public double ActualWidth
        {
            get
            {
                double w = 0;
                foreach (var line in Text.Split('\n'))
                    w = Math.Max(w, EstimateWidth(line, TextHeight));
                return Width > 0 ? Math.Min(w, Width) : w;
            }
        }

        public double ActualHeight
        {
            get { return Text.Split('\n').Length * TextHeight * 5.0 / 3.0; }
        }

        public override Extents3d GeometricExtents
        {
            get { return new Extents3d(new Point3d(Location.X, Location.Y - ActualHeight, Location.Z), new Point3d(Location.X + ActualWidth, Location.Y, Location.Z)); }
        }

        internal static double EstimateWidth(string text, double height)
        {
            return (text ?? "").Length * height * 0.7;
        }

        public override void SetDatabaseDefaults(Database db)
        {
            base.SetDatabaseDefaults(db);
            TextHeight = 2.5;
        }
    }
}
