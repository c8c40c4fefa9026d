/*
 * Describes one folder entry: a folder reference, the live, subfolder and wildcard flags, and
 * lists of selected and unselected files. GetEnumerator resolves the folder against a root and
 * iterates matching files through MidaVexFloderIterator. WriteXml and ReadXml round-trip these
 * values by element name, and the read side accepts the elements in any order.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex
{
	public class MidaVexFolderInfo : IXmlSerializable
	{
		/// <summary>
		/// Stays null after the parameterless constructor until ReadXml creates it; it has no
		/// setter.
		/// </summary>
		private MidaVexFileInfo m_folder;
		private bool m_liveFolder, m_includeSubDirs, m_usingWildcard;
		private string m_wildcard;

		/// <summary>
		/// Exposed directly with setters; the drawing collection appends newly found files to this
		/// list.
		/// </summary>
		private List<MidaVexFileInfo> m_selectedFiles = new List<MidaVexFileInfo>();
		private List<MidaVexFileInfo> m_unselectedFiles = new List<MidaVexFileInfo>();

		public MidaVexFileInfo Folder
		{
			get { return m_folder; }
		}

		public bool LiveFolder
		{
			get { return m_liveFolder; }
			set { m_liveFolder = value; }
		}

		public bool IncludeSubFolders
		{
			get { return m_includeSubDirs; }
			set { m_includeSubDirs = value; }
		}

		public bool UsingWildcard
		{
			get { return m_usingWildcard; }
			set { m_usingWildcard = value; }
		}

		public string WildcardPattern
		{
			get { return m_wildcard; }
			set { m_wildcard = value; }
		}

		public List<MidaVexFileInfo> SelectedFiles
		{
			get { return m_selectedFiles; }
			set { m_selectedFiles = value; }
		}

		public List<MidaVexFileInfo> UnSelectedFiles
		{
			get { return m_unselectedFiles; }
			set { m_unselectedFiles = value; }
		}

		public MidaVexFolderInfo()
		{
		}

		public MidaVexFolderInfo(MidaVexFileInfo folder, bool liveFolder, bool includeSubDirs, bool usingWildcard, string wildcard)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");

			// A missing pattern becomes "*"; the parameterless constructor leaves the pattern
			// null.
			if (String.IsNullOrEmpty(wildcard))
				wildcard = "*";

			m_folder = folder;
			m_liveFolder = liveFolder;
			m_includeSubDirs = includeSubDirs;
			m_usingWildcard = usingWildcard;
			m_wildcard = wildcard;
		}
		
		/// <summary>
		/// Returns an empty enumerator when the folder resolves to an empty path. Without
		/// UsingWildcard the stored pattern is ignored and "*.dwg" is used.
		/// </summary>
		public IEnumerator<System.IO.FileInfo> GetEnumerator(string rootdir)
		{
			string fp = m_folder.Resolve(rootdir);
			if (String.IsNullOrEmpty(fp))
				return Enumerable.Empty<System.IO.FileInfo>().GetEnumerator();

			if (m_usingWildcard)
				return new MidaVexFloderIterator(fp, m_wildcard, m_includeSubDirs);
			else
				return new MidaVexFloderIterator(fp, "*.dwg", m_includeSubDirs);
		}

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void WriteXml(XmlWriter writer)
		{
			// Flags are written as lower-case "true" or "false"; bool.TryParse in ReadXml ignores
			// case when reading them back.
			writer.WriteElementString("LiveFolder", m_liveFolder.ToString().ToLower());
			writer.WriteElementString("IncludeSubDirs", m_includeSubDirs.ToString().ToLower());
			writer.WriteElementString("UsingWildcard", m_usingWildcard.ToString().ToLower());
			writer.WriteElementString("Wildcard", m_wildcard);

			// The folder reference is always wrapped in a MidaVexFileInfo element, which ReadXml
			// treats as the folder and not as a list entry.
			writer.WriteStartElement("MidaVexFileInfo");
			if (m_folder != null)
				m_folder.WriteXml(writer);
			writer.WriteEndElement();


			writer.WriteStartElement("SelectedFiles");
			foreach (MidaVexFileInfo fileref in m_selectedFiles)
			{
				if (fileref != null)
				{
					writer.WriteStartElement("MidaVexFileInfo");
					fileref.WriteXml(writer);
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();


			writer.WriteStartElement("UnselectedFiles");
			foreach (MidaVexFileInfo fileref in m_unselectedFiles)
			{
				if (fileref != null)
				{
					writer.WriteStartElement("MidaVexFileInfo");
					fileref.WriteXml(writer);
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();

		}

		/// <summary>
		/// Reads by element name until the closing tag. A flag whose text does not parse keeps its
		/// previous value, and the file lists are appended to rather than replaced.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			reader.Read();

			while (reader.NodeType != XmlNodeType.EndElement)
			{
				if (reader.NodeType != XmlNodeType.Element)
				{
					reader.Read();
					continue;
				}

				string elementName = reader.Name;

				switch (elementName)
				{
					case "Wildcard":
						{
							m_wildcard = reader.ReadElementContentAsString();
							break;
						}
					case "UsingWildcard":
						{
							bool b;
							if (bool.TryParse(reader.ReadElementContentAsString(), out b))
								m_usingWildcard = b;
							break;
						}
					case "IncludeSubDirs":
						{
							bool b;
							if (bool.TryParse(reader.ReadElementContentAsString(), out b))
								m_includeSubDirs = b;
							break;
						}
					case "LiveFolder":
						{
							bool b;
							if (bool.TryParse(reader.ReadElementContentAsString(), out b))
								m_liveFolder = b;
							break;
						}
					case "MidaVexFileInfo":
						{
							if (m_folder == null)
								m_folder = new MidaVexFileInfo();
							m_folder.ReadXml(reader);
							break;
						}
					case "SelectedFiles":
						ReadFileInfos(reader, m_selectedFiles);
						break;
					case "UnselectedFiles":
						ReadFileInfos(reader, m_unselectedFiles);
						break;
					default:
						reader.Skip();
						break;
				}
			}
			reader.ReadEndElement();
		}

		/// <summary>
		/// Unlike the collection's keyed reading, every entry is appended, including duplicates and
		/// entries with empty paths.
		/// </summary>
		private void ReadFileInfos(XmlReader reader, List<MidaVexFileInfo> targetList)
		{
			if (reader.IsEmptyElement)
			{
				reader.Skip();
				return;
			}

			reader.Read();

			while (reader.NodeType != XmlNodeType.EndElement)
			{
				if (reader.Name == "MidaVexFileInfo")
				{
					MidaVexFileInfo fileref = new MidaVexFileInfo();
					fileref.ReadXml(reader);
					targetList.Add(fileref);
				}
				else
				{
					reader.Skip();
				}
			}

			reader.ReadEndElement();
		}

		#endregion
	}
}
