/*
 * Holds the sender's settings in one shared object and moves them between settings.xml, the fields
 * and the settings form. Instance creates the object on first use and prefers files under
 * Const.App.SETTINGS_PATH to those in the startup folder, but only LoadSettings fills the fields
 * from the file, and SaveSettings writes the same set of elements back. SetSetttingsToForm and
 * SetSettingsToClass copy values into and out of frmSettings, and SetSettingsToClass rebuilds
 * userList from the user grid. The per-user server methods index into userList and find the user's
 * operator in edOperatorList by name. They keep a connection-error counter on that operator, which
 * NeedChangeServer compares with maxAttempt, and ChangeED2Server asks the operator for its next
 * URL.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using ed2service;
namespace ed2sender
{
  public class Config
  {
    public ArrayList serverList = new ArrayList();				// список серверов ed2
    public int receivePeriod = 60;	  // период опроса в секундах
    public int timeOut = 100000;  		// таймаут соединения
    
    public string fromSMS;
    
    // SMTP port
    public int smtpPort = 25;
    // POP port
    public int popPort = 110;
    
    
    public int currentEdServer = 0;    //1 - ЭД, 0 - ТР
    public string m_sED2_ServerTmp;
    
    
    /// <summary>
    /// The nUserID taken by the server methods is a position in this list. LoadSettings and
    /// SetSettingsToClass clear and rebuild it, so an index is only meaningful for the list built
    /// by the last of those calls.
    /// </summary>
    public System.Collections.Generic.List<edUser> userList = new System.Collections.Generic.List<edUser>();

    /// <summary>
    /// Built once in the constructor; neither LoadSettings nor SaveSettings reads or writes
    /// operators.xml.
    /// </summary>
    public EdOperatorList edOperatorList;
    
    public string m_sPROXY_Server;
    public string m_sPROXY_User;
    public string m_sPROXY_Password;
    public string m_sBackUpFolder;
    public string m_OutFolder;
    public string m_InFolder;
    
    /// <summary>
    /// Chosen once in the constructor, so SaveSettings writes to the same file LoadSettings read.
    /// </summary>
    public string settingFileName;
    
    public bool useProxy = false;
    public bool showPopup = false;
    public bool m_bBackUpMessages = false;
    public bool useLog = false;
    public bool useNTLM = false;
    public bool showEdMessage = false;
    /// <summary>
    /// Set to true only when SaveSettings cannot write the file, just before Application.Exit is
    /// requested.
    /// </summary>
    public bool exitFromAppWhenError = false;
    
    public bool mailServer;
    
    public bool useMailLog = false;

    public bool useZip = false;
    
    /// <summary>
    /// Has no initializer, so it stays 0 until a PROXYPORT element or the form supplies a value.
    /// </summary>
    public int proxyPort;

    public Config()
    {
      //получаем путь к файлу с настройками
      settingFileName = Path.Combine(Application.StartupPath, "settings.xml");
      // A list for the startup-folder operators.xml is built first and replaced below only if
      // SETTINGS_PATH holds its own copy, so the operator file and the settings file are each
      // chosen independently of the other.
      edOperatorList = new EdOperatorList(Path.Combine(Application.StartupPath,"operators.xml"));
      // Only the path is decided here; nothing is read from settings.xml until LoadSettings runs.
      if(File.Exists(Path.Combine(Const.App.SETTINGS_PATH,"settings.xml")))
      {
          settingFileName = Path.Combine(Const.App.SETTINGS_PATH,"settings.xml");
      }
      if(File.Exists(Path.Combine(Const.App.SETTINGS_PATH, "operators.xml")))
      {
          edOperatorList = new EdOperatorList(Path.Combine(Const.App.SETTINGS_PATH, "operators.xml"));
      }
      exitFromAppWhenError = false;
    }
    private static Config instance;
    /// <summary>
    /// The object is created on the first read and the same object is returned afterwards. Creating
    /// it does not call LoadSettings, so the settings fields hold their initializer values until
    /// that call.
    /// </summary>
    public static Config Instance
    {
      get
      {
        if (instance==null)
        {
          instance = new Config();
        }
        return instance;
      }
      
    }
    
    /// <summary>
    /// The user's current operator URL is joined with its endpoint. When the user has no operator,
    /// or one missing from operators.xml, a fixed text comes back instead of a URL, so callers
    /// cannot tell the two cases apart by type. An out-of-range nUserID throws.
    /// </summary>
    public string GetCurrentED2Server(int nUserID)
    {
        if (userList[nUserID].edOperatorName != "")
        {
            EdOperator edOperator = edOperatorList.GetOperatorByName(userList[nUserID].edOperatorName);
            // The two parts are joined as they stand, with no separator added, so any slash
            // between them must come from currentURL or urlPoint.
            if (edOperator != null)
              return edOperator.currentURL + edOperator.urlPoint;
        }
        return "ED2 server not found";
      
    }
    
    public void increaseServerAttemtCount(int nUserID)
    {
        // A user with an empty OPERATOR entry has no counter, and the method then does nothing.
        if (userList[nUserID].edOperatorName != "")
        {
            // The lookup refreshes the user's edOperator reference before the counter is touched.
            // That way the count belongs to the operator currently named in the settings, not to
            // an operator assigned earlier. An operator missing from operators.xml has no counter.
            if (edOperatorList.GetOperatorByName(userList[nUserID].edOperatorName, ref userList[nUserID].edOperator))
              userList[nUserID].edOperator.errorConnectionCount += 1;
        }
    }
    
    /// <summary>
    /// Sets the counter of the user's operator back to zero, after the same lookup that refreshes
    /// edOperator. NeedChangeServer then returns 0 for that operator until errors again exceed
    /// maxAttempt.
    /// </summary>
    public void clearServerAttemtCount(int nUserID)
    {
        if (userList[nUserID].edOperatorName != "")
        {
            edOperatorList.GetOperatorByName(userList[nUserID].edOperatorName, ref userList[nUserID].edOperator);
            
            userList[nUserID].edOperator.errorConnectionCount = 0;
        }
    }
    /// <summary>
    /// Refreshes the user's edOperator and calls GetNextUrl on it. GetCurrentED2Server builds its
    /// result from that operator's currentURL. Nothing happens for an empty operator name.
    /// </summary>
    public void ChangeED2Server(int nUserID)
    {
        if (userList[nUserID].edOperatorName != "")
        {
            edOperatorList.GetOperatorByName(userList[nUserID].edOperatorName, ref userList[nUserID].edOperator);
          
            userList[nUserID].edOperator.GetNextUrl();
        }
    }
    
    /// <summary>
    /// Returns 1 when the user's operator should move to another URL, 0 when it should not or the
    /// user has no operator, and 2 when the check itself throws.
    /// </summary>
    public int NeedChangeServer(int nUserID)
    {
        try
        {
            if (userList[nUserID].edOperatorName != "")
            {
                edOperatorList.GetOperatorByName(userList[nUserID].edOperatorName, ref userList[nUserID].edOperator);
                
                // The count must be strictly greater than maxAttempt, and there must be another
                // URL to move to. Example: with maxAttempt 3 and two URLs, a count of 4 gives 1
                // and a count of 3 gives 0. With a single URL the result is 0 whatever the count.
                if ((userList[nUserID].edOperator.errorConnectionCount > userList[nUserID].edOperator.maxAttempt) && userList[nUserID].edOperator.urlList.Count > 1)
                    return 1;
                else
                    return 0;
            }
        }
        catch
        {
            // Any exception, such as an nUserID outside userList, turns into the result 2 and is
            // not passed on.
            return 2;
        }
        return 0;
      
        
    }
    
    /// <summary>
    /// When the file is present but has no RECEIVEPERIOD or TIMEOUT element, those fields are set
    /// to 20 and 1000000, not to their initializers of 60 and 100000. Every other absent element
    /// leaves its field as it is, which after an earlier call is the value loaded then.
    /// </summary>
    public void LoadSettings()
    {
      XmlDocument xdoc = new XmlDocument();
      
      try
      { 
        xdoc.Load(settingFileName);
      }
      catch{}
      
      // A missing or malformed file is ignored by the empty catch above and leaves the document
      // empty, so every field keeps its initializer value. The root element is read whether or
      // not the file starts with an XML declaration.
      if(xdoc.ChildNodes.Count>0)
      {
        // A bad int or bool keeps that field's previous value and a user that cannot be read is
        // skipped; the later settings and users still load.
        try
        {
          //получаем период
          if(xdoc.DocumentElement["RECEIVEPERIOD"]!=null)
            receivePeriod = ParseSetting(xdoc.DocumentElement["RECEIVEPERIOD"], receivePeriod, int.Parse);
          else
            receivePeriod = 20;
          
          //получаем таймаут
          if(xdoc.DocumentElement["TIMEOUT"]!=null)
            timeOut = ParseSetting(xdoc.DocumentElement["TIMEOUT"], timeOut, int.Parse);
          else
            timeOut = 1000000;
          
          //получаем ключик использования прокси
          if(xdoc.DocumentElement["USEPROXY"]!=null)
            useProxy = ParseSetting(xdoc.DocumentElement["USEPROXY"], useProxy, bool.Parse);
          
          // Without this element proxyPort keeps its current value, which is 0 on a first load.
          if(xdoc.DocumentElement["PROXYPORT"]!=null)
            proxyPort = ParseSetting(xdoc.DocumentElement["PROXYPORT"], proxyPort, int.Parse);
          
          //получаем прокси сервер
          if(xdoc.DocumentElement["PROXYSERVER"]!=null)
            m_sPROXY_Server = xdoc.DocumentElement["PROXYSERVER"].InnerText;
          
          //получаем пользователя прокси сервера
          if(xdoc.DocumentElement["PROXYUSER"]!=null)
            m_sPROXY_User = xdoc.DocumentElement["PROXYUSER"].InnerText;
          
          //получаем пароль прокси
          if(xdoc.DocumentElement["PROXYPASSWORD"]!=null)
            m_sPROXY_Password = xdoc.DocumentElement["PROXYPASSWORD"].InnerText;
          
          //получаем showBackupMsgs
          if(xdoc.DocumentElement["ISBACKUPMESSAGES"]!=null)
            m_bBackUpMessages = ParseSetting(xdoc.DocumentElement["ISBACKUPMESSAGES"], m_bBackUpMessages, bool.Parse);
          
          //получаем backUpFolder
          if(xdoc.DocumentElement["BACKUPFOLDER"]!=null)
            m_sBackUpFolder = xdoc.DocumentElement["BACKUPFOLDER"].InnerText;
          
          //получаем showPopup
          if(xdoc.DocumentElement["SHOWPOPUP"]!=null)
            showPopup = ParseSetting(xdoc.DocumentElement["SHOWPOPUP"], showPopup, bool.Parse);
          
          //получаем useLog
          if(xdoc.DocumentElement["USELOG"]!=null)
            useLog = ParseSetting(xdoc.DocumentElement["USELOG"], useLog, bool.Parse);
          
          //получаем useNTLM
          if(xdoc.DocumentElement["USENTLM"]!=null)
            useNTLM = ParseSetting(xdoc.DocumentElement["USENTLM"], useNTLM, bool.Parse);
          
          //получаем inFolder
          if(xdoc.DocumentElement["INFOLDER"]!=null)
            m_InFolder = xdoc.DocumentElement["INFOLDER"].InnerText;
          
          //получаем outFolder
          if(xdoc.DocumentElement["OUTFOLDER"] != null)
            m_OutFolder = xdoc.DocumentElement["OUTFOLDER"].InnerText;
          
          // получаем useZip
          if(xdoc.DocumentElement["USEZIP"] != null)
            useZip = ParseSetting(xdoc.DocumentElement["USEZIP"], useZip, bool.Parse);
          
          if(xdoc.DocumentElement["SHOWEDMSG"]!=null)
            showEdMessage = ParseSetting(xdoc.DocumentElement["SHOWEDMSG"], showEdMessage, bool.Parse);
          
          if(xdoc.DocumentElement["USEMAILSERVER"]!=null)
            mailServer = ParseSetting(xdoc.DocumentElement["USEMAILSERVER"], mailServer, bool.Parse);
          
          // Ports get no range check: any value int.Parse accepts, including 0 or a negative
          // number, is stored.
          if(xdoc.DocumentElement["SMTPPORT"]!=null)
            smtpPort = ParseSetting(xdoc.DocumentElement["SMTPPORT"], smtpPort, int.Parse);
          
          if(xdoc.DocumentElement["POPPORT"]!=null)
            popPort = ParseSetting(xdoc.DocumentElement["POPPORT"], popPort, int.Parse);
          
          if(xdoc.DocumentElement["USEMAILLOG"]!=null)
            useMailLog = ParseSetting(xdoc.DocumentElement["USEMAILLOG"], useMailLog, bool.Parse);
          
          //получаем список пользователей
          userList.Clear();
          // userList was cleared just above, so a file without USERS leaves no users at all, and
          // users from an earlier call are never kept.
          if(xdoc.DocumentElement["USERS"]!=null)
          {
            // Every child node of USERS is tried, whatever its name. A comment or text child has
            // no NAME element, so it throws NullReferenceException and is skipped.
            for(int i=0;i<xdoc.DocumentElement["USERS"].ChildNodes.Count;i++)
            {
              // NAME, PASSW, NOTACTIVE, INPATH and OUTPATH are required; a user without one is skipped.
              try
              {
                // NOTACTIVE's text becomes isActiveUser, and a value bool.Parse rejects gives
                // false. Name, password and participant id are trimmed, but the paths are kept as
                // written; SetSettingsToClass, by contrast, trims them and adds a trailing
                // backslash.
                userList.Add(new edUser
                {
                  userName = xdoc.DocumentElement["USERS"].ChildNodes[i]["NAME"].InnerText.Trim(),
                  userPassword = xdoc.DocumentElement["USERS"].ChildNodes[i]["PASSW"].InnerText.Trim(),
                  isActiveUser = ParseSetting(xdoc.DocumentElement["USERS"].ChildNodes[i]["NOTACTIVE"], false, bool.Parse),
                  inputFolder = xdoc.DocumentElement["USERS"].ChildNodes[i]["INPATH"].InnerText,
                  outputPath = xdoc.DocumentElement["USERS"].ChildNodes[i]["OUTPATH"].InnerText,
                  edOperatorName = (xdoc.DocumentElement["USERS"].ChildNodes[i]["OPERATOR"] == null)?"":xdoc.DocumentElement["USERS"].ChildNodes[i]["OPERATOR"].InnerText,
                  description = (xdoc.DocumentElement["USERS"].ChildNodes[i]["DESCRIPTION"] == null)?"":xdoc.DocumentElement["USERS"].ChildNodes[i]["DESCRIPTION"].InnerText,
                  partipiantId = (xdoc.DocumentElement["USERS"].ChildNodes[i]["PARTIPIANTID"] == null)?"":xdoc.DocumentElement["USERS"].ChildNodes[i]["PARTIPIANTID"].InnerText.Trim()
                });
              }
              catch(NullReferenceException) { }
            }
          }
        }
        catch{ }
      }
    }
    /// <summary>
    /// Значение настройки, которое не разбирается, оставляет полю прежнее значение
    /// </summary>
    internal static T ParseSetting<T>(XmlNode node, T current, Func<string, T> parse)
    {
      // Only FormatException and OverflowException are absorbed. A null node's
      // NullReferenceException passes on, which is how a user without NOTACTIVE ends up skipped.
      // Example: a TIMEOUT of "abc" or "99999999999" (above int.MaxValue) keeps the current
      // timeOut. bool.Parse accepts the "True" and "False" that SaveSettings writes, in any case.
      try
      {
        return parse(node.InnerText);
      }
      catch(Exception ex) when (ex is FormatException || ex is OverflowException)
      {
        return current;
      }
    }
    /// <summary>
    /// Builds a new document from the fields alone and overwrites settingFileName, so nothing from
    /// the existing file is kept. Every element LoadSettings reads is written here. The order
    /// differs, which does not matter because LoadSettings finds elements by name. fromSMS,
    /// currentEdServer, m_sED2_ServerTmp and serverList are not written.
    /// </summary>
    public void SaveSettings()
    {
      XmlDocument xdoc = new XmlDocument();
      XmlNode xdocNode = xdoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
      xdoc.AppendChild(xdocNode);
      
      xdocNode = xdoc.CreateElement("", "SETTINGS", "");
      xdoc.AppendChild(xdocNode);
      
      //запись периода
      XmlNode node = xdoc.CreateElement("","RECEIVEPERIOD","");
      node.InnerText = receivePeriod.ToString();
      // Item(1) is the SETTINGS root only because the declaration was appended first as Item(0).
      // Appending anything before the root would make these calls target the wrong node.
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись таймаута
      node = xdoc.CreateElement("","TIMEOUT","");
      node.InnerText = timeOut.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись ключика использования прокси сервера
      node = xdoc.CreateElement("","USEPROXY","");
      node.InnerText = useProxy.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись прокси сервера
      node = xdoc.CreateElement("","PROXYSERVER","");
      node.InnerText = m_sPROXY_Server;
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись пользователя прокси сервера
      node = xdoc.CreateElement("","PROXYUSER","");
      node.InnerText = m_sPROXY_User;
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись порта прокси сервера
      node = xdoc.CreateElement("","PROXYPORT","");
      node.InnerText = proxyPort.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);

      //запись пароля прокси сервера
      node = xdoc.CreateElement("","PROXYPASSWORD","");
      node.InnerText = m_sPROXY_Password;
      xdoc.ChildNodes.Item(1).AppendChild(node);

      //запись ключа showPopup
      node = xdoc.CreateElement("","SHOWPOPUP","");
      node.InnerText = showPopup.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись ключа useLog
      node = xdoc.CreateElement("","USELOG","");
      node.InnerText = useLog.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      // запись ключа useZip
      node = xdoc.CreateElement("", "USEZIP", "");
      node.InnerText = this.useZip.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись ключа useNTLM
      node = xdoc.CreateElement("","USENTLM","");
      node.InnerText = useNTLM.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      // запись пути входящих
      node = xdoc.CreateElement("", "INFOLDER", "");
      node.InnerText = this.m_InFolder;
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      // запись пути исходящих
      node = xdoc.CreateElement("", "OUTFOLDER", "");
      node.InnerText = this.m_OutFolder;
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись ключа showEdMessage
      node = xdoc.CreateElement("", "SHOWEDMSG", "");
      node.InnerText = this.showEdMessage.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись ключа резервного копирования
      node = xdoc.CreateElement("","ISBACKUPMESSAGES","");
      node.InnerText = m_bBackUpMessages.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись пути резервного копирования
      node = xdoc.CreateElement("","BACKUPFOLDER","");
      node.InnerText = m_sBackUpFolder;
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись ключа отправки по почтовому серверу
      node = xdoc.CreateElement("","USEMAILSERVER","");
      node.InnerText = mailServer.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);

      // запись SMTP порта
      node = xdoc.CreateElement("","SMTPPORT","");
      node.InnerText = smtpPort.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      // запись POP порта
      node = xdoc.CreateElement("","POPPORT","");
      node.InnerText = popPort.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись ключа использования входа в почтовый сервер
      node = xdoc.CreateElement("","USEMAILLOG","");
      node.InnerText = useMailLog.ToString();
      xdoc.ChildNodes.Item(1).AppendChild(node);
      
      //запись списка пользователей
      XmlNode usersNode = xdoc.CreateElement("","USERS","");
      for(int i=0;i<userList.Count;i++)
      {
        
        node = xdoc.CreateElement("","USER","");
        XmlNode subNode = xdoc.CreateElement("","NAME","");
        subNode.InnerText = userList[i].userName.Trim();
        node.AppendChild(subNode);
        subNode = xdoc.CreateElement("","PASSW","");
        subNode.InnerText = userList[i].userPassword.Trim();
        node.AppendChild(subNode);
        subNode = xdoc.CreateElement("","NOTACTIVE","");
        // isActiveUser is stored under NOTACTIVE, matching the element LoadSettings reads it back
        // from.
        subNode.InnerText = userList[i].isActiveUser.ToString();
        node.AppendChild(subNode);
        subNode = xdoc.CreateElement("","INPATH","");
        subNode.InnerText =userList[i].inputFolder;
        node.AppendChild(subNode);
        subNode = xdoc.CreateElement("","OUTPATH","");
        subNode.InnerText =userList[i].outputPath;
        node.AppendChild(subNode);
        subNode = xdoc.CreateElement("","OPERATOR","");
        subNode.InnerText = userList[i].edOperatorName;
        node.AppendChild(subNode);
        subNode = xdoc.CreateElement("", "PARTIPIANTID", "");
        subNode.InnerText = userList[i].partipiantId.Trim();
        node.AppendChild(subNode);
        subNode = xdoc.CreateElement("","DESCRIPTION","");
        subNode.InnerText = userList[i].description;
        node.AppendChild(subNode);
        
        usersNode.AppendChild(node);
      }
      // An empty userList still writes an empty USERS element.
      xdoc.ChildNodes.Item(1).AppendChild(usersNode);
      
      //запись файла настроек
      try
      {
        xdoc.Save(settingFileName);
      }
      catch
      {
        // The message names the folder of settingFileName. Application.Exit only asks the
        // application to close and does not end this method, so control still returns to the
        // caller after the flag is set.
        MessageBox.Show("Во время записи настроек программы произошла ошибка. Проверьте права доступа к папке "+Path.GetDirectoryName(settingFileName)+" . Приложение будет закрыто.",
          "Настройка программы",MessageBoxButtons.OK, MessageBoxIcon.Error);
        exitFromAppWhenError = true;
        Application.Exit();
      }
    }
    /// <summary>
    /// Copies the fields into the form's controls. SMTP and POP ports, mailServer, useMailLog and
    /// the in and out folders are not shown here and not read back by SetSettingsToClass, so a trip
    /// through the form leaves them unchanged.
    /// </summary>
    public void SetSetttingsToForm(frmSettings n_iSettings)
    {
      n_iSettings.txtReceivePeriod.Text = receivePeriod.ToString();
      n_iSettings.txtTimeOut.Text = timeOut.ToString();
      
      n_iSettings.chkHavaAProxy.Checked = useProxy;
      
      n_iSettings.chkShowPopup.Checked = showPopup;
      n_iSettings.chUseLog.Checked = useLog;
      n_iSettings.cbUseNTLM.Checked = useNTLM;
      
      n_iSettings.chkIsBackUpMessages.Checked = m_bBackUpMessages;
      n_iSettings.txtBackUpFolder.Text = m_sBackUpFolder;
      
      // The proxy group can be edited only while a proxy is in use.
      n_iSettings.grpProxy.Enabled = useProxy;
      n_iSettings.chShowEDMSG.Checked = showEdMessage;
      n_iSettings.txtProxyPort.Text = proxyPort.ToString();
      n_iSettings.txtProxyAddr.Text = m_sPROXY_Server;
      n_iSettings.txtProxyUser.Text = m_sPROXY_User;
      n_iSettings.txtProxyPassw.Text = m_sPROXY_Password;
      n_iSettings.cbUseZip.Checked = useZip;
      
      //вывод списка
      n_iSettings.dataGridViewUsers.Rows.Clear();
      for(int i=0;i<userList.Count;i++)
      {
        // Rows.Add fills cells by column position, so these values must stay in the grid's column
        // order, with the empty strings filling the columns in between. SetSettingsToClass reads
        // the same cells back by column name, including the trailing edOperatorName. The seventh
        // cell holds the operator's display text from GetLKText.
        n_iSettings.dataGridViewUsers.Rows.Add(
          n_iSettings.imageList.Images["user"],
          userList[i].description,
          "",
          userList[i].userName,
          userList[i].userPassword,
          userList[i].partipiantId,
          userList[i].isActiveUser,
          edOperatorList.GetLKText(userList[i].edOperatorName),
          userList[i].PackageCnt,
          userList[i].inputFolder,
          "",
          userList[i].outputPath,
          "",
          n_iSettings.imageList.Images["server"],
          userList[i].edOperatorName
        );
      }
      
      n_iSettings.dataGridViewOperators.Rows.Clear();
      foreach(EdOperator edOperator in edOperatorList.operators)
      {
        // Each operator is shown with its name and the URL it currently uses.
        n_iSettings.dataGridViewOperators.Rows.Add(n_iSettings.imageList.Images["server"], edOperator.name, edOperator.currentURL);
      }
    }
    /// <summary>
    /// Maps a fixed set of five id strings to display names. Any other id, null included, gives an
    /// empty string.
    /// </summary>
    public string GetOperatorName(string operID)
    {
      switch(operID)
      {
        case "5":
          return "ИНФОТЕХ";
        case "1":
          return "ИНФОДЕК";
        case "2":
          return "НТССОФТ";
        case "6":
          return "МСИС";
        case "77":
          return "СКС ЭЛЕКТРОНБРОКЕР";
        default:
          return "";
          
      }
    }
    /// <summary>
    /// Trims the text and appends a backslash unless it already ends in one. Example: " C:\in "
    /// becomes "C:\in\", "C:\in\" stays as it is, and an empty or all-space string comes back
    /// empty.
    /// </summary>
    public string IncludeTrBackslash(string iStr)
    {
      iStr=iStr.Trim();
      if(iStr.Length>0 && iStr.Substring(iStr.Length-1,1)!="\\")
        iStr+="\\";
      return iStr;
    }
    /// <summary>
    /// A text field that int.Parse rejects throws out of this method. Fields assigned before it are
    /// then already changed and later ones keep their old values; a bad timeout, for example,
    /// leaves the new receivePeriod but the old proxy settings.
    /// </summary>
    public void SetSettingsToClass(frmSettings n_iSettings)
    {
      receivePeriod = int.Parse(n_iSettings.txtReceivePeriod.Text);
      timeOut = int.Parse(n_iSettings.txtTimeOut.Text);
      
      useProxy = n_iSettings.chkHavaAProxy.Checked;
      
      proxyPort = int.Parse(n_iSettings.txtProxyPort.Text);
      m_sPROXY_Server = n_iSettings.txtProxyAddr.Text;
      m_sPROXY_User = n_iSettings.txtProxyUser.Text;
      useZip = n_iSettings.cbUseZip.Checked;
      m_sPROXY_Password = n_iSettings.txtProxyPassw.Text;
      
      showPopup = n_iSettings.chkShowPopup.Checked;
      useLog = n_iSettings.chUseLog.Checked;
      useNTLM = n_iSettings.cbUseNTLM.Checked;
      showEdMessage = n_iSettings.chShowEDMSG.Checked;
      
      m_bBackUpMessages = n_iSettings.chkIsBackUpMessages.Checked;
      m_sBackUpFolder = IncludeTrBackslash(n_iSettings.txtBackUpFolder.Text);
      // The folder is created as soon as the form is read, even when m_bBackUpMessages is false.
      // An empty entry stays empty after IncludeTrBackslash, so nothing is created for it.
      if(m_sBackUpFolder.Trim()!="" && !Directory.Exists(m_sBackUpFolder))
        Directory.CreateDirectory(m_sBackUpFolder);
      
      // The list is rebuilt in grid row order. Login, password, active and folder cells must hold
      // values, with the active cell holding a bool, or the cast or ToString throws. Operator,
      // description and participant id may be empty, and they become "".
      userList.Clear();
      for(int i=0;i<n_iSettings.dataGridViewUsers.Rows.Count;i++)
        userList.Add( new edUser
          {
            userName = n_iSettings.dataGridViewUsers["loginColumn",i].Value.ToString().Trim(),
            userPassword = n_iSettings.dataGridViewUsers["passwordColumn",i].Value.ToString().Trim(),
            isActiveUser = (bool)n_iSettings.dataGridViewUsers["isActiveColumn",i].Value,
            inputFolder = IncludeTrBackslash(n_iSettings.dataGridViewUsers["inputFolderColumn",i].Value.ToString().Trim()),
            outputPath = IncludeTrBackslash(n_iSettings.dataGridViewUsers["outputFolderColumn",i].Value.ToString().Trim()),
            edOperatorName = (n_iSettings.dataGridViewUsers["edOperatorName",i].Value == null)?"":n_iSettings.dataGridViewUsers["edOperatorName",i].Value.ToString().Trim(),
            description = (n_iSettings.dataGridViewUsers["description",i].Value == null)?"":n_iSettings.dataGridViewUsers["description",i].Value.ToString().Trim(),
            partipiantId = (n_iSettings.dataGridViewUsers["partipiantID", i].Value == null)?"":n_iSettings.dataGridViewUsers["partipiantID", i].Value.ToString().Trim()
          });
    }
  }
}
