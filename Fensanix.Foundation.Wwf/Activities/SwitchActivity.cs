/*
 * Marks a branch point in a flowchart. The activity itself only sets its name, and
 * FlowchartActivity picks its successor by asking the CaseActivity targets of its transitions to
 * match.
 */
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;

using Fensanix.Foundation;

namespace Fensanix.Foundation.Wwf.Activities
{
    [Designer(typeof(SwitchActivityDesigner), typeof(System.ComponentModel.Design.IDesigner))]
    public class SwitchActivity : BaseActivity
    {
        public SwitchActivity()
        {
            InitializeComponent();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "Switch";
        }
    }
}
