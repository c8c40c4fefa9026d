/*
 * Wraps FtpWebRequest for upload, download, delete, directory listing and existence checks against
 * one server. InitFtp stores the credentials and base URI once, either from the constructor when
 * all three values are given or from a later call, and every request builds its URI from that
 * base. Each method opens a new request. Where existence is being tested, status 550
 * (ActionNotTakenFileUnavailable) becomes false or an empty list, and other failures propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace BriteZa.Tools
{
    internal class FtpTool
    {
        private string username;
        private string password;
        private string ftpUri;

        // 初始化构造函数，可选构造时初始化FTP连接参数
        public FtpTool(string username = "", string password = "", string ftpUri = "")
        {
            // If any argument is empty nothing is stored, and InitFtp must be called before any
            // request.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(ftpUri)) {
                InitFtp(username, password, ftpUri);
            }
        }

        // 初始化FTP连接参数
        public void InitFtp(string username, string password, string ftpUri)
        {
            this.username = username;
            this.password = password;
            this.ftpUri = ftpUri.TrimEnd('/'); // 移除结尾的斜杠以避免双斜杠问题
        }

        // 上传文件到FTP
        public void UploadFile(string remotePath, string filePath)
        {
            var request = (FtpWebRequest)WebRequest.Create($"{ftpUri}/{remotePath}");
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.UploadFile;

            // The whole file is read into memory so ContentLength can be set before the stream is
            // written.
            byte[] fileContent = File.ReadAllBytes(filePath);
            request.ContentLength = fileContent.Length;

            using (var requestStream = request.GetRequestStream())
            {
                requestStream.Write(fileContent, 0, fileContent.Length);
            }

            using (var response = (FtpWebResponse)request.GetResponse())
            {
                // Only ClosingData (226) is accepted as success; anything else throws with the
                // server's description.
                if (response.StatusCode != FtpStatusCode.ClosingData)
                {
                    throw new Exception($"上传文件 {filePath} 到 FTP 目录 {remotePath} 失败，{response.StatusDescription}");
                }
            }
        }

        // 读取FTP目录下所有文件和子文件夹，返回全路径列表（相对路径处理保持一致）
        public List<string> ListDirectory(string remotePath)
        {
            var files = new List<string>();
            try
            {
                // No slash is inserted here, so remotePath should start with "/"; "#" is escaped
                // as %23 so it is not read as a URI fragment.
                var request = (FtpWebRequest)WebRequest.Create((ftpUri + remotePath).Replace("#", "%23"));
                request.Credentials = new NetworkCredential(username, password);
                request.Method = WebRequestMethods.Ftp.ListDirectory;

                using (var response = (FtpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Each entry is prefixed with remotePath up to its last slash:
                        // "/data/logs" with entry a.txt gives "/data/a.txt", "/data/logs/" gives
                        // "/data/logs/a.txt", and a path without a slash gives "/a.txt".
                        files.Add(remotePath.Substring(0, remotePath.LastIndexOf('/') >= 0 ? remotePath.LastIndexOf('/') : 0) + "/" + line);
                    }
                    return files;
                }

            }
            catch (WebException e)
            {
                var response = e.Response as FtpWebResponse;
                // A 550 reply means the directory is missing or unreadable and yields an empty
                // list; other errors are rethrown.
                if (response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    return files;
                }
                throw;
            }

        }

        // 下载FTP文件至本地
        public void DownloadFile(string remotePath, string downloadPath)
        {
            var request = (FtpWebRequest)WebRequest.Create(ftpUri+"/"+ remotePath);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.DownloadFile;

            using (var response = (FtpWebResponse)request.GetResponse())
            using (var responseStream = response.GetResponseStream())
            using (var fileStream = new FileStream(downloadPath, FileMode.Create))
            {
                // FileMode.Create overwrites any existing local file, and the status is checked
                // only after the data has been copied.
                responseStream.CopyTo(fileStream);
                if (response.StatusCode != FtpStatusCode.ClosingData)
                {
                    throw new Exception($"下载 FTP 文件 {remotePath} 到本地 {downloadPath} 失败，{response.StatusDescription}");
                }
            }
        }

        // 删除FTP目录下文件
        public void DeleteFile(string remotePath)
        {
            var request = (FtpWebRequest)WebRequest.Create(ftpUri + "/" + remotePath);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.DeleteFile;

            using (var response = (FtpWebResponse)request.GetResponse())
            {
                // Any status other than ClosingData is treated as failure.
                if (response.StatusCode != FtpStatusCode.ClosingData)
                {
                    throw new Exception($"删除 FTP 文件 {remotePath} 失败，{response.StatusDescription}");
                }
            }
        }
        // 判断FTP目录文件是否存在
        public bool ExistPath(string remotePath)
        {
            try
            {
                var request = (FtpWebRequest)WebRequest.Create(ftpUri + "/" + remotePath);
                request.Credentials = new NetworkCredential(username, password);
                // A directory listing request serves as an existence probe: any successful reply
                // means the path exists, 550 means it does not, and other errors are rethrown.
                request.Method = WebRequestMethods.Ftp.ListDirectory;

                using (var response = (FtpWebResponse)request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException e)
            {
                var response = e.Response as FtpWebResponse;
                if (response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    return false;
                }
                throw;
            }

        }
        // 判断FTP目录是否是文件
        public bool IsFile(string remotePath)
        {
            // Costs two round trips, the existence check and then a size request; a 550 on the
            // size request is read as not a file.
            if (ExistPath(remotePath))
            {
                try
                {
                    var request = (FtpWebRequest)WebRequest.Create(ftpUri + "/" + remotePath);
                    request.Credentials = new NetworkCredential(username, password);
                    request.Method = WebRequestMethods.Ftp.GetFileSize;

                    using (var response = (FtpWebResponse)request.GetResponse())
                    {
                        return true;
                    }
                }
                catch (WebException e)
                {
                    var response = e.Response as FtpWebResponse;
                    if (response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                    {
                        return false;
                    }
                    throw;
                }
            }
            // A path that does not exist is not a file.
            return false;
        }
    }
}
