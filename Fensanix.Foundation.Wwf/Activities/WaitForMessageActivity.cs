namespace Fensanix.Foundation.Wwf.Activities
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;

    using System.Workflow.Activities;
    using System.Workflow.ComponentModel;
    using Fensanix.Foundation.Diagnostics;
    using Fensanix.Foundation.Messages;
    using Fensanix.Foundation.Wwf.LocalServices;

    /// <summary>
    /// Waits until the IMessageService sends a message to this workflow instance.
    /// </summary>
    [Designer(typeof(WaitForMessageActivityDesigner), typeof(IDesigner))]
    public class WaitForMessageActivity : HandleExternalEventActivity
    {
        /// <summary>
        /// Definitions of strings used in this acitivity.
        /// </summary>
        private static class Definitions
        {
            /// <summary>
            /// The event name defined in the IMessageService interface.
            /// </summary>
            public const string IMESSAGESERVICE_EVENT_NAME = "NewMessageForWorkflow";
        }

        /// <summary>
        /// The dependency property <see cref="Message"/>.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            "Message",
            typeof(Message),
            typeof(WaitForMessageActivity));

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitForMessageActivity"/> class.
        /// </summary>
        public WaitForMessageActivity()
        {
            // The interface type and event name are fixed in the constructor; the name is checked
            // by reflection so a renamed event fails at construction, not at run time.
            this.InterfaceType = typeof(IMessageService);
            Validate.IsNotNull(typeof(IMessageService).GetEvent(Definitions.IMESSAGESERVICE_EVENT_NAME), "IMessageService event NewMessageForWorkflow");
            this.EventName = Definitions.IMESSAGESERVICE_EVENT_NAME;
            this.InitializeComponent();
        }

        /// <summary>
        /// The type of interface that the activity subscribes to. 
        /// Because of some difficulties in designing, we hide the interface type and set it to the IMessageService interface. 
        /// Only this interface is allowed to send messages to workflows.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override Type InterfaceType
        {
            get
            {
                // Hidden from the designer and serializer, so the value set in the constructor is
                // the one always used.
                return base.InterfaceType;
            }

            set
            {
                base.InterfaceType = value;
            }
        }

        /// <summary>
        /// The event the activity subscribes to: Should always be the NewMessageForWorkflow event, see class definition <see cref="LocalServices.IMessageService"/>
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string EventName
        {
            get
            {
                // Hidden like InterfaceType so a workflow file cannot override the fixed event
                // name.
                return base.EventName;
            }

            set
            {
                base.EventName = value;
            }
        }

        /// <summary>
        /// The received message.
        /// </summary>
        /// <value>The message.</value>
        [Category("Message")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("The received mesage")]
        [Browsable(true)]
        public Message Message
        {
            get
            {
                return (Message)this.GetValue(MessageProperty);
            }

            // Private setter: the message is only set from OnInvoked when the event arrives.
            private set
            {
                this.SetValue(MessageProperty, value);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:HandleExternalEventActivity.OnInvoked"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnInvoked(EventArgs e)
        {
            MessageServiceEventArgs args = e as MessageServiceEventArgs;

            if (args != null)
            {
                // Event args of another type clear the message rather than keeping a value from an
                // earlier receipt.
                this.Message = args.Message;
            }
            else
            {
                this.Message = null;
            }

            // The message is stored before the base call so handlers bound to OnInvoked already
            // see it.
            base.OnInvoked(e);
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "WaitForMessage";
        }
    }
}
