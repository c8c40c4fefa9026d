/*
 * Groups file-system helpers: extracting embedded resources to disk, finding processes that hold a
 * file through an extracted handle.exe, recursive copy and delete, path comparison and relative
 * paths. ExtractResource is static so ConfigTool can call it without an instance; the other
 * methods need a FileTool instance. DeleteFile handles wildcard patterns and passes extension
 * patterns on to DeleteFileByExtension.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Reflection;

namespace BriteZa.Tools
{
    internal class FileTool
    {
        // 提取资源
        public static void ExtractResource(string resourceName, string filePath)
        {
            // 如果资源目录不存在，则创建
            if (!Directory.Exists(Path.GetDirectoryName(filePath))) {
                // The directory is created even when the resource later turns out to be missing.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }

            // 打开嵌入资源流
            using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                // A missing resource returns silently and leaves any earlier copy of the file in
                // place.
                if (resourceStream == null)
                {
                    return; // 资源不存在
                }

                // 创建输出文件流并复制数据
                using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    // FileMode.Create truncates an existing file, so each call rewrites the
                    // extracted copy.
                    resourceStream.CopyTo(fileStream);
                    return; // 提取成功
                }
            }
        }
        public List<Dictionary<string, string>> GetProcessesLockingFile(string filePath)
        {
            var result = new List<Dictionary<string, string>>();

            try
            {


                string handlePath = Path.Combine(Path.GetTempPath(),"BriteZa", "handle.exe");
                // Extracted again on every call into the BriteZa temp folder before it is run.
                ExtractResource("BriteZa.resources.handle.exe", handlePath);

                var process = new Process
                {
                    StartInfo =
                {
                    FileName = handlePath,
                    Arguments = "-nobanner \"" + filePath + "\" /accepteula",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                }
                };

                process.Start();

                // Output is read to the end before WaitForExit, so a full output pipe cannot stall
                // the child process.
                string output = process.StandardOutput.ReadToEnd();

                process.WaitForExit();

                // Matches lines such as "app.exe pid: 1234 type: File 1A4: C:\d\f.txt", which give
                // exeName app.exe, pidValue 1234, hexValue 1A4 and occupiedFilePath C:\d\f.txt.
                var regex = new Regex(@"(\w+\.exe)\s+pid:\s+(\d+)\s+type:\s+File\s+(\w+):\s+(.+)");
                var matches = regex.Matches(output);

                foreach (Match match in matches)
                {
                    var dict = new Dictionary<string, string>();
                    dict["exeName"] = match.Groups[1].Value;
                    dict["pidValue"] = match.Groups[2].Value;
                    dict["hexValue"] = match.Groups[3].Value;
                    dict["occupiedFilePath"] = match.Groups[4].Value;

                    result.Add(dict);
                }
                
            }
            catch
            {
                
            }

            // Any failure while extracting, starting or parsing is swallowed, so the caller gets
            // whatever matched before it, usually an empty list.
            return result;
        }

        public bool IsFileInUse(string filePath)
        {
            // Starts as true, so any failure to open, including a missing file or denied access,
            // reports the file as in use.
            bool isLocked = true;
            FileStream fileStream = null;
            try
            {
                // FileShare.None makes the open fail while any other handle is open on the file.
                fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
                isLocked = false;
            }
            catch
            {
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            return isLocked;
        }
        // 复制文件夹
        public void CopyDirectory(string sourceDir, string destDir, bool overWrite = true)
        {
            // 创建目标文件夹， 如果目标文件夹不存在
            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            // 复制文件
            string[] files = Directory.GetFiles(sourceDir);
            foreach (string file in files)
            {
                string destFile = Path.Combine(destDir, Path.GetFileName(file));
                // With overWrite false, an existing destination file makes File.Copy throw and
                // stops the copy partway.
                File.Copy(file, destFile, overWrite);
            }

            // 递归地复制子文件夹
            string[] directories = Directory.GetDirectories(sourceDir);
            foreach (string directory in directories)
            {
                string destDirectory = Path.Combine(destDir, Path.GetFileName(directory));
                CopyDirectory(directory, destDirectory, overWrite);
            }
        }
        // 删除指定目录下指定文件类型文件
        public void DeleteFileByExtension(string directoryPath, string extension)
        {
            // A missing directory or an empty extension does nothing.
            if (!Directory.Exists(directoryPath) || string.IsNullOrEmpty(extension))
            {
                return;
            }

            // 遍历目录中的每个文件
            foreach (string filePath in Directory.GetFiles(directoryPath))
            {
                // 检查文件扩展名是否匹配指定的扩展名
                if (Path.GetExtension(filePath) == extension)
                {
                    // 删除匹配的文件
                    File.Delete(filePath);
                }
            }

            // 递归遍历子目录中的每个文件
            foreach (string subdirectoryPath in Directory.GetDirectories(directoryPath))
            {
                // Matching is exact and case-sensitive and includes the dot, so ".log" does not
                // match "a.LOG"; subfolders are searched recursively.
                DeleteFileByExtension(subdirectoryPath, extension);
            }
        }
        // 删除文件
        public void DeleteFile(string path)
        {
            // 判断路径是否指向文件夹
            if (string.IsNullOrEmpty(path)) {
                return;
            }
            // Checked before the extension pattern: for "C:\d\*" GetFileNameWithoutExtension is
            // also "*" but the extension is empty, which DeleteFileByExtension would ignore. This
            // branch instead deletes C:\d entirely and recreates it empty.
            if (Path.GetFileName(path) == "*")
            {
                path = Path.GetDirectoryName(path);
                Directory.Delete(path, true);
                Directory.CreateDirectory(path);
                return;
            }
            // For "C:\d\*.tmp" the name part is "*", so every .tmp file under C:\d and its
            // subfolders is deleted.
            if (Path.GetFileNameWithoutExtension(path) == "*") {
                DeleteFileByExtension(Path.GetDirectoryName(path), Path.GetExtension(path));
                return;
            }
            // A plain path is removed whether it names a folder (recursively) or a file; a path
            // that is neither is ignored.
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        // 判断两个路径是否相等（考虑路径大小写、末尾分隔符、相对路径等差异）
        public bool IsEqualPath(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
            {
                return false;
            }

            // 去掉末尾的斜杠或反斜杠，避免影响比较
            string normalizedPath1 = Path.GetFullPath(path1).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Relative paths resolve against the current directory, and "C:\A\" and "c:\a" compare
            // equal after trimming and ignoring case.
            string normalizedPath2 = Path.GetFullPath(path2).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            return string.Equals(normalizedPath1, normalizedPath2, StringComparison.OrdinalIgnoreCase);
        }
        // 判断 childPath 是否是 parentPath 的子目录
        public bool IsSubPath(string childPath, string parentPath)
        {
            if (string.IsNullOrEmpty(childPath) || string.IsNullOrEmpty(parentPath))
            {
                return false;
            }

            // 标准化两个路径，去掉末尾的路径分隔符，确保一致
            string normalizedParentPath = Path.GetFullPath(parentPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            // Here separators are trimmed before GetFullPath; equal paths count as a sub path, so
            // "C:\A" within "C:\A" is true.
            string normalizedChildPath = Path.GetFullPath(childPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

            // 使用 StartsWith 判断 childPath 是否以 parentPath 为前缀，且大小写不敏感
            return normalizedChildPath.StartsWith(normalizedParentPath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Only the first entry is fetched from the lazy enumeration, so a large folder is not
        /// fully listed.
        /// </summary>
        public bool IsDirectoryEmpty(string path)
        {
            // 检查目录是否存在
            if (!Directory.Exists(path))
            {
                // A missing directory throws rather than counting as empty.
                throw new DirectoryNotFoundException($"目录不存在: {path}");
            }

            // 获取目录下的文件和子目录的枚举器，若没有内容则为空
            var entries = Directory.EnumerateFileSystemEntries(path);

            // 如果没有任何条目，则目录为空
            return !entries.GetEnumerator().MoveNext();
        }
        public string GetRelativePath(string basePath, string targetPath)
        {
            if (string.IsNullOrEmpty(basePath) || string.IsNullOrEmpty(targetPath))
            {
                // An empty base or target returns the target unchanged.
                return targetPath;
            }

            // 确保路径以分隔符结尾
            string normalizedBasePath = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // The trailing separator makes the Uri treat the base as a folder: base "C:\a\b" and
            // target "C:\a\b\c\d.txt" give "c\d.txt", and UnescapeDataString turns escapes such as
            // %20 back into spaces.
            Uri baseUri = new Uri(normalizedBasePath + Path.DirectorySeparatorChar);
            Uri targetUri = new Uri(Path.GetFullPath(targetPath));

            // 使用 Uri.MakeRelativeUri 计算相对路径并统一分隔符
            return Uri.UnescapeDataString(baseUri.MakeRelativeUri(targetUri).ToString().Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
