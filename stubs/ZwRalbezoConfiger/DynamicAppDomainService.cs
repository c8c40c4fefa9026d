// Stand-in for ZwRalbezoConfiger's settings component, which 016's loader starts in an AppDomain of
// its own: the service that makes the configuration manager, and the manager, which keeps its
// settings in a TOML file of "key = value" lines (strings, true/false, arrays of strings). The
// cloud sign-in is not rebuilt: RequireAuthorization refuses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ZwRalbezoContract;

namespace ZwRalbezoConfiger
{
    public class DynamicAppDomainService : MarshalByRefObject, IDynamicAppDomainService
    {
        private ConfigManager manager;

        public IConfigManager Create(string cfgFilePath, GlobalConfigerContext ctx, string LanguageString)
        {
            if (string.IsNullOrEmpty(cfgFilePath))
                cfgFilePath = Path.Combine(ctx.ProductInstallPath, "..", "user", "ralbezo.toml");
            manager = new ConfigManager(cfgFilePath, ctx);
            return manager;
        }

        public IConfigManager Instance() => manager;

        public void Release() => manager = null;

        /// <summary>The name of the AppDomain the service runs in.</summary>
        public string DomainName => AppDomain.CurrentDomain.FriendlyName;
    }

    public class ConfigManager : MarshalByRefObject, IConfigManager
    {
        private const int ERROR_ACCESS_DENIED = 5;
        private const int ERROR_INVALID_DATA = 13;
        private readonly string file;
        private Dictionary<string, string> values;
        private int lastError;

        public ConfigManager(string file, GlobalConfigerContext ctx)
        {
            this.file = file;
            GlobalContext = ctx;
            DiscardSettings();
        }

        private static string Unquote(string value) => value.Trim().Trim('"');

        private string Get(string key, string fallback = "") => values.TryGetValue(key, out string value) ? value : fallback;

        private bool GetBool(string key) => Get(key, "false") == "true";

        public IList<string> Providers => Get("providers", "[]").Trim('[', ']').Split(',').Select(Unquote).Where(p => p.Length > 0).ToList();

        public bool IsRalbezoEnabled { get => GetBool("enabled"); set => values["enabled"] = value ? "true" : "false"; }

        public bool SyncCustomSettings { get => GetBool("sync_custom_settings"); set => values["sync_custom_settings"] = value ? "true" : "false"; }

        public string ActiveProvider { get => Unquote(Get("active_provider")); set => values["active_provider"] = "\"" + value + "\""; }

        public bool IsAuthorizationRequired => AuthorizedUserInfo.Count == 0;

        public Dictionary<string, string> AuthorizedUserInfo { get; } = new Dictionary<string, string>();

        public GlobalConfigerContext GlobalContext { get; }

        public string SyncRootPath { get => Unquote(Get("sync_root")); set => values["sync_root"] = "\"" + value + "\""; }

        public void SetExtensions(bool bIgnore, string exts)
        {
            values["ignore_extensions"] = bIgnore ? "true" : "false";
            values["extensions"] = "[" + string.Join(", ", (exts ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(e => "\"" + e + "\"")) + "]";
        }

        public string GetUserInfoField(string fieldName) => AuthorizedUserInfo.TryGetValue(fieldName, out string value) ? value : "";

        public void GetUserInfoFieldSync(string fieldName, IntPtr callback)
        {
            if (callback != IntPtr.Zero)
                Marshal.GetDelegateForFunctionPointer<UserInfoCallback>(callback)(GetUserInfoField(fieldName));
        }

        public void SweepAutoRun() { }

        public bool RequireAuthorization(string pub, string priv)
        {
            lastError = ERROR_ACCESS_DENIED;
            return false;
        }

        public void MakeSynchronizePair(string provider1, string provider2) => values["sync_pair"] = "[\"" + provider1 + "\", \"" + provider2 + "\"]";

        public bool ValidateSettings()
        {
            bool valid = !IsRalbezoEnabled || (Providers.Contains(ActiveProvider) && !string.IsNullOrEmpty(SyncRootPath));
            lastError = valid ? 0 : ERROR_INVALID_DATA;
            return valid;
        }

        public void SaveSettings()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, values.Select(kv => kv.Key + " = " + kv.Value));
        }

        public void DiscardSettings()
        {
            values = new Dictionary<string, string>();
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.TrimStart().StartsWith("#"))
                    values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        public int GetLastErrorCode() => lastError;

        public void Logoff() => AuthorizedUserInfo.Clear();

        public string ShowCloudFolderBrowser(int parentWnd, string rootPath, string rootName) => rootPath;
    }
}
