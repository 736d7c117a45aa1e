using System.ComponentModel;
using System.ServiceProcess;
using Fensanix.Sbo.Garratec.Data.Providers;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Sbo.Garratec.Data.BusinessObjects;

namespace Fensanix.Sbo.Garratec.PriteDor.PalletRobot
{
    public class PalletRobotService : ServiceBase
    {
        private System.ComponentModel.IContainer components;

        public PalletRobotService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns once the first import finishes and the watcher is set up; later imports run on
        /// file events.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            PerformPalletRobotTasks performImportTasks = new PerformPalletRobotTasks();
            performImportTasks.StartActions();
        }

        /// <summary>
        /// Nothing is stopped here; the process ending stops the watcher.
        /// </summary>
        protected override void OnStop()
        {
        }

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

        /// <summary>
        /// This name differs from the one the installer registers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
    }
}
