// Test helper: runs a static method of a test class in a child Mono process whose entry exe sits
// in a chosen folder, so that the code under test takes that folder as Application.StartupPath
// and reads the given command line, as when its program is started from there.
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using Xunit;

static class ChildRun
{
    public static void Run(string exeFolder, Type type, string method, params string[] args)
    {
        // This process keeps a connection to the X display open, so that Xvfb does not reset
        // (and refuse the next child for that moment) each time a child closes the last one.
        Assert.NotNull(System.Windows.Forms.Screen.PrimaryScreen);
        Directory.CreateDirectory(exeFolder);
        string exe = Path.Combine(exeFolder, "Driver.exe");
        var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
            new CompilerParameters(new[] { "System.dll" }, exe) { GenerateExecutable = true },
            "class Driver { [System.STAThread] static void Main() { var call = System.Environment.GetEnvironmentVariable(\"DRIVER_CALL\").Split('|');"
            + " System.Reflection.Assembly.LoadFrom(call[0]).GetType(call[1]).GetMethod(call[2]).Invoke(null, null); } }");
        Assert.Empty(compiled.Errors);
        // The test assembly's binding redirects hold for the code it runs in the child too
        if (File.Exists(type.Assembly.Location + ".config")) File.Copy(type.Assembly.Location + ".config", exe + ".config", true);
        var start = new ProcessStartInfo("mono", "--debug \"" + exe + "\"" + string.Concat(args.Select(a => " \"" + a + "\"")))
        {
            UseShellExecute = false,
            RedirectStandardError = true
        };
        start.EnvironmentVariables["DRIVER_CALL"] = type.Assembly.Location + "|" + type.FullName + "|" + method;
        // Assemblies that are loaded by name are found beside the test assembly
        start.EnvironmentVariables["MONO_PATH"] = Path.GetDirectoryName(type.Assembly.Location);
        using (var child = Process.Start(start))
        {
            string errors = child.StandardError.ReadToEnd();
            child.WaitForExit();
            Assert.True(child.ExitCode == 0, errors);
        }
    }
}
