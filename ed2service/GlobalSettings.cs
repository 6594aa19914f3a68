#region Using directives

using System;
using System.IO;
using System.Xml;
#endregion

namespace ed2service
{
    public class GlobalSettings
    {
        /* SETTINGS FIELDS */
        public int m_sED2_Server_Current; //Current Url index
        public System.Collections.ArrayList m_sED2_ServerList = new System.Collections.ArrayList(); //Urls list
        public string m_sFromSMS; //Email, where messages from sms: will go
        public string m_sED2_ServerTmp;
        public string m_sPROXY_Server; //Proxy server
        public string m_sPROXY_User; //Proxy user
        public string m_sPROXY_Password; //Proxy password
        public string m_sBackUpFolder; //folder for backup, if it is not empty
        public string m_SettingFileName; //filename of settings
        public int m_iReceivePeriod = 60; //Period of querys
        public int m_iTimeOut = 100000; //Timeout of query
        public int m_iProxyPort; //Proxy port
        public bool m_bUseProxy; //Use Proxy of no
        public bool m_bShowPopup; //Show popup error message
        public bool m_bBackUpMessages; //Back up message
        public bool m_bUseLog; //Use log
        public bool m_bUseNTLM; //Use NTLM on Proxy
        public bool m_bShowEdMSG; //Show edMSG.txt message        
        public bool m_bExitFromApplicationifError; //if true then service stop query of messages       

        public EdOperatorList edOperatorList;

        public bool m_bUseMailServer; // Use MailServer
        public bool m_bUseMAILLog; // Use MAILLog

        public int m_iSMTPPort = 25; // Port SMTP Server
        public int m_iPOPPort = 110; // Port POP Server

        public System.Collections.ArrayList m_alUsers = new System.Collections.ArrayList();
        
        public String GetCurrentED2Server(int nUserID)
        {
            // nUserID is an index into m_alUsers and must be in range, or ArrayList throws. An
            // empty operator name means the user has no server.
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                EdOperator edOp = edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName);

                // An operator name not found in operators.xml gets the text below.
                if (edOp != null) return edOp.currentURL + edOp.urlPoint;
            }
            return "ED2 server not found";
        }

        //Increase error attempt count of ED2 server
        public void increaseServerAttemtCount(int nUserID)
        {
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                // The ref argument refreshes the user's edOperator from the list before the count
                // is touched. The counter therefore lives on whatever object that call leaves in
                // the user. An operator missing from operators.xml has no counter to change.
                if (edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref (((edUser)m_alUsers[nUserID]).edOperator)))
                    ((edUser)m_alUsers[nUserID]).edOperator.errorConnectionCount++;
            }
        }

        //Clear error attempt count of ED2 server
        public void clearServerAttemtCount(int nUserID)
        {
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref (((edUser)m_alUsers[nUserID]).edOperator));
                ((edUser)m_alUsers[nUserID]).edOperator.errorConnectionCount = 0;
            }
        }

        //Change url of ED2 server
        public void ChangeED2Server(int nUserID)
        {
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref (((edUser)m_alUsers[nUserID]).edOperator));
                ((edUser)m_alUsers[nUserID]).edOperator.GetNextUrl();
            }
        }

        //Need Change URL of ED2 server?
        public bool NeedChangeServer(int nUserID)
        {
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref (((edUser)m_alUsers[nUserID]).edOperator));
                // A switch is needed only after the count exceeds maxAttempt, not when it equals
                // it. With maxAttempt 3, the fourth failure triggers it. A single-URL operator
                // never switches.
                if ((((edUser)m_alUsers[nUserID]).edOperator.errorConnectionCount > ((edUser)m_alUsers[nUserID]).edOperator.maxAttempt) && ((edUser)m_alUsers[nUserID]).edOperator.urlList.Count>1)
                    return true;
                else return false;
            }
            else return false;
        }
        public GlobalSettings(string n_StartPath)
        {
            // Both files are resolved against the start path. The operator list is built here,
            // while settings.xml is read only by LoadSettings.
            edOperatorList = new EdOperatorList(Path.Combine(n_StartPath,"operators.xml"));
            m_SettingFileName = Path.Combine(n_StartPath,"settings.xml");
            m_bExitFromApplicationifError = false;
        }

        //Load settins from n_Settingfilename file
        public void LoadSettings()
        {
            XmlDocument docSettings = new XmlDocument();
            // A null resolver stops the settings file from pulling in external DTDs or entities.
            docSettings.XmlResolver = null;
            // A missing or malformed file is swallowed. The document stays empty and the field
            // defaults remain in force.
            try
            {
                docSettings.Load(m_SettingFileName);
            }
            catch
            {
            }
            // The root element is read whether or not the file starts with an XML declaration.
            if (docSettings.ChildNodes.Count > 0)
            {
                // A value that fails to parse is logged and keeps the field's value; a user that
                // cannot be read is logged and skipped. The later settings and users still load.
                try
                {
                    // A missing RECEIVEPERIOD gives 20, not the field initializer 60. A file that
                    // loads but lacks this element changes the period.
                    if (docSettings.DocumentElement["RECEIVEPERIOD"] != null) m_iReceivePeriod = Config.ParseSetting(docSettings.DocumentElement["RECEIVEPERIOD"], m_iReceivePeriod, Int32.Parse); 
                    else m_iReceivePeriod = 20;

                    // A missing TIMEOUT gives 1000000, ten times the field initializer 100000.
                    if (docSettings.DocumentElement["TIMEOUT"] != null) m_iTimeOut = Config.ParseSetting(docSettings.DocumentElement["TIMEOUT"], m_iTimeOut, Int32.Parse); 
                    else m_iTimeOut = 1000000;

                    // Settings without an else branch keep their current value when the element is
                    // absent, so calling this again does not reset them.
                    if (docSettings.DocumentElement["USEPROXY"] != null) m_bUseProxy = Config.ParseSetting(docSettings.DocumentElement["USEPROXY"], m_bUseProxy, Boolean.Parse);
                    if (docSettings.DocumentElement["PROXYPORT"] != null) m_iProxyPort = Config.ParseSetting(docSettings.DocumentElement["PROXYPORT"], m_iProxyPort, Int32.Parse);
                    if (docSettings.DocumentElement["PROXYSERVER"] != null) m_sPROXY_Server = docSettings.DocumentElement["PROXYSERVER"].InnerText;
                    if (docSettings.DocumentElement["PROXYUSER"] != null) m_sPROXY_User = docSettings.DocumentElement["PROXYUSER"].InnerText;
                    if (docSettings.DocumentElement["PROXYPASSWORD"] != null) m_sPROXY_Password = docSettings.DocumentElement["PROXYPASSWORD"].InnerText;
                    if (docSettings.DocumentElement["ISBACKUPMESSAGES"] != null) m_bBackUpMessages = Config.ParseSetting(docSettings.DocumentElement["ISBACKUPMESSAGES"], m_bBackUpMessages, Boolean.Parse);
                    if (docSettings.DocumentElement["BACKUPFOLDER"] != null) m_sBackUpFolder = docSettings.DocumentElement["BACKUPFOLDER"].InnerText;
                    if (docSettings.DocumentElement["SHOWPOPUP"] != null) m_bShowPopup = Config.ParseSetting(docSettings.DocumentElement["SHOWPOPUP"], m_bShowPopup, Boolean.Parse);
                    if (docSettings.DocumentElement["USELOG"] != null) m_bUseLog = Config.ParseSetting(docSettings.DocumentElement["USELOG"], m_bUseLog, Boolean.Parse);
                    if (docSettings.DocumentElement["USENTLM"] != null) m_bUseNTLM = Config.ParseSetting(docSettings.DocumentElement["USENTLM"], m_bUseNTLM, Boolean.Parse);
                    if (docSettings.DocumentElement["SHOWEDMSG"] != null) m_bShowEdMSG = Config.ParseSetting(docSettings.DocumentElement["SHOWEDMSG"], m_bShowEdMSG, Boolean.Parse);
                    if (docSettings.DocumentElement["USEMAILSERVER"] != null) m_bUseMailServer = Config.ParseSetting(docSettings.DocumentElement["USEMAILSERVER"], m_bUseMailServer, Boolean.Parse);
                    if (docSettings.DocumentElement["SMTPPORT"] != null) m_iSMTPPort = Config.ParseSetting(docSettings.DocumentElement["SMTPPORT"], m_iSMTPPort, Int32.Parse);
                    if (docSettings.DocumentElement["POPPORT"] != null) m_iPOPPort = Config.ParseSetting(docSettings.DocumentElement["POPPORT"], m_iPOPPort, Int32.Parse);
                    if (docSettings.DocumentElement["USEMAILLOG"] != null) m_bUseMAILLog = Config.ParseSetting(docSettings.DocumentElement["USEMAILLOG"], m_bUseMAILLog, Boolean.Parse);

                    // Users are cleared before they are read.
                    m_alUsers.Clear();
                    if (docSettings.DocumentElement["USERS"] != null)
                    {
                        for (int i = 0; i < docSettings.DocumentElement["USERS"].ChildNodes.Count; i++)
                        {
                            // NAME, PASSW, NOTACTIVE, INPATH and OUTPATH are required. If one is
                            // absent, InnerText on null throws and this user is logged and skipped.
                            // OPERATOR, DESCRIPTION and PARTIPIANTID default to "".
                            try
                            {
                                m_alUsers.Add(
                                    new edUser(
                                        docSettings.DocumentElement["USERS"].ChildNodes[i]["NAME"].InnerText,
                                        docSettings.DocumentElement["USERS"].ChildNodes[i]["PASSW"].InnerText,
                                        Config.ParseSetting(docSettings.DocumentElement["USERS"].ChildNodes[i]["NOTACTIVE"], false, Boolean.Parse),
                                        docSettings.DocumentElement["USERS"].ChildNodes[i]["INPATH"].InnerText,
                                        docSettings.DocumentElement["USERS"].ChildNodes[i]["OUTPATH"].InnerText,
                                        ((docSettings.DocumentElement["USERS"].ChildNodes[i]["OPERATOR"] == null) ? "" : docSettings.DocumentElement["USERS"].ChildNodes[i]["OPERATOR"].InnerText),
                                        ((docSettings.DocumentElement["USERS"].ChildNodes[i]["DESCRIPTION"] == null) ? "" : docSettings.DocumentElement["USERS"].ChildNodes[i]["DESCRIPTION"].InnerText),
                                        ((docSettings.DocumentElement["USERS"].ChildNodes[i]["PARTIPIANTID"] == null) ? "" : docSettings.DocumentElement["USERS"].ChildNodes[i]["PARTIPIANTID"].InnerText)
                                        )
                                    );
                            }
                            catch (Exception ex)
                            {
                                "Пользователь {0} из настроек не загружен: {1}".Log(i + 1, ex.Message);
                            }
                        }
                    }

                }
                catch {/* If error then may be txt format ..But only one user ..So txt format is not supported for Service*/}
            }
        }

        //Include \ at end of string iStr if needed
        String IncludeTrBackslash(String iStr)
        {
            iStr = iStr.Trim();
            // An empty or all-blank string stays empty rather than becoming a lone backslash. For
            // example, " C:\in " becomes "C:\in\".
            if ((iStr.Length > 0) && (iStr.Substring(iStr.Length - 1, 1) != @"\")) { iStr = iStr + @"\"; }
            return iStr;
        }
    }

}
