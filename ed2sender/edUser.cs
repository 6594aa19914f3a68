/*
 * Plain data record for one user: login credentials, input and output locations, operator settings
 * and an activity flag.
 */
using ed2service;
namespace ed2sender
{
    public class edUser
    {
        public string userName { get; set; }
        public string userPassword { get; set; }
        public string inputFolder { get; set; }
        public string outputPath { get; set; }
        public string edOperatorName { get; set; }
        /// <summary>
        /// Kept beside edOperatorName; this class does not fill one from the other.
        /// </summary>
        public EdOperator edOperator;
        public string description { get; set; }
        public string partipiantId { get; set; }
        public string lkURL { get; set; }
        public string PackageCnt { get; set; }
        public bool isActiveUser;
    }
}
