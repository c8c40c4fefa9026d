/*
 * Defines the migration methods, the errors of package distribution, and a base class that
 * distributes a zipped settings package. Distribute unpacks the zip into a fresh temporary folder
 * and hands this object to EvviBex.DistributLogic's GetDirectoryInfo and BuildReplacePair. It then
 * reads the manifest XML and walks it with a DistributManifestHandler given this object and the
 * progress service. Failures are counted in Errors and reported through the migration context.
 * DeleteTemporaryFiles is called in every case, and the finish callback learns whether the run had
 * no errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ZwXML;
using ZwXMLWin;

namespace WelroVex
{
    public enum MigrateMethod { Direct, LispCopy }
}

namespace WelroVex.Distributor
{
    public delegate void HandlePackedFileDelegate(Element valElm, bool bIsFileName, string originalDir, string finalDir);

    public class InvalidInputPackException : Exception
    {
        public InvalidInputPackException(string msg) : base(msg) { }
    }

    public class DirectoryInfoVersionException : InvalidInputPackException
    {
        public DirectoryInfoVersionException() : base("unsupported directory information version") { }
    }

    public class FileNotOverwirteException : Exception
    {
        public FileNotOverwirteException(string file) : base(string.Format("\"{0}\" exists and is not overwritten", file)) { }
    }

    public class UnsupportedMigMethodException : Exception
    {
        public UnsupportedMigMethodException(string msg) : base(msg) { }
    }

    /// <summary>
    /// Distributes a settings package (zip) into the current profile: unpacks it into a temporary folder, checks
    /// its directory information, maps the packing machine's folders onto this one's, and walks its manifest
    /// through 018's DistributManifestHandler, which copies the files and writes the registry.
    /// </summary>
    public abstract class ZwAppConfigZipFileDistributorBase
    {
        private readonly string m_zipFilePath;
        private readonly ProgressService m_progress;
        private readonly ManifestHandler.FinishDistributingDelegate m_finish;

        protected ZwAppConfigZipFileDistributorBase(string zipFilePath, ProgressService progressSvc, string profileNamePrefix,
            ManifestHandler.FinishDistributingDelegate finishDistributingFun)
        {
            m_zipFilePath = zipFilePath;
            // A null progress service is replaced by a new one, so the handler always gets one.
            // The finish callback may stay null.
            m_progress = progressSvc ?? new ProgressService();
            ProfileNamePrefix = profileNamePrefix;
            m_finish = finishDistributingFun;
        }

        public string ProfileNamePrefix { get; private set; }
        public Dictionary<string, string> ReplaceRecord { get; set; }
        public string OriginalRoaming { get; set; }
        public string OriginalLocal { get; set; }
        public string OriginalTemp { get; set; }
        public string OriginalDesktop { get; set; }
        public string OriginalMyDocuments { get; set; }
        public string OriginalInstallPath { get; set; }
        public string OriginalUserName { get; set; }
        /// <summary>The unpacking folder, ending with a separator.</summary>
        public string TempPath { get; private set; }
        public int Errors { get; private set; }

        /// <summary>
        /// Read from the app on each call, so the context, version and language follow whatever the
        /// app holds at that moment.
        /// </summary>
        public ZaldeLixMigrateContext MigrateContext { get { return WelroVexApp.GetMigApp().MigrateContext; } }
        public ZaldeLixMigrateContext ZwMigrateContext { get { return MigrateContext; } }
        public ZaldeLixVer Version { get { return MigrateContext.CurrentVersion; } }
        public AppLanguage Language { get { return MigrateContext.CurrentLanguage; } }

        /// <summary>The file an element of the directory information stands for (its value).</summary>
        public string GetEntryNameFromDirInfo(Element elm)
        {
            return elm == null ? null : Rules.EntityRefToPunctuaton(elm.Value);
        }

        /// <summary>The element's Method attribute; Direct when it has none.</summary>
        public MigrateMethod GetMigMethodFromDirInfo(Element elm)
        {
            string m;
            MigrateMethod mm;
            // A missing element or attribute means Direct. Enum.TryParse here is case sensitive,
            // so "lispcopy" throws UnsupportedMigMethodException.
            if (elm == null || !elm.Attributs.TryGetValue("Method", out m)) return MigrateMethod.Direct;
            if (!Enum.TryParse(m, out mm)) throw new UnsupportedMigMethodException(m);
            return mm;
        }

        public void HandleZwException(ZwBase.ZwException ex)
        {
            // Both handlers count the error, so Distribute reports failure. They are public, so
            // work this object is passed to can report through them too.
            Errors++;
            MigrateContext.LogMedia.RecordError(ex.Message);
        }

        public void HandleSysException(Exception ex)
        {
            Errors++;
            ExceptionHandlerUtility.HandleSysException(MigrateContext, ex);
        }

        /// <summary>True when every part went through.</summary>
        public bool Distribute()
        {
            // A new GUID names each run's folder so runs do not share files. The trailing
            // separator lets entry names be appended directly, as with the manifest.
            TempPath = Path.Combine(Path.GetTempPath(), "WelroVex_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Errors = 0;
            // The steps run in order. The first one that throws skips the rest, and its error is
            // counted once.
            try
            {
                new FastZip().ExtractZip(m_zipFilePath, TempPath, null);
                EvviBex.DistributLogic.GetDirectoryInfo(this);
                EvviBex.DistributLogic.BuildReplacePair(this);
                var manifest = new Document(new SystemRegistryValidatorFactory());
                using (var reader = new XMLFileDeserializer(TempPath + MigrateConstant.sManifestXMLEntry))
                    manifest.Deserialize(reader);
                manifest.Serialize(new MigrateManifastReader(MigrateContext, new EvviBex.DistributManifestHandler(this, m_progress)));
            }
            catch (ZwBase.ZwException ex) { HandleZwException(ex); }
            catch (Exception ex) { HandleSysException(ex); }
            finally
            {
                // Runs whether or not a step failed, and before the finish callback.
                EvviBex.DistributLogic.DeleteTemporaryFiles(this);
            }
            // Errors also holds anything reported during the manifest walk, so success means none
            // at all.
            m_finish?.Invoke(Errors == 0);
            return Errors == 0;
        }
    }

    public abstract class ZwAppConfigDistributorBase : ZwAppConfigZipFileDistributorBase
    {
        /// <summary>
        /// Adds nothing to the base and passes every argument through.
        /// </summary>
        protected ZwAppConfigDistributorBase(string zipFilePath, ProgressService progressSvc, string profileNamePrefix,
            ManifestHandler.FinishDistributingDelegate finishDistributingFun)
            : base(zipFilePath, progressSvc, profileNamePrefix, finishDistributingFun) { }
    }
}
