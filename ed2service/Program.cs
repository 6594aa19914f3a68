using System;
using System.Linq;
using System.ServiceProcess;

namespace ed2service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Режим запуска: параметр --install - На установку, --uninstall - На удаление
            //If installed from command prompt, support installing\uninstalling
            if (Environment.UserInteractive)
            {
                String parameter = string.Concat(args);
                switch (parameter)
                {
                    case "--install":
                        System.Configuration.Install.ManagedInstallerClass.InstallHelper(new string[] { System.Reflection.Assembly.GetExecutingAssembly().Location });
                        break;
                    case "--uninstall":
                        System.Configuration.Install.ManagedInstallerClass.InstallHelper(new string[] { "/u", System.Reflection.Assembly.GetExecutingAssembly().Location });
                        break;
                }
            }
            else
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] { new ed2svc() };
                ServiceBase.Run(ServicesToRun);
            }
        }
    }
}
