using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Security;
using Microsoft.Win32;
using System.Collections;
using System.Data;

using System.Xml;
using System.Xml.Serialization;

namespace Melnovo.Pdms.ProjectCreation
{
    /// <summary>
    /// This class controls the Project varibles and Xml File
    /// </summary>
    public sealed class ProjectInfo
    {
        #region Constants
        /// <summary>
        /// The project indentifier identifier
        /// </summary>
        public const string ProjectIndentifierID = "000ID";
        /// <summary>
        /// The project indentifier
        /// </summary>
        public const string ProjectIndentifier = "000";
        #endregion

        #region Fields
        /// <summary>
        /// The m_ project
        /// </summary>
        static string m_Project;
        /// <summary>
        /// The m_ project code
        /// </summary>
        static string m_ProjectCode;
        /// <summary>
        /// The m_ project path
        /// </summary>
        static string m_ProjectPath;
        /// <summary>
        /// The m_ project number
        /// </summary>
        static string m_ProjectNumber;
        /// <summary>
        /// The m_ project name
        /// </summary>
        static string m_ProjectName;
        /// <summary>
        /// The m_ project description
        /// </summary>
        static string m_ProjectDescription;
        /// <summary>
        /// The m_ project message
        /// </summary>
        static string m_ProjectMessage;
        /// <summary>
        /// The m_ project variable
        /// </summary>
        static DataTable m_ProjectVariable;
        /// <summary>
        /// The m_ extra project variable
        /// </summary>
        static DataTable m_ExtraProjectVariable;
        /// <summary>
        /// The m_ extra project area
        /// </summary>
        static int m_ExtraProjectArea;
        /// <summary>
        /// The m_ xml file name path
        /// </summary>
        static string m_XmlFileNamePath;
        /// <summary>
        /// The G application name
        /// </summary>
        public static string GApplicationName = string.Empty;

        public static string strPdmsEvars = string.Empty;
        public static bool marineEnvSetuUp = false;

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>The project.</value>
        public static string Project
        {
            // All state in this class is static and shared by every caller. The private
            // constructor prevents instances, so the wizard reads and writes these values in one
            // place.
            get { return ProjectInfo.m_Project; }
            set { ProjectInfo.m_Project = value; }
        }
        /// <summary>
        /// Gets or sets the project code.
        /// </summary>
        /// <value>The project code.</value>
        public static string ProjectCode
        {
            get { return ProjectInfo.m_ProjectCode; }
            set { ProjectInfo.m_ProjectCode = value; }
        }
        /// <summary>
        /// Gets or sets the project path.
        /// </summary>
        /// <value>The project path.</value>
        public static string ProjectPath
        {
            get { return ProjectInfo.m_ProjectPath; }
            set { ProjectInfo.m_ProjectPath = value; }
        }
        /// <summary>
        /// Gets or sets the project number.
        /// </summary>
        /// <value>The project number.</value>
        public static string ProjectNumber
        {
            get { return ProjectInfo.m_ProjectNumber; }
            set { ProjectInfo.m_ProjectNumber = value; }
        }
        /// <summary>
        /// Gets or sets the name of the project.
        /// </summary>
        /// <value>The name of the project.</value>
        public static string ProjectName
        {
            get { return ProjectInfo.m_ProjectName; }
            set { ProjectInfo.m_ProjectName = value; }
        }
        /// <summary>
        /// Gets or sets the project description.
        /// </summary>
        /// <value>The project description.</value>
        public static string ProjectDescription
        {
            get { return ProjectInfo.m_ProjectDescription; }
            set { ProjectInfo.m_ProjectDescription = value; }
        }
        /// <summary>
        /// Gets or sets the project message.
        /// </summary>
        /// <value>The project message.</value>
        public static string ProjectMessage
        {
            get { return ProjectInfo.m_ProjectMessage; }
            set { ProjectInfo.m_ProjectMessage = value; }
        }
        /// <summary>
        /// Gets or sets the project variable.
        /// </summary>
        /// <value>The project variable.</value>
        public static DataTable ProjectVariable
        {
            // Returns the same DataTable reference that was stored, so changes made by a caller
            // are seen by all other callers.
            get { return ProjectInfo.m_ProjectVariable; }
            set { ProjectInfo.m_ProjectVariable = value; }
        }
        /// <summary>
        /// Gets or sets the extra project variable.
        /// </summary>
        /// <value>The extra project variable.</value>
        public static DataTable ExtraProjectVariable
        {
            get { return ProjectInfo.m_ExtraProjectVariable; }
            set { ProjectInfo.m_ExtraProjectVariable = value; }
        }
        /// <summary>
        /// Gets or sets the extra project area.
        /// </summary>
        /// <value>The extra project area.</value>
        public static int ExtraProjectArea
        {
            get { return ProjectInfo.m_ExtraProjectArea; }
            set { ProjectInfo.m_ExtraProjectArea = value; }
        }
        /// <summary>
        /// Gets or sets the xml file name path.
        /// </summary>
        /// <value>The xml file name path.</value>
        public static string XmlFileNamePath
        {
            // Stores the location used when saving or loading an XmlProjectList. Nothing here
            // checks that the file exists.
            get { return ProjectInfo.m_XmlFileNamePath; }
            set { ProjectInfo.m_XmlFileNamePath = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [application marine type].
        /// </summary>
        /// <value><c>true</c> if [application marine type]; otherwise, <c>false</c>.</value>
        public static bool ApplicationMarineType
        {
            get { return ProjectInfo.m_ApplicationMarineType; }
            set { ProjectInfo.m_ApplicationMarineType = value; }
        }

        /// <summary>
        /// Starts as true, so the wizard assumes the marine application type until something sets
        /// it otherwise.
        /// </summary>
        private static bool m_ApplicationMarineType = true;
        #endregion

        #region Initializing
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectInfo"/> class.
        /// </summary>
        private ProjectInfo()
        {
        }

        /// <summary>
        /// Shared table that gets no columns until Initialize runs. Rows cannot use the column
        /// names below before that call.
        /// </summary>
        public static DataTable HulSetUp = new DataTable();
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Initialize()
        {
            // Call Initialize only once. Adding a column whose name already exists in the table
            // throws DuplicateNameException.
            HulSetUp.Columns.Add(new DataColumn("000PathValue"));
            HulSetUp.Columns.Add(new DataColumn("MARPathValue"));
            HulSetUp.Columns.Add(new DataColumn("ProjectPathValue"));
        }
        #endregion

        /// <summary>
        /// Checks the eVARS.
        /// </summary>
        /// <returns>true, if existed a project with same name, othersie false</returns>
        public static bool CheckEvars()
        {
            // Collects candidate project variables as (Project, Path) rows so that
            // DataTable.Select can filter them with a LIKE expression below.
            DataTable ProjectDevevelop = new DataTable("DefaultProject");
            ProjectDevevelop.Columns.Add(new DataColumn("Project"));
            ProjectDevevelop.Columns.Add(new DataColumn("Path"));

            IDictionary Eanvironments = System.Environment.GetEnvironmentVariables();

            // Walks every environment variable of the current process. An empty environment leaves
            // the table empty, and the method returns false.
            foreach (DictionaryEntry EVars in Eanvironments)
            {

                // Keeps only variables whose value is an existing directory. Directory.Exists
                // returns false for values that are not paths, so arbitrary variables are dropped
                // without throwing.
                if (!Directory.Exists(EVars.Value.ToString()))
                {

                }
                else if (EVars.Key.ToString().Length == 6 || EVars.Key.ToString().Length == 8)
                {

                    DataRow newEvars = ProjectDevevelop.NewRow();
                    newEvars["Project"] = EVars.Key;
                    newEvars["Path"] = EVars.Value;
                    ProjectDevevelop.Rows.Add(newEvars);
                }
            }//end for each

            // '%' is the LIKE wildcard, so this matches keys ending in ProjectIndentifier or
            // ProjectIndentifierID. DataTable comparisons are case-insensitive unless
            // CaseSensitive is set.
            string w1 = "Project LIKE '%000' or Project LIKE '%000ID'";
            DataRow[] rows = ProjectDevevelop.Select(w1);
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow dr = rows[i];
                // Cuts the key from its first '0' to its end. For ABC000 this gives "000", and for
                // ABC000ID it gives "000ID". A prefix that itself contains a '0', as in A0C000,
                // gives "0C000" instead.
                int indexValue = dr.ItemArray[0].ToString().IndexOf("0");
                int lengthOfEvar = dr.ItemArray[0].ToString().Length - indexValue;
                // Returns true on the first match with ProjectInfo.Project. If Project is null, no
                // key ever matches.
                if (dr.ItemArray[0].ToString().Substring(indexValue, lengthOfEvar) == ProjectInfo.Project)
                {
                    return true;
                }
            }
            // Reached when no key qualifies or none matches the current project.
            return false;
        }
    }
}
