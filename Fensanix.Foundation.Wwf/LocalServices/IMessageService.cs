using System.Workflow.Activities;
using Fensanix.Foundation.Messages;


namespace Fensanix.Foundation.Wwf.LocalServices
{
    /// <summary>
    /// Interface for local service between the host wf and the foundation workflows
    /// </summary>
    [ExternalDataExchange]
    public interface IMessageService
    {
        /// <summary>
        /// Send a message to the world
        /// </summary>
        /// <param name="message">message</param>
        void SendMessageToWorld(Message message);

        /// <summary>
        /// New message event
        /// </summary>
        event System.EventHandler<MessageServiceEventArgs> NewMessageForWorkflow;
    }

}
