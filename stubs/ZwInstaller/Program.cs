// Stand-in for an update package's installer (the product's patch installer): it installs
// nothing, prints what it was asked and exits 0, as a silent install that succeeded does.
using System;

namespace ZwInstaller
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Console.WriteLine("installer stand-in " + AppDomain.CurrentDomain.FriendlyName + ": " + string.Join(" ", args) + "; nothing installed");
            return 0;
        }
    }
}
