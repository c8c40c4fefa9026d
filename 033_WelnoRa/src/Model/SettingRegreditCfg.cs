/*
 * Holds the user's online-update settings as one lazily created instance backed by an OnlineUpdate
 * subkey under HKCU. The settings are the auto-check switch, the check frequency, the last-check
 * and last-delay dates, the delay length and count, the download path and the ignored versions.
 * LoadSettingRegreditCfg creates the subkey with defaults if needed, fills in empty values and
 * parses everything. It is also the only place that sets subKey, which SaveSettingRegreditCfg,
 * IgnoreUpdate and ClearIgnoreVersionRegreditCfg reopen. Serialize and Deserialize move the same
 * seven fields that CopyFrom copies through a binary file in the temp folder, and on a restart the
 * constructor skips the registry load.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.IO;

namespace WelnoRa.Model
{
    [Serializable]
    class SettingRegreditCfg
    {
        /// <summary>
        /// Stored in dayCheck. Service.CheckAutoUpdate turns 0, 1 and 2 into 1, 7 and 30 days.
        /// </summary>
        public enum CheckFrequency
        {
            AutoCheckDay = 0,
            AutoCheckWeek = 1,
            AutoCheckMonth = 2,
        }

        
        /// <summary>
        /// Copies only the seven fields that Serialize writes; the delay fields and subKey are left
        /// unchanged.
        /// </summary>
        public void CopyFrom(SettingRegreditCfg settingRegreditCfg)
        {
            autoState = settingRegreditCfg.autoState;
            dayCheck = settingRegreditCfg.dayCheck;
            lastCheckDay = settingRegreditCfg.lastCheckDay;
            lastCheckMonth = settingRegreditCfg.lastCheckMonth;
            lastCheckYear = settingRegreditCfg.lastCheckYear;
            downloadPath = settingRegreditCfg.downloadPath;
            ignoreVersion = settingRegreditCfg.ignoreVersion;
        }

        private static readonly Lazy<SettingRegreditCfg> lazyInstance = new Lazy<SettingRegreditCfg>(() => new SettingRegreditCfg());
        
        private int autoState;
        private int dayCheck;
        private int lastCheckYear;
        private int lastCheckMonth;
        private int lastCheckDay;
        private int lastDelayYear;
        private int lastDelayMonth;
        private int lastDelayDay;
        private int delayUpdateDay = 0;
        private int delayNums = 0;
        private string downloadPath;
        private string ignoreVersion;
        /// <summary>
        /// Empty until LoadSettingRegreditCfg finds the product root key. Until then
        /// SaveSettingRegreditCfg returns without writing.
        /// </summary>
        private string subKey = string.Empty;
        /// <summary>
        /// A folder name with a trailing separator. It is appended to the user temp path to form
        /// the seeded downloadPath.
        /// </summary>
        private static readonly string defaultDownloadPath = "ZALDELIX_Download" + Path.DirectorySeparatorChar;


        private SettingRegreditCfg()
        {
            // 如果重启，使用内存数据，不用从注册表里面读取（因为注册表还没有更新）
            if (!LocalConfig.Instance.IsRestart)
            {
                LoadSettingRegreditCfg();
            }
        }

        public static SettingRegreditCfg Instance
        {
            get
            {
                return lazyInstance.Value;
            }
        }

        public int AutoState
        {
            get { return autoState; }
        }

        public int DayCheck
        {
            get { return dayCheck; }
        }

        public int LastCheckYear
        {
            get { return lastCheckYear; }
        }

        public int LastCheckMonth
        {
            get { return lastCheckMonth; }
        }

        public int LastCheckDay
        {
            get { return lastCheckDay; }
        }

        public int LastDelayYear
        {
            get { return lastDelayYear; }
        }

        public int LastDelayMonth
        {
            get { return lastDelayMonth; }
        }

        public int LastDelayDay
        {
            get { return lastDelayDay; }
        }

        public int DelayUpdateDay
        {
            get { return delayUpdateDay; }
        }

        public int DelayNums
        {
            get { return delayNums; }
        }

        public string DownloadPath
        {
            get { return downloadPath; }
        }

        public string IgnoreVersion
        {
            get { return ignoreVersion; }
        }

        /// <summary>
        /// Returns without changing any field when the product root key is missing under HKCU.
        /// Every value is stored as a string. A missing or empty numeric value is replaced by its
        /// fallback and written back before int.Parse, and a non-numeric stored value makes
        /// int.Parse throw.
        /// </summary>
        public void LoadSettingRegreditCfg()        
        {
            RegistryKey registryKeyZALDELIX = Registry.CurrentUser.OpenSubKey(LocalConfig.Instance.ProductRegistryRootKey);
            if (registryKeyZALDELIX == null)
            {
                return;
            }

            subKey = LocalConfig.Instance.ProductRegistryRootKey + "\\Settings\\UserConfig\\OnlineUpdate";
            RegistryKey registry = Registry.CurrentUser.OpenSubKey(subKey, true);
            if (registry == null)
            {
                // create RegistryKey
                registry = Registry.CurrentUser.CreateSubKey(subKey);

                // First-run seed: autoState "1" turns automatic checks on and dayCheck "0" selects
                // AutoCheckDay. The reads below then pick these values up.
                registry.SetValue(nameof(autoState), "1");
                registry.SetValue(nameof(dayCheck), "0");
                registry.SetValue(nameof(ignoreVersion), "");
                registry.SetValue(nameof(downloadPath), Path.GetTempPath() + defaultDownloadPath);
                registry.SetValue(nameof(lastCheckYear), "2023");
                registry.SetValue(nameof(lastCheckMonth), "8");
                registry.SetValue(nameof(lastCheckDay), "18");
                registry.SetValue(nameof(lastDelayYear), "2023");
                registry.SetValue(nameof(lastDelayMonth), "8");
                registry.SetValue(nameof(lastDelayDay), "18");

                registry.SetValue(nameof(delayUpdateDay), "0");
                registry.SetValue(nameof(delayNums), "0");
            }

            // These two values have no fallback, so a missing registry value leaves the field
            // null.
            ignoreVersion = (string)registry.GetValue(nameof(ignoreVersion));
            downloadPath = (string)registry.GetValue(nameof(downloadPath));
            string strautoState = (string)registry.GetValue(nameof(autoState));
            if (string.IsNullOrEmpty(strautoState))
            {
                strautoState = "1";
                registry.SetValue(nameof(autoState), strautoState);
            }

            string strdayCheck = (string)registry.GetValue(nameof(dayCheck));
            if (string.IsNullOrEmpty(strdayCheck))
            {
                strdayCheck = "0";
                registry.SetValue(nameof(dayCheck), strdayCheck);
            }

            string strlastCheckYear = (string)registry.GetValue(nameof(lastCheckYear));        
            if (string.IsNullOrEmpty(strlastCheckYear))
            {
                strlastCheckYear = "2023";
                registry.SetValue(nameof(lastCheckYear), strlastCheckYear);
            }

            string strlastCheckMonth = (string)registry.GetValue(nameof(lastCheckMonth));
            if (string.IsNullOrEmpty(strlastCheckMonth))
            {
                strlastCheckMonth = "8";
                registry.SetValue(nameof(lastCheckMonth), strlastCheckMonth);
            }

            string strlastCheckDay = (string)registry.GetValue(nameof(lastCheckDay));      
            if (string.IsNullOrEmpty(strlastCheckDay))
            {
                strlastCheckDay = "18";
                registry.SetValue(nameof(lastCheckDay), strlastCheckDay);
            }

            autoState = int.Parse(strautoState);
            dayCheck = int.Parse(strdayCheck);
            lastCheckYear = int.Parse(strlastCheckYear);
            lastCheckMonth = int.Parse(strlastCheckMonth);
            lastCheckDay = int.Parse(strlastCheckDay);

            string strlastDelayYear = (string)registry.GetValue(nameof(lastDelayYear));
            if (string.IsNullOrEmpty(strlastDelayYear))
            {
                strlastDelayYear = "2025";
                registry.SetValue(nameof(lastDelayYear), strlastDelayYear);
            }

            string strlastDelayMonth = (string)registry.GetValue(nameof(lastDelayMonth));
            if (string.IsNullOrEmpty(strlastDelayMonth))
            {
                strlastDelayMonth = "6";
                registry.SetValue(nameof(lastDelayMonth), strlastDelayMonth);
            }

            string strlastDelayDay = (string)registry.GetValue(nameof(lastDelayDay));
            if (string.IsNullOrEmpty(strlastDelayDay))
            {
                strlastDelayDay = "6";
                registry.SetValue(nameof(lastDelayDay), strlastDelayDay);
            }

            string strdelayUpdateDay = (string)registry.GetValue(nameof(delayUpdateDay));
            if (string.IsNullOrEmpty(strdelayUpdateDay))
            {
                strdelayUpdateDay = "0";
                registry.SetValue(nameof(delayUpdateDay), strdelayUpdateDay);
            }

            string strdelayNums = (string)registry.GetValue(nameof(delayNums));
            if (string.IsNullOrEmpty(strdelayNums))
            {
                strdelayNums = "0";
                registry.SetValue(nameof(delayNums), strdelayNums);
            }

            lastDelayYear = int.Parse(strlastDelayYear);
            lastDelayMonth = int.Parse(strlastDelayMonth);
            lastDelayDay = int.Parse(strlastDelayDay);

            delayUpdateDay = int.Parse(strdelayUpdateDay);
            delayNums = int.Parse(strdelayNums);

            registry.Close();
        }

        /// <summary>
        /// Reads the Location value from the product root key under HKLM, not HKCU. A missing key
        /// gives an empty string, and a missing value gives null.
        /// </summary>
        public string GetZALDELIXLocation()
        {
            string value = string.Empty;
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(LocalConfig.Instance.ProductRegistryRootKey);
            if (registryKey == null)
            {
                return value;
            }

            value = (string)registryKey.GetValue("Location");

            return value;
        }

        /// <summary>
        /// Persists only autoState, dayCheck and the last-check date. The delay fields,
        /// downloadPath and ignoreVersion are not written here.
        /// </summary>
        public void SaveSettingRegreditCfg()
        {
            if (string.IsNullOrEmpty(subKey))
            {
                return;
            }

            RegistryKey registry = Registry.CurrentUser.OpenSubKey(subKey, true);
            if (registry == null)
            {
                return;
            }

            registry.SetValue("autoState", autoState.ToString());
            registry.SetValue("dayCheck", dayCheck.ToString());
            registry.SetValue("lastCheckYear", lastCheckYear.ToString());
            registry.SetValue("lastCheckMonth", lastCheckMonth.ToString());
            registry.SetValue("lastCheckDay", lastCheckDay.ToString());
            registry.Close();
        }

        public void SetCheckFrequency(int iAutoState, int iDayCheck)
        {
            autoState = iAutoState;
            dayCheck = iDayCheck;
            SaveSettingRegreditCfg();
        }

        /// <summary>
        /// Stamps today's local date, which CheckAutoUpdate later measures its interval from.
        /// </summary>
        public void SetLastCheckTime()
        {
            DateTime time = DateTime.Now;
            lastCheckYear = time.Year;
            lastCheckMonth = time.Month;
            lastCheckDay = time.Day;
            SaveSettingRegreditCfg();
        }

        /// <summary>
        /// Adds the Version of each entry not flagged BUpdHost to the registry ignoreVersion value
        /// as a semicolon-separated list. The value is reread on every iteration, so versions
        /// written earlier in the loop are seen. Example: a stored "1.1" with entries 1.2 and 1.3
        /// becomes "1.1;1.2" and then "1.1;1.2;1.3". A version already contained as a substring is
        /// not added.
        /// </summary>
        public void IgnoreUpdate()
        {
            RegistryKey registry = Registry.CurrentUser.OpenSubKey(subKey, true);
            if (registry == null)
            {
                return;
            }

            foreach (var data in UpdateConfig.Instance.UpdataInfoDictionary)
            {
                if(data.Value.BUpdHost)
                {
                    continue;
                }

                ignoreVersion = (string)registry.GetValue("ignoreVersion");
                if (string.IsNullOrEmpty(ignoreVersion))
                {
                    registry.SetValue("ignoreVersion", data.Value.Version);
                }
                else if (!ignoreVersion.Contains(data.Value.Version))
                {
                    registry.SetValue("ignoreVersion", ignoreVersion + ";" + data.Value.Version);
                }
            }

            registry.Close();
        }

        /// <summary>
        /// Does nothing when the cached ignoreVersion is null or empty; otherwise it blanks both
        /// the field and the registry value.
        /// </summary>
        public void ClearIgnoreVersionRegreditCfg()
        {
            RegistryKey registry = Registry.CurrentUser.OpenSubKey(subKey, true);
            if (registry == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(ignoreVersion))
            {
                return;
            }

            ignoreVersion = string.Empty;
            registry.SetValue("ignoreVersion", ignoreVersion);

            registry.Close();
        }

        /// <summary>
        /// Writes, in a fixed order, five Int32 values and then two length-prefixed strings, with
        /// nulls stored as empty. The file name is this.ToString(), which without an override is
        /// the full type name. Deserialize must read in exactly this order.
        /// </summary>
        public void Serialize()
        {
            //序列化对象到文件  
            string filePath =  Path.Combine(LocalConfig.Instance.GetSystemTempPath(), LocalConfig.Instance.ZALDELIXSerializeTemp) + Path.DirectorySeparatorChar;
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }

            string destinationTempPath = filePath + this.ToString();
            using (Stream stream = new FileStream(destinationTempPath, FileMode.Create))
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(autoState);
                writer.Write(dayCheck);
                writer.Write(lastCheckDay);
                writer.Write(lastCheckMonth);
                writer.Write(lastCheckYear);
                writer.Write(downloadPath ?? string.Empty);
                writer.Write(ignoreVersion ?? string.Empty);
            }
        }

        // 返回是否发现缓存文件
        public bool Deserialize()
        {
            // Returns false only when the folder is missing. A missing file makes FileMode.Open
            // throw, and a shorter file makes the reads throw EndOfStreamException. The delay
            // fields are not restored.
            string filePath = Path.Combine(LocalConfig.Instance.GetSystemTempPath(), LocalConfig.Instance.ZALDELIXSerializeTemp) + Path.DirectorySeparatorChar;
            if (!Directory.Exists(filePath))
            {
                return false;
            }

            string destinationTempPath = filePath + this.ToString();
            using (Stream stream = new FileStream(destinationTempPath, FileMode.Open))
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8))
            {
                autoState = reader.ReadInt32();
                dayCheck = reader.ReadInt32();
                lastCheckDay = reader.ReadInt32();
                lastCheckMonth = reader.ReadInt32();
                lastCheckYear = reader.ReadInt32();
                downloadPath = reader.ReadString();
                ignoreVersion = reader.ReadString();
            }

            return true;
        }
    }
}
