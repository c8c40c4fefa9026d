/*
 * Drives the update check and the package downloads through one lazily created instance.
 * CheckConnection downloads the update-description XML, parses it through UpdateConfig and decides
 * whether the installed version can move to the latest entry; when it can't, it follows the
 * description file of a lower base version. On HasUpdate it publishes the parsed entries into
 * UpdateConfig.Instance.UpdataInfoDictionary. HasMSPDownload, Update, DownLoadSelf and
 * CheckIgnoreVersion then all work on that shared dictionary. Update reports download failures to
 * the peer process through ServerPipeManager and acts on its reply.
 */
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.IO.Compression;
using System.Threading;

namespace WelnoRa.Model
{
    public class Service
    {
        /// <summary>
        /// All five states can come from CheckConnection; DownLoadError there means a plug-in whose
        /// version cannot be reached.
        /// </summary>
        public enum CheckState
        {
            HasUpdate = 1,
            NoUpdate = 2,
            InternetError = 3,
            ServerNotFound = 4,
            DownLoadError = 5,
        }

        public enum DownloadState
        {
            DownloadSucceed = 0,
            DownloadError = 1,
        }

        private static Lazy<Service> lazyInstance = new Lazy<Service>(() => new Service());
        /// <summary>
        /// Backoff in milliseconds, doubled after each XML parse failure and capped at MaxWaitTime:
        /// 50, 100, 200, 400, 800, 1600, 2000. It is static and never reset, so it keeps its grown
        /// value across calls.
        /// </summary>
        private static int WaitTime = 50;
        private const int MaxWaitTime = 2000;
        /// <summary>
        /// The number of download attempts for the XML, with 500 ms between them. After the last
        /// failure CheckConnection returns ServerNotFound.
        /// </summary>
        private const int RetryMaxTimes = 15;
        private const string FileNameZWServerUpdateConfigXml = "ZwServerUpdateConfig.xml";
        private bool bUpdateConfigInited = false;

        private Service()
        {

        }

        public static Service Instance
        {
            get { return lazyInstance.Value; }
        }

        public bool UpdateConfigInited 
        { 
            get { return bUpdateConfigInited; } 
        }

        private bool LoadData()
        {
            LocalConfig.Instance.LoadLocalConfig();          
            SettingRegreditCfg.Instance.LoadSettingRegreditCfg();
            return true;
        }

        private void DeleteFile(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
        }

        /// <summary>
        /// Returns the lowest version by VersionCompareMSI, because the pick is replaced whenever
        /// it is strictly greater than the candidate. Example: {"2.1","1.5","1.9"} starts at 2.1,
        /// switches to 1.5, and keeps 1.5 against 1.9. An empty array gives an empty string.
        /// </summary>
        private string GetMiddleVersion(string[] arrVersion)
        {
            if (arrVersion.Count() <= 0)
            {
                return string.Empty;
            }

            string victoryData = arrVersion[0];
            foreach (string data in arrVersion)
            {
                if (victoryData.VersionCompareMSI(data))
                {
                    victoryData = data;
                }
            }

            return victoryData;
        }

        /// <summary>
        /// Each pass checks the network and the server, downloads sourceUrl with retries, parses it
        /// into mapUpdateInfo and compares the last parsed entry with LocalConfig.Version. A
        /// reachable newer version publishes the entries and returns HasUpdate. Otherwise, outside
        /// plug-in mode, sourceUrl is pointed at the file of the lowest base version.
        /// </summary>
        public CheckState CheckConnection()
        {
            string sourceUrl = LocalConfig.Instance.XmlSourceUrl;
            string destinationPath = LocalConfig.Instance.XmlDestinationPath;
            string middleVersion = string.Empty;
            Dictionary<string, UpdateInfo> mapUpdateInfo = new Dictionary<string, UpdateInfo>();

            // The loop repeats only when a base version was chosen and the installed version is
            // not above it. If the installed version is above that base, the loop ends with
            // NoUpdate.
            do
            {  
                bUpdateConfigInited = false;  
                if (!Download.CheckInternetConnection())
                {
                    return CheckState.InternetError;
                }

                if (!Download.CheckServerConnection(sourceUrl))
                {
                    return CheckState.ServerNotFound;
                }

                for (int i = 0; i < RetryMaxTimes; ++i)
                {
                    int downloadByte = 0;
                    bool bDownload = Download.DownloadShow(sourceUrl, destinationPath, out downloadByte);
                    if (bDownload)
                    {
                        break;
                    }

                    if (i == RetryMaxTimes - 1)
                    {
                        return CheckState.ServerNotFound;
                    }
                    System.Threading.Thread.Sleep(500);
                }

                // A ContentLength of 0 on Download is treated as no update.
                if (Download.ContentLength == 0)
                {
                    return CheckState.NoUpdate;
                }

                // The last-check date is recorded only for a plain check, not for a plug-in or
                // when IsUpdHostInfo is set.
                if (string.IsNullOrEmpty(LocalConfig.Instance.PlugIn) && !LocalConfig.Instance.IsUpdHostInfo)
                {
                    SettingRegreditCfg.Instance.SetLastCheckTime();          
                }

                // On a parse failure the local copy is deleted, and the thread sleeps for the
                // growing backoff before it reports ServerNotFound.
                if (!UpdateConfig.Instance.LoadUpdateConfig(destinationPath, mapUpdateInfo))
                {
                    DeleteFile(destinationPath);
                    WaitTime = Math.Min(2 * WaitTime, MaxWaitTime);
                    System.Threading.Thread.Sleep(WaitTime);
                    return CheckState.ServerNotFound;
                }
                DeleteFile(destinationPath);
                Download.ClearInternetCacheFile(FileNameZWServerUpdateConfigXml);
                bUpdateConfigInited = true;
                // The entry enumerated last is taken as the latest version. An empty SourceUrl on
                // it ends the loop with NoUpdate.
                var latestVersion = mapUpdateInfo.LastOrDefault();
                if (string.IsNullOrEmpty(latestVersion.Value.SourceUrl))
                {
                    break;
                }

                if (!Download.CheckServerConnection(latestVersion.Value.SourceUrl))
                {
                    return CheckState.ServerNotFound;
                }
                latestVersion.Value.GetPackageSize();

                if (latestVersion.Value.Version == LocalConfig.Instance.Version)
                {
                    break;
                }
               
                // HasUpdate when a plug-in is configured and the latest version is strictly newer,
                // or when the installed version string appears exactly in BaseVersionArray.
                // Example: installed "1.2" with bases {"1.1","1.2"} matches.
                if ((!string.IsNullOrEmpty(LocalConfig.Instance.PlugIn) && latestVersion.Value.Version.VersionCompareMSI(LocalConfig.Instance.Version)) ||latestVersion.Value.BaseVersionArray.Contains(LocalConfig.Instance.Version))
                {                
                    foreach (var data in mapUpdateInfo)
                    {
                        // Copies by key, overwriting equal keys and keeping any other entries
                        // already in the shared dictionary.
                        UpdateConfig.Instance.UpdataInfoDictionary[data.Key] = data.Value;
                    }
                    return CheckState.HasUpdate;
                }
                else
                {
                    if (!string.IsNullOrEmpty(LocalConfig.Instance.PlugIn))
                    {
                        return CheckState.DownLoadError;
                    }

                    // 需要先找到中间版本
                    middleVersion = GetMiddleVersion(latestVersion.Value.BaseVersionArray);

                    // 替换.，加载版本号.xml文件
                    string newMiddleVersion = middleVersion;
                    if (middleVersion.Contains("."))
                    {
                        newMiddleVersion = middleVersion.Replace(".", "");
                    }
                    // Example: base "1.5.0" becomes "150", so a URL ending "Update.xml" is turned
                    // into "Update150.xml".
                    sourceUrl = sourceUrl.Replace(".xml", newMiddleVersion + ".xml");
                }

            }
            while (!string.IsNullOrEmpty(middleVersion) && !LocalConfig.Instance.Version.VersionCompareMSI(middleVersion));

            return CheckState.NoUpdate;
        }

        /// <summary>
        /// For each entry, a file in the system temp folder whose length equals PackageSize marks
        /// the entry downloaded, and a file of any other size is deleted. Returns true only if
        /// every entry is flagged IsDownloaded, and an empty dictionary gives true.
        /// </summary>
        public bool HasMSPDownload(Download.Callback callback)
        {
            bool retValue = true;
            foreach (var data in UpdateConfig.Instance.UpdataInfoDictionary)
            {
                string destinationPath = Path.Combine(LocalConfig.Instance.GetSystemTempPath(), data.Value.Name);
                if (System.IO.File.Exists(destinationPath))
                {
                    FileInfo fileInfo = new System.IO.FileInfo(destinationPath);
                    if (fileInfo.Length == data.Value.PackageSize)
                    {
                        data.Value.IsDownloaded = true;
                    }
                    else
                    {
                        File.Delete(destinationPath);
                    }
                }
                retValue &= data.Value.IsDownloaded;
            }
            return retValue;
        }

        /// <summary>
        /// Downloads each entry not flagged BUpdHost and not yet downloaded, and adds its byte
        /// count (PackageSize if already downloaded) to UpdateConfig.PackageDownloaded. A failed
        /// download is reported over the pipe, and this thread blocks for the reply. It retries
        /// only on ReStartDownLoad; any other reply shuts the application down and returns
        /// DownloadError.
        /// </summary>
        public DownloadState Update(Download.Callback callback)
        {
            int downloadByte = 0; 

            foreach (var data in UpdateConfig.Instance.UpdataInfoDictionary)
            {
                if (data.Value.BUpdHost)
                {
                    continue;
                }
                downloadByte = 0;
                if (!data.Value.IsDownloaded)
                {
                    while (true)
                    {
                        if (!Download.DownloadShow(data.Value.SourceUrl, data.Value.DestinationPath, out downloadByte, callback))
                        {
                            // The trailing NUL is part of the payload, so the peer receives
                            // "2install error" followed by a NUL byte.
                            string strTestDownLoadError = "install error" + '\0';
                            ServerPipeManager.Instance.Write(strTestDownLoadError, ServerPipeManager.MsgType.DownLoadErrorNet);
                            Byte[] readTest = new byte[128];
                            int readLenTest = ServerPipeManager.Instance.Read(readTest);
                            string isAgainDld = Encoding.UTF8.GetString(readTest, 0, readLenTest);

                            // The right-hand side is "5", and the comparison is exact, so a reply
                            // with any extra byte or an empty read counts as a refusal.
                            if (isAgainDld == (int)(ServerPipeManager.MsgType.ReStartDownLoad)+"")
                            {
                                continue; //重新开始下载任务                             
                            }
                            else
                            {
                                ShutdownApplication();
                                return DownloadState.DownloadError;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    downloadByte = data.Value.PackageSize;
                }

                UpdateConfig.Instance.PackageDownloaded += downloadByte; ;
            }

            return DownloadState.DownloadSucceed;
        }

        // Apart from Update, so that the download itself also runs where WPF is not loaded.
        private static void ShutdownApplication()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Application.Current.Shutdown();
            });
        }

        /// <summary>
        /// Extracts each file entry next to the zip and keeps the entries' subfolders. Directory
        /// entries, which have an empty Name, and entries that resolve outside the folder are
        /// skipped. An existing file is replaced only when its file version is missing or differs
        /// from newVersion. A missing zip is logged and nothing is extracted.
        /// </summary>
        public static void UnzipToCurrentDirectory(string zipFilePath, string newVersion)
        {
            // 检查 ZIP 文件是否存在
            if (!File.Exists(zipFilePath))
            {
                Logger.Log($"ZIP 文件未找到: {zipFilePath}");
                return;
            }

            // 获取 ZIP 文件所在的当前目录
            string zipDirectory = Path.GetDirectoryName(zipFilePath);

            // 获取 ZIP 文件名（不包含扩展名）
            string zipFileName = Path.GetFileNameWithoutExtension(zipFilePath);

            if (string.IsNullOrEmpty(zipDirectory))
            {
                // 如果获取不到目录，则使用当前工作目录作为解压目标
                zipDirectory = Directory.GetCurrentDirectory();
            }

            // 如果目标目录不存在，则可以创建新目录（如果需要）
            Directory.CreateDirectory(zipDirectory);

            string baseDirectory = Path.GetFullPath(zipDirectory);
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDirectory += Path.DirectorySeparatorChar;
            }

            using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // 检查entry是否有文件名
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        // 如果entry没有文件名，则跳过
                        continue;
                    }

                    // 解压每个文件的时候保留目录结构
                    string destinationPath = Path.GetFullPath(Path.Combine(baseDirectory, entry.FullName));

                    // 条目路径必须位于解压目录之内
                    if (!destinationPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                    {
                        // GetFullPath above has already collapsed ".." segments, so an entry such
                        // as "../x.dll" resolves outside baseDirectory and ends up here.
                        Logger.Log("Skip zip entry outside target directory: " + entry.FullName);
                        continue;
                    }

                    // 创建目录（如果不存在）
                    Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));

                    // 判断文件是否存在
                    if (!File.Exists(destinationPath))
                    {
                        // 解压文件
                        entry.ExtractToFile(destinationPath);
                    }
                    else
                    {
                        // 获取文件版本
                        string fileVersion = LocalConfig.Instance.GetFileVersion(destinationPath);
                        // Example: newVersion "1.2.0" and a file reporting "1.2.0" keep the file.
                        // A null or empty version from GetFileVersion always overwrites it.
                        if (string.IsNullOrEmpty(fileVersion) || newVersion != fileVersion)
                        {
                            // 覆盖旧版本文件
                            File.Delete(destinationPath);
                            entry.ExtractToFile(destinationPath);
                        }
                        else
                        {
                            // 版本一致，跳过文件
                            Logger.Log(destinationPath + " is already up to date.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works only on the first entry not flagged IsDownloaded: it downloads it, unzips it with
        /// the entry key as the version and returns. It returns DownloadError when that download
        /// fails, when every entry is already downloaded, or when the dictionary is empty.
        /// </summary>
        public DownloadState DownLoadSelf()
        {
            foreach (var data in UpdateConfig.Instance.UpdataInfoDictionary)
            {
                if (data.Value.IsDownloaded)
                {
                    continue;
                }
                if (!Download.DownloadShow(data.Value.SourceUrl, data.Value.DestinationPath, out _, null))
                {
                    return DownloadState.DownloadError;
                }
                else
                {
                    UnzipToCurrentDirectory(data.Value.DestinationPath, data.Key);
                }
                return DownloadState.DownloadSucceed;
            }

            return DownloadState.DownloadError;  // 没有可以被下载的，但是是触发了
        }

        /// <summary>
        /// An entry already flagged IsDownloaded returns DownloadError, not success.
        /// </summary>
        internal DownloadState DownLoadByUpdateInfo(KeyValuePair<string, UpdateInfo> updateInfo)
        {
            if (updateInfo.Value.IsDownloaded)
            {
                return DownloadState.DownloadError;
            }
            if (!Download.DownloadShow(updateInfo.Value.SourceUrl, updateInfo.Value.DestinationPath, out _, null))
            {
                return DownloadState.DownloadError;
            }
            else
            {
                UnzipToCurrentDirectory(updateInfo.Value.DestinationPath, updateInfo.Key);
            }
            return DownloadState.DownloadSucceed;
        }

        /// <summary>
        /// False when AutoState is 0. Otherwise DayCheck maps to 1, 7 or 30 days, and unknown
        /// values fall back to 1. Example: a weekly setting with the last check 5 days ago gives 5
        /// &lt; 7, so false.
        /// </summary>
        public bool CheckAutoUpdate()
        {
            int dayCheck = 1;
            SettingRegreditCfg settingRegreditCfg = SettingRegreditCfg.Instance;
            
            if (settingRegreditCfg.AutoState == 0)
            {
                return false;
            }

            switch (settingRegreditCfg.DayCheck)
            {
                case (int)SettingRegreditCfg.CheckFrequency.AutoCheckDay:
                    dayCheck = 1;
                    break;
                case (int)SettingRegreditCfg.CheckFrequency.AutoCheckWeek:
                    dayCheck = 7;
                    break;
                case (int)SettingRegreditCfg.CheckFrequency.AutoCheckMonth:
                    dayCheck = 30;
                    break;
                default:
                    dayCheck = 1;
                    break;
            }
            return TimeSupport.IsOnTimeNow(dayCheck, settingRegreditCfg.LastCheckYear, settingRegreditCfg.LastCheckMonth, settingRegreditCfg.LastCheckDay);
        }

        /// <summary>
        /// With DelayUpdateDay 0, IsOnTimeNow accepts any date, so this returns true whenever
        /// AutoState is nonzero.
        /// </summary>
        public bool CheckLazyUpdate()
        {
            int dayCheck = 0;
            SettingRegreditCfg settingRegreditCfg = SettingRegreditCfg.Instance;

            if (settingRegreditCfg.AutoState == 0)
            {
                return false;
            }

            dayCheck = settingRegreditCfg.DelayUpdateDay;

            return TimeSupport.IsOnTimeNow(dayCheck, settingRegreditCfg.LastDelayYear, settingRegreditCfg.LastDelayMonth, settingRegreditCfg.LastDelayDay);

        }

        // 确认是否在忽略版本列表里面，如果有并且再无其它更新，则返回false
        public bool CheckIgnoreVersion()
        {
            if (string.IsNullOrEmpty(SettingRegreditCfg.Instance.IgnoreVersion))
            {
                return false;
            }

            // The loop runs over a copy, because entries are removed from the shared dictionary as
            // it goes.
            Dictionary<string, UpdateInfo> dicIgnore = new Dictionary<string, UpdateInfo>(UpdateConfig.Instance.UpdataInfoDictionary);
            foreach (var data in dicIgnore)
            {
                if (SettingRegreditCfg.Instance.IgnoreVersion.Contains(data.Value.Version))
                {
                    UpdateConfig.Instance.UpdataInfoDictionary.Remove(data.Key);
                }
            }

            // True when nothing is left to offer: either no entries remain, or the only one left
            // is flagged BUpdHost. Ignored entries stay removed from the shared dictionary.
            if (UpdateConfig.Instance.UpdataInfoDictionary.Count == 0
                || (UpdateConfig.Instance.UpdataInfoDictionary.Count == 1 && UpdateConfig.Instance.UpdataInfoDictionary.FirstOrDefault().Value.BUpdHost))
            {
                return true;
            }

            return false;
        }
    }
}
