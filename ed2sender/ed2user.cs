/*
 * Holds one user's account settings; smsService builds an ed2Folder only for users with both the
 * active flag and the SMS flag set, watching the in-folder.
 */
using System.Windows.Forms;

namespace ed2sender
{
	internal class ed2user
	{
		public string		m_sUserName;
		public string		m_sUserPassword;
		public string		m_sInFolder;
		public string		m_sOutFolder;
		public string		m_sMailSender;
		public string		m_sMobilePhone;
		public string		m_sEDSERVER;
		public bool			m_bIsActive;
		public bool			m_bIsSMSActive;
		/// <summary>
		/// Passed to ed2Folder as its wait time, so it counts scans, not time units.
		/// </summary>
		public int			m_iSMSSendTimeOut;

		/// <summary>
		/// Leaves every field at its default value.
		/// </summary>
		public ed2user()
		{
		}
		public ed2user(string n_sUserName, string n_sUserPassword, bool n_bIsActive, string n_sInFolder, string n_sOutFolder, string n_sMailSender, bool n_bIsSMSActive, int n_iSMSSendTimeOut, string n_sMobilePhone, string n_sEDSERVER)
		{
			m_sUserName			= n_sUserName;
			m_sUserPassword		= n_sUserPassword;
			m_bIsActive			= n_bIsActive;
			m_sOutFolder		= n_sOutFolder;
			m_sInFolder			= n_sInFolder;
			m_sMailSender		= n_sMailSender;
			m_bIsSMSActive		= n_bIsSMSActive;
			m_iSMSSendTimeOut	= n_iSMSSendTimeOut;
			m_sMobilePhone		= n_sMobilePhone;
			m_sEDSERVER			= n_sEDSERVER;
		}
	}
}
