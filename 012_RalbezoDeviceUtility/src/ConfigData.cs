/*
 * Carries a device's settings as public fields, as read by DeviceHelper.GetConfig, so device
 * constructors can take them in one object. It also keeps the original config section, so settings
 * without a field can still be looked up by name.
 */
using Spring.IO;

namespace Ralbezo.DeviceUtility
{
    public class ConfigData
    {
        private ZwRalbezoCore.IConfigSectionProtocol _config;

        public string id;
        public string name;
        public string path;
        public string desc;
        public string[] exts;
        public bool bIgnore;
        public bool bTopDirOnly;
        public bool bCanWrite;
        public bool bSyncDelete;
        public string appTokenFilePath;
        public string userTokenFilePath;

        public ConfigData(string _id,
            string _name,
            string _path,
            string _desc,
            string[] _exts,
            bool _bIgnore,
            bool _bTopDirOnly,
            bool _bCanWrite,
            bool _bSyncDelete,
            string _appTokenFilePath,
            string _userTokenFilePath,
            ZwRalbezoCore.IConfigSectionProtocol config)
        {
            this.id = _id;
            this.name = _name;
            this.path = _path;
            this.desc = _desc;
            this.exts = _exts;
            this.bIgnore = _bIgnore;
            this.bTopDirOnly = _bTopDirOnly;
            this.bCanWrite = _bCanWrite;
            this.bSyncDelete = _bSyncDelete;
            this.appTokenFilePath = _appTokenFilePath;
            this.userTokenFilePath = _userTokenFilePath;
            this._config = config;
        }

        /// <summary>
        /// Returns null for a null or empty name or when no section was given. Otherwise it asks
        /// the original section, so the result depends on its lookup.
        /// </summary>
        public string GetValueByName(string name)
        {
            if (string.IsNullOrEmpty(name) || _config == null) return null;

            return _config.GetItemValue(name);
        }
    }
}
