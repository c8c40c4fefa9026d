/*
 * Wraps FtpWebRequest to upload, download, delete, list and probe paths on one FTP server whose
 * user name, password and base URI are stored by InitFtp. Each operation builds a new request from
 * the stored base URI plus the remote path, attaches fresh NetworkCredential values and sends one
 * FTP command; IsFile is the exception, running ExistPath first and then a size query. The
 * transfer and delete methods check the final status code and throw on any other value. The
 * listing and probing methods turn a 550 "file unavailable" reply into an empty list or false and
 * rethrow every other WebException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace BriteZa.Bases
{
    internal class FtpBase
    {
        /// <summary>
        /// FTP的登录用户名
        /// </summary>
        private string username;

        /// <summary>
        /// FTP的登录密码
        /// </summary>
        private string password;

        /// <summary>
        /// FTP的URI地址
        /// </summary>
        private string ftpUri;

        /// <summary>
        /// 初始化FtpBase
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="ftpUri"></param>
        public FtpBase(string username = "", string password = "", string ftpUri = "")
        {
            // All three values must be non-empty for the constructor to initialize; if any is
            // missing, the fields stay unset and InitFtp has to be called before the first
            // request.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(ftpUri))
            {
                InitFtp(username, password, ftpUri);
            }
        }

        /// <summary>
        /// 初始化FTP
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="ftpUri"></param>
        public void InitFtp(string username, string password, string ftpUri)
        {
            this.username = username;
            this.password = password;
            this.ftpUri = ftpUri.TrimEnd('/');
        }

        /// <summary>
        /// 上传文件到FTP服务器
        /// </summary>
        /// <param name="remotePath">远程文件路径，如"/example.txt"</param>
        /// <param name="filePath">本地文件路径，如"c:\example.txt"</param>
        public void UploadFile(string remotePath, string filePath)
        {
            var requestFTP = WebRequest.Create(this.ftpUri + "/" + remotePath) as FtpWebRequest;
            requestFTP.Credentials = new NetworkCredential(this.username, this.password);
            requestFTP.Method = WebRequestMethods.Ftp.UploadFile;
            // The whole local file is read into memory, and its byte count is declared as
            // ContentLength before the body is written.
            var fileBytes = File.ReadAllBytes(filePath);
            requestFTP.ContentLength = fileBytes.Length;
            // The request stream is closed before GetResponse, which completes the transfer and
            // returns the server's final reply.
            using (var requestStream = requestFTP.GetRequestStream())
            {
                requestStream.Write(fileBytes, 0, fileBytes.Length);
            }
            using (var responseFTP = requestFTP.GetResponse() as FtpWebResponse)
            {
                // 226 ClosingData means the data connection finished the transfer; any other final
                // status becomes an exception carrying the server's description.
                if (responseFTP.StatusCode != FtpStatusCode.ClosingData)
                {
                    throw new Exception($"上传文件 {filePath} 到 FTP 目录 {remotePath} 失败，{responseFTP.StatusDescription}");
                }
            }
        }

        /// <summary>
        /// 获取FTP服务器指定目录下的所有文件和文件夹
        /// </summary>
        /// <param name="remotePath">远程文件路径，如"/example"</param>
        public List<string> ListDirectory(string remotePath)
        {
            List<string> result = new List<string>();
            try
            {
                // No '/' is inserted here, so remotePath is expected to start with one. '#' is
                // percent-encoded because an unescaped '#' starts a URI fragment and would cut off
                // the rest of the path.
                var requestUri = (ftpUri + remotePath).Replace("#", "%23");
                var listRequest = WebRequest.Create(requestUri) as FtpWebRequest;
                listRequest.Credentials = new NetworkCredential(username, password);
                // ListDirectory sends NLST, so each response line is a bare entry name with no
                // size or date.
                listRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                using (var response = listRequest.GetResponse() as FtpWebResponse)
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        string infoLine;
                        while ((infoLine = reader.ReadLine()) != null)
                        {
                            // Each name is prefixed with remotePath cut before its last '/'. For
                            // example, "/a/b" with entry "x" gives "/a/x", while "/a" or a path
                            // with no '/' gives "/x".
                            result.Add(remotePath.Substring(0, remotePath.LastIndexOf('/') >= 0 ? remotePath.LastIndexOf('/') : 0) + "/" + infoLine);
                        }
                    }
                }
                return result;
            }
            catch (WebException ex)
            {
                var response = ex.Response as FtpWebResponse;
                // Only 550 ActionNotTakenFileUnavailable yields the empty list; everything else is
                // rethrown, including failures that carry no FTP response.
                if (response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    return result;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 下载FTP文件
        /// </summary>
        /// <param name="remotePath">远程文件路径，如"/example.txt"</param>
        /// <param name="downloadPath">下载目录，如"c:\example"</param>
        public void DownloadFile(string remotePath, string downloadPath)
        {
            // downloadPath is opened with FileMode.Create, so it names the target file itself and
            // any file already there is overwritten.
            var requestFTP = WebRequest.Create(this.ftpUri + "/" + remotePath) as FtpWebRequest;
            requestFTP.Credentials = new NetworkCredential(this.username, this.password);
            requestFTP.Method = WebRequestMethods.Ftp.DownloadFile;
            using (var responseFTP = requestFTP.GetResponse() as FtpWebResponse)
            {
                using (var responseStream = responseFTP.GetResponseStream())
                {
                    using (var fileStream = new FileStream(downloadPath, FileMode.Create))
                    {
                        responseStream.CopyTo(fileStream);
                        // The status is read only after the stream has been copied, so the local
                        // file has already been written when this exception is thrown.
                        if (responseFTP.StatusCode != FtpStatusCode.ClosingData)
                        {
                            throw new Exception($"下载 FTP 文件 {remotePath} 到本地 {downloadPath} 失败，{responseFTP.StatusDescription}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 删除FTP文件
        /// </summary>
        /// <param name="remotePath">远程文件路径，如"/example.txt"</param>
        public void DeleteFile(string remotePath)
        {
            var requestFTP = WebRequest.Create(this.ftpUri + "/" + remotePath) as FtpWebRequest;
            requestFTP.Credentials = new NetworkCredential(this.username, this.password);
            requestFTP.Method = WebRequestMethods.Ftp.DeleteFile;
            using (var responseFTP = requestFTP.GetResponse() as FtpWebResponse)
            {
                // Deletion counts as successful only on 250 FileActionOK.
                if (responseFTP.StatusCode != FtpStatusCode.FileActionOK)
                {
                    throw new Exception($"删除 FTP 文件 {remotePath} 失败，{responseFTP.StatusDescription}");
                }
            }
        }

        /// <summary>
        /// 检查FTP中是否存在目录或文件
        /// </summary>
        /// <param name="remotePath">远程路径，如"/example"或"/example.txt"</param>
        public bool ExistPath(string remotePath)
        {
            try
            {
                // Any successful listing reply counts as the path existing; the response body is
                // never read.
                var requestUri = ftpUri + "/" + remotePath;
                var listRequest = WebRequest.Create(requestUri) as FtpWebRequest;
                listRequest.Credentials = new NetworkCredential(username, password);
                listRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                using (var response = listRequest.GetResponse() as FtpWebResponse)
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as FtpWebResponse;
                // Only 550 maps to false, so a network or login failure propagates instead of
                // being reported as a missing path.
                if (response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    return false;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 检查远程路径是否为文件
        /// </summary>
        /// <param name="remotePath">远程文件路径，如"/example.txt"</param>
        public bool IsFile(string remotePath)
        {
            // Two round trips: the listing check first, then a SIZE request; a 550 reply to SIZE
            // on an existing path is read as "not a file".
            if (this.ExistPath(remotePath))
            {
                try
                {
                    var requestFTP = WebRequest.Create(this.ftpUri + "/" + remotePath) as FtpWebRequest;
                    requestFTP.Credentials = new NetworkCredential(this.username, this.password);
                    requestFTP.Method = WebRequestMethods.Ftp.GetFileSize;
                    using (var response = requestFTP.GetResponse() as FtpWebResponse)
                    {
                        return true;
                    }
                }
                catch (WebException ex)
                {
                    var response = ex.Response as FtpWebResponse;
                    if (response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                    {
                        return false;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            else
            {
                // A path that does not exist is reported as not a file, and no size request is
                // sent.
                return false;
            }
        }
    }

}
