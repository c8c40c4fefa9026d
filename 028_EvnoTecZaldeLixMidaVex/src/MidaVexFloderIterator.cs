/*
 * Enumerates the files of a folder that match a pattern, lazily and depth first, with a folder's
 * own files before those of its subfolders. Subfolders are entered only when asked. Reset rebuilds
 * the walk from the root folder, and the constructor calls it, so a new iterator is ready for
 * MoveNext. A missing root gives an empty walk.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>
    /// Walks the files of a folder that match a pattern (such as "*.dwg"), and those of its subfolders when
    /// asked; a folder that can't be read is passed over.
    /// </summary>
    public class MidaVexFloderIterator : IEnumerator<FileInfo>
    {
        private readonly string m_folder;
        private readonly string m_pattern;
        private readonly bool m_subDirs;
        private IEnumerator<FileInfo> m_files;

        public MidaVexFloderIterator(string folder, string pattern, bool subDirs)
        {
            m_folder = folder;
            // An empty or null pattern becomes "*", which matches every file.
            m_pattern = string.IsNullOrEmpty(pattern) ? "*" : pattern;
            m_subDirs = subDirs;
            Reset();
        }

        private IEnumerable<FileInfo> Files(DirectoryInfo dir)
        {
            FileInfo[] files;
            DirectoryInfo[] subDirs;
            // Files is an iterator, so this listing runs on the first MoveNext that reaches the
            // folder, not in Reset. A folder that vanished in between throws
            // DirectoryNotFoundException, which is an IOException, and is passed over with its
            // subfolders.
            try
            {
                files = dir.GetFiles(m_pattern);
                subDirs = m_subDirs ? dir.GetDirectories() : new DirectoryInfo[0];
            }
            catch (IOException)
            {
                yield break;
            }
            catch (System.UnauthorizedAccessException)
            {
                yield break;
            }
            foreach (var file in files)
                yield return file;
            foreach (var sub in subDirs)
                foreach (var file in Files(sub))
                    yield return file;
        }

        public FileInfo Current
        {
            get { return m_files.Current; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return m_files.MoveNext();
        }

        public void Reset()
        {
            var dir = new DirectoryInfo(m_folder);
            m_files = (dir.Exists ? Files(dir) : new FileInfo[0]).GetEnumerator();
        }

        public void Dispose()
        {
            m_files.Dispose();
        }
    }
}
