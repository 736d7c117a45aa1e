// Stand-in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel): activities, composites, conditions and parameter bindings.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Workflow.Runtime;

namespace System.Workflow.ComponentModel
{
    public enum ActivityExecutionStatus
    {
        Initialized,
        Executing,
        Closed
    }

    public enum ActivityExecutionResult
    {
        None,
        Succeeded,
        Faulted
    }

    public interface IActivityEventListener<T> where T : EventArgs
    {
        void OnEvent(object sender, T e);
    }

    public sealed class ActivityExecutionStatusChangedEventArgs : EventArgs
    {
        internal ActivityExecutionStatusChangedEventArgs(Activity activity, ActivityExecutionResult result)
        {
            Activity = activity;
            ExecutionResult = result;
        }

        public Activity Activity { get; private set; }

        public ActivityExecutionResult ExecutionResult { get; private set; }
    }

    /// <summary>
    /// A step of a workflow. Execute does the work: it returns Closed when done, or Executing when
    /// the activity closes later through its context; an exception closes it as Faulted.
    /// </summary>
    public class Activity : DependencyObject
    {
        /// <summary>
        /// The event raised when the activity closes; listeners register with RegisterForStatusChange.
        /// </summary>
        public static readonly DependencyProperty ClosedEvent = DependencyProperty.Register("Closed", typeof(EventHandler<ActivityExecutionStatusChangedEventArgs>), typeof(Activity));

        private readonly List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>> m_closedListeners = new List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>>();
        private CompositeActivity m_parent;

        public string Name { get; set; }

        /// <summary>
        /// The names from the root down to this activity, joined with '.'.
        /// </summary>
        public string QualifiedName
        {
            get { return (m_parent == null) ? Name : m_parent.QualifiedName + "." + Name; }
        }

        public CompositeActivity Parent
        {
            get { return m_parent; }
            internal set
            {
                m_parent = value;
                ParentDependencyObject = value;
            }
        }

        public ActivityExecutionStatus ExecutionStatus { get; internal set; }

        public ActivityExecutionResult ExecutionResult { get; internal set; }

        protected Guid WorkflowInstanceId
        {
            get
            {
                WorkflowInstance instance = Instance;
                return (instance == null) ? Guid.Empty : instance.InstanceId;
            }
        }

        /// <summary>
        /// Set on the root activity of a running instance.
        /// </summary>
        internal WorkflowInstance RootInstance { get; set; }

        internal WorkflowInstance Instance
        {
            get
            {
                Activity root = this;
                while (root.m_parent != null)
                {
                    root = root.m_parent;
                }
                return root.RootInstance;
            }
        }

        /// <summary>
        /// The context the activity runs in at present.
        /// </summary>
        internal ActivityExecutionContext Context { get; set; }

        internal IActivityEventListener<ActivityExecutionStatusChangedEventArgs>[] ClosedListeners
        {
            get
            {
                lock (m_closedListeners)
                {
                    return m_closedListeners.ToArray();
                }
            }
        }

        public void RegisterForStatusChange(DependencyProperty dependencyProp, IActivityEventListener<ActivityExecutionStatusChangedEventArgs> activityStatusChangeListener)
        {
            CheckClosedEvent(dependencyProp);
            lock (m_closedListeners)
            {
                m_closedListeners.Add(activityStatusChangeListener);
            }
        }

        public void UnregisterForStatusChange(DependencyProperty dependencyProp, IActivityEventListener<ActivityExecutionStatusChangedEventArgs> activityStatusChangeListener)
        {
            CheckClosedEvent(dependencyProp);
            lock (m_closedListeners)
            {
                m_closedListeners.Remove(activityStatusChangeListener);
            }
        }

        public Activity GetActivityByName(string activityQualifiedName)
        {
            return GetActivityByName(activityQualifiedName, false);
        }

        /// <summary>
        /// Finds the activity with this qualified name below this activity, or, unless
        /// withinThisActivityOnly, anywhere in the workflow; null when there is none.
        /// </summary>
        public Activity GetActivityByName(string activityQualifiedName, bool withinThisActivityOnly)
        {
            Activity start = this;
            while (!withinThisActivityOnly && start.m_parent != null)
            {
                start = start.m_parent;
            }
            return Find(start, activity => activity.QualifiedName == activityQualifiedName);
        }

        protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// The first activity, depth first from this one, that matches; null when there is none.
        /// </summary>
        internal static Activity Find(Activity activity, Predicate<Activity> match)
        {
            if (match(activity))
            {
                return activity;
            }
            CompositeActivity composite = activity as CompositeActivity;
            if (composite != null)
            {
                foreach (Activity child in composite.Activities)
                {
                    Activity found = Find(child, match);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private static void CheckClosedEvent(DependencyProperty dependencyProp)
        {
            if (dependencyProp != ClosedEvent)
            {
                throw new ArgumentException("Only Activity.ClosedEvent can be listened to.", "dependencyProp");
            }
        }
    }

    /// <summary>
    /// An activity with child activities, which it runs itself through execution contexts.
    /// </summary>
    public class CompositeActivity : Activity
    {
        private readonly ActivityCollection m_activities;

        public CompositeActivity()
        {
            m_activities = new ActivityCollection(this);
        }

        public ActivityCollection Activities
        {
            get { return m_activities; }
        }

        protected bool CanModifyActivities { get; set; }
    }

    /// <summary>
    /// The children of a composite activity; adding a child makes the composite its parent.
    /// </summary>
    public sealed class ActivityCollection : Collection<Activity>
    {
        private readonly CompositeActivity m_owner;

        internal ActivityCollection(CompositeActivity owner)
        {
            m_owner = owner;
        }

        protected override void InsertItem(int index, Activity item)
        {
            item.Parent = m_owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Activity item)
        {
            this[index].Parent = null;
            item.Parent = m_owner;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Activity activity in this)
            {
                activity.Parent = null;
            }
            base.ClearItems();
        }
    }

    /// <summary>
    /// A condition an activity evaluates at run time; the provider is the activity's execution context.
    /// </summary>
    public abstract class ActivityCondition : DependencyObject
    {
        public abstract bool Evaluate(Activity activity, IServiceProvider provider);
    }

    /// <summary>
    /// A named value of an activity; its Value may be bound to a member of another activity.
    /// </summary>
    public sealed class WorkflowParameterBinding : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(WorkflowParameterBinding));

        public WorkflowParameterBinding()
        {
        }

        public WorkflowParameterBinding(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; set; }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }

    /// <summary>
    /// The parameter bindings of an activity, keyed by parameter name.
    /// </summary>
    public sealed class WorkflowParameterBindingCollection : KeyedCollection<string, WorkflowParameterBinding>
    {
        private readonly Activity m_ownerActivity;

        public WorkflowParameterBindingCollection(Activity ownerActivity)
        {
            m_ownerActivity = ownerActivity;
        }

        protected override string GetKeyForItem(WorkflowParameterBinding item)
        {
            return item.ParameterName;
        }

        protected override void InsertItem(int index, WorkflowParameterBinding item)
        {
            item.ParentDependencyObject = m_ownerActivity;
            base.InsertItem(index, item);
        }
    }
}
