namespace Fensanix.Foundation.Wwf.Activities
{
    using System.Diagnostics;
    using System.Reflection;
    using System.Workflow.ComponentModel;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using Fensanix.Foundation.Diagnostics;
    using Fensanix.Foundation.Messages;
    using Fensanix.Foundation.Wwf.LocalServices;

    /// <summary>
    /// When executed, sends a message to the message service.
    /// </summary>
    [Designer(typeof(SendMessageActivityDesigner), typeof(IDesigner))]
    public class SendMessageActivity : BaseActivity
    {
        /// <summary>
        /// The logger of this class.
        /// </summary>
        private static ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The Dependency Property <see cref="Message"/>.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            "Message",
            typeof(Message),
            typeof(SendMessageActivity));

        /// <summary>
        /// Initializes a new instance of the <see cref="SendMessageActivity"/> class.
        /// </summary>
        public SendMessageActivity()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The message to send.
        /// </summary>
        /// <value>The message.</value>
        [Description("The message to send")]
        [Category("Message")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Message Message
        {
            get
            {
                return (Message)GetValue(MessageProperty);
            }
            set
            {
                SetValue(MessageProperty, value);
            }
        }

        /// <summary>
        /// Executes when the activity runs.
        /// </summary>
        /// <param name="executionContext">Activity Execution Context.</param>
        /// <returns>Status of activity execution.</returns>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // The message service must be registered as a runtime service; without it execution
            // fails with error 20002.
            IMessageService service = executionContext.GetService<IMessageService>();

            if (service == null)
            {
                throw new FensanixException(FensanixErrors.ExpectedServiceNotAvailable(s_log, typeof(IMessageService)));
            }

            // The message is sent as is, including null when none was set.
            service.SendMessageToWorld(this.Message);

            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "SendMessageActivity";
        }
    }
}
