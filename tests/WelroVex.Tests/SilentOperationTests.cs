/*
 * Runs the silent export, import and compare operations of WelroVexApp on throwaway profiles, then
 * checks the result codes and what the operations leave in the registry and files. Each test
 * builds its own TestProfile and disposes of it. The last two tests show how bad command lines and
 * missing products are reported.
 */
using System.IO;
using Microsoft.Win32;
using WelroVex;
using Xunit;

namespace WelroVex.Tests
{
    public class SilentOperationTests
    {
        [Fact]
        public void ExportThenImportIntoAnEmptyProfileRestoresValuesAndFiles()
        {
            using (var p = new TestProfile())
            {
                Assert.Equal(SilentCallResult.JobDone, p.Run("SilentExport"));
                // Empty removes the profile's registry values and support files, so the import
                // below has to bring everything back from the package.
                p.Empty();
                Assert.Null(Registry.GetValue(p.General, "CursorSize", null));

                Assert.Equal(SilentCallResult.JobDone, p.Run("SilentImport"));

                // CursorSize was written as a DWord, so the registry returns it as an int.
                Assert.Equal(7, Registry.GetValue(p.General, "CursorSize", null));
                Assert.Equal(p.Palettes, Registry.GetValue(p.General, "ToolPalettePath", null));
                Assert.Equal(p.FontMap, Registry.GetValue(p.General, "FontMappingFile", null));
                // The file contents come back too, not just the registry paths that point at them.
                Assert.Equal("<Palette/>", File.ReadAllText(Path.Combine(p.Palettes, "mine.ztc")));
                Assert.Equal("arial.ttf;simplex.shx", File.ReadAllText(p.FontMap));
            }
        }

        [Fact]
        public void CompareTellsEqualLocalNewerAndCloudNewerPackages()
        {
            using (var p = new TestProfile())
            {
                string other = Path.Combine(p.Dir, "other.lorvatec");
                // The other package is exported first and holds CursorSize 9; the profile's own
                // package, exported second, holds 7.
                Registry.SetValue(p.General, "CursorSize", 9, RegistryValueKind.DWord);
                Assert.Equal(SilentCallResult.JobDone, p.Run("SilentExport", other));
                Registry.SetValue(p.General, "CursorSize", 7, RegistryValueKind.DWord);
                Assert.Equal(SilentCallResult.JobDone, p.Run("SilentExport"));

                Assert.Equal(SilentCallResult.Equal, p.Run("Compare"));
                // the other package was made since this profile's last export
                Assert.Equal(SilentCallResult.CloudIsNewer, p.Run("Compare", other));

                // Editing a palette file after the last export makes the local side newer than the
                // package.
                File.WriteAllText(Path.Combine(p.Palettes, "mine.ztc"), "<Palette changed='1'/>");
                Assert.Equal(SilentCallResult.LocalIsNewer, p.Run("Compare"));
            }
        }

        [Fact]
        public void CompareWithoutPackageExportsAndWithBrokenPackageReportsIt()
        {
            using (var p = new TestProfile())
            {
                // No package exists yet at p.Package, so Compare reports the local side as newer.
                Assert.Equal(SilentCallResult.LocalIsNewer, p.Run("Compare"));
                Directory.CreateDirectory(Path.GetDirectoryName(p.Package));
                File.WriteAllText(p.Package, "not a zip");
                Assert.Equal(SilentCallResult.CloudFileBroken, p.Run("Compare"));
            }
        }

        [Fact]
        public void MissingFilePathOrUnknownOperationIsAParamError()
        {
            var app = WelroVexApp.GetMigApp();
            // This command line has no /filepath switch, and "Reset" below is not an operation
            // that Run knows.
            Assert.Equal(SilentCallResult.ParamError, app.Run(new[] { "/product", "P", "/language", "en", "/operation", "SilentExport", "/feedback", "0" }));
            Assert.Equal(SilentCallResult.ParamError, app.Run(new[] { "/product", "P", "/language", "en", "/operation", "Reset", "/filepath", "x" }));
        }

        [Fact]
        public void ProductNotInstalledIsAResourceError()
        {
            // No InstallPath exists for this product name, so Run cannot find the product.
            Assert.Equal(SilentCallResult.ResourceError, WelroVexApp.GetMigApp().Run(
                new[] { "/product", "NoSuchProduct", "/language", "en", "/operation", "Compare", "/filepath", "x" }));
        }
    }
}
