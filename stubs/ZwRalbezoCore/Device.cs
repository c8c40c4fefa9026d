// Stand-in for ZwRalbezoCore's storage device base: the settings a device is made with, its file
// tree, the failed tasks it retries, and the members each device overrides.
using System;
using System.Collections.Generic;
using System.Linq;
using ZwRalbezoCore.File;

namespace ZwRalbezoCore.Device
{
    public interface IStorageDevice
    {
        string ID { get; }
        string Name { get; }
        string Path { get; }
        char PathSeparator { get; }
        IStorageDevice DestDevice { get; set; }
    }

    public abstract class StorageDeviceBase : IStorageDevice
    {
        /// <summary>Tasks that failed and are tried again by RetryFailedTasks.</summary>
        protected List<Action> m_failedTasks = new List<Action>();

        protected StorageDeviceBase(string id, string name, string path, string desc, string[] ext, bool ignore, bool topDirOnly, bool canWrite, bool syncDelete)
        {
            ID = id;
            Name = name;
            Path = path;
            Description = desc;
            Extensions = ext;
            IgnoreExtension = ignore;
            TopDirectoryOnly = topDirOnly;
            m_canWrite = canWrite;
            SyncDelete = syncDelete;
        }

        private readonly bool m_canWrite;

        public string ID { get; }
        public string Name { get; }
        public string Path { get; }
        public string Description { get; }
        public IEnumerable<string> Extensions { get; }
        public bool IgnoreExtension { get; }
        public bool TopDirectoryOnly { get; }
        public bool SyncDelete { get; }
        public bool CanWrite => m_canWrite && SubCanWrite;
        public IStorageDevice DestDevice { get; set; }

        protected abstract FileTree Tree { get; }
        public abstract FileSystemEventQueue EventQueue { get; }
        public abstract object CancellerObject { get; }
        protected abstract bool SubCanWrite { get; }
        public abstract char PathSeparator { get; }
        public abstract long AvailableSpace { get; }
        public abstract bool IsActivated { get; }
        public abstract bool CanRiseEnvent { get; }
        public abstract FileSystemEvent FileEventHandler { get; set; }
        public abstract bool CanRead { get; }
        public abstract long Capability { get; }

        public abstract bool Rename(string originalPath, string name);
        public abstract void Pulse();
        public abstract IFile MoveFile(string orgPath, string destPath);
        public abstract void MoveDirectory(string orgPath, string destPath);
        protected abstract string GetFileName(string path);
        protected abstract string GetDirectoryName(string path);
        public abstract IFile CreateFile(string path);
        public abstract bool HasFile(string path);
        public abstract IFile GetFile(string path);
        public abstract void DeleteFile(IFile file);
        public abstract void GeneratePatchQueue();
        public abstract void CancelAllFileSystemOperation();
        public abstract void SavePatch();

        protected FileTree TreeCreate(string path) => new FileTree(path);

        protected IFile TreeFindFile(string path) => Tree.FindNode(path) as IFile;

        protected IFile TreeCreateFile(string path) => Tree.CreateFile(path);

        protected bool TreeHasFile(string path) => TreeFindFile(path) != null;

        /// <summary>Removes the file node at path from the tree.</summary>
        public void DeleteFile(string path) => Tree.FindNode(path)?.Remove();

        /// <summary>Runs the failed tasks again; those that fail again stay for the next try.</summary>
        protected void RetryFailedTasks()
        {
            var tasks = m_failedTasks.ToList();
            m_failedTasks.Clear();
            foreach (var task in tasks)
            {
                try { task(); }
                catch (Exception) { m_failedTasks.Add(task); }
            }
        }
    }
}
