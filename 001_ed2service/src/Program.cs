/*
 * Hosts the ed2svc service: Main hands a one-element service array to the service control manager,
 * which then drives its start and stop.
 */
using System.ServiceProcess;

namespace ed2service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new ed2svc() 
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
