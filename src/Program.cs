/*
 * Hands one EIOService instance to the Service Control Manager through ServiceBase.Run, which
 * blocks until the service stops.
 */
using System.ServiceProcess;

namespace EIOWindowsService
{
    static class Program
    {
        /// <summary>
        /// Entry point.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[]
                          {
                                    new EIOService()
                          };
                    ServiceBase.Run(ServicesToRun);
        }
    }
}
