/*
 * Reads one attribute value from an XML file: the file is loaded into an XDocument, an XPath
 * expression selects elements, and the named attribute of the element at the given zero-based
 * position is returned, with null standing for every failure.
 */
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BriteZa.Tools
{
    internal class XmlTool
    {
        /// <summary>
        /// 指定したXmlファイルから、指定したXPathの、指定した番目の要素の属性値を取得する（存在しない場合はnullを返す）
        /// </summary>
        /// <param name="xmlFilePath">Xmlファイルのパス</param>
        /// <param name="path">XPath</param>
        /// <param name="attributeName">属性名</param>
        /// <param name="index">XPathで取得された要素が複数の場合に何番目を取りだすか（0:先頭、1:2番目）</param>
        public string GetAttribute(string xmlFilePath, string path, string attributeName, int index = 0)
        {
            // 引数チェック
            if (string.IsNullOrWhiteSpace(xmlFilePath)
                || path == null
                || string.IsNullOrWhiteSpace(attributeName)
                || index < 0)
            {
                return null;
            }

            try
            {
                // Xmlファイルを開く
                var doc = XDocument.Load(xmlFilePath);

                // パス指定で要素を取る
                var xmlElements = doc.XPathSelectElements(path);

                // Xpathで見つからない ＝ ゼロ要素の場合
                if (!xmlElements.Any() || xmlElements.Count() < index)
                {
                    // An index equal to the element count gets past this check; ElementAt then
                    // throws, and the catch below turns that into null as well.
                    return null;
                }

                // When the chosen element lacks the attribute, Attribute returns null and the
                // null-conditional passes that null on.
                return xmlElements.ElementAt(index)?.Attribute(attributeName)?.Value;
            }
            catch
            {
                // Exceptions from loading the file, parsing the XPath or ElementAt all end here as
                // null.
                return null;
            }
        }
    }
}
