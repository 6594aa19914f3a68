/*
 * Holds one operator's connection settings and cycles currentURL through urlList. Moving past the
 * last entry wraps back to the first.
 */
using System.Collections.Generic;

namespace ed2sender
{
    public class EdOperator
    {
        public string name { get; set; }
        public string currentURL { get; set; }
        public string urlPoint { get; set; }
        public string lkURL { get; set; }
        public string packages { get; set; }
        public int errorConnectionCount;
        public int maxAttempt = 5;
        /// <summary>
        /// Resets errorConnectionCount, then finds currentURL in urlList and moves to the next
        /// entry. For the list a, b, c with current c, the result is a. If currentURL is absent or
        /// the list is empty, it is returned unchanged.
        /// </summary>
        public string GetNextUrl()
        {
            errorConnectionCount = 0;
            for (int i = 0; i < urlList.Count; i++)
            {
                if (currentURL == urlList[i])
                {
                    if (i == urlList.Count-1)
                        currentURL = urlList[0];
                    else
                        currentURL = urlList[i + 1];
                    return currentURL;
                }
            }
            return currentURL;
        }
        public List<string> urlList = new List<string>();
    }
}
