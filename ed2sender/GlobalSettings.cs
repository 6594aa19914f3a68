/*
 * Holds the application's settings in public fields and moves them between settings.xml, the
 * frmSettings dialog and the rest of the program. It also answers per-user questions about which
 * ED2 server URL to use and when to move on to the next one. The constructor fixes both file paths
 * under the start folder, so it has to run before any load or save. LoadSettings fills fields from
 * the XML, SaveSettings rebuilds the whole file from the fields, and the two form methods copy
 * values to and from dialog controls, with users as grid rows. The server methods take an index
 * into m_alUsers, find the user's operator by name in edOperatorList, and keep connection failure
 * counts on that operator object.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Security.Permissions;
using System.Windows.Forms;


namespace ed2sender
{
	/// <summary>
	/// Класс, предназначенный для хранения в памяти и на диске текущих настроек приложения.
	/// Global Setting class is a storegare for application settings in memory and on disc.
	/// </summary>
	public class GlobalSettings
	{
        public int currentEdServer;

		
        /// <summary>
        /// Not read or written by any method in this class.
        /// </summary>
        public ArrayList serverList = new ArrayList();
        public string m_sFromSMS;

        /// <summary>
        /// Built from operators.xml in the constructor; the server methods below and the operators
        /// grid in SetSetttingsToForm read operators from it.
        /// </summary>
        public EdOperatorList edOperatorList;
        /// <summary>
        /// The initializer 60 only holds when no settings file can be loaded; a loaded file without
        /// RECEIVEPERIOD sets 20 instead.
        /// </summary>
        public int m_iReceivePeriod=60;
		/// <summary>
		/// Likewise, a loaded file without TIMEOUT sets 1000000, not this 100000.
		/// </summary>
		public int m_iTimeOut=100000;
		
		public string m_sED2_ServerTmp;

		public string m_sPROXY_Server;
		public string m_sPROXY_User;
		public string m_sPROXY_Password;

		public string m_sBackUpFolder;

		public string m_SettingFileName;

		public bool m_bUseProxy=false;
		public bool m_bShowPopup=false;
		public bool m_bBackUpMessages=false;
        public bool m_bUseLog=false;
        public bool m_bUseNTLM=false;
        public bool m_bShowEdMSG=false;
        /// <summary>
        /// Set only by SaveSettings when writing the file fails, just before it calls
        /// Application.Exit, so other code can tell the exit came from that failure.
        /// </summary>
        public bool m_bExitFromApplicationifError=false;

        public bool m_bUseMailServer=false;
        public int m_iSMTPPort=25;
        public int m_iPOPPort=110;
        public bool m_bUseMAILLog=false;

		/// <summary>
		/// Starts at 0 until a file or the dialog supplies a port.
		/// </summary>
		public int	m_iProxyPort;

		/// <summary>
		/// Holds edUser objects. Every nUserID parameter below is an index into this list, so
		/// indices shift whenever the list is rebuilt by LoadSettings or SetSettingsToClass.
		/// </summary>
		public ArrayList m_alUsers=new ArrayList();


		public GlobalSettings(string n_StartPath)
		{
			// Only the operator list is built here; the settings themselves stay at their
			// initializers until LoadSettings is called.
			edOperatorList=new EdOperatorList(Path.Combine(n_StartPath,"operators.xml"));
			
			m_SettingFileName=Path.Combine(n_StartPath,"settings.xml");
		}


		public void LoadSettings()
		{
			//Читаем параметры приложения из файла.
			XmlDocument doc=new XmlDocument();
            try
            {
                // A missing or malformed file is ignored here. The document then stays empty, the
                // check below fails and every field keeps its current value.
                doc.Load(m_SettingFileName);
            }
            catch
            { }

			if (doc.ChildNodes.Count>0)
			{
                try
                {
                    // The SETTINGS root is read whether or not the file starts with the XML
                    // declaration that SaveSettings writes first. A value that does not parse keeps
                    // the field's value.
                    if (doc.DocumentElement["RECEIVEPERIOD"] != null)
                        m_iReceivePeriod = Config.ParseSetting(doc.DocumentElement["RECEIVEPERIOD"], m_iReceivePeriod, Int32.Parse);
                    else
                        m_iReceivePeriod = 20;

                    // Each element is read on its own, so an old file missing newer elements such
                    // as USEMAILSERVER or POPPORT still loads, and the absent ones keep their
                    // values.
                    if (doc.DocumentElement["TIMEOUT"] != null)
                        m_iTimeOut = Config.ParseSetting(doc.DocumentElement["TIMEOUT"], m_iTimeOut, Int32.Parse);
                    else
                        m_iTimeOut = 1000000;

                    if (doc.DocumentElement["USEPROXY"] != null)
                        m_bUseProxy = Config.ParseSetting(doc.DocumentElement["USEPROXY"], m_bUseProxy, bool.Parse);
                    if (doc.DocumentElement["PROXYPORT"] != null)
                        m_iProxyPort = Config.ParseSetting(doc.DocumentElement["PROXYPORT"], m_iProxyPort, int.Parse);
                    // String values are taken as raw InnerText with no parsing, so an empty
                    // element gives an empty string rather than keeping the old value.
                    if (doc.DocumentElement["PROXYSERVER"] != null)
                        m_sPROXY_Server = doc.DocumentElement["PROXYSERVER"].InnerText;
                    if (doc.DocumentElement["PROXYUSER"] != null)
                        m_sPROXY_User = doc.DocumentElement["PROXYUSER"].InnerText;
                    if (doc.DocumentElement["PROXYPASSWORD"] != null)
                        m_sPROXY_Password = doc.DocumentElement["PROXYPASSWORD"].InnerText;
                    if (doc.DocumentElement["ISBACKUPMESSAGES"] != null)
                        m_bBackUpMessages = Config.ParseSetting(doc.DocumentElement["ISBACKUPMESSAGES"], m_bBackUpMessages, bool.Parse);
                    if (doc.DocumentElement["BACKUPFOLDER"] != null)
                        m_sBackUpFolder = doc.DocumentElement["BACKUPFOLDER"].InnerText;
                    if (doc.DocumentElement["SHOWPOPUP"] != null)
                        m_bShowPopup = Config.ParseSetting(doc.DocumentElement["SHOWPOPUP"], m_bShowPopup, bool.Parse);
                    if (doc.DocumentElement["USELOG"] != null)
                        m_bUseLog = Config.ParseSetting(doc.DocumentElement["USELOG"], m_bUseLog, bool.Parse);
                    if (doc.DocumentElement["USENTLM"] != null)
                        m_bUseNTLM = Config.ParseSetting(doc.DocumentElement["USENTLM"], m_bUseNTLM, bool.Parse);
                    if (doc.DocumentElement["SHOWEDMSG"] != null)
                        m_bShowEdMSG = Config.ParseSetting(doc.DocumentElement["SHOWEDMSG"], m_bShowEdMSG, bool.Parse);
                    if (doc.DocumentElement["USEMAILSERVER"] != null)
                        m_bUseMailServer = Config.ParseSetting(doc.DocumentElement["USEMAILSERVER"], m_bUseMailServer, bool.Parse);
                    if (doc.DocumentElement["SMTPPORT"] != null)
                        m_iSMTPPort = Config.ParseSetting(doc.DocumentElement["SMTPPORT"], m_iSMTPPort, int.Parse);
                    if (doc.DocumentElement["POPPORT"] != null)
                        m_iPOPPort = Config.ParseSetting(doc.DocumentElement["POPPORT"], m_iPOPPort, int.Parse);
                    if (doc.DocumentElement["USEMAILLOG"] != null)
                        m_bUseMAILLog = Config.ParseSetting(doc.DocumentElement["USEMAILLOG"], m_bUseMAILLog, bool.Parse);
                    // The list is cleared before the users are parsed. A user node that fails is
                    // skipped and the users after it are still read.
                    m_alUsers.Clear();
                    // If USERS is absent the list stays empty after the Clear above, so a file
                    // without users removes any users that were in memory.
                    if (doc.DocumentElement["USERS"] != null)
                    {
                        // Each child of USERS is treated as one user regardless of its element
                        // name; SaveSettings writes them as USER.
                        for (int i = 0; i < doc.DocumentElement["USERS"].ChildNodes.Count; i++)
                        {
                            // NAME, PASSW, NOTACTIVE, INPATH, OUTPATH must exist in every child of
                            // USERS, or that user is skipped. OPERATOR, DESCRIPTION
                            // and PARTIPIANTID may be absent and become "".
                            try
                            {
                                // The NullReferenceException comes from indexing a required child
                                // element that is missing. Only that exception is caught here; any
                                // other exception escapes to the outer catch and stops reading the
                                // remaining users.
                                m_alUsers.Add(new edUser(
                                doc.DocumentElement["USERS"].ChildNodes[i]["NAME"].InnerText,
                                doc.DocumentElement["USERS"].ChildNodes[i]["PASSW"].InnerText,
                                Config.ParseSetting(doc.DocumentElement["USERS"].ChildNodes[i]["NOTACTIVE"], false, bool.Parse),
                                doc.DocumentElement["USERS"].ChildNodes[i]["INPATH"].InnerText,
                                doc.DocumentElement["USERS"].ChildNodes[i]["OUTPATH"].InnerText,
                                doc.DocumentElement["USERS"].ChildNodes[i]["OPERATOR"] == null ? "" : doc.DocumentElement["USERS"].ChildNodes[i]["OPERATOR"].InnerText,
                                doc.DocumentElement["USERS"].ChildNodes[i]["DESCRIPTION"] == null ? "" : doc.DocumentElement["USERS"].ChildNodes[i]["DESCRIPTION"].InnerText,
                                doc.DocumentElement["USERS"].ChildNodes[i]["PARTIPIANTID"] == null ? "" : doc.DocumentElement["USERS"].ChildNodes[i]["PARTIPIANTID"].InnerText));
                            }
                            catch (NullReferenceException) { }
                        }
                    }



                }
                catch //необрабатываемое исключение при ошибке чтения файла настроек. Приложение прочитает настройки по дефолту.
                {

                }
			}
		}

		/// <summary>
		/// Rebuilds the whole file from the fields. The element order only needs the declaration
		/// first, because the appends below find the root at Item(1); LoadSettings finds the
		/// elements by name.
		/// </summary>
		public void SaveSettings()
		{
			// A new document is built every time, so elements in the old file that this method
			// does not write are lost on save.
			XmlDocument doc=new XmlDocument();

			//Создаем заголовок XML документа
			XmlNode node=doc.CreateNode(XmlNodeType.XmlDeclaration,"","");
			// Item(0) is this declaration, so Item(1) below is always the SETTINGS root.
			doc.AppendChild(node);

			//Создаем корневой элемент документа
			node=doc.CreateElement("","SETTINGS","");
			doc.AppendChild(node);


			// Integers and bools are written with ToString, giving text such as "60" or "True",
			// which the Int32.Parse and bool.Parse calls in LoadSettings read back.
			XmlNode NodeTmp=doc.CreateElement("","RECEIVEPERIOD","");
			NodeTmp.InnerText=m_iReceivePeriod.ToString();
			doc.ChildNodes.Item(1).AppendChild(NodeTmp);

			NodeTmp=doc.CreateElement("","TIMEOUT","");
			NodeTmp.InnerText=m_iTimeOut.ToString();
			doc.ChildNodes.Item(1).AppendChild(NodeTmp);

			NodeTmp=doc.CreateElement("","USEPROXY","");
			// The (bool) cast on an already bool field changes nothing; ToString gives "True" or
			// "False".
			NodeTmp.InnerText=((bool)m_bUseProxy).ToString();
			doc.ChildNodes.Item(1).AppendChild(NodeTmp); 

			NodeTmp=doc.CreateElement("","PROXYSERVER","");
			NodeTmp.InnerText=m_sPROXY_Server;
			doc.ChildNodes.Item(1).AppendChild(NodeTmp); 

			NodeTmp=doc.CreateElement("","PROXYUSER","");
			NodeTmp.InnerText=m_sPROXY_User;
			doc.ChildNodes.Item(1).AppendChild(NodeTmp); 

			NodeTmp=doc.CreateElement("","PROXYPORT","");
			NodeTmp.InnerText=m_iProxyPort.ToString();
			doc.ChildNodes.Item(1).AppendChild(NodeTmp); 

			NodeTmp=doc.CreateElement("","PROXYPASSWORD","");
			NodeTmp.InnerText=m_sPROXY_Password;
			doc.ChildNodes.Item(1).AppendChild(NodeTmp); 

			NodeTmp=doc.CreateElement("","SHOWPOPUP","");
			NodeTmp.InnerText=((bool)m_bShowPopup).ToString();
			doc.ChildNodes.Item(1).AppendChild(NodeTmp); 

            NodeTmp = doc.CreateElement("", "USELOG", "");
            NodeTmp.InnerText = ((bool)m_bUseLog).ToString();
            doc.ChildNodes.Item(1).AppendChild(NodeTmp); 

            NodeTmp = doc.CreateElement("", "USENTLM", "");
            NodeTmp.InnerText = ((bool)m_bUseNTLM).ToString();
            doc.ChildNodes.Item(1).AppendChild(NodeTmp); 

            NodeTmp = doc.CreateElement("", "SHOWEDMSG", "");
            NodeTmp.InnerText = ((bool)m_bShowEdMSG).ToString();
            doc.ChildNodes.Item(1).AppendChild(NodeTmp); 

			NodeTmp=doc.CreateElement("","ISBACKUPMESSAGES","");
			NodeTmp.InnerText=((bool)m_bBackUpMessages).ToString();
			doc.ChildNodes.Item(1).AppendChild(NodeTmp); 
			
			
			NodeTmp=doc.CreateElement("","BACKUPFOLDER","");
			NodeTmp.InnerText=m_sBackUpFolder;
			doc.ChildNodes.Item(1).AppendChild(NodeTmp); 			

            NodeTmp = doc.CreateElement("", "USEMAILSERVER", "");
            NodeTmp.InnerText = ((bool)m_bUseMailServer).ToString();
            doc.ChildNodes.Item(1).AppendChild(NodeTmp);

            NodeTmp = doc.CreateElement("", "SMTPPORT", "");
            NodeTmp.InnerText = m_iSMTPPort.ToString();
            doc.ChildNodes.Item(1).AppendChild(NodeTmp);

            NodeTmp = doc.CreateElement("", "POPPORT", "");
            NodeTmp.InnerText = m_iPOPPort.ToString();
            doc.ChildNodes.Item(1).AppendChild(NodeTmp);

            NodeTmp = doc.CreateElement("", "USEMAILLOG", "");
            NodeTmp.InnerText = ((bool)m_bUseMAILLog).ToString();
            doc.ChildNodes.Item(1).AppendChild(NodeTmp); 			

			XmlNode userNode=doc.CreateElement("","USERS","");
			
			for (int i=0; i<m_alUsers.Count; i++)
			{
				// One USER element per entry in m_alUsers, in list order, which is the order
				// LoadSettings restores.
				NodeTmp=doc.CreateElement("","USER","");
				
				XmlNode names=doc.CreateElement("","NAME","");
				names.InnerText=((edUser)m_alUsers[i]).userName;
				NodeTmp.AppendChild(names);

				names=doc.CreateElement("","PASSW","");
				names.InnerText=((edUser)m_alUsers[i]).userPassword;
				NodeTmp.AppendChild(names);
				
				// The element is named NOTACTIVE, but it holds isActiveUser. LoadSettings passes
				// what it reads there back as the third edUser constructor argument, so a
				// save-and-load round trip keeps the same value in the same position.
				names=doc.CreateElement("","NOTACTIVE","");
				names.InnerText=((edUser)m_alUsers[i]).isActiveUser.ToString();
				NodeTmp.AppendChild(names);

				names=doc.CreateElement("","INPATH","");
				names.InnerText=((edUser)m_alUsers[i]).inputFolder;
				NodeTmp.AppendChild(names);
				
                
                names=doc.CreateElement("","OUTPATH","");
				names.InnerText=((edUser)m_alUsers[i]).outputPath;
				NodeTmp.AppendChild(names);

				// OPERATOR, PARTIPIANTID and DESCRIPTION are always written, even when empty, so a
				// file saved here never triggers the empty-string fallbacks in LoadSettings.
				names=doc.CreateElement("","OPERATOR","");
				names.InnerText=((edUser)m_alUsers[i]).edOperatorName;
				NodeTmp.AppendChild(names);

				
				names=doc.CreateElement("","PARTIPIANTID","");
				names.InnerText=((edUser)m_alUsers[i]).partipiantId;
				NodeTmp.AppendChild(names);

                names = doc.CreateElement("", "DESCRIPTION", "");
                names.InnerText = ((edUser)m_alUsers[i]).description;
                NodeTmp.AppendChild(names);

				
				userNode.AppendChild(NodeTmp);
			}

			// USERS is appended last, after every scalar setting; LoadSettings looks it up by
			// name, so the position does not matter to it.
			doc.ChildNodes.Item(1).AppendChild(userNode); 	
			
			try 
			{
				
				doc.Save(m_SettingFileName);

			}
            catch 
			{
				// The message tells the user to check access rights on the folder holding
				// settings.xml and warns that the application will close.
				MessageBox.Show("Во время записи настроек программы произошла ошибка. Проверьте права доступа к папке "+Path.GetDirectoryName(m_SettingFileName)+" . Приложение будет закрыто.","Настройка программы",MessageBoxButtons.OK,MessageBoxIcon.Error);
				m_bExitFromApplicationifError=true;
				// Application.Exit only asks the message loops to close and then returns, so the
				// caller of SaveSettings keeps running until control goes back to the loop.
				Application.Exit();
			}
		}
		
		/// <summary>
		/// Fills every dialog control from the current fields. It also clears and refills both
		/// grids, so calling it again does not duplicate rows.
		/// </summary>
		public void SetSetttingsToForm(frmSettings n_iSettings)
		{
            n_iSettings.txtReceivePeriod.Text = m_iReceivePeriod.ToString();
            n_iSettings.txtTimeOut.Text = m_iTimeOut.ToString();
            n_iSettings.chkHavaAProxy.Checked = m_bUseProxy;
            n_iSettings.chkShowPopup.Checked = m_bShowPopup;
            n_iSettings.chUseLog.Checked = m_bUseLog;
            n_iSettings.cbUseNTLM.Checked = m_bUseNTLM;

            n_iSettings.chkIsBackUpMessages.Checked = m_bBackUpMessages;
            n_iSettings.txtBackUpFolder.Text = m_sBackUpFolder;
            // The proxy group is enabled only when the proxy checkbox starts checked.
            n_iSettings.grpProxy.Enabled = m_bUseProxy;
            n_iSettings.chShowEDMSG.Checked = m_bShowEdMSG;
            n_iSettings.txtProxyPort.Text = m_iProxyPort.ToString();
            n_iSettings.txtProxyAddr.Text = m_sPROXY_Server;
            n_iSettings.txtProxyUser.Text = m_sPROXY_User;
            n_iSettings.txtProxyPassw.Text = m_sPROXY_Password;

            n_iSettings.dataGridViewUsers.Rows.Clear();

            for (int i = 0; i < m_alUsers.Count; i++)
            {
                // The values are positional and must match the grid's column order: an image,
                // description, an empty cell, login, password, participant id, the active flag,
                // the input folder, an empty cell, the output path, an empty cell, a server image
                // and the operator name. SetSettingsToClass reads these back by column name.
                n_iSettings.dataGridViewUsers.Rows.Add(n_iSettings.imageList.Images["user"],
                ((edUser)m_alUsers[i]).description,
                "",
                ((edUser)m_alUsers[i]).userName,
                ((edUser)m_alUsers[i]).userPassword,
                ((edUser)m_alUsers[i]).partipiantId,
                ((edUser)m_alUsers[i]).isActiveUser,
                ((edUser)m_alUsers[i]).inputFolder,
                "",
                ((edUser)m_alUsers[i]).outputPath,
                "",
                n_iSettings.imageList.Images["server"],
                ((edUser)m_alUsers[i]).edOperatorName);
            }

            // The operators grid is display only here; SetSettingsToClass does not read it back,
            // and operators are not saved by this class.
            n_iSettings.dataGridViewOperators.Rows.Clear();

            foreach (EdOperator eOper in edOperatorList.operators)
            {
                n_iSettings.dataGridViewOperators.Rows.Add(
                n_iSettings.imageList.Images["server"],
                eOper.name, eOper.currentURL);

            }

		}

		/// <summary>
		/// Trims the text and appends a backslash unless it already ends with one. For example, "
		/// C:\Backup " becomes "C:\Backup\", "C:\Backup\" stays the same, and whitespace-only text
		/// becomes "" with no backslash added.
		/// </summary>
		private string IncludeTrBackslash(string iStr)
		{
			iStr=iStr.Trim();

			if (iStr.Length>0 && (iStr.Substring(iStr.Length-1,1)!="\\"))
				iStr=iStr+"\\";

			return iStr;
		}

		/// <summary>
		/// Copies the dialog back into the fields. int.Parse throws on non-numeric text and nothing
		/// here catches it, so fields assigned before the failing box already hold their new
		/// values.
		/// </summary>
		public void SetSettingsToClass(frmSettings n_iSettings)
		{
			m_iReceivePeriod=int.Parse(n_iSettings.txtReceivePeriod.Text);
			m_iTimeOut=int.Parse(n_iSettings.txtTimeOut.Text);
			
			m_bUseProxy=n_iSettings.chkHavaAProxy.Checked;
			
			m_iProxyPort=int.Parse(n_iSettings.txtProxyPort.Text);
			m_sPROXY_Server=n_iSettings.txtProxyAddr.Text;
			m_sPROXY_User=n_iSettings.txtProxyUser.Text;
			m_sPROXY_Password=n_iSettings.txtProxyPassw.Text;

			m_bShowPopup=n_iSettings.chkShowPopup.Checked;
            m_bUseLog = n_iSettings.chUseLog.Checked;
            m_bUseNTLM = n_iSettings.cbUseNTLM.Checked;
            m_bShowEdMSG = n_iSettings.chShowEDMSG.Checked;

			m_bBackUpMessages=n_iSettings.chkIsBackUpMessages.Checked;
			
			// The folder is normalized to end in a backslash before the existence check, so later
			// code can append file names to it directly.
			m_sBackUpFolder=IncludeTrBackslash(n_iSettings.txtBackUpFolder.Text);

			// The folder is created as soon as the dialog values are applied, not when the
			// settings are saved.
			if ((m_sBackUpFolder.Trim()!="") && (!Directory.Exists(m_sBackUpFolder)))
			{
				Directory.CreateDirectory(m_sBackUpFolder);
			}

            // The user list is replaced wholesale from the grid rows, in row order, which
            // reassigns every nUserID index.
            m_alUsers.Clear();

            for (int i = 0; i < n_iSettings.dataGridViewUsers.Rows.Count; i++)
            {
                // Login, the second text column, the active flag and both folders are read with no
                // null check, so those cells must hold values. Operator, description and
                // participant id fall back to "" when empty. The active cell is unboxed with a
                // (bool) cast, so it must contain a bool.
                m_alUsers.Add(
                                    new edUser(
                                    n_iSettings.dataGridViewUsers["loginColumn", i].Value.ToString(),
                                    n_iSettings.dataGridViewUsers["procidColumn", i].Value.ToString(),
                                    (bool)n_iSettings.dataGridViewUsers["isActiveColumn", i].Value,
                                    IncludeTrBackslash(n_iSettings.dataGridViewUsers["inputFolderColumn", i].Value.ToString()),
                                    IncludeTrBackslash(n_iSettings.dataGridViewUsers["outputFolderColumn", i].Value.ToString()),
                                    n_iSettings.dataGridViewUsers["edOperatorName", i].Value == null ? "" : n_iSettings.dataGridViewUsers["edOperatorName", i].Value.ToString(),

                                    n_iSettings.dataGridViewUsers["description", i].Value == null ? "" : n_iSettings.dataGridViewUsers["description", i].Value.ToString(),
                                    n_iSettings.dataGridViewUsers["partipiantID", i].Value == null ? "" : n_iSettings.dataGridViewUsers["PartipiantID", i].Value.ToString()));
            }

		}

        /// <summary>
        /// nUserID is an index into m_alUsers. A user with no operator, or one missing from
        /// operators.xml, gets the literal text "ED2 server not found" instead of a URL, so callers
        /// receive a string in both cases.
        /// </summary>
        public string GetCurrentED2Server(int nUserID)
        {
            // The operator name is checked before the lookup; an empty name goes straight to the
            // fallback text.
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                // This lookup does not store the operator on the user, unlike the ref overload
                // used by the methods below.
                EdOperator eOper = edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName);
                // The address is currentURL followed by urlPoint, joined with no separator added
                // here.
                if (eOper != null)
                    return eOper.currentURL + eOper.urlPoint;
            }
            return "ED2 server not found";
        }


        /// <summary>
        /// Passing edOperator by ref stores the found operator on the user. The failure count is
        /// then kept on that object between calls. A user with no operator name, or one missing from
        /// operators.xml, is ignored.
        /// </summary>
        public void increaseServerAttemtCount(int nUserID)
        {
            // The operator counter is raised only when the lookup reports success, so a name
            // missing from operators.xml changes nothing.
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                if (edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref ((edUser)m_alUsers[nUserID]).edOperator))
                    ((edUser)m_alUsers[nUserID]).edOperator.errorConnectionCount++;
            }
        }

        public void clearServerAttemtCount(int nUserID)
        {
            // An empty operator name makes this a no-op, the same as in increaseServerAttemtCount.
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                // The lookup result is not checked here; the reset goes through the user's
                // edOperator field as left by the ref call.
                EdOperator eOper = edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref ((edUser)m_alUsers[nUserID]).edOperator);
                ((edUser)m_alUsers[nUserID]).edOperator.errorConnectionCount = 0;
            }
        }

        /// <summary>
        /// Moves the user's stored operator to its next URL through GetNextUrl; users without an
        /// operator name are skipped.
        /// </summary>
        public void ChangeED2Server(int nUserID)
        {
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                // The ref argument sets the user's edOperator field, and that field is used on the
                // next line instead of the local eOper.
                EdOperator eOper = edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref ((edUser)m_alUsers[nUserID]).edOperator);
                ((edUser)m_alUsers[nUserID]).edOperator.GetNextUrl();
            }
            
        }


        /// <summary>
        /// Returns true only when the failure count is strictly greater than maxAttempt and the
        /// operator has more than one URL. For example, with maxAttempt 3 the counts 0 to 3 give
        /// false and the fourth failure, count 4, gives true. An operator with a single URL never
        /// switches.
        /// </summary>
        public bool NeedChangeServer(int nUserID)
        {
            // An empty operator name always gives false, so users without an operator never switch
            // servers.
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                EdOperator eOper = edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref ((edUser)m_alUsers[nUserID]).edOperator);
                if (((edUser)m_alUsers[nUserID]).edOperator.errorConnectionCount > ((edUser)m_alUsers[nUserID]).edOperator.maxAttempt && ((edUser)m_alUsers[nUserID]).edOperator.urlList.Count>1)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

     

	}
}
