namespace Fensanix.Foundation.Wwf.Runtime.Hosting
{
    using System;
    using System.Reflection;
    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime.Hosting;
    using Fensanix.Foundation.Diagnostics;

    /// <summary>
    /// Dummy version of the WorkflowPersistenceService.
    /// This dummy implementation is used to make sure that the workflow would get the right status after it saves its state
    /// so that it is possible to unload an active instance and free up memory.
    ///
    /// Note that an addwholevlueactivity instance with check on counter >200 would crash without this service, because
    /// it gets waiting/idle on every step. The runtime assumes it is complete, but it requires the service to set it as idle.
    /// After adding this dummy persistence service, the issue is solved.
    /// </summary>
    public class DummyPersistenceService : WorkflowPersistenceService
    {
        /// <summary>
        /// The logger of this class.
        /// </summary>
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets the completed context activity.
        /// Current implementation does nothing, but throws an exception. 
        /// Overriding to preserve behavior in previous releases.
        /// </summary>
        /// <param name="scopeId">The scope id.</param>
        /// <param name="outerActivity">The outer activity.</param>
        /// <returns>A dummy activity</returns>
        protected override Activity LoadCompletedContextActivity(Guid scopeId, Activity outerActivity)
        {
            // Completed context activities are never stored, so there is nothing to load; reaching
            // this throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Loads the workflow instance state.
        /// Current implementation does nothing, but throws an exception. 
        /// Overriding to preserve behavior in previous releases.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <returns>A dummy activity</returns>
        protected override Activity LoadWorkflowInstanceState(Guid instanceId)
        {
            // No instance state is ever saved, so an unloaded instance cannot be reloaded and this
            // always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Saves the completed context activity.
        /// Current implementation does nothing, but throws an exception. 
        /// Overriding to preserve behavior in previous releases.
        /// </summary>
        /// <param name="activity">The activity to save</param>
        protected override void SaveCompletedContextActivity(Activity activity)
        {
            // Completed scopes are not persisted; the runtime must not rely on reloading them.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Informs the runtime that the state has been saved, so that it does not have to remain in memory.
        /// This is important, because an active workflow is in memory until it is nicely unloaded.
        /// Without this service, we have a memory leak.
        /// </summary>
        /// <param name="rootActivity">The root activity.</param>
        /// <param name="unlock">if set to <c>true</c> the state is unlocked.</param>
        protected override void SaveWorkflowInstanceState(Activity rootActivity, bool unlock)
        {
            // tell the world.
            // note that the instance state is not saved, because we do not need to rehost a workflow after unloading it.
            s_log.Info("Save workflow instance state is called but nothing is saved because this is a dummy persistence service.");
        }

        /// <summary>
        /// Unloading an activity using this persistence service is not allowed. This is not the design goal.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns>False, because it is not allowed to unload the activity.</returns>
        protected override bool UnloadOnIdle(Activity activity)
        {
            // Returning false keeps idle instances in memory instead of unloading them
            // automatically; unloading only happens when requested explicitly.
            return false;
        }

        /// <summary>
        /// Unlocks the workflow instance state.
        /// </summary>
        /// <param name="rootActivity">The root activity.</param>
        protected override void UnlockWorkflowInstanceState(Activity rootActivity)
        {
            // No lock is held by this service, so unlocking only logs.
            s_log.Info("The workflow instance state is unlocked.");
        }
    }
}
