/*
 * Holds a file's name and folder path for a storage device and derives the extension and full path
 * from them.
 */
using System.IO;
using ZwRalbezoCore.Device;
using ZwRalbezoCore.File;

namespace Ralbezo.DeviceUtility
{
    public abstract class CommonFile : FileBase
    {

        private string _fileName;
        private string _filePath;

        public CommonFile(IStorageDevice dev, string fileName, string filePath)
            : base(dev)
        {

            _fileName = fileName;
            _filePath = filePath;
        }

        public override string Name
        {
            get { return _fileName; }
        }
        public override string Path
        {
            get { return _filePath; }
            // Null or empty values are ignored, so Path keeps its last non-empty value.
            set { if (!string.IsNullOrEmpty(value)) _filePath = value; }
        }
        public override string Extension
        {
            // Derived from the name: "a.tar.gz" gives ".gz", and a name without a dot gives an
            // empty string.
            get { return System.IO.Path.GetExtension(_fileName); }
        }
        public override string NameWithExtension
        {
            get { return _fileName; }
        }
        public override string FullName
        {
            // Folder and name are joined with the device's separator, for example "docs" + '\' +
            // "a.txt".
            get { return _filePath + RalbezoDevice.PathSeparator + _fileName; }
        }
    }
}
