/*
 * Migrates selected content of a style.zus XML file from a source copy into a destination copy.
 * MigrateStyleZusFile seeds a missing destination from the user data cache folder. For each
 * ZusItems entry it then either replaces whole elements or copies named attributes, pairing source
 * and destination elements by position. The static IsModified flag is reset at the start of each
 * call and set by the two helpers; when it ends up true, ZusStyle is set to 1 under the product's
 * UpdateUserFile registry key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using Microsoft.Win32;
using ZwWinBase;

namespace WelroVex.Domian
{
    class ZusHelper
    {
        private static readonly String fileName = "style.zus";
        /// <summary>
        /// Set by either helper when it changes the destination, and decides whether the registry
        /// flag is written.
        /// </summary>
        private static bool IsModified = false;

        public static void MigrateStyleZusFile(String srcFile,String destFile, List<Tuple<string, List<string>>> ZusItems)
        {
            IsModified = false;
            // With nothing to migrate, neither file is touched and no flag is written.
            if (ZusItems == null || ZusItems.Count == 0)
                return;
            ZaldeLixMigrateContext context = WelroVexApp.GetMigApp().MigrateContext;
            String DefaultModelKeyStrUser = context.ZaldeLixProductUserDataCacheSupportPath(context.CurrentVersion, context.CurrentLanguage, true);
            if (!File.Exists(srcFile))
                return;
            //如果不存在，则将安装目录的Style.zus拷贝一份到新目录
            if (!File.Exists(destFile))
            {
                // This is plain concatenation, so the cache support path must already end with a
                // directory separator.
                String srcFilePath = DefaultModelKeyStrUser + fileName;
                //如果源文件也不存在，则退出并且不再拷贝
                if (!File.Exists(srcFilePath))
                    return;
                MigrateFileUtility.CopyFile(srcFilePath, destFile, true);
            }
            if (ZusItems.Count > 0)
            {
                // Both documents are loaded fully. Only the destination is saved, and it is saved
                // whenever this block runs, even if no item matched.
                XDocument docSrcSave = XDocument.Load(srcFile);
                XDocument doc = XDocument.Load(destFile);
                for (int i = 0; i < ZusItems.Count; i++)
                {
                    Tuple<string, List<string>> item = ZusItems[i];
                    if (item == null)
                        continue;
                    // No attribute names means whole-element replacement; otherwise each listed
                    // attribute is copied separately.
                    if (item.Item2 == null || item.Item2.Count == 0)
                    {
                        ReplaceWholeNodes(docSrcSave, doc, item.Item1);
                    }
                    else
                    {
                        for (int j = 0; j < item.Item2.Count(); j++)
                        {
                            ReplaceSpecificAttribute(docSrcSave, doc, item.Item1, item.Item2[j]);
                        }
                    }
                }
                doc.Save(destFile);
            }
            if (IsModified)
            {
                try
                {
                    // Failures while setting the flag are swallowed, so the saved XML changes
                    // stand even if the registry write fails.
                    string sRegEntry = context.ZaldeLixProductRegistryRootEntry(context.CurrentVersion, context.CurrentLanguage) + @"\UpdateUserFile";
                    var key = SystemRegistry.OpenRegistry(sRegEntry, false, true);
                    if (key != null)
                    {
                        String strName = "ZusStyle";
                        int val = 1;
                        SystemRegistry.SetValue(key, strName, val, RegistryValueKind.DWord);
                        context.LogMedia.RecordRegOperation(String.Format("ParentKey:{0},Name:{1},Value:{2}", key, strName, val));
                        key.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 替换整个zus节点，用于处理非CSB类型节点，如图层
        /// </summary>
        /// <param name="docSrc"></param>
        /// <param name="docDest"></param>
        /// <param name="nodeName"></param>
        private static void ReplaceWholeNodes(XDocument docSrc, XDocument docDest, String nodeName)
        {
            // Matches on LocalName, so namespaces are ignored, unlike ReplaceSpecificAttribute,
            // which matches the full name.
            var lsSrc = docSrc.Descendants().ToList().Where(p => p.Name.LocalName.Equals(nodeName))?.ToList();
            var lsDest = docDest.Descendants().ToList().Where(p => p.Name.LocalName.Equals(nodeName))?.ToList();

            if (null == lsSrc || lsSrc.Count == 0 || null == lsDest || lsDest.Count == 0)
                return;

            for (int i = 0; i < lsDest.Count; i++)
            {
                XElement itemDest = lsDest[i];
                if (itemDest == null)
                    continue;

                // Pairing is by position: the third destination match takes the third source
                // match, extra destination elements stay as they are, and extra source elements
                // are ignored.
                if (i < lsSrc.Count)
                {
                    XElement itemSrc = lsSrc[i];
                    if (itemSrc != null)
                    {
                        IsModified = true;
                        // The source element already has a parent, so LINQ to XML inserts a copy
                        // and the source document is unchanged.
                        itemDest.ReplaceWith(itemSrc);
                    }
                }
            }
        }

        /// <summary>
        /// 替换指定节点的指定属性（这种情况有白色背景及透明度问题）
        /// 即新目录下没有迁移的项，全部替换
        /// </summary>
        /// <param name="docSrc"></param>
        /// <param name="docDest"></param>
        /// <param name="nodeName">
        /// 节点名
        /// </param>
        /// <param name="matchAttribute">
        /// 匹配属性名，如果节点发生变化，将不做修改
        /// </param>
        private static void ReplaceSpecificAttribute(XDocument docSrc, XDocument docDest, String nodeName, String matchAttribute)
        {
            // Descendants(nodeName) matches only an element of that name with no namespace.
            var nodesSrc = docSrc.Descendants(nodeName).ToList();
            var nodesDest = docDest.Descendants(nodeName).ToList();
            if (null == nodesSrc || nodesSrc.Count == 0 || null == nodesDest || nodesDest.Count == 0)
                return;

            for (int i = 0; i < nodesDest.Count; i++)
            {
                //新目录比原目录的节点多
                if (i >= nodesSrc.Count)
                    break;
                XElement nodeSrc = nodesSrc[i];
                XElement nodeDest = nodesDest[i];
                if (nodeSrc == null || nodeDest == null)
                    continue;

                // If the source element lacks the attribute or has it empty, its destination
                // partner is left as is.
                string val = nodeSrc.Attribute(matchAttribute)?.Value;
                if (String.IsNullOrEmpty(val))
                    continue;
                //如果匹配到，则查看属性值是否有变化？
                var atrchang = nodeDest.Attribute(matchAttribute);
                // For example, source Layer Color=7 and destination Layer Color=1 at the same
                // position give destination Color=7; a destination without Color gains it.
                if (atrchang != null)
                {
                    atrchang.Value = val;
                }
                else
                {
                    //否则，如果目标属性值不匹配，则将匹配的属性变化至源属性与属性值
                    nodeDest.Add(new XAttribute(matchAttribute, val));
                }
                // Set even when the new value equals the old one.
                IsModified = true;
            }
        }

    }

}
