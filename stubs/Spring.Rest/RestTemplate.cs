// Stand-in for Spring.NET's Spring.Rest.Client: RestTemplate sends a request through
// HttpWebRequest, turns the body into an object with its message converters, and lets an error
// handler judge the response. The setting SPRING_REST_HOST (an environment variable such as
// http://127.0.0.1:8080) sends every request to that scheme, host and port instead, keeping path
// and query, so that a run can point the code's server addresses at this machine.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Spring.Http;
using Spring.Http.Converters;

namespace Spring.Rest.Client
{
    public class RestClientException : Exception
    {
        public RestClientException(string message) : base(message) { }
        public RestClientException(string message, Exception inner) : base(message, inner) { }
    }

    public interface IClientHttpRequest : IHttpOutputMessage
    {
        Uri Uri { get; }
        HttpMethod Method { get; }
    }

    public interface IClientHttpResponse : IHttpInputMessage
    {
        HttpStatusCode StatusCode { get; }
        string StatusDescription { get; }
    }

    public interface IClientHttpRequestInterceptor
    {
        void Intercept(IClientHttpRequest request);
    }

    public interface IRequestCallback
    {
        void DoWithRequest(IClientHttpRequest request);
    }

    public interface IResponseExtractor<T>
    {
        T ExtractData(IClientHttpResponse response);
    }

    public interface IResponseErrorHandler
    {
        bool HasError(Uri requestUri, HttpMethod requestMethod, IClientHttpResponse response);
        void HandleError(Uri requestUri, HttpMethod requestMethod, IClientHttpResponse response);
    }

    public class RestOperationCanceler
    {
        private readonly Action cancel;

        public RestOperationCanceler(Action cancel) { this.cancel = cancel; }

        public void Cancel() => cancel();
    }

    public class RestOperationCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        public RestOperationCompletedEventArgs(T response, Exception error, bool cancelled) : base(error, cancelled, null)
        {
            Response = response;
        }

        public T Response { get; }
    }

    public class RestTemplate
    {
        public Uri BaseAddress { get; set; }
        /// <summary>
        /// This is null unless set, so in this stub a status of 400 or more ends in the
        /// RestClientException thrown in Execute; Spring.NET's RestTemplate starts with a
        /// DefaultResponseErrorHandler, which throws HttpClientErrorException or
        /// HttpServerErrorException instead.
        /// </summary>
        public IResponseErrorHandler ErrorHandler { get; set; }
        /// <summary>
        /// This list starts empty in this stub, so a template given no converters can send no
        /// request object and read no body; the Spring.NET RestTemplate constructor registers
        /// default converters, such as those for strings, byte arrays and forms.
        /// </summary>
        public IList<IHttpMessageConverter> MessageConverters { get; set; } = new List<IHttpMessageConverter>();
        public IList<IClientHttpRequestInterceptor> RequestInterceptors { get; } = new List<IClientHttpRequestInterceptor>();

        /// <summary>
        /// This stub offers only asynchronous GET and POST to an object; Spring.NET's RestTemplate
        /// also has synchronous forms and Put, Delete, Exchange and other operations.
        /// </summary>
        public Task<T> GetForObjectAsync<T>(Uri url) where T : class
        {
            return DoExecuteAsync(url, HttpMethod.GET, new BodyCallback(this, null), new ConverterExtractor<T>(this), CancellationToken.None);
        }

        public Task<T> PostForObjectAsync<T>(Uri url, object request) where T : class
        {
            return DoExecuteAsync(url, HttpMethod.POST, new BodyCallback(this, request), new ConverterExtractor<T>(this), CancellationToken.None);
        }

        protected virtual Task<T> DoExecuteAsync<T>(Uri uri, HttpMethod method, IRequestCallback requestCallback, IResponseExtractor<T> responseExtractor, CancellationToken cancellationToken)
        {
            return Task.Run(() => Execute(uri, method, requestCallback, responseExtractor, null), cancellationToken);
        }

        /// <summary>Runs the request on the thread pool and reports to completed; Cancel aborts it.</summary>
        protected virtual RestOperationCanceler DoExecuteAsync<T>(Uri uri, HttpMethod method, IRequestCallback requestCallback, IResponseExtractor<T> responseExtractor, Action<RestOperationCompletedEventArgs<T>> completed)
        {
            var request = new HttpWebRequest[1];
            bool cancelled = false;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    T response = Execute(uri, method, requestCallback, responseExtractor, request);
                    completed(new RestOperationCompletedEventArgs<T>(response, null, cancelled));
                }
                catch (Exception error)
                {
                    completed(new RestOperationCompletedEventArgs<T>(default(T), cancelled ? null : error, cancelled));
                }
            });
            return new RestOperationCanceler(() => { cancelled = true; request[0]?.Abort(); });
        }

        private Uri Resolve(Uri uri)
        {
            Uri absolute = uri.IsAbsoluteUri ? uri : new Uri(BaseAddress, uri);
            string host = Environment.GetEnvironmentVariable("SPRING_REST_HOST");
            if (string.IsNullOrEmpty(host)) return absolute;
            return new Uri(new Uri(host), absolute.PathAndQuery);
        }

        private T Execute<T>(Uri uri, HttpMethod method, IRequestCallback requestCallback, IResponseExtractor<T> responseExtractor, HttpWebRequest[] current)
        {
            var message = new Request(Resolve(uri), method);
            requestCallback?.DoWithRequest(message);
            foreach (var interceptor in RequestInterceptors) interceptor.Intercept(message);
            var web = (HttpWebRequest)WebRequest.Create(message.Uri);
            if (current != null) current[0] = web;
            web.Method = method.Method;
            web.Headers.Add(message.Headers);
            if (message.ContentType != null) web.ContentType = message.ContentType;
            if (method == HttpMethod.POST)
            {
                byte[] body = message.Buffer.ToArray();
                web.ContentLength = body.Length;
                using (Stream stream = web.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            HttpWebResponse web2;
            try { web2 = (HttpWebResponse)web.GetResponse(); }
            catch (WebException e) when (e.Response is HttpWebResponse) { web2 = (HttpWebResponse)e.Response; }
            using (web2)
            {
                var response = new Response(web2);
                if (ErrorHandler != null && ErrorHandler.HasError(uri, method, response))
                {
                    ErrorHandler.HandleError(uri, method, response);
                }
                else if ((int)response.StatusCode >= 400)
                {
                    throw new RestClientException(method + " " + uri + " failed: " + (int)response.StatusCode + " " + response.StatusDescription);
                }
                return responseExtractor == null ? default(T) : responseExtractor.ExtractData(response);
            }
        }

        private class Request : IClientHttpRequest
        {
            public Request(Uri uri, HttpMethod method) { Uri = uri; Method = method; }
            public Uri Uri { get; }
            public HttpMethod Method { get; }
            public WebHeaderCollection Headers { get; } = new WebHeaderCollection();
            public string ContentType { get; set; }
            public MemoryStream Buffer { get; } = new MemoryStream();
            public Stream Body => Buffer;
        }

        private class Response : IClientHttpResponse
        {
            private readonly MemoryStream body = new MemoryStream();

            public Response(HttpWebResponse response)
            {
                StatusCode = response.StatusCode;
                StatusDescription = response.StatusDescription;
                ContentType = response.ContentType;
                using (Stream stream = response.GetResponseStream()) stream.CopyTo(body);
                body.Position = 0;
            }
            public HttpStatusCode StatusCode { get; }
            public string StatusDescription { get; }
            public string ContentType { get; }
            public Stream Body => body;
        }

        /// <summary>Writes the request object, if any, with the first converter that can.</summary>
        private class BodyCallback : IRequestCallback
        {
            private readonly RestTemplate template;
            private readonly object content;

            public BodyCallback(RestTemplate template, object content) { this.template = template; this.content = content; }

            public void DoWithRequest(IClientHttpRequest request)
            {
                if (content == null) return;
                var converter = template.MessageConverters.FirstOrDefault(c => c.CanWrite(content.GetType()))
                    ?? throw new RestClientException("No message converter writes " + content.GetType());
                converter.Write(content, request);
            }
        }

        /// <summary>Reads the body as T with the first converter that can.</summary>
        private class ConverterExtractor<T> : IResponseExtractor<T>
        {
            private readonly RestTemplate template;

            public ConverterExtractor(RestTemplate template) { this.template = template; }

            public T ExtractData(IClientHttpResponse response)
            {
                var converter = template.MessageConverters.FirstOrDefault(c => c.CanRead(typeof(T), response.ContentType))
                    ?? throw new RestClientException("No message converter reads " + typeof(T) + " from " + response.ContentType);
                return (T)converter.Read(typeof(T), response);
            }
        }
    }
}
