namespace Fensanix.Foundation.Wwf
{
    using System;
    using Fensanix.Foundation;
    using Fensanix.Foundation.Diagnostics;

    /// <summary>
    /// To be able to recognize errors and warnings in log4net, a unique error code is defined for each log.error or log.warning call.
    /// </summary>
    public static class FensanixErrors
    {
        /// <summary>
        /// The workflow instance contains no start activity.
        /// </summary>
        /// <param name="log">The log from which this static function is called</param>
        /// <returns>Error Object</returns>
        public static FensanixError NoStartActivity(ILog log)
        {
            // Each error has a fixed numeric code in the 20000 range so log entries can be matched
            // to their cause; codes must stay unique.
            return Fensanix.Foundation.FensanixErrors.CreateError(log, FensanixErrorCodes.NoStartActivity, "No start activity was found on the workflow instance");
        }

        /// <summary>
        /// The workflow instance contains multiple start activities, which is not allowed.
        /// </summary>
        /// <param name="log">The log from which this static function is called</param>
        /// <returns>Error Object</returns>
        public static FensanixError MultipleStartActivities(ILog log)
        {
            return Fensanix.Foundation.FensanixErrors.CreateError(log, FensanixErrorCodes.MultipleStartActivities, "More than 1 start activity was found on the workflow.");
        }

        /// <summary>
        /// An communication service was expected to be registered in the activity execution context, but it was not there.s
        /// </summary>
        /// <param name="log">The log from which this static function is called</param>
        /// <param name="expectedService">The service that was expected to be available.</param>
        /// <returns>
        /// Error Object
        /// </returns>
        public static FensanixError ExpectedServiceNotAvailable(ILog log, Type expectedService)
        {
            // The service type is formatted into the message through its ToString.
            return Fensanix.Foundation.FensanixErrors.CreateError(log, FensanixErrorCodes.ExpectedServiceNotAvailable, "The workflow communication service could not be found: {0}", expectedService);
        }

        /// <summary>
        /// The last activity in the workflow chain, is no FinishActivity.
        /// </summary>
        /// <param name="log">The log from which this static function is called</param>
        /// <param name="activityQualifiedName">The activity type.</param>
        /// <returns>Error Object</returns>
        public static FensanixError LastActivityNoFinishActivity(ILog log, string activityQualifiedName)
        {
            return Fensanix.Foundation.FensanixErrors.CreateError(log, FensanixErrorCodes.LastActivityNoFinishActivity, "The activity '{0}' was the last activity in the workflow, but it is no FinishActivity.", activityQualifiedName);
        }

        /// <summary>
        /// After executing a switch activity, no matching case, nor the default activity is found.
        /// </summary>
        /// <param name="log">The log from which this static function is called</param>
        /// <param name="activityQualifiedName">Type of the activity.</param>
        /// <returns>Error Object</returns>
        public static FensanixError FoundNoSuccessorForSwitchActivity(ILog log, string activityQualifiedName)
        {
            return Fensanix.Foundation.FensanixErrors.CreateError(log, FensanixErrorCodes.FoundNoSuccessorForSwitchActivity, "The switch activity '{0}' has no matching case activity and no default activity.", activityQualifiedName);
        }

        /// <summary>
        /// If an workflow (as a whole) throws an exception, this exception is logged.
        /// This should not happen in practice!!!
        /// </summary>
        /// <param name="log">The log from which this static function is called</param>
        /// <param name="workflowType">Type of the workflow.</param>
        /// <param name="workflowInstanceId">The workflow instance.</param>
        /// <param name="exception">The exception.</param>
        /// <returns>Error Object</returns>
        public static FensanixError ExceptionInWorkflow(ILog log, string workflowType, Guid workflowInstanceId, Exception exception)
        {
            // The whole exception object is formatted into the message through its ToString.
            return Fensanix.Foundation.FensanixErrors.CreateError(log, FensanixErrorCodes.ExceptionInWorkflow, "There was an exception when executing the workflow of type '{0}' with ID '{1}'. The exception is: '{2}'", workflowType, workflowInstanceId, exception);
        }
    }
}
