/*
 * Runs a timer-driven exchange with an ED2 server over HTTP for each active user in the
 * configuration. Outgoing XML files are posted to send.php, after any ZIP archives in the output
 * folder are unpacked. list.php returns the names of waiting messages, each is fetched with
 * get.php into the user's input folder, and then each is acknowledged with rm.php. A timer tick
 * starts MainProcedure on a worker thread only when the previous run has finished, and that thread
 * sets currentUser before calling ReadOutAndSend, CheckList and GetDocsAndWriteIn in that order.
 * Those methods share currentUser, the session id parsed from Set-Cookie headers, and
 * downloadFileList, which CheckList fills and GetDocsAndWriteIn empties.
 */
namespace ed2service
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Timers;
    using System.Net;
    using System.Xml;
    using ICSharpCode.SharpZipLib.Zip;
    using ICSharpCode.SharpZipLib.GZip;
    using System.Threading;
    using ed2sender;

    /// <summary>
    /// One instance serves every configured user in turn: fields such as currentUser, phpSessID and
    /// downloadFileList hold the state of whichever user MainProcedure is processing, so users are
    /// handled one after another.
    /// </summary>
    public class ed2service
    {
        /// <summary>
        /// Index into Config.Instance.m_alUsers of the user being processed; every header, folder
        /// and server lookup below reads it, so it must be set before ReadOutAndSend, CheckList and
        /// the download methods run, as MainProcedure does.
        /// </summary>
        public int currentUser;
        /// <summary>
        /// Running totals of files successfully sent and downloaded; they are only incremented in
        /// this class.
        /// </summary>
        public int sendCnt;
        public int loadCnt;
        
        /// <summary>
        /// Incremented for every ZIP entry read, across all archives and passes, and prefixed to
        /// extracted file names together with the current ticks, so entries with equal names from
        /// different archives get distinct paths.
        /// </summary>
        private int zipFileCnt = 0;

        public bool m_bAccumSendLoadInfo;
        
        private bool m_bShowNotifyWindow;
        /// <summary>
        /// Worker thread running MainProcedure; Timer_Tick checks it so a new pass starts only
        /// after the previous one has finished.
        /// </summary>
        private Thread mainThread;

        /// <summary>
        /// Session id parsed from the last Set-Cookie header of an OK response; while it is empty
        /// no PHPSESSID cookie is attached to list, get and rm requests, and send requests never
        /// attach it.
        /// </summary>
        private string phpSessID = "";
        /// <summary>
        /// Exception message from the last failed GetResponse in SendFile, cleared at the start of
        /// each SendFile call; ReadOutAndSend checks it for the duplicate-envelope rejection.
        /// </summary>
        private string senderError = "";
        /// <summary>
        /// Message names collected by CheckList and consumed, then cleared, by GetDocsAndWriteIn.
        /// </summary>
        private ArrayList downloadFileList = new ArrayList();
        /// <summary>
        /// Raises Timer_Tick every receivePeriod seconds once StartObserv enables it; if
        /// receivePeriod is not positive the interval is left unset and StartObserv never enables
        /// it.
        /// </summary>
        public System.Timers.Timer timer = new System.Timers.Timer();
        public string sendInfo = "";
        private XmlDocument xdoc = new XmlDocument();

        public ed2service()
        {
            timer.Elapsed += new ElapsedEventHandler(Timer_Tick);
            // A positive receivePeriod is raised to at least 10 seconds and converted to
            // milliseconds: 3 becomes 10 and gives an interval of 10000, while 60 gives 60000. The
            // raised value is also written back into the configuration.
            if (Config.Instance.receivePeriod > 0)
            {
                if (Config.Instance.receivePeriod < 10)
                {
                    Config.Instance.receivePeriod = 10;
                }
                timer.Interval = Config.Instance.receivePeriod * 1000;
            }
        }

        /// <summary>
        /// Enables polling only under the same positive-period condition the constructor used to
        /// set the interval; the first tick comes one interval after enabling.
        /// </summary>
        public void StartObserv()
        {
            if (Config.Instance.receivePeriod > 0)
            {
                timer.Enabled = true;
            }
        }

        public void StopObserv()
        {
            timer.Enabled = false;
        }

        /// <summary>
        /// Applies the method, keep-alive, optional proxy and the current user's login headers to a
        /// request the caller has already created. It must run before the body is written or the
        /// response is requested, because HttpWebRequest headers cannot change after that.
        /// </summary>
        private void InitHTTP(ref HttpWebRequest req, string method, bool useZip = false)
        {
            req.Method = method;
            req.KeepAlive = true;
            if (Config.Instance.m_bUseProxy)
            {
                req.Proxy = new WebProxy(Config.Instance.m_sPROXY_Server, Config.Instance.m_iProxyPort);
                // Proxy credentials are set only when a proxy user name is configured; with NTLM
                // enabled, the process's default credentials replace the configured user and
                // password.
                if (Config.Instance.m_sPROXY_User != "")
                {
                    if (Config.Instance.m_bUseNTLM)
                    {
                        req.Proxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                    else
                    {
                        req.Proxy.Credentials = new NetworkCredential(Config.Instance.m_sPROXY_User, Config.Instance.m_sPROXY_Password);
                    }
                }
            }

            // A failure while adding headers is only logged, and the request still goes out
            // without whichever headers came after the failing one.
            try
            {
                req.Headers.Add("ED-Login:" + ((edUser)Config.Instance.m_alUsers[currentUser]).userName);
                req.Headers.Add("ED-Pass:" + ((edUser)Config.Instance.m_alUsers[currentUser]).userPassword);
                // With compression on, LoadFileToRequest writes gzip data as the body, and this
                // header and user agent tell the server so; the flag passed here and the one
                // passed to LoadFileToRequest must agree.
                if (useZip)
                {
                    req.Headers.Add("Content-Encoding: gzip");
                    req.UserAgent = "xmlsign2+gzip";
                }
            }
            catch (Exception ex)
            {
                // Unknown occured
                "Ошибка при формировании запроса по логину [{0}]. Проверьте логин и пароль. Информация об ошибке: {1}".Log(((edUser)Config.Instance.m_alUsers[currentUser]).userName, ex.Message);
            }
        }

        #region Отправка сообщений
        // Отправка сообщений
        public bool ReadOutAndSend()
        {
            "Старт отправки".Log();
            // Returns false only when the output folder is missing. Per-file failures are logged
            // and the file stays in place for the next pass, so the true returned at the end does
            // not mean every file was sent.
            if (!Directory.Exists(((edUser)Config.Instance.m_alUsers[currentUser]).outputPath))
            {
                "Нет доступа к директории: {0}".Log(((edUser)Config.Instance.m_alUsers[currentUser]).outputPath);
                return false;
            }

            // Распаковываем zip-файлы
            UnZipSendingFiles();

            // Отправка файлов
            DirectoryInfo di = new DirectoryInfo(((edUser)Config.Instance.m_alUsers[currentUser]).outputPath);
            // The folder is listed after unpacking, so XML extracted from archives is sent in this
            // same pass.
            FileInfo[] rgFiles = di.GetFiles("*.XML");

            "В каталоге отправки найдено файлов: {0}".Log(rgFiles.Length.ToString());


            string files = "";
            int nsuccessfullSend = 0;

            foreach (FileInfo fi in rgFiles)
            {
                "Старт отправки файла: {0}".Log(fi.Name);
                // When the user has a non-empty partipiantId, a file is sent only if the first
                // element named ParticipantID in any namespace has exactly that text. A file that
                // fails to parse yields an empty string, so it is skipped and left in place rather
                // than deleted.
                if (((edUser)Config.Instance.m_alUsers[currentUser]).partipiantId != null &&
                    ((edUser)Config.Instance.m_alUsers[currentUser]).partipiantId != "" &&
                    ((edUser)Config.Instance.m_alUsers[currentUser]).partipiantId != GetNode("ParticipantID", fi.FullName))
                {
                    "Пропущено по ParticipantID".Log();
                    continue;
                }
                // Success means send.php answered with the status description OK.
                if (SendFile(fi.FullName))
                {
                    // Отправка файла прошла успешно
                    sendCnt++;
                    nsuccessfullSend++;
                    // Names are added only while the text is under 70 characters: with
                    // 30-character names plus CRLF, lengths go 0, 32, 64, 96, so three names fit
                    // and the fourth and later are dropped.
                    if (files.Length < 70)
                        files += fi.Name + "\r\n";

                    "Файл {0} успешно отправлен.".Log(fi.Name);
                    // The outgoing backup path is m_sBackUpFolder + userName + \yyyy-MM-dd\OUT\
                    // built by plain concatenation, so m_sBackUpFolder and outputPath need their
                    // own trailing separators. An existing backup of the same name is kept, not
                    // overwritten.
                    if (Config.Instance.m_bBackUpMessages)
                    {
                        string path = ((edUser)Config.Instance.m_alUsers[currentUser]).userName;
                        if (!Directory.Exists(Config.Instance.m_sBackUpFolder + path))
                        {
                            Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + path);
                        }
                        path += "\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\OUT\\";
                        if (!Directory.Exists(Config.Instance.m_sBackUpFolder + path))
                        {
                            Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + path);
                        }
                        if (!File.Exists(Config.Instance.m_sBackUpFolder + path + fi.Name))
                        {
                            File.Copy(((edUser)Config.Instance.m_alUsers[currentUser]).outputPath + fi.Name, Config.Instance.m_sBackUpFolder + path + fi.Name);
                        }
                    }

                    // The file is deleted only after a successful send and backup; if deletion
                    // fails the file stays in the folder and is picked up again on the next pass.
                    try
                    {
                        fi.Delete();
                    }
                    catch
                    {
                        "Ошибка удаления файла {0}. Проверьте права доступа к файлу.".Log(fi.Name);
                    }
                }
                else
                    // Передача сообщения не прошла
                    if (senderError.Length > 0 && senderError.Contains("(558) XML:DUPE ENVELOPE ID"))
                    {
                        // A failed send whose exception text contains the server's 558
                        // duplicate-envelope message means the server already holds this envelope,
                        // so the file goes to the dated ERROR backup folder when backups are on
                        // and is removed from the outgoing folder. Any other failure leaves the
                        // file for a retry.
                        if (Config.Instance.m_bBackUpMessages)
                        {
                            string path = ((edUser)Config.Instance.m_alUsers[currentUser]).userName;
                            if (!Directory.Exists(Config.Instance.m_sBackUpFolder + path))
                            {
                                Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + path);
                            }
                            path += "\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\ERROR\\";
                            if (!Directory.Exists(Config.Instance.m_sBackUpFolder + path))
                            {
                                Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + path);
                            }
                            if (!File.Exists(Config.Instance.m_sBackUpFolder + path + fi.Name))
                            {
                                File.Copy(((edUser)Config.Instance.m_alUsers[currentUser]).outputPath + fi.Name, Config.Instance.m_sBackUpFolder + path + fi.Name);
                            }
                        }
                        "Сервер сообщил о дублировании сообщений. Файл {0} был удален из исходящей папки.".Log(fi.Name);
                        try
                        {
                            fi.Delete();
                        }
                        catch
                        {
                            "Ошибка удаления файла {0}. Проверьте права доступа к файлу.".Log(fi.Name);
                        }
                    }
                    else
                    {
                        "Отправка файла {0} отложена.".Log(fi.Name);
                    }
            }

            return true;
        }

        /// <summary>
        /// Posts one file to send.php on the user's current server and returns true only when the
        /// status description is exactly OK. A failure to create the request, write the body or get
        /// the response gives false, and only a GetResponse failure is recorded in senderError.
        /// </summary>
        private bool SendFile(string fileName)
        {
            senderError = "";
            HttpWebRequest req;
            try
            {
                // Create request
                req = WebRequest.Create(Config.Instance.GetCurrentED2Server(currentUser) + "/send.php") as HttpWebRequest;
                req.Timeout = Config.Instance.timeOut;
            }
            catch (Exception ex)
            {
                // Unknown occured
                "Во время отправки файлов произошла ошибка: {0}".Log(ex.Message);
                return false;
            }

            // Fill headers
            InitHTTP(ref req, "POST", Config.Instance.m_bUseZip);

            if (!LoadFileToRequest(fileName, ref req, Config.Instance.m_bUseZip))
            {
                return false;
            }

            // Get response
            HttpWebResponse response;
            // Non-success HTTP codes surface as a WebException from GetResponse, so a code such as
            // 558 reaches ReadOutAndSend through the exception message in senderError rather than
            // through StatusDescription.
            try
            {
                response = (HttpWebResponse)req.GetResponse();
            }
            catch (Exception ex)
            {
                // Unknown occured
                senderError = ex.Message;
                "Во время отправки сообщения {0} произошла ошибка: {1}".Log(fileName, ex.Message);
                return false;
            }

            if (response.StatusDescription == "OK")
            {
                if (response.Headers.Get("Set-Cookie") != null)
                {
                    string cookie = response.Headers.Get("Set-Cookie").Trim();
                    // The session id is the text between the first '=' and the first ';':
                    // "PHPSESSID=abc123; path=/" gives "abc123". Headers of 10 characters or fewer
                    // are ignored and the previous id is kept.
                    if (cookie.Length > 10)
                    {
                        phpSessID = cookie.Substring(cookie.IndexOf("=") + 1, cookie.IndexOf(";") - 1 - cookie.IndexOf("="));
                        "Открыта сессия {0}".Log(phpSessID);
                    }
                }
                // Close response
                response.Close();
                return true;
            }
            else
            {
                "Сервер ЭД отказал в отправке. Причина:{0}".Log(response.StatusDescription);
                // Close response
                response.Close();
                return false;
            }
        }

        /// <summary>
        /// Reads the whole file as text, encodes it as plain UTF-8 or gzip, and writes it as the
        /// request body with a matching ContentLength. It returns false, after logging, when the
        /// file is missing, cannot be read, or the request stream fails.
        /// </summary>
        private bool LoadFileToRequest(string fileName, ref HttpWebRequest req, bool useZip = false)
        {

            if (!File.Exists(fileName))
            {
                "Нет доступа к файлу: {0}".Log(fileName);
                return false;
            }
            string body;
            try
            {
                FileStream info = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // StreamReader uses a byte-order mark if one is present and UTF-8 otherwise; the
                // text is re-encoded below, so the bytes sent are not a raw copy of the file, and
                // a BOM, for example, is not sent.
                StreamReader sr = new StreamReader(info);
                body = sr.ReadToEnd();
                info.Close();
            }
            catch (Exception ex)
            {
                "Во время чтения файла {0} произошла ошибка: {1}".Log(fileName, ex.Message);
                return false;
            }


            byte[] sourceArray;
            if (useZip)
            {
                sourceArray = zipText(body);
            }
            else
            {
                sourceArray = Encoding.UTF8.GetBytes(body);
            }

            // ContentLength has to equal the number of bytes written below; HttpWebRequest rejects
            // a body longer or shorter than the declared length.
            req.ContentLength = sourceArray.Length;
            try
            {
                Stream requestStream = req.GetRequestStream();
                requestStream.Write(sourceArray, 0, sourceArray.Length);
                requestStream.Close();
            }
            // Write to stream
            catch (Exception ex)
            {
                "Во время отправки сообщения произошла ошибка: {0}".Log(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compresses the text, encoded as UTF-8 by the StreamWriter, into a gzip byte array held
        /// in memory; null input returns null.
        /// </summary>
        private byte[] zipText(String text)
        {
            if (text == null)
                return null;
            using (Stream rawMemoryStream = new MemoryStream())
            {
                using (GZipOutputStream gzip = new GZipOutputStream(rawMemoryStream))
                {
                    using (StreamWriter writer = new StreamWriter(gzip))
                    {
                        writer.Write(text);
                        writer.Flush();
                        // Finish writes the gzip trailer while the memory stream is still open.
                        // Reading before this would give an incomplete archive, and disposing the
                        // gzip stream first would also close the memory stream it owns.
                        gzip.Finish();

                        var outp = new byte[rawMemoryStream.Length];
                        // The writes left the position at the end, so the stream is rewound before
                        // its full length is copied out.
                        rawMemoryStream.Seek(0, SeekOrigin.Begin);
                        rawMemoryStream.Read(outp, 0, outp.Length);
                        return outp;
                    }
                }
            }
        }
        #endregion Отправка сообщений


        /// <summary>
        /// Requests list.php and adds a name to downloadFileList for every line longer than 5
        /// characters; returns true only if at least one name was found. A failure to create the
        /// request or get a response increments the per-user server attempt counter in Config
        /// unless the message mentions 553, while any response clears that counter.
        /// </summary>
        public bool CheckList()
        {
            "Старт запроса списка сообщений.".Log();
            HttpWebRequest req;
            try
            {
                // Create request
                req = WebRequest.Create(Config.Instance.GetCurrentED2Server(currentUser) + "/list.php") as HttpWebRequest;
                req.Timeout = Config.Instance.timeOut;
            }
            catch (Exception ex)
            {
                // Unknown occured
                "Во время запроса списка сообщений произошла ошибка: {0}".Log(ex.Message);
                if (!ex.Message.Contains("553")) Config.Instance.increaseServerAttemtCount(currentUser);
                return false;
            }

            // Fill headers
            InitHTTP(ref req, "GET", false);
            // Add cookie
            if (phpSessID != "")
            {
                // The session cookie is attached only once one has been received, in a new
                // container each time, so it is the only cookie sent.
                System.Net.Cookie cookie = new System.Net.Cookie("PHPSESSID", phpSessID, "/", "ed2.example");
                req.CookieContainer = new CookieContainer();
                req.CookieContainer.Add(cookie);
            }


            // Get response
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)req.GetResponse();
            }
            catch (Exception ex)
            {
                // Unknown occured
                "Во время запроса списка сообщений произошла ошибка: {0}".Log(ex.Message);
                if (!ex.Message.Contains("553")) Config.Instance.increaseServerAttemtCount(currentUser);
                return false;
            }

            Config.Instance.clearServerAttemtCount(currentUser);
            if (response.StatusDescription == "OK")
            {
                string res;
                if (response.Headers.Get("Set-Cookie") != null)
                {
                    res = response.Headers.Get("Set-Cookie").Trim();
                    if (res.Length > 10)
                    {
                        phpSessID = res.Substring(res.IndexOf("=") + 1, res.IndexOf(";") - 1 - res.IndexOf("="));
                        "Открыта сессия {0}".Log(phpSessID);
                    }
                }

                // X-Complect-Rest carries the remaining package count; a change from a previously
                // stored non-empty value is logged, and the new value is stored in either case.
                if (response.Headers["X-Complect-Rest"] != null)
                {
                    if (((edUser)Config.Instance.m_alUsers[currentUser]).PackageCnt != "" && ((edUser)Config.Instance.m_alUsers[currentUser]).PackageCnt != null && ((edUser)Config.Instance.m_alUsers[currentUser]).PackageCnt != response.Headers["X-Complect-Rest"])
                    {
                        "Изменения в количестве пакетов. Остаток пакетов: {0}".Log(response.Headers["X-Complect-Rest"]);
                    }
                    ((edUser)Config.Instance.m_alUsers[currentUser]).PackageCnt = response.Headers["X-Complect-Rest"];
                }

                //Get the stream associated with the response.
                Stream receiveStream = response.GetResponseStream();

                // Pipes the stream to a higher level stream reader with the required encoding format. 
                StreamReader readStream = new StreamReader(receiveStream);
                bool exitResult = false;
                string line;
                string fileName;
                while ((line = readStream.ReadLine()) != null)
                {
                    // The name is the text after the first space, trimmed: "12 msg_001.xml" gives
                    // " msg_001.xml" and then "msg_001.xml". Lines of 5 characters or fewer are
                    // ignored.
                    if (line.Length > 5)
                    {
                        fileName = line.Substring(line.IndexOf(" "));
                        downloadFileList.Add(fileName.Trim());
                        "Найдено сообщениe {0}".Log(fileName);
                        exitResult = true;
                    }
                }
                if (!exitResult)
                    "На сервере нет сообщений для загрузки ".Log();

                // Close response
                response.Close();
                return exitResult;
            }
            else
            {
                "Сервер ЭД отказал в соединении. Причина {0}".Log(response.StatusDescription);
                // Close response
                response.Close();
                return false;
            }
        }


        //-----------------------------------------------------Запись сообщений во входящий каталог
        public bool GetDocsAndWriteIn()
        {
            // Downloads each listed name and acknowledges it with rm.php only after it has been
            // written locally, so a message is never acknowledged without a local copy. Failures
            // at either step are logged, and the method returns true whatever the outcome of each
            // file.
            string mesidents = "";
            int msgCount = 0;
            for (int i = 0; i < downloadFileList.Count; i++)
            {
                if (GtDocs(downloadFileList[i].ToString()))
                {
                    //----------------------уведомление, по каждому файлу, о доставке в ЭД
                    if (RmDocs(downloadFileList[i].ToString()))
                    {
                        // The same 70-character cap as the sent-name list applies here.
                        if (mesidents.Length < 70) mesidents += downloadFileList[i].ToString() + "\r\n";
                        msgCount++;
                    }
                    else
                    {
                        "Отправка уведомления, о чтении файла {0} отложена.".Log(downloadFileList[i].ToString());
                    }
                }
                else
                {
                    "Загрузка файла {0} отложена.".Log(downloadFileList[i].ToString());
                }
            }

            // Clearing after the loop stops names from piling up across passes; the next CheckList
            // rebuilds the list from the server's answer.
            downloadFileList.Clear();

            return true;
        }


        //-------------------------------------------------метод сохр. каждый док в файл, на выбор двух форматов
        public bool GtDocs(string fileName)
        {
            "Старт запроса сообщения {0}".Log(fileName);
            // The name comes from the server and is appended both to the get.php query and to
            // inputFolder, so anything other than a bare file name is refused before a request is
            // made.
            if (!IsPlainFileName(fileName))
            {
                "Недопустимое имя файла {0}".Log(fileName);
                return false;
            }
            // Create request
            HttpWebRequest req;
            try
            {
                req = WebRequest.Create(Config.Instance.GetCurrentED2Server(currentUser) + "/get.php?file=" + fileName) as HttpWebRequest;
                req.Timeout = Config.Instance.timeOut;
            }
            catch (Exception ex)
            {
                // Unknown occured
                "Во время отправки уведомления {0} произошла ошибка: {1}".Log(fileName, ex.Message);
                return false;
            }

            // Fill headers
            InitHTTP(ref req, "GET");

            // Add cookie
            if (phpSessID != "")
            {
                Cookie cookie = new System.Net.Cookie("PHPSESSID", phpSessID, "/", "ed2.example");
                req.CookieContainer = new CookieContainer();
                req.CookieContainer.Add(cookie);
            }

            // Get response
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)req.GetResponse();
            }
            catch (Exception ex)
            {
                // Unknown occured
                "Во время отправки уведомления {0} произошла ошибка: {1}".Log(fileName, ex.Message);
                return false;
            }

            if (response.StatusDescription == "OK")
            {
                // Get session from cookie
                string res;
                if (response.Headers.Get("Set-Cookie") != null)
                {
                    res = response.Headers.Get("Set-Cookie").Trim();
                    if (res.Length > 10)
                    {
                        phpSessID = res.Substring(res.IndexOf("=") + 1, res.IndexOf(";") - 1 - res.IndexOf("="));
                        "Открыта сессия {0}".Log(phpSessID);
                    }
                }

  
                try
                {
                    //Get the stream associated with the response.
                    Stream receiveStream = response.GetResponseStream();

                    // Pipes the stream to a higher level stream reader with the required encoding format. 
                    StreamReader readStream = new StreamReader(receiveStream);
                    // The whole body is read as one string, using StreamReader's default decoding,
                    // and then written to disk with the encoding chosen below.
                    string document = readStream.ReadToEnd();

                    //имя файла и путь к нему
                    StreamWriter sw;
                    // Names ending in txt in any case are written as Windows-1251 and other files
                    // in StreamWriter's default UTF-8. A name shorter than 3 characters makes
                    // Substring throw, and the catch below reports it as a processing failure.
                    if (fileName.Substring(fileName.Length - 3, 3).ToLower() == "txt")
                    {
                        sw =
                                new StreamWriter(((edUser)Config.Instance.m_alUsers[currentUser]).inputFolder + fileName,
                                                 false, Encoding.GetEncoding("Windows-1251"));
                    }
                    else
                    {
                        sw =
                                new StreamWriter(((edUser)Config.Instance.m_alUsers[currentUser]).inputFolder + fileName, false);
                    }
                    sw.Write(document);
                    sw.Close();
                    if (Config.Instance.m_bBackUpMessages)
                    {
                        String path = Path.Combine(Config.Instance.m_sBackUpFolder, ((edUser)Config.Instance.m_alUsers[currentUser]).userName);
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        path = Path.Combine(path, DateTime.Now.ToString("yyyy-MM-dd"), "IN");
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        if (!File.Exists(Path.Combine(path, fileName)))
                        {
                            File.Copy(((edUser)Config.Instance.m_alUsers[currentUser]).inputFolder + fileName, Path.Combine(path, fileName));
                        }
                    }
                }
                catch (Exception ex)
                {
                    "Во время обработки сообщений произошла ошибка: ".Log(ex.Message);
                    // Any failure while reading, writing or backing up returns false, so
                    // GetDocsAndWriteIn sends no rm.php acknowledgement for this message.
                    response.Close();
                    return false;
                }
                // Counted only after the file and any backup have been written.
                loadCnt++;
                "Файл {0} был успешно записан в каталог входящих сообщений.".Log(fileName);

                // close response
                response.Close();
                return true;
            }
            else
            {
                "Сервер ЭД отказал в соединении. Причина.".Log(response.StatusDescription);
                // close response
                response.Close();
                return false;
            }
        }


        //-----------------------------------------------------------метод удаления сообщения с сервера
        public bool RmDocs(string fileName)
        {
            "Старт отправки уведомления о чтении сообщения {0}".Log(fileName);
            // Create request
            HttpWebRequest req;
            // Calls rm.php for the file with the same headers and session cookie as the download
            // and returns true only for the OK status description. The name is not checked here;
            // from GetDocsAndWriteIn, only names that GtDocs has already accepted reach this
            // method.
            try
            {
                // Create request
                req = WebRequest.Create(Config.Instance.GetCurrentED2Server(currentUser) + "/rm.php?file=" + fileName) as HttpWebRequest;
                req.Timeout = Config.Instance.timeOut;
            }
            catch (Exception ex)
            {
                // Unknown occured
                "Во время отправки уведомления {0} произошла ошибка: {1}".Log(fileName, ex.Message);
                return false;
            }

            // Fill headers
            InitHTTP(ref req, "GET");

            // Add cookie
            if (phpSessID != "")
            {
                Cookie cookie = new Cookie("PHPSESSID", phpSessID, "/", "ed2.example");
                req.CookieContainer = new CookieContainer();
                req.CookieContainer.Add(cookie);
            }


            // Get response
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)req.GetResponse();
            }
            catch (Exception ex)
            {
                // Unknown occured
                "Во время отправки уведомления {0} произошла ошибка: {1}".Log(fileName, ex.Message);
                return false;
            }

            if (response.StatusDescription == "OK")
            {
                // Get session from cookie
                string res;
                if (response.Headers.Get("Set-Cookie") != null)
                {
                    res = response.Headers.Get("Set-Cookie").Trim();
                    if (res.Length > 10)
                    {
                        phpSessID = res.Substring(res.IndexOf("=") + 1, res.IndexOf(";") - 1 - res.IndexOf("="));					
                        "Открыта сессия ".Log(phpSessID);
                    }
                }

                "Уведомление по файлу {0} было успешно доставлено.".Log(fileName);
                
                // close response
                response.Close();
                return true;
            }
            else
            {
                "Сервер ЭД отказал в соединении. Причина.".Log(response.StatusDescription);
                // close response
                response.Close();
                return false;
            }
        }

        // Распаковка zip-файлов
        private void UnZipSendingFiles()
        {
            // Extracts every *.ZIP in the output folder into the same folder, then backs up each
            // archive and removes it. On failure, the archive is removed only when backups are on.
            DirectoryInfo di = new DirectoryInfo(((edUser)Config.Instance.m_alUsers[currentUser]).outputPath);
            FileInfo[] rgFiles = di.GetFiles("*.ZIP");

            if (rgFiles.Length == 0)
                return;

            "В исходящем каталоге найдено zip-файлов: {0}".Log(rgFiles.Length.ToString());

            foreach (FileInfo fi in rgFiles)
            {
                bool res = UnZipFile(((edUser)Config.Instance.m_alUsers[currentUser]).outputPath + fi.Name, ((edUser)Config.Instance.m_alUsers[currentUser]).outputPath);
                if (res)
                {
                    "Файл {0} успешно распокован.".Log(fi.Name);
                }
                else
                {
                    "Произошла ошибка во время работы с архивом: {0}".Log(((edUser)Config.Instance.m_alUsers[currentUser]).outputPath + fi.Name);
                }

                if (Config.Instance.m_bBackUpMessages)
                {
                    string path = ((edUser)Config.Instance.m_alUsers[currentUser]).userName;
                    if (!Directory.Exists(Config.Instance.m_sBackUpFolder + path))
                    {
                        Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + path);
                    }
                    path += "\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\OUT\\";
                    if (!Directory.Exists(Config.Instance.m_sBackUpFolder + path))
                    {
                        Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + path);
                    }
                    if (!File.Exists(Config.Instance.m_sBackUpFolder + path + fi.Name))
                    {
                        // When extraction failed, the backup copy gets an ErrorSending_ prefix on
                        // its name.
                        File.Copy(((edUser)Config.Instance.m_alUsers[currentUser]).outputPath + fi.Name, Config.Instance.m_sBackUpFolder + path + (res ? "" : "ErrorSending_") + fi.Name);
                    }
                }

                // With backups off, an archive that failed to unpack is left in place and is tried
                // again on every pass.
                try
                {
                    // Удаляем исходный файл; нераспакованный архив без резервной копии остаётся в каталоге
                    if (res || Config.Instance.m_bBackUpMessages)
                        File.Delete(((edUser)Config.Instance.m_alUsers[currentUser]).outputPath + fi.Name);
                }
                catch
                {
                    "Ошибка удаления файла {0}. Проверьте права доступа к файлу.".Log(fi.Name);
                }
            }
        }
        // Распаковка XML файлов из ZIP
        private bool UnZipFile(string fname, string folder)
        {

            // Writes each entry to folder + counter + "_" + ticks + "_" + file name, dropping any
            // directory part of the entry name: entry docs/a.xml with counter 5 becomes
            // <folder>5_<ticks>_a.xml. Directory entries have an empty file name and are skipped,
            // though they still advance the counter. Any exception returns false, and entries
            // already extracted stay on disk.
            ZipInputStream s = null;
            try
            {
                s = new ZipInputStream(File.OpenRead(fname));
                ZipEntry theEntry;
                string tmpEntry;
                string newFile;
                FileStream streamWriter;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    zipFileCnt++;
                    tmpEntry = Path.GetFileName(theEntry.Name);
                    if (tmpEntry != String.Empty)
                    {
                        newFile = folder + zipFileCnt.ToString() + "_" + DateTime.Now.Ticks.ToString() + "_" + tmpEntry;
                        "UNZIP: {0}".Log(newFile);
                        using (streamWriter = File.Create(newFile))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Read returns 0 at the end of the current entry, which ends the
                                // copy; data moves in chunks of up to 2048 bytes.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                s.Close();
                return true;
            }
            catch
            {
                if (s != null)
                    s.Dispose();
                return false;
            }
        }

        // Имя файла без каталогов и переходов по ним
        private static bool IsPlainFileName(string fileName)
        {
            // True only for a non-empty name that is not . or .. and equals its own
            // Path.GetFileName, meaning it has no directory part: "a.xml" passes, while
            // "sub\a.xml" and "../a.xml" fail. An ArgumentException from Path, for example over
            // invalid path characters, also counts as a failure.
            try
            {
                return !String.IsNullOrEmpty(fileName)
                    && fileName != "." && fileName != ".."
                    && Path.GetFileName(fileName) == fileName;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        // Получение параметра ParticipantID
        private string GetNode(string nodename, string filename)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                // With XmlResolver set to null, the document is loaded without resolving external
                // DTDs or entities.
                xDoc.XmlResolver = null;
                xDoc.Load(filename);

                // Matches the first element with this local name in any namespace; a missing
                // element or any load error gives an empty string. The name is placed inside
                // single quotes in the XPath, so it must not contain a quote.
                XmlNode xnode = xDoc.SelectSingleNode("//*[local-name()='" + nodename + "']");
                if (xnode == null)
                    return "";

                return xnode.InnerText;
            }
            catch
            {
                return "";
            }
        }

        #region Получение уведомлений от ЭД2
        /// <summary>
        /// Starts MainProcedure on a new thread unless the previous one is still alive, so while a
        /// pass is slow, later ticks do nothing instead of stacking up.
        /// </summary>
        public void Timer_Tick(object sender, EventArgs e)
        {
            if (mainThread != null)
            {
                if (!mainThread.IsAlive)
                {
                    mainThread = new Thread(MainProcedure);
                    mainThread.Start();
                }
            }
            else
            {
                mainThread = new Thread(MainProcedure);
                mainThread.Start();
            }
        }

        /// <summary>
        /// Walks all users in configuration order and, for each active one, settles which server to
        /// use, sets currentUser, and then sends, lists and downloads. An exception ends the rest
        /// of the pass and is logged; the next tick starts again from the first user.
        /// </summary>
        private void MainProcedure()
        {
            try
            {
                edUser curUser;
                bool isActivedUser = false;
                for (int i = 0; i < Config.Instance.m_alUsers.Count; i++)
                {
                    if (((edUser)Config.Instance.m_alUsers[i]).isActiveUser)
                    {
                        isActivedUser = true;
                        curUser = ((edUser)Config.Instance.m_alUsers[i]);

                        // A result of 1 switches this user to the backup server before any request
                        // is made, 2 is only logged and processing continues on the current
                        // server, and 0 changes nothing.
                        switch (Config.Instance.NeedChangeServer(i))
                        {
                            case 0:
                                break;
                            case 1:
                                Config.Instance.ChangeED2Server(i);
                                "Переключение на дублирующий сервер: {0}".Log(Config.Instance.GetCurrentED2Server(i));
                                break;
                            case 2:
                                "При выборе сервера произошла ошибка.".Log();
                                break;
                        }

                        // Every call below reads the user and the server through currentUser, so
                        // it is set first.
                        currentUser = i;

                        "Адрес сервера: {0}".Log(Config.Instance.GetCurrentED2Server(currentUser));
                        "Загрузка данных {0} по логину [{1}]".Log(curUser.description.ToUpper(), curUser.userName);

                        ReadOutAndSend();
                        CheckList();
                        GetDocsAndWriteIn();

                        if (Config.Instance.m_bShowEdMSG && !m_bShowNotifyWindow) //--------показ объявлений
                        {
                            CheckEd2Messages();
                        }
                        "\r\n".Log();
                    }
                }
                if (!isActivedUser)
                {
                    "В программе нет активных пользователей.".Log();
                }
            }
            catch (Exception ex)
            {
                "При обработке произошла ошибка ".Log(ex.Message);
            }
        }


        // Чтение объявлений
        private void CheckEd2Messages()
        {
            // Logs how many .txt announcement files are in the user's input folder and then
            // deletes them; if the folder is missing, that is logged and nothing is deleted.
            // Because GtDocs writes .txt messages into that folder, .txt files downloaded in this
            // pass are removed here as well.
            if (!Directory.Exists(((edUser)Config.Instance.m_alUsers[currentUser]).inputFolder))
            {
                "ERROR: Нет доступа к директории: {0}".Log(((edUser)Config.Instance.m_alUsers[currentUser]).inputFolder);
                return;
            }
            DirectoryInfo di = new DirectoryInfo(((edUser)Config.Instance.m_alUsers[currentUser]).inputFolder);
            FileInfo[] rgFiles = di.GetFiles("*.txt");


            if (rgFiles.Length > 0)
            {
                "ALERT: Объявления от оператора ЭД2: {0}".Log(rgFiles.Length.ToString());
            }

            foreach (FileInfo fi in rgFiles)
            {
                try
                {
                    fi.Delete();
                }
                catch (Exception)
                {
                    "Ошибка удаления файла {0}. Проверьте права доступа к файлу.".Log(fi.FullName);
                }
            }
        }
        #endregion Получение уведомлений от ЭД2
    }
}
