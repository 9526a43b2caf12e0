/*
 * Installer found through RunInstaller(true) by the installation tools; it registers the service
 * to run as LocalSystem, which needs no username or password, and to start automatically under the
 * name EnhanceIO Web Service.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;

namespace EIOWindowsService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.ComponentModel.IContainer components;
        private System.ServiceProcess.ServiceProcessInstaller EIOserviceProcessInstaller;
        private System.ServiceProcess.ServiceInstaller EIOserviceInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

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
            this.EIOserviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.EIOserviceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // EIOserviceProcessInstaller
            // 
            this.EIOserviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.EIOserviceProcessInstaller.Password = null;
            this.EIOserviceProcessInstaller.Username = null;
            // 
            // EIOserviceInstaller
            // 
            this.EIOserviceInstaller.Description = "Provides GUI services for EnhanceIO caching software.";
            this.EIOserviceInstaller.DisplayName = "EnhanceIO Web Service";
            this.EIOserviceInstaller.ServiceName = "EnhanceIO Web Service";
            this.EIOserviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.EIOserviceProcessInstaller,
            this.EIOserviceInstaller});

        }
    }
}
