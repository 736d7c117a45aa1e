/*
 * Declares the base workflow activity that all custom activities can build on, and ties it to
 * BaseActivityDesigner for drawing. Its constructor only sets the default activity name.
 */
#region Using

using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Workflow.ComponentModel;

#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// Binds this activity to BaseActivityDesigner, which then paints it on the workflow canvas.
    /// </summary>
    [Designer(typeof(BaseActivityDesigner), typeof(IDesigner))]
    public class BaseActivity : Activity
    {
        #region Constructor

        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "BaseActivity";
        }

        #endregion

        #region Constructor

        public BaseActivity()
        {
            InitializeComponent();
        }

        #endregion
    }
}
