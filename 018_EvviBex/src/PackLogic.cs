/*
 * Packs application settings into a zip archive. It writes single files into zip entries and
 * builds one root element that records the source machine's folders, install path and user.
 * CompressFileDirectly checks that the file exists, then passes the stream, entry name, file and
 * buffer size to DirectBinaryFileZipCompresser. BuildDirectoryRoot reads the packer's version,
 * language and migrate context, collects the attributes in a dictionary, and adds them to
 * packer.DirectoryInfo as one element. If a root is already there it returns before collecting
 * anything, so a second call writes nothing new.
 */
using System;
using System.Collections.Generic;
using ZwXML;
using ZwBase;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using WelroVex;
using WelroVex.Packers;

namespace EvviBex
{
    static class PackLogic
    {
        /// <summary>
        /// The existence check throws before the compresser is built, so a missing file leaves
        /// zipStream untouched by this method.
        /// </summary>
        public static void CompressFileDirectly(ZipOutputStream zipStream, string entry, string fileName, int bufSize)
        {
            if (File.Exists(fileName) == false)
            {
                throw new WelroVex.Packers.ZwSourceFileNotFoundException(fileName);
            }

            DirectBinaryFileZipCompresser compress2 = new DirectBinaryFileZipCompresser(zipStream, entry, fileName, bufSize);
            compress2.Compress();
        }

        /// <summary>
        /// 建立专用的描述目录路径的建议Dictionary；压缩根节点和描述根节点中的一个就可以了
        /// </summary>
        /// <param name="packer">ZwAppConfigZipFilePackerBase对象</param>
        public static void BuildDirectoryRoot(ZwAppConfigZipFilePackerBase packer)
        {
            if (packer == null)
            {
                // The null check has to come before the Root test below, which dereferences
                // packer.
                throw new InvalidArgException("EvviBex.PackLogic", "BuildDirectoryRoot", "packer");
            }
            if (packer.DirectoryInfo.Root != null) // 根节点已经存在，则不需要添加
            {
                return;
            }

            // Dictionary.Add throws ArgumentException on a repeated key, so every MigrateConstant
            // name added here must be distinct.
            Dictionary<string, string> attrs = new Dictionary<string, string>();
            attrs.Add(MigrateConstant.sDirInfoVerName, "0.1");
            // The version object is stored through value() and the language through ToString(), so
            // both end up as plain strings.
            attrs.Add(MigrateConstant.sAppVerName, packer.Version.value());
            attrs.Add(MigrateConstant.sAppLangName, packer.Language.ToString());
            attrs.Add(MigrateConstant.sMigrateBetweenName, "SameVersion");
            // Roaming path
            string roamingPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.None);
            // Folder paths are stored with the system separator and no trailing separator, so
            // "C:\Users\a\AppData\Roaming\" is recorded as "C:\Users\a\AppData\Roaming". This
            // keeps them matching when they are compared or substituted on unpacking.
            roamingPath = roamingPath.Replace('/', Path.DirectorySeparatorChar);
            // TrimEnd removes every trailing backslash, not just one: "C:\Data\\" becomes
            // "C:\Data".
            roamingPath = roamingPath.TrimEnd('\\');
            attrs.Add(MigrateConstant.sPackerRoamingName, roamingPath);
            // Local path
            string localPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.None);
            localPath = localPath.Replace('/', Path.DirectorySeparatorChar);
            localPath = localPath.TrimEnd('\\');
            attrs.Add(MigrateConstant.sPackerLocalName, localPath);
            // Temp path
            string tempPath = Path.GetTempPath();
            // Path.GetTempPath normally ends with a separator, for example
            // "C:\Users\a\AppData\Local\Temp\", which the trim below turns into "...\Local\Temp".
            tempPath = tempPath.Replace('/', Path.DirectorySeparatorChar);
            tempPath = tempPath.TrimEnd('\\');
            attrs.Add(MigrateConstant.sPackerTempName, tempPath);
            // Desktop path
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.None);
            desktopPath = desktopPath.Replace('/', Path.DirectorySeparatorChar);
            desktopPath = desktopPath.TrimEnd('\\');
            attrs.Add(MigrateConstant.sPackerDesktopName, desktopPath);
            // My Documents path
            string mydocsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.None);
            mydocsPath = mydocsPath.Replace('/', Path.DirectorySeparatorChar);
            mydocsPath = mydocsPath.TrimEnd('\\');
            attrs.Add(MigrateConstant.sPackerMyDocuments, mydocsPath);
            // ZALDELIX install path
            string zaldelixPath = packer.MigrateContext.ZaldeLixProductInstallPath(packer.Version, packer.Language, false);
            // The install folder counts only if it exists and holds zaldelix.exe. Otherwise packing
            // stops with the product's display name, or "ZALDELIX" when no product info is found.
            if (string.IsNullOrEmpty(zaldelixPath) == true || Directory.Exists(zaldelixPath) == false
                || File.Exists(zaldelixPath + Path.DirectorySeparatorChar + "zaldelix.exe") == false)
            {
                // The product info is looked up only to give a readable name in the exception;
                // nothing is added to attrs on this branch.
                ZaldeLixMigrateContext.BasicProductInfo basicInfo = packer.MigrateContext.GetProductInfo(packer.Version, packer.Language);
                if (basicInfo == null)
                {
                    throw new MissingApplicationInstallPathException("ZALDELIX");
                }
                throw new MissingApplicationInstallPathException(basicInfo.displayName);
            }
            // The install path gets its separators normalized but is not trimmed, so any trailing
            // separator the context returned is kept.
            zaldelixPath = zaldelixPath.Replace('/', Path.DirectorySeparatorChar);
            attrs.Add(MigrateConstant.sPackerZaldeLixInstallPath, zaldelixPath);
            // User name
            attrs.Add(MigrateConstant.sPackerUserName, packer.MigrateContext.CurrentWindowUserName);

            // All attributes are collected before this single AddElement call, so any exception
            // above leaves DirectoryInfo without a root.
            packer.DirectoryInfo.AddElement(MigrateConstant.sDirInfoTag, packer.DirectoryInfo.GenerateReasonableId(),
                                            MigrateConstant.sDirInfoRootName, attrs, null, null);
        }
    }
}
