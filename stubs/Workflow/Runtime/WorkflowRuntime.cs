// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Runtime): the runtime, its instances and their events.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime.Hosting;

namespace System.Workflow.Runtime
{
    /// <summary>
    /// Creates and runs workflow instances with the services the host adds; a
    /// WorkflowSchedulerService is required, and runs all the work.
    /// </summary>
    public class WorkflowRuntime : IDisposable
    {
        private readonly List<object> m_services = new List<object>();
        private readonly Dictionary<Guid, WorkflowInstance> m_instances = new Dictionary<Guid, WorkflowInstance>();

        public event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;

        public event EventHandler<WorkflowTerminatedEventArgs> WorkflowTerminated;

        public bool IsStarted { get; private set; }

        public void AddService(object service)
        {
            lock (m_services)
            {
                m_services.Add(service);
            }
            WorkflowRuntimeService runtimeService = service as WorkflowRuntimeService;
            if (runtimeService != null)
            {
                runtimeService.SetRuntime(this);
                if (IsStarted)
                {
                    runtimeService.Start();
                }
            }
        }

        /// <summary>
        /// The first added service of the type, else a local service of an ExternalDataExchangeService; null when none.
        /// </summary>
        public object GetService(Type serviceType)
        {
            object[] services;
            lock (m_services)
            {
                services = m_services.ToArray();
            }
            foreach (object service in services)
            {
                if (serviceType.IsInstanceOfType(service))
                {
                    return service;
                }
            }
            foreach (object service in services)
            {
                ExternalDataExchangeService exchange = service as ExternalDataExchangeService;
                object local = (exchange == null) ? null : exchange.GetService(serviceType);
                if (local != null)
                {
                    return local;
                }
            }
            return null;
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        public void StartRuntime()
        {
            if (IsStarted)
            {
                return;
            }
            // Unlike WF3, whose StartRuntime adds a DefaultWorkflowSchedulerService when the host
            // has added no scheduler, this stub throws InvalidOperationException. A host must
            // therefore add a scheduler before StartRuntime or CreateWorkflow.
            if (GetService<WorkflowSchedulerService>() == null)
            {
                throw new InvalidOperationException("The runtime needs a WorkflowSchedulerService.");
            }
            IsStarted = true;
            foreach (WorkflowRuntimeService service in RuntimeServices)
            {
                service.Start();
            }
        }

        public void StopRuntime()
        {
            if (!IsStarted)
            {
                return;
            }
            IsStarted = false;
            foreach (WorkflowRuntimeService service in RuntimeServices)
            {
                service.Stop();
            }
        }

        /// <summary>
        /// Creates the workflow's root activity (with its children) from its class and
        /// initializes the properties of every activity; Start runs it.
        /// </summary>
        public WorkflowInstance CreateWorkflow(Type workflowType)
        {
            StartRuntime();
            Activity root = (Activity)Activator.CreateInstance(workflowType);
            WorkflowInstance instance = new WorkflowInstance(this, root);
            root.RootInstance = instance;
            InitializeProperties(root);
            lock (m_instances)
            {
                m_instances.Add(instance.InstanceId, instance);
            }
            return instance;
        }

        /// <summary>
        /// The instance with this id while it has not ended.
        /// </summary>
        public WorkflowInstance GetWorkflow(Guid instanceId)
        {
            lock (m_instances)
            {
                WorkflowInstance instance;
                // This stub finds an instance only while it is held in memory, and OnEnded removes
                // it. WF3's GetWorkflow also loads an unloaded instance through the persistence
                // service.
                if (!m_instances.TryGetValue(instanceId, out instance))
                {
                    throw new InvalidOperationException("There is no workflow instance " + instanceId + ".");
                }
                return instance;
            }
        }

        public void Dispose()
        {
            StopRuntime();
        }

        internal WorkflowSchedulerService Scheduler
        {
            get { return GetService<WorkflowSchedulerService>(); }
        }

        internal void OnIdled(WorkflowInstance instance)
        {
            WorkflowPersistenceService persistence = GetService<WorkflowPersistenceService>();
            if (persistence != null)
            {
                persistence.SaveWorkflowInstanceState(instance.Root, persistence.UnloadOnIdle(instance.Root));
            }
        }

        internal void OnEnded(WorkflowInstance instance, Exception fault)
        {
            lock (m_instances)
            {
                m_instances.Remove(instance.InstanceId);
            }
            WorkflowPersistenceService persistence = GetService<WorkflowPersistenceService>();
            if (persistence != null)
            {
                persistence.SaveWorkflowInstanceState(instance.Root, true);
            }
            if (fault != null)
            {
                EventHandler<WorkflowTerminatedEventArgs> terminated = WorkflowTerminated;
                if (terminated != null)
                {
                    terminated(this, new WorkflowTerminatedEventArgs(instance, fault));
                }
                return;
            }
            EventHandler<WorkflowCompletedEventArgs> completed = WorkflowCompleted;
            if (completed != null)
            {
                completed(this, new WorkflowCompletedEventArgs(instance));
            }
        }

        private List<WorkflowRuntimeService> RuntimeServices
        {
            get
            {
                lock (m_services)
                {
                    return m_services.FindAll(s => s is WorkflowRuntimeService).ConvertAll(s => (WorkflowRuntimeService)s);
                }
            }
        }

        private static void InitializeProperties(Activity activity)
        {
            activity.InitializeProperties();
            CompositeActivity composite = activity as CompositeActivity;
            if (composite != null)
            {
                foreach (Activity child in composite.Activities)
                {
                    InitializeProperties(child);
                }
            }
        }
    }

    /// <summary>
    /// A running workflow. Its work items (executing an activity, telling a listener that an
    /// activity closed, delivering an event) run one after another in the order they were made,
    /// in callbacks given to the scheduler service, with WorkflowEnvironment set to the instance.
    /// </summary>
    public sealed class WorkflowInstance
    {
        private readonly WorkflowRuntime m_runtime;
        private readonly Activity m_root;
        private readonly Guid m_instanceId = Guid.NewGuid();
        private readonly Queue<KeyValuePair<Activity, Action>> m_queue = new Queue<KeyValuePair<Activity, Action>>();
        private readonly List<HandleExternalEventActivity> m_waiting = new List<HandleExternalEventActivity>();
        private readonly List<Tuple<Type, string, ExternalDataEventArgs>> m_pendingEvents = new List<Tuple<Type, string, ExternalDataEventArgs>>();
        private bool m_scheduled;
        private bool m_ended;
        private bool m_reported;
        private Exception m_fault;

        internal WorkflowInstance(WorkflowRuntime runtime, Activity root)
        {
            m_runtime = runtime;
            m_root = root;
        }

        public Guid InstanceId
        {
            get { return m_instanceId; }
        }

        public WorkflowRuntime WorkflowRuntime
        {
            get { return m_runtime; }
        }

        internal Activity Root
        {
            get { return m_root; }
        }

        public void Start()
        {
            Execute(m_root, new ActivityExecutionContext(this, m_root));
        }

        internal void Execute(Activity activity, ActivityExecutionContext context)
        {
            activity.ExecutionStatus = ActivityExecutionStatus.Executing;
            Enqueue(activity, () =>
            {
                if (activity.Execute(context) == ActivityExecutionStatus.Closed)
                {
                    Close(activity, ActivityExecutionResult.Succeeded);
                }
            });
        }

        /// <summary>
        /// Closes the activity and queues a call to each of its Closed listeners; closing the
        /// root ends the instance.
        /// </summary>
        internal void Close(Activity activity, ActivityExecutionResult result)
        {
            if (activity.ExecutionStatus == ActivityExecutionStatus.Closed)
            {
                return;
            }
            activity.ExecutionStatus = ActivityExecutionStatus.Closed;
            activity.ExecutionResult = result;
            m_waiting.Remove(activity as HandleExternalEventActivity);
            if (activity == m_root)
            {
                lock (m_queue)
                {
                    m_ended = true;
                }
                return;
            }
            ActivityExecutionStatusChangedEventArgs args = new ActivityExecutionStatusChangedEventArgs(activity, result);
            foreach (IActivityEventListener<ActivityExecutionStatusChangedEventArgs> listener in activity.ClosedListeners)
            {
                Activity listeningActivity = listener as Activity;
                ActivityExecutionContext sender = (listeningActivity != null) ? listeningActivity.Context : activity.Context;
                Enqueue(listeningActivity, () => listener.OnEvent(sender, args));
            }
        }

        /// <summary>
        /// The first fault of an instance is the exception it terminates with once its root closes.
        /// </summary>
        internal void Fault(Activity activity, Exception exception)
        {
            // Unlike WF3, where an unhandled fault moves the activity to Faulting and passes the
            // exception up through its parents' HandleFault, this stub closes the activity as
            // Faulted at once and queues calls to its Closed listeners. The instance goes on until
            // its root closes, and only then is it reported as terminated with this first
            // exception.
            if (m_fault == null)
            {
                m_fault = exception;
            }
            Close(activity, ActivityExecutionResult.Faulted);
        }

        /// <summary>
        /// Hands the activity an event that arrived for it earlier, or registers it as waiting.
        /// </summary>
        internal ExternalDataEventArgs Wait(HandleExternalEventActivity activity)
        {
            Tuple<Type, string, ExternalDataEventArgs> pending = m_pendingEvents.Find(e => e.Item1 == activity.InterfaceType && e.Item2 == activity.EventName);
            if (pending != null)
            {
                m_pendingEvents.Remove(pending);
                return pending.Item3;
            }
            m_waiting.Add(activity);
            return null;
        }

        /// <summary>
        /// Queues an event of a local service for the activity waiting for it; it is kept until
        /// one waits when none does yet.
        /// </summary>
        internal void DeliverEvent(Type interfaceType, string eventName, ExternalDataEventArgs args)
        {
            Enqueue(null, () =>
            {
                HandleExternalEventActivity waiting = m_waiting.Find(a => a.InterfaceType == interfaceType && a.EventName == eventName);
                if (waiting == null)
                {
                    m_pendingEvents.Add(Tuple.Create(interfaceType, eventName, args));
                    return;
                }
                m_waiting.Remove(waiting);
                try
                {
                    waiting.Invoke(args);
                    Close(waiting, ActivityExecutionResult.Succeeded);
                }
                catch (Exception ex)
                {
                    Fault(waiting, ex);
                }
            });
        }

        private void Enqueue(Activity owner, Action action)
        {
            lock (m_queue)
            {
                if (m_ended)
                {
                    return;
                }
                m_queue.Enqueue(new KeyValuePair<Activity, Action>(owner, action));
                if (m_scheduled)
                {
                    return;
                }
                m_scheduled = true;
            }
            m_runtime.Scheduler.Schedule(Run, m_instanceId);
        }

        private void Run(object state)
        {
            Guid previous = WorkflowEnvironment.Current;
            WorkflowEnvironment.Current = m_instanceId;
            try
            {
                while (true)
                {
                    KeyValuePair<Activity, Action> item;
                    lock (m_queue)
                    {
                        if (m_ended || m_queue.Count == 0)
                        {
                            m_queue.Clear();
                            m_scheduled = false;
                            break;
                        }
                        item = m_queue.Dequeue();
                    }
                    try
                    {
                        item.Value();
                    }
                    catch (Exception ex)
                    {
                        Fault(item.Key ?? m_root, ex);
                    }
                }
            }
            finally
            {
                WorkflowEnvironment.Current = previous;
            }
            bool report;
            lock (m_queue)
            {
                report = m_ended && !m_reported;
                m_reported |= m_ended;
            }
            if (report)
            {
                m_runtime.OnEnded(this, m_fault);
            }
            else if (!m_ended)
            {
                m_runtime.OnIdled(this);
            }
        }
    }

    /// <summary>
    /// The workflow instance whose work the current thread runs.
    /// </summary>
    public static class WorkflowEnvironment
    {
        [ThreadStatic]
        private static Guid s_current;

        public static Guid WorkflowInstanceId
        {
            get
            {
                if (s_current == Guid.Empty)
                {
                    throw new InvalidOperationException("The thread runs no workflow instance.");
                }
                return s_current;
            }
        }

        internal static Guid Current
        {
            get { return s_current; }
            set { s_current = value; }
        }
    }

    public class WorkflowEventArgs : EventArgs
    {
        internal WorkflowEventArgs(WorkflowInstance instance)
        {
            WorkflowInstance = instance;
        }

        public WorkflowInstance WorkflowInstance { get; private set; }
    }

    /// <summary>
    /// OutputParameters holds the public readable properties that the workflow's classes declare
    /// (its class and its base classes of the same assembly).
    /// </summary>
    public class WorkflowCompletedEventArgs : WorkflowEventArgs
    {
        internal WorkflowCompletedEventArgs(WorkflowInstance instance)
            : base(instance)
        {
            OutputParameters = new Dictionary<string, object>();
            Type workflowType = instance.Root.GetType();
            for (Type type = workflowType; type.Assembly == workflowType.Assembly; type = type.BaseType)
            {
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        OutputParameters[property.Name] = property.GetValue(instance.Root, null);
                    }
                }
            }
        }

        public Dictionary<string, object> OutputParameters { get; private set; }
    }

    public class WorkflowTerminatedEventArgs : WorkflowEventArgs
    {
        internal WorkflowTerminatedEventArgs(WorkflowInstance instance, Exception exception)
            : base(instance)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
