/*
 * Runs the service lifecycle. Start makes the LOG_SVC folder under the executable's directory,
 * points the logger there, loads settings, then builds the worker and enables its timer. Stop
 * disables that timer and drops the worker.
 */
using System;
using System.ServiceProcess;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;



namespace ed2service
{
    public partial class ed2svc : ServiceBase
    {
        string isAppPath = AppDomain.CurrentDomain.BaseDirectory;
        public ed2svc()
        {
            InitializeComponent();
            InitService();
        }

        protected override void OnStart(string[] args)
        {
            // The folder must exist before logDir is used, since each log flush opens files inside
            // it.
            if (!Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOG_SVC")))
                Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOG_SVC"));
            LogWriter.logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOG_SVC") + "\\";
            "Старт службы".Log();

            Config.Instance.LoadSettings();
            
            exchange = new ed2service();

            exchange.timer.Enabled = true;
        }
        ed2service exchange;
        protected override void OnStop()
        {
            exchange.timer.Enabled = false;
            exchange = null;
            "Остановка службы".Log();
        }

    }
}
