/*
 * Exposes a file stream as a resource whose Uri is either the stream's own path or a sibling name
 * in the same folder.
 */
using System;
using System.IO;
using Spring.IO;

namespace Ralbezo.DeviceUtility
{
    public class CommonStreamResource : StreamResource
    {
        protected Uri Name { get; set;}

        public CommonStreamResource(FileStream stream, string name)
            : base(stream)
        {
            string dir = Path.GetDirectoryName(stream.Name);
            // For the stream "C:\tmp\x.syb" and the name "x.jpg", Uri becomes the file URI of
            // "C:\tmp\x.jpg"; a relative path makes the Uri constructor throw.
            Name = new Uri(dir + Path.DirectorySeparatorChar + name);
        }
        public CommonStreamResource(FileStream stream)
            : base(stream)
        {
            Name = new Uri(stream.Name);
        }
        public override Uri Uri
        {
            get { return Name; }
        }
    }

}
