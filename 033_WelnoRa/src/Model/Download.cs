using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace WelnoRa.Model
{
    /// <summary>
    /// Fetches the update XML and the packages. The scheme of the URL chooses the way: http(s) by
    /// web request, ftp with the user name and password of ZwUpdateConfig.xml, and a file or share
    /// path (a share with its domain) by copying.
    /// </summary>
    public static class Download
    {
        /// <summary>
        /// Progress of one download: whole size, bytes done, speed in KB/s, and whether it is
        /// still going.
        /// </summary>
        public delegate void Callback(long lPackageSize, long lDownloadProgress, float fSpeed, bool bDownloadState);

        private const int BufferSize = 64 * 1024;
        private const int TimeoutMs = 10000;

        /// <summary>
        /// Length in bytes of what the last DownloadShow fetched.
        /// </summary>
        public static long ContentLength { get; private set; }

        public static bool CheckInternetConnection()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// True when the server answers for the URL, i.e. the file there can be fetched.
        /// </summary>
        public static bool CheckServerConnection(string url)
        {
            try
            {
                return FileSize(url) >= 0;
            }
            catch (Exception ex)
            {
                Logger.Log("CheckServerConnection " + url + ": " + ex.Message);
                return false;
            }
        }

        public static bool DownloadShow(string sourceUrl, string destinationPath, out int downloadByte)
        {
            return DownloadShow(sourceUrl, destinationPath, out downloadByte, null);
        }

        /// <summary>
        /// Downloads sourceUrl into destinationPath, reporting progress to callback. On failure the
        /// partial file is removed and false is returned.
        /// </summary>
        public static bool DownloadShow(string sourceUrl, string destinationPath, out int downloadByte, Callback callback)
        {
            downloadByte = 0;
            ContentLength = 0;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destinationPath)));
                using (WebResponse response = CreateRequest(sourceUrl, WebRequestMethods.Http.Get).GetResponse())
                using (Stream input = response.GetResponseStream())
                using (Stream output = new FileStream(destinationPath, FileMode.Create))
                {
                    long total = response.ContentLength;
                    byte[] buffer = new byte[BufferSize];
                    Stopwatch watch = Stopwatch.StartNew();
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        downloadByte += read;
                        float speed = (float)(downloadByte / 1024.0 / Math.Max(watch.Elapsed.TotalSeconds, 0.001));
                        callback?.Invoke(total, downloadByte, speed, true);
                    }
                    ContentLength = downloadByte;
                    callback?.Invoke(total < 0 ? downloadByte : total, downloadByte, 0, false);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log("Download " + sourceUrl + " failed: " + ex.Message);
                try { File.Delete(destinationPath); } catch (Exception) { }
                downloadByte = 0;
                return false;
            }
        }

        /// <summary>
        /// Downloads go past the local web cache (see CreateRequest), so no cached copy of the file
        /// is left to clear.
        /// </summary>
        public static void ClearInternetCacheFile(string fileName)
        {
            Logger.Log("no cached copy kept of " + fileName);
        }

        /// <summary>
        /// Size in bytes of the file at url, or 0 when it cannot be had.
        /// </summary>
        public static int FileSizeM(string url)
        {
            try
            {
                return (int)Math.Max(FileSize(url), 0);
            }
            catch (Exception ex)
            {
                Logger.Log("FileSizeM " + url + ": " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Posts the encrypted usage record to url; true when the server took it.
        /// </summary>
        public static bool SendUpdateInfo(string url, string data)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "text/plain; charset=utf-8";
                    client.UploadData(url, Encoding.UTF8.GetBytes(data));
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log("SendUpdateInfo " + url + ": " + ex.Message);
                return false;
            }
        }

        private static long FileSize(string url)
        {
            Uri uri = new Uri(url);
            if (uri.IsFile || uri.IsUnc)
            {
                return new FileInfo(uri.LocalPath).Length;
            }
            string method = uri.Scheme == Uri.UriSchemeFtp ? WebRequestMethods.Ftp.GetFileSize : WebRequestMethods.Http.Head;
            using (WebResponse response = CreateRequest(url, method).GetResponse())
            {
                return response.ContentLength;
            }
        }

        private static WebRequest CreateRequest(string url, string method)
        {
            Uri uri = new Uri(url);
            WebRequest request = WebRequest.Create(uri);
            request.Timeout = TimeoutMs;
            request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
            if (!string.IsNullOrEmpty(LocalConfig.Instance.UserName))
            {
                request.Credentials = new NetworkCredential(LocalConfig.Instance.UserName, LocalConfig.Instance.UserPassword, LocalConfig.Instance.Domain);
            }
            if (uri.IsFile || uri.IsUnc)
            {
                return request;
            }
            if (request is FtpWebRequest ftp)
            {
                ftp.Method = method == WebRequestMethods.Http.Get ? WebRequestMethods.Ftp.DownloadFile : method;
                ftp.UseBinary = true;
                return ftp;
            }
            request.Method = method;
            return request;
        }
    }
}
