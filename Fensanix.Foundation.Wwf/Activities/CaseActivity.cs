/*
 * Defines a switch case whose base contract never matches: Matches checks the switch argument and
 * returns false, and Prepare only checks it. FlowchartActivity calls Matches on each case reached
 * from a switch and calls Prepare on the case that matches, so subclasses override both to take
 * part.
 */
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Xml.Serialization;

namespace Fensanix.Foundation.Wwf.Activities
{
    [Designer(typeof(CaseActivityDesigner), typeof(System.ComponentModel.Design.IDesigner))]
    public class CaseActivity : BaseActivity
    {
        public CaseActivity()
        {
            InitializeComponent();
        }

        #region - Code contracts

        public virtual bool Matches(SwitchActivity switchActivity, ActivityExecutionContext context)
        {
            Validate.IsNotNull(switchActivity, "switchActivity");
            // Without an override a case never matches, so FlowchartActivity moves on to the next
            // transition.
            return false;
        }
        public virtual void Prepare(SwitchActivity switchActivity)
        {
            Validate.IsNotNull(switchActivity, "switchActivity");
        }
        #endregion

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // A case does no work when run, so it closes at once.
            return ActivityExecutionStatus.Closed;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "CaseActivity";
        }
    }
}
