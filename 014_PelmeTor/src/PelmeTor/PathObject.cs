/*
 * Splits a slash-separated storage path into a directory and a name at the last separator, and
 * joins them back with FullPath. For example, "/apps/a/b.txt" gives Directory "/apps/a" and Name
 * "b.txt".
 */
using System;

namespace PelmeTor {

    public class PathObject
    {
        #region constructor

        public PathObject(string path)
        {
            Initialize(path);
        }

        /// <summary>
        /// Stores both parts exactly as given, with no splitting or checks.
        /// </summary>
        public PathObject(string dir , string name)
        {
            m_dir = dir;
            m_name = name;
        }
        #endregion

        #region privates

        private void Initialize(string path)
        {
            // A trailing slash, as in "/apps/", leaves Name empty. A null path throws from
            // LastIndexOf.
            int index = path.LastIndexOf(s_sperater);
            if (index < 0)
            {
                // With no separator, FullPath later becomes "/" plus the name, so "b.txt" comes
                // back as "/b.txt".
                m_dir = string.Empty;
                m_name = path;
                return;
            }
            m_dir = path.Substring(0, index);
            m_name = path.Substring(index + 1);
        }
        #endregion

        #region variables

        private readonly static string s_sperater = BaiduUtility.s_sPathSeperator;

        private string m_dir;

        private string m_name;
        #endregion

        #region properties

        public string Directory
        {
            get { return m_dir; }
        }

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Always inserts one separator, so an empty Directory still yields a leading slash.
        /// </summary>
        public string FullPath
        {
            get { return Directory + s_sperater + Name; }
        }

        #endregion
    }
}
