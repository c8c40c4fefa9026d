// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.GraphicsSystem): the graphics system. The renderer is
// not rebuilt: an off-screen device's snapshot is a picture of its background colour.
using System;
using System.Collections.Generic;
using System.Drawing;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.GraphicsSystem
{
    public partial class UniqueString
    {
        private UniqueString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public static UniqueString Intern(string value)
        {
            return new UniqueString(value);
        }
    }

    public partial class KernelDescriptor
    {
        public List<string> Requirements { get; } = new List<string>();

        public void addRequirement(UniqueString requirement)
        {
            Requirements.Add(requirement.Value);
        }
    }

    public partial class GraphicsKernel
    {
        internal GraphicsKernel(KernelDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        public KernelDescriptor Descriptor { get; }
    }

    public partial class Manager
    {
        public static GraphicsKernel AcquireGraphicsKernel(KernelDescriptor descriptor)
        {
            return new GraphicsKernel(descriptor);
        }

        public Device CreateZALDELIXOffScreenDevice(GraphicsKernel kernel)
        {
            return new Device();
        }

        public Model CreateZALDELIXModel(GraphicsKernel kernel)
        {
            return new Model();
        }
    }

    public partial class Model : IDisposable
    {
        public void Dispose() { }
    }

    public partial class View : IDisposable
    {
        private readonly List<Entity> m_entities = new List<Entity>();

        public ObjectId VisualStyleId { get; set; }

        public IList<Entity> Entities
        {
            get { return m_entities; }
        }

        public Point3d Position { get; private set; }

        public Point3d Target { get; private set; }

        public double FieldWidth { get; private set; }

        public double FieldHeight { get; private set; }

        public bool Add(Entity entity, Model model)
        {
            m_entities.Add(entity);
            return true;
        }

        public void EraseAll()
        {
            m_entities.Clear();
        }

        public void SetView(Point3d position, Point3d target, Vector3d upVector, double fieldWidth, double fieldHeight)
        {
            Position = position;
            Target = target;
            FieldWidth = fieldWidth;
            FieldHeight = fieldHeight;
        }

        public void Dispose()
        {
            m_entities.Clear();
        }
    }

    public partial class Device : IDisposable
    {
        private readonly List<View> m_views = new List<View>();
        private Size m_size = new Size(1, 1);

        public Color BackgroundColor { get; set; } = Color.Black;

        public void OnSize(Size size)
        {
            m_size = size;
        }

        public void Add(View view)
        {
            if (!m_views.Contains(view))
                m_views.Add(view);
        }

        public void Erase(View view)
        {
            m_views.Remove(view);
        }

        public void Update() { }

        /// <summary>A picture of the device's area: its background colour (the stand-in draws nothing).</summary>
        public Bitmap GetSnapshot(Rectangle area)
        {
            var bitmap = new Bitmap(Math.Max(1, area.Width), Math.Max(1, area.Height));
            using (var g = Graphics.FromImage(bitmap))
                g.Clear(BackgroundColor);
            return bitmap;
        }

        public void Dispose()
        {
            m_views.Clear();
        }
    }
}
