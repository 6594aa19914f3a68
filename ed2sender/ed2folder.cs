/*
 * Watches one input directory and sends one SMS per XML file once that file has stayed there long
 * enough. Each IndexateFolder call is one scan: it syncs m_alFileList with the directory, ages
 * files not yet handled and drops entries whose files are gone. When a file's count reaches the
 * wait time, its MessageType is read, and if that type is in the supplied dictionary, sendSMS
 * sends a GET request to the gateway, through the configured proxy if one is set. Problems are
 * written to the log by WriteLog instead of being thrown.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Xml;
using System.Net;

namespace ed2sender
{
	internal class ed2Folder
	{
		private int					    m_sWaitTime;
		private string					m_sPath;
		private string					m_sMobilePhone;
		private string					m_sUserName;
		private string					m_sLogFNam;
		private string					m_sSMSTemplate = "Для логина {0} поступило сообщение {1}";
		private StreamWriter			m_iLogFile;
		/// <summary>
		/// Keyed by file name; entries persist across scans, which is how counts add up.
		/// </summary>
		public	SortedList				m_alFileList = new SortedList();
		public  GlobalSettings			m_sGSettings;

		public ed2Folder(int n_sWaitTime, string n_sMobilePhone, string n_sPath, string n_sUserName, ref GlobalSettings n_sGSettings, string n_sLogFNam)
		{
			m_sWaitTime   = n_sWaitTime;
			m_sPath       = n_sPath;
			m_sMobilePhone= n_sMobilePhone;
			m_sUserName   = n_sUserName;
			m_sGSettings  = n_sGSettings;
			m_sLogFNam	  = n_sLogFNam;
		}

		public void IndexateFolder(ref SortedList n_alMsgTypeList, ref int m_iSMSCnt)
		{
			DirectoryInfo iFolder = new DirectoryInfo(m_sPath);
			FileInfo[] iFile = iFolder.GetFiles("*.XML");
			// With no XML files the list is emptied at once, so the loops below do nothing.
			if(iFile.Length==0)
			{
				this.m_alFileList.Clear();
			}
			// Every known entry is marked for removal first; only files found again below are
			// unmarked.
			for(int i=0; i<this.m_alFileList.Count; i++)
			{
				((ed2File)m_alFileList.GetByIndex(i)).m_sForClear = true;
			}
			foreach(FileInfo iCurFile in iFile)
			{
				if(this.m_alFileList.Contains(iCurFile.Name))
				{
					// Only unhandled files age, by one per scan: with a wait time of 3, a file
					// first seen on scan 1 holds 0, reaches 3 on scan 4 and is checked then.
					if(!((ed2File)m_alFileList[iCurFile.Name]).m_sSendSMS)
					{
						((ed2File)m_alFileList[iCurFile.Name]).n_sTime++;
					}
					((ed2File)m_alFileList[iCurFile.Name]).m_sForClear = false;
				}
				else
				{
					this.m_alFileList.Add(iCurFile.Name, new ed2File(iCurFile.Name));
				}
			}

			XmlDocument	iMSG	= new XmlDocument();
			string		sMSG;
			// Walks backwards so that RemoveAt does not shift entries still to be visited.
			for(int i=this.m_alFileList.Count-1; i>=0; i--)
			{
				// Если файл был удален очищаем список
				if(	((ed2File)m_alFileList.GetByIndex(i)).m_sForClear)
				{
					m_alFileList.RemoveAt(i);
				}
				else
					// Если сообщение найдено ранее - пропускаем его
					if( !((ed2File)m_alFileList.GetByIndex(i)).m_sSendSMS )
					{
						// Если время больше, чем задано в SMS сервисе - поставляем СМС
						if(((ed2File)m_alFileList.GetByIndex(i)).n_sTime >= m_sWaitTime)
						{
							// A file that is not valid XML or has no MessageType element is logged
							// and marked as handled, so later files are still looked at.
							try
							{
								iMSG.Load(m_sPath + "\\" + ((ed2File)m_alFileList.GetByIndex(i)).m_sFileName);
								sMSG = iMSG.GetElementsByTagName("MessageType")[0].InnerText;
							}
							catch(Exception ex)
							{
								WriteLog("Не удалось прочитать тип сообщения из файла "+((ed2File)m_alFileList.GetByIndex(i)).m_sFileName+": "+ex.Message);
								((ed2File)m_alFileList.GetByIndex(i)).m_sSendSMS = true;
								continue;
							}
							// Если тип сообщения для этого пользователя указан в конфигурационном файле - отправляем СМС
							if(n_alMsgTypeList.Contains(sMSG))
							{
								// The counter rises before sending, whatever the gateway answers.
								m_iSMSCnt++;
								// If dictionary key A maps to B, the template is filled with the
								// user name and A=B. The file is then marked handled even if
								// sending failed, so it is not retried.
								sendSMS(m_sMobilePhone, String.Format(m_sSMSTemplate, m_sUserName, sMSG+"="+n_alMsgTypeList[sMSG].ToString()));
							}
							((ed2File)m_alFileList.GetByIndex(i)).m_sSendSMS = true;
						}
					}
			}
		}

		/// <summary>
		/// Returns true only when the gateway answers with a success status. Callers here ignore it.
		/// </summary>
		public bool sendSMS(string n_sMobilePhone, string n_sMessage)
		{
			// Only the length is checked, so any 11-character string passes.
			if(n_sMobilePhone.Length==11)
			{
				string addr = "https://smspilot.ru/api.php";
				// Only the message text is percent-encoded; phone, sender and key are appended as
				// they are.
				addr = addr + "?send=" + Uri.EscapeDataString(n_sMessage);
				addr = addr + "&to=" + n_sMobilePhone;
				addr = addr + "&from=" + this.m_sGSettings.m_sFromSMS;
				addr = addr + "&apikey=" + GlobalVar.SMS_KEY;
		
				HttpWebRequest request;
				try
				{
					request = WebRequest.Create( addr ) as HttpWebRequest;
				}
				catch(Exception ex)
				{
					WriteLog("Во время отправки СМС произошла ошибка: "+ex.Message);
					return false;
				}
				request.Method = "GET";
				request.UserAgent = "Mozilla/4.0 (compatible; Win32; WinHttp.WinHttpRequest.5)";
				request.KeepAlive = true;
				if(m_sGSettings.m_bUseProxy)
				{
					request.Proxy = new WebProxy(m_sGSettings.m_sPROXY_Server,m_sGSettings.m_iProxyPort);
					// Credentials are set only when a proxy user is configured; with NTLM on, the
					// process's default credentials are used instead of the stored user name and
					// password.
					if(m_sGSettings.m_sPROXY_User != "")
					{
						if(m_sGSettings.m_bUseNTLM)
							request.Proxy.Credentials = CredentialCache.DefaultCredentials;
						else
							request.Proxy.Credentials = new NetworkCredential(m_sGSettings.m_sPROXY_User,m_sGSettings.m_sPROXY_Password);
					}
					
				}
				HttpWebResponse response;
				try
				{
					// GetResponse throws for HTTP error statuses, so those are logged here.
					response = (HttpWebResponse) request.GetResponse();
				}
				catch(Exception ex)
				{
					WriteLog("Во время отправки СМС произошла ошибка: "+ex.Message);
					return false;
				}
				// Success is judged by the HTTP status description, not by the response body.
				if((response.StatusDescription == "SUCCESS") || (response.StatusDescription == "OK"))
				{
					WriteLog("СМС успешно отправлено на номер "+n_sMobilePhone + " СООБЩЕНИЕ: "+n_sMessage);
					response.Close();
					return true;
				}
				WriteLog("Во время отправки СМС произошла ошибка: "+response.StatusDescription);
				response.Close();
			}
			else
			{
				WriteLog("ОШИБКА отправки сообщения." + n_sMobilePhone + " Номер телефона указан некорректно!  СООБЩЕНИЕ: "+n_sMessage);
				return false;
			}
			return false;
		}

		/// <summary>
		/// Opens the log, writes one timestamped line and closes it on each call; any error is
		/// swallowed, so logging never interrupts a scan.
		/// </summary>
		private void WriteLog(string nStr)
		{
			try
			{
				if(!File.Exists(m_sLogFNam))
				{
					m_iLogFile = new StreamWriter(m_sLogFNam);
				}
				else m_iLogFile = File.AppendText(m_sLogFNam);
				m_iLogFile.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")+"    "+nStr);
				m_iLogFile.Close();
			}
			catch{};
		}
	}
}
