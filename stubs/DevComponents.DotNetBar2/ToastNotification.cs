// Stand-in for DevComponents DotNetBar's toast: a label shown over a control for a time, framed
// in its glow colour.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eToastGlowColor { None, Blue, Red, Green, Orange }

    public enum eToastPosition { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
}

namespace DevComponents.DotNetBar.Controls
{
    public static class ToastNotification
    {
        /// <summary>The font of the toasts shown from now on; null takes the parent's font.</summary>
        public static Font ToastFont { get; set; }

        /// <summary>Shows message (and image) at the position within parent for timeoutInterval milliseconds.</summary>
        public static void Show(Control parent, string message, Image image, int timeoutInterval, eToastGlowColor glowColor, eToastPosition toastPosition)
        {
            var toast = new Label
            {
                Text = message,
                Image = image,
                ImageAlign = ContentAlignment.MiddleLeft,
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = true,
                Padding = new Padding(image == null ? 10 : image.Width + 10, 8, 10, 8),
                Font = ToastFont ?? parent.Font,
                ForeColor = Color.White,
                BackColor = Color.FromArgb(64, 64, 64)
            };
            Color glow = glowColor == eToastGlowColor.Blue ? Color.DeepSkyBlue : glowColor == eToastGlowColor.Red ? Color.Red
                : glowColor == eToastGlowColor.Green ? Color.LimeGreen : glowColor == eToastGlowColor.Orange ? Color.Orange : toast.BackColor;
            toast.Paint += (sender, e) =>
            {
                using (var pen = new Pen(glow, 2)) e.Graphics.DrawRectangle(pen, 1, 1, toast.Width - 2, toast.Height - 2);
            };
            parent.Controls.Add(toast);
            int column = (int)toastPosition % 3, row = (int)toastPosition / 3;
            toast.Location = new Point((parent.ClientSize.Width - toast.Width) * column / 2, 10 + (parent.ClientSize.Height - toast.Height - 20) * row / 2);
            toast.BringToFront();
            var timer = new Timer { Interval = timeoutInterval };
            timer.Tick += (sender, e) =>
            {
                timer.Dispose();
                toast.Dispose();
            };
            timer.Start();
        }
    }
}
