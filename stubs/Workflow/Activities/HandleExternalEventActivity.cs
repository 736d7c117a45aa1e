// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Activities): local services and the activity that waits for their events.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime.Hosting;

namespace System.Workflow.Activities
{
    /// <summary>
    /// Marks an interface of a local service whose events go to workflow instances.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class ExternalDataExchangeAttribute : Attribute
    {
    }

    /// <summary>
    /// The arguments of a local service event; InstanceId names the instance it goes to.
    /// </summary>
    [Serializable]
    public class ExternalDataEventArgs : EventArgs
    {
        public ExternalDataEventArgs(Guid instanceId)
        {
            InstanceId = instanceId;
        }

        public Guid InstanceId { get; set; }
    }

    /// <summary>
    /// Holds the host's local services: their events (of interfaces marked ExternalDataExchange)
    /// go to the instance their arguments name, and activities find the services through
    /// GetService. Add it to the runtime before adding services to it.
    /// </summary>
    public class ExternalDataExchangeService : WorkflowRuntimeService
    {
        private readonly List<object> m_services = new List<object>();

        public void AddService(object service)
        {
            if (Runtime == null)
            {
                throw new InvalidOperationException("Add the ExternalDataExchangeService to the runtime first.");
            }
            MethodInfo raise = typeof(EventRoute).GetMethod("Raise");
            foreach (Type contract in service.GetType().GetInterfaces())
            {
                if (!contract.IsDefined(typeof(ExternalDataExchangeAttribute), false))
                {
                    continue;
                }
                foreach (EventInfo e in contract.GetEvents())
                {
                    EventRoute route = new EventRoute(this, contract, e.Name);
                    e.AddEventHandler(service, Delegate.CreateDelegate(e.EventHandlerType, route, raise));
                }
            }
            lock (m_services)
            {
                m_services.Add(service);
            }
        }

        public object GetService(Type serviceType)
        {
            lock (m_services)
            {
                return m_services.Find(serviceType.IsInstanceOfType);
            }
        }

        private sealed class EventRoute
        {
            private readonly ExternalDataExchangeService m_owner;
            private readonly Type m_interfaceType;
            private readonly string m_eventName;

            public EventRoute(ExternalDataExchangeService owner, Type interfaceType, string eventName)
            {
                m_owner = owner;
                m_interfaceType = interfaceType;
                m_eventName = eventName;
            }

            public void Raise(object sender, ExternalDataEventArgs e)
            {
                m_owner.Runtime.GetWorkflow(e.InstanceId).DeliverEvent(m_interfaceType, m_eventName, e);
            }
        }
    }

    /// <summary>
    /// Waits until the event EventName of the local service interface InterfaceType arrives for
    /// its instance, calls OnInvoked with its arguments and closes.
    /// </summary>
    public class HandleExternalEventActivity : Activity
    {
        public virtual Type InterfaceType { get; set; }

        public virtual string EventName { get; set; }

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            ExternalDataEventArgs e = executionContext.Instance.Wait(this);
            if (e == null)
            {
                return ActivityExecutionStatus.Executing;
            }
            OnInvoked(e);
            return ActivityExecutionStatus.Closed;
        }

        protected virtual void OnInvoked(EventArgs e)
        {
        }

        internal void Invoke(EventArgs e)
        {
            OnInvoked(e);
        }
    }
}
