/*
 * Holds the scan state ed2Folder keeps per file: scan count, handled flag and removal mark.
 */
using System.Windows.Forms;

namespace ed2sender
{
	internal class ed2File
	{
		public int n_sTime;
		public string m_sFileName;
		public bool m_sSendSMS;
		public bool m_sForClear;
		
		public ed2File(string n_sFileName)
		{
			m_sFileName		= n_sFileName;
			m_sSendSMS		= false;
			m_sForClear		= false;
			n_sTime			= 0;
		}
	}
}
