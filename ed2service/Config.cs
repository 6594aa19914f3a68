/*
 * Holds the service's settings and its user list in one shared object that is created on first
 * access. The constructor only chooses where settings.xml and operators.xml come from and reads
 * the operator list. LoadSettings must be called to fill the fields and users from the settings
 * file. Each per-user server method takes an index into m_alUsers and looks up that user's
 * operator by name. It then works on the operator object stored in the user, so the error counter,
 * the decision to switch and the URL change all act on the same object.
 */
using System;
using System.Linq;
using System.Xml;
using System.Collections;

using System.IO;
using ed2sender;


namespace ed2service
{
    public class Config
    {
        /// <summary>
        /// These initial values last only until LoadSettings reads a file. It then replaces both
        /// fields even when their elements are absent.
        /// </summary>
        public int receivePeriod = 60;
        public int timeOut = 100000;
        /// <summary>
        /// The mail ports stay at 25 and 110 unless SMTPPORT or POPPORT is present and parses as an
        /// int.
        /// </summary>
        public int m_iSMTPPort = 25;
        public int m_iPOPPort = 110;
        public int currentEdServer;

        public string m_sFromSMS;
        public EdOperatorList edOperatorList;

        //Настройки прокси
        public string m_sED2_ServerTmp;
        /// <summary>
        /// The proxy strings, folders and m_iProxyPort stay null or zero until LoadSettings finds
        /// their elements.
        /// </summary>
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

        /// <summary>
        /// Holds edUser objects that every server method casts back, so anything else added here
        /// makes those casts throw. The position of a user in this list is the nUserID those
        /// methods take.
        /// </summary>
        public ArrayList m_alUsers = new ArrayList();

        public Config()
        {
            // The executable's folder is the default for both files. A copy in SETTINGS_PATH wins
            // when it exists. In that case the operator list is built a second time from that
            // copy, replacing the first one.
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
            // LoadSettings reads no element for this flag, so loading never changes it.
            m_bExitFromApplicationifError = false;
        }

        private static Config instance;

        /// <summary>
        /// Lazy creation: the first read builds the Config, and every later read returns that same
        /// object.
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
            // user without an operator, or with one missing from operators.xml, gets this literal
            // text instead of a URL.
            if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
            {
                EdOperator op = edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName);
                if (op != null) return op.currentURL + op.urlPoint;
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
                // An operator missing from operators.xml has no counter to change.
                if (edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref ((edUser)m_alUsers[nUserID]).edOperator))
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
                // Resets the counter on the same stored operator object that
                // increaseServerAttemtCount raises and NeedChangeServer compares with maxAttempt.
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
                // Refreshes the user's stored operator through the same by-ref lookup as the
                // counters, then calls GetNextUrl on that object.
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
            // Any exception in the check, such as an index past the end of m_alUsers, returns 2
            // instead of propagating. A user with no operator name returns 0.
            try
            {
                if (((edUser)m_alUsers[nUserID]).edOperatorName != "")
                {
                    edOperatorList.GetOperatorByName(((edUser)m_alUsers[nUserID]).edOperatorName, ref ((edUser)m_alUsers[nUserID]).edOperator);
                    // A switch is due only when the errors strictly exceed maxAttempt and there is
                    // more than one URL. With maxAttempt 3 and two URLs, a count of 4 gives 1 and
                    // a count of 3 gives 0. With a single URL this branch always gives 0.
                    if (((edUser)m_alUsers[nUserID]).edOperator.errorConnectionCount > ((edUser)m_alUsers[nUserID]).edOperator.maxAttempt && ((edUser)m_alUsers[nUserID]).edOperator.urlList.Count > 1)
                        return 1;
                    else
                        return 0;
                }
            }
            catch (Exception)
            {
                return 2;
            }
            return 0;
        }

        public void LoadSettings()
        {
            XmlDocument xdoc = new XmlDocument();
            // With no resolver, the loader does not fetch external resources such as DTDs or
            // entities that the file refers to.
            xdoc.XmlResolver = null;
            try
            {
                // A missing or unreadable file is ignored here. When that leaves the document
                // empty, the check below returns with every field and the user list unchanged.
                xdoc.Load(m_SettingFileName);
            }
            catch
            {
            }

            if (xdoc.ChildNodes.Count <= 0)
                return;

            // A value that fails to parse is logged and leaves its field as it was; a user that
            // cannot be read is logged and skipped, and the later settings and users still load.
            try
            {
                // An absent RECEIVEPERIOD or TIMEOUT sets 20 or 1000000, not the initial 60 and
                // 100000. Every other setting keeps its current value when its element is absent.
                if (xdoc.DocumentElement["RECEIVEPERIOD"] != null) receivePeriod = ParseSetting(xdoc.DocumentElement["RECEIVEPERIOD"], receivePeriod, int.Parse); else receivePeriod = 20;
                if (xdoc.DocumentElement["TIMEOUT"] != null) timeOut = ParseSetting(xdoc.DocumentElement["TIMEOUT"], timeOut, int.Parse); else timeOut = 1000000;

                if (xdoc.DocumentElement["USEPROXY"] != null) m_bUseProxy = ParseSetting(xdoc.DocumentElement["USEPROXY"], m_bUseProxy, bool.Parse);
                if (xdoc.DocumentElement["USETLS"] != null) m_bUseTLS = ParseSetting(xdoc.DocumentElement["USETLS"], m_bUseTLS, bool.Parse);
                if (xdoc.DocumentElement["PROXYPORT"] != null) m_iProxyPort = ParseSetting(xdoc.DocumentElement["PROXYPORT"], m_iProxyPort, int.Parse);
                // Strings are stored as the element's InnerText without trimming, and folder paths
                // get no trailing backslash here.
                if (xdoc.DocumentElement["PROXYSERVER"] != null) m_sPROXY_Server = xdoc.DocumentElement["PROXYSERVER"].InnerText;
                if (xdoc.DocumentElement["PROXYUSER"] != null) m_sPROXY_User = xdoc.DocumentElement["PROXYUSER"].InnerText;
                if (xdoc.DocumentElement["PROXYPASSWORD"] != null) m_sPROXY_Password = xdoc.DocumentElement["PROXYPASSWORD"].InnerText;
                if (xdoc.DocumentElement["ISBACKUPMESSAGES"] != null) m_bBackUpMessages = ParseSetting(xdoc.DocumentElement["ISBACKUPMESSAGES"], m_bBackUpMessages, bool.Parse);
                if (xdoc.DocumentElement["BACKUPFOLDER"] != null) m_sBackUpFolder = xdoc.DocumentElement["BACKUPFOLDER"].InnerText;
                if (xdoc.DocumentElement["SHOWPOPUP"] != null) m_bShowPopup = ParseSetting(xdoc.DocumentElement["SHOWPOPUP"], m_bShowPopup, bool.Parse);
                if (xdoc.DocumentElement["USELOG"] != null) m_bUseLog = ParseSetting(xdoc.DocumentElement["USELOG"], m_bUseLog, bool.Parse);
                if (xdoc.DocumentElement["USENTLM"] != null) m_bUseNTLM = ParseSetting(xdoc.DocumentElement["USENTLM"], m_bUseNTLM, bool.Parse);
                if (xdoc.DocumentElement["INFOLDER"] != null) m_InFolder = xdoc.DocumentElement["INFOLDER"].InnerText;
                if (xdoc.DocumentElement["OUTFOLDER"] != null) m_OutFolder = xdoc.DocumentElement["OUTFOLDER"].InnerText;
                if (xdoc.DocumentElement["USEZIP"] != null) m_bUseZip = ParseSetting(xdoc.DocumentElement["USEZIP"], m_bUseZip, bool.Parse);
                if (xdoc.DocumentElement["SHOWEDMSG"] != null) m_bShowEdMSG = ParseSetting(xdoc.DocumentElement["SHOWEDMSG"], m_bShowEdMSG, bool.Parse);
                if (xdoc.DocumentElement["USEMAILSERVER"] != null) m_bUseMailServer = ParseSetting(xdoc.DocumentElement["USEMAILSERVER"], m_bUseMailServer, bool.Parse);
                if (xdoc.DocumentElement["SMTPPORT"] != null) m_iSMTPPort = ParseSetting(xdoc.DocumentElement["SMTPPORT"], m_iSMTPPort, int.Parse);
                if (xdoc.DocumentElement["POPPORT"] != null) m_iPOPPort = ParseSetting(xdoc.DocumentElement["POPPORT"], m_iPOPPort, int.Parse);
                if (xdoc.DocumentElement["USEMAILLOG"] != null) m_bUseMAILLog = ParseSetting(xdoc.DocumentElement["USEMAILLOG"], m_bUseMAILLog, bool.Parse);

                // Users are cleared before the reload.
                m_alUsers.Clear();

                // Without a USERS element the list stays empty after the clear above.
                if (xdoc.DocumentElement["USERS"] != null)
                    for (int i = 0; i < xdoc.DocumentElement["USERS"].ChildNodes.Count; i++)
                    {
                        // Every child of USERS must be an element with NAME, PASSW, NOTACTIVE,
                        // INPATH and OUTPATH; OPERATOR, DESCRIPTION and PARTIPIANTID default to
                        // empty; a child without them is logged and skipped. NOTACTIVE is stored in
                        // isActiveUser unchanged.
                        try
                        {
                            // A skipped user is logged by its 1-based position among all USERS
                            // children, so comments and other non-element children count too. The
                            // edOperator field is not set here; the server methods fill it by
                            // reference.
                            m_alUsers.Add(new edUser()
                            {
                                userName = xdoc.DocumentElement["USERS"].ChildNodes[i]["NAME"].InnerText,
                                userPassword = xdoc.DocumentElement["USERS"].ChildNodes[i]["PASSW"].InnerText,
                                isActiveUser = ParseSetting(xdoc.DocumentElement["USERS"].ChildNodes[i]["NOTACTIVE"], false, bool.Parse),
                                inputFolder = xdoc.DocumentElement["USERS"].ChildNodes[i]["INPATH"].InnerText,
                                outputPath = xdoc.DocumentElement["USERS"].ChildNodes[i]["OUTPATH"].InnerText,
                                edOperatorName = xdoc.DocumentElement["USERS"].ChildNodes[i]["OPERATOR"] == null ? "" : xdoc.DocumentElement["USERS"].ChildNodes[i]["OPERATOR"].InnerText,
                                description = xdoc.DocumentElement["USERS"].ChildNodes[i]["DESCRIPTION"] == null ? "" : xdoc.DocumentElement["USERS"].ChildNodes[i]["DESCRIPTION"].InnerText,
                                partipiantId = xdoc.DocumentElement["USERS"].ChildNodes[i]["PARTIPIANTID"] == null ? "" : xdoc.DocumentElement["USERS"].ChildNodes[i]["PARTIPIANTID"].InnerText
                            });
                        }
                        catch (Exception ex)
                        {
                            "Пользователь {0} из настроек не загружен: {1}".Log(i + 1, ex.Message);
                        }
                    }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Разбор значения настройки: при неверном значении поле сохраняет прежнее, ошибка пишется в лог
        /// </summary>
        internal static T ParseSetting<T>(XmlNode node, T current, Func<string, T> parse)
        {
            // Only FormatException and OverflowException are caught. For example, "abc" or
            // "99999999999" for an int returns current. A null node throws NullReferenceException
            // before parse runs, and that reaches the caller, which is how a user without
            // NOTACTIVE ends up skipped.
            try
            {
                // bool.Parse accepts "true" or "false" in any letter case, with surrounding
                // spaces, but not "1" or "0".
                return parse(node.InnerText);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                "Неверное значение настройки {0}: {1}".Log(node.Name, node.InnerText);
                return current;
            }
        }

        /// <summary>
        /// Получить наименование устаревшего оператора по идентификатору 
        /// </summary>
        /// <param name="operID">Идентификатор</param>
        /// <returns>Наименование</returns>
        public string GetOperatorName(string operID)
        {
            // Maps a fixed set of legacy ID strings to operator names. Any other ID, including
            // null, gives an empty string.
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


        /// <summary>
        /// Trims the text and appends one backslash unless it is empty or already ends with one.
        /// For example, " C:\in " becomes "C:\in\", and "" stays "". A null argument throws.
        /// </summary>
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
