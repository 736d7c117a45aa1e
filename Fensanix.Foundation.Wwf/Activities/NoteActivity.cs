namespace Fensanix.Foundation.Wwf.Activities
{
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Workflow.ComponentModel;
    using Fensanix.Foundation.Diagnostics;

    /// <summary>
    /// Represents a simple Note which can only contain a message.
    /// Has no execution process and can iseful for reporting in a flowchartactivity.
    /// </summary>
    [Designer(typeof(NoteActivityDesigner), typeof(IDesigner))]
    public class NoteActivity : BaseActivity
    {
        /// <summary>
        /// The message of the note.
        /// </summary>
        private string m_message;

        /// <summary>
        /// Initializes a new instance of the <see cref="NoteActivity"/> class.
        /// </summary>
        public NoteActivity()
        {
            // The note only stores text; it has no Execute override here.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get
            {
                return m_message;
            }
            set
            {
                m_message = value;
            }
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "NoteActivity";
        }
    }
}
