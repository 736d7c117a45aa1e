 using System;
using System.Workflow.Activities;

using Fensanix.Foundation;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.Wwf.LocalServices;

namespace Fensanix.Foundation.Wwf.LocalServices
{
    /// <summary>
    /// Implements a concrete <see cref="ExternalDataEventArgs"/> to deliver
    /// messages.
    /// </summary>
    [Serializable]
    public class MessageServiceEventArgs : ExternalDataEventArgs
    {
        #region - Fields
        /// <summary>
        /// Serializable so the event can cross to the workflow runtime; the message carries the
        /// values that a matching case receives.
        /// </summary>
        private Message m_message;
        #endregion

        #region - Constructors
        /// <summary>
        /// Create a new instance with an <see cref="Guid"/> and a <see cref="Message"/>.
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="message"></param>
        public MessageServiceEventArgs(Guid workflowId, Message message) : base(workflowId)
        {
            m_message = message;
        }
        #endregion

        #region - Properties
        /// <summary>
        /// Gets or sets the <see cref="Message"/> that the service will deliver.
        /// </summary>
        public Message Message
        {
            get { return m_message; }
            set { m_message = value; }
        }
        #endregion
    }
}
