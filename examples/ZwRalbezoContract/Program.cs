// Example of 016 ZwRalbezoContract: loads the settings component (ZwRalbezoConfiger.dll, here the
// stand-in in stubs/) in an AppDomain of its own from a config file, reads its values, then
// unloads it. Usage: ZwRalbezoContractExample [CONFIG.toml]; without one, a sample file is written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using ZwRalbezoContract;

static class Program
{
    static int Main(string[] args)
    {
        string config = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ralbezo-example.toml");
        // The sample is written only when no path is given, and it replaces any earlier sample at
        // the same temp path.
        if (args.Length == 0)
        {
            // Backslashes in the sync root become forward slashes, since a backslash opens an
            // escape in a TOML basic string.
            File.WriteAllLines(config, new[]
            {
                "enabled = true",
                "providers = [\"Baidu\", \"Local\"]",
                "active_provider = \"Baidu\"",
                "sync_root = \"" + Path.Combine(Path.GetTempPath(), "RalbezoSync").Replace("\\", "/") + "\""
            });
        }
        var context = new GlobalConfigerContext(new Dictionary<string, string> { { "ProductInstallPath", AppDomain.CurrentDomain.BaseDirectory } });
        var loader = new RalbezoConfigerAppDomainLoader();
        // A null result is treated as a failed load; "en-US" is the language handed to the
        // component.
        IConfigManager manager = loader.Load(config, context, "en-US");
        if (manager == null)
        {
            Console.WriteLine("The settings component did not load.");
            return 1;
        }
        // True when the manager is a remoting proxy into the other AppDomain rather than a local
        // object.
        Console.WriteLine("Loaded from " + config + " in another AppDomain: " + RemotingServices.IsTransparentProxy(manager));
        Console.WriteLine("Providers:       " + string.Join(", ", manager.Providers));
        Console.WriteLine("ActiveProvider:  " + manager.ActiveProvider);
        Console.WriteLine("SyncRootPath:    " + manager.SyncRootPath);
        Console.WriteLine("Settings valid:  " + manager.ValidateSettings());
        loader.Unload();
        // Any call through the proxy after Unload should throw AppDomainUnloadedException.
        // Reaching the next line means the domain survived, and the example returns 1.
        try
        {
            Console.WriteLine(manager.ActiveProvider);
            Console.WriteLine("Still loaded after Unload.");
            return 1;
        }
        catch (AppDomainUnloadedException)
        {
            Console.WriteLine("Unloaded: the component's AppDomain is gone.");
        }
        return 0;
    }
}
