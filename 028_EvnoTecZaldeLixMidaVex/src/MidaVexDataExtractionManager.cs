/*
 * Holds one data-extraction setup, made of an extractor, a refine data table report, output
 * settings and wizard settings, and saves it to or loads it from an XML file. Load and FromFile
 * position a reader on the root element, and ReadXml sends each child element by name to the
 * matching part's own ReadXml. Save writes the root element, and WriteXml writes each part inside
 * its own named element in a fixed order. FromZexFile reads a legacy document into a separate
 * settings object, which makes IsFromZex true, and copies that object's table title into the
 * output settings.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Windows.Data;
using EvnoTec.ZaldeLix.ApplicationServices;


namespace EvnoTec.ZaldeLix.MidaVex
{
    public class MidaVexDataExtractionManager : IXmlSerializable
    {
        private String m_filename;
        private Version m_version;
        /// <summary>
        /// Taken from the VERLAN system variable in Clear and replaced by the LanguageVersion
        /// element when a file is read.
        /// </summary>
        private String m_orignalLanguageVersion;
        private MidaVexDataExtractor m_dataExtractor;
        private MidaVexRefineDataTable m_report;
        private MidaVexOutputSettings m_outputSettings;
        private MidaVexDataExtractionSettings m_dataExtractionSettings;
        /// <summary>
        /// Stays null until FromZexFile runs, and Clear does not reset it, so IsFromZex stays true
        /// after a Clear.
        /// </summary>
        private MidaVexLegacyDataExtractionSettings m_legacyExtractionSettings;

        public String Filename
        {
            get
            {
                return m_filename;
            }
            set
            {
                m_filename = value;
            }
        }
        /// <summary>
        /// After a load this holds the file's Version element if it parses, but WriteXml ignores
        /// this value.
        /// </summary>
        public Version Version { get { return m_version; } }

        public String OriginalLanguageVersion { get { return m_orignalLanguageVersion; } }
        public MidaVexDataExtractor DrawingDataExtractor { get { return m_dataExtractor; } }
        public MidaVexRefineDataTable Report 
        { 
            get 
            { 
                return m_report; 
            } 
            set 
            { 
                m_report = value; 
            } 
        }

        public MidaVexOutputSettings OutputSettings
        {
            get
            {
                return m_outputSettings;
            }
            set
            {
                m_outputSettings = value;
            }
        }
        public MidaVexDataExtractionSettings WizardSettings { get { return m_dataExtractionSettings; } }
        public Boolean IsFromZex { get { return m_legacyExtractionSettings != null; } }
        public MidaVexLegacyDataExtractionSettings LegacyExtractionSettings { get { return m_legacyExtractionSettings; } }

        /// <summary>
        /// The format version written on every save, whatever version was loaded.
        /// </summary>
        static private Version ms_currentVersion = new Version("1.0.0.0");

        static public MidaVexDataExtractionManager WorkingExtractionSettings { get; set; }

        public MidaVexDataExtractionManager()
        {
            Clear();
        }

        public void Clear()
        {
            m_version = ms_currentVersion;
            // The "as string" cast yields null if the variable's value is not a string.
            m_orignalLanguageVersion = EvnoTec.ZaldeLix.ApplicationServices.Core.Application.GetSystemVariable("VERLAN") as string;
            // The extractor is given this manager when it is created.
            m_dataExtractor = new MidaVexDataExtractor(this);
            m_report = new MidaVexRefineDataTable();
            m_outputSettings = new MidaVexOutputSettings();
            m_dataExtractionSettings = new MidaVexDataExtractionSettings();
        }

        /// <summary>
        /// Exceptions from Load are not caught here and reach the caller.
        /// </summary>
        static public MidaVexDataExtractionManager FromFile(String filename)
        {
            MidaVexDataExtractionManager manager = new MidaVexDataExtractionManager();

            manager.Load(filename);

            return manager;
        }

        public void FromZexFile(String filename)
        {
            // The same reader settings are used for both attempts below.
            XmlReaderSettings settings = new XmlReaderSettings()
            {
                IgnoreWhitespace = true,
                IgnoreComments = true,
                IgnoreProcessingInstructions = true
            };
            try 
            { 
                // A fresh object per attempt, so nothing half-read from a failed first parse
                // carries over.
                m_legacyExtractionSettings = new MidaVexLegacyDataExtractionSettings();

                using (XmlReader reader = XmlReader.Create(filename, settings))
                {
                    reader.MoveToContent();
                    m_legacyExtractionSettings.ReadXml(reader);
                }
            }
            catch (XmlException)
            {
                // On an XmlException the file is read again, this time decoded with
                // Encoding.Default instead of the encoding XmlReader detects. Exceptions thrown
                // during this retry are not handled by the catch below.
                m_legacyExtractionSettings = new MidaVexLegacyDataExtractionSettings();

                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                    {
                        using (XmlReader reader = XmlReader.Create(sr, settings))
                        {
                            reader.MoveToContent();
                            m_legacyExtractionSettings.ReadXml(reader);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any other failure goes to this handler, and the method then goes on to copy the
                // title.
                RibbonUpdataEngine.NetExceptionProcess(ex);
            }

            // This runs after the first attempt succeeds, after the retry, and after the general
            // handler, so the title is whatever the legacy object holds at that point.
            m_outputSettings.TableTitle = m_legacyExtractionSettings.OutputTableTitle;
        }

        public void Load(String filename)
        {
            // Set before parsing, so the name is kept even when reading throws.
            Filename = filename;
            XmlReaderSettings settings = new XmlReaderSettings()
            {
                IgnoreWhitespace = true,
                IgnoreComments = true,
                IgnoreProcessingInstructions = true
            };
            using (XmlReader reader = XmlReader.Create(filename, settings))
            {
                // Puts the reader on the root element, which is the position ReadXml's first Read
                // expects.
                reader.MoveToContent();
                ReadXml(reader);
            }
        }

        public void Save(String filename)
        {
            // Drawing paths are made relative to the target file's folder before writing, so they
            // match where the file will be stored.
            DrawingDataExtractor.Settings.DrawingList.UpdateRelativePaths(Path.GetDirectoryName(filename));
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = true,
                IndentChars = "  ",
                NewLineChars = "\r\n",
                NewLineHandling = NewLineHandling.Replace,
                Encoding = Encoding.UTF8,
                NewLineOnAttributes = false,
            };
            using (XmlWriter writer = XmlWriter.Create(filename, settings))
            {
                // The root element is written here because WriteXml writes only the child
                // elements.
                writer.WriteStartElement("MidaVexDataExtractionManager");
                WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        public XmlSchema GetSchema()
        {
            return (null);
        }

        public void ReadXml(XmlReader reader)
        {
            reader.Read();

            // Ends at the root's end tag. Every branch must move the reader forward or the loop
            // never ends: ReadElementContentAsString and Skip consume the whole element, and each
            // part's ReadXml is expected to consume its own element.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                    continue;
                }

                switch (reader.Name)
                {
                    case "Version":
                        {
                            Version version;
                            // A Version value that does not parse leaves the current version in
                            // place.
                            if (Version.TryParse(reader.ReadElementContentAsString(), out version))
                                m_version = version;
                        }
                        break;
                    case "LanguageVersion":
                        m_orignalLanguageVersion = reader.ReadElementContentAsString();
                        break;
                    case "MidaVexDataExtractor":
                        m_dataExtractor.ReadXml(reader);
                        break;
                    case "MidaVexRefineDataTable":
                        m_report.ReadXml(reader);
                        break;
                    case "MidaVexOutputSettings":
                        m_outputSettings.ReadXml(reader);
                        break;
                    case "MidaVexDataExtractionSettings":
                        m_dataExtractionSettings.ReadXml(reader);
                        break;
                    // Unknown elements are skipped along with their children, so known elements
                    // after them are still read.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Consumes the root's end tag and leaves the reader just past it.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Version", ms_currentVersion.ToString());
            writer.WriteElementString("LanguageVersion", m_orignalLanguageVersion);

            // The wrapper element is written even when the part is null, so a reader always finds
            // all four elements. Each part's WriteXml writes only what goes inside its wrapper.
            writer.WriteStartElement("MidaVexDataExtractor");
            if (m_dataExtractor != null)
            {
                m_dataExtractor.WriteXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("MidaVexRefineDataTable");
            if (m_report != null)
            {
                m_report.WriteXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("MidaVexOutputSettings");
            if (m_outputSettings != null)
            {
                m_outputSettings.WriteXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("MidaVexDataExtractionSettings");
            if (m_dataExtractionSettings != null)
            {
                m_dataExtractionSettings.WriteXml(writer);
            }
            writer.WriteEndElement();
        }
    }
}
