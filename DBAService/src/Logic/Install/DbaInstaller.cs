using DBAService.Logic.Manager;
using DBACommon.Logic.Helper;
using NLog;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace DBAService.Logic.Install
{
    /// <summary>
    /// Runs as LocalSystem with delayed automatic start, after the Network Connections service
    /// (service name Netman), since sessions need the network at startup.
    /// </summary>
    [RunInstaller(true)]
    public class DbaInstaller : Installer
    {
        public DbaInstaller()
        {
            var processInstaller = new ServiceProcessInstaller();
            var serviceInstaller = new ServiceInstaller();

            //set the privileges
            processInstaller.Account = ServiceAccount.LocalSystem;
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            serviceInstaller.Description = DbaConstants.DbaServiceDescription;
            serviceInstaller.DisplayName = DbaConstants.DbaServiceName;
            serviceInstaller.ServiceName = DbaConstants.DbaServiceName;
            serviceInstaller.ServicesDependedOn = new[] {"Netman"};
            serviceInstaller.DelayedAutoStart = true;

            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }
    }
}
