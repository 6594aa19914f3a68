using System;
using System.Windows.Forms;
using System.Timers;
using System.Collections;
using System.Threading;
using System.Xml;

namespace ed2sender
{
	/// <summary>
	/// Сервис для просмотра каталогов и отправки сообщений  по типу документа
	/// </summary>
	public class smsService
	{
		// Глобальные настройки
		public GlobalSettings	m_sGSettings;

		public System.Timers.Timer m_Timer = new System.Timers.Timer();

		public int m_iSMSCnt;

		public smsService(ref GlobalSettings n_sGSettings, ref TextBox n_txtErrList, string n_sAppPath, string n_sLogFNam)
		{
			m_sGSettings	= n_sGSettings;
			m_txtErrList	= n_txtErrList;
			m_sAppPath		= n_sAppPath;
			m_iSMSCnt		= 0;
			m_sLogFNam		= n_sLogFNam;
			m_Timer.Elapsed += new ElapsedEventHandler(this.Timer_Tick);
			// The interval is fixed at one minute whatever the period; with a period of zero or
			// less it stays at the timer default. The timer is not started here.
			if(m_sGSettings.m_iReceivePeriod > 0)
				m_Timer.Interval = 60000;
			initSmsService();
		}

		/// <summary>
		/// Читает настройки из сетингов и конфигурационного файла-словаря типов сообщений 
		/// </summary>
		public void initSmsService()
		{
			// Rebuilding drops each folder's file list, so wait counters restart and files already
			// alerted can be alerted again.
			this.m_alFolderList.Clear() ;
			for(int i=0; i<m_sGSettings.m_alUsers.Count; i++)
			{
				if( ((ed2user)m_sGSettings.m_alUsers[i]).m_bIsActive && ((ed2user)m_sGSettings.m_alUsers[i]).m_bIsSMSActive )
				{
					m_alFolderList.Add(new ed2Folder(((ed2user)m_sGSettings.m_alUsers[i]).m_iSMSSendTimeOut, ((ed2user)m_sGSettings.m_alUsers[i]).m_sMobilePhone, ((ed2user)m_sGSettings.m_alUsers[i]).m_sInFolder, ((ed2user)m_sGSettings.m_alUsers[i]).m_sUserName, ref m_sGSettings, this.m_sLogFNam));
				}
			}
			XmlDocument	iDict = new XmlDocument();
			iDict.Load(this.m_sAppPath+"\\"+this.m_sMSGTypeFName);
			this.m_alMsgTypeList.Clear();
			if(iDict.ChildNodes.Count>0)
			{
				// The root element is read whether or not the file starts with an XML declaration.
				// Each entry needs TYPE and TMP children; a duplicate TYPE makes Add throw.
				for(int i=0; i<iDict.DocumentElement["MESSAGES"].ChildNodes.Count; i++)
				{
					this.m_alMsgTypeList.Add(iDict.DocumentElement["MESSAGES"].ChildNodes[i]["TYPE"].InnerText, iDict.DocumentElement["MESSAGES"].ChildNodes[i]["TMP"].InnerText );
				}
			}
		}

		/// <summary>
		/// Глобальный таймер для обращения к SMS службе
		/// </summary>
		public void Timer_Tick(Object sender, EventArgs e)
		{
			// Если уже запущена обработка - возвращаемся!            
			if(this.iMainTHRD != null)
			{
				// Elapsed runs on a thread-pool thread, so two ticks can both pass this check;
				// otherwise a tick while a scan is running is simply skipped.
				if(!this.iMainTHRD.IsAlive)
				{
					this.iMainTHRD = new Thread( new ThreadStart( MainProcedure ) );
					iMainTHRD.Start();
				}
			}
			else
				// Запуск потока обработки
			{
				this.iMainTHRD = new Thread( new ThreadStart( MainProcedure ) );
				iMainTHRD.Start();
			}
		}

		/// <summary>
		/// Процедура сканирует каталоги для всех пользователей, для каждого из которых 
		/// включен сервис SMS. 
		/// </summary>		
		private void MainProcedure()
		{
			// Runs on a worker thread while initSmsService may clear the same lists from another
			// thread.
			for(int i=0; i<m_alFolderList.Count; i++)
			{
				((ed2Folder)m_alFolderList[i]).IndexateFolder(ref m_alMsgTypeList, ref m_iSMSCnt);
			}
		}

		// Имя файла-словаря типов сообщений
		private string			m_sMSGTypeFName = "smscfg.xml";
		// Список каталогов для отправки СМС
		private ArrayList		m_alFolderList = new ArrayList();
		// Список типов сообщений в виде словаря
		private SortedList		m_alMsgTypeList = new SortedList();

		// Ссылка на TextBox с сообщениями об ошибках
		private TextBox 		m_txtErrList;
		// Ссылка на основной поток
		private Thread 			iMainTHRD;
		private string			m_sAppPath;
		private string			m_sLogFNam;
	}
}
