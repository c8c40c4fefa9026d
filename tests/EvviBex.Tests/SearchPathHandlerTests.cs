using System;
using System.IO;
using Microsoft.Win32;
using WelroVex;
using WelroVex.Tests;
using Xunit;

namespace EvviBex.Tests
{
    public class SearchPathHandlerTests
    {
        [Fact]
        public void SearchPathKeepsTheProfilesEntriesAndCopiesOnlySelectedKinds()
        {
            using (var p = new TestProfile())
            {
                Assert.Equal(SilentCallResult.JobDone, p.Run("SilentExport"));
                p.Empty();
                Registry.SetValue(p.General, "ZWCADSEARCHPATH", "/opt/fonts");
                WelroVexApp.GetMigApp().MigrateContext.MigrationConfig = FileType.All & ~FileType.Linetype;

                Assert.True(new ZwAppConfigZipFileDistributor(p.Package, new ProgressService()).Distribute());

                Assert.True(File.Exists(Path.Combine(p.Support, "my.pat")));
                Assert.False(File.Exists(Path.Combine(p.Support, "my.lin")));
                Assert.Equal("/opt/fonts;" + p.Support + ";", Registry.GetValue(p.General, "ZWCADSEARCHPATH", null));
            }
        }

        [Fact]
        public void PackageFromAnotherUsersFoldersLandsInThisUsers()
        {
            string roaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            using (var p = new TestProfile())
            {
                Assert.Equal(SilentCallResult.JobDone, p.Run("SilentExport"));
                p.Empty();
                string other = Path.Combine(p.Dir, "config");
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", other);   // Mono's roaming folder
                try
                {
                    Assert.Equal(SilentCallResult.JobDone, p.Run("SilentImport"));
                    string palettes = p.Palettes.Replace(roaming, other);
                    Assert.Equal(palettes, Registry.GetValue(p.General, "ToolPalettePath", null));
                    Assert.Equal("<Palette/>", File.ReadAllText(Path.Combine(palettes, "mine.ztc")));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                }
            }
        }

        [Fact]
        public void PackageOfAnotherLanguageIsRefused()
        {
            using (var p = new TestProfile())
            {
                Assert.Equal(SilentCallResult.JobDone, p.Run("SilentExport"));
                WelroVexApp.GetMigApp().MigrateContext.CurrentLanguage = AppLanguage.chs;
                var distributor = new ZwAppConfigZipFileDistributor(p.Package, new ProgressService());

                Assert.False(distributor.Distribute());
                Assert.Equal(1, distributor.Errors);
            }
        }
    }
}
