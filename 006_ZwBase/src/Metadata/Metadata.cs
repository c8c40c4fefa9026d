using System;
using System.Reflection;


namespace ZwBase.Metadata
{
    /// <summary>
    /// Program information service class
    /// </summary>
    [ProgramInfo("EvdeVio", "0.1")]
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ProgramInfo : System.Attribute
    {
        private readonly string m_author;
        private readonly string m_version;

        /// <summary>
        /// Stores author and version as given, with no checks, so null values are kept.
        /// </summary>
        public ProgramInfo(string author, string ver)
        {
            this.m_author = author;
            this.m_version = ver;
        }

        public string Author
        {
            get { return this.m_author; }
        }

        public string Version
        {
            get { return this.m_version; }
        }
    }

    /// <summary>
    /// assembly copyright info service class
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    [ProgramInfo("EvdeVio", "0.1")]
    public class Copyright : System.Attribute
    {
        private readonly string m_company;
        private readonly string m_statement;

        public Copyright(string com, string statement)
        {
            this.m_company = com;
            this.m_statement = statement;
        }

        public string Company
        {
            get { return this.m_company; }
        }

        public string Statement
        {
            get { return this.m_statement; }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [ProgramInfo("EvdeVio", "0.1")]
    public class FeaturesPlan : System.Attribute
    {
        /// <summary>
        /// Utility tells plans apart only by the features string. Codename, code, description and
        /// the constructing flag are stored for readers, but the helpers below do not use them.
        /// </summary>
        public FeaturesPlan(string features, string codename, int code, string desc, bool bInConstructing, string releaseDate)
        {
            this.m_featuresName = features;
            this.m_codename = codename;
            this.m_featuresCode = code;
            this.m_description = desc;
            this.m_bInConstructing = bInConstructing;
            // DateTime.Parse reads the text with the current culture. Text it cannot read throws
            // FormatException when the attribute is constructed, which is when reflection reads
            // it.
            this.m_datePlanToRelease = DateTime.Parse(releaseDate);
        }

        public string FeaturesName { get { return this.m_featuresName; } }
        public string Codename { get { return this.m_codename; } }
        public int Code { get { return this.m_featuresCode; } }
        public string Description { get { return this.m_description; } }
        public bool IsInConstructing { get { return this.m_bInConstructing; } }
        public DateTime ReleaseDate { get { return this.m_datePlanToRelease; } }

        private readonly string m_featuresName;          // the features description
        private readonly string m_codename;          // code name for features
        private readonly Int32 m_featuresCode;           // features uid
        private readonly string m_description;            // descript the features 
        private readonly bool m_bInConstructing;          // whether this features is in constructing
        private readonly DateTime m_datePlanToRelease;    // the time planned to release
    }

    /// <summary>
    /// Applied at assembly level, any number of times. Each instance names a type and the parent it
    /// is filed under.
    /// </summary>
    [ProgramInfo("EvdeVio", "0.1")]
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class TypeRegisterEntry : System.Attribute
    {
        /// <summary>
        /// The overloads differ only in how many custom strings they take, and any that are not
        /// given stay null.
        /// </summary>
        public TypeRegisterEntry(string typeName, string parentName)
        {
            this.Init(typeName, parentName, null, null, null);
        }

        public TypeRegisterEntry(string typeName, string parentName, string cust0)
        {
            this.Init(typeName, parentName, cust0, null, null);
        }

        public TypeRegisterEntry(string typeName, string parentName, string cust0, string cust1)
        {
            this.Init(typeName, parentName, cust0, cust1, null);
        }

        public TypeRegisterEntry(string typeName, string parentName, string cust0, string cust1, string cust2)
        {
            this.Init(typeName, parentName, cust0, cust1, cust2);
        }

        public string TypeName { get { return this.m_typeName; } }
        public string Custom0 { get { return this.m_custInfo0; } }
        public string Custom1 { get { return this.m_custInfo1; } }
        public string Custom2 { get { return this.m_custInfo2; } }

        /// <summary>
        /// Validation runs first, so an entry with an empty name is never registered. Registration
        /// runs last because RegisterType reads TypeName, which must already be set.
        /// </summary>
        private void Init(string typeName, string parentName, string cust0, string cust1, string cust2)
        {
            if (string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(parentName))
            {
                throw new InvalidArgException(this.GetType().FullName, "TypeRegisterEntry", "null or empty 'typeName,parentName'");
            }

            Assembly assembly = this.GetType().Assembly;
            if (null == assembly)
            {
                throw new AssemblyException(this.GetType().FullName, "TypeRegisterEntry", "unable to get excuting assembly");
            }

            this.m_typeName = typeName;
            this.m_custInfo0 = cust0;
            this.m_custInfo1 = cust1;
            this.m_custInfo2 = cust2;

            // The parent name is not stored on the entry and exists only as the outer key of the
            // table. Constructing an entry with the same names a second time, as a repeated
            // reflection read of the assembly's attributes does, throws MetadataException from
            // RegisterType.
            AssemblyEx.AssemblyTypeRegisterTable.RegisterType(parentName, this);
        }

        private string m_typeName;

        // store the customize data
        private string m_custInfo0;
        private string m_custInfo1;
        private string m_custInfo2;
    }
}

namespace ZwBase.Metadata
{
    /// <summary>
    /// Metdata utility class
    /// </summary>
    [ProgramInfo("EvdeVio", "0.1")]
    public static class Utility
    {
        /// <summary>
        /// getting the 'Features plan' of the current assmebly
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="features"></param>
        /// <returns>returns null if no 'Features plan' not set</returns>
        public static FeaturesPlan GetFeaturesPlans(System.Reflection.Assembly assembly, string features)
        {
            Attribute[] featuresPlans = Attribute.GetCustomAttributes(assembly, typeof(FeaturesPlan));
            if (null == featuresPlans || featuresPlans.Length <= 0)
            {
                return null;
            }

            FeaturesPlan fp = null;
            foreach (Attribute attr in featuresPlans)
            {
                if (null == attr)
                {
                    continue;
                }

                fp = attr as FeaturesPlan;
                // Names are compared with ordinal, case-sensitive equality, and the first matching
                // plan is returned even if later ones share the name.
                if (null != fp && fp.FeaturesName == features)
                {
                    return fp;
                }
            }

            return null;
        }

        /// <summary>
        /// checking if the work can be released by the datetime set
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="features"></param>
        /// <returns>if no 'Features plan' set,then return true,else return features' release state</returns>
        public static bool CheckFeaturesPlans(System.Reflection.Assembly assembly, string features)
        {
            // A feature with no plan counts as released. Otherwise the result is true only when
            // today is strictly later than the release date: false on the release day itself, true
            // the next day.
            FeaturesPlan fp = Utility.GetFeaturesPlans(assembly, features);
            if (null == fp)
            {
                return true;
            }

            return DateTime.Today > fp.ReleaseDate;
        }

        /// <summary>
        /// if the features released time isn't planed,examinating it and throwing a exception
        /// </summary>
        /// <param name="assembly">the assembly to retrieve</param>
        /// <param name="features">the feature name to verify</param>
        /// <param name="cls">the class name where calling this method</param>
        /// <param name="func">the function name where calling this method</param>
        public static void ThrowIfCheckFeaturesPlansFail(System.Reflection.Assembly assembly, string features, string cls, string func)
        {
            FeaturesPlan fp = Utility.GetFeaturesPlans(assembly, features);
            if (null == fp)
            {
                return;
            }

            // Throws only while the release date is after today. On the release day itself this
            // passes even though CheckFeaturesPlans returns false, and a feature with no plan
            // never throws.
            if (fp.ReleaseDate > DateTime.Today)
            {
                throw new FeaturesNotSupportedException(cls, func, features, fp.ReleaseDate);
            }
        }
    }
}
