namespace Fensanix.Foundation.Wwf.Activities
{
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Workflow.ComponentModel;
    using Fensanix.Foundation.Diagnostics;

    /// <summary>
    /// Base Activity which has some basic functionality that all activities need.
    /// </summary>
    [Designer(typeof(DefaultActivityDesigner), typeof(IDesigner))]
    public class DefaultActivity : BaseActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultActivity"/> class.
        /// </summary>
        public DefaultActivity()
        {
            // Sets the default name "DefaultActivity"; the designer may append a suffix when
            // several instances share a parent.
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "DefaultActivity";
        }
    }
}
