/*
 * Converts Unix timestamps to local time and holds the shared string constants that the Baidu
 * client classes use. The constants are the app root folder, the path separator, and the JSON
 * field and query-parameter names for the personal cloud storage REST calls. BaiduTemplate uses
 * them to build query strings and JSON bodies, and PathObject uses the separator.
 */
using System;

namespace PelmeTor {

    public static class BaiduUtility
    {
        /// <summary>
        /// Adds the seconds to 1970-01-01, then adds this machine's UTC offset for that moment. For
        /// example, 3600 gives 01:00, which becomes 09:00 at UTC+8. A negative value gives a time
        /// before 1970.
        /// </summary>
        public static DateTime GetDateTime(int second)
        {
            DateTime dt = new DateTime(1970, 1, 1) + new TimeSpan(0, 0, second);
            TimeSpan diff = TimeZone.CurrentTimeZone.GetUtcOffset(dt);
            return (dt + diff);
        }

        /// <summary>
        /// Root folder path under which this app's files live on the cloud storage.
        /// </summary>
        public readonly static string s_sAppRoot = "/apps/ZALDELIX";

        public readonly static char s_cPathSeperator = '/';

        public readonly static string s_sPathSeperator = "/";

        /// <summary>
        /// The names from here on are JSON field names and query keys shared by requests and
        /// replies, such as "list" for the array in batch bodies and "fs_id" or "md5" in file
        /// metadata.
        /// </summary>
        public readonly static string s_sList = "list";

        public readonly static string s_sExtra = "extra";

        public readonly static string s_sFileId = "fs_id";

        public readonly static string s_sFilePath = "path";

        public readonly static string s_sFileSize = "size";

        public readonly static string s_sFileCreateTime = "ctime";

        public readonly static string s_sFileModifyTime = "mtime";

        public readonly static string s_sFileMD5 = "md5";

        public readonly static string s_sFileBlockList = "block_list";

        public readonly static string s_sIsDirectory = "isdir";

        public readonly static string s_sIsDelete = "isdelete";

        public readonly static string s_sHasSubDir = "ifhassubdir";

        public readonly static string s_sCursor = "cursor";

        /// <summary>
        /// Relative resource names that BaiduTemplate.BuildUri resolves against its base addresses,
        /// for example "file" becoming ".../rest/2.0/pcs/file".
        /// </summary>
        public readonly static string s_sScopeFile = "file";

        public readonly static string s_sScopeQuota = "quota";

        public readonly static string s_sAccessToken = "access_token";

        public readonly static string s_sMethod = "method";

        public readonly static string s_sParam = "param";

        public readonly static string s_sOnDup = "ondup";

        public readonly static string s_sType = "type";

        public readonly static string s_sBy = "by";

        public readonly static string s_sOrder = "order";

        public readonly static string s_sLimit = "limit";

        public readonly static string s_sFrom = "from";

        public readonly static string s_sTo = "to";

        public readonly static string s_sKeyword = "wd";
    }

}
