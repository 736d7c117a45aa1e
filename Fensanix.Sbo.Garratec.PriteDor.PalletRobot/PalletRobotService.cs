using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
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
        /// Returns at once, so a long first import or a slow database does not hold up the service
        /// manager: the first import and the watcher set-up run on a pool thread; later imports
        /// run on file events.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            PerformPalletRobotTasks performImportTasks = new PerformPalletRobotTasks();
            ThreadPool.QueueUserWorkItem(delegate { performImportTasks.StartActions(); });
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
