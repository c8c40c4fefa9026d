// Stand-in for Sysinternals handle.exe: "handle [-nobanner] NAME [/accepteula]" lists the open file
// handles whose path contains NAME, one line a handle, as "prog.exe pid: N type: File  HEX: path".
// Here the handles are read from Linux's /proc/<pid>/fd.
using System;
using System.IO;
using System.Linq;

namespace Handle
{
    /// <summary>
    /// Prints each matching /proc descriptor number in hex where handle.exe prints a Windows handle
    /// value, and with no NAME it lists nothing and exits 1, whereas handle.exe then lists every
    /// handle.
    /// </summary>
    static class Program
    {
        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int readlink(string path, byte[] buffer, int size);

        static int Main(string[] args)
        {
            string name = args.FirstOrDefault(a => !a.StartsWith("-") && !a.Equals("/accepteula", StringComparison.OrdinalIgnoreCase));
            if (!args.Contains("-nobanner"))
                Console.WriteLine("Handle stand-in (reads /proc)\n");
            if (string.IsNullOrEmpty(name))
                return 1;
            int found = 0;
            foreach (string procDir in Directory.GetDirectories("/proc"))
            {
                if (!int.TryParse(Path.GetFileName(procDir), out int pid)) continue;
                string[] fds;
                try { fds = Directory.GetFiles(Path.Combine(procDir, "fd")); }
                catch { continue; }
                string prog = "";
                try { prog = File.ReadAllText(Path.Combine(procDir, "comm")).Trim(); } catch { }
                foreach (string fd in fds)
                {
                    var buffer = new byte[4096];
                    int length = readlink(fd, buffer, buffer.Length);
                    if (length <= 0) continue;
                    string target = System.Text.Encoding.UTF8.GetString(buffer, 0, length);
                    if (target.IndexOf(name, StringComparison.OrdinalIgnoreCase) < 0) continue;
                    Console.WriteLine($"{prog}.exe pid: {pid} type: File {int.Parse(Path.GetFileName(fd)):X}: {target}");
                    found++;
                }
            }
            if (found == 0)
                Console.WriteLine("No matching handles found.");
            return 0;
        }
    }
}
