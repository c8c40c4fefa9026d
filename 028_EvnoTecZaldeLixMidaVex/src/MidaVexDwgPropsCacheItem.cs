/*
 * Takes a snapshot of a drawing database when constructed and serves it through read-only
 * properties. The snapshot covers file details, summary properties, total editing time and
 * user-defined properties. Nothing is refreshed after construction, so a changed drawing needs a
 * new item.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Internal;

using MidaVex.Properties;

namespace EvnoTec.ZaldeLix.MidaVex
{
    internal class MidaVexDwgPropsCacheItem
    {
        public string Filename
        {
            get { return m_strFilename; }
        }

        public string Directory
        {
            get { return m_strDirectory; }
        }

        public DateTime AccessTime
        {
            get { return m_dtAccess; }
        }

        public DateTime CreationTime
        {
            get { return m_dtCreate; }
        }

        public DateTime WriteTime
        {
            get { return m_dtWrite; }
        }

        public long Filesize
        {
            get { return m_nSize; }
        }

        public string DwgTitle
        {
            get { return m_strTitle; }
        }

        public string DwgSubject
        {
            get { return m_strSubject; }
        }

        public string DwgAuthor
        {
            get { return m_strAuthor; }
        }

        public string DwgKeywords
        {
            get { return m_strKeywords; }
        }

        public string DwgComments
        {
            get { return m_strComments; }
        }

        public string DwgHyperlinkBase
        {
            get { return m_strHyperlinkBase; }
        }

        public string DwgLastSavedBy
        {
            get { return m_strLastSavedBy; }
        }

        public string DwgRevisionNumber
        {
            get { return m_strRevisionNumber; }
        }

        /// <summary>
        /// Holds the value returned by Utils.GetTotalEditTime as a double, with no conversion
        /// applied here.
        /// </summary>
        public double DwgTotalEditingTime
        {
            get { return m_dTotalDays; }
        }

        public Dictionary<string, string> CustomProperties
        {
            get { return m_customProps; }
        }

        /// <summary>
        /// Throws ArgumentNullException for a null database. The file fields are filled only when
        /// the database's file name is non-empty and the file exists; otherwise they keep their
        /// default values, such as null names and a size of 0.
        /// </summary>
        public MidaVexDwgPropsCacheItem(Database db)
        {
            if (null == db)
            {
                throw new ArgumentNullException("db");
            }

            //////////////////////////// - Dwg Properties - ////////////////////////////

            //Get this dwg's File Properties :
            string strFilename = MidaVexUtils.GetDatabaseFilename(db);
            if (!string.IsNullOrEmpty(strFilename))
            {
                FileInfo fi = new FileInfo(strFilename);
                if (null != fi && fi.Exists)
                {
                    // Name holds only the file name and DirectoryName holds only the folder, so
                    // the full path is the two combined.
                    m_strFilename = fi.Name;
                    m_strDirectory = fi.DirectoryName;
                    m_dtAccess = fi.LastAccessTime;
                    m_dtCreate = fi.CreationTime;
                    m_dtWrite = fi.LastWriteTime;
                    m_nSize = fi.Length;
                }
            }

            //Get this dwg's Property Info :
            DatabaseSummaryInfo Info = db.SummaryInfo;
            m_strTitle = Info.Title;
            m_strSubject = Info.Subject;
            m_strAuthor = Info.Author;
            m_strKeywords = Info.Keywords;
            m_strComments = Info.Comments;
            m_strHyperlinkBase = Info.HyperlinkBase;
            m_strLastSavedBy = Info.LastSavedBy;
            m_strRevisionNumber = Info.RevisionNumber;

            //Get this dwg's total edit time.
            m_dTotalDays = Utils.GetTotalEditTime(db);

            //Get this dwg's User-Defined Properties :
            IDictionaryEnumerator customProperties = Info.CustomProperties;
            // Keys and values are stored through ToString, and a repeated key keeps the last value
            // read.
            while (customProperties.MoveNext())
            {
                if (null == m_customProps)
                {
                    m_customProps = new Dictionary<string, string>();
                }
                m_customProps[customProperties.Key.ToString()] = customProperties.Value.ToString();
            }
        }

        /// <summary>
        /// Returns the stored value for an exact, case-sensitive key match, or an empty string when
        /// the drawing has no such custom property.
        /// </summary>
        public string GetCustomProperty(string key)
        {
            if (m_customProps.ContainsKey(key))
            {
                return m_customProps[key];
            }
            return string.Empty;
        }

        private string m_strFilename;
        private string m_strDirectory;
        private DateTime m_dtAccess;
        private DateTime m_dtCreate;
        private DateTime m_dtWrite;
        private long m_nSize;
        private string m_strTitle;
        private string m_strSubject;
        private string m_strAuthor;
        private string m_strKeywords;
        private string m_strComments;
        private string m_strHyperlinkBase;
        private string m_strLastSavedBy;
        private string m_strRevisionNumber;
        private double m_dTotalDays;
        /// <summary>
        /// Starts empty rather than null, so CustomProperties and GetCustomProperty work for a
        /// drawing with no user-defined properties.
        /// </summary>
        private Dictionary<string, string> m_customProps = new Dictionary<string, string>();
    }
}
