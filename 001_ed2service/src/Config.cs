using System;
using System.Linq;
using System.Xml;
using System.Collections;

using System.IO;
using ed2sender;


namespace ed2service
{
    /// <summary>
    /// Process-wide settings holder reached through Instance; the constructor fixes which settings
    /// and operator files are used.
    /// </summary>
    public class Config
    {
        public int receivePeriod = 60;
        public int timeOut = 100000;
        public int m_iSMTPPort = 25;
        public int m_iPOPPort = 110;
        public int currentEdServer;

        public string m_sFromSMS;
        public EdOperatorList edOperatorList;

        //Настройки прокси
        public string m_sED2_ServerTmp;
        public string m_sPROXY_Server;
        public string m_sPROXY_User;
        public string m_sPROXY_Password;
        public string m_sBackUpFolder;
        public string m_OutFolder;
        public string m_InFolder;
        public string m_SettingFileName;

        public bool m_bUseProxy;
        public bool m_bUseTLS;
        public bool m_bShowPopup;
        public bool m_bBackUpMessages;
        public bool m_bUseLog;
        public bool m_bUseNTLM;
        public bool m_bShowEdMSG;
        public bool m_bExitFromApplicationifError;
        public bool m_bUseMailServer;
        public bool m_bUseMAILLog;
        public bool m_bUseZip;

        public int m_iProxyPort;

        public ArrayList serverList = new ArrayList();

        public ArrayList m_alUsers = new ArrayList();

        public Config()
        {
            // Files beside the executable are the defaults; copies found under SETTINGS_PATH
            // replace them.
            m_SettingFileName = Path.Combine(Const.App.EXEPATH, "settings.xml");
            edOperatorList = new EdOperatorList(Path.Combine(Const.App.EXEPATH, "operators.xml"));

            if (File.Exists(Path.Combine(Const.App.SETTINGS_PATH, "settings.xml")))
            {
                m_SettingFileName = Path.Combine(Const.App.SETTINGS_PATH, "settings.xml");
            }

            if (File.Exists(Path.Combine(Const.App.SETTINGS_PATH, "operators.xml")))
            {
                edOperatorList = new EdOperatorList(Path.Combine(Const.App.SETTINGS_PATH, "operators.xml"));
            }
            m_bExitFromApplicationifError = false;
        }

        private static Config instance;

        /// <summary>
        /// Created on first access, so the file paths are chosen at that moment.
        /// </summary>
        public static Config Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Config();
                }
                return instance;
            }
        }

        /// <summary>
        /// Получить текущий адрес сервера ЭД2
        /// </summary>
        public String GetCurrentED2Server(int nUserID)
        {
            // nUserID is an index into m_alUsers, not a user ID; an index out of range throws. A
            // user without an operator gets this literal text instead of a URL.
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                EdOperator op = edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName);
                return op.currentURL + op.urlPoint;
            }

            return "ED2 server not found";
        }

        /// <summary>
        /// Увеличиваем счетчик попыток соединения
        /// </summary>
        public void increaseServerAttemtCount(int nUserID)
        {
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                // The operator is fetched into the user's edOperator by ref before its counter
                // changes, so the count lives on that stored object.
                edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref ((edUser)m_alUsers[nUserID]).edOperator);
                ((edUser)m_alUsers[nUserID]).edOperator.errorConnectionCount++;
            }
        }

        /// <summary>
        /// Очищаем счетчик попыток соединения
        /// </summary>
        public void clearServerAttemtCount(int nUserID)
        {
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref ((edUser)m_alUsers[nUserID]).edOperator);
                ((edUser)m_alUsers[nUserID]).edOperator.errorConnectionCount = 0;
            }
        }

        /// <summary>
        /// Переключаем сервер
        /// </summary>
        public void ChangeED2Server(int nUserID)
        {
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref ((edUser)m_alUsers[nUserID]).edOperator);
                ((edUser)m_alUsers[nUserID]).edOperator.GetNextUrl();
            }
        }

        /// <summary>
        /// Проверяем - надо-ли переключиться на другой сервер
        /// 0- Нет
        /// 1- Да
        /// 2- Ошибка
        /// </summary>
        public int NeedChangeServer(int nUserID)
        {
            try
            {
                if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
                {
                    edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref ((edUser)m_alUsers[nUserID]).edOperator);
                    // Switching needs strictly more failures than maxAttempt and at least two
                    // URLs: with maxAttempt 3 the fourth failure triggers it; a single URL never
                    // switches.
                    if (((edUser)m_alUsers[nUserID]).edOperator.errorConnectionCount > ((edUser)m_alUsers[nUserID]).edOperator.maxAttempt && ((edUser)m_alUsers[nUserID]).edOperator.urlList.Count > 1)
                        return 1;
                    else
                        return 0;
                }
            }
            catch (Exception)
            {
                // Any failure, such as a bad index or an unknown operator name, is reported as 2
                // rather than thrown.
                return 2;
            }
            return 0;
        }

        public void LoadSettings()
        {
            XmlDocument xdoc = new XmlDocument();
            // With no resolver, external resources referenced by the file are not fetched.
            xdoc.XmlResolver = null;
            try
            {
                // A missing or malformed file is ignored; the empty document then leaves every
                // field as it was.
                xdoc.Load(m_SettingFileName);
            }
            catch
            {
            }

            if (xdoc.ChildNodes.Count <= 0)
                return;

            // Item(1) takes the second top-level node as the root, so the file must begin with an
            // XML declaration. One try covers everything: the first value that fails to parse
            // stops all later elements and users from loading.
            try
            {
                // Missing elements give 20 and 1000000, not the field initializers 60 and 100000.
                if (xdoc.ChildNodes.Item(1)["RECEIVEPERIOD"] != null) receivePeriod = int.Parse(xdoc.ChildNodes.Item(1)["RECEIVEPERIOD"].InnerText); else receivePeriod = 20;
                if (xdoc.ChildNodes.Item(1)["TIMEOUT"] != null) timeOut = int.Parse(xdoc.ChildNodes.Item(1)["TIMEOUT"].InnerText); else timeOut = 1000000;

                // Absent elements keep the value already in the field.
                if (xdoc.ChildNodes.Item(1)["USEPROXY"] != null) m_bUseProxy = bool.Parse(xdoc.ChildNodes.Item(1)["USEPROXY"].InnerText);
                if (xdoc.ChildNodes.Item(1)["USETLS"] != null) m_bUseTLS = bool.Parse(xdoc.ChildNodes.Item(1)["USETLS"].InnerText);
                if (xdoc.ChildNodes.Item(1)["PROXYPORT"] != null) m_iProxyPort = int.Parse(xdoc.ChildNodes.Item(1)["PROXYPORT"].InnerText);
                if (xdoc.ChildNodes.Item(1)["PROXYSERVER"] != null) m_sPROXY_Server = xdoc.ChildNodes.Item(1)["PROXYSERVER"].InnerText;
                if (xdoc.ChildNodes.Item(1)["PROXYUSER"] != null) m_sPROXY_User = xdoc.ChildNodes.Item(1)["PROXYUSER"].InnerText;
                if (xdoc.ChildNodes.Item(1)["PROXYPASSWORD"] != null) m_sPROXY_Password = xdoc.ChildNodes.Item(1)["PROXYPASSWORD"].InnerText;
                if (xdoc.ChildNodes.Item(1)["ISBACKUPMESSAGES"] != null) m_bBackUpMessages = bool.Parse(xdoc.ChildNodes.Item(1)["ISBACKUPMESSAGES"].InnerText);
                if (xdoc.ChildNodes.Item(1)["BACKUPFOLDER"] != null) m_sBackUpFolder = xdoc.ChildNodes.Item(1)["BACKUPFOLDER"].InnerText;
                if (xdoc.ChildNodes.Item(1)["SHOWPOPUP"] != null) m_bShowPopup = bool.Parse(xdoc.ChildNodes.Item(1)["SHOWPOPUP"].InnerText);
                if (xdoc.ChildNodes.Item(1)["USELOG"] != null) m_bUseLog = bool.Parse(xdoc.ChildNodes.Item(1)["USELOG"].InnerText);
                if (xdoc.ChildNodes.Item(1)["USENTLM"] != null) m_bUseNTLM = bool.Parse(xdoc.ChildNodes.Item(1)["USENTLM"].InnerText);
                // INFOLDER is stored in m_OutFolder and OUTFOLDER in m_InFolder; readers must use
                // them that way.
                if (xdoc.ChildNodes.Item(1)["INFOLDER"] != null) m_OutFolder = xdoc.ChildNodes.Item(1)["INFOLDER"].InnerText;
                if (xdoc.ChildNodes.Item(1)["OUTFOLDER"] != null) m_InFolder = xdoc.ChildNodes.Item(1)["OUTFOLDER"].InnerText;
                if (xdoc.ChildNodes.Item(1)["USEZIP"] != null) m_bUseZip = bool.Parse(xdoc.ChildNodes.Item(1)["USEZIP"].InnerText);
                if (xdoc.ChildNodes.Item(1)["SHOWEDMSG"] != null) m_bShowEdMSG = bool.Parse(xdoc.ChildNodes.Item(1)["SHOWEDMSG"].InnerText);
                if (xdoc.ChildNodes.Item(1)["USEMAILSERVER"] != null) m_bUseMailServer = bool.Parse(xdoc.ChildNodes.Item(1)["USEMAILSERVER"].InnerText);
                if (xdoc.ChildNodes.Item(1)["SMTPPORT"] != null) m_iSMTPPort = int.Parse(xdoc.ChildNodes.Item(1)["SMTPPORT"].InnerText);
                if (xdoc.ChildNodes.Item(1)["POPPORT"] != null) m_iPOPPort = int.Parse(xdoc.ChildNodes.Item(1)["POPPORT"].InnerText);
                if (xdoc.ChildNodes.Item(1)["USEMAILLOG"] != null) m_bUseMAILLog = bool.Parse(xdoc.ChildNodes.Item(1)["USEMAILLOG"].InnerText);

                // Users are cleared before the reload, so a parse failure midway leaves only the
                // users read so far.
                m_alUsers.Clear();

                if (xdoc.ChildNodes.Item(1)["USERS"] != null)
                    for (int i = 0; i < xdoc.ChildNodes.Item(1)["USERS"].ChildNodes.Count; i++)
                    {
                        // Every child of USERS must be an element with NAME, PASSW, NOTACTIVE,
                        // INPATH and OUTPATH; OPERATOR, DESCRIPTION and PARTIPIANTID default to
                        // empty. NOTACTIVE is stored in isActiveUser unchanged.
                        m_alUsers.Add(new edUser()
                        {
                            userName = xdoc.ChildNodes.Item(1)["USERS"].ChildNodes[i]["NAME"].InnerText,
                            userPassword = xdoc.ChildNodes.Item(1)["USERS"].ChildNodes[i]["PASSW"].InnerText,
                            isActiveUser = bool.Parse(xdoc.ChildNodes.Item(1)["USERS"].ChildNodes[i]["NOTACTIVE"].InnerText),
                            inputFolder = xdoc.ChildNodes.Item(1)["USERS"].ChildNodes[i]["INPATH"].InnerText,
                            outputPath = xdoc.ChildNodes.Item(1)["USERS"].ChildNodes[i]["OUTPATH"].InnerText,
                            edOperatorName = xdoc.ChildNodes.Item(1)["USERS"].ChildNodes[i]["OPERATOR"] == null ? "" : xdoc.ChildNodes.Item(1)["USERS"].ChildNodes[i]["OPERATOR"].InnerText,
                            description = xdoc.ChildNodes.Item(1)["USERS"].ChildNodes[i]["DESCRIPTION"] == null ? "" : xdoc.ChildNodes.Item(1)["USERS"].ChildNodes[i]["DESCRIPTION"].InnerText,
                            partipiantId = xdoc.ChildNodes.Item(1)["USERS"].ChildNodes[i]["PARTIPIANTID"] == null ? "" : xdoc.ChildNodes.Item(1)["USERS"].ChildNodes[i]["PARTIPIANTID"].InnerText
                        });
                    }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Получить наименование устаревшего оператора по идентификатору 
        /// </summary>
        /// <param name="operID">Идентификатор</param>
        /// <returns>Наименование</returns>
        public string GetOperatorName(string operID)
        {
            // Unknown identifiers give an empty string.
            switch (operID)
            {
                case "5": return "ИНФОТЕХ";
                case "1": return "ИНФОДЕК";
                case "2": return "НТССОФТ";
                case "6": return "МСИС";
                case "77": return "СКС ЭЛЕКТРОНБРОКЕР";
                default: return "";
            }
        }


        private string IncludeTrBackslash(String iStr)
        {
            iStr = iStr.Trim();

            if (iStr.Length > 0 && iStr.Substring(iStr.Length - 1, 1) != "\\")
            {
                iStr = iStr + "\\";
            }

            return iStr;
        }
    }
}
