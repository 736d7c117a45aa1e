using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;

namespace Fensanix.Sbo.Garratec.BelviRio.ProductionRobot
{
    public class ProductionRobotService : ServiceBase
    {
        private System.ComponentModel.IContainer components;

        public ProductionRobotService()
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
            PerformProductionRobotTasks performProductionRobotTasks = new PerformProductionRobotTasks();
            ThreadPool.QueueUserWorkItem(delegate { performProductionRobotTasks.StartActions(); });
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

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "TordeniaProductionRobotWSB";
        }
    }
}
