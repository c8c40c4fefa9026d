// Stand-in for Windows Installer's msiexec.exe, on Mono's emulated registry (stubs/bin/msiexec.exe runs this build). It installs nothing:
// "/x {GUID}" removes the product's Uninstall registration (exit 1605 when none is there),
// "/update PATCH.msp" and "/uninstall PATCH.msp" check that the patch file exists (exit 1635 when
// not; Linux hands on the low 8 bits of an exit code); "/l*v LOG" gets a line saying what was done. Other switches and PROPERTY=value are taken.
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

static class Msiexec
{
    [DllImport("libc")]
    static extern void _exit(int status);

    // A key it deletes is gone from disk at once; the process then ends, without Mono's shutdown (finalizers of the emulated registry under its lock).
    static int Main(string[] args)
    {
        int code;
        try { code = Run(args); }
        catch (System.Exception e) { System.Console.Error.WriteLine("ERROR: " + e.Message); code = 1; }
        System.Console.Out.Flush();
        System.Console.Error.Flush();
        _exit(code);
        return code;
    }

    public static int Run(string[] args)
    {
        string action = null, target = null, log = null;
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i].ToLower();
            if ((a == "/x" || a == "/update" || a == "/uninstall") && i + 1 < args.Length) { action = a; target = args[++i]; }
            else if (a.StartsWith("/l") && i + 1 < args.Length) log = args[++i];
        }
        int code;
        if (action == "/x")
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(uninstall + target))
                code = key == null ? 1605 : 0;
            if (code == 0) Registry.LocalMachine.DeleteSubKeyTree(uninstall + target);
        }
        else if (action != null)
            code = File.Exists(target) ? 0 : 1635;
        else
            code = 1639;
        string line = "msiexec stand-in: " + string.Join(" ", args) + " => " + code;
        System.Console.WriteLine(line);
        if (log != null) File.AppendAllText(log, line + "\n");
        return code;
    }
}
