/*
 * Implements a storage device whose file tree is built from a local path and whose file-system
 * events wait in a queue until Pulse hands them to FileEventHandler. Pulse also retries failed
 * tasks kept by the base class, and IsActivated reports whether either queue still has work.
 * CancelAllFileSystemOperation cancels the shared token source and detaches the handler, after
 * which Pulse does nothing. The two token paths also set the folder for the per-device JSON list
 * file handled by GetBackupStream. Moving files or directories is not supported and throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading;
using ZwRalbezoCore;
using ZwRalbezoCore.Device;
using ZwRalbezoCore.File;

namespace Ralbezo.DeviceUtility
{
    public abstract class CommonDevice : StorageDeviceBase
    {
        public string _appTokenPath;
        public string _userTokenPath;

        private FileTree _tree;
        private FileSystemEventQueue m_eventBuf;

        public CancellationTokenSource m_canceller;

        public CommonDevice(
            string id,
            string name,
            string path,
            string desc,
            string[] ext,
            bool bIgnore,
            bool bTopDirOnly,
            bool bCanWrite,
            bool bSyncDelete,
            string appTokenFilePath,
            string userTokenFilePath) : base(id, name, path, desc, ext, bIgnore, bTopDirOnly, bCanWrite, bSyncDelete)
        {
            try
            {
                this._appTokenPath = appTokenFilePath;
                this._userTokenPath = userTokenFilePath;

                m_eventBuf = new FileSystemEventQueue();

                // The tree gets this device's separator, the platform directory separator, so its
                // lookups split paths the same way as System.IO.
                _tree = TreeCreate(path);
                _tree.PathSeparator = PathSeparator;
                this.m_canceller = new CancellationTokenSource();
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override FileTree Tree
        {
            get { return _tree; }
        }
        public override FileSystemEventQueue EventQueue
        {
            get { return m_eventBuf; }
        }
        /// <summary>
        /// Returns false, without throwing, when no node matches originalPath.
        /// </summary>
        public override bool Rename(string originalPath, string name)
        {
            FileSystemNode fn = Tree.FindNode(originalPath);
            if (fn == null)
                return false;
            fn.Rename(name);
            return true;
        }

        public override object CancellerObject
        {
            get { return m_canceller; }
        }
        protected override bool SubCanWrite
        {
            get { return true; }
        }
        public override char PathSeparator
        {
            get { return System.IO.Path.DirectorySeparatorChar; }
        }
        public override long AvailableSpace
        {
            get { return long.MaxValue; }
        }

        /// <summary>
        /// True while events are still queued or failed tasks wait for retry.
        /// </summary>
        public override bool IsActivated
        {
            get { return m_eventBuf.Events.Count() != 0 || m_failedTasks.Count != 0; }
        }
        public override bool CanRiseEnvent
        {
            get { return true; }
        }
        public override FileSystemEvent FileEventHandler
        {
            get;
            set;
        }
        /// <summary>
        /// With no handler attached, queued events stay queued and failed tasks are not retried.
        /// </summary>
        public override void Pulse()
        {
            if (FileEventHandler == null)
                return;
            foreach (FileSystemEventArg fse in m_eventBuf.Events)
            {
                if (fse == null)
                    continue;
                // A handler exception is swallowed so one bad event does not stop delivery of the
                // rest.
                try
                {
                    FileEventHandler(this, fse);
                }
                catch (Exception)
                {
                }
            }
            // The queue is cleared by its current count once every event has been offered to the
            // handler.
            m_eventBuf.Clear(m_eventBuf.Events.Count());

            RetryFailedTasks();
        }

        public override IFile MoveFile(string orgPath, string destPath)
        {
            throw new NotImplementedException();
        }

        public override void MoveDirectory(string orgPath, string destPath)
        {
            throw new NotImplementedException();
        }

        protected override string GetFileName(string path)
        {
            try
            {
                return System.IO.Path.GetFileName(path);
            }
            catch (Exception)
            {
                throw;
            }
        }
        protected override string GetDirectoryName(string path)
        {
            try
            {
                return System.IO.Path.GetDirectoryName(path);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public FileTree CommonTree { get { return this.Tree; } }

        /// <summary>
        /// An existing file at the path is deleted first, so the returned file is always newly
        /// created.
        /// </summary>
        public override IFile CreateFile(string path)
        {
            try
            {
                IFile file = this.TreeFindFile(path);
                if (file != null)
                    DeleteFile(file);

                return this.TreeCreateFile(path);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HasFile(string path)
        {
            try
            {
                return TreeHasFile(path);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override IFile GetFile(string path)
        {
            try
            {
                return TreeFindFile(path);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void DeleteFile(IFile file)
        {
            DeleteFile(file.RelativePathWithName);
        }


        public override bool CanRead { get { return true; } }
        public override long Capability { get { return long.MaxValue; } }


        /// <summary>
        /// Matches the text after the last dot, ignoring case, against Extensions. IgnoreExtension
        /// flips the result: with ["jpg"], "a.JPG" gives true normally and false when ignoring. An
        /// unlisted extension gives the opposite. No dot, a leading dot (".bashrc") or a trailing
        /// dot ("a.") returns false. A null list accepts everything.
        /// </summary>
        protected bool IsThisTheFileTypeICare(string uri)
        {
            if (string.IsNullOrEmpty(uri))
                return false;
            int dot = uri.LastIndexOf('.');
            if (dot <= 0 || dot >= uri.Length - 1) return false;

            string uriex = uri.Substring(dot + 1);
            if (string.IsNullOrEmpty(uriex))
                return false;

            if (Extensions != null)
            {
                foreach (string extension in Extensions)
                {
                    // Empty entries are skipped, including the null slots GetConfig leaves for
                    // null config items.
                    if (string.IsNullOrEmpty(extension))
                        continue;
                    if (extension.Equals(uriex, StringComparison.CurrentCultureIgnoreCase))
                        return !this.IgnoreExtension;
                }
                return this.IgnoreExtension;
            }

            return true;
        }

        /// <summary>
        /// Opens Name + ".json" beside the app token file, or beside the destination device's token
        /// file when this device has none. With createoropen false, a missing file is first seeded
        /// with an empty JSON list ("[]"). With it true, an existing file is deleted, so the stream
        /// starts empty. Any exception yields null, and the caller must dispose the returned
        /// stream.
        /// </summary>
        private Stream GetBackupStream(bool createoropen)
        {
            try
            {
                string tpath = _appTokenPath;
                if (string.IsNullOrEmpty(tpath))
                {
                    tpath = (DestDevice as CommonDevice)._appTokenPath;
                }

                string dest = System.IO.Path.GetDirectoryName(tpath) + "\\" + Name + ".json";
                if (!File.Exists(dest) && !createoropen)
                {
                    using (FileStream fs = new FileStream(dest, FileMode.CreateNew))
                    {
                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(List<string>));
                        serializer.WriteObject(fs, new List<string>());
                    }
                }
                if (File.Exists(dest) && createoropen)
                {
                    File.Delete(dest);
                }
                FileStream fileStream = new FileStream(dest, FileMode.OpenOrCreate);
                return fileStream;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override void GeneratePatchQueue()
        {
        }

        /// <summary>
        /// Only the token is cancelled; the same token source stays in place, so it remains
        /// cancelled for this instance.
        /// </summary>
        public override void CancelAllFileSystemOperation()
        {
            if (m_canceller != null)
            {
                m_canceller.Cancel();
            }

            FileEventHandler = null;
        }

        public override void SavePatch() { }
    }
}
