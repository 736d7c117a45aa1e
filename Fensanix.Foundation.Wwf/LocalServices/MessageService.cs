namespace Fensanix.Foundation.Wwf.LocalServices
{
    using System;
    using System.Workflow.Runtime;
    using Fensanix.Foundation.Messages;

    /// <summary>
    /// The default IMessageService implementation.
    /// </summary>
    public class MessageService : IMessageService
    {
        /// <summary>
        /// raised when event has been posted.
        /// </summary>
        public event EventHandler<MessageServiceEventArgs> NewMessageForWorld;

        /// <summary>
        /// Send a message to the specified workflow instance.
        /// This function calls the OnNewMessageForWorkflow function, which posts a event to that specific workflow.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="message">The message to send</param>
        public void SendMessageToWorkflow(Guid workflowId, Message message)
        {
            this.OnNewMessageForWorkflow(workflowId, message);
        }

        /// <summary>
        /// Occurs when a new message is added for a workflow.
        /// </summary>
        public event EventHandler<MessageServiceEventArgs> NewMessageForWorkflow;

        /// <summary>
        /// Sends a message from this workflow to the outside world.
        /// </summary>
        /// <param name="message">The message.</param>
        public void SendMessageToWorld(Message message)
        {
            // The sender id is read from the ambient workflow environment, so this only works when
            // called on a workflow thread.
            Guid workflowId = WorkflowEnvironment.WorkflowInstanceId;
            this.OnNewMessageForWorld(workflowId, message);
        }

        /// <summary>
        /// This function calls the NewMessageForWorkflow event to send the message from the receiving workflow.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="message">The message to send.</param>
        private void OnNewMessageForWorkflow(Guid workflowId, Message message)
        {
            if (this.NewMessageForWorkflow == null)
            {
                return;
            }

            MessageServiceEventArgs args = new MessageServiceEventArgs(workflowId, message);
            // A null sender is passed; receivers rely on the instance id in the args to route the
            // event.
            this.NewMessageForWorkflow(null, args);
        }

        /// <summary>
        /// This function calls the NewMessageForWorld event to send the message from the receiving workflow.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="message">The message to send.</param>
        private void OnNewMessageForWorld(Guid workflowId, Message message)
        {
            // With no subscriber the message is dropped silently.
            if (this.NewMessageForWorld == null)
            {
                return;
            }

            MessageServiceEventArgs args = new MessageServiceEventArgs(workflowId, message);
            this.NewMessageForWorld(this, args);
        }
    }
}
