// Stand-in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel): execution contexts.
using System;
using System.Collections.Generic;
using System.Workflow.Runtime;

namespace System.Workflow.ComponentModel
{
    /// <summary>
    /// The context an activity runs in: it executes and closes activities and hands out the
    /// runtime's services. The stand-in runs the activity itself in a new context (no copy of it).
    /// </summary>
    public sealed class ActivityExecutionContext : IServiceProvider
    {
        private readonly WorkflowInstance m_instance;
        private readonly Activity m_activity;
        private ActivityExecutionContextManager m_manager;

        internal ActivityExecutionContext(WorkflowInstance instance, Activity activity)
        {
            m_instance = instance;
            m_activity = activity;
            activity.Context = this;
        }

        public Activity Activity
        {
            get { return m_activity; }
        }

        public ActivityExecutionContextManager ExecutionContextManager
        {
            get { return m_manager ?? (m_manager = new ActivityExecutionContextManager(this)); }
        }

        internal WorkflowInstance Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Schedules the activity (this context's activity or a child of it) to run.
        /// </summary>
        public void ExecuteActivity(Activity activity)
        {
            if (activity == m_activity)
            {
                m_instance.Execute(activity, this);
            }
            else if (activity.Parent == m_activity)
            {
                m_instance.Execute(activity, new ActivityExecutionContext(m_instance, activity));
            }
            else
            {
                throw new InvalidOperationException("'" + activity.QualifiedName + "' is no child of '" + m_activity.QualifiedName + "'.");
            }
        }

        /// <summary>
        /// Closes this context's activity; its Closed listeners are called next.
        /// </summary>
        public void CloseActivity()
        {
            m_instance.Close(m_activity, ActivityExecutionResult.Succeeded);
        }

        public object GetService(Type serviceType)
        {
            return m_instance.WorkflowRuntime.GetService(serviceType);
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }
    }

    /// <summary>
    /// The child contexts of a context: one per child activity that runs in its own context.
    /// </summary>
    public sealed class ActivityExecutionContextManager
    {
        private readonly ActivityExecutionContext m_owner;
        private readonly List<ActivityExecutionContext> m_contexts = new List<ActivityExecutionContext>();

        internal ActivityExecutionContextManager(ActivityExecutionContext owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// A new context for a child activity, which is reset so it can run (again).
        /// </summary>
        public ActivityExecutionContext CreateExecutionContext(Activity activity)
        {
            if (activity.Parent != m_owner.Activity)
            {
                throw new InvalidOperationException("'" + activity.QualifiedName + "' is no child of '" + m_owner.Activity.QualifiedName + "'.");
            }
            if (GetExecutionContext(activity) != null)
            {
                throw new InvalidOperationException("'" + activity.QualifiedName + "' already runs in a context.");
            }
            activity.ExecutionStatus = ActivityExecutionStatus.Initialized;
            activity.ExecutionResult = ActivityExecutionResult.None;
            ActivityExecutionContext context = new ActivityExecutionContext(m_owner.Instance, activity);
            m_contexts.Add(context);
            return context;
        }

        public ActivityExecutionContext GetExecutionContext(Activity activity)
        {
            return m_contexts.Find(context => context.Activity == activity);
        }

        /// <summary>
        /// Releases the context of a closed child.
        /// </summary>
        public void CompleteExecutionContext(ActivityExecutionContext childContext)
        {
            if (childContext.Activity.ExecutionStatus != ActivityExecutionStatus.Closed)
            {
                throw new InvalidOperationException("'" + childContext.Activity.QualifiedName + "' has not closed.");
            }
            m_contexts.Remove(childContext);
        }
    }
}
