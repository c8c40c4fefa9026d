// Stand-in for WindowsShortcutFactory's WindowsShortcut: loads a shell link (.lnk) file in the
// published Shell Link binary format and gives its target path, working folder and arguments.
using System;
using System.IO;
using System.Text;

namespace WindowsShortcutFactory
{
    public class WindowsShortcut : IDisposable
    {
        const int HasLinkTargetIDList = 0x1, HasLinkInfo = 0x2, HasName = 0x4, HasRelativePath = 0x8,
            HasWorkingDir = 0x10, HasArguments = 0x20, IsUnicode = 0x80;

        public string Path { get; set; }
        public string WorkingDirectory { get; set; }
        public string Arguments { get; set; }

        public static WindowsShortcut Load(string fileName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            if (data.Length < 0x4C || BitConverter.ToInt32(data, 0) != 0x4C)
                throw new InvalidDataException("Not a shell link file: " + fileName);
            int flags = BitConverter.ToInt32(data, 20);
            int pos = 0x4C;
            if ((flags & HasLinkTargetIDList) != 0) pos += 2 + BitConverter.ToUInt16(data, pos);
            var shortcut = new WindowsShortcut();
            if ((flags & HasLinkInfo) != 0)
            {
                int infoSize = BitConverter.ToInt32(data, pos);
                int infoFlags = BitConverter.ToInt32(data, pos + 8);
                if ((infoFlags & 1) != 0)
                    shortcut.Path = AnsiAt(data, pos + BitConverter.ToInt32(data, pos + 16)) + AnsiAt(data, pos + BitConverter.ToInt32(data, pos + 24));
                pos += infoSize;
            }
            bool unicode = (flags & IsUnicode) != 0;
            if ((flags & HasName) != 0) ReadString(data, ref pos, unicode);
            string relativePath = (flags & HasRelativePath) != 0 ? ReadString(data, ref pos, unicode) : null;
            shortcut.WorkingDirectory = (flags & HasWorkingDir) != 0 ? ReadString(data, ref pos, unicode) : "";
            shortcut.Arguments = (flags & HasArguments) != 0 ? ReadString(data, ref pos, unicode) : "";
            shortcut.Path = shortcut.Path ?? relativePath ?? "";
            return shortcut;
        }

        static string AnsiAt(byte[] data, int start)
        {
            int end = Array.IndexOf(data, (byte)0, start);
            return Encoding.Default.GetString(data, start, end - start);
        }

        static string ReadString(byte[] data, ref int pos, bool unicode)
        {
            int count = BitConverter.ToUInt16(data, pos);
            int bytes = unicode ? count * 2 : count;
            string text = unicode ? Encoding.Unicode.GetString(data, pos + 2, bytes) : Encoding.Default.GetString(data, pos + 2, bytes);
            pos += 2 + bytes;
            return text;
        }

        public void Dispose() { }
    }
}
