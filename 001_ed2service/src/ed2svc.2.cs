using System.ServiceProcess;

namespace ed2service
{
    // Класс службы
    class ed2svc : ServiceBase
    {
        //---------------------------------------инициализация класса, отвечающего за действия
        ed2service ed2 = new ed2service();

        // Инициализация службы
        public ed2svc()
        {
            this.ServiceName = "ed2service";
            this.EventLog.Log = "Application";

            this.CanStop = true;
            this.CanPauseAndContinue = true;
            this.AutoLog = true;

        }

        // Старт службы с запуском программы
        protected override void OnStart(string[] args)
        {
            ed2.StartObserv();
        }

        // Стоп службы
        protected override void OnStop()
        {
            ed2.StopObserv();
        }
    }
}
