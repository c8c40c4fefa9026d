// Stand-in for DevComponents DotNetBar's Office2007Form: a plain WinForms form.
namespace DevComponents.DotNetBar
{
    public class Office2007Form : System.Windows.Forms.Form
    {
        /// <summary>Glass frame; a plain form has none, so the value is only kept.</summary>
        public bool EnableGlass { get; set; }
    }
}
