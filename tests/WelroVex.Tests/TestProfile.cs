/*
 * Builds a throwaway installed product under a random name. It has an install folder with an empty
 * executable, with its InstallPath under HKLM. It has a support folder in roaming AppData with a
 * tool palette, a font map, a line type and a hatch pattern, and General values under HKCU that
 * point at them. Run calls the silent app with this product and a package path, Empty wipes the
 * user side only, and Dispose removes registry keys and files from both hives.
 */
using System;
using System.IO;
using Microsoft.Win32;
using WelroVex;

namespace WelroVex.Tests
{
    /// <summary>A small installed product of its own name: a profile with a tool palette folder, a search path and a font map file.</summary>
    public sealed class TestProfile : IDisposable
    {
        /// <summary>
        /// A fresh eight-character name for each instance keeps tests apart in the registry and in
        /// AppData.
        /// </summary>
        public readonly string Product = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "wvt_" + Guid.NewGuid().ToString("N"));
        public string Support, Palettes, FontMap;
        /// <summary>
        /// The default package for Run, kept under Dir so that Dispose removes it.
        /// </summary>
        public string Package { get { return Path.Combine(Dir, "cloud", "CSSyncPack.lorvatec"); } }
        public string General { get { return @"HKEY_CURRENT_USER\Software\EvnoTec\" + Product + @"\2024\enu\Profiles\Default\General"; } }

        public TestProfile()
        {
            string install = Path.Combine(Dir, "install");
            Directory.CreateDirectory(install);
            File.WriteAllText(Path.Combine(install, "zaldelix.exe"), "");
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\EvnoTec\" + Product + @"\2024\enu", "InstallPath", install);
            Support = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvnoTec", Product, "2024", "enu", "Support");
            Palettes = Path.Combine(Support, "ToolPalette");
            FontMap = Path.Combine(Support, "my.fmp");
            Directory.CreateDirectory(Palettes);
            File.WriteAllText(Path.Combine(Palettes, "mine.ztc"), "<Palette/>");
            File.WriteAllText(FontMap, "arial.ttf;simplex.shx");
            File.WriteAllText(Path.Combine(Support, "my.lin"), "*DASHED,__ __");
            File.WriteAllText(Path.Combine(Support, "my.pat"), "*HATCH,x");
            Registry.SetValue(General, "ToolPalettePath", Palettes);
            Registry.SetValue(General, "FontMappingFile", FontMap);
            Registry.SetValue(General, "ZWCADSEARCHPATH", Support);
            Registry.SetValue(General, "CursorSize", 7, RegistryValueKind.DWord);
        }

        public SilentCallResult Run(string operation, string file = null)
        {
            return WelroVexApp.GetMigApp().Run(new[] { "/product", Product, "/language", "en", "/operation", operation, "/filepath", file ?? Package, "/feedback", "0" });
        }

        /// <summary>Removes the profile's registry key and its files.</summary>
        public void Empty()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\EvnoTec\" + Product + @"\2024\enu\Profiles", false);
            // Support is .../Product/2024/enu/Support, so two GetDirectoryName calls give
            // .../Product/2024, and the whole year folder is deleted.
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(Support)), true);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\EvnoTec\" + Product, false);
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\EvnoTec\" + Product, false);
            string files = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvnoTec", Product);
            // The Exists checks let Dispose run after Empty or after a failed setup without
            // throwing.
            if (Directory.Exists(files)) Directory.Delete(files, true);
            if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
        }
    }
}
