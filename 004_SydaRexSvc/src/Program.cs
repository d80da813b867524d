/*
 * Acts as the process entry point: with "/install" or "/uninstall" as the first argument it calls
 * the installer and exits. With no arguments it hands one service instance to ServiceBase.Run so
 * the service control manager can drive it.
 */
using System.ServiceProcess;
using SydaRex.Svc.Util;
using System.Configuration.Install;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SydaRex.Svc
{
    static class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                // Any other first argument matches no case, so the process exits without
                // installing, uninstalling or running anything.
                switch (args[0])
                {
                    case "/install":
                        Installer.Install();
                        break;
                    case "/uninstall":
                        Installer.Uninstall();
                        break;
                }
            }
            else
            {
                var servicesToRun = new ServiceBase[]
                {
                    new SydaRexService()
                };

                // ServiceBase.Run blocks until the service stops, and it works only when the
                // service control manager starts the process.
                ServiceBase.Run(servicesToRun);
            }
        }
    }
}
