/*
 * Keeps track of the drawing files a session works on: explicitly added files, folder entries with
 * their own file lists, xref files, and one current file. Files are keyed by their lower-cased
 * string form, and folders by a key that combines the path with the folder's flags and pattern.
 * GetAllFiles and FileInfoEnumerator both collapse these sources into a single sequence of files
 * without duplicates. GetAllFiles also scans live folders on disk, while the enumerator only walks
 * stored references. WriteXml writes Folders, Files, XrefFiles and CurrentFile elements, and
 * ReadXml rebuilds the dictionaries from them using the same keys as the Add methods.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvnoTec.ZaldeLix.Windows.Data;
using System.IO;

namespace EvnoTec.ZaldeLix.MidaVex
{
	public class MidaVexDrawingInfoCollection : IXmlSerializable
	{
		private MidaVexFileInfo m_currentFile = new MidaVexFileInfo();
		/// <summary>
		/// Keyed by GenerateFolderKey, so the same folder path added with different flags or a
		/// different pattern is kept as separate entries.
		/// </summary>
		private Dictionary<string, MidaVexFolderInfo> m_folders = new Dictionary<string, MidaVexFolderInfo>();
		/// <summary>
		/// Keyed by the lower-cased ToString of each reference, so two paths that differ only in
		/// letter case share one slot.
		/// </summary>
		private Dictionary<string, MidaVexFileInfo> m_files = new Dictionary<string, MidaVexFileInfo>();
		private Dictionary<string, MidaVexFileInfo> m_xrefFiles = new Dictionary<string, MidaVexFileInfo>();

		public MidaVexFileInfo CurrentFile 
		{
			get { return m_currentFile; }
			set { m_currentFile = value; }
		}
		public MidaVexFolderInfo[] Folders
		{
			get 
			{
				// Returns a new array on every call, in dictionary enumeration order; the array
				// holds the same folder objects, but resizing it does not touch the collection.
				MidaVexFolderInfo[] folders = new MidaVexFolderInfo[m_folders.Count];
				m_folders.Values.CopyTo(folders, 0);
				return folders;
			}
		}
		public MidaVexFileInfo[] Files
		{
			get 
			{
				MidaVexFileInfo[] files = new MidaVexFileInfo[m_files.Count];
				m_files.Values.CopyTo(files, 0);
				return files;
			}
		}
		public MidaVexFileInfo[] XrefFiles
		{
			get 
			{
				MidaVexFileInfo[] files = new MidaVexFileInfo[m_xrefFiles.Count];
				m_xrefFiles.Values.CopyTo(files, 0);
				return files;
			}
		}

		public MidaVexDrawingInfoCollection()
		{
		}

		public void AddFile(MidaVexFileInfo fileref)
		{
			if (fileref == null)
				throw new ArgumentNullException("fileref");

			// AddFile and AddXrefFile replace any earlier entry with the same key; for example,
			// adding "A.dwg" after "a.dwg" leaves only the later object.
			string key = fileref.ToString();

			if (String.IsNullOrEmpty(key))
				throw new ArgumentException("File path not specified");

			m_files[key.ToLower()] = fileref;
		}
		
		public void AddFolder(MidaVexFolderInfo folder)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");

			// This check must run before GenerateFolderKey, which dereferences folder.Folder.
			if (folder.Folder == null)
				throw new ArgumentException("Folder path not specified");

			string key = GenerateFolderKey(folder);

			if (String.IsNullOrEmpty(key))
				throw new ArgumentException("Folder path not specified");

			// No ToLower here because GenerateFolderKey already returns a lower-cased key.
			m_folders[key] = folder;
		}
		
		public void AddXrefFile(MidaVexFileInfo fileref)
		{
			if (fileref == null)
				throw new ArgumentNullException("fileref");

			string key = fileref.ToString();

			if (String.IsNullOrEmpty(key))
				throw new ArgumentException("File path not specified");

			m_xrefFiles[key.ToLower()] = fileref;
		}
		
		/// <summary>
		/// Ignores null input and references with an empty string form, so removing something
		/// absent is a no-op.
		/// </summary>
		public void RemoveFile(MidaVexFileInfo fileref)
		{
			if (fileref != null)
			{
				string key = fileref.ToString();

				if (!String.IsNullOrEmpty(key))
					m_files.Remove(key.ToLower());
			}
		}
		
		public void RemoveFolder(MidaVexFolderInfo folder)
		{
			if (folder != null && folder.Folder != null)
			{
				string key = GenerateFolderKey(folder);

				if (!String.IsNullOrEmpty(key))
					m_folders.Remove(key);
			}
		}

		/// <summary>
		/// Builds the list in three passes: selected files of every folder, then .DWG files found
		/// on disk in live folders that are not already tracked, then the explicit files.
		/// List.Contains uses the file type's own Equals.
		/// </summary>
		public List<MidaVexFileInfo> GetAllFiles(string rootdir)
		{
			List<MidaVexFileInfo> fileInfos = new List<MidaVexFileInfo>();
			foreach (MidaVexFolderInfo folder in this.Folders)
			{
				foreach (MidaVexFileInfo fileref in folder.SelectedFiles)
				{
					if (!fileInfos.Contains(fileref)) fileInfos.Add(fileref);
				}
				if (folder.LiveFolder)
				{
					// Full paths of every tracked file in this folder, selected or unselected, so
					// the disk scan below adds only untracked drawings; the string comparison is
					// case-sensitive.
					List<string> folderfiles = new List<string>();
					foreach (MidaVexFileInfo fileref in folder.SelectedFiles)
					{
						string filepath = Path.GetFullPath(fileref.ToString());
						if (!folderfiles.Contains(filepath))
						{
							folderfiles.Add(filepath);
						}
					}
					foreach (MidaVexFileInfo fileref in folder.UnSelectedFiles)
					{
						string filepath = Path.GetFullPath(fileref.ToString());
						if (!folderfiles.Contains(filepath))
						{
							folderfiles.Add(filepath);
						}
					}
					IEnumerator<FileInfo> folderIter = folder.GetEnumerator(rootdir);
					while (folderIter.MoveNext())
					{
						FileInfo fileInfo = folderIter.Current;
						// Extension test ignores case through ToUpper: "plan.Dwg" passes and
						// "plan.dxf" is skipped, whatever pattern the folder iterator used.
						if ((Path.GetExtension(fileInfo.FullName).ToUpper() != ".DWG") || (folderfiles.Contains(fileInfo.FullName)))
							continue;
						// The new reference is based on the folder resolved against rootdir; it
						// goes only into the returned list, never into the folder.
						MidaVexFileInfo fileref = new MidaVexFileInfo(folder.Folder.Resolve(rootdir), fileInfo.FullName);
						fileInfos.Add(fileref);
					}
				}
			}
			MidaVexFileInfo[] files = this.Files;
			foreach (MidaVexFileInfo fileref in files)
			{
				if (!fileInfos.Contains(fileref)) fileInfos.Add(fileref);
			}
			return fileInfos;
		}
		
		/// <summary>
		/// Covers explicit files and each folder's selected files only; live-folder scanning,
		/// unselected files and xref files are not included.
		/// </summary>
		public IEnumerator<FileInfo> GetEnumerator(string rootdir)
		{
			return new FileInfoEnumerator(rootdir, m_folders, m_files);
		}

		/// <summary>
		/// Walks the whole enumerator on each call, so the count is the number of distinct
		/// lower-cased full names.
		/// </summary>
		public int GetFileCount(string rootdir)
		{
			int icount = 0;
			IEnumerator<FileInfo> iter = GetEnumerator(rootdir);
			if (iter != null)
			{
				while (iter.MoveNext())
				{
					string filename = iter.Current.FullName;
					if (filename != null && !filename.Equals(""))
						icount++;
				}
			}
			return icount;
		}

		public void Clear()
		{
			m_folders.Clear();
			m_files.Clear();
			m_xrefFiles.Clear();

			// A fresh empty instance instead of null keeps UpdateRelativePaths and ReadXml working
			// on a non-null current file.
			m_currentFile = new MidaVexFileInfo();
		}

		/// <summary>
		/// Example: folder string "C:\Dwg", LiveFolder true, IncludeSubFolders false, UsingWildcard
		/// true, pattern "*.dwg" gives "c:\dwgtruefalsetrue*.dwg". An empty folder string gives
		/// null, which callers reject or skip.
		/// </summary>
		private string GenerateFolderKey(MidaVexFolderInfo folder)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");

			string folderstr = folder.Folder.ToString();

			if (String.IsNullOrEmpty(folderstr))
				return null;

			return (folderstr + folder.LiveFolder.ToString() + 
				folder.IncludeSubFolders.ToString() + 
				folder.UsingWildcard.ToString() +
				(String.IsNullOrEmpty(folder.WildcardPattern) ? String.Empty : folder.WildcardPattern)).ToLower();
		}

		/// <summary>
		/// Re-sets every reference against a new root from its absolute path. An exception stops
		/// the remaining updates and is passed to the exception handler instead of being thrown.
		/// </summary>
		public void UpdateRelativePaths(string rootdir)
		{
			try
			{
				m_currentFile.Set(rootdir, m_currentFile.Absolute);

				foreach (MidaVexFileInfo fileref in m_files.Values)
					fileref.Set(rootdir, fileref.Absolute);
				foreach (MidaVexFolderInfo folder in m_folders.Values)
				{
					folder.Folder.Set(rootdir, folder.Folder.Absolute);

					foreach (MidaVexFileInfo fileref in folder.SelectedFiles)
						fileref.Set(rootdir, fileref.Absolute);
					foreach (MidaVexFileInfo fileref in folder.UnSelectedFiles)
						fileref.Set(rootdir, fileref.Absolute);
				}
				foreach (MidaVexFileInfo fileref in m_xrefFiles.Values)
					fileref.Set(rootdir, fileref.Absolute);
			}
			catch (System.Exception ex)
			{
				RibbonUpdataEngine.NetExceptionProcess(ex);
			}
		}

		/// <summary>
		/// For each live folder, searches the resolved folder on disk and appends to SelectedFiles
		/// every found path that is not already in its selected or unselected lists. A failed
		/// search leaves the found list empty, so nothing is added for that folder.
		/// </summary>
		public void AddUntrackFilesInFolders(string rootdir)
		{
			foreach (MidaVexFolderInfo folder in m_folders.Values)
			{
				if (!folder.LiveFolder)
					continue;

				string resolvedFolder = folder.Folder.Resolve(rootdir);
				if (string.IsNullOrEmpty(resolvedFolder))
					continue;

				List<string> currentFiles = new List<string>();
				try
				{
					// The folder's pattern is passed only when UsingWildcard is set; otherwise an
					// empty pattern goes to the search.
					currentFiles = MidaVexUtils.SearchTargetDrawingFiles(resolvedFolder, folder.UsingWildcard ? folder.WildcardPattern : "", folder.IncludeSubFolders);
				}
				catch (System.Exception ex)
				{
					RibbonUpdataEngine.NetExceptionProcess(ex);
				}

				// Only tracked files that still exist on disk take part in the comparison, which
				// is an exact string match against the search results.
				List<string> selectedFilesResolved =
					folder.SelectedFiles.Select(fileRef => fileRef.Resolve(rootdir)).Where(fp => File.Exists(fp)).ToList();
				List<string> unselectedFilesResolved =
					folder.UnSelectedFiles.Select(fileRef => fileRef.Resolve(rootdir)).Where(fp => File.Exists(fp)).ToList();
				List<string> trackFilesResolved =
					selectedFilesResolved.Concat(unselectedFilesResolved).ToList();
				List<string> untrackFilesResolved =
					currentFiles.Where(fp => !trackFilesResolved.Contains(fp)).ToList();

				foreach (var untrackFile in untrackFilesResolved)
				{
					folder.SelectedFiles.Add(new MidaVexFileInfo(rootdir, untrackFile));
				}
			}
		}

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void WriteXml(XmlWriter writer)
		{
			// Element names written here must match the cases in ReadXml; an empty dictionary
			// still produces an empty wrapper element.
			writer.WriteStartElement("Folders");

			if (m_folders != null)
			{
				foreach (MidaVexFolderInfo folder in m_folders.Values)
				{
					if (folder != null)
					{
						writer.WriteStartElement("MidaVexFolderInfo");
						folder.WriteXml(writer);
						writer.WriteEndElement();
					}
				}
			}

			writer.WriteEndElement();

			writer.WriteStartElement("Files");

			if (m_files != null)
			{
				foreach (MidaVexFileInfo fileref in m_files.Values)
				{
					if (fileref != null)
					{
						writer.WriteStartElement("MidaVexFileInfo");
						fileref.WriteXml(writer);
						writer.WriteEndElement();
					}
				}
			}

			writer.WriteEndElement();

			writer.WriteStartElement("XrefFiles");

			if (m_xrefFiles != null)
			{
				foreach (MidaVexFileInfo fileref in m_xrefFiles.Values)
				{
					if (fileref != null)
					{
						writer.WriteStartElement("MidaVexFileInfo");
						fileref.WriteXml(writer);
						writer.WriteEndElement();
					}
				}
			}

			writer.WriteEndElement();

			// CurrentFile is always written, and is left empty when the field is null.
			writer.WriteStartElement("CurrentFile");
			if (m_currentFile != null)
			{
				m_currentFile.WriteXml(writer);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Expects the reader on the wrapper start element, steps inside, and dispatches each child
		/// by name until the closing tag. Non-element nodes are stepped over and unknown elements
		/// are skipped. The dictionaries are not cleared, so reading into a filled collection
		/// merges entries.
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
					case "Folders":
						ReadFolderInfos(reader, m_folders);
						break;
					case "Files":
						ReadFileInfos(reader, m_files);
						break;
					case "XrefFiles":
						ReadFileInfos(reader, m_xrefFiles);
						break;
					case "CurrentFile":
						// Reads into the existing current-file object rather than replacing it.
						m_currentFile.ReadXml(reader);
						break;
					default:
						reader.Skip();
						break;
				}
			}
			reader.ReadEndElement();
		}

		/// <summary>
		/// An empty element is skipped whole. Each MidaVexFileInfo child is keyed as in AddFile,
		/// entries with an empty key are dropped, and later duplicates overwrite earlier ones.
		/// Other nodes, including whitespace, are skipped.
		/// </summary>
		private void ReadFileInfos(XmlReader reader, Dictionary<string, MidaVexFileInfo> target)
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

					string key = fileref.ToString();

					if (!String.IsNullOrEmpty(key))
						target[key.ToLower()] = fileref;
				}
				else
				{
					reader.Skip();
				}
			}

			reader.ReadEndElement();
		}

		private void ReadFolderInfos(XmlReader reader, Dictionary<string, MidaVexFolderInfo> target)
		{
			if (reader.IsEmptyElement)
			{
				reader.Skip();
				return;
			}

			reader.Read();

			while (reader.NodeType != XmlNodeType.EndElement)
			{
				if (reader.Name == "MidaVexFolderInfo")
				{
					MidaVexFolderInfo folder = new MidaVexFolderInfo();
					folder.ReadXml(reader);

					// Keyed exactly as in AddFolder, so a folder written and read back lands under
					// the same key.
					string key = GenerateFolderKey(folder);

					if (!String.IsNullOrEmpty(key))
						target[key.ToLower()] = folder;
				}
				else
				{
					reader.Skip();
				}
			}

			reader.ReadEndElement();
		}

		#endregion

		/// <summary>
		/// Enumerator over enumerators: m_iter walks m_iters, and Current reads the item of the
		/// inner enumerator it is on. The inner enumerators come from the live dictionary and
		/// lists, so changing them during enumeration makes MoveNext throw.
		/// </summary>
		public class FileInfoEnumerator : IEnumerator<FileInfo>
		{
			private string m_rootdir;

			/// <summary>
			/// The first entry enumerates the explicit files, followed by one entry for each
			/// folder's SelectedFiles.
			/// </summary>
			private List<IEnumerator> m_iters;
			private IEnumerator m_iter;
			/// <summary>
			/// Lower-cased full names already returned; MoveNext uses it to suppress duplicates
			/// across all sources.
			/// </summary>
			private List<string> m_files;

			public FileInfo Current
			{
				get
				{
					// Converts the current item: a FileInfo is returned as is, a file reference is
					// resolved against the root (falling back to its string form when that
					// resolves to empty), a string is wrapped, and any other type throws.
					object o = m_iter.Current;
					if ((o as IEnumerator) == null)
						return null;

					object p = (o as IEnumerator).Current;
					if (p is FileInfo)
						return (p as FileInfo);
					else if (p is MidaVexFileInfo)
					{
						MidaVexFileInfo fileref = (p as MidaVexFileInfo);

						string fp = fileref.Resolve(m_rootdir);
						if (fp.Length == 0)
							fp = fileref.ToString();

						return new FileInfo(fp);
					}
					else if (p is string)
						return new FileInfo((p as string));
					else
						throw new Exception("wrong object type");
				}
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			public FileInfoEnumerator(string rootdir, Dictionary<string, MidaVexFolderInfo> folders, Dictionary<string, MidaVexFileInfo> files)
			{
				if (folders == null)
					throw new ArgumentNullException("folders");

				if (files == null)
					throw new ArgumentNullException("files");

				m_files = new List<string>();

				m_rootdir = rootdir;

				m_iters = new List<IEnumerator>(folders.Count + 1);
				m_iters.Add(files.Values.GetEnumerator());
				foreach (MidaVexFolderInfo folder in folders.Values)
					m_iters.Add(folder.SelectedFiles.GetEnumerator());

				m_iter = m_iters.GetEnumerator();

				// Reset leaves the outer enumerator on its first inner enumerator, which MoveNext
				// relies on.
				Reset();
			}

			public void Dispose()
			{
				foreach (IEnumerator iter in m_iters)
				{
					IDisposable dispose = iter as IDisposable;
					if (dispose != null)
						dispose.Dispose();
				}
			}

			/// <summary>
			/// Advances the inner enumerator; on a repeated name it calls itself again, and when an
			/// inner enumerator ends it moves the outer one and retries. Example: files {a.dwg}
			/// plus selected {A.DWG, b.dwg} yields a.dwg and then b.dwg.
			/// </summary>
			public bool MoveNext()
			{
				if ((m_iter.Current as IEnumerator).MoveNext())
				{
					string name = Current.FullName.ToLower();

					if (m_files.Contains(name))
						return MoveNext();

					m_files.Add(name);
					return true;
				}
				else if (m_iter.MoveNext())
				{
					return MoveNext();
				}

				return false;
			}

			/// <summary>
			/// Resets every inner enumerator, forgets the names already seen, then moves the outer
			/// enumerator back onto the first inner one.
			/// </summary>
			public void Reset()
			{
				m_iter.Reset();

				while (m_iter.MoveNext())
					(m_iter.Current as IEnumerator).Reset();

				m_files.Clear();

				m_iter.Reset();
				m_iter.MoveNext();
			}
		}
	}
}
