/*
 * Opens the export configuration windows. ShowConfigForm builds a fixed-size, always-on-top
 * 300×300 window with three full-width buttons stacked in equal thirds, and each button's Click
 * handler calls the matching Show method. Every Show method constructs a fresh form, stores it in
 * its static field and shows it modelessly. Each field therefore references only the most recently
 * opened instance, and repeated clicks open further windows instead of reusing one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrileDor
{
    public class ExportConfig
    {
        /// <summary>
        /// Static slots holding the last form each Show method created; a new call replaces the
        /// reference without closing the earlier window.
        /// </summary>
        private static Form? ConfigMainFrm;
        private static MapUserFrm? mf = null;
        private static MapRuleFrm? mrf = null;
        private static RevitParamFrm? rpf = null;
        private static OrderFrm? of = null;

        /// <summary>
        /// 构件信息列表
        /// </summary>
        public static void ShowMapFrm()
        {
            mf = new MapUserFrm();
            mf.Show();
        }

        /// <summary>
        /// 构件属性列表
        /// </summary>
        public static void ShowMapRuleFrm()
        {
            mrf = new MapRuleFrm();
            mrf.Show();
        }

        /// <summary>
        /// 构件参数列表
        /// </summary>
        public static void ShowRevitParamFrm()
        {
            rpf = new RevitParamFrm();
            rpf.Show();
        }

        public static void ShowOrderFrm()
        {
            of = new OrderFrm();
            of.Show();
        }

        /// <summary>
        /// 导出设置主窗口
        /// </summary>
        public static void ShowConfigForm()
        {
            // A new window is built on every call; the previous one stays open and only loses its
            // reference in ConfigMainFrm.
            ConfigMainFrm = new Form();
            ConfigMainFrm.ClientSize = new Size(300, 300);
            ConfigMainFrm.StartPosition = FormStartPosition.CenterScreen;
            ConfigMainFrm.FormBorderStyle = FormBorderStyle.FixedSingle;
            ConfigMainFrm.Text = "导出设置";
            ConfigMainFrm.MaximizeBox = false;
            ConfigMainFrm.MinimizeBox = false;
            ConfigMainFrm.TopMost = true;
            Button btn1 = new Button();
            btn1.Text = "MAP";
            btn1.Location = new Point(0, 0);
            // Each button is a third of the client height, 300 / 3 = 100 pixels, so the three
            // buttons sit at y = 0, 100 and 200 and fill the window exactly.
            btn1.Size = new Size(ConfigMainFrm.ClientSize.Width, ConfigMainFrm.ClientSize.Height / 3);
            btn1.Click += BtnShowMap_Click;
            ConfigMainFrm.Controls.Add(btn1);
            Button btn2 = new Button();
            btn2.Text = "MAPRULE";
            btn2.Location = new Point(0, ConfigMainFrm.ClientSize.Height / 3);
            btn2.Size = new Size(ConfigMainFrm.ClientSize.Width, ConfigMainFrm.ClientSize.Height / 3);
            btn2.Click += BtnShowMapRule_Click;
            ConfigMainFrm.Controls.Add(btn2);
            Button btn3 = new Button();
            btn3.Text = "ORDER";
            // Integer division runs before the multiply: 300 / 3 * 2 = 200, the top of the last
            // third.
            btn3.Location = new Point(0, ConfigMainFrm.ClientSize.Height / 3 * 2);
            btn3.Size = new Size(ConfigMainFrm.ClientSize.Width, ConfigMainFrm.ClientSize.Height / 3);
            btn3.Click += BtnShowORDER_Click;
            ConfigMainFrm.Controls.Add(btn3);
            ConfigMainFrm.Show();
        }
        private static void BtnShowMap_Click(object? sender, EventArgs e)
        {
            ShowMapFrm();
        }

        private static void BtnShowMapRule_Click(object? sender, EventArgs e)
        {
            ShowMapRuleFrm();
        }

        private static void BtnShowRevitParam_Click(object? sender, EventArgs e)
        {
            ShowRevitParamFrm();
        }

        private static void BtnShowORDER_Click(object? sender, EventArgs e)
        {
            ShowOrderFrm();
        }
    }
}
