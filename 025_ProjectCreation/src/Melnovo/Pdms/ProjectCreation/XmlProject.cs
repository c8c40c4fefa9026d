using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security;
using Microsoft.Win32;
using System.Collections;

using System.Xml;
using System.Xml.Serialization;


namespace Melnovo.Pdms.ProjectCreation
{
    /// <summary>
    /// Class to serialise and Deserialize a Project to /from XML 
    /// </summary>
    public class XmlProject
    {
        #region Fields
        /// <summary>
        /// The m_ project
        /// </summary>
        private string m_Project;
        /// <summary>
        /// The m_ project code
        /// </summary>
        private string m_ProjectCode;
        /// <summary>
        /// The m_ project path
        /// </summary>
        private string m_ProjectPath;
        /// <summary>
        /// The m_ project number
        /// </summary>
        private string m_ProjectNumber;
        /// <summary>
        /// The m_ project name
        /// </summary>
        private string m_ProjectName;
        /// <summary>
        /// The m_ project description
        /// </summary>
        private string m_ProjectDescription;
        /// <summary>
        /// The m_ project message
        /// </summary>
        private string m_ProjectMessage;
        /// <summary>
        /// The m_ application marine type
        /// </summary>
        private bool m_ApplicationMarineType;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>The project.</value>
        [XmlElement("Project")]
        public string Project
        {
            // Each property's XmlElement name is the contract with saved files. The C# property
            // can be renamed freely, but the attribute string cannot.
            get { return m_Project; }
            set { m_Project = value; }
        }
        /// <summary>
        /// Gets or sets the project code.
        /// </summary>
        /// <value>The project code.</value>
        [XmlElement("Code")]
        public string ProjectCode
        {
            get { return m_ProjectCode; }
            set { m_ProjectCode = value; }
        }
        /// <summary>
        /// Gets or sets the project path.
        /// </summary>
        /// <value>The project path.</value>
        [XmlElement("Address")]
        public string ProjectPath
        {
            // Serialized as the element "Address" rather than "ProjectPath". Changing the element
            // name would stop existing XML files from loading this value.
            get { return m_ProjectPath; }
            set { m_ProjectPath = value; }
        }
        /// <summary>
        /// Gets or sets the project number.
        /// </summary>
        /// <value>The project number.</value>
        [XmlElement("Number")]
        public string ProjectNumber
        {
            get { return m_ProjectNumber; }
            set { m_ProjectNumber = value; }
        }
        /// <summary>
        /// Gets or sets the name of the project.
        /// </summary>
        /// <value>The name of the project.</value>
        [XmlElement("Name")]
        public string ProjectName
        {
            get { return m_ProjectName; }
            set { m_ProjectName = value; }
        }
        /// <summary>
        /// Gets or sets the project description.
        /// </summary>
        /// <value>The project description.</value>
        [XmlElement("Description")]
        public string ProjectDescription
        {
            get { return m_ProjectDescription; }
            set { m_ProjectDescription = value; }
        }
        /// <summary>
        /// Gets or sets the project message.
        /// </summary>
        /// <value>The project message.</value>
        [XmlElement("Message")]
        public string ProjectMessage
        {
            get { return m_ProjectMessage; }
            set { m_ProjectMessage = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [application marine type].
        /// </summary>
        /// <value><c>true</c> if [application marine type]; otherwise, <c>false</c>.</value>
        [XmlElement("ApplicationType")]
        public bool ApplicationMarineType
        {
            // Serialized as the element "ApplicationType" holding true or false. The element name
            // must stay stable for files that were already saved.
            get { return m_ApplicationMarineType; }
            set { m_ApplicationMarineType = value; }
        }
        #endregion

        #region Nested Type: XmlProject
        /// <summary>
        /// Initializes a new instance of the <see cref="XmlProject"/> class.
        /// </summary>
        public XmlProject()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlProject"/> class.
        /// </summary>
        /// <param name="strProject">The STR project.</param>
        /// <param name="strProjectCode">The STR project code.</param>
        /// <param name="strAddress">The STR address.</param>
        /// <param name="strProjectNumber">The STR project number.</param>
        /// <param name="strName">Name of the STR.</param>
        /// <param name="strDescription">The STR description.</param>
        /// <param name="strMessage">The STR message.</param>
        /// <param name="blApplicationType">if set to <c>true</c> [bl application type].</param>
        public XmlProject(string strProject, string strProjectCode, string strAddress, string strProjectNumber, string strName, string strDescription, string strMessage,bool blApplicationType)
        {
            // Copies the arguments in a fixed order, and strAddress goes to ProjectPath. Swapping
            // arguments of the same string type compiles without error, so keep the call sites in
            // this order.
            m_Project = strProject;
            m_ProjectCode = strProjectCode;
            m_ProjectPath = strAddress;
            m_ProjectNumber = strProjectNumber;
            m_ProjectName = strName;
            m_ProjectDescription = strDescription;
            m_ProjectMessage = strMessage;
            m_ApplicationMarineType = blApplicationType;
        }
        #endregion
    }
    #region Nested Type: XmlProjectList
    /// <summary>
 /// class to serialise and Deserialize projects list to/from XML
 /// </summary>
    [XmlRoot(Namespace = "www.projectlist.example", ElementName = "ProjectList")]
    public class XmlProjectList
    {
        /// <summary>
        /// The project list
        /// </summary>
        ArrayList ProjectList;

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>The project.</value>
        [System.Xml.Serialization.XmlElementAttribute("Project")]
        public XmlProject[] Project
        {
            get
            {
                // Returns a new array on every read, so editing the returned array does not change
                // the list. XmlSerializer reads this getter when writing the "Project" elements.
                XmlProject[] Projects = new XmlProject[ProjectList.Count];
                ProjectList.CopyTo(Projects);
                return Projects;
            }
            set
            {
                // A null assignment is ignored and leaves the current contents in place. Any
                // non-null array, including an empty one, replaces the list completely.
                if (value != null)
                {
                    // Clears the list first, so assigning twice does not duplicate entries.
                    // Deserialization sets this property from the "Project" elements found in the
                    // file.
                    ProjectList.Clear();
                    for (int Loop = 0; Loop < value.Length; Loop++)
                    {
                        // Every array element is stored, including null entries. A null entry
                        // later appears as null in the getter's array.
                        XmlProject Robot = (XmlProject)value[Loop];
                        ProjectList.Add(Robot);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlProjectList"/> class.
        /// </summary>
        public XmlProjectList()
        {
            // The list must exist before the Project property is used, because both the getter and
            // the setter dereference it. XmlSerializer also needs this public parameterless
            // constructor.
            ProjectList = new ArrayList();
        }

        /// <summary>
        /// Adds the item.
        /// </summary>
        /// <param name="Project">The project.</param>
        /// <returns>count of project list items</returns>
 
        public int AddItem(XmlProject Project)
        {
            // ArrayList.Add returns the zero-based index of the new item. After adding to an empty
            // list, the result is 0.
            return ProjectList.Add(Project);
        }

        /// <summary>
        /// Dels the item.
        /// </summary>
        /// <param name="i">i.</param>
        public void DelItem(int i)
        {
            // The index must be within 0 to Count-1, or ArgumentOutOfRangeException is thrown.
            // Later items shift down by one.
            ProjectList.RemoveAt(i);
        }
    }
    #endregion
}
