using System;
using System.Collections.Generic;
using System.Xml;

namespace EvnoTec.Private.Windows
{
    /// <summary>
    /// Keeps interface state as nested elements under a "UIState" root. Values are attributes of
    /// the current node, and a node can be told apart from its siblings of the same name by its
    /// "Cookie" attribute.
    /// </summary>
    internal class XmlFiler
    {
        internal XmlDocument CurXmlDocument { get; private set; }

        internal static string CookieNodeName { get; } = "Cookie";

        public bool IsEmpty =>
            CurXmlDocument == null ||
            ((CurXmlDocument.Attributes == null || CurXmlDocument.Attributes.Count < 1) &&
             !CurXmlDocument.HasChildNodes);

        internal Stack<XmlElement> CurrentNodeStack { get; private set; } = new Stack<XmlElement>();

        public XmlNode CurrentNode { get; private set; }

        /// <summary>
        /// Null when the current node has no cookie attribute.
        /// </summary>
        public string CurrentNodeCookie => (CurrentNode.Attributes.GetNamedItem(CookieNodeName) as XmlAttribute)?.Value;

        public XmlFiler()
        {
            CreateXmlDocument();
        }

        /// <summary>
        /// load xml will overlap all the existing xml
        /// </summary>
        /// <param name="xml">the xml to be loaded.</param>
        public void Load(string xml)
        {
            CreateXmlDocument();
            try
            {
                // The text is set as the root's inner XML, so it may hold several top-level
                // elements. Malformed XML throws, leaving an empty document in place.
                CurXmlDocument.DocumentElement.InnerXml = xml;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// save current xml document as string. 
        /// <b>NOTE</b>: The result does not have a root node like "&lt;xml&gt;".
        /// </summary>
        /// <returns>the inner xml string</returns>
        public string Save()
        {
            if (CurXmlDocument?.DocumentElement == null)
            {
                return null;
            }

            // Only the children of the root are returned, so the result of Save can be passed
            // straight back to Load.
            return CurXmlDocument.DocumentElement.InnerXml;
        }

        /// <summary>reset the document, will clear all current node etc.</summary>
        public void Reset()
        {
            CreateXmlDocument();
        }

        /// <summary>Create a new node as the current node's child, and make it as a current one</summary>
        /// <param name="name">node name</param>
        /// <param name="cookie">node cookie</param>
        public void CreateNode(string name, string cookie)
        {
            CreateNode(name, cookie, false);
        }

        /// <summary>create a new node as the current node's child, and make it as a current one</summary>
        /// <param name="name">node name</param>
        /// <param name="cookie">node cookie</param>
        /// <param name="allowDuplicate">
        /// allow duplicate will call cretae node directly, and will not try to
        /// move to node which name and cookie match first
        /// </param>
        public void CreateNode(string name, string cookie, bool allowDuplicate)
        {
            if (!allowDuplicate)
            {
                // Without duplicates, a matching child is reused as the current node. Its cookie
                // is not written again.
                if (MoveToNode(name, cookie))
                {
                    return;
                }
            }

            // we have to create a new one.
            if (CurXmlDocument.CreateNode(XmlNodeType.Element, name, null) is XmlElement element)
            {
                CurrentNode.AppendChild(element);
                CurrentNode = element;
                if (cookie != null)
                {
                    // The cookie is written after the node becomes current, so it goes on the new
                    // element.
                    WriteString(CookieNodeName, cookie);
                }
            }
        }

        /// <summary>set current node to document root node</summary>
        public void MoveToRoot()
        {
            CurrentNode = CurXmlDocument.DocumentElement;
        }

        /// <summary>
        /// Move to the first child element of the given name, whatever its cookie
        /// </summary>
        public bool MoveToNode(string name)
        {
            return MoveToNode(name, null);
        }

        /// <summary>
        /// Move to one child node which is element and had the given name and cookie
        /// </summary>
        /// <param name="name">node name</param>
        /// <param name="cookie">node cookie</param>
        /// <returns></returns>
        public bool MoveToNode(string name, string cookie)
        {
            foreach (XmlNode node in CurrentNode.ChildNodes)
            {
                if (node is XmlElement)
                {
                    // Names are compared ordinally, so the match is case-sensitive. A null cookie
                    // matches the first element of that name, whatever its cookie. Otherwise the
                    // cookie must also match exactly.
                    if (string.CompareOrdinal(node.Name, name) == 0)
                    {
                        XmlNode result = null;
                        if (cookie != null)
                        {
                            if (node.Attributes.GetNamedItem(CookieNodeName) is XmlAttribute attribute)
                            {
                                if (string.CompareOrdinal(attribute.Value, cookie) == 0)
                                {
                                    result = node;
                                }
                            }
                        }
                        else
                        {
                            result = node;
                        }

                        if (result != null)
                        {
                            CurrentNode = (XmlElement)result;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// move the current node to its first child node, which is element
        /// </summary>
        /// <returns></returns>
        public bool MoveToFirstChild()
        {
            if (CurrentNode == null)
                return false;
            var firstChild = CurrentNode.FirstChild;
            // Text, comment and whitespace nodes are skipped, so only elements can become current.
            while (firstChild != null && !(firstChild is XmlElement))
            {
                firstChild = firstChild.NextSibling;
            }

            if (!(firstChild is XmlElement element))
            {
                return false;
            }

            CurrentNode = element;
            return true;
        }

        /// <summary>move current node to its next sibling node, which is element </summary>
        /// <returns></returns>
        public bool MoveToNextSibling()
        {
            if (CurrentNode == null)
                return false;
            var nextSibling = CurrentNode.NextSibling;
            while (nextSibling != null && !(nextSibling is XmlElement))
            {
                nextSibling = nextSibling.NextSibling;
            }

            if (!(nextSibling is XmlElement element))
            {
                return false;
            }

            CurrentNode = element;
            return true;
        }

        /// <summary>push current node and its states to stack</summary>
        public void PushCurrentNode()
        {
            // The cast throws when the current node is not an element, so the stack holds only
            // elements.
            CurrentNodeStack.Push((XmlElement)CurrentNode);
        }

        /// <summary>pop current node, and restore all the states to it</summary>
        public void PopCurrentNode()
        {
            CurrentNode = CurrentNodeStack.Pop();
        }

        /// <summary>reorder the current node's children by given collection node</summary>
        /// <param name="nodes">if nodes is empty, will remove all the children</param>
        public void SetNodeOrder(System.Collections.ObjectModel.Collection<XmlNode> nodes)
        {
            // we walk the current node's children, if the order is equal to nodes, just return
            if (nodes.Count == CurrentNode.ChildNodes.Count)
            {
                var found = false;
                var index = 0;
                foreach (var node in nodes)
                {
                    if (node != CurrentNode.ChildNodes[index++])
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    return;
                }
            }

            // we remove all the children first
            var count = CurrentNode.ChildNodes.Count;
            // The first child is always removed, because removing a child moves the rest down by
            // one.
            for (var i = 0; i < count; i++)
            {
                var first = CurrentNode.ChildNodes[0];
                CurrentNode.RemoveChild(first);
            }

            // and now we walk the collection, and add all the nodes
            foreach (var node in nodes)
            {
                // A node that belongs to another parent is moved here by AppendChild, not copied.
                CurrentNode.AppendChild(node);
            }
        }

        /// <summary>Read an enum attribute from current node</summary>
        /// <param name="name"></param>
        /// <param name="enumType"></param>
        /// <param name="value"></param>
        /// <returns> return false if failed to read the attribute</returns>
        public bool ReadEnum(string name, Type enumType, ref object value)
        {
            string str = null;
            if (!ReadString(name, ref str))
            {
                return false;
            }

            // try to parse it into enum 
            try
            {
                // An unknown name throws ArgumentException, which these handlers do not catch.
                value = Enum.Parse(enumType, str);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
        }

        /// <summary>Write an enum attribute to current node</summary>
        /// <param name="name"></param>
        /// <param name="enumType"></param>
        /// <param name="value"></param>
        public void WriteEnum(string name, Type enumType, object value)
        {
            // get the name of the value
            var str = Enum.GetName(enumType, value);
            // A value that is not a defined member gets a null name from Enum.GetName, and writing
            // that null fails in WriteAttribute when it calls ToString.
            WriteString(name, str);
        }

        /// <summary>Read a double attribute from current node</summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool ReadDouble(string name, ref double value)
        {
            var str = GetAttributeValue(name);
            if (str == null)
            {
                return false;
            }

            // try to parse it into double 
            return double.TryParse(str, out value);
        }

        /// <summary>Write a double attribute to current node</summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void WriteDouble(string name, double value)
        {
            WriteAttribute(name, value);
        }

        /// <summary>Read an int attribute from current node</summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool ReadInt(string name, ref int value)
        {
            var str = GetAttributeValue(name);
            if (str == null)
            {
                return false;
            }

            // try to parse it into int 
            return int.TryParse(str, out value);
        }

        /// <summary>Write an int attribute to current node</summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void WriteInt(string name, int value)
        {
            WriteAttribute(name, value);
        }

        /// <summary>Read an bool attribute from current node</summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool ReadBoolean(string name, ref bool value)
        {
            var str = GetAttributeValue(name);
            if (str == null)
            {
                return false;
            }

            // try to parse it into boolean 
            return bool.TryParse(str, out value);
        }

        /// <summary>Write a bool attribute to current node</summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void WriteBoolean(string name, bool value)
        {
            WriteAttribute(name, value);
        }

        /// <summary>Read the string attribute from current node</summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool ReadString(string name, ref string value)
        {
            var str = GetAttributeValue(name);
            if (str == null)
            {
                return false;
            }

            value = str;
            return true;
        }

        /// <summary>Write an a string attribute to current node</summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void WriteString(string name, string value)
        {
            WriteAttribute(name, value);
        }

        private void CreateXmlDocument()
        {
            CurXmlDocument = new XmlDocument();
            // create the root node
            CurrentNode = CurXmlDocument.CreateElement("UIState");
            CurXmlDocument.AppendChild(CurrentNode);
        }

        private void WriteAttribute(string name, object obj)
        {
            // try to find out an attribute with given name
            var attribute = CurrentNode.Attributes.GetNamedItem(name) as XmlAttribute;
            // An existing attribute is overwritten, so each name holds one value per node.
            if (attribute == null)
            {
                attribute = CurXmlDocument.CreateAttribute(name);
                CurrentNode.Attributes.Append(attribute);
            }

            // set the value accordingly, all the value will be converted into string
            attribute.Value = obj.ToString();
        }

        private string GetAttributeValue(string name)
        {
            var attribute = CurrentNode.Attributes.GetNamedItem(name) as XmlAttribute;
            if (attribute == null)
            {
                return null;
            }

            // return the value directly as string
            return attribute.Value;
        }
    }
}
