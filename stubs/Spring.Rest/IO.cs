// Stand-in for Spring.NET's Spring.IO resources: a resource over an open stream.
using System;
using System.IO;

namespace Spring.IO
{
    public interface IResource
    {
        Uri Uri { get; }
        Stream GetStream();
    }

    public class StreamResource : IResource
    {
        private readonly Stream stream;

        public StreamResource(Stream stream) { this.stream = stream; }

        public virtual Uri Uri => null;

        public Stream GetStream() => stream;
    }
}
