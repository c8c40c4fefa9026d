// Stand-in for ZwRalbezoCore's file types: a device's file tree of folder and file nodes, the queue
// of file system events a device delivers, and the base class of a device file.
using System;
using System.Collections.Generic;
using System.Linq;
using ZwRalbezoCore.Device;

namespace ZwRalbezoCore.File
{
    public interface IFile
    {
        string Name { get; }
        /// <summary>Path below the device root, with the tree's separator, e.g. "a\b.txt".</summary>
        string RelativePathWithName { get; }
    }

    public class FileSystemNode
    {
        private readonly List<FileSystemNode> children = new List<FileSystemNode>();

        public FileSystemNode(string name, FileSystemNode parent, FileTree tree)
        {
            Name = name;
            Parent = parent;
            Tree = tree;
            parent?.children.Add(this);
        }

        public string Name { get; private set; }
        public FileSystemNode Parent { get; private set; }
        public FileTree Tree { get; }
        public IEnumerable<FileSystemNode> Children => children;

        public void Rename(string name) => Name = name;

        public FileSystemNode Child(string name) => children.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

        public void Remove()
        {
            Parent?.children.Remove(this);
            Parent = null;
        }

        public string RelativePathWithName => Parent == null ? "" : (Parent.Parent == null ? "" : Parent.RelativePathWithName + Tree.PathSeparator) + Name;
    }

    public class FileNode : FileSystemNode, IFile
    {
        public FileNode(string name, FileSystemNode parent, FileTree tree) : base(name, parent, tree) { }
    }

    /// <summary>Folder and file nodes below a root; paths are relative to the root.</summary>
    public class FileTree
    {
        public FileTree(string rootPath)
        {
            Root = new FileSystemNode(rootPath, null, this);
        }

        public FileSystemNode Root { get; }
        public char PathSeparator { get; set; } = '\\';

        private IEnumerable<string> Parts(string path) => (path ?? "").Split(new[] { PathSeparator, '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);

        public FileSystemNode FindNode(string path)
        {
            FileSystemNode node = Root;
            foreach (string part in Parts(path))
            {
                node = node.Child(part);
                if (node == null) return null;
            }
            return node;
        }

        /// <summary>Adds a file node, and the folder nodes above it that are missing.</summary>
        public IFile CreateFile(string path)
        {
            var parts = Parts(path).ToList();
            FileSystemNode node = Root;
            foreach (string folder in parts.Take(parts.Count - 1))
                node = node.Child(folder) ?? new FileSystemNode(folder, node, this);
            return node.Child(parts.Last()) as IFile ?? new FileNode(parts.Last(), node, this);
        }
    }

    public enum FileSystemEventType { Created, Changed, Deleted, Renamed }

    public class FileSystemEventArg : EventArgs
    {
        public FileSystemEventArg(FileSystemEventType type, string path, string oldPath = null)
        {
            EventType = type;
            Path = path;
            OldPath = oldPath;
        }

        public FileSystemEventType EventType { get; }
        public string Path { get; }
        public string OldPath { get; }
    }

    public delegate void FileSystemEvent(object sender, FileSystemEventArg e);

    public class FileSystemEventQueue
    {
        private readonly List<FileSystemEventArg> events = new List<FileSystemEventArg>();

        public IEnumerable<FileSystemEventArg> Events { get { lock (events) return events.ToList(); } }

        public void Enqueue(FileSystemEventArg e) { lock (events) events.Add(e); }

        /// <summary>Removes the first count events.</summary>
        public void Clear(int count) { lock (events) events.RemoveRange(0, Math.Min(count, events.Count)); }
    }

    /// <summary>A file on a device.</summary>
    public abstract class FileBase : IFile
    {
        protected FileBase(IStorageDevice device) { RalbezoDevice = device; }

        public IStorageDevice RalbezoDevice { get; }
        public abstract string Name { get; }
        public abstract string Path { get; set; }
        public abstract string Extension { get; }
        public abstract string NameWithExtension { get; }
        public abstract string FullName { get; }
        public virtual string RelativePathWithName => FullName;
    }
}
