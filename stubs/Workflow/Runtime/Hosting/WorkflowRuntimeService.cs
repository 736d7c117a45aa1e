// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Runtime.Hosting): the services a host adds to the runtime.
using System;
using System.Threading;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime.Hosting
{
    /// <summary>
    /// A service of the runtime; started and stopped with it.
    /// </summary>
    public abstract class WorkflowRuntimeService
    {
        protected WorkflowRuntime Runtime { get; private set; }

        internal void SetRuntime(WorkflowRuntime runtime)
        {
            Runtime = runtime;
        }

        protected internal virtual void Start()
        {
        }

        protected internal virtual void Stop()
        {
        }
    }

    /// <summary>
    /// Runs the work of the workflow instances: the runtime hands every batch of an instance's
    /// work to Schedule, and each callback is to be run once, on any thread.
    /// </summary>
    public abstract class WorkflowSchedulerService : WorkflowRuntimeService
    {
        protected internal abstract void Schedule(WaitCallback callback, Guid workflowInstanceId);

        protected internal abstract void Schedule(WaitCallback callback, Guid workflowInstanceId, DateTime whenUtc, Guid timerId);

        protected internal abstract void Cancel(Guid timerId);
    }

    /// <summary>
    /// Stores instance state. The runtime calls SaveWorkflowInstanceState each time an instance
    /// idles (unlock = UnloadOnIdle), and once more when it ends. The stand-in keeps every
    /// instance in memory, so it never unloads or loads one.
    /// </summary>
    public abstract class WorkflowPersistenceService : WorkflowRuntimeService
    {
        protected internal abstract void SaveWorkflowInstanceState(Activity rootActivity, bool unlock);

        protected internal abstract Activity LoadWorkflowInstanceState(Guid instanceId);

        protected internal abstract void UnlockWorkflowInstanceState(Activity rootActivity);

        protected internal abstract void SaveCompletedContextActivity(Activity activity);

        protected internal abstract Activity LoadCompletedContextActivity(Guid scopeId, Activity outerActivity);

        protected internal abstract bool UnloadOnIdle(Activity activity);
    }
}
