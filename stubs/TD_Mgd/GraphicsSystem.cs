// Stand-in for Teigha.GraphicsSystem and Teigha.GraphicsInterface: the renderer is not rebuilt.
// A device shows a blank view: it clears its window in the palette's background colour, and
// its view keeps position and zoom as the pan and zoom code sets them.
using System;
using System.Drawing;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.GraphicsInterface;
using Teigha.Runtime;

namespace Teigha.GraphicsInterface
{
    public class ContextForDbDatabase : RXObject
    {
        public ContextForDbDatabase(Database database) { Database = database; }

        public Database Database { get; }

        public bool UseGsModel { get; set; }
    }
}

namespace Teigha.GraphicsSystem
{
    public enum RenderMode { Wireframe, HiddenLine, FlatShaded, GouraudShaded }

    public enum InvalidationHint { kInvalidateIsolines, kInvalidateAll }

    public class GsModule : RXObject
    {
        internal GsModule() { }

        public Device CreateDevice() { return new Device(); }
    }

    public class Device : RXObject
    {
        public static Color[] DarkPalette { get; } = { Color.Black, Color.Red, Color.Yellow, Color.Lime, Color.Cyan, Color.Blue, Color.Magenta, Color.White };

        internal Device() { }

        /// <summary>The device's properties: the window it draws into (it takes no device context).</summary>
        public Dictionary Properties { get; } = new Dictionary("WindowHWND", "DoubleBufferEnabled");
    }

    public class Model : RXObject
    {
        internal bool Valid { get; private set; }

        public void Invalidate(InvalidationHint hint) { Valid = false; }

        internal void Regenerated() { Valid = true; }
    }

    public class LayoutHelperDevice : RXObject
    {
        readonly Device device;
        readonly View view = new View();
        Color[] palette = Device.DarkPalette;

        LayoutHelperDevice(Device device, ContextForDbDatabase context)
        {
            this.device = device;
            Context = context;
        }

        public static LayoutHelperDevice SetupActiveLayoutViews(Device device, ContextForDbDatabase context)
        {
            return new LayoutHelperDevice(device, context);
        }

        internal ContextForDbDatabase Context { get; }

        public View ActiveView { get { return view; } }

        public Model Model { get; } = new Model();

        public void SetLogicalPalette(Color[] palette) { this.palette = palette; }

        public void OnSize(Rectangle bounds) { view.Screen = bounds; }

        /// <summary>Redraws the window: blank, in the palette's background colour.</summary>
        public void Update()
        {
            var window = device.Properties["WindowHWND"];
            if (window != null)
                using (var g = Graphics.FromHwnd(new IntPtr(Convert.ToInt64(window.Value)))) g.Clear(palette[0]);
            Model.Regenerated();
        }
    }

    /// <summary>A plan view: its centre, the world width it shows, and the screen area it fills.</summary>
    public class View : RXObject
    {
        double fieldWidth = 1000;

        internal Rectangle Screen { get; set; } = new Rectangle(0, 0, 100, 100);

        public RenderMode Mode { get; set; }

        public Point3d Position { get; private set; }

        public void Dolly(Vector3d v) { Position = Position + v; }

        public void Zoom(double factor) { fieldWidth /= factor; }

        /// <summary>From normalized device space (-1..1) to the pixels of the screen area, y down.</summary>
        public Matrix3d ScreenMatrix
        {
            get { return Matrix3d.ScaleMove(Screen.Width / 2.0, -Screen.Height / 2.0, 1, Screen.Left + Screen.Width / 2.0, Screen.Top + Screen.Height / 2.0, 0); }
        }

        /// <summary>From eye space to normalized device space.</summary>
        public Matrix3d ProjectionMatrix
        {
            get
            {
                double scale = 2 / fieldWidth;
                return Matrix3d.ScaleMove(scale, scale * Screen.Width / Math.Max(1, Screen.Height), 1, 0, 0, 0);
            }
        }

        public Matrix3d WorldToDeviceMatrix
        {
            get { return ScreenMatrix * ProjectionMatrix * Matrix3d.ScaleMove(1, 1, 1, -Position.X, -Position.Y, -Position.Z); }
        }
    }
}
