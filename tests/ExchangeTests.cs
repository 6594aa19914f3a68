/*
 * Runs the service build (reached through the svc alias) and the agent build of the same exchange
 * code against a local Ed2Server on port 18080, one test at a time. The fixture shares one
 * temporary work folder and each build's Config singleton across all tests. One-time setup starts
 * the server and loads both configs, and per-test setup empties every user's folders. Tests that
 * change the singletons reload the bundled settings.xml in a finally block, so later tests start
 * from the same settings.
 */
extern alias svc;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using NUnit.Framework;
using SvcConfig = svc::ed2service.Config;
using SvcExchange = svc::ed2service.ed2service;
using AgentConfig = ed2sender.Config;
using AgentExchange = ed2sender.ed2service;

namespace ed2tests
{
    // Runs both parts against the stand-in server from stubs/ on the port that stubs/operators.xml names.
    [TestFixture, NonParallelizable]
    public class ExchangeTests
    {
        /// <summary>
        /// Folder holding the test binaries and the settings.xml, operators.xml and users.txt files
        /// read from there.
        /// </summary>
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// work is this run's temporary root and the process's current directory. store is the
        /// folder the server is given for its per-user files.
        /// </summary>
        string work, store;

        [OneTimeSetUp]
        public void StartServer()
        {
            // A new GUID per run, so leftover files from an earlier run are never picked up.
            work = Path.Combine(Path.GetTempPath(), "ed2tests_" + Guid.NewGuid().ToString("N"));
            store = Path.Combine(work, "store");
            Directory.CreateDirectory(work);
            // Relative paths such as data/user1/OUT, used below and in the folder settings,
            // resolve under work from here on.
            Environment.CurrentDirectory = work;
            // Arguments are port, store folder and user file. A background thread does not keep
            // the test process alive after the run.
            var server = new Thread(() => Ed2Stub.Ed2Server.Main(new[] { "18080", store, Path.Combine(Bin, "users.txt") })) { IsBackground = true };
            server.Start();
            // A fixed one-second wait for the server to start listening, since nothing signals
            // that it is ready.
            Thread.Sleep(1000);
            SvcConfig.Instance.LoadSettings();
            // The agent config needs its settings path and operator list set before LoadSettings
            // reads them.
            AgentConfig.Instance.settingFileName = Path.Combine(Bin, "settings.xml");
            AgentConfig.Instance.edOperatorList = new ed2sender.EdOperatorList(Path.Combine(Bin, "operators.xml"));
            AgentConfig.Instance.LoadSettings();
        }

        [SetUp]
        public void Folders()
        {
            // Clears the server's files for each user and gives each user empty IN and OUT
            // folders, so counts asserted in one test are not affected by another.
            foreach (string user in new[] { "user1", "user2", "user3" })
            {
                if (Directory.Exists(Path.Combine(store, user))) Directory.Delete(Path.Combine(store, user), true);
                foreach (string dir in new[] { "IN", "OUT" })
                {
                    string path = Path.Combine(work, "data", user, dir);
                    if (Directory.Exists(path)) Directory.Delete(path, true);
                    Directory.CreateDirectory(path);
                }
            }
        }

        /// <summary>
        /// Writes a minimal XML document into a user's OUT folder. The path is relative, so it
        /// depends on the current directory set in StartServer.
        /// </summary>
        static void Out(string user, string name, string body)
        {
            File.WriteAllText(Path.Combine("data", user, "OUT", name), "<?xml version=\"1.0\"?><Doc><Body>" + body + "</Body></Doc>");
        }

        [Test]
        public void ServiceSendsGzipFetchesAndRemoves()
        {
            // Sends two XML files, an archive that is not a ZIP, and a real ZIP whose XML entry is
            // inside a subfolder. It then expects the receiver to get three documents.
            var exchange = new SvcExchange();
            Out("user1", "a1.XML", "Привет");
            Out("user1", "a2.XML", "second");
            File.WriteAllText("data/user1/OUT/bad.ZIP", "not an archive");
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create("data/user1/OUT/pack.ZIP")))
            {
                zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("docs/a3.XML"));
                byte[] doc = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><Doc><Body>zipped</Body></Doc>");
                zip.Write(doc, 0, doc.Length);
            }
            // currentUser indexes the loaded user list: 0 is user1 and 1 is user2.
            exchange.currentUser = 0;
            exchange.ReadOutAndSend();
            // With backups off, an archive that does not unpack stays where it was.
            Assert.That(Directory.GetFiles("data/user1/OUT").Select(Path.GetFileName), Is.EqualTo(new[] { "bad.ZIP" }));
            exchange.currentUser = 1;
            // True here means the server has documents waiting for user2.
            Assert.That(exchange.CheckList(), Is.True);
            exchange.GetDocsAndWriteIn();
            string[] got = Directory.GetFiles("data/user2/IN");
            Assert.That(got.Length, Is.EqualTo(3));
            // Checks that Cyrillic text is unchanged after being sent and fetched.
            Assert.That(got.Select(File.ReadAllText).Any(t => t.Contains("Привет")));
            // After fetching, the server's folder for user2 must be empty.
            Assert.That(Directory.GetFiles(Path.Combine(store, "user2")), Is.Empty);
        }

        [Test]
        public void ServiceWrongPasswordCountsAnAttemptAndLeavesTheFile()
        {
            var exchange = new SvcExchange();
            Out("user3", "c1.XML", "three");
            // Index 2 is user3. Per the test name, its password does not match the server.
            exchange.currentUser = 2;
            exchange.ReadOutAndSend();
            Assert.That(exchange.CheckList(), Is.False);
            Assert.That(File.Exists("data/user3/OUT/c1.XML"));
            // The cast uses the edUser type from the service assembly, which is different from the
            // agent's type of the same name.
            Assert.That(((svc::ed2sender.edUser)SvcConfig.Instance.m_alUsers[2]).edOperator.errorConnectionCount, Is.GreaterThan(0));
        }

        [Test]
        public void SettingsLoadPastBadValuesAndWithoutDeclaration()
        {
            string text = File.ReadAllText(Path.Combine(Bin, "settings.xml"));
            // Cutting the text at SETTINGS removes the XML declaration. TIMEOUT gets a non-numeric
            // value, and user1's NAME element is removed.
            text = text.Substring(text.IndexOf("<SETTINGS>")).Replace("<TIMEOUT>10000", "<TIMEOUT>ten").Replace("<NAME>user1</NAME>", "");
            File.WriteAllText(Path.Combine(work, "bad_settings.xml"), text);
            // Points both configs at the edited copy using one chained assignment.
            SvcConfig.Instance.m_SettingFileName = AgentConfig.Instance.settingFileName = Path.Combine(work, "bad_settings.xml");
            // Cleared first, so the later assertion shows that LoadSettings set it again.
            SvcConfig.Instance.m_bUseZip = AgentConfig.Instance.useZip = false;
            try
            {
                SvcConfig.Instance.LoadSettings();
                AgentConfig.Instance.LoadSettings();
                // 10000 is the value the file had before the edit.
                Assert.That(new[] { SvcConfig.Instance.timeOut, AgentConfig.Instance.timeOut }, Is.EqualTo(new[] { 10000, 10000 }));
                Assert.That(SvcConfig.Instance.m_bUseZip && AgentConfig.Instance.useZip, Is.True);
                Assert.That(SvcConfig.Instance.m_alUsers.Cast<svc::ed2sender.edUser>().Select(u => u.userName), Is.EqualTo(new[] { "user2", "user3" }));
                Assert.That(AgentConfig.Instance.userList.Select(u => u.userName), Is.EqualTo(new[] { "user2", "user3" }));
            }
            finally
            {
                // Both singletons are reloaded from the bundled file so later tests see all three
                // users again.
                SvcConfig.Instance.m_SettingFileName = AgentConfig.Instance.settingFileName = Path.Combine(Bin, "settings.xml");
                SvcConfig.Instance.LoadSettings();
                AgentConfig.Instance.LoadSettings();
            }
        }

        [Test]
        public void UserWithUnknownOperatorLeavesTheOthersRunning()
        {
            var first = (svc::ed2sender.edUser)SvcConfig.Instance.m_alUsers[0];
            // Gives user1 an operator name that matches no operator, in both configs.
            first.edOperatorName = AgentConfig.Instance.userList[0].edOperatorName = "UNKNOWN";
            first.edOperator = null;
            AgentConfig.Instance.userList[0].edOperator = null;
            try
            {
                Out("user2", "b1.XML", "two");
                // MainProcedure is not public, so it is called through reflection. An empty OUT
                // folder for user2 shows the other users were still processed.
                typeof(SvcExchange).GetMethod("MainProcedure", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new SvcExchange(), null);
                Assert.That(Directory.GetFiles("data/user2/OUT"), Is.Empty);
                Out("user2", "b2.XML", "two");
                // The agent's exchange class takes a log file path, and later tests read that log.
                typeof(AgentExchange).GetMethod("MainProcedure", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new AgentExchange(Path.Combine(work, "agent.log")), null);
                Assert.That(Directory.GetFiles("data/user2/OUT"), Is.Empty);
            }
            finally
            {
                // Reloading brings back user1's real operator.
                SvcConfig.Instance.LoadSettings();
                AgentConfig.Instance.LoadSettings();
            }
        }

        [Test]
        public void ServiceStartAndStopDriveTheTimer()
        {
            // OnStart and OnStop are protected, and the exchange field is private, so reflection
            // reaches all of them.
            var service = new svc::ed2service.ed2svc();
            var start = typeof(svc::ed2service.ed2svc).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic);
            var stop = typeof(svc::ed2service.ed2svc).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic);
            start.Invoke(service, new object[] { new string[0] });
            var src = (SvcExchange)typeof(svc::ed2service.ed2svc).GetField("exchange", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
            Assert.That(src.timer.Enabled, Is.True);
            stop.Invoke(service, null);
            Assert.That(src.timer.Enabled, Is.False);
            // Reads the last file GetFiles returns from LOG_SVC and expects both the start message
            // and the stop message.
            string log = Directory.GetFiles(Path.Combine(Bin, "LOG_SVC")).Select(File.ReadAllText).Last();
            Assert.That(log, Does.Contain("Старт службы").And.Contain("Остановка службы"));
        }

        [Test]
        public void AgentFetchesAnnouncementInWindows1251()
        {
            var exchange = new AgentExchange(Path.Combine(work, "agent.log"));
            Directory.CreateDirectory(Path.Combine(store, "user2"));
            File.WriteAllText(Path.Combine(store, "user2", "note.txt"), "Объявление", new UTF8Encoding(false));
            Out("user1", "x1.XML", "agent");
            File.WriteAllText("data/user1/OUT/bad.ZIP", "not an archive");
            exchange.currentUser = 0;
            exchange.ReadOutAndSend();
            // As in the service test, the broken archive stays in OUT.
            Assert.That(Directory.GetFiles("data/user1/OUT").Select(Path.GetFileName), Is.EqualTo(new[] { "bad.ZIP" }));
            exchange.currentUser = 1;
            Assert.That(exchange.CheckList(), Is.True);
            exchange.GetDocsAndWriteIn();
            Assert.That(File.ReadAllText("data/user2/IN/note.txt", Encoding.GetEncoding(1251)), Is.EqualTo("Объявление"));
            // Only x1.XML should arrive as XML, because the broken archive was never sent.
            Assert.That(Directory.GetFiles("data/user2/IN", "*.xml").Length, Is.EqualTo(1));
            Assert.That(Directory.GetFiles(Path.Combine(store, "user2")), Is.Empty);
            // The log must not contain the message written when building a request fails.
            Assert.That(File.ReadAllText(Path.Combine(work, "agent.log")), Does.Not.Contain("Ошибка при формировании запроса"));
        }

        [Test]
        public void AgentSettingsScreenSavesAndReadsBack()
        {
            // Saves go to a copy, so the bundled settings.xml is not overwritten.
            string saved = Path.Combine(work, "settings.xml");
            File.Copy(Path.Combine(Bin, "settings.xml"), saved, true);
            AgentConfig.Instance.settingFileName = saved;
            using (var form = new ed2sender.frmSettings())
            {
                form.txtProxyAddr.Text = "127.0.0.2";
                form.dataGridViewUsers["description", 0].Value = "Edited";
                // Adds a fifth-user row next to the rows already loaded.
                int row = form.dataGridViewUsers.Rows.Add();
                form.dataGridViewUsers["loginColumn", row].Value = "user4";
                form.dataGridViewUsers["passwordColumn", row].Value = "pass4";
                form.dataGridViewUsers["isActiveColumn", row].Value = false;
                form.dataGridViewUsers["inputFolderColumn", row].Value = "data/user4/IN";
                form.dataGridViewUsers["outputFolderColumn", row].Value = "data/user4/OUT";
                AgentConfig.Instance.SetSettingsToClass(form);
                AgentConfig.Instance.SaveSettings();
                AgentConfig.Instance.LoadSettings();
                Assert.That(AgentConfig.Instance.m_sPROXY_Server, Is.EqualTo("127.0.0.2"));
                Assert.That(AgentConfig.Instance.userList[0].description, Is.EqualTo("Edited"));
                Assert.That(AgentConfig.Instance.userList.Last().userName, Is.EqualTo("user4"));
                // The saved folder path gains a trailing backslash.
                Assert.That(AgentConfig.Instance.userList.Last().inputFolder, Is.EqualTo("data/user4/IN\\"));

                // A null login makes SetSettingsToClass throw. Afterwards the list holds only the
                // rows before the added one, which is row entries.
                form.dataGridViewUsers["loginColumn", row].Value = null;
                Assert.Throws<NullReferenceException>(() => AgentConfig.Instance.SetSettingsToClass(form));
                Assert.That(AgentConfig.Instance.userList.Count, Is.EqualTo(row));
            }
            // Points the agent config back at the bundled file and reloads it.
            AgentConfig.Instance.settingFileName = Path.Combine(Bin, "settings.xml");
            AgentConfig.Instance.LoadSettings();
        }
    }
}
