/*
 * Loads a list of operators from an XML file and finds them by name, and adds string-keyed helpers
 * that read, write or remove XML elements. The constructor walks each child of the EDOPERATORS
 * root in file order and copies NAME, URLPOINT, the first URL, every URL and an optional LK into
 * an EdOperator. Each lookup scans that list from the start and stops at the first match, so with
 * duplicate names the earliest entry wins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ed2sender
{
    static class XmlExtension
    {
        public static String get(this XmlDocument x, String node)
        {
            // Matches the first element anywhere in the document whose local name equals node,
            // ignoring namespaces; a missing element yields an empty string rather than null.
            if (x.SelectSingleNode("//*[local-name()='" + node + "']") == null)
            {
                return "";
            }
            return x.SelectSingleNode("//*[local-name()='" + node + "']").InnerText;
        }
        public static XmlNodeList gets(this XmlDocument x, String node)
        {
            return x.SelectNodes("//*[local-name()='" + node + "']");
        }
        public static void set(this XmlDocument x, String node, String value)
        {
            if (x.SelectSingleNode("//*[local-name()='" + node + "']") != null)
            {
                x.SelectSingleNode("//*[local-name()='" + node + "']").InnerText = value;
            }
        }
        /// <summary>
        /// An empty value deletes the first matching element from its parent instead of blanking
        /// it; any other value goes through set, which does nothing when the element is absent.
        /// </summary>
        public static void setrm(this XmlDocument x, String node, String value)
        {
            if (value == "")
            {
                XmlNode n = x.SelectSingleNode("//*[local-name()='" + node + "']");
                if (n!= null)
                {
                    n.ParentNode.RemoveChild(n);
                }
                return;
            }
            set(x, node, value);
        }
    }
    public class EdOperatorList
    {
        public List<EdOperator> operators = new List<EdOperator>();
        public EdOperatorList(string fileName)
        {
            // A missing file leaves operators empty, so every lookup below returns its not-found
            // result.
            if (File.Exists(fileName))
            {
                XmlDocument document = new XmlDocument();
                document.Load(fileName);
                foreach (XmlNode ope in document["EDOPERATORS"].ChildNodes)
                {
                    EdOperator eop = new EdOperator();
                    eop.name = ope["NAME"].InnerText;
                    eop.urlPoint = ope["URLPOINT"].InnerText;
                    eop.currentURL = ope["URLS"]["URL"].InnerText;
                    foreach (XmlNode urlnode in ope["URLS"].ChildNodes)
                    {
                        eop.urlList.Add(urlnode.InnerText);
                    }
                    if (ope["LK"] != null)
                    {
                        eop.lkURL = ope["LK"].InnerText;
                    }
                    operators.Add(eop);
                }
            }
        }
        public EdOperator GetOperatorByName(string operName)
        {
            foreach(EdOperator edOp in operators)
            {
                if (edOp.name == operName)
                {
                    return edOp;
                }
            }
            return null;
        }
        public string GetOperatorLK(string operName)
        {
           
            foreach (EdOperator edOp in operators)
            {
                if (edOp.name == operName)
                {
                    return edOp.lkURL;
                }
            }
            return "";
        }
        public string GetLKText(string operName)
        {
            foreach (EdOperator edOp in operators)
            {
                // The label comes back only when the matching operator has a non-empty lkURL; a
                // same-named entry with an empty lkURL is skipped and the scan goes on.
                if (edOp.name == operName && edOp.lkURL != "")
                {
                    return "Статистика";
                }
            }
            return "";
           
        }
        /// <summary>
        /// Same search as the other overload, but reports success as a bool and leaves edOperator
        /// unchanged when no name matches.
        /// </summary>
        public bool GetOperatorByName(string operName, ref EdOperator edOperator)
        {
            foreach (EdOperator edOp in operators)
            {
                if (edOp.name == operName)
                {
                    edOperator = edOp;
                    return true;
                }
            }
            return false;
        }
    }
}
