/*
 * Builds absolute paths into a guide folder two directories above the running assembly's
 * directory, and formats a control's screen rectangle plus a hint point as a pipe-separated
 * string.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Drawing;

namespace DetailClass
{
    class Guide
    {
        /// <summary>
        /// 导航软件的地址
        /// </summary>
        public static string guideini = System.IO.Path.GetFullPath(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
            + "/../../guide/guide.ini");
        public static string guideexe = System.IO.Path.GetFullPath(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
            + "/../../guide/guide.exe");
        public static string guidetxt = System.IO.Path.GetFullPath(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
            + "/../../guide/test.txt");


        /// <summary>
        /// 获取控件在屏幕上的区域及提示位置
        /// </summary>
        public static string GetOneControlRC(Control c, int dir)
        {
            // Screen coordinates of the control's top-left corner.
            Point p = c.PointToScreen(new Point(0, 0));
            String rect = "";
            // Hint point: dir 0 is 20 px above, 1 is 20 px below the bottom edge, 2 is 50 px left,
            // 3 is at the right edge; any other value leaves the hint part empty.
            switch (dir)
            {
                case 0:
                    rect = rect + p.X + "|" + (p.Y - 20) + "|";
                    break;
                case 1:
                    rect = rect + p.X + "|" + (p.Y + c.Height + 20) + "|";
                    break;
                case 2:
                    rect = rect + (p.X - 50) + "|" + p.Y + "|";
                    break;
                case 3:
                    rect = rect + (p.X + c.Width) + "|" + p.Y + "|";
                    break;
            }
            // For example, a control at (100,200) sized 80x30 with dir 1 gives
            // "100|200|180|230|100|250|".
            return p.X + "|" + p.Y + "|" + (p.X + c.Width) + "|" + (p.Y + c.Height) + "|" + rect;
        }
    }
}
