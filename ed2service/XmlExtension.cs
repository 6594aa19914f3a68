/*
 * Adds XPath helpers to XmlDocument that read, list, overwrite or remove elements by local name
 * anywhere in the document, ignoring namespaces.
 */
using System.Xml;
using Microsoft.Win32;


namespace ed2service
{
    static class XmlExtension
    {
        /// <summary>
        /// Returns the text of the first matching element in document order, or an empty string
        /// when none exists.
        /// </summary>
        public static string get(this XmlDocument x, string node)
        {
            if (x.SelectSingleNode("//*[local-name()='" + node + "']") == null)
                return "";
            return x.SelectSingleNode("//*[local-name()='" + node + "']").InnerText;
        }

        public static XmlNodeList gets(this XmlDocument x, string node)
        {
            return x.SelectNodes("//*[local-name()='" + node + "']");
        }

        /// <summary>
        /// Does nothing when no element matches, so it never creates nodes.
        /// </summary>
        public static void set(this XmlDocument x, string node, string value)
        {
            if (x.SelectSingleNode("//*[local-name()='" + node + "']") != null)
                x.SelectSingleNode("//*[local-name()='" + node + "']").InnerText = value;
        }
        /// <summary>
        /// An empty value deletes the first matching element from its parent instead of blanking
        /// it.
        /// </summary>
        public static void setrm(this XmlDocument x, string node, string value)
        {
            if (value == "")
            {
                var element = x.SelectSingleNode("//*[local-name()='" + node + "']");
                if (element != null)
                    element.ParentNode.RemoveChild(element);
            }
            else x.set(node, value);
        }
    }
}
