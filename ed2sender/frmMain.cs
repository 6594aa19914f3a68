using System;
using System.IO;
using System.Windows.Forms;

namespace ed2sender
{
    /// <summary>
    /// The agent's main window: the exchange log, start and stop of the exchange, the settings
    /// screen, and a tray icon that brings the window back once it is minimized.
    /// </summary>
    public partial class frmMain : Form
    {
        ed2service ed2;

        public frmMain()
        {
            InitializeComponent();
            Config.Instance.LoadSettings();
            ed2 = new ed2service(ref txtErrList, ref notifyIcon, Path.Combine(Application.StartupPath, "ed2sender.log"));
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            ed2.StartObserv();
            btnStart.Enabled = false;
            btnStop.Enabled = true;
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            ed2.StopObserv();
            btnStart.Enabled = true;
            btnStop.Enabled = false;
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            using (frmSettings settings = new frmSettings())
            {
                settings.ShowDialog(this);
            }
            // After OK this reads back what was saved; after Cancel it drops what the screen changed.
            Config.Instance.LoadSettings();
        }

        private void frmMain_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
                Hide();
        }

        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }
    }
}
