/*
 * Loads exchange operators from an XML file and keeps the address rotation state for each
 * operator. EdOperatorList parses the EDOPERATORS root into EdOperator objects and offers lookups
 * by exact name. Each EdOperator holds its address list, the address in use and a failure counter
 * that GetNextUrl clears when it moves to the next address.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace ed2service
{
    public class EdOperatorList
    {
        public List<EdOperator> operators = new List<EdOperator>();
        /// <summary>
        /// A missing file leaves the list empty. Otherwise every child of EDOPERATORS needs NAME,
        /// URLPOINT, and URLS with a URL element, or the indexer yields null and the read throws.
        /// </summary>
        public EdOperatorList(string fileName)
        {
            if (File.Exists(fileName))
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(fileName);

                foreach (XmlNode operatorNode in xml["EDOPERATORS"].ChildNodes)
                {
                    EdOperator currentOperator = new EdOperator();
                    currentOperator.name = operatorNode["NAME"].InnerText;
                    currentOperator.urlPoint = operatorNode["URLPOINT"].InnerText;
                    // The first URL element becomes the starting address.
                    currentOperator.currentURL = operatorNode["URLS"]["URL"].InnerText;
                    foreach (XmlNode url in operatorNode["URLS"].ChildNodes)
                    {
                        currentOperator.urlList.Add(url.InnerText);
                    }
                    if (operatorNode["LK"] != null)
                        currentOperator.lkURL = operatorNode["LK"].InnerText;
                    operators.Add(currentOperator);
                }
            }
        }

        public EdOperator GetOperatorByName(string operName)
        {
            // Matching is case-sensitive, and the first operator with that name wins when names
            // repeat.
            foreach (EdOperator oper in operators)
            {
                if (oper.name == operName)
                    return oper;
            }
            return null;
        }

        public string GetOperatorLK(string operName)
        {
            foreach (EdOperator oper in operators)
            {
                if (oper.name == operName)
                    return oper.lkURL;
            }
            return "";
        }
        public string GetLKText(string operName)
        {
            foreach (EdOperator oper in operators)
            {
                // A same-named operator without an LK address is skipped, so a later duplicate
                // that has one can still produce the label.
                if (oper.name == operName && !string.IsNullOrEmpty(oper.lkURL))
                    return "Статистика";
            }
            return "";
        }

        /// <summary>
        /// This variant reports success through its result and leaves edOperator unchanged when
        /// nothing matches.
        /// </summary>
        public bool GetOperatorByName(string operName, ref EdOperator edOperator)
        {
            foreach (EdOperator oper in operators)
            {
                if (oper.name == operName)
                {
                    edOperator = oper;
                    return true;
                }
            }
            return false;
        }
    }

    public class EdOperator
    {
        public string name { get; set; }
        public List<string> urlList = new List<string>();
        public int errorConnectionCount = 0;
        public int maxAttempt = 2;
        public string currentURL { get; set; }
        public string urlPoint { get; set; }
        public string lkURL { get; set; }
        public string packages { get; set; }

        /// <summary>
        /// Advances cyclically: with addresses A, B, C and C current, it returns A. If the current
        /// address is not in the list, it stays as it is and is returned.
        /// </summary>
        public string GetNextUrl()
        {
            errorConnectionCount = 0;
            for (int i = 0; i < urlList.Count; i++)
            {
                if (currentURL == urlList[i])
                {
                    if (i == urlList.Count - 1)
                        currentURL = urlList[0];
                    else
                        currentURL = urlList[i + 1];
                    return currentURL;
                }
            }
            return currentURL;
        }
    }
}
