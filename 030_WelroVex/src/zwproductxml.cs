/*
 * Parses ZwProduct.xml from the application base folder when the class is first used. The Initial
 * methods fill caller dictionaries from its MigrationProduct and SupportProductVersion sections,
 * or from another document the caller passes in. GetProductAliasName reads an alias from the same
 * document. The Create methods build those sections in new documents with the same element and
 * attribute names, so their output has the layout the matching Initial method reads.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace WelroVex
{
    public static class ZwProductXML
    {
        /// <summary>
        /// These names are shared by the readers and the writers, so both sides must change
        /// together to keep the layout readable.
        /// </summary>
        private static readonly string sMigrationProductNode = "MigrationProduct";
        private static readonly string sMigrationProductAliasNameNode = "AliasName";

        private static readonly string sProductNode = "Product";
        private static readonly string sProductStringNode = "Name";
        private static readonly string sProductlangNode = "Lang";
        private static readonly string sProductGUIDNode = "GUID";

        private static readonly string sSupportProductVersionNode = "SupportProductVersion";
        private static readonly string sProductVersionNode = "Version";
        private static readonly string sProductVersionName = "Name";
        private static readonly string sProductVersionOrder = "Order";

        /// <summary>
        /// Joined to the file name by plain concatenation, with no separator added.
        /// </summary>
        private static string parentDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;

        private static readonly string sZwProductXML = "ZwProduct.xml";

        /// <summary>
        /// Loaded once at type initialization. Every method called without a document falls back to
        /// this one.
        /// </summary>
        public static XmlDocument CurrentZwProductXML = QualeVio.MigrateXMLReader(parentDir + sZwProductXML);

        public static string ZwProductXMLName = sZwProductXML;

        /// <summary>
        /// For each Product child of the first MigrationProduct element, adds a "Name_Lang" key
        /// mapped to the GUID. A product missing any of the three attributes, or with a blank
        /// value, is skipped. Keys already present are kept, whether the caller supplied them or an
        /// earlier product did. For example, Name="P", Lang="en", GUID="g" adds key "P_en" with
        /// value "g".
        /// </summary>
        public static void InitialProduct(Dictionary<string, string> dic, XmlDocument zwProductXML = null)
        {
            if (dic == null) return;
            if(zwProductXML == null)
            {
                zwProductXML = CurrentZwProductXML;
            }
            if (zwProductXML == null) return;
            if (!zwProductXML.HasChildNodes)
                return;

            var nodeListsp = zwProductXML.GetElementsByTagName(sMigrationProductNode);
            if (nodeListsp != null && nodeListsp.Count > 0)
            {
                // SelectNodes with a bare name returns only direct children of the section, not
                // deeper descendants.
                var nodeListmp = nodeListsp[0].SelectNodes(sProductNode);
                foreach (XmlNode node in nodeListmp)
                {
                    if (node == null)
                        continue;
                    if (node.Attributes == null || node.Attributes[sProductStringNode] == null || node.Attributes[sProductlangNode] == null || node.Attributes[sProductGUIDNode] == null)
                        continue;
                    var productName = node.Attributes[sProductStringNode].Value;
                    var productLang = node.Attributes[sProductlangNode].Value;
                    var productGuid = node.Attributes[sProductGUIDNode].Value;

                    if (string.IsNullOrWhiteSpace(productName) || string.IsNullOrWhiteSpace(productLang) || string.IsNullOrWhiteSpace(productGuid))
                        continue;
                    if (!dic.ContainsKey(productName + "_" + productLang))
                    {
                        dic.Add(productName + "_" + productLang, productGuid);
                    }
                }
            } 
        }

        /// <summary>
        /// Writes an XML declaration, a Migration root and a MigrationProduct section. Each tuple
        /// becomes a Product element with Item1 as Name, Item2 as Lang and Item3 as GUID, and null
        /// tuples are skipped.
        /// </summary>
        public static void CreateProduct(List<Tuple<string, string, string>> lst)
        {
            if (lst == null) return;

            XmlDocument xmlDoc = new XmlDocument();

            //  创建并插入 XML 声明
            XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.AppendChild(xmlDeclaration);

            XmlElement migRoot = xmlDoc.CreateElement("Migration");
            xmlDoc.AppendChild(migRoot);

            XmlElement migProductNode = xmlDoc.CreateElement(sMigrationProductNode);
            migRoot.AppendChild(migProductNode);

            for (int i = 0; i < lst.Count; i++)
            {
                Tuple<string, string, string> tuple = lst[i];
                if (tuple == null)
                    continue;
                XmlElement root = xmlDoc.CreateElement(sProductNode);

                root.SetAttribute(sProductStringNode, tuple.Item1);
                root.SetAttribute(sProductlangNode, tuple.Item2);
                root.SetAttribute(sProductGUIDNode, tuple.Item3);
                migProductNode.AppendChild(root);
            }

            // Saves to a fixed path on drive D and echoes that path to the console.
            string filePath = @"D:\MigrationProduct.xml";
            xmlDoc.Save(filePath);
            Console.WriteLine("XML 已保存至：" + filePath);
        }

        /// <summary>
        /// Returns the inner text of the first AliasName element anywhere in the document. It
        /// returns productName instead when there is no document, no such element, or only blank
        /// text.
        /// </summary>
        public static string GetProductAliasName(string productName, XmlDocument zwProductXML = null)
        {
            if (zwProductXML == null)
            {
                zwProductXML = CurrentZwProductXML;
            }
            if (zwProductXML == null)
            {
                return productName;
            }
            var nodeListsp = zwProductXML.GetElementsByTagName(sMigrationProductAliasNameNode);
            if (nodeListsp != null && nodeListsp.Count > 0)
            {
                string productAliasName = nodeListsp[0].InnerText;
                if (!string.IsNullOrWhiteSpace(productAliasName))
                {
                    return productAliasName;
                }
            }
            return productName;
        }

        /// <summary>
        /// Maps each Version child's Name to its Order under the first SupportProductVersion
        /// element. Order is kept as text, not parsed. Incomplete or blank entries are skipped, and
        /// the first entry for a name wins.
        /// </summary>
        public static void InitialProductVersion(Dictionary<string, string> dic, XmlDocument zwProductXML = null)
        {
            if (dic == null) return;
            if (zwProductXML == null)
            {
                zwProductXML = CurrentZwProductXML;
            }
            if (zwProductXML == null) return;
            if (!zwProductXML.HasChildNodes)
                return;

            var nodeListsp = zwProductXML.GetElementsByTagName(sSupportProductVersionNode);
            if (nodeListsp != null && nodeListsp.Count > 0)
            {
                var nodeListFofram = nodeListsp[0].SelectNodes(sProductVersionNode);
                foreach (XmlNode node in nodeListFofram)
                {
                    if (node == null)
                        continue;
                    if (node.Attributes == null || node.Attributes[sProductVersionName] == null || node.Attributes[sProductVersionOrder] == null)
                        continue;
                    var productversionName = node.Attributes[sProductVersionName].Value;
                    var productversionOrder = node.Attributes[sProductVersionOrder].Value;

                    if (string.IsNullOrWhiteSpace(productversionName) || string.IsNullOrWhiteSpace(productversionOrder))
                        continue;
                    if (!dic.ContainsKey(productversionName))
                    {
                        dic.Add(productversionName, productversionOrder);
                    }
                }
            } 
        }

        /// <summary>
        /// Same layout as CreateProduct, but with a SupportProductVersion section whose Version
        /// elements take Item1 as Name and Item2 as Order.
        /// </summary>
        public static void CreateProductVersion(List<Tuple<string, string>> lst)
        {
            if(lst == null) return;

            XmlDocument xmlDoc = new XmlDocument();

            //  创建并插入 XML 声明
            XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.AppendChild(xmlDeclaration);

            XmlElement migRoot = xmlDoc.CreateElement("Migration");
            xmlDoc.AppendChild(migRoot);

            var nodeListFofram = xmlDoc.CreateElement(sSupportProductVersionNode);
            migRoot.AppendChild(nodeListFofram);

            for (int i = 0; i < lst.Count; i++)
            {
                Tuple<string, string> tuple = lst[i];
                if (tuple == null)
                    continue;
                XmlElement root = xmlDoc.CreateElement(sProductVersionNode);

                root.SetAttribute(sProductVersionName, tuple.Item1);
                root.SetAttribute(sProductVersionOrder, tuple.Item2);
                nodeListFofram.AppendChild(root);
            }

            // Saves to a fixed path on drive D and echoes that path to the console.
            string filePath = @"D:\SurportProduct.xml";
            xmlDoc.Save(filePath);
            Console.WriteLine("XML 已保存至：" + filePath);
        }

    }
}
