namespace Fensanix.Foundation.Wwf.Runtime.Hosting
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading;

    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime;
    using System.Workflow.Runtime.Hosting;

    using Fensanix.Foundation.Diagnostics;
    using Fensanix.Foundation.Threading;

    /// <summary>
    /// A WorkflowSchedulerService for wwf to run activities on a Thread pool in an STA runspace.
    /// </summary>
    public class STAThreadWorkflowSchedulerService : WorkflowSchedulerService
    {
        #region private class
        /// <summary>
        /// Helper class for managing the TimerCallBacks.
        /// </summary>
        private class TimerInformation
        {
            /// <summary>
            /// Gets or sets the call back.
            /// </summary>
            public WaitCallback CallBack { get; set; }

            /// <summary>
            /// Gets or sets the workflow instance id.
            /// </summary>
            public Guid WorkflowInstanceId { get; set; }

            /// <summary>
            /// Gets or sets the when UTC.
            /// </summary>
            public DateTime WhenUtc { get; set; }

            /// <summary>
            /// Gets or sets the timer id.
            /// </summary>
            public Guid TimerId { get; set; }
        }
        #endregion

        #region private memebers

        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The threadpool controller.
        /// </summary>
        private STAThreadPool m_threadPool;

        /// <summary>
        /// The dictionary with all the Timer objects.
        /// </summary>
        private Dictionary<Guid, Timer> m_timers;

        /// <summary>
        /// The longest time a Timer waits (about 49.7 days); a later time is reached in steps.
        /// </summary>
        private static readonly TimeSpan s_maxTimerInterval = TimeSpan.FromMilliseconds(uint.MaxValue - 1);

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="STAThreadWorkflowSchedulerService"/> class.
        /// It creates a new object of <see cref="STAThreadPool"/>.
        /// </summary>
        public STAThreadWorkflowSchedulerService() 
        {
            m_timers = new Dictionary<Guid, Timer>();
            // Pool arguments are passed as given; the string names the pool threads for
            // diagnostics.
            m_threadPool = new STAThreadPool(5, 100, "STAThreadWorkflowSchedulerService");
        }
        #region public/protected Methods

        /// <summary>
        /// Cancel the Callback.
        /// </summary>
        /// <param name="timerId">Timer Id</param>
        protected override void Cancel(Guid timerId)
        {
            s_log.DebugFormat("Canceling timer with id '{0}'", timerId);
            // Cancelling an unknown or already fired timer is a no-op, because RemoveTimer ignores
            // missing ids.
            RemoveTimer(timerId);
        }

        /// <summary>
        /// Schedules the <paramref name="callback"/> to be executed immediately.
        /// It uses the call back and workflow instance Id's to create a task for the <see cref="STAThreadPool"/>
        /// and adds the task to the queue.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="workflowInstanceId">The workflow instance id to use.</param>
        protected override void Schedule(WaitCallback callback, Guid workflowInstanceId)
        {
            Validate.IsNotNull(callback, "WaitCallback");
            // An empty instance id is rejected here, so the timer path also refuses one before
            // creating a timer.
            Validate.IsNotEmpty(workflowInstanceId, "WorkflowInstanceId");

            s_log.DebugFormat("Schedule callback for workflow '{0}'", workflowInstanceId);
            m_threadPool.PostRequest(
                callback,
                workflowInstanceId);
        }

        /// <summary>
        /// Schedules the call back.
        /// This function creates a Timer object to fire the callback at the right time.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        /// <param name="whenUtc">The time when to fire.</param>
        /// <param name="timerId">The timer id.</param>
        protected override void Schedule(WaitCallback callback, Guid workflowInstanceId, DateTime whenUtc, Guid timerId)
        {
            Validate.IsNotNull(callback, "WaitCallback");
            Validate.IsNotEmpty(workflowInstanceId, "WorkflowInstanceId");

            s_log.DebugFormat("Schedule callback for workflow '{0}' to be executed on '{1}' with timerId '{2}'", workflowInstanceId, whenUtc, timerId);
            TimerCallback tc = new TimerCallback(this.OnTimerCallback);

            // Interval is computed against the current UTC time; whenUtc must be UTC or the delay
            // is shifted by the local offset.
            TimeSpan interval = whenUtc.Subtract(DateTime.UtcNow);

            if (interval.Ticks > 0)
            {
                // use a Timer Information class because we also need the workflow instance and the call back reference after the fire.
                TimerInformation timerInformation = new TimerInformation();
                timerInformation.CallBack = callback;
                timerInformation.TimerId = timerId;
                timerInformation.WhenUtc = whenUtc;
                timerInformation.WorkflowInstanceId = workflowInstanceId;

                s_log.DebugFormat(
                    "Create timer for timerId '{0}' and workflow '{1}' to be fired on '{2}' for the scheduled callback.", 
                    timerId,
                    workflowInstanceId,
                    whenUtc);

                // create + add the new timer, which will fire at the right moment.
                lock (m_timers)
                {
                    // A period of -1 ms makes the timer fire once only; beyond the longest wait it
                    // fires early and OnTimerCallback arms it again. Dictionary.Add throws if
                    // the same timerId is scheduled twice while the first is pending.
                    Timer t = new Timer(tc, timerInformation, interval < s_maxTimerInterval ? interval : s_maxTimerInterval, Timeout.InfiniteTimeSpan);
                    m_timers.Add(timerId, t);
                }
            }
            else
            {
                s_log.InfoFormat("The timer with ID '{0}' is already expired for workflow '{1}'", timerId, workflowInstanceId);

                // this time is already expired. Just run the call back.
                this.Schedule(callback, workflowInstanceId);
            }
        }

        /// <summary>
        /// Start the scheduler.
        /// </summary>
        protected override void Start()
        {
            m_threadPool.Start();
            base.Start();
        }

        /// <summary>
        /// Stop the scheduler.
        /// </summary>
        protected override void Stop()
        {
            // The pool is stopped before timers are disposed; a timer firing in between can still
            // post to the stopped pool.
            m_threadPool.Stop();

            lock (m_timers)
            {
                foreach (Timer t in m_timers.Values)
                {
                    t.Dispose();
                }

                m_timers.Clear();
            }
            base.Stop();
        }
        #endregion

        #region private methods
        /// <summary>
        /// This function is the Call Back called by the Timer.
        /// After the timer fired, this function posts the next call back to the <see cref="STAThreadPool"/>.
        /// </summary>
        /// <param name="stateInfo">The state info.</param>
        private void OnTimerCallback(object stateInfo)
        {
            TimerInformation ti = stateInfo as TimerInformation;
            
            // the state info is an internal construction. Should allways be correct.
            if (ti == null)
            {
#pragma warning disable LOG003
                s_log.ErrorFormat("Call of function OnTimerCallback but the argument is not of type '{0}'. It is of type '{1}'", typeof(TimerInformation), stateInfo == null ? null : stateInfo.GetType());
#pragma warning restore LOG003
            }
            else
            {
                if (s_log.IsDebugEnabled)
                {
                    s_log.DebugFormat("Received timer callback to execute the callback for workflow '{0}' and timerId '{1}' on '{2}'", ti.WorkflowInstanceId, ti.TimerId, ti.WhenUtc);
                }

                // A timer that waited its longest is armed again for the rest of the time, unless
                // it was cancelled.
                TimeSpan rest = ti.WhenUtc.Subtract(DateTime.UtcNow);
                lock (m_timers)
                {
                    Timer t;
                    if (rest.Ticks > 0 && m_timers.TryGetValue(ti.TimerId, out t))
                    {
                        t.Change(rest < s_maxTimerInterval ? rest : s_maxTimerInterval, Timeout.InfiniteTimeSpan);
                        return;
                    }
                }

                // The callback is posted before the timer entry is removed, so a concurrent Cancel
                // at this point only disposes the already fired timer.
                this.Schedule(ti.CallBack, ti.WorkflowInstanceId);
                this.RemoveTimer(ti.TimerId);
            }
        }

        /// <summary>
        /// Removes and disposes the timer with timerId <paramref name="timerId"/> from the Timer dictionary.
        /// </summary>
        /// <param name="timerId">The timer id.</param>
        private void RemoveTimer(Guid timerId)
        {
            lock (m_timers)
            {
                Timer t;

                // TryGetValue keeps double removal harmless, which happens when Cancel and the
                // fire path race.
                if (m_timers.TryGetValue(timerId, out t))
                {
                    s_log.DebugFormat("Remove timer with id '{0}' from the Timer collection.", timerId);
                    t.Dispose();
                    m_timers.Remove(timerId);
                }
            }
        }
        #endregion
    }
}
