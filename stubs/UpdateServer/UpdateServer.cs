// Stand-in for the product's update server (the online updater's sourceUrl): serves the files of
// one folder over HTTP on this machine only (127.0.0.1 and localhost), GET and HEAD.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UpdateServer
{
    public class UpdateServer : IDisposable
    {
        private readonly string m_root;
        private readonly HttpListener m_listener = new HttpListener();
        private Thread m_thread;

        public UpdateServer(string folder, int port)
        {
            m_root = Path.GetFullPath(folder);
            Port = port;
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public int Port { get; }

        public void Start()
        {
            m_listener.Start();
            m_thread = new Thread(Serve) { IsBackground = true };
            m_thread.Start();
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = Path.GetFullPath(Path.Combine(m_root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                string method = context.Request.HttpMethod;
                if (method != "GET" && method != "HEAD")
                {
                    response.StatusCode = 405;
                }
                else if (!path.StartsWith(m_root, StringComparison.Ordinal) || !File.Exists(path))
                {
                    response.StatusCode = 404;
                }
                else
                {
                    byte[] data = File.ReadAllBytes(path);
                    response.ContentType = "application/octet-stream";
                    response.ContentLength64 = data.Length;
                    if (method == "GET")
                    {
                        response.OutputStream.Write(data, 0, data.Length);
                    }
                }
                Console.WriteLine(method + " " + context.Request.Url.AbsolutePath + " " + response.StatusCode);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                response.StatusCode = 500;
            }
            response.Close();
        }
    }

    internal static class Program
    {
        /// <summary>
        /// UpdateServer [FOLDER [PORT]]: serves FOLDER (www beside this program by default) on
        /// http://localhost:PORT/ (8765 by default) until Enter is pressed, or until it is ended
        /// when it has no input.
        /// </summary>
        private static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "www");
            int port = args.Length > 1 ? int.Parse(args[1]) : 8765;
            using (UpdateServer server = new UpdateServer(folder, port))
            {
                server.Start();
                Console.WriteLine("serving " + folder + " on http://localhost:" + port + "/");
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
