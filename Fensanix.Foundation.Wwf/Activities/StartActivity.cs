/*
 * Defines the entry activity of a workflow, which StartActivityDesigner draws. When executed it
 * only writes a debug log entry and closes at once, doing no other work.
 */
#region Using

using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Reflection;
using System.Workflow.ComponentModel;

using Fensanix.Foundation.Diagnostics;

#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// Registers the same designer both as the root designer and as the ordinary designer for this
    /// activity.
    /// </summary>
    [Designer(typeof(StartActivityDesigner), typeof(IRootDesigner))]
    [Designer(typeof(StartActivityDesigner), typeof(IDesigner))]
    public class StartActivity : Activity
    {
        #region Constructor

        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "Start";
        }

        #endregion

        #region Variables

        /// <summary>
        /// The logger is created once per type from the declaring type of the static initializer,
        /// so it is named after StartActivity.
        /// </summary>
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Constructor

        public StartActivity()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Inherited methods

        /// <summary>
        /// Returns Closed straight away, so the workflow runtime goes on to the next activity
        /// without waiting.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            s_log.Debug("Execute");

            // Close automatically
            return ActivityExecutionStatus.Closed;
        }

        #endregion
    }
}
