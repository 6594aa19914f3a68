/*
 * Sets service options: events go to the Application log, and the service accepts stop, pause and
 * continue commands and logs automatically.
 */
using System.ServiceProcess;

namespace ed2service
{
    // Класс службы
    partial class ed2svc : ServiceBase
    {
        // Инициализация службы
        private void InitService()
        {
            this.EventLog.Log = "Application";

            this.CanStop = true;
            this.CanPauseAndContinue = true;
            this.AutoLog = true;

        }
    }
}
