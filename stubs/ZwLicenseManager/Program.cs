// Stand-in for the licence manager (ZwLicenseManager.exe) that the trial dialog's Activate starts.
// It activates nothing: every request is refused and it exits with code 1.
using System;

namespace ZwLicenseManager
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Console.Error.WriteLine("ZwLicenseManager (stand-in): activation refused; no licence can be granted here.");
            return 1;
        }
    }
}
