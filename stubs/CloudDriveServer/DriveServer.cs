// Stand-in for the cloud drive service (its file REST API, quota and signed-in user) that 014's
// BaiduTemplate calls. It listens on 127.0.0.1 only, on a free port, keeps the drive's files in a
// folder, and answers JSON as the calls expect; errors come as an HTTP status of 400 or more with
// {"error_code":N,"error_msg":"..."}. Any non-empty access_token is taken: the sign-in service is
// not rebuilt.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace CloudDriveServer
{
    public class DriveServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string root;
        private readonly Thread thread;
        private long requestId;

        /// <param name="root">folder that holds the drive's files</param>
        public DriveServer(string root)
        {
            this.root = Path.GetFullPath(root);
            Directory.CreateDirectory(this.root);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Address);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public int Port { get; }
        public string Address => "http://127.0.0.1:" + Port + "/";

        public void Dispose()
        {
            listener.Close();
        }

        private class DriveError : Exception
        {
            public DriveError(HttpStatusCode status, int code, string message) : base(message) { Status = status; Code = code; }
            public HttpStatusCode Status { get; }
            public int Code { get; }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            object reply;
            byte[] bytes = null;
            try
            {
                reply = Handle(context.Request, ref bytes);
            }
            catch (DriveError e)
            {
                response.StatusCode = (int)e.Status;
                reply = new Dictionary<string, object> { { "error_code", e.Code }, { "error_msg", e.Message } };
            }
            if (reply is Dictionary<string, object> json)
            {
                json["request_id"] = Interlocked.Increment(ref requestId);
                bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(json));
                response.ContentType = "text/html;charset=UTF-8";
            }
            else
            {
                response.ContentType = "application/octet-stream";
            }
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private object Handle(HttpListenerRequest request, ref byte[] download)
        {
            NameValueCollection query = request.QueryString;
            if (string.IsNullOrEmpty(query["access_token"]))
                throw new DriveError(HttpStatusCode.Unauthorized, 110, "Access token invalid or no longer valid");
            byte[] body = new byte[0];
            if (request.HasEntityBody)
            {
                var buffer = new MemoryStream();
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            string endpoint = request.Url.AbsolutePath.TrimEnd('/');
            if (endpoint.EndsWith("/passport/users/getLoggedInUser"))
                return new Dictionary<string, object> { { "uid", "1" }, { "uname", "loopback user" }, { "portrait", "" } };
            if (endpoint.EndsWith("/pcs/quota"))
                return new Dictionary<string, object> { { "quota", 1L << 40 }, { "used", Directory.GetFiles(root, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) } };
            if (!endpoint.EndsWith("/pcs/file"))
                throw new DriveError(HttpStatusCode.NotFound, 3, "Unsupported open api");

            switch (query["method"])
            {
                case "upload":
                    {
                        string target = Local(query["path"]);
                        if (File.Exists(target) && query["ondup"] == "newcopy")
                            target = NewCopyName(target);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.WriteAllBytes(target, FilePart(request.ContentType, body));
                        return Meta(target);
                    }
                case "download":
                    download = File.ReadAllBytes(Existing(query["path"], true));
                    return download;
                case "mkdir":
                    {
                        string target = Local(query["path"]);
                        if (File.Exists(target) || Directory.Exists(target))
                            throw new DriveError(HttpStatusCode.BadRequest, 31061, "file already exists");
                        Directory.CreateDirectory(target);
                        return Meta(target);
                    }
                case "meta":
                    return List(Paths(query, body, "path").Select(p => Meta(Existing(p, false))));
                case "list":
                    return List(Listing(query));
                case "copy":
                case "move":
                    {
                        var done = new List<object>();
                        foreach (var pair in Pairs(query, body))
                        {
                            string from = Existing(pair.Key, false), to = Local(pair.Value);
                            Directory.CreateDirectory(Path.GetDirectoryName(to));
                            Transfer(from, to, query["method"] == "move");
                            done.Add(new Dictionary<string, object> { { "from", pair.Key }, { "to", pair.Value } });
                        }
                        return new Dictionary<string, object> { { "extra", new Dictionary<string, object> { { "list", done } } } };
                    }
                case "delete":
                    foreach (string path in Paths(query, body, "path"))
                    {
                        string target = Existing(path, false);
                        if (Directory.Exists(target)) Directory.Delete(target, true);
                        else File.Delete(target);
                    }
                    return new Dictionary<string, object>();
                case "search":
                    {
                        string keyword = query["wd"] ?? "";
                        var found = Directory.GetFileSystemEntries(Existing(query["path"], false), "*", query["re"] == "1" ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                            .Where(f => Path.GetFileName(f).IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0);
                        return List(found.Select(Meta));
                    }
                case "diff":
                    {
                        long since = long.TryParse(query["cursor"], out long cursor) ? cursor : 0;
                        var entries = new Dictionary<string, object>();
                        foreach (string f in Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories).Where(f => File.GetLastWriteTimeUtc(f).Ticks > since))
                            entries[Remote(f)] = Meta(f);
                        return new Dictionary<string, object> { { "entries", entries }, { "has_more", false }, { "reset", since == 0 }, { "cursor", DateTime.UtcNow.Ticks.ToString() } };
                    }
                default:
                    throw new DriveError(HttpStatusCode.BadRequest, 31023, "param error");
            }
        }

        private static Dictionary<string, object> List(IEnumerable<object> items) => new Dictionary<string, object> { { "list", items.ToList() } };

        /// <summary>The local file of a drive path; paths stay below the folder.</summary>
        private string Local(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("/") || path.Split('/').Any(p => p == ".."))
                throw new DriveError(HttpStatusCode.BadRequest, 31023, "param error: path " + path);
            return Path.Combine(root, path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        private string Existing(string path, bool fileOnly)
        {
            string local = Local(path);
            if (!File.Exists(local) && (fileOnly || !Directory.Exists(local)))
                throw new DriveError(HttpStatusCode.NotFound, 31066, "file does not exist");
            return local;
        }

        private string Remote(string local) => "/" + local.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');

        private static string NewCopyName(string target)
        {
            string stem = Path.Combine(Path.GetDirectoryName(target), Path.GetFileNameWithoutExtension(target));
            for (int i = 1; ; i++)
            {
                string candidate = stem + "(" + i + ")" + Path.GetExtension(target);
                if (!File.Exists(candidate)) return candidate;
            }
        }

        private Dictionary<string, object> Meta(string local)
        {
            bool isDir = Directory.Exists(local);
            var meta = new Dictionary<string, object>
            {
                { "fs_id", (long)(uint)Remote(local).GetHashCode() },
                { "path", Remote(local) },
                { "ctime", ToUnix(isDir ? Directory.GetCreationTimeUtc(local) : File.GetCreationTimeUtc(local)) },
                { "mtime", ToUnix(isDir ? Directory.GetLastWriteTimeUtc(local) : File.GetLastWriteTimeUtc(local)) },
                { "size", isDir ? 0 : new FileInfo(local).Length },
                { "isdir", isDir ? 1 : 0 }
            };
            if (isDir)
                meta["ifhassubdir"] = Directory.GetDirectories(local).Length > 0 ? 1 : 0;
            else
                using (var md5 = MD5.Create()) meta["md5"] = BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(local))).Replace("-", "").ToLower();
            return meta;
        }

        private static long ToUnix(DateTime utc) => (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

        private IEnumerable<object> Listing(NameValueCollection query)
        {
            string folder = Existing(query["path"], false);
            IEnumerable<string> entries = Directory.GetFileSystemEntries(folder);
            switch (query["by"])
            {
                case "time": entries = entries.OrderBy(e => File.GetLastWriteTimeUtc(e)); break;
                case "size": entries = entries.OrderBy(e => Directory.Exists(e) ? 0 : new FileInfo(e).Length); break;
                default: entries = entries.OrderBy(e => Path.GetFileName(e), StringComparer.Ordinal); break;
            }
            if (query["order"] == "desc") entries = entries.Reverse();
            // limit "n-m" gives the entries n to m-1.
            string[] limit = (query["limit"] ?? "").Split('-');
            if (limit.Length == 2 && int.TryParse(limit[0], out int from) && int.TryParse(limit[1], out int to))
                entries = entries.Skip(from).Take(to - from);
            return entries.Select(Meta).ToList();
        }

        /// <summary>The paths of a call: its "path", or the {"list":[{"path":..}]} of its param or body.</summary>
        private static IEnumerable<string> Paths(NameValueCollection query, byte[] body, string key)
        {
            if (query[key] != null) return new[] { query[key] };
            return ListOf(query, body).Select(item => item.GetProperty(key).GetString()).ToList();
        }

        private static IEnumerable<KeyValuePair<string, string>> Pairs(NameValueCollection query, byte[] body)
        {
            if (query["from"] != null) return new[] { new KeyValuePair<string, string>(query["from"], query["to"]) };
            return ListOf(query, body).Select(item => new KeyValuePair<string, string>(item.GetProperty("from").GetString(), item.GetProperty("to").GetString())).ToList();
        }

        private static IEnumerable<JsonElement> ListOf(NameValueCollection query, byte[] body)
        {
            string json = query["param"] ?? Encoding.UTF8.GetString(body);
            if (string.IsNullOrEmpty(json))
                throw new DriveError(HttpStatusCode.BadRequest, 31023, "param error");
            using (JsonDocument document = JsonDocument.Parse(json))
                return document.RootElement.GetProperty("list").EnumerateArray().Select(e => e.Clone()).ToList();
        }

        private static void Transfer(string from, string to, bool move)
        {
            if (File.Exists(from))
            {
                if (move) File.Move(from, to); else File.Copy(from, to);
                return;
            }
            if (move) { Directory.Move(from, to); return; }
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        /// <summary>The content of the multipart/form-data field named "file".</summary>
        private static byte[] FilePart(string contentType, byte[] body)
        {
            string boundary = "--" + (contentType ?? "").Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("boundary="))?.Substring(9);
            if (boundary == "--")
                throw new DriveError(HttpStatusCode.BadRequest, 31023, "param error: no multipart body");
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(body);
            foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headEnd < 0 || part.Substring(0, headEnd).IndexOf("name=\"file\"", StringComparison.Ordinal) < 0) continue;
                string content = part.Substring(headEnd + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                return Encoding.GetEncoding("ISO-8859-1").GetBytes(content);
            }
            throw new DriveError(HttpStatusCode.BadRequest, 31023, "param error: no file field");
        }
    }
}
