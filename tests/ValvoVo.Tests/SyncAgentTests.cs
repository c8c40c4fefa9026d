/*
 * Tests the sync agent. Start passes one command line to the private Program.AnalyseParameter by
 * reflection, against the LORVATECSyncApp singleton, and requires it to return true. One test
 * checks that switches whose values contain spaces are parsed, and that WriteAutoRun stores the
 * executable path plus the quoted line under the current user's Run key. The others set the
 * message center's commander to Comparing and check the state it moves to after OnResult.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using ValvoVo;
using Xunit;

namespace ValvoVo.Tests
{
    public class SyncAgentTests
    {
        private static LORVATECSyncApp Start(string line)
        {
            // Instance is one shared object, so each Start overwrites what an earlier test parsed.
            LORVATECSyncApp app = LORVATECSyncApp.Instance;
            MethodInfo analyse = typeof(LORVATECSyncApp).Assembly.GetType("ValvoVo.Program")
                .GetMethod("AnalyseParameter", BindingFlags.NonPublic | BindingFlags.Static);
            // The whole command line is passed as a single array element, as one quoted autostart
            // argument would arrive.
            Assert.True((bool)analyse.Invoke(null, new object[] { new[] { line }, app }));
            return app;
        }

        [Fact]
        public void ParametersWithPosixPathAreReadAndWrittenAsTheAutostartValue()
        {
            LORVATECSyncApp app = Start("/language en /path /tmp/sync root /product ValvoVoTest /version 2024");
            Assert.Equal("en", app.LanguageDesc);
            // The path keeps its embedded space up to the next switch, "/product".
            Assert.Equal("/tmp/sync root", app.SyncLocalRootPath);
            Assert.Equal("ValvoVoTest", app.ProductName);
            Assert.Equal("2024", app.YearVersion);

            typeof(LORVATECSyncApp).GetMethod("WriteAutoRun", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(app, null);

            string exe = Application.ExecutablePath;
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
            {
                Assert.Equal(exe + " \"/language en /path /tmp/sync root /product ValvoVoTest /version 2024\"", run.GetValue(Path.GetFileName(exe)));
                // The value is named after the executable's file name and is removed again so no
                // autostart entry is left behind, though only when the assertion passed.
                run.DeleteValue(Path.GetFileName(exe));
            }
            // Parsing a second line replaces the earlier path on the same singleton.
            Assert.Equal("/srv", Start("/language en /path /srv /product ValvoVoTest /version 2024").SyncLocalRootPath);
        }

        [Theory]
        [InlineData(9, 0, (int)eState.Idle)]          // sEqual
        [InlineData(8, 0, (int)eState.Importing)]     // sCloudIsNewer
        [InlineData(7, 0, (int)eState.Exporting)]     // sLocalIsNewer
        public void CompareResultChoosesTheNextOperation(int lResult, int wResult, int next)
        {
            Start("/language en /path " + Path.GetTempPath() + " /product ValvoVoTest /version 2024");
            using (var center = new LORVATECSyncFrmMsgCenterCYVOVEL())
            {
                // Forcing Comparing makes OnResult treat its arguments as a comparison result.
                center.Commander.State = eState.Comparing;
                center.Commander.OnResult(lResult, wResult);
                Assert.Equal((eState)next, center.Commander.State);
            }
        }

        [Fact]
        public void BusyMigratorResetsTheCycle()
        {
            using (var center = new LORVATECSyncFrmMsgCenterCYVOVEL())
            {
                center.Commander.State = eState.Comparing;
                Assert.ThrowsAny<Exception>(() => center.Commander.OnResult(9, 1)); // sEqual, but wParam sProcessRunning
                // After the failure, ResetOnException is expected to return the commander to idle.
                center.Commander.ResetOnException();
                Assert.True(center.Commander.IsOnIdle);
            }
        }
    }
}
