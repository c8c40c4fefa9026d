/*
 * Wraps FtpWebRequest calls for uploading, listing, downloading, deleting and probing paths on one
 * FTP server. Credentials and the base URI live in fields set by InitFtp; the constructor calls it
 * only when all three arguments are non-empty, so otherwise InitFtp must be called before any
 * other method. Each operation builds a fresh request from the base URI plus the remote path.
 * Failures surface as exceptions, except that status ActionNotTakenFileUnavailable becomes an
 * empty list or false in ListDirectory, ExistPath and IsFile; IsFile calls ExistPath first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace BriteZa.Bases
{
    internal class FtpBase
    {
        // FTP 服务器地址和认证信息
        private string username;
        private string password;
        private string ftpUri; // FTP 基本 URI

        /// <summary>
        /// 构造函数，初始化用户名、密码和 FTP 地址
        /// </summary>
        public FtpBase(string username = "", string password = "", string ftpUri = "")
        {
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(ftpUri))
            {
                InitFtp(username, password, ftpUri);
            }
        }
        /// <summary>
        /// 构造函数，初始化用户名、密码和 FTP 地址
        /// </summary>
        public void InitFtp(string username, string password, string ftpUri)
        {
            this.username = username;
            this.password = password;
            this.ftpUri = ftpUri.TrimEnd('/'); // 去掉末尾的斜杠
        }

        /// <summary>
        /// 上传文件到 FTP 服务器
        /// </summary>
        /// <param name="remotePath">服务器上的目标路径 (相对于基础目录)</param>
        /// <param name="filePath">本地文件的路径</param>
        public void UploadFile(string remotePath, string filePath)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpUri + "/" + remotePath);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.UploadFile;

            // The whole local file is read into memory and its length is set as ContentLength
            // before the body is written.
            byte[] fileContents = File.ReadAllBytes(filePath);
            request.ContentLength = fileContents.Length;

            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(fileContents, 0, fileContents.Length);
            }

            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            {
                // The upload counts as done only when the server replies ClosingData; any other
                // status becomes an exception naming both paths.
                if (response.StatusCode != FtpStatusCode.ClosingData)
                {
                    throw new Exception($"上传文件 {filePath} 到 FTP 目录 {remotePath} 失败，{response.StatusDescription}");
                }
            }
        }

        /// <summary>
        /// 列出 FTP 指定目录中的文件和子目录
        /// </summary>
        /// <param name="remotePath">服务器上的查询路径 (相对于基础目录)</param>
        /// <returns>文件和子目录的列表</returns>
        public List<string> ListDirectory(string remotePath)
        {
            List<string> fileList = new List<string>();

            try
            {
                // Unlike the other methods no "/" is inserted, so remotePath is appended as given;
                // "#" is escaped because it would otherwise start a URI fragment.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create((ftpUri + remotePath).Replace("#", "%23"));
                request.Credentials = new NetworkCredential(username, password);
                request.Method = WebRequestMethods.Ftp.ListDirectory;

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Each returned name is prefixed with remotePath up to its last "/": for
                        // "/logs/" the entry a.txt becomes /logs/a.txt, and when remotePath has no
                        // "/" it becomes /a.txt.
                        fileList.Add(remotePath.Substring(0, remotePath.LastIndexOf('/') >= 0 ? remotePath.LastIndexOf('/') : 0) + "/" + line);
                    }
                }
                return fileList;
            }
            catch (WebException ex)
            {
                // Status ActionNotTakenFileUnavailable yields the empty list; any other web error
                // propagates to the caller.
                if (ex.Response is FtpWebResponse ftpResponse && ftpResponse.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    return fileList;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 从FTP服务器下载文件
        /// </summary>
        /// <param name="remotePath">服务器上的查询路径 (相对于基础目录)</param>
        /// <param name="downloadPath">下载到本地的路径</param>
        public void DownloadFile(string remotePath, string downloadPath)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpUri + "/" + remotePath);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.DownloadFile;

            // FileMode.Create creates or truncates the local file before the data is copied into
            // it.
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            using (FileStream fileStream = new FileStream(downloadPath, FileMode.Create))
            {
                responseStream.CopyTo(fileStream);
                // The status is checked after the copy, so when a non-ClosingData status throws,
                // the local file has already been written.
                if (response.StatusCode != FtpStatusCode.ClosingData)
                {
                    throw new Exception($"下载 FTP 文件 {remotePath} 到本地 {downloadPath} 失败，{response.StatusDescription}");
                }
            }
        }

        /// <summary>
        /// 删除 FTP 指定文件
        /// </summary>
        /// <param name="remotePath">服务器上的路径 (相对于基础目录)</param>
        public void DeleteFile(string remotePath)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpUri + "/" + remotePath);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.DeleteFile;

            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            {
                // Any status other than ClosingData is turned into an exception.
                if (response.StatusCode != FtpStatusCode.ClosingData)
                {
                    throw new Exception($"删除 FTP 文件 {remotePath} 失败，{response.StatusDescription}");
                }
            }
        }

        /// <summary>
        /// 检查 FTP 指定路径是否存在
        /// </summary>
        /// <param name="remotePath">服务器上的路径 (相对于基础目录)</param>
        public bool ExistPath(string remotePath)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpUri + "/" + remotePath);
                request.Credentials = new NetworkCredential(username, password);
                // A directory listing request serves as the existence probe: any successful
                // response means true, and the response is only opened and disposed.
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                if (ex.Response is FtpWebResponse ftpResponse && ftpResponse.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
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
        /// 检查 FTP 指定路径是否为文件
        /// </summary>
        /// <param name="remotePath">服务器上的路径 (相对于基础目录)</param>
        public bool IsFile(string remotePath)
        {
            // Takes two round trips, an existence check and then a size request that succeeds for
            // files; an existing path whose size request fails with ActionNotTakenFileUnavailable
            // is reported as not a file.
            if (ExistPath(remotePath))
            {
                try
                {
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpUri + "/" + remotePath);
                    request.Credentials = new NetworkCredential(username, password);
                    request.Method = WebRequestMethods.Ftp.GetFileSize;

                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    {
                        return true;
                    }
                }
                catch (WebException ex)
                {
                    if (ex.Response is FtpWebResponse ftpResponse && ftpResponse.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                    {
                        return false;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            return false;
        }
    }
}
