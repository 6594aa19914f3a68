/*
 * Runs a timed exchange with an ED2 server over HTTP for each active user in the configuration. A
 * timer tick starts a worker thread. For every active user that thread may switch the user's
 * server, then sends outgoing XML files (after unpacking any ZIP archives in the outgoing folder),
 * fetches the list of waiting messages, downloads each one into the input folder and confirms it
 * to the server, and finally may show an announcement read from a .txt file. List, download and
 * confirm requests send back one shared session id, taken from the Set-Cookie header of the last
 * OK response. The field currentUser chooses whose folders, credentials and server every helper
 * uses, so it must be set before those calls. Progress goes to a log file, an optional text box
 * and an optional accumulated string, while balloon tips and a notifier window report results.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using ICSharpCode.SharpZipLib.Zip;
using System.Timers;

namespace ed2sender
{
    /// <summary>
    /// The worker thread and the notifier's click handlers both write fields such as
    /// showNotifyWindow, currentNotifFile and the log file, and each handler reads what the other
    /// last set.
    /// </summary>
    public class ed2service
    {
        #region Variables

        /// <summary>
        /// Optional text box that mirrors log lines. It is null when only the path constructor ran,
        /// and then WriteLog writes only to the file and to sendLoadInfo.
        /// </summary>
        TextBox txtErrList;
        /// <summary>
        /// Index into Config.Instance.userList that every send and download helper reads.
        /// MainProcedure sets it to the loop index before calling them, so a public helper called
        /// from outside acts on the user processed last (0 at start).
        /// </summary>
        public int currentUser = 0;

        /// <summary>
        /// Running total of files sent, raised once per successful SendFile in ReadOutAndSend and
        /// never reset here.
        /// </summary>
        public int sendCnt = 0;
        /// <summary>
        /// Running total of downloaded files, raised in GtDocs only after the file and its backup
        /// were written.
        /// </summary>
        public int loadCnt = 0;
        /// <summary>
        /// Counts every zip entry read by this object across all archives and prefixes unpacked
        /// file names, so two archives holding the same entry name still give different files.
        /// </summary>
        int zipFileCnt = 0;

        /// <summary>
        /// When true, WriteLog also appends each non-blank message, stamped HH:mm:ss, to
        /// sendLoadInfo, which nothing here ever shortens.
        /// </summary>
        public bool accumSendLoadInfo = false;
        /// <summary>
        /// True while an announcement notifier is up. MainProcedure skips CheckEd2Messages while it
        /// is set, and CloseClick or ContentClick clears it.
        /// </summary>
        private bool showNotifyWindow = false;
        
        /// <summary>
        /// Empty until an OK response carries a Set-Cookie header longer than 10 characters. After
        /// that it is sent as a PHPSESSID cookie on list, get and rm requests, but not on send
        /// requests.
        /// </summary>
        private string sessionID = "";
        private string appLog = "";
        /// <summary>
        /// Opened and closed inside each WriteLog call, so no handle stays open between log lines.
        /// </summary>
        private StreamWriter m_iLogFile;
        /// <summary>
        /// Holds the exception message of the last failed GetResponse in SendFile. It is reset at
        /// the start of each SendFile, so ReadOutAndSend sees the error for the file just tried.
        /// </summary>
        private string sendInfo = "";

        NotifyIcon notifyIcon;
        /// <summary>
        /// Worker running MainProcedure. Timer_Tick starts a new one only when none exists yet or
        /// the previous one has ended, so two runs never overlap.
        /// </summary>
        Thread mainThread;

        // Принимаемые файлы
        ArrayList m_alDownloadFiles = new ArrayList();

        // Таймер отправки и получения
        private TaskbarNotifier taskbarNotifier1;
        /// <summary>
        /// Its Interval is set in the constructor only when receivePeriod is positive, and
        /// StartObserv enables it under the same condition.
        /// </summary>
        public System.Timers.Timer m_Timer = new System.Timers.Timer();
        public string sendLoadInfo = "";
        /// <summary>
        /// Path and text of the announcement now shown. CheckEd2Messages sets them, and the click
        /// handlers use them to display and delete it.
        /// </summary>
        private string currentNotifFile = "";
        private string currentNotifText = "";

        XmlDocument xdoc = new XmlDocument();
        /// <summary>
        /// One dialog instance that ContentClick reuses for every announcement.
        /// </summary>
        frmNotifMessages ifrmNotifMessages = new frmNotifMessages();

        #endregion


        #region "External Functions"

        /// <summary>
        /// Used with Control.Invoke to move text-box writes and notifier display from the worker
        /// thread onto the UI thread that owns those controls.
        /// </summary>
        private delegate void WriteTextDelegate(string value);
        private delegate void ShowNotifDelegate(string value);

        /// <summary>
        /// Polling stays off when receivePeriod is zero or negative, because then the timer is
        /// never enabled.
        /// </summary>
        public void StartObserv()
        {
            if (Config.Instance.receivePeriod > 0)
            {
                m_Timer.Enabled = true;
            }
        }
        /// <summary>
        /// Disabling the timer stops further ticks only. A MainProcedure thread already running
        /// goes on to the end of its pass.
        /// </summary>
        public void StopObserv()
        {
            m_Timer.Enabled = false;
        }


        /// <summary>
        /// Builds the notifier from bitmaps embedded beside this type, hooks its three click
        /// events, then derives the timer period from Config.
        /// </summary>
        public ed2service(string appPath)
        {
            appLog = appPath;

            taskbarNotifier1 = new TaskbarNotifier();
            // Bitmap(Type, string) reads a manifest resource from this type's assembly, so a
            // missing resource makes the constructor throw.
            taskbarNotifier1.SetBackgroundBitmap(new Bitmap(this.GetType(), "skin_all.bmp"), Color.FromArgb(255, 0, 255));
            taskbarNotifier1.SetCloseBitmap(new Bitmap(this.GetType(), "close.bmp"), Color.FromArgb(255, 0, 255), new Point(290, 8));
            taskbarNotifier1.TitleRectangle = new Rectangle(88, 3, 200, 25);
            taskbarNotifier1.ContentRectangle = new Rectangle(88, 10, 220, 92);
            taskbarNotifier1.TitleClick += new EventHandler(TitleClick);
            taskbarNotifier1.ContentClick += new EventHandler(ContentClick);
            taskbarNotifier1.CloseClick += new EventHandler(CloseClick);
            
            // The handler is attached here, but the timer stays disabled until StartObserv is
            // called.
            m_Timer.Elapsed += new ElapsedEventHandler(Timer_Tick);

            if (Config.Instance.receivePeriod > 0) // if need receive
            {
                // Clamps the shared Config value itself, so later readers also see the raised
                // period. For example, 3 becomes 10, which gives an Interval of 10000 ms.
                if (Config.Instance.receivePeriod < 10)
                {
                    Config.Instance.receivePeriod = 10; // Не чаще чем 1 каждые 10 секунд
                }

                m_Timer.Interval = Config.Instance.receivePeriod * 1000; // miliseconds
            }
        }

        /// <summary>
        /// Runs the path constructor first, then stores the text box and tray icon. The ref
        /// parameters are only read, never reassigned.
        /// </summary>
        public ed2service(ref TextBox n_txtErrList, ref System.Windows.Forms.NotifyIcon n_notifyIcon, string n_sAppPath)
            : this(n_sAppPath)
        {
            txtErrList = n_txtErrList;
            notifyIcon = n_notifyIcon;
        }
        #endregion

        #region "Работа с файлами"

        /// <summary>
        /// Unpacks every archive in the current user's output folder into that same folder, so the
        /// XML files inside are found by the *.XML scan in ReadOutAndSend. outputPath is joined to
        /// file names without a separator and must already end with one.
        /// </summary>
        private void UnZipSendingFiles()
        {
            DirectoryInfo di = new DirectoryInfo(Config.Instance.userList[currentUser].outputPath);
            // On Windows the pattern matches any letter case, so a.zip is included as well.
            FileInfo[] fes = di.GetFiles("*.ZIP");

            if (fes.Length > 0)
            {
                WriteLog("В исходящем каталоге найдено zip-файлов: " + fes.Length.ToString());
            }

            foreach (FileInfo fe in fes)
            {
                bool isUnzip = UnZipFile(Config.Instance.userList[currentUser].outputPath + fe.Name, Config.Instance.userList[currentUser].outputPath);

                if (isUnzip)
                    WriteLog("Файл " + fe.Name + " успешно распокован.");
                else
                    WriteLog("Произошла ошибка во время работы с архивом: " + Config.Instance.userList[currentUser].outputPath + fe.Name);

                // Backups are built from m_sBackUpFolder, the user name, today's yyyy-MM-dd and
                // OUT, joined directly, so the backup folder setting must end with a separator.
                if (Config.Instance.m_bBackUpMessages)
                {
                    string directory = Config.Instance.userList[currentUser].userName;
                    if (!System.IO.Directory.Exists(Config.Instance.m_sBackUpFolder + directory))
                        System.IO.Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + directory);

                    directory += "\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\OUT\\";
                    if (!System.IO.Directory.Exists(Config.Instance.m_sBackUpFolder + directory))
                        System.IO.Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + directory);

                    // A backup that already exists under the plain name is not overwritten. An
                    // archive that failed to unpack is saved with an ErrorSending_ prefix instead.
                    if (!System.IO.File.Exists(Config.Instance.m_sBackUpFolder + directory + fe.Name))
                        // Копирование файла
                        System.IO.File.Copy(Config.Instance.userList[currentUser].outputPath + fe.Name,
                            Config.Instance.m_sBackUpFolder + directory + (isUnzip ? "" : "ErrorSending_") + fe.Name);
                }

                // An archive that did not unpack is deleted only when backups are on, so it
                // survives as its backup copy or stays in the folder.
                try
                {
                    if (isUnzip || Config.Instance.m_bBackUpMessages)
                        System.IO.File.Delete(Config.Instance.userList[currentUser].outputPath + fe.Name);
                }
                catch
                {
                    WriteLog("Ошибка удаления файла " + fe.Name + ". Проверьте права доступа к файлу.");
                }
            }
        }

        /// <summary>
        /// Streams each archive entry into isFolder, keeping only the file-name part of the entry's
        /// path. Entries whose name ends in a separator, such as directories, give an empty file
        /// name and are skipped. Any exception returns false, and files already written stay in
        /// place.
        /// </summary>
        private bool UnZipFile(string isFname, string isFolder)
        {
            ZipInputStream zipFile = null;
            try
            {
                zipFile = new ZipInputStream(System.IO.File.OpenRead(isFname));
                ZipEntry entry = null;
                while ((entry = zipFile.GetNextEntry()) != null)
                {
                    zipFileCnt++;
                    string fileName = System.IO.Path.GetFileName(entry.Name);
                    // create files
                    if (fileName != string.Empty)
                    {
                        // For example, with zipFileCnt at 3 and an entry named "docs/a.xml", the
                        // file becomes isFolder + "3_<current ticks>_a.xml", so it can never clash
                        // with an existing file.
                        string fileNameSave = isFolder + zipFileCnt.ToString() + "_" + System.DateTime.Now.Ticks.ToString() + "_" + fileName;
                        WriteLog("UNZIP: "+ fileNameSave);
                        // saving
                        using (System.IO.FileStream streamWriter = System.IO.File.Create(fileNameSave))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Read returns 0 at the end of the current entry only, which ends
                                // the copy for that entry; the next GetNextEntry then moves on.
                                size = zipFile.Read(data, 0, data.Length);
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
                // The success path closes the stream, and the catch path disposes it, so the
                // archive file is released either way before ReadOutAndSend tries to delete it.
                zipFile.Close();
                return true;
            }
            catch
            {
                if (zipFile != null)
                    zipFile.Dispose();
                return false;
            }
        }
        /// <summary>
        /// Loads the whole file and returns the inner text of the first element whose local name
        /// matches, whatever its namespace. A missing element, or a file that cannot be read or
        /// parsed, gives "".
        /// </summary>
        private string GetNode(string nodename, string filename)
        {
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(filename);
                XmlNode node = xdoc.SelectSingleNode("//*[local-name()='" + nodename + "']");
                if (node == null) return "";

                return node.InnerText;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Accepts a name only if it is non-empty, contains none of the characters invalid in file
        /// names (path separators among them) and is not . or .., so GtDocs writes it straight into
        /// the input folder.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "." && name != "..";
        }
       

        #endregion

        #region Send Call 

        /// <summary>
        /// Returns false only when the output folder is missing, and true otherwise whatever
        /// happened to single files. A sent file is backed up to OUT and deleted. A
        /// duplicate-envelope reply backs it up to ERROR and deletes it. Any other failure leaves
        /// it for the next run.
        /// </summary>
        public bool ReadOutAndSend()
        {
            WriteLog("Старт отправки");
            if (!Directory.Exists(Config.Instance.userList[currentUser].outputPath))
            {
                WriteLog("Нет доступа к директории: " + Config.Instance.userList[currentUser].outputPath);
                return false;
            }
            
            // Список файлов 
            this.UnZipSendingFiles();

            DirectoryInfo di = new DirectoryInfo(Config.Instance.userList[currentUser].outputPath);
            FileInfo[] fis = di.GetFiles("*.XML");
            WriteLog("В каталоге отправки найдено файлов: " + fis.Length.ToString());
            string messagesToShow = "";
            int sendMessages = 0;

            foreach (FileInfo fi in fis)
            {
                WriteLog("Старт отправки файла: " + fi.Name);

                // Отправляется все или определённый межведомственный код организации 
                string prtID = Config.Instance.userList[currentUser].partipiantId;
                // An empty or null partipiantId sends every file. Otherwise only files whose
                // ParticipantID element equals it are sent, and a file with no such element or
                // with unreadable XML (GetNode gives "") is skipped and stays in the folder.
                if (prtID != null && prtID != "" && prtID != GetNode("ParticipantID", fi.FullName))
                {
                    WriteLog("Пропущено по ParticipantID");
                }
                else
                {
                    // Отправка документа
                    if (SendFile(fi.FullName))
                    {
                        sendCnt++;
                        sendMessages++;
                        // The balloon list stops growing only after it reaches 70 characters, and
                        // the name that crosses that mark is still added whole. For example, at 65
                        // characters a 20-character name plus CRLF brings it to 87.
                        if (messagesToShow.Length < 70)
                            messagesToShow += fi.Name + "\r\n";
                        WriteLog("Файл " + fi.Name + " успешно отправлен.");
                        if (Config.Instance.m_bBackUpMessages)
                        {
                            string directory = Config.Instance.userList[currentUser].userName;
                            if (!System.IO.Directory.Exists(Config.Instance.m_sBackUpFolder + directory))
                                System.IO.Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + directory);

                            directory += "\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\OUT\\";
                            if (!System.IO.Directory.Exists(Config.Instance.m_sBackUpFolder + directory))
                                System.IO.Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + directory);

                            // If today's backup already holds a file of this name, nothing is
                            // copied, but the outgoing file is still deleted below.
                            if (!System.IO.File.Exists(Config.Instance.m_sBackUpFolder + directory + fi.Name))
                                // Копирование файла
                                System.IO.File.Copy(Config.Instance.userList[currentUser].outputPath + fi.Name,
                                    Config.Instance.m_sBackUpFolder + directory + fi.Name);
                        }
                        try
                        {
                            fi.Delete();
                        }
                        catch
                        {
                            WriteLog("Ошибка удаления файла " + fi.Name + ". Проверьте права доступа к файлу.");
                        }
                    }
                    else if (sendInfo.Length > 0 && sendInfo.Contains("(558) XML:DUPE ENVELOPE ID"))
                    {
                        if (Config.Instance.m_bBackUpMessages)
                        {
                            string directory = Config.Instance.userList[currentUser].userName;
                            if (!System.IO.Directory.Exists(Config.Instance.m_sBackUpFolder + directory))
                                System.IO.Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + directory);

                            directory += "\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\ERROR\\";
                            if (!System.IO.Directory.Exists(Config.Instance.m_sBackUpFolder + directory))
                                System.IO.Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + directory);

                            if (!System.IO.File.Exists(Config.Instance.m_sBackUpFolder + directory + fi.Name))
                                // Копирование файла
                                System.IO.File.Copy(Config.Instance.userList[currentUser].outputPath + fi.Name,
                                    Config.Instance.m_sBackUpFolder + directory + fi.Name);
                        }
                        WriteLog("Сервер сообщил о дублировании сообщений. Файл " + fi.Name + " был удален из исходящей папки.");
                        this.ShowBalloon("Ошибка", "Сервер сообщил о дублировании сообщений. Файл " + fi.Name + " будет удален из папки исходящих сообщений.");
                        try
                        {
                            fi.Delete();
                        }
                        catch
                        {
                            WriteLog("Ошибка удаления файла " + fi.Name + ". Проверьте права доступа к файлу.");
                        }
                    }
                    else
                    {
                        WriteLog("Отправка файла " + fi.Name + " отложена.");
                    }
                }
            }

            // Всплывающее окно
            if (sendMessages > 0)
            {
                // The trailing "..." is added whether or not any names were cut from the list.
                this.ShowBalloon("Отправка", "Отправлено файлов: " + sendMessages + "\r\n \r\n" + messagesToShow + "...");
            }

            return true;
        }

        // Отправка файла
        private bool SendFile(string fileName)
        {
            // Posts the file to <server>/send.php and returns true only when the StatusDescription
            // is exactly "OK". Errors thrown by GetResponse, which include HTTP error statuses,
            // are kept in sendInfo for ReadOutAndSend.
            sendInfo = "";
            System.Net.HttpWebRequest req;
            try
            {
                req = System.Net.WebRequest.Create(Config.Instance.GetCurrentED2Server(currentUser) + "/send.php") as System.Net.HttpWebRequest;
                // HttpWebRequest.Timeout is in milliseconds, so the configured timeOut is taken as
                // milliseconds.
                req.Timeout = Config.Instance.timeOut;
            }
            catch(Exception ex)
            {
                WriteLog("Во время отправки файлов произошла ошибка: " + ex.Message);
                return false;
            }
            // InitHTTP must run first, because the method and headers can no longer change once
            // LoadFileToRequest has opened the request stream.
            InitHTTP(ref req, "POST", Config.Instance.useZip);
            if (!LoadFileToRequest(fileName, ref req, Config.Instance.useZip)) return false;

            System.Net.HttpWebResponse resp;
            try
            {
                resp = (System.Net.HttpWebResponse)req.GetResponse();
            }
            catch (Exception ex)
            {
                sendInfo = ex.Message;
                WriteLog("Во время отправки сообщения " + fileName + " произошла ошибка: " + ex.Message);
                return false;
            }

            // The check is on the reason phrase, not the numeric code, so a 200 response with any
            // other phrase counts as a refusal.
            if (resp.StatusDescription == "OK")
            {
                if (resp.Headers.Get("Set-Cookie") != null)
                {
                    string strPHPSESSIONID = resp.Headers.Get("Set-Cookie").Trim();
                    // After trimming, a header of 10 characters or fewer is ignored and the old
                    // session id is kept.
                    if (strPHPSESSIONID.Length > 10)
                    {
                        // The session id is the text between the first "=" and the first ";" of
                        // the header: "PHPSESSID=abc123; path=/" gives "abc123". A header without
                        // ";" makes the length negative and Substring throws.
                        sessionID = strPHPSESSIONID.Substring(strPHPSESSIONID.IndexOf("=") + 1, (strPHPSESSIONID.IndexOf(";") - 1) - strPHPSESSIONID.IndexOf("="));
                        WriteLog("Открыта сессия");
                    }
                }
                resp.Close();
                return true;
            }

            WriteLog("Сервер ЭД отказал в отправке. Причина:" + resp.StatusDescription);
            resp.Close();
            return false;
        }

        /// <summary>
        /// Reads the whole file as text (StreamReader detects a BOM and otherwise assumes UTF-8),
        /// encodes it as UTF-8 bytes or gzips it, sets ContentLength and writes the body. It logs
        /// and returns false if the file is missing or if reading or writing fails.
        /// </summary>
        private bool LoadFileToRequest(string fileName, ref System.Net.HttpWebRequest req, bool useZip = false)
        {
            if (!File.Exists(fileName))
            {
                WriteLog("Нет доступа к файлу: " + fileName);
                return false;
            }

            string readData;
            try
            {
                FileStream sendFile = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                StreamReader readeFromFile = new StreamReader(sendFile);
                readData = readeFromFile.ReadToEnd();
                sendFile.Close();
            }
            catch (Exception ex)
            {
                WriteLog("Во время чтения файла " + fileName +" произошла ошибка: " + ex.Message);
                return false;
            }

            byte[] data;
            // SendFile passes the same Config flag here and to InitHTTP, so the gzip body and its
            // Content-Encoding header always go together.
            if (useZip)
                data = zipText(readData);
            else
                data = System.Text.Encoding.UTF8.GetBytes(readData);

            // ContentLength must be set before GetRequestStream is called. With useZip on, it is
            // the compressed size.
            req.ContentLength = data.Length;

            try
            {
                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                WriteLog("Во время отправки сообщения произошла ошибка: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the text through a StreamWriter (UTF-8 without a BOM by default) into a gzip
        /// stream over memory and returns the whole compressed buffer. It returns null for null
        /// text, which LoadFileToRequest never passes because ReadToEnd returns at least "".
        /// </summary>
        private byte[] zipText(string text) 
        {
            if (null == text) return null;
            using (Stream stream = new MemoryStream()) 
            {
                using (ICSharpCode.SharpZipLib.GZip.GZipOutputStream gzip = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(stream)) 
                {
                    using (StreamWriter sw = new StreamWriter(gzip)) 
                    {
                        sw.Write(text);
                        sw.Flush();
                        // Finish writes the gzip trailer, so the memory stream's Length read next
                        // covers the complete archive. The bytes are copied out before the using
                        // blocks dispose the streams.
                        gzip.Finish();
                        byte[] data = new byte[stream.Length];
                        stream.Seek(0, SeekOrigin.Begin);
                        stream.Read(data, 0, data.Length);
                        return data;
                    }
                }
            }
        }
        #endregion
        
        #region Download Call 

        // Получение списка сообщений для закачки
        public bool CheckList()
        {
            // Fetches <server>/list.php and appends each listed name to m_alDownloadFiles for
            // GetDocsAndWriteIn, returning true only if at least one name was found. A failure to
            // build or send the request raises the user's server attempt count in Config, and any
            // response that comes back clears it.
            WriteLog("Старт запроса списка сообщений.");
            System.Net.HttpWebRequest req;

            try
            {
                req = System.Net.WebRequest.Create(Config.Instance.GetCurrentED2Server(currentUser) + "/list.php") as System.Net.HttpWebRequest;
            }
            catch (Exception ex)
            {
                WriteLog("Во время запроса списка сообщений произошла ошибка: " + ex.Message);
                Config.Instance.increaseServerAttemtCount(currentUser);
                return false;
            }
            InitHTTP(ref req, "GET", false);
            // Rewrite_Cookie_For_Get_List
            if (sessionID != "")
            {
                // A new container holding only this cookie replaces any cookies on the request, so
                // the session id is the only cookie sent.
                System.Net.Cookie cookie = new System.Net.Cookie("PHPSESSID", sessionID, "/", @"ed2server.example");
                req.CookieContainer = new System.Net.CookieContainer();
                req.CookieContainer.Add(cookie);
            }

            System.Net.HttpWebResponse resp;
            try
            {
                resp = (System.Net.HttpWebResponse)req.GetResponse();
            }
            catch (Exception ex)
            {
                WriteLog("Во время запроса списка сообщений произошла ошибка: " + ex.Message);
                Config.Instance.increaseServerAttemtCount(currentUser);
                return false;
            }
            // The attempt count of the current user's operator is cleared on any response that did
            // not throw.
            Config.Instance.clearServerAttemtCount(currentUser);

            if (resp.StatusDescription == "OK")
            {
                if (resp.Headers.Get("Set-Cookie") != null)
                {
                    string strPHPSESSIONID = resp.Headers.Get("Set-Cookie").Trim();
                    // The session id is parsed the same way as in SendFile.
                    if (strPHPSESSIONID.Length > 10)
                    {
                        sessionID = strPHPSESSIONID.Substring(strPHPSESSIONID.IndexOf("=") + 1, (strPHPSESSIONID.IndexOf(";") - 1) - strPHPSESSIONID.IndexOf("="));
                        WriteLog("Открыта сессия");
                    }
                }
                // The package count from the header is stored on the user. A balloon appears only
                // when an earlier value was known and differs, so the first value seen shows
                // nothing.
                if (resp.Headers["X-Complect-Rest"] != null)
                {
                    if(Config.Instance.userList[currentUser].PackageCnt != "" && Config.Instance.userList[currentUser].PackageCnt != null 
                        && Config.Instance.userList[currentUser].PackageCnt != resp.Headers["X-Complect-Rest"])
                        this.ShowBalloon("Изменения в количестве пакетов", "Остаток пакетов: " + resp.Headers["X-Complect-Rest"]);
                    Config.Instance.userList[currentUser].PackageCnt = resp.Headers["X-Complect-Rest"];
                }

                Stream stream = resp.GetResponseStream();
                StreamReader reader = new StreamReader(stream);
                string s;

                bool isAnyDownloadMessage = false;

                // Lines of 5 characters or fewer are ignored. From a longer line, the text from
                // the first space on, trimmed, becomes the name. For example, "12345 out_1.xml"
                // gives "out_1.xml".
                while ((s = reader.ReadLine()) != null)
                {
                    if (s.Length > 5)
                    {
                        string str = s.Substring(s.IndexOf(" "));
                        m_alDownloadFiles.Add(str.Trim());
                        WriteLog("Найдено сообщениe " + str);
                        isAnyDownloadMessage = true;
                    }
                }
                if (!isAnyDownloadMessage)
                {
                    WriteLog("На сервере нет сообщений для загрузки ");
                    WriteLog(" ");
                }

                resp.Close();
                return isAnyDownloadMessage;
            }

            WriteLog("Сервер ЭД отказал в соединении. Причина." + resp.StatusDescription);
            resp.Close();
            return false;
        }

        /// <summary>
        /// Downloads each name gathered by CheckList and confirms it with RmDocs only after it was
        /// written, then empties the list. A name that failed is therefore tried again only when
        /// the server lists it again. It always returns true.
        /// </summary>
        public bool GetDocsAndWriteIn()
        {
            string messagesToShow = "";
            int downloadMessages = 0;
            
            for (int i = 0; i < m_alDownloadFiles.Count; i++)
            {
                if (GtDocs(m_alDownloadFiles[i].ToString()))
                {
                    if (RmDocs(m_alDownloadFiles[i].ToString()))
                    {
                        if (messagesToShow.Length < 70)
                            messagesToShow += m_alDownloadFiles[i].ToString() + "\r\n";
                        // Only files that were both written and confirmed count toward the balloon
                        // total. The 70-character limit works as in ReadOutAndSend.
                        downloadMessages++;
                    }
                    else
                    {
                        WriteLog("Отправка уведомления, о чтении файла " + m_alDownloadFiles[i].ToString() + " отложена.");
                    }
                }
                else
                {
                    WriteLog("Загрузка файла " + m_alDownloadFiles[i].ToString() + " отложена.");
                }
            }

            // Всплывающее окно
            if (downloadMessages > 0)
            {
                this.ShowBalloon("Загрузка", "Загружено файлов: " + downloadMessages + "\r\n \r\n" + messagesToShow + "...");
            }

            m_alDownloadFiles.Clear();
            return true;
        }
        
        /// <summary>
        /// Requests &lt;server&gt;/get.php?file=&lt;name&gt;, reads the body as text and writes it
        /// into the current user's input folder, replacing any file with that name, then copies it
        /// to today's IN backup. It returns true only for an OK response whose write and backup
        /// both succeeded.
        /// </summary>
        public bool GtDocs(string fileName)
        {
            WriteLog("Старт запроса сообщения " + fileName);
            if (!IsPlainFileName(fileName))
            {
                WriteLog("Недопустимое имя файла: " + fileName);
                return false;
            }
            System.Net.HttpWebRequest req;
            try
            {
                // The name goes into the query string as given, after IsPlainFileName above has
                // rejected names with path characters.
                req = System.Net.WebRequest.Create(Config.Instance.GetCurrentED2Server(currentUser) + "/get.php?file=" + fileName) as System.Net.HttpWebRequest;
            }
            catch (Exception ex)
            {
                WriteLog("Во время запроса файла " + fileName + " произошла ошибка: " + ex.Message);
                return false;
            }
            InitHTTP(ref req, "GET", false);
            // Rewrite_Cookie_For_Get_Doc
            if (sessionID != "")
            {
                System.Net.Cookie cookie = new System.Net.Cookie("PHPSESSID", sessionID, "/", @"ed2server.example");
                req.CookieContainer = new System.Net.CookieContainer();
                req.CookieContainer.Add(cookie);
            }

            System.Net.HttpWebResponse resp;
            try
            {
                resp = (System.Net.HttpWebResponse)req.GetResponse();
            }
            catch (Exception ex)
            {
                WriteLog("Во время запроса сообщения " + fileName + " произошла ошибка: " + ex.Message);
                return false;
            }

            if (resp.StatusDescription == "OK")
            {
                if (resp.Headers.Get("Set-Cookie") != null)
                {
                    string strPHPSESSIONID = resp.Headers.Get("Set-Cookie").Trim();
                    if (strPHPSESSIONID.Length > 10)
                    {
                        sessionID = strPHPSESSIONID.Substring(strPHPSESSIONID.IndexOf("=") + 1, (strPHPSESSIONID.IndexOf(";") - 1) - strPHPSESSIONID.IndexOf("="));
                        WriteLog("Открыта сессия");
                    }
                }

                try
                {
                    Stream stream = resp.GetResponseStream();
                    StreamReader reader = new StreamReader(stream);
                    string s = reader.ReadToEnd();

                    StreamWriter sw;
                    // Names ending in txt, in any letter case, are written in code page 1251,
                    // which is how CheckEd2Messages reads them later. Other files use
                    // StreamWriter's UTF-8 default. A name shorter than 3 characters makes
                    // Substring throw, and the catch below turns that into false.
                    if (fileName.Substring(fileName.Length - 3, 3).ToLower() == "txt")
                        sw = new StreamWriter(Config.Instance.userList[currentUser].inputFolder + fileName, false, System.Text.Encoding.GetEncoding("Windows-1251"));
                    else
                        sw = new StreamWriter(Config.Instance.userList[currentUser].inputFolder + fileName);
                    sw.Write(s);
                    sw.Close();

                    // A backup already present for today under this name is kept, and the new
                    // download is not copied over it.
                    if (Config.Instance.m_bBackUpMessages)
                    {
                        string directory = Config.Instance.userList[currentUser].userName;
                        if (!System.IO.Directory.Exists(Config.Instance.m_sBackUpFolder + directory))
                            System.IO.Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + directory);

                        directory += "\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\IN\\";
                        if (!System.IO.Directory.Exists(Config.Instance.m_sBackUpFolder + directory))
                            System.IO.Directory.CreateDirectory(Config.Instance.m_sBackUpFolder + directory);

                        if (!System.IO.File.Exists(Config.Instance.m_sBackUpFolder + directory + fileName))
                            // Копирование файла
                            System.IO.File.Copy(Config.Instance.userList[currentUser].inputFolder + fileName,
                                Config.Instance.m_sBackUpFolder + directory + fileName);
                    }
                }
                catch (Exception ex)
                {
                    WriteLog("Во время обработки сообщений произошла ошибка: " + ex.Message);
                    resp.Close();
                    return false;
                }
                loadCnt++;

                WriteLog("Файл " + fileName + " был успешно записан в каталог входящих сообщений.");
                resp.Close();
                return true;
            }
            WriteLog("Сервер ЭД отказал в соединении. Причина." + resp.StatusDescription);
            resp.Close();
            return false;
        }

        /// <summary>
        /// Calls &lt;server&gt;/rm.php?file=&lt;name&gt; so the server learns the message was
        /// received, with success again meaning an OK reason phrase. The name is not checked here,
        /// but GetDocsAndWriteIn calls this only after GtDocs accepted the same name.
        /// </summary>
        public bool RmDocs(string fileName)
        {
            WriteLog("Старт отправки уведомления о чтении сообщения " + fileName);
            System.Net.HttpWebRequest req;
            try
            {
                req = System.Net.WebRequest.Create(Config.Instance.GetCurrentED2Server(currentUser) + "/rm.php?file=" + fileName) as System.Net.HttpWebRequest;
            }
            catch (Exception ex)
            {
                WriteLog("Во время удаления файла " + fileName + " с сервера произошла ошибка: " + ex.Message);
                return false;
            }
            InitHTTP(ref req, "GET", false);
            // Rewrite_Cookie_For_Del_Data
            if (sessionID != "")
            {
                System.Net.Cookie cookie = new System.Net.Cookie("PHPSESSID", sessionID, "/", @"ed2server.example");
                req.CookieContainer = new System.Net.CookieContainer();
                req.CookieContainer.Add(cookie);
            }

            System.Net.HttpWebResponse resp;
            try
            {
                resp = (System.Net.HttpWebResponse)req.GetResponse();
            }
            catch (Exception ex)
            {
                WriteLog("Во время отправки уведомления " + fileName + " произошла ошибка: " + ex.Message);
                return false;
            }

            if (resp.StatusDescription == "OK")
            {
                if (resp.Headers.Get("Set-Cookie") != null)
                {
                    string strPHPSESSIONID = resp.Headers.Get("Set-Cookie").Trim();
                    if (strPHPSESSIONID.Length > 10)
                    {
                        sessionID = strPHPSESSIONID.Substring(strPHPSESSIONID.IndexOf("=") + 1, (strPHPSESSIONID.IndexOf(";") - 1) - strPHPSESSIONID.IndexOf("="));
                        WriteLog("Открыта сессия");
                    }
                }

                WriteLog("Уведомление по файлу " + fileName + " было успешно доставлено.");
                resp.Close();
                return true;
            }
            WriteLog("Сервер ЭД отказал в соединении. Причина." + resp.StatusDescription);
            resp.Close();
            return false;
        }
        #endregion

        /// <summary>
        /// Sets the method, keep-alive, an optional proxy and the ED-Login and ED-Pass headers of
        /// the current user. With useZip it also adds Content-Encoding gzip and its own User-Agent.
        /// A header error is only logged, so the request still goes out without the remaining
        /// headers.
        /// </summary>
        private void InitHTTP(ref System.Net.HttpWebRequest req, string method, bool useZip = false)
        {
            req.Method = method;
            req.KeepAlive = true;
            if (Config.Instance.useProxy)
            {
                req.Proxy = new System.Net.WebProxy(Config.Instance.m_sPROXY_Server, Config.Instance.proxyPort);
                if (Config.Instance.m_sPROXY_User != "")
                {
                    // With useNTLM, the process's own Windows credentials go to the proxy and the
                    // stored proxy login is not used. When no proxy user name is set, no proxy
                    // credentials are added at all.
                    if (Config.Instance.useNTLM)
                    {
                        req.Proxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                    else
                    {
                        req.Proxy.Credentials = new System.Net.NetworkCredential(Config.Instance.m_sPROXY_User, Config.Instance.m_sPROXY_Password);
                    }
                }
            }

            try
            {
                // Авторизация
                req.Headers.Add("ED-Login:" + Config.Instance.userList[currentUser].userName);
                // Headers.Add(string) parses a "name:value" line and throws when the value holds
                // characters not allowed in a header. That lands in the catch below.
                req.Headers.Add("ED-Pass:" + Config.Instance.userList[currentUser].userPassword);

                if (useZip)
                {
                    req.Headers.Add("Content-Encoding: gzip");
                    req.UserAgent = "xmlsign2+gzip";
                }
            }
            catch (Exception ex)
            {
                WriteLog("Ошибка при формировании запроса по логину [" +
                         Config.Instance.userList[currentUser].userName +
                         "]. Проверьте логин и пароль. Информация об ошибке " + ex.Message);
            }
        }

        #region Action_Thread
        // Обработка событий
        public void Timer_Tick(System.Object sender, EventArgs e)
        {
            // Запускаем самостоятельный поток
            if (mainThread != null)
            {
                // Elapsed fires on a thread-pool thread. A tick that finds the previous
                // MainProcedure still alive does nothing, so a slow pass pushes the next one back
                // to a later tick.
                if (!mainThread.IsAlive)
                {
                    mainThread = new Thread(new ThreadStart(MainProcedure));
                    mainThread.Start();
                }
            }
            else
            {
                mainThread = new Thread(new ThreadStart(MainProcedure));
                mainThread.Start();
            }
        }

        /// <summary>
        /// Walks the user list in order. For each active user it handles server switching, sets
        /// currentUser, then sends, lists, downloads and checks announcements in that fixed order.
        /// An exception ends the whole pass, so the remaining users wait for the next tick.
        /// </summary>
        private void MainProcedure()
        {
            try
            {
                edUser curUser;
                bool haveActiveUser = false;

                for (int i = 0; i < Config.Instance.userList.Count; i++)
                {
                    if (Config.Instance.userList[i].isActiveUser)
                    {
                        haveActiveUser = true;

                        curUser = Config.Instance.userList[i];
                        // A result of 1 switches this user's server through ChangeED2Server and
                        // announces it, 2 is only logged, and any other value changes nothing.
                        switch (Config.Instance.NeedChangeServer(i))
                        {
                            case 1:
                                Config.Instance.ChangeED2Server(i);
                                WriteLog("Переключение на дублирующий сервер: " + Config.Instance.GetCurrentED2Server(i));
                                this.ShowBalloon("Смена сервера", "Переключение на дублирующий сервер: " + Config.Instance.GetCurrentED2Server(i));
                                break;
                            case 2:
                                WriteLog("При выборе сервера произошла ошибка.");
                                break;
                            default:
                                break;
                        }

                        // currentUser must be set before the calls below, because each one reads
                        // its folders, credentials and server through it. CheckList's result is
                        // not needed, since GetDocsAndWriteIn does nothing with an empty list.
                        currentUser = i;

                        WriteLog("Адрес сервера: {0}".FormatWith(Config.Instance.GetCurrentED2Server(currentUser)));
                        WriteLog("Загрузка данных {0} по логину [{1}]".FormatWith(curUser.description.ToUpper(), curUser.userName));

                        // Посылаем из исходящей папки
                        ReadOutAndSend();

                        // Получаем список новых сообщений
                        CheckList();

                        // Если нужно, загружаем сообщения
                        GetDocsAndWriteIn();

                        // Проверка наличия уведомлений
                        if (Config.Instance.showEdMessage && !this.showNotifyWindow)
                        {
                            // Announcements are looked for only while none is shown, so at most
                            // one notifier is open across all users.
                            CheckEd2Messages();
                        }
                        WriteLog("\r\n");
                    }
                }

                if (!haveActiveUser)
                {
                    WriteLog("В программе нет активных пользователей.");
                    WriteLog("\r\n");
                }

            }
            catch (Exception ex)
            {
                this.WriteLog("При обработке произошла ошибка " + ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Looks in the current user's input folder for *.txt files and shows the first non-empty
        /// one in the notifier, keeping its path and text for the click handlers. A file that the
        /// handlers fail to delete is shown again on a later pass.
        /// </summary>
        private void CheckEd2Messages()
        {
            if (!Directory.Exists(Config.Instance.userList[currentUser].inputFolder))
            {
                WriteLog("Нет доступа к директории: " + Config.Instance.userList[currentUser].inputFolder);
                return;
            }

            DirectoryInfo di = new DirectoryInfo(Config.Instance.userList[currentUser].inputFolder);
            FileInfo[] fis;

            fis = di.GetFiles("*.txt");

            if (fis.Length > 0)
            {
                WriteLog("Объявления от оператора ЭД2: " + fis.Length.ToString());
            }

            foreach (FileInfo fi in fis)
            {
                this.currentNotifFile = Config.Instance.userList[currentUser].inputFolder + fi.Name;
                // Code page 1251 matches the encoding GtDocs used when it wrote .txt downloads.
                StreamReader reader = new StreamReader(this.currentNotifFile, Encoding.GetEncoding(1251));

                this.currentNotifText = reader.ReadToEnd();
                reader.Close();

                // An empty announcement file is never shown or deleted, so it is read again on
                // every run; the next file is looked at instead.
                if (this.currentNotifText.Length > 0)
                {
                    // From the worker thread, Invoke runs ShowEdMSGNotif on the notifier's UI
                    // thread and blocks until it returns.
                    if (this.taskbarNotifier1.InvokeRequired)
                        this.taskbarNotifier1.Invoke(new ShowNotifDelegate(this.ShowEdMSGNotif), new object[] { "Прочитать сообщение" });
                    else
                        ShowEdMSGNotif("Прочитать сообщение");
                    // Set only after the notifier is shown, so following passes skip
                    // CheckEd2Messages until a click handler clears it.
                    this.showNotifyWindow = true;
                    // Only the first non-empty announcement file is shown; the rest wait until
                    // this one is closed and its file deleted.
                    break;
                }
            }
        }

        #region Functions
        /// <summary>
        /// A balloon appears only when a tray icon was given to the constructor and showPopup is
        /// on. Otherwise the call does nothing.
        /// </summary>
        private void ShowBalloon(string n_sTitle, string n_sText)
        {
            if (notifyIcon != null && Config.Instance.showPopup)
            {
                notifyIcon.ShowBalloonTip(20, n_sTitle, n_sText, System.Windows.Forms.ToolTipIcon.Info);
            }

        }
        /// <summary>
        /// Writes a timestamped line to the log file when useLog is on, even for blank messages. A
        /// blank or whitespace-only message then puts only a line break into the text box. Any
        /// other message gets the same timestamp there and may be added to sendLoadInfo.
        /// </summary>
        private void WriteLog(string nStr)
        {
            if (Config.Instance.useLog)
            {
                // Both branches open a writer that is closed again right after one line, so the
                // log file is never held open between calls.
                if (!System.IO.File.Exists(appLog))
                    m_iLogFile = new StreamWriter(appLog);
                else
                    m_iLogFile = System.IO.File.AppendText(appLog);

                m_iLogFile.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + "    " + nStr); 
                m_iLogFile.Close();
            }

            if (nStr.Trim().Length == 0)
            {
                if (txtErrList != null)
                {
                    if (this.txtErrList.InvokeRequired)
                        this.txtErrList.Invoke(new WriteTextDelegate(this.WriteTextToMainFormThead), new object[] { "\r\n" });
                    else
                        WriteTextToMainFormThead("\r\n");
                }
            }
            else
            {
                if(accumSendLoadInfo)
                this.sendLoadInfo = this.sendLoadInfo + DateTime.Now.ToString("HH:mm:ss") + " " + nStr +"\r\n";
                if (txtErrList != null)
                {
                    if (this.txtErrList.InvokeRequired)
                    {
                        // Exceptions from Invoke, such as an ObjectDisposedException when the form
                        // has been disposed, are swallowed, so logging never stops the worker
                        // thread.
                        try
                        {
                            this.txtErrList.Invoke(new WriteTextDelegate(this.WriteTextToMainFormThead), new object[] { DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + "    " + nStr + "\r\n" });
                        }
                        catch
                        {
                        }
                    }
                    else
                        WriteTextToMainFormThead(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + "    " + nStr + "\r\n");
                }
            }
        }

        /// <summary>
        /// Makes only the close button and the content clickable, keeps the notifier up while the
        /// mouse is over it, and shows it with the given text as content. The three numbers go to
        /// TaskbarNotifier.Show unchanged.
        /// </summary>
        private void ShowEdMSGNotif(string iStr)
        {
            taskbarNotifier1.CloseClickable = true;
            taskbarNotifier1.TitleClickable = false;
            taskbarNotifier1.ContentClickable = true;
            taskbarNotifier1.EnableSelectionRectangle = true;
            taskbarNotifier1.KeepVisibleOnMousOver = true;
            taskbarNotifier1.ReShowOnMouseOver = true;

            taskbarNotifier1.Show("Объявление от оператора ЭД2", iStr, 500, 50000000, 500);
        }

        /// <summary>
        /// Must run on the UI thread, which WriteLog arranges through Invoke. Once the box holds
        /// more than 300 lines it is cleared before appending, so the shown log stays short.
        /// </summary>
        private void WriteTextToMainFormThead(string iStr)
        {
            if (this.txtErrList != null)
            {
                if (this.txtErrList.Lines.Length > 300)
                    this.txtErrList.Clear();
                try
                {
                    this.txtErrList.AppendText(iStr);
                }
                catch
                {
                }
            }
                
        }

        #endregion

        #region Notify_Window_Machine

        /// <summary>
        /// Closing the notifier dismisses the announcement. The flag is cleared so MainProcedure
        /// looks again, and the file is deleted so it is not shown a second time.
        /// </summary>
        private void CloseClick(object obj, EventArgs ea)
        {
            //Close_Current_Content
            this.showNotifyWindow = false;
            if (System.IO.File.Exists(this.currentNotifFile))
            {
                try
                {
                    System.IO.File.Delete(this.currentNotifFile);
                }
                catch
                {
                    WriteLog("Ошибка удаления файла " + this.currentNotifFile + ". Проверьте права доступа к файлу.");
                }
            }
        }
        /// <summary>
        /// Does nothing, and ShowEdMSGNotif turns title clicks off anyway.
        /// </summary>
        private void TitleClick(object obj, EventArgs ea)
        {
        }
        /// <summary>
        /// Shows the announcement in the modal dialog, as RTF when it parses and as plain text
        /// otherwise. Once the dialog closes it hides the notifier and deletes the file.
        /// </summary>
        private void ContentClick(object obj, EventArgs ea)
        {
            try
            {
                // If the Rtf setter throws because the text is not valid RTF, the same text is
                // shown as plain text.
                this.ifrmNotifMessages.txtInfoText.Rtf = this.currentNotifText;
            }
            catch
            {
                this.ifrmNotifMessages.txtInfoText.Text = this.currentNotifText;
            }
            // ShowDialog blocks this handler until the user closes the dialog, so hiding the
            // notifier and deleting the file wait until then.
            this.ifrmNotifMessages.ShowDialog();
            this.taskbarNotifier1.Hide();
            // Попытка удалить файл. иначе при каждом запуске сообщение будет на экранеы
            if (System.IO.File.Exists(this.currentNotifFile))
            {
                try
                {
                    System.IO.File.Delete(this.currentNotifFile);
                }
                catch
                {
                    WriteLog("Ошибка удаления файла " + this.currentNotifFile + ". Проверьте права доступа к файлу.");
                }
            }
            // The flag is cleared only after the dialog has closed, so no new announcement is
            // looked up while one is still being read.
            this.showNotifyWindow = false;
        }
        #endregion
    }
}
