/*
 * Gathers static helpers used by the device classes: mapping a source path to a temporary ".syb"
 * file under the destination device, reading a config section into ConfigData, and converting
 * timestamps. It also finds a free loopback port, makes random strings and temp streams, and
 * builds tree node paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ZwRalbezoCore.Device;
using ZwRalbezoCore;
using ZwRalbezoCore.File;

namespace Ralbezo.DeviceUtility
{
    public static class DeviceHelper
    {
        /// <summary>
        /// Joins the destination root with the relative path, swaps source separators for
        /// destination ones and adds ".syb". For example "D:\out" with "a/b.jpg" gives
        /// "D:\out\a\b.jpg.syb". Missing folders are created and an older ".syb" file is replaced.
        /// </summary>
        public static Stream GetTmpStream(IStorageDevice device, string relativePathWithName)
        {
            try
            {
                if (device == null || string.IsNullOrEmpty(relativePathWithName))
                {
                    throw new ArgumentNullException();
                }

                string destPath = device.DestDevice.Path + device.DestDevice.PathSeparator + relativePathWithName.Replace(device.PathSeparator, device.DestDevice.PathSeparator);

                Directory.CreateDirectory(Path.GetDirectoryName(destPath));

                if (File.Exists(destPath + ".syb"))
                {
                    File.Delete(destPath + ".syb");
                }
                return File.Create(destPath + ".syb");
            }
            catch (Exception)
            {
                throw;
            }
        }
        public static int FreeTcpPort()
        {
            // Port 0 lets the OS pick a port, which is released before returning and so was only
            // known free at that moment.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
        public static string GetRandomString(int size)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            // A new Random per call; size 0 gives an empty string, and a negative size makes
            // Enumerable.Repeat throw.
            System.Random random = new System.Random();
            return new string(Enumerable.Repeat(chars, size).Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Returns null for a missing section, an empty ID or an empty section name; the other
        /// values may stay null.
        /// </summary>
        public static ConfigData GetConfig(ZwRalbezoCore.IConfigSectionProtocol config)
        {
            if (config == null)
                return null;

            string _id = config.GetItemValue("ID");
            if (string.IsNullOrEmpty(_id))
                return null;

            string _name = config.Name;
            if (string.IsNullOrEmpty(_name))
                return null;

            string _path = config.GetItemValue("Path");
            string _desc = config.GetItemValue("Description");
            string _appTokenFilePath = config.GetItemValue("AuthorizeTokenHost");
            string _userTokenFilePath = config.GetItemValue("AuthorizeTokenClient");
            bool _topDirOnly = config.GetItemValue("TopDirectoryOnly", false);
            bool _reverseSync = config.GetItemValue("ReverseSync", false);
            bool _syncDelete = config.GetItemValue("SyncDelete", false);

            string[] exts = null;
            bool _ignoreExt = false;
            ZwRalbezoCore.IConfigSectionProtocol extcnt = config.GetSectionByName("Extension");
            if (extcnt != null)
            {
                // An absent or unparsable Ignore value leaves _ignoreExt false.
                bool.TryParse(extcnt["Ignore"], out _ignoreExt);
                if (extcnt.ItemCount > 0)
                {
                    exts = new string[extcnt.ItemCount];
                    int i = 0;
                    foreach (ZwRalbezoCore.IConfigItemProtocol item in extcnt.Items)
                    {
                        // Skipped null items leave trailing null slots in exts, because the array
                        // is sized to ItemCount.
                        if (item == null) continue;
                        if (i >= exts.Length)
                            break;
                        exts[i] = item.Value;
                        ++i;
                    }
                }
            }

            ConfigData data = new ConfigData(
                _id,
                _name,
                _path,
                _desc,
                exts,
                _ignoreExt,
                _topDirOnly,
                _reverseSync,
                _syncDelete,
                _appTokenFilePath,
                _userTokenFilePath,
                config);

            return data;
        }

        public static Stream GetTempStream()
        {
            // GetTempFileName creates an empty file, which File.Create then opens; the file is not
            // deleted afterwards.
            string filename = System.IO.Path.GetTempFileName();
            if (string.IsNullOrEmpty(filename))
                return null;

            return File.Create(filename);
        }

        public static DateTime ConvertFromUnixTimestamp(double timestamp) // in seconds
        {
            // The check runs only in debug builds; negative input is converted in release builds.
            System.Diagnostics.Debug.Assert(timestamp >= 0);
            // The origin is 08:00 on 1 Jan 1970 with an unspecified DateTimeKind, and
            // ConvertToUnixTimestamp uses the same origin, so the two round-trip.
            DateTime origin = new DateTime(1970, 1, 1, 8, 0, 0, 0);
            return origin.AddSeconds(timestamp);
        }
        public static double ConvertToUnixTimestamp(DateTime date)
        {
            DateTime origin = new DateTime(1970, 1, 1, 8, 0, 0, 0);
            TimeSpan diff = date - origin;
            // Fractions are dropped: 90.7 seconds after the origin gives 90, and an earlier date
            // gives a negative value.
            double r = Math.Floor(diff.TotalSeconds);
            return r;
        }
        /// <summary>
        /// Recurses up to the parentless root, which adds nothing, so the result starts with a
        /// separator: root→"docs"→"x.txt" with '\' gives "\docs\x.txt".
        /// </summary>
        public static string GetNodePath(FileSystemNode node, char pathSeparator)
        {
            if (node.Parent == null)
                return string.Empty;
            return GetNodePath(node.Parent, pathSeparator) + pathSeparator + node.Name;
        }


    }//end class DeviceHelper





}//end namespace
