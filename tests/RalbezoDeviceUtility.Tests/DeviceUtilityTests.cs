/*
 * Tests the device utility layer through two small subclasses: TestDevice exposes CommonDevice's
 * protected file-type filter and failed-task list, and TestFile exposes CommonFile's constructor.
 * Each test works in a new GUID-named temp folder from TempDir, which is never deleted afterwards.
 * The tests cover token persistence, reading config sections with DeviceHelper.GetConfig, the
 * device's file tree, Pulse delivering queued events and retrying failed tasks, path helpers, Unix
 * timestamps and a JSON deserializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Ralbezo.DeviceUtility;
using Spring.Json;
using ZwRalbezoCore;
using ZwRalbezoCore.Device;
using ZwRalbezoCore.File;
using Xunit;

namespace RalbezoDeviceUtility.Tests
{
    /// <summary>A device as the engine's device classes derive it from CommonDevice.</summary>
    class TestDevice : CommonDevice
    {
        public TestDevice(string path, string[] ext = null, bool ignore = false)
            : base("1", "Test", path, "", ext, ignore, false, true, false, "", "") { }

        public bool Cares(string uri) => IsThisTheFileTypeICare(uri);

        /// <summary>
        /// Puts a task into the protected failed-task list that Pulse retries.
        /// </summary>
        public void Fail(Action task) => m_failedTasks.Add(task);
    }

    class TestFile : CommonFile
    {
        public TestFile(IStorageDevice device, string name, string folder) : base(device, name, folder) { }
    }

    public class DeviceUtilityTests
    {
        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "DeviceUtilityTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void TokenFile_KeepsValueAndSecretAcrossInstances()
        {
            string file = Path.Combine(TempDir(), "app.token");
            var token = new AuthorizeTokenFile(file);
            Assert.False(token.HasToken);
            token.TokenValue = "access-123";
            token.TokenSecret = "secret-456";
            token.WriteTokenFile();

            var again = new AuthorizeTokenFile(file);
            Assert.True(again.HasToken);
            Assert.Equal("access-123", again.TokenValue);
            Assert.Equal("secret-456", again.TokenSecret);

            // An empty assignment is expected to leave the stored value unchanged.
            again.TokenValue = "";
            Assert.Equal("access-123", again.TokenValue);
            again.Delete();
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void GetConfig_ReadsTheDeviceSettings()
        {
            // The nested Extension section supplies the exts list, and its Ignore attribute
            // becomes bIgnore.
            var extensions = new ConfigSection("Extension").Add("1", "dwg").Add("2", "dxf");
            extensions.Attributes["Ignore"] = "true";
            var section = new ConfigSection("Cloud").Add("ID", "7").Add("Path", "/sync").Add("AuthorizeTokenHost", "app.token")
                .Add("TopDirectoryOnly", "true").Add("ReverseSync", "true").Add("Extra", "x").Add(extensions);

            ConfigData data = DeviceHelper.GetConfig(section);
            // The test expects TopDirectoryOnly and ReverseSync to come out as the two true flags,
            // and bSyncDelete to be false when no key sets it.
            Assert.Equal(new object[] { "7", "Cloud", "/sync", "app.token", true, true, false }, new object[] { data.id, data.name, data.path, data.appTokenFilePath, data.bTopDirOnly, data.bCanWrite, data.bSyncDelete });
            Assert.Equal(new[] { "dwg", "dxf" }, data.exts);
            Assert.True(data.bIgnore);
            // A key GetConfig has no field for is still kept and can be read by its name.
            Assert.Equal("x", data.GetValueByName("Extra"));

            // A section without an ID yields null instead of a partial ConfigData.
            Assert.Null(DeviceHelper.GetConfig(new ConfigSection("NoId").Add("Path", "/sync")));
        }

        [Fact]
        public void Device_KeepsItsFileTree()
        {
            var device = new TestDevice(TempDir());
            IFile created = device.CreateFile("a" + Path.DirectorySeparatorChar + "b.dwg");
            // The file is created with the platform separator but found with '/', so both forms
            // must reach the same node.
            Assert.True(device.HasFile("a/b.dwg"));
            Assert.Same(created, device.GetFile("a/b.dwg"));
            Assert.Equal("a" + Path.DirectorySeparatorChar + "b.dwg", created.RelativePathWithName);

            // Renaming folder "a" moves its children, while a missing source makes Rename return
            // false.
            Assert.True(device.Rename("a", "c"));
            Assert.True(device.HasFile("c/b.dwg"));
            Assert.False(device.Rename("missing", "x"));

            device.DeleteFile(device.GetFile("c/b.dwg"));
            Assert.False(device.HasFile("c/b.dwg"));
        }

        [Fact]
        public void Pulse_DeliversQueuedEventsThenRetriesFailedTasks()
        {
            var device = new TestDevice(TempDir());
            var delivered = new List<string>();
            device.EventQueue.Enqueue(new FileSystemEventArg(FileSystemEventType.Created, "a.dwg"));
            device.EventQueue.Enqueue(new FileSystemEventArg(FileSystemEventType.Deleted, "b.dwg"));
            // With no handler set, this Pulse marks the device activated and leaves both events
            // queued, since the second Pulse still delivers them.
            device.Pulse();
            Assert.True(device.IsActivated);

            int retried = 0;
            device.Fail(() => retried++);
            device.FileEventHandler = (sender, e) =>
            {
                delivered.Add(e.Path);
                // The throw on a.dwg must not stop b.dwg from being delivered.
                if (e.Path == "a.dwg") throw new InvalidOperationException();
            };
            device.Pulse();
            Assert.Equal(new[] { "a.dwg", "b.dwg" }, delivered);
            // The failed task runs exactly once during the same Pulse, after which the device is
            // no longer activated.
            Assert.Equal(1, retried);
            Assert.False(device.IsActivated);

            device.CancelAllFileSystemOperation();
            // Cancelling signals the device's token source and clears the event handler.
            Assert.True(((CancellationTokenSource)device.CancellerObject).IsCancellationRequested);
            Assert.Null(device.FileEventHandler);
        }

        [Fact]
        public void FileTypeFilter_FollowsExtensionsAndIgnore()
        {
            var only = new TestDevice(TempDir(), new[] { "dwg" });
            // Extensions match case-insensitively, and once a list is set, a name with no
            // extension is rejected.
            Assert.True(only.Cares("x.DWG"));
            Assert.False(only.Cares("x.txt"));
            Assert.False(only.Cares("noextension"));
            // With ignore set, the list turns into an exclusion list: tmp is rejected and anything
            // else is accepted.
            var ignoring = new TestDevice(TempDir(), new[] { "tmp" }, ignore: true);
            Assert.False(ignoring.Cares("x.tmp"));
            Assert.True(ignoring.Cares("x.dwg"));
            Assert.True(new TestDevice(TempDir()).Cares("x.any"));
        }

        [Fact]
        public void CommonFile_JoinsFolderAndNameWithTheDeviceSeparator()
        {
            var file = new TestFile(new TestDevice(TempDir()), "b.dwg", "a");
            Assert.Equal("a" + Path.DirectorySeparatorChar + "b.dwg", file.FullName);
            Assert.Equal(".dwg", file.Extension);
            // Assigning an empty Path is expected to keep the folder "a".
            file.Path = "";
            Assert.Equal("a", file.Path);
        }

        [Fact]
        public void TmpStream_IsCreatedInTheDestinationDevice()
        {
            string source = TempDir(), dest = TempDir();
            var device = new TestDevice(source) { DestDevice = new TestDevice(dest) };
            using (Stream stream = DeviceHelper.GetTmpStream(device, "sub" + Path.DirectorySeparatorChar + "a.dwg"))
                Assert.True(stream.CanWrite);
            // The temporary file goes under the destination device's folder with ".syb" appended,
            // creating the "sub" folder for it.
            Assert.True(File.Exists(Path.Combine(dest, "sub", "a.dwg.syb")));
        }

        [Fact]
        public void UnixTimestamps_CountFromTheFixedOrigin()
        {
            // Timestamp 0 maps to 08:00 on 1970-01-01, an eight-hour offset fixed in the helper.
            Assert.Equal(new DateTime(1970, 1, 1, 8, 0, 0), DeviceHelper.ConvertFromUnixTimestamp(0));
            // The 0.7 s fraction is lost across the round trip, so 86400.7 comes back as 86400.0.
            Assert.Equal(86400.0, DeviceHelper.ConvertToUnixTimestamp(DeviceHelper.ConvertFromUnixTimestamp(86400.7)));
        }

        [Fact]
        public void NodePath_JoinsTheNamesBelowTheRoot()
        {
            var device = new TestDevice(TempDir());
            device.CreateFile("a/b/c.dwg");
            // The names below the root are joined with the given separator and a leading one,
            // giving "/a/b/c.dwg".
            Assert.Equal("/a/b/c.dwg", DeviceHelper.GetNodePath(device.CommonTree.FindNode("a/b/c.dwg"), '/'));
        }

        [Fact]
        public void JsonObjectDeserializer_PassesObjectsAndArraysOnly()
        {
            var mapper = new JsonMapper();
            mapper.RegisterDeserializer(typeof(JsonObject), new JsonObjectDeserializer());
            var value = JsonValue.Parse("{\"list\":[1]}");
            // An object value comes back as the same instance, while a plain string value yields
            // null.
            Assert.Same(value, mapper.Deserialize<JsonObject>(value));
            Assert.Null(new JsonObjectDeserializer().Deserialize(new JsonValue("text"), mapper));
        }
    }
}
