/*
 * Holds the two shared path settings, the authorization file path and the product install path,
 * that callers pass to a configuration manager. An instance is built in one of three ways: with
 * defaults, from a string dictionary, or by .NET serialization. All three, and GetObjectData, use
 * the same two keys, so values carry over between the forms. SerializableParam builds a dictionary
 * copy of the fields on first read, and from then on both property setters write into that copy as
 * well.
 */
using System;
using System.Reflection;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;


namespace ZwRalbezoContract
{
	[Serializable]
	public class GlobalConfigerContext : ISerializable
	{
        // represents the global settings for sharing among configuration items.

        #region ctrs

        public GlobalConfigerContext()
        {
            // set default installation directory as path of assembly
            m_installPath = Assembly.GetCallingAssembly().Location;
            // Keeps only the directory, e.g. "C:\app\x.dll" becomes "C:\app".
            m_installPath = Path.GetDirectoryName(m_installPath);
        }

        public GlobalConfigerContext(Dictionary<string, string> data)
        {
            if (data == null)
            {
                // A null dictionary is rejected. A dictionary that lacks a key leaves that field
                // at string.Empty.
                throw new System.ArgumentNullException();
            }
            // The passed dictionary is not kept; SerializableParam builds its own copy later.
            m_seriParam = null;

            // deserialize meaningful data
            if (data.ContainsKey("AuthorizationFilePath"))
            {
                m_authFilePath = data["AuthorizationFilePath"];
            }
            if (data.ContainsKey("ProductInstallPath"))
            {
                m_installPath = data["ProductInstallPath"];
            }
        }

        #endregion

        #region ISerializable Members
        // deserialization constructor
        protected GlobalConfigerContext(SerializationInfo info, StreamingContext context)
		{
            m_seriParam = null;

			// Reads the keys written by GetObjectData.
			m_authFilePath = (string)info.GetString("AuthorizationFilePath");
            m_installPath = (string)info.GetString("ProductInstallPath");
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData( SerializationInfo info, StreamingContext context )
		{
            info.AddValue("AuthorizationFilePath", m_authFilePath);
            info.AddValue("ProductInstallPath", m_installPath);
		}
		#endregion

        #region private fields

        /// <summary>
        /// Both fields stay empty unless a constructor or setter assigns them.
        /// </summary>
        string m_authFilePath = string.Empty;
        string m_installPath = string.Empty;

        #endregion

        #region properties

        /// <summary>
        /// The explict authorization file path for machine-mode.
        /// </summary>
        public string AuthorizationFilePath
        {
            get
            {
                return m_authFilePath;
            }
            set
            {
                m_authFilePath = value;
                // The copy is updated only once SerializableParam has created it; before that
                // there is nothing to keep in sync.
                if (m_seriParam != null)
                {
                    m_seriParam["AuthorizationFilePath"] = value;
                }
            }
        }

        /// <summary>
        /// The explict path to locate the product installed.
        /// </summary>
        public string ProductInstallPath
        {
            get
            {
                return m_installPath;
            }
            set
            {
                m_installPath = value;
                if (m_seriParam != null)
                {
                    m_seriParam["ProductInstallPath"] = value;
                }
            }
        }

        /// <summary>
        /// To serialize this instance.
        /// </summary>
        public Dictionary<string, string> SerializableParam
        {
            get
            {
                // The dictionary is built once, and every later read returns the same instance.
                // Writing into it does not change the fields; only the setters push values the
                // other way.
                if (null == m_seriParam)
                {
                    m_seriParam = new Dictionary<string, string>();

                    m_seriParam.Add("AuthorizationFilePath", m_authFilePath);
                    m_seriParam.Add("ProductInstallPath", m_installPath);
                }
                return m_seriParam;
            }
        }

        private Dictionary<string, string> m_seriParam;

        #endregion

    }
}
