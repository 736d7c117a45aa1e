namespace Fensanix.Foundation.Wwf.Activities
{
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Reflection;
    using System.Workflow.ComponentModel;
    using Fensanix.Foundation.Diagnostics;

    /// <summary>
    /// Terminator activity to end a workflow.
    /// </summary>
    [Designer(typeof(FinishActivityDesigner), typeof(IRootDesigner))]
    [Designer(typeof(FinishActivityDesigner), typeof(IDesigner))]
    public class FinishActivity : BaseActivity
    {
        /// <summary>
        /// The logger of this class.
        /// </summary>
        private static ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Initializes a new instance of the <see cref="FinishActivity"/> class.
        /// </summary>
        public FinishActivity()
        {
            // The activity does no work; it exists as a visible end marker for the designer and
            // chain validation.
            this.InitializeComponent();
        }

        /// <summary>
        /// Executes when the activity runs.
        /// </summary>
        /// <param name="executionContext">Activity Execution Context.</param>
        /// <returns>Status of activity execution.</returns>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            s_log.Debug("Execute");
            // Closing immediately ends this activity; it does not itself cancel sibling branches.
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "Finish";
        }
    }
}
