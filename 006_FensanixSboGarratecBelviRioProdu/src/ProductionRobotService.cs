using System.ComponentModel;
using System.ServiceProcess;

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
        /// Returns once the first import finishes and the watcher is set up; later imports run on
        /// file events.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            PerformProductionRobotTasks performProductionRobotTasks = new PerformProductionRobotTasks();
            performProductionRobotTasks.StartActions();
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
