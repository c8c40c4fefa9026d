/*
 * Records a file or folder path in three forms (the path as given, its full path, and a path
 * relative to an archive root) together with its UTC last-write time, and later finds whichever
 * form still exists on disk. Set fills these fields by probing the file system and calling the
 * shell's PathRelativePathTo. Resolve tries the relative form under a root first, then the full
 * path, then the given path, checking each through FindFile. WriteXml and ReadXml round-trip the
 * four values as child elements of the object's own element.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace EvnoTec.ZaldeLix.MidaVex {

  public class MidaVexFileInfo : IXmlSerializable {
    protected string m_original;
    protected string m_absolute;
    protected string m_relative;
    DateTime m_lastWriteTime;

    /// <summary>
    /// The caller must preallocate the output buffer; Set gives it 260 characters. The attribute
    /// arguments say whether each end is a directory or a file.
    /// </summary>
    [DllImport("shlwapi.dll", EntryPoint = "PathRelativePathTo", CharSet = CharSet.Auto)]
    internal static extern bool PathRelativePathTo(
        System.Text.StringBuilder pszPath, string pszFrom, [MarshalAs(UnmanagedType.U4)] int dwAttrFrom, string pszTo, [MarshalAs(UnmanagedType.U4)] int dwAttrTo);

    public string Absolute {
      get { return m_absolute; }
    }

    public MidaVexFileInfo() {
      Clear();
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="rootdir">The root folder of the archive. drive + directory(no file name)</param>
    /// <param name="target">The file or folder added. drive + directory + file name(Maybe no file name)</param>
    public MidaVexFileInfo(string rootdir, string target) {
      Set(rootdir, target);
    }


    #region Methods

    /// <summary>
    /// Returns the existing path of the item, trying the relative path under rootdir first,
    /// then the absolute path, then the original path; empty if none exists.
    /// </summary>
    public string Resolve(string rootdir) {
      string resolved = "";
      if (!string.IsNullOrEmpty(m_relative)) {
        if (!string.IsNullOrEmpty(rootdir)) {
          StringBuilder sb = new StringBuilder(rootdir);
          // For example, rootdir C:\arc and relative .\docs\a.txt give C:\arc\.\docs\a.txt, which
          // the next replacement collapses to C:\arc\docs\a.txt.
          sb.Append(Path.DirectorySeparatorChar + m_relative);
          resolved = sb.ToString();
        }
        else {
          // With no root, FindFile resolves the relative path against the process's current
          // directory.
          resolved = m_relative;
        }
        resolved = resolved.Replace(Path.DirectorySeparatorChar + "." + Path.DirectorySeparatorChar, Path.DirectorySeparatorChar.ToString());
        resolved = FindFile(resolved);
        if (resolved.Length > 0)
          return resolved;
      }

      if (!string.IsNullOrEmpty(m_absolute)) {
        resolved = FindFile(m_absolute);
        if (!string.IsNullOrEmpty(resolved))
          return resolved;
      }

      if (!string.IsNullOrEmpty(m_original)) {
        resolved = FindFile(m_original);
        if (!string.IsNullOrEmpty(resolved))
          return resolved;
      }
      return "";
    }

    /// <param name="rootdir">The root folder of the archive</param>
    /// <param name="target">A file or a folder.</param>
    public bool Set(string rootdir, string target) {
      Clear();

      // A trailing backslash is dropped so FileInfo sees the folder's own name. A drive root such
      // as C:\ keeps its backslash, since C: alone names the drive's current directory.
      if (target.EndsWith("\\", StringComparison.Ordinal)
          && !(target.EndsWith(":\\", StringComparison.Ordinal)))
        target = target.TrimEnd('\\');

      var fi = new FileInfo(target);
      string absolute = fi.FullName;

      if (fi.Exists) {
        m_lastWriteTime = fi.LastWriteTimeUtc;
      }
      else {
        var di = new DirectoryInfo(target);
        // When nothing exists, only the given path is kept. The absolute and relative forms stay
        // empty, so Resolve can only try m_original.
        if (!di.Exists) {
          // Neither file nor directory exists
          m_original = target;
          m_lastWriteTime = DateTime.MinValue;
          return false;
        }

        absolute = di.FullName;
        m_lastWriteTime = di.LastWriteTimeUtc;
      }

      // A missing or nonexistent root falls back to the target's parent folder.
      if (string.IsNullOrEmpty(rootdir)
          || !(new DirectoryInfo(rootdir).Exists))
        rootdir = fi.DirectoryName;

      m_original = target;
      m_absolute = absolute;
      // A target equal to the root, ignoring case, is stored as ".".
      if (string.Compare(rootdir, absolute, StringComparison.OrdinalIgnoreCase) == 0) {
        m_relative = ".";
      }
      else {
        var buffer = new StringBuilder(260);
        // If the call fails, m_relative stays empty and Resolve goes straight to the absolute
        // path.
        if (PathRelativePathTo(buffer, rootdir, 16 /*FILE_ATTRIBUTE_DIRECTORY*/, absolute, 0 /*FILE_ATTRIBUTE_NORMAL*/))
          m_relative = buffer.ToString();
      }
      return true;
    }

    /// <summary>
    /// Returns the full path of an existing file, else of an existing directory, else an empty
    /// string.
    /// </summary>
    private static string FindFile(string filename) {
      if (string.IsNullOrEmpty(filename))
        return string.Empty;
      var fi = new FileInfo(filename);
      if (fi.Exists)
        return fi.FullName;

      var di = new DirectoryInfo(filename);
      if (di.Exists) {
        return di.FullName;
      }
      return "";
    }

    /// <summary>
    /// Set calls this first, so a failed Set leaves no stale absolute or relative path.
    /// </summary>
    private void Clear() {
      m_original = m_absolute = m_relative = "";
      m_lastWriteTime = DateTime.MinValue;
    }

    #endregion

    #region Object Methods

    public override string ToString() {
      return m_absolute;
    }

    #endregion

    #region IXmlSerializable Interface 

    public XmlSchema GetSchema() {
      return (null);
    }

    public void WriteXml(XmlWriter writer) {
      writer.WriteElementString("Original", m_original);
      writer.WriteElementString("Absolute", m_absolute);
      writer.WriteElementString("Relative", m_relative);
      // ReadXml parses this with RoundtripKind, so the trailing Z brings the value back as UTC.
      writer.WriteElementString("LastWriteTime", m_lastWriteTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ"));
    }

    public void ReadXml(XmlReader reader) {
      // The reader must start on the wrapping element. Each recognised child is consumed by
      // ReadElementContentAsString, and unknown children are skipped whole, so the loop ends at
      // the wrapper's end tag.
      reader.Read(); //enter FileInfo element
      while (reader.NodeType != XmlNodeType.EndElement) {
        if (reader.NodeType != XmlNodeType.Element) {
          reader.Read();
          continue;
        }
        switch (reader.Name) {
        case "Original":
          m_original = reader.ReadElementContentAsString();
          break;
        case "Absolute":
          m_absolute = reader.ReadElementContentAsString();
          break;
        case "Relative":
          m_relative = reader.ReadElementContentAsString();
          break;
        case "LastWriteTime":
          DateTime r;
          // An unparseable time leaves the earlier value in place.
          if (DateTime.TryParse(reader.ReadElementContentAsString(), null, DateTimeStyles.RoundtripKind, out r))
            m_lastWriteTime = r;
          break;
        default:
          reader.Skip();
          break;
        }
      }
      // Consuming the end tag leaves the reader positioned after this object for the enclosing
      // serializer.
      reader.ReadEndElement(); // leave FileInfo element
    }
    #endregion
  }
}
