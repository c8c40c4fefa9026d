using System.Windows.Forms;

namespace PrileDor
{
    /// <summary>
    /// The editors' text box: CTRL+1 copies, CTRL+2 pastes and CTRL+Q runs the form's formatted
    /// paste (fp), as the editors' titles say.
    /// </summary>
    public class CustomTextbox : TextBox
    {
        public delegate void FormatPaste(object form, TextBox tb);

        public FormatPaste fp;

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Control | Keys.D1:
                    if (SelectionLength == 0)
                        SelectAll();
                    Copy();
                    return true;
                case Keys.Control | Keys.D2:
                    Paste();
                    return true;
                case Keys.Control | Keys.Q:
                    if (fp != null)
                        fp(FindForm(), this);
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
