// Stand-in for Spring.NET's Spring.Http and Spring.Http.Converters: HTTP methods, request and
// response messages, and the converters between them and .NET objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Spring.IO;

namespace Spring.Http
{
    /// <summary>
    /// Only GET and POST exist in this stub, unlike Spring.NET's HttpMethod, which also defines
    /// PUT, DELETE, HEAD, OPTIONS and TRACE.
    /// </summary>
    public sealed class HttpMethod
    {
        public static readonly HttpMethod GET = new HttpMethod("GET");
        public static readonly HttpMethod POST = new HttpMethod("POST");

        private HttpMethod(string method) { Method = method; }

        public string Method { get; }

        public override string ToString() => Method;
    }

    public interface IHttpInputMessage
    {
        string ContentType { get; }
        Stream Body { get; }
    }

    public interface IHttpOutputMessage
    {
        WebHeaderCollection Headers { get; }
        string ContentType { get; set; }
        Stream Body { get; }
    }
}

namespace Spring.Http.Converters
{
    public interface IHttpMessageConverter
    {
        bool CanRead(Type type, string contentType);
        bool CanWrite(Type type);
        object Read(Type type, IHttpInputMessage message);
        void Write(object content, IHttpOutputMessage message);
    }

    public class StringHttpMessageConverter : IHttpMessageConverter
    {
        public bool CanRead(Type type, string contentType) => type == typeof(string);
        public bool CanWrite(Type type) => type == typeof(string);
        /// <summary>
        /// This stub always reads the body as UTF-8, whatever charset the response's content type
        /// names, whereas Spring.NET's string converter takes the charset from the content type.
        /// </summary>
        public object Read(Type type, IHttpInputMessage message) => new StreamReader(message.Body, Encoding.UTF8).ReadToEnd();
        public void Write(object content, IHttpOutputMessage message)
        {
            message.ContentType = message.ContentType ?? "text/plain; charset=utf-8";
            byte[] bytes = Encoding.UTF8.GetBytes((string)content);
            message.Body.Write(bytes, 0, bytes.Length);
        }
    }

    public class ByteArrayHttpMessageConverter : IHttpMessageConverter
    {
        public bool CanRead(Type type, string contentType) => type == typeof(byte[]);
        public bool CanWrite(Type type) => type == typeof(byte[]);
        public object Read(Type type, IHttpInputMessage message)
        {
            var buffer = new MemoryStream();
            message.Body.CopyTo(buffer);
            return buffer.ToArray();
        }
        public void Write(object content, IHttpOutputMessage message)
        {
            message.ContentType = message.ContentType ?? "application/octet-stream";
            message.Body.Write((byte[])content, 0, ((byte[])content).Length);
        }
    }

    public class ResourceHttpMessageConverter : IHttpMessageConverter
    {
        public bool CanRead(Type type, string contentType) => typeof(IResource).IsAssignableFrom(type);
        public bool CanWrite(Type type) => typeof(IResource).IsAssignableFrom(type);
        public object Read(Type type, IHttpInputMessage message)
        {
            var buffer = new MemoryStream();
            message.Body.CopyTo(buffer);
            buffer.Position = 0;
            return new StreamResource(buffer);
        }
        public void Write(object content, IHttpOutputMessage message)
        {
            message.ContentType = message.ContentType ?? "application/octet-stream";
            ((IResource)content).GetStream().CopyTo(message.Body);
        }
    }

    /// <summary>
    /// Writes a dictionary as a form: multipart/form-data when a value is a resource (its file name
    /// taken from the resource's Uri), else application/x-www-form-urlencoded.
    /// </summary>
    public class FormHttpMessageConverter : IHttpMessageConverter
    {
        /// <summary>
        /// This stub reads no forms: CanRead is false for every type and Read throws, whereas
        /// Spring.NET's form converter reads url-encoded bodies into a NameValueCollection.
        /// </summary>
        public bool CanRead(Type type, string contentType) => false;
        public bool CanWrite(Type type) => typeof(IDictionary<string, object>).IsAssignableFrom(type);
        public object Read(Type type, IHttpInputMessage message) => throw new NotSupportedException();
        public void Write(object content, IHttpOutputMessage message)
        {
            var form = (IDictionary<string, object>)content;
            if (!form.Values.Any(v => v is IResource))
            {
                message.ContentType = "application/x-www-form-urlencoded";
                byte[] text = Encoding.UTF8.GetBytes(string.Join("&", form.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(Convert.ToString(kv.Value)))));
                message.Body.Write(text, 0, text.Length);
                return;
            }
            string boundary = "----" + Guid.NewGuid().ToString("N");
            message.ContentType = "multipart/form-data; boundary=" + boundary;
            foreach (var field in form)
            {
                var resource = field.Value as IResource;
                string head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\""
                    + (resource != null ? "; filename=\"" + Path.GetFileName(resource.Uri?.LocalPath ?? field.Key) + "\"\r\nContent-Type: application/octet-stream" : "")
                    + "\r\n\r\n";
                Append(message.Body, head);
                if (resource != null) resource.GetStream().CopyTo(message.Body);
                else Append(message.Body, Convert.ToString(field.Value));
                Append(message.Body, "\r\n");
            }
            Append(message.Body, "--" + boundary + "--\r\n");
        }

        private static void Append(Stream body, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            body.Write(bytes, 0, bytes.Length);
        }
    }
}
