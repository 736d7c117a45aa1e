/*
 * Lets the .NET install tools register the robot as a Windows service, since RunInstaller(true)
 * marks this class for discovery. The chain is one process installer that runs the service as
 * LocalSystem with no account credentials. It holds one service installer that sets the service
 * name, the display name and automatic start.
 */
using System.Collections.Generic;
using System.Configuration.Install;

namespace Fensanix.Sbo.Garratec.PriteDor.PalletRobot
{
    [System.ComponentModel.RunInstaller(true)]
    public class PalletRobotInstaller : Installer
    {
        private System.ComponentModel.IContainer components;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.DisplayName = "Fensanix Pallet Robot - Groupe Selteria";
            this.serviceInstaller1.ServiceName = "ValtaRel";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceInstaller1});
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // PalletRobotInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1});

        }

        #endregion

        public PalletRobotInstaller()
        {
            // Builds the installer chain here, so it exists before the install tools read
            // Installers.
            InitializeComponent();
        }

    }
}
