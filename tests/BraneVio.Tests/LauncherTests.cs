/*
 * Checks two things: IniFileHelper finds values by section and key and falls back to the given
 * default, and ProjectRefreshService's static event reaches a handler only while it is subscribed.
 */
using System;
using System.IO;
using BraneVio.Services;
using Xunit;

namespace BraneVio.Tests
{
    /// <summary>
    /// What the launcher's panels rest on without WPF: reading sys\CurrentProject.ini and
    /// sys\mysqlIpPort.ini, and the refresh that follows a change of the projects.
    /// </summary>
    public class LauncherTests
    {
        [Fact]
        public void PanelsReadTheirFieldsFromTheIniFiles()
        {
            string path = Path.Combine(Path.GetTempPath(), "BraneVio.Tests.CurrentProject.ini");
            // The file has a comment line, spaces around one =, and a Name under another section.
            // The reads below match section and key names without regard to case.
            File.WriteAllText(path, "; current project\r\n[Project]\r\nName = P100\r\nUser=designer\r\n[design]\r\ncursELDatabase=LIB1\r\n[MySqlServer]\r\nName=other\r\n");
            IniFileHelper ini = new IniFileHelper(path);
            Assert.Equal("P100", ini.Read("Project", "Name", ""));
            Assert.Equal("designer", ini.Read("project", "USER", ""));
            Assert.Equal("LIB1", ini.Read("design", "CurSelDatabase", ""));
            Assert.Equal("", ini.Read("Project", "Module", ""));
            Assert.Equal("none", ini.Read("Nothing", "Name", "none"));
            Assert.Equal("", new IniFileHelper(path + ".missing").Read("MySqlServer", "IP", ""));
            File.Delete(path);
        }

        [Fact]
        public void RefreshRequestReachesEverySubscribedPanel()
        {
            int calls = 0;
            EventHandler panel = (sender, e) => calls++;
            ProjectRefreshService.OnRefreshRequested += panel;
            ProjectRefreshService.RequestRefresh();
            ProjectRefreshService.OnRefreshRequested -= panel;
            // This request comes after the handler is removed, so the count stays at 1. Removing
            // the handler also keeps the static event clear for other tests.
            ProjectRefreshService.RequestRefresh();
            Assert.Equal(1, calls);
        }
    }
}
