/*
 * Declares the Win32 PostMessage that WaitForIdle uses to repost requests, plus the form's
 * component disposal and InitializeComponent, which sets the window title, hides the taskbar entry
 * and hooks the Load handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace ValvoVo
{
    public partial class LORVATECSyncFrmMsgCenterCYVOVEL : Form
    {
        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        static extern IntPtr PostMessage(int hWnd, int msg, IntPtr wParam, IntPtr lParam);

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // FrmMesCenter
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(496, 139);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LORVATECSyncFrmMsgCenterCYVOVEL";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "LORVATECSyncFrmMsgCenterCYVOVEL";
            this.Load += new System.EventHandler(this.FrmMesCenter_Load);
            this.ResumeLayout(false);

        }
    }
}
