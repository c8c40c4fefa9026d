using System.IO;
using System.Windows.Forms;
using Teigha.DatabaseServices;
using Teigha.Runtime;

namespace QualeVio.DWG
{
    /// <summary>
    /// The program's services to the drawing runtime: it finds the files that a drawing refers
    /// to beside the drawing, else in the program's folder.
    /// </summary>
    public class HostAppServ : HostApplicationServices
    {
        public HostAppServ(Services _Services)
        {
        }

        public override string FindFile(string fileName, Database database, FindFileHint hint)
        {
            string[] dirs = { Path.GetDirectoryName(database.Filename), Path.GetDirectoryName(Application.ExecutablePath) };
            foreach (string dir in dirs)
            {
                if (!string.IsNullOrEmpty(dir) && File.Exists(Path.Combine(dir, fileName)))
                {
                    return Path.Combine(dir, fileName);
                }
            }
            return "";
        }
    }
}
