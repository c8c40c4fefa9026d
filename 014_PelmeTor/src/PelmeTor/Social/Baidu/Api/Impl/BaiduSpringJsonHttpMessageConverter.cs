using System;
using System.IO;
using System.Text;
using Spring.Http;
using Spring.Http.Converters;
using Spring.Json;

namespace PelmeTor.Social.Baidu.Api.Impl
{
    /// <summary>
    /// Reads the drive service's JSON replies into the types the mapper has deserializers for,
    /// whatever content type they come with (the service also answers JSON as text/html or
    /// text/plain), and writes JSON values as application/json.
    /// </summary>
    public class BaiduSpringJsonHttpMessageConverter : IHttpMessageConverter
    {
        private readonly JsonMapper mapper;

        public BaiduSpringJsonHttpMessageConverter(JsonMapper mapper)
        {
            this.mapper = mapper;
        }

        public bool CanRead(Type type, string contentType)
        {
            return mapper.CanDeserialize(type);
        }

        public bool CanWrite(Type type)
        {
            return typeof(JsonValue).IsAssignableFrom(type);
        }

        public object Read(Type type, IHttpInputMessage message)
        {
            JsonValue value = JsonValue.Parse(new StreamReader(message.Body, Encoding.UTF8).ReadToEnd());
            var deserialize = typeof(JsonMapper).GetMethod("Deserialize").MakeGenericMethod(type);
            return deserialize.Invoke(mapper, new object[] { value });
        }

        public void Write(object content, IHttpOutputMessage message)
        {
            message.ContentType = "application/json; charset=utf-8";
            byte[] bytes = Encoding.UTF8.GetBytes(content.ToString());
            message.Body.Write(bytes, 0, bytes.Length);
        }
    }
}
