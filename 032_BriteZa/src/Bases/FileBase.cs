/*
 * Static file-system helpers: writing an embedded resource to disk, running an extracted helper
 * executable to list which processes hold a file, checking whether a file can be opened
 * exclusively, recursive copy and delete, and path comparison. GetProcessesLockingFile relies on
 * ExtractResource to place the executable in the temp folder before each run. DeleteFile hands
 * wildcard names to DeleteFileByExtension and uses IsDriveRoot to keep a drive root from being
 * deleted. Path comparisons resolve with Path.GetFullPath, trim trailing separators and ignore
 * case. The class holds no state, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace BriteZa.Bases
{
    internal class FileBase
    {
        /// <summary>
        /// 提取内置资源
        /// </summary>
        /// <param name="resourceName">资源名称，嵌入资源时由系统自动生成</param>
        /// <param name="filePath">提取路径</param>
        public static void ExtractResource(string resourceName, string filePath)
        {
            // The target directory is created before the resource is looked up, so it exists even
            // when the resource name is not found.
            string targetPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }
            var assembly = Assembly.GetExecutingAssembly();
            
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                // An unknown resource name yields a null stream; the method then returns without
                // writing anything and without raising an error.
                if (stream == null)
                {
                    return;
                }

                // FileMode.Create overwrites an existing file, so each call replaces the extracted
                // copy.
                using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(fileStream);
                }
            }
        }

        /// <summary>
        /// Runs the extracted executable against filePath and turns each matching output line into
        /// a dictionary with keys exeName, pidValue, hexValue and occupiedFilePath. Any exception,
        /// whether from extraction, process start or parsing, is swallowed and the list built so
        /// far is returned, so an empty list can mean either no locks or a failure.
        /// </summary>
        public static List<Dictionary<string, string>> GetProcessesLockingFile(string filePath)
        {
            List<Dictionary<string, string>> processList = new List<Dictionary<string, string>>();
            try
            {
                var handlePath = Path.Combine(Path.GetTempPath(), "BriteZa", "handle.exe");
                // Extraction happens on every call and overwrites the copy in the temp folder.
                ExtractResource("BriteZa.resources.handle.exe", handlePath);

                // Double quotes are stripped so the path cannot close the quoted argument early; a
                // null path becomes an empty argument.
                string safeFilePath = (filePath ?? string.Empty).Replace("\"", string.Empty);
                Process lockProcess = new Process
                {
                    StartInfo = {
                        FileName = handlePath,
                        Arguments = $"-nobanner \"{safeFilePath}\" /accepteula",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                    }
                };
                lockProcess.Start();
                // Output is read to the end before WaitForExit, because waiting first could block
                // forever once the child fills the redirected output buffer.
                var output = lockProcess.StandardOutput.ReadToEnd();
                lockProcess.WaitForExit();
                // Example: the line "notepad.exe pid: 1234 type: File 1A4: C:\a.txt" gives the
                // groups notepad.exe, 1234, 1A4 and C:\a.txt, in that order.
                var regex = new Regex(@"(\w+\.exe)\s+pid:\s+(\d+)\s+type:\s+File\s+(\w+):\s+(.+)");
                var matches = regex.Matches(output);
                foreach (Match match in matches)
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic["exeName"] = match.Groups[1].Value;
                    dic["pidValue"] = match.Groups[2].Value;
                    dic["hexValue"] = match.Groups[3].Value;
                    dic["occupiedFilePath"] = match.Groups[4].Value;
                    processList.Add(dic);
                }
            }
            catch
            {

            }
            
            return processList;
        }

        /// <summary>
        /// 文件是否被占用
        /// </summary>
        public static bool IsFileInUse(string filePath)
        {
            // Opens the file with FileShare.None, so success means no other handle blocks
            // exclusive access. Any failure, including a missing file or denied permission, is
            // reported as in use.
            bool inUse = true;

            FileStream? fileStream = null;
            try
            {
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
                inUse = false;
            }
            catch
            {
                inUse = true;
            }
            finally
            {
                // The probe stream is closed at once so the check itself leaves no lock behind.
                fileStream?.Close();
            }

            return inUse;
        }

        /// <summary>
        /// 复制目录
        /// </summary>
        public static void CopyDirectory(string sourceDir, string destDir, bool overWrite = true)
        {
            // 如果目标目录不存在，则创建它
            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            // 复制所有文件到目标目录
            foreach (string filePath in Directory.GetFiles(sourceDir))
            {
                string fileName = Path.GetFileName(filePath); // 提取文件名
                string destFilePath = Path.Combine(destDir, fileName); // 构建目标路径
                // With overWrite false, File.Copy throws when the destination file exists, which
                // aborts the rest of the copy.
                File.Copy(filePath, destFilePath, overWrite); // 复制文件，允许覆盖
            }

            // 递归复制所有子目录
            foreach (string dirPath in Directory.GetDirectories(sourceDir))
            {
                string dirName = Path.GetFileName(dirPath); // 提取目录名
                string destSubDir = Path.Combine(destDir, dirName); // 构建目标路径
                // Each subdirectory is copied into a same-named folder under destDir, so the whole
                // tree is mirrored; files already in destDir that are absent from sourceDir are
                // left alone.
                CopyDirectory(dirPath, destSubDir, overWrite); // 递归调用复制方法
            }
        }

        /// <summary>
        /// 删除指定目录及其子目录中与指定后缀名匹配的文件
        /// </summary>
        /// <param name="directoryPath">要检查的目录路径</param>
        /// <param name="extension">文件的后缀名（例如：".txt"）</param>
        public static void DeleteFileByExtension(string directoryPath, string extension)
        {
            // 检查目录是否存在
            if (!Directory.Exists(directoryPath) || string.IsNullOrEmpty(extension))
            {
                // A missing directory or an empty extension makes the call a silent no-op, so
                // files without an extension are never deleted through this method.
                return;
            }

            // 检查并删除当前目录中与指定后缀匹配的文件
            foreach (string file in Directory.GetFiles(directoryPath))
            {
                // 获取文件的后缀名并进行比较
                if (Path.GetExtension(file) == extension)
                {
                    // The comparison is ordinal and case-sensitive and includes the dot: with
                    // extension ".txt", a.txt is deleted but b.TXT and c.txt.bak are not.
                    File.Delete(file);
                }
            }

            // 递归处理子目录
            foreach (string subDir in Directory.GetDirectories(directoryPath))
            {
                DeleteFileByExtension(subDir, extension);
            }
        }

        /// <summary>
        /// 删除指定目录或者文件
        /// 注意：
        /// - "*" 表示上级目录的所有内容
        /// - "*.*" 表示同级目录下的所有文件，但是需要注意：如果文件类型没有后缀，那么后缀名是空
        /// - "*.xx" 表示所有后缀是 .xx 的文件类型
        /// - "xx.*" 表示所有xx后缀不限制的文件类型
        /// </summary>
        public static void DeleteFile(string path)
        {
            // A null or empty path does nothing.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Three forms are handled: a final segment of "*" empties its parent directory, a
            // "*.ext" name deletes matching files throughout the tree, and any other path is
            // deleted as a directory or as a file.
            if (Path.GetFileName(path) == "*")
            {
                // For C:\data\* the folder C:\data is deleted with everything in it and then
                // recreated; drive roots are skipped.
                path = Path.GetDirectoryName(path);
                if (Directory.Exists(path) && !IsDriveRoot(path))
                {
                    Directory.Delete(path, true);
                    // Recreating the folder keeps the directory itself, so only its contents
                    // disappear.
                    Directory.CreateDirectory(path);
                }
            }
            else if (Path.GetFileNameWithoutExtension(path) == "*")
            {
                // For C:\data\*.log this deletes every .log file in C:\data and in all its
                // subdirectories.
                DeleteFileByExtension(Path.GetDirectoryName(path)!, Path.GetExtension(path));
            }
            else
            {
                // A directory is removed recursively unless it is a drive root; a path that does
                // not exist fails both checks and is ignored.
                if (Directory.Exists(path) && !IsDriveRoot(path))
                {
                    Directory.Delete(path, true);
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// 对比两个路径是否相等
        /// </summary>
        public static bool IsEqualPath(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
            {
                return false;
            }
            // Relative inputs are resolved against the current directory first; "C:\Work\" and
            // "c:\work" both lose the trailing separator and compare equal because case is
            // ignored.
            string normalizedPath1 = Path.GetFullPath(path1).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string normalizedPath2 = Path.GetFullPath(path2).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            return string.Equals(normalizedPath1, normalizedPath2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 判断是否为子路径
        /// </summary>
        /// <param name="childPath">子级的路径</param>
        /// <param name="parentPath">父级的路径</param>
        public static bool IsSubPath(string childPath, string parentPath)
        {
            if (string.IsNullOrEmpty(childPath) || string.IsNullOrEmpty(parentPath))
            {
                return false;
            }
            var parentPathFull = Path.GetFullPath(parentPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            var childPathFull = Path.GetFullPath(childPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            // A bare prefix test would treat C:\app2 as inside C:\app, so the return below also
            // requires a separator boundary.
            if (!childPathFull.StartsWith(parentPathFull, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // True when both paths are the same, when the parent already ends in a separator, or
            // when the child's next character is a separator; for parent C:\app, child C:\app\bin
            // passes and C:\application fails.
            return childPathFull.Length == parentPathFull.Length
                || parentPathFull.EndsWith(Path.DirectorySeparatorChar.ToString())
                || childPathFull[parentPathFull.Length] == Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// 判断目录是否为空
        /// </summary>
        public static bool IsDirectoryEmpty(string path)
        {
            if (Directory.Exists(path) == false)
            {
                // A missing directory raises an exception here instead of counting as empty.
                throw new DirectoryNotFoundException($"目录不存在: {path}");
            }
            // Only the first entry is requested, so a large directory is not listed in full.
            return !Directory.EnumerateFileSystemEntries(path).GetEnumerator().MoveNext();
        }

        /// <summary>
        /// 获取目标路径相对基础路径的相对路径
        /// </summary>
        /// <param name="basePath">基础路径</param>
        /// <param name="targetPath">目标路径</param>
        public static string GetRelativePath(string basePath, string targetPath)
        {
            // A null or empty input returns targetPath unchanged, which may itself be null or
            // empty.
            if (string.IsNullOrEmpty(basePath) || string.IsNullOrEmpty(targetPath)) return targetPath;

            // 规范化路径：去除结尾的分隔符
            string normalizedBasePath = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string normalizedTargetPath = Path.GetFullPath(targetPath);

            // 确保路径以目录分隔符结尾（避免相对路径被解析为文件）
            Uri baseUri = new Uri(normalizedBasePath + Path.DirectorySeparatorChar);
            // MakeRelativeUri yields forward slashes and percent-escaped characters, which are
            // turned back into platform separators and unescaped; for base C:\work and target
            // C:\work\src\a b.cs the result is src\a b.cs.
            Uri targetUri = new Uri(normalizedTargetPath);

            // 计算相对路径
            return Uri.UnescapeDataString(baseUri.MakeRelativeUri(targetUri).ToString().Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// 获取第1个有效的路径
        /// </summary>
        public static string FirstPath(params string[] paths)
        {
            // Candidates are checked in argument order and the first existing file or directory
            // wins; when none exists, an empty string rather than null is returned.
            foreach (var path in paths)
            {
                if (!string.IsNullOrEmpty(path) && (File.Exists(path) || Directory.Exists(path)))
                {
                    return path;
                }
            }
            return "";
        }

        /// <summary>
        /// 获取第1个包含特定子文件的目录
        /// </summary>
        public static string FirstPath(string subfileName, params string[] paths)
        {
            foreach (var path in paths)
            {
                // Returns the first candidate directory that holds subfileName directly inside it;
                // subdirectories are not searched.
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path) && File.Exists(Path.Combine(path, subfileName)))
                {
                    return path;
                }
            }
            return "";
        }

        /// <summary>
        /// 是否为驱动器根目录
        /// </summary>
        public static bool IsDriveRoot(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            // Trailing separators are trimmed so C:\ becomes C:, which equals its own root, while
            // C:\Windows has root C:\ and fails.
            string normalizedPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(normalizedPath, Path.GetPathRoot(normalizedPath), StringComparison.OrdinalIgnoreCase);
        }
    }
}
