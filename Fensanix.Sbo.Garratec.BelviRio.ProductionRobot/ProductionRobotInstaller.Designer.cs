using System.ServiceProcess;

using System.Collections.Generic;

using System.ComponentModel;
using System.Configuration.Install;

namespace Fensanix.Sbo.Garratec.BelviRio.ProductionRobot
{
    [RunInstaller(true)]
    public class ProductionRobotInstaller : Installer
    {
        private IContainer components = null;
        private ServiceInstaller serviceInstaller1;
        private ServiceProcessInstaller serviceProcessInstaller1;

        protected override void Dispose(bool disposing)
{
    if (disposing && (components != null))
    {
        components.Dispose();
    }
    base.Dispose(disposing);
}

        #region Constructors
        private void InitializeComponent()
        {
            this.serviceInstaller1 = new ServiceInstaller();
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();

            this.serviceInstaller1.DisplayName = "Fensanix Production Robot - BelviRio";
            this.serviceInstaller1.ServiceName = "TordeniaProductionRobotWSB";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Installers.AddRange(new Installer[] {
                this.serviceInstaller1});
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            this.Installers.AddRange(new Installer[] {
                this.serviceProcessInstaller1});
            
        }

        public ProductionRobotInstaller()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
