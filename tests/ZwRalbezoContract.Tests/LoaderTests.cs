/*
 * Loads the config manager from a TOML file into a separate AppDomain. It then checks that
 * settings save to the file and that unloading the domain cuts off the old proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using ZwRalbezoContract;
using Xunit;

namespace ZwRalbezoContract.Tests
{
    public class LoaderTests
    {
        static string Config(params string[] lines)
        {
            string file = Path.Combine(Path.GetTempPath(), "ralbezo-" + Guid.NewGuid().ToString("N") + ".toml");
            File.WriteAllLines(file, lines);
            return file;
        }

        [Fact]
        public void Load_StartsTheComponentInItsOwnDomain_AndUnloadEndsIt()
        {
            string config = Config("enabled = true", "providers = [\"Baidu\", \"Local\"]", "active_provider = \"Baidu\"", "sync_root = \"/sync\"");
            var context = new GlobalConfigerContext(new Dictionary<string, string> { { "ProductInstallPath", "/opt/product" }, { "AuthorizationFilePath", "/opt/auth" } });
            var loader = new RalbezoConfigerAppDomainLoader();

            IConfigManager manager = loader.Load(config, context, "en-US");
            // A transparent proxy shows that the manager lives in another AppDomain and is reached
            // through remoting.
            Assert.True(RemotingServices.IsTransparentProxy(manager));
            Assert.Equal(new[] { "Baidu", "Local" }, manager.Providers);
            Assert.Equal("/sync", manager.SyncRootPath);
            Assert.Equal("/opt/auth", manager.GlobalContext.AuthorizationFilePath);

            manager.ActiveProvider = "Local";
            manager.SaveSettings();
            // A second Load reads the saved Local back from the file.
            Assert.Equal("Local", loader.Load(config, context, "en-US").ActiveProvider);

            loader.Unload();
            // After Unload, calls through the old proxy fail with AppDomainUnloadedException.
            Assert.Throws<AppDomainUnloadedException>(() => manager.ActiveProvider);
            // The same loader can load again after Unload.
            Assert.Equal("Local", loader.Load(config, context, "en-US").ActiveProvider);
            loader.Unload();
        }
    }
}
