#region Using


#endregion

namespace Fensanix.Foundation.Wwf
{
    /// <summary>
    /// Holds the numeric error codes used by the workflow; all codes lie in the 20000 range and
    /// must stay unique within this class.
    /// </summary>
    public class FensanixErrorCodes
    {
        #region Fensanix error code

        /// <summary>
        /// Every member is a constant, so an instance carries no state.
        /// </summary>
        public FensanixErrorCodes()
        {
        }

        /// <summary>
        /// The workflow does not contain a start activity
        /// </summary>
        public const int NoStartActivity = 20000;
        /// <summary>
        /// More than one start activity was found in the workflow
        /// </summary>
        public const int MultipleStartActivities = 20001;
        /// <summary>
        /// A reference to a service could not be made.
        /// </summary>
        public const int ExpectedServiceNotAvailable = 20002;
        /// <summary>
        /// The last activity in the workflow is not a StopActivity
        /// </summary>
        public const int LastActivityNoFinishActivity = 20003;
        /// <summary>
        /// A failure occured while trying to determine the next activity in the workflow.
        /// </summary>
        public const int FoundNoSuccessorForSwitchActivity = 20004;
        /// <summary>
        /// An exception occurred within the execution of the workflow
        /// </summary>
        public const int ExceptionInWorkflow = 20005;

        #endregion
    }
}
