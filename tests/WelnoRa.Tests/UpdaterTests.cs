/*
 * Exercises the updater's check, download, install record, schedule rules and pre-install checks
 * against a local HTTP server on loopback that serves files from a temp folder. The static
 * constructor runs once before any test. It resets a test registry tree under HKCU, writes the
 * package and points the local update config at the server. It then feeds the command line into
 * LocalConfig by reflection and loads the config and the online update settings. LocalConfig,
 * UpdateConfig, Service and SettingRegreditCfg are singletons shared by all tests, so a test that
 * changes the config, the registry or the server's offer resets it first, as ServerOffers does, or
 * restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Win32;
using WelnoRa.Model;
using WelnoRa.View;
using Xunit;

namespace WelnoRa.Tests
{
    /// <summary>
    /// The updater as the App runs it for "/mode hand", against the update server stand-in on
    /// loopback. LocalConfig reads its switches from the command line once, so every test shares
    /// one configuration, set up here.
    /// </summary>
    public class UpdaterTests
    {
        private const string Product = "ZALDELIX";
        private const string RootKey = @"SOFTWARE\EVNOTECTEST\ZALDELIX\2026\en";
        private static readonly string Www = Path.Combine(Path.GetTempPath(), "WelnoRa.Tests.www");
        /// <summary>
        /// 300000 bytes that count 0 to 255 over and over; the download test compares the saved
        /// file with it, and compares its length with the reported size and the final progress.
        /// </summary>
        private static readonly byte[] Package = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
        private static UpdateServer.UpdateServer server;

        static UpdaterTests()
        {
            // With false, the delete does nothing when no earlier run left the tree, so every run
            // starts from an empty root key.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\EVNOTECTEST", false);
            Registry.CurrentUser.CreateSubKey(RootKey).Close();
            Directory.CreateDirectory(Path.Combine(Www, "2026"));
            File.WriteAllBytes(Path.Combine(Www, "2026", "ZALDELIX_1.1.exe"), Package);
            server = new UpdateServer.UpdateServer(Www, FreePort());
            server.Start();
            // Written before LoadLocalConfig below, which reads this file to build the check URL.
            WriteLocalConfig(server.Port);

            // What LocalConfig.Init does with EldeTo.exe's command line.
            LocalConfig config = LocalConfig.Instance;
            string[] args = { "/company", "EVNOTECTEST", "/product", Product, "/language", "en", "/year", "2026", "/platform", "x86", "/version", "1.0", "/mode", "hand" };
            MethodInfo argType = typeof(LocalConfig).GetMethod("ParseCommandLineArgType", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo parse = typeof(LocalConfig).GetMethod("ParseCommandLineArgs", BindingFlags.NonPublic | BindingFlags.Instance);
            // Switches and values alternate, so i steps by two: ParseCommandLineArgType turns
            // args[i] into the switch kind, and ParseCommandLineArgs stores args[i + 1] under it.
            for (int i = 0; i < args.Length; i += 2)
            {
                parse.Invoke(config, new[] { argType.Invoke(config, new object[] { args[i] }), args[i + 1] });
            }
            config.LoadLocalConfig();
            SettingRegreditCfg.Instance.LoadSettingRegreditCfg();
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; stopping the listener leaves that number
            // unused, for the server to bind or, in the unreachable test, for nothing to answer
            // on.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WriteLocalConfig(int port)
        {
            string path = LocalConfig.Instance.GetZwUpdateConfigPath();
            // The check URL is sourceUrl, then the year folder, then xmlName, as the first test
            // asserts.
            File.WriteAllText(path, "<UpdateConfigs><LocalConfigs sourceUrl=\"http://127.0.0.1:" + port + "/\" xmlName=\"ZwServerUpdateConfig.xml\" /></UpdateConfigs>");
        }

        private static void ServerOffers(string version)
        {
            // Written into the year folder the server serves; baseVersion matches /version 1.0,
            // and vernum 5 appears in the download file name.
            File.WriteAllText(Path.Combine(Www, "2026", "ZwServerUpdateConfig.xml"),
                "<UpdateConfigs><" + Product + "><en version=\"" + version + "\" vernum=\"5\" baseVersion=\"1.0\" content=\"fixes\" " +
                "SourceUrl=\"http://127.0.0.1:" + server.Port + "/2026/ZALDELIX_1.1.exe\" /></" + Product + "></UpdateConfigs>");
            // The dictionary lives in the UpdateConfig singleton, so entries from an earlier check
            // would still be there for the next check or Assert.Empty.
            UpdateConfig.Instance.UpdataInfoDictionary.Clear();
        }

        private static RegistryKey OnlineUpdateKey()
        {
            return Registry.CurrentUser.OpenSubKey(RootKey + @"\Settings\UserConfig\OnlineUpdate", true);
        }

        [Fact]
        public void ConfigPointsTheCheckAtTheServerOfZwUpdateConfig()
        {
            Assert.Equal("http://127.0.0.1:" + server.Port + "/2026/ZwServerUpdateConfig.xml", LocalConfig.Instance.XmlSourceUrl);
            Assert.Equal(Path.Combine(LocalConfig.Instance.GetSystemTempPath(), "ZwServerUpdateConfig.xml"), LocalConfig.Instance.XmlDestinationPath);
        }

        [Fact]
        public void NewerVersionIsOfferedDownloadedAndRecordedForInstall()
        {
            ServerOffers("1.1");
            Assert.Equal(Service.CheckState.HasUpdate, Service.Instance.CheckConnection());
            UpdateInfo info = UpdateConfig.Instance.UpdataInfoDictionary["1.1"];
            Assert.Equal(Package.Length, info.PackageSize);
            // The expected name joins the product, year, language and the vernum 5 written by
            // ServerOffers.
            Assert.Equal(Path.Combine(LocalConfig.Instance.GetSystemTempPath(), "ZALDELIX_2026_en_5.exe"), info.DestinationPath);

            // Removing a file left by an earlier run lets the next assert show that HasMSPDownload
            // looks at the file on disk.
            File.Delete(info.DestinationPath);
            Assert.False(Service.Instance.HasMSPDownload(null));
            // The callback keeps the last progress value; ending at the package length shows that
            // progress counts bytes.
            long done = 0;
            Assert.Equal(Service.DownloadState.DownloadSucceed, Service.Instance.Update((size, progress, speed, going) => done = progress));
            Assert.Equal(Package, File.ReadAllBytes(info.DestinationPath));
            Assert.Equal(Package.Length, done);
            Assert.True(Service.Instance.HasMSPDownload(null));

            // The download's end records the packages; /mode install rebuilds the list from it.
            UpdateConfig.Instance.setAutoInstallReg();
            // Clearing first makes the 1.1 entry come from the stored record; after
            // clearAutoInstallReg nothing is left to rebuild from, so GetInstallInfo returns
            // false.
            UpdateConfig.Instance.UpdataInfoDictionary.Clear();
            Assert.True(UpdateConfig.Instance.GetInstallInfo());
            Assert.Equal(info.DestinationPath, UpdateConfig.Instance.UpdataInfoDictionary["1.1"].DestinationPath);
            UpdateConfig.Instance.clearAutoInstallReg();
            Assert.False(UpdateConfig.Instance.GetInstallInfo());
        }

        [Fact]
        public void EqualVersionIsNoUpdate()
        {
            ServerOffers("1.0");
            Assert.Equal(Service.CheckState.NoUpdate, Service.Instance.CheckConnection());
            Assert.Empty(UpdateConfig.Instance.UpdataInfoDictionary);
        }

        [Fact]
        public void UnreachableServerEndsInServerNotFound()
        {
            // Nothing listens on this fresh port, so the connection fails.
            int port = FreePort();
            WriteLocalConfig(port);
            try
            {
                // The reload makes LocalConfig pick up the changed file.
                LocalConfig.Instance.LoadLocalConfig();
                Assert.Equal(Service.CheckState.ServerNotFound, Service.Instance.CheckConnection());
            }
            finally
            {
                // Restores the shared config even when an assert failed, so later tests reach the
                // server.
                WriteLocalConfig(server.Port);
                LocalConfig.Instance.LoadLocalConfig();
            }
        }

        [Fact]
        public void ScheduleDelayAndIgnoreRulesDecideWhetherToPrompt()
        {
            using (RegistryKey key = OnlineUpdateKey())
            {
                // A last check eight days ago with autoState 1 makes CheckAutoUpdate true; a
                // three-day delay that began today makes CheckLazyUpdate false.
                DateTime eightDaysAgo = DateTime.Now.AddDays(-8);
                key.SetValue("autoState", "1");
                key.SetValue("dayCheck", "1");
                key.SetValue("lastCheckYear", eightDaysAgo.Year.ToString());
                key.SetValue("lastCheckMonth", eightDaysAgo.Month.ToString());
                key.SetValue("lastCheckDay", eightDaysAgo.Day.ToString());
                key.SetValue("delayUpdateDay", "3");
                key.SetValue("lastDelayYear", DateTime.Now.Year.ToString());
                key.SetValue("lastDelayMonth", DateTime.Now.Month.ToString());
                key.SetValue("lastDelayDay", DateTime.Now.Day.ToString());
                key.SetValue("ignoreVersion", "1.1");
            }
            // Values written straight into the registry reach the checks only after this reload.
            SettingRegreditCfg.Instance.LoadSettingRegreditCfg();
            Assert.True(Service.Instance.CheckAutoUpdate());
            Assert.False(Service.Instance.CheckLazyUpdate());

            // Setting the last check to now makes the next check not yet due.
            SettingRegreditCfg.Instance.SetLastCheckTime();
            Assert.False(Service.Instance.CheckAutoUpdate());

            ServerOffers("1.1");
            Assert.Equal(Service.CheckState.HasUpdate, Service.Instance.CheckConnection());
            // The offered 1.1 equals ignoreVersion, so the check returns true and drops that entry
            // from the dictionary.
            Assert.True(Service.Instance.CheckIgnoreVersion());
            Assert.Empty(UpdateConfig.Instance.UpdataInfoDictionary);

            using (RegistryKey key = OnlineUpdateKey())
            {
                // With no ignored version and a zero-day delay, the lazy check passes at once
                // after the reload.
                key.SetValue("ignoreVersion", "");
                key.SetValue("delayUpdateDay", "0");
            }
            SettingRegreditCfg.Instance.LoadSettingRegreditCfg();
            Assert.True(Service.Instance.CheckLazyUpdate());
        }

        [Fact]
        public void FrequencySettingIsStoredAndTurnsTheAutoCheckOff()
        {
            // AutoCheckMonth is stored as dayCheck "2", and autoState "0" turns the auto check off
            // whatever the dates.
            SettingRegreditCfg.Instance.SetCheckFrequency(0, (int)SettingRegreditCfg.CheckFrequency.AutoCheckMonth);
            try
            {
                using (RegistryKey key = OnlineUpdateKey())
                {
                    Assert.Equal("0", key.GetValue("autoState"));
                    Assert.Equal("2", key.GetValue("dayCheck"));
                }
                Assert.False(Service.Instance.CheckAutoUpdate());
            }
            finally
            {
                // Turns the auto check back on with the daily frequency for the other tests.
                SettingRegreditCfg.Instance.SetCheckFrequency(1, (int)SettingRegreditCfg.CheckFrequency.AutoCheckDay);
            }
        }

        [Fact]
        public void InstallChecksSpaceAndEndsTheRunningCad()
        {
            string temp = LocalConfig.Instance.GetSystemTempPath();
            // A one-byte need should pass and a long.MaxValue need cannot, which covers both
            // outcomes.
            Assert.True(ZwPreInstallValidator.VerifyDiskSpaceBeforeDownload(temp, 1));
            Assert.False(ZwPreInstallValidator.VerifyDiskSpaceBeforeInstall(temp, long.MaxValue));
            Assert.StartsWith(ZwPreInstallValidator.GetDriveName(temp), temp);

            // Stand-in for the CAD: a process whose executable is named like the CAD's.
            string cad = Path.Combine(temp, "ZALDELIX");
            // The sleep program, copied under the product's name, runs as a process that the
            // lookups take for the CAD; chmod makes the copy executable.
            File.Copy("/bin/sleep", cad, true);
            Process.Start("chmod", "+x " + cad).WaitForExit();
            using (Process process = Process.Start(cad, "600"))
            {
                // Gives the new process time to appear in the process list.
                System.Threading.Thread.Sleep(300);
                Assert.True(ZwPreInstallValidator.CheckWhetherTheZALDELIXExists(out List<int> ids));
                Assert.Contains(process.Id, ids);
                // The lookup is given the lowercase name with .exe, yet it finds the process
                // started from the uppercase file without that suffix.
                Assert.True(ProcessFinder.FindProcessByName("zaldelix.exe", out List<int> found));
                ProcessFinder.TerminateProcesses(found);
                Assert.True(process.WaitForExit(5000));
                Assert.False(ProcessFinder.FindProcessByName("zaldelix.exe", out found));
                // Closing the main window of a process that has already exited still reports
                // Success.
                Assert.Equal(ZwPreInstallValidator.ResultCode.Success, ZwPreInstallValidator.CloseTheZALDELIXMainWindow(process.Id));
            }
        }
    }
}
