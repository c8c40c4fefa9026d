// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.EditorInput): a jig that draws its own graphics. Each
// sample is a point typed on the command line; an empty answer ends the drag as a cancel.
using System.IO;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.GraphicsInterface;

namespace EvnoTec.ZaldeLix.EditorInput
{
    public enum CursorType
    {
        NotSpecified = 0,
        Crosshair = 1,
        RectangularCursor = 2,
        RubberBand = 3,
        NoSpecialCursor = 4,
    }

    public partial class JigPromptPointOptions
    {
        public CursorType Cursor { get; set; }
    }

    public abstract partial class DrawJig : Jig
    {
        protected abstract bool WorldDraw(WorldDraw draw);

        /// <summary>Samples until a point is taken (then draws the jig once more) or the drag is cancelled.</summary>
        internal override PromptResult Run()
        {
            TextReader input = Editor.Input;
            Editor.Input = new DragInput(input);
            try
            {
                var prompts = new JigPrompts();
                while (true)
                {
                    switch (Sample(prompts))
                    {
                        case SamplerStatus.OK:
                            WorldDraw(new WorldDraw());
                            return new PromptResult(PromptStatus.OK, null);
                        case SamplerStatus.Cancel:
                            return new PromptResult(PromptStatus.Cancel, null);
                    }
                }
            }
            finally
            {
                Editor.Input = input;
            }
        }

        // During a drag an empty answer reads as the end of input, which cancels the prompt.
        private sealed class DragInput : TextReader
        {
            private readonly TextReader m_input;

            public DragInput(TextReader input)
            {
                m_input = input;
            }

            public override string ReadLine()
            {
                string line = m_input.ReadLine();
                return line == null || line.Trim().Length == 0 ? null : line;
            }
        }
    }

    public partial class Editor
    {
        // The current user coordinate system of the drawing (UCSORG, UCSXDIR, UCSYDIR).
        public Matrix3d CurrentUserCoordinateSystem
        {
            get
            {
                var db = Document.Database;
                return Matrix3d.AlignCoordinateSystem(db.Ucsorg, db.Ucsxdir, db.Ucsydir, db.Ucsxdir.CrossProduct(db.Ucsydir));
            }
        }
    }
}
