using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;

namespace ed2service
{
    public class ed2svc : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;

        private ed2service src;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "ed2sender";
        }

        private string isAppPath = AppDomain.CurrentDomain.BaseDirectory;

        public ed2svc()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // The log folder is created and LogWriter.logDir set before the first Log call, so
            // even the start message lands in LOG_SVC under the service's base directory.
            if (!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "LOG_SVC"))
            {
                System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "LOG_SVC");
            }

            LogWriter.logDir = AppDomain.CurrentDomain.BaseDirectory + "LOG_SVC\\";
            "Старт службы".Log();
            // Settings are loaded before the ed2service instance is built and its timer enabled,
            // so the first tick sees loaded values.
            Config.Instance.LoadSettings();
            src = new ed2service();
            src.timer.Enabled = true;
        }

        protected override void OnStop()
        {
            // OnStop relies on OnStart having assigned src; the timer is stopped before the
            // reference is dropped.
            src.timer.Enabled = false;
            src = null;
            "Остановка службы".Log();
        }
    }

    /// <summary>
    /// The service name here must stay equal to the one set in ed2svc. It installs as LocalSystem
    /// with automatic start.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components = null;

        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.ServiceName = "ed2sender";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }

        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
