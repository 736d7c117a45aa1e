 /*
  * Runs its child activities as a flowchart driven by the Transitions collection rather than by
  * child order. Execute finds the single StartActivity, derives the qualified-name prefix of the
  * children and launches the start activity in a new child execution context. Each time a launched
  * activity closes, OnEvent copies the clone's property values back onto the defined activity,
  * picks the successor with FindNextActivity and launches it, until a FinishActivity ends the run.
  * Successors are resolved by name through GetDestinationActivity, which relies on the prefix set
  * in Execute. A DecisionActivity chooses its successor by edge, and a SwitchActivity chooses by
  * asking its CaseActivity successors to match.
  */
 using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using System.Workflow.ComponentModel;

using Fensanix.Foundation;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Wwf.Activities;

namespace Fensanix.Foundation.Wwf.Activities
{
    [System.ComponentModel.Designer(typeof(FlowchartActivityDesigner), typeof(System.ComponentModel.Design.IRootDesigner))]
    [System.ComponentModel.Designer(typeof(FlowchartActivityDesigner), typeof(System.ComponentModel.Design.IDesigner))]
    public class FlowchartActivity : CompositeActivity, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>, IServiceProvider
    {
        // Static logger.
        private static ILog s_log =
            LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each transition names its source and destination activities by short name and records
        /// the source edge. Order matters, since the first matching transition wins in
        /// FindNextActivity.
        /// </summary>
        private Collection < Transition > m_transitions = new Collection < Transition >();
        /// <summary>
        /// Set in Execute and prefixed to each transition's destination name; for a start activity
        /// with QualifiedName "Main.Start1" and Name "Start1" it becomes "Main.". While it is still
        /// null, concatenation leaves names unprefixed.
        /// </summary>
        private String m_childActivitiesQualifiedNamePrefix = null;

        public FlowchartActivity()
        {
            LogDebug(".ctor", "Start");
            InitializeComponent();
            LogDebug(".ctor", "Done");
        }

        #region - Properties

        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Browsable(false)]
        public Collection < Transition > Transitions
        {
            get { return m_transitions; }
        }
        /// <summary>
        /// Follows the ComponentModel ShouldSerialize naming pattern, so the designer writes the
        /// transitions only when this flowchart is the root activity and not nested in another.
        /// </summary>
        private bool ShouldSerializeTransitions()
        {
            return (this.Parent == null);
        }

        #endregion

        #region - Overrides
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // Every child is scanned; a second StartActivity throws even after one was found, and
            // finding none throws after the loop.
            System.Workflow.ComponentModel.Activity startActivity = null;

            // Search the start activity (there must be one and only one) ...
            foreach (System.Workflow.ComponentModel.Activity a in this.Activities)
            {
                StartActivity foundStartActivity = a as StartActivity;
                if (foundStartActivity != null)
                {
                    LogDebug("Execute", "Found start activity: {0}", foundStartActivity.Name);
                    if (startActivity != null)
                    {
                        throw new FensanixException(FensanixErrors.MultipleStartActivities(s_log));
                    }
                    startActivity = foundStartActivity;
                }
            } // ... search the start activity (there must be one and only one)...
            if (startActivity == null)
            {
                throw new FensanixException(FensanixErrors.NoStartActivity(s_log));
            }

            // An activity's qualified name is delimited with '.' characters:
            // WorkflowName[.ParentActivityQualifiedName].[ActivityName]
            m_childActivitiesQualifiedNamePrefix = startActivity.QualifiedName.Substring(0,
                startActivity.QualifiedName.Length - startActivity.Name.Length);

            LogDebug("Execute", "About to execute start activity");
            LaunchActivity(startActivity, executionContext);
            LogDebug("Execute", "Start activity executed");
            // The flowchart stays open; it is closed only from OnEvent, on a fault or when no next
            // activity exists.
            return ActivityExecutionStatus.Executing;
        }

        /// <summary>
        /// Called when an activity launched by LaunchActivity closes; sender is this flowchart's
        /// execution context and e.Activity is the copy that ran in its own child context.
        /// </summary>
        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            LogDebug("OnEvent", "Start");

            ActivityExecutionContext executionContext = sender as ActivityExecutionContext;
            System.Workflow.ComponentModel.Activity finishedActivity = e.Activity;
            LogDebug("OnEvent", "Finished Activity = {0}", finishedActivity.QualifiedName);

            // Unregister from the event at execution end and complete the execution context (to release resources):
            finishedActivity.UnregisterForStatusChange(ClosedEvent, this);
            // The child context is completed before anything else, so its resources are released
            // whether the run then continues, faults or finishes.
            ActivityExecutionContextManager executionContextManager = executionContext.ExecutionContextManager;
            executionContextManager.CompleteExecutionContext(executionContextManager.GetExecutionContext(finishedActivity));

            // Did the activity finish unsuccessfully?
            if (e.ExecutionResult == ActivityExecutionResult.Faulted)
            {
                // Log the failure and just close the execution context of this activity.
                s_log.ErrorFormat("OnEvent -- An error occured while executing activity '{0}'", finishedActivity.QualifiedName);
                // A faulted step ends the whole flowchart: the flowchart is closed and no
                // successor is launched.
                executionContext.CloseActivity();
                return;
            }

            // Recover properties of activity to keep possibly set properties.
            RecoverProperties(finishedActivity);

            // Values have already been copied onto the defined activity, but the successor is
            // chosen from the copy that ran, which carries the Result or state set at runtime.
            System.Workflow.ComponentModel.Activity nextActivity = FindNextActivity(finishedActivity, executionContext);

            // No next activity means the flowchart has reached its finish activity.
            if (nextActivity == null)
            {
                LogDebug("OnEvent", "No next activity found, about to close execution context");
                executionContext.CloseActivity();
            }
            else
            {
                LogDebug("OnEvent", "Found next Activity: {0}; About to launch this activity.", nextActivity.QualifiedName);
                // Each launch creates a fresh child context and registers for its close, so this
                // handler runs once per step until a FinishActivity is reached.
                LaunchActivity(nextActivity, executionContext);
                LogDebug("OnEvent", "Launched activity {0}", nextActivity.QualifiedName);
            }

            LogDebug("OnEvent", "Done");
        }
        #endregion

        /// <summary>
        /// If child activities are added, removed, or changed at runtime, "rerun" WF activities
        /// will have a new object and the reference of the old object is no longer usable.
        /// 
        /// As a workaround, we are cloning not yet started activities when starting the workflow.
        /// Unfortunately the basic activity clones do not have some parameters set in the workflow,
        /// so this method recovers these parameters from the original activity to its clone.
        /// 
        /// If a property has been changed at the clone (i.e. compared to its initial value), it will
        /// not be recovered because this has been changed for good reason.
        /// </summary>
        /// <param name="activityClone"></param>
        private void RecoverProperties(System.Workflow.ComponentModel.Activity activityClone)
        {
            LogDebug("RecoverProperties", "Start");
            Validate.IsNotNull(activityClone, "activityClone");
            // The copy and the defined activity share the same qualified name, so this lookup
            // finds the definition the copy was made from.
            System.Workflow.ComponentModel.Activity originalActivity = GetActivityByName(activityClone.QualifiedName, false);
            Validate.IsNotNull(originalActivity, "originalActivity");

            LogDebug("RecoverProperties", "About to recover properties for activity {0}", activityClone.QualifiedName);
            Type type = activityClone.GetType();
            // These counters feed only the summary logged at the end.
            int numSuccessful = 0;
            int numFailed = 0;
            int numSkipped = 0;
            // Only public instance properties of the copy's runtime type are visited, and values
            // are always written onto the original activity, taken from the copy.
            foreach (PropertyInfo propertyInfo in
                type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Parameter-binding collections are merged entry by entry instead of being
                // replaced, and these entries are not counted in the totals logged at the end.
                if (propertyInfo.PropertyType == typeof(WorkflowParameterBindingCollection))
                {
                    // We need to handle this special case...
                    WorkflowParameterBindingCollection wpbsClone =
                       (WorkflowParameterBindingCollection)
                       propertyInfo.GetValue(activityClone, null);
                    WorkflowParameterBindingCollection wpbsOrig =
                        (WorkflowParameterBindingCollection)
                        propertyInfo.GetValue(originalActivity, null);

                    // Recovering a dependency property without the initial values can
                    // break certain workflows, so bindings that are set are skipped.
                    foreach (WorkflowParameterBinding clone in wpbsClone)
                    {
                        // A binding whose Value is itself bound to another property is left alone;
                        // only plain values are copied.
                        if (clone.IsBindingSet(WorkflowParameterBinding.ValueProperty))
                        {
                            LogDebug("RecoverProperties", "Skipped ParameterBindings[{0}]: binding is set", clone.ParameterName);
                        }
                        else if (!wpbsOrig.Contains(clone.ParameterName))
                        {
                            // Names that the original collection lacks are skipped rather than
                            // added.
                            LogDebug("RecoverProperties", "Skipped ParameterBindings[{0}]: not present in source collection", clone.ParameterName);
                        }
                        else
                        {
                            // Copies the runtime value onto the original binding with the same
                            // parameter name.
                            wpbsOrig[clone.ParameterName].Value = clone.Value;
                            LogDebug("RecoverProperties", "Recovered ParameterBindings[{0}]", clone.ParameterName);
                        }
                    }
                    // Without this, the collection property itself would also go through the
                    // generic compare-and-set path below.
                    continue; // Important
                }
                // Read-only and write-only properties cannot be copied, so they count as skipped.
                if (!propertyInfo.CanRead || !propertyInfo.CanWrite)
                {
                    LogDebug("RecoverProperties", "Skipped property '{0}': Not readable or writable", propertyInfo.Name);
                    ++numSkipped;
                    continue;
                }

                // Are the values the same? If they are then we don't need to anything ...
                object valueClone = propertyInfo.GetValue(activityClone, null);
                object valueOrig = propertyInfo.GetValue(originalActivity, null);
                // Object.Equals treats two nulls as equal and otherwise uses the copy value's own
                // Equals, so reference types without value equality are compared by identity.
                if (Object.Equals(valueClone, valueOrig))
                {
                    LogDebug("RecoverProperties", "Skipped property '{0}': Values are equal", propertyInfo.Name);
                    ++numSkipped;
                    continue;
                }

                // We replace the "ConditionCaseActivity.Condition" by our own code condition
                // at this point so we should not try to override a code condition.
                if (originalActivity is ConditionCaseActivity && propertyInfo.Name.Equals("Condition"))
                {
                    // Checking IsDebugEnabled first avoids the GetType call and the formatting
                    // when debug logging is off.
                    if (s_log.IsDebugEnabled)
                    {
                        LogDebug("RecoverProperties",
                            "Skipped property '{0}': The property 'Condition' of activity '{1}' of type '{2}' can not be set.",
                            propertyInfo.Name, originalActivity.Name, originalActivity.GetType());
                    }
                    ++numSkipped;
                    continue;
                }

                // Reflection wraps an exception thrown by a setter in TargetInvocationException,
                // so the inner exception decides whether the property counts as skipped or failed.
                try
                {
                    propertyInfo.SetValue(originalActivity, valueClone, null);
                    LogDebug("RecoverProperties", "Recovered property '{0}'", propertyInfo.Name);
                    ++numSuccessful;
                }
                catch (TargetInvocationException tiEx)
                {
                    // An InvalidOperationException from the setter means the property refuses
                    // changes at runtime; this is expected and counted as skipped rather than
                    // failed.
                    if ((tiEx.InnerException != null) && (tiEx.InnerException is InvalidOperationException))
                    {
                        // Some properties cause this problem. Property not readonly, but not changeable at runtime.
                        s_log.DebugFormat("RecoverProperties -- Can not set property '{0}' at runtime. This will be skipped. -- Exception: {1}", propertyInfo.Name, tiEx.InnerException);
                        ++numSkipped;
                    }
                    else
                    {
                        s_log.WarnFormat("RecoverProperties -- Failed to set property '{0}' -- Exception: {1}", propertyInfo.Name, tiEx);
                        ++numFailed;
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure, such as a value of the wrong type, is logged as a warning
                    // and counted, and copying continues with the next property.
                    s_log.WarnFormat("RecoverProperties -- Failed to set property '{0}' -- Exception: {1}", propertyInfo.Name, ex);
                    ++numFailed;
                }
            } // ... for each property
            LogDebug("RecoverProperties", "Done -- #Recovered = {0}; #Skipped = {1}; #Failed = {2};", numSuccessful, numSkipped, numFailed);
        }

        /// <summary>
        /// Helper method: Create an ExecutionContext and execute the activity.
        /// Subscribe on ClosedEvent to continue the flowchart.
        /// </summary>
        /// <param name="activity">The activity to be executed.</param>
        /// <param name="context">Needed for getting the context manager.</param>
        private void LaunchActivity(System.Workflow.ComponentModel.Activity activity, ActivityExecutionContext context)
        {
            Validate.IsNotNull(activity, "activity");
            Validate.IsNotNull(context, "context");

            LogDebug("LaunchActivity", "Start -- About to launch activity {0}", activity.QualifiedName);
            // CreateExecutionContext gives the activity its own context, and
            // executionContext.Activity is the copy that runs there, so registration and execution
            // target that copy rather than the activity passed in.
            ActivityExecutionContext executionContext = context.ExecutionContextManager.CreateExecutionContext(activity);
            // Registering before executing ensures OnEvent sees the close even for activities
            // whose Execute returns Closed at once, such as CaseActivity.
            executionContext.Activity.RegisterForStatusChange(ClosedEvent, this);
            executionContext.ExecuteActivity(executionContext.Activity);
            LogDebug("LaunchActivity", "Done");
        }

        /// <summary>
        /// Returns null only for a FinishActivity. Otherwise it returns the successor, or throws
        /// when the activity has no outgoing transition or a switch finds neither a case nor a
        /// default; any other result is passed through Validate.IsNotNull.
        /// </summary>
        private System.Workflow.ComponentModel.Activity FindNextActivity(System.Workflow.ComponentModel.Activity finishedActivity, ActivityExecutionContext executionContext)
        {
            Validate.IsNotNull(finishedActivity, "finishedActivity");

            LogDebug("FindNextActivity", "Start -- Searching activity succeeding to {0}", finishedActivity.QualifiedName);

            // If the finished activity is the FinishActivity then there is no next activity ...
            FinishActivity finishActivity = finishedActivity as FinishActivity;
            if (finishActivity != null)
            {
                LogDebug("FindNextActivity", "Finished activity is a FinishActivity -- Valid workflow end detected -- returning null");
                return null;
            }

            // Transitions are matched by the finished activity's short Name, so the copy and its
            // definition yield the same list.
            ReadOnlyCollection<Transition> outgoingTransitions = GetOutgoingTransitions(finishedActivity);
            if ((outgoingTransitions == null) || (outgoingTransitions.Count == 0))
            {
                throw new FensanixException(
                    FensanixErrors.LastActivityNoFinishActivity(s_log, finishedActivity.QualifiedName)
                );
            }

            #region - Handle DecisionActivity / SwitchActivity
            DecisionActivity decisionActivity = null;
            SwitchActivity switchActivity = null;
            System.Workflow.ComponentModel.Activity nextActivity = null;

            if ((decisionActivity = finishedActivity as DecisionActivity) != null)
            {
                // Example: with the default edges, Result true takes the first transition leaving
                // the Bottom edge and false takes the one leaving Right. If no transition leaves
                // that edge, nextActivity stays null.
                bool result = decisionActivity.Result;
                string resultText = result ? decisionActivity.TrueText : decisionActivity.FalseText;
                System.Workflow.ComponentModel.Design.DesignerEdges resultDirection = result ? decisionActivity.TrueEdge : decisionActivity.FalseEdge;

                LogDebug("FindNextActivity", 
                        "DecisionActivity, result = '{0} ({1})' => Need to take edge '{2}'",
                        result, resultText, resultDirection);

                foreach (Transition outgoingTransition in outgoingTransitions)
                {
                    if (outgoingTransition.SourceActivityEdge == resultDirection)
                    {
                        nextActivity = GetDestinationActivity(outgoingTransition);
                        break;
                    }
                }
            }
            else if ((switchActivity = finishedActivity as SwitchActivity) != null)
            {
                LogDebug("FindNextActivity", "SwitchActivity -- Looking for matching CaseActivity or DefaultActivity");
                CaseActivity matchingCaseActivity = null;
                DefaultActivity defaultActivity = null;

                // Transitions are scanned in collection order and the first matching case wins,
                // even if a later case would also match.
                foreach (Transition transition in outgoingTransitions)
                {
                    System.Workflow.ComponentModel.Activity destinationActivity = GetDestinationActivity(transition);
                    if (destinationActivity != null)
                    {
                        CaseActivity caseActivity = null;
                        // Each case's Matches is asked in turn; a destination that cannot be
                        // resolved by name is passed over without a log entry.
                        if ((caseActivity = destinationActivity as CaseActivity) != null)
                        {
                            LogDebug("FindNextActivity", "SwitchActivity -- Found succeeding CaseActivity: {0} -- About to match",
                                caseActivity.QualifiedName);

                            if (caseActivity.Matches(switchActivity, executionContext))
                            {
                                LogDebug("FindNextActivity", "SwitchActivity -- CaseActivity '{0}' matches SwitchActivity '{1}' -- Stop searching",
                                    caseActivity.QualifiedName, switchActivity.QualifiedName);
                                matchingCaseActivity = caseActivity;
                                break;
                            }
                            LogDebug("FindNextActivity", "SwitchActivity -- CaseActivity '{0}' does not match SwitchActivity '{1}' -- Continue searching",
                                caseActivity.QualifiedName, switchActivity.QualifiedName);
                        }
                        else if (defaultActivity == null && ((defaultActivity = destinationActivity as DefaultActivity) != null))
                        {
                            // Only the first DefaultActivity found is kept, and it is used only
                            // when no case matched.
                            LogDebug("FindNextActivity", "SwitchActivity -- Found DefaultActivity: {0} -- Keeping it for later reference", defaultActivity.QualifiedName);
                        }
                    }
                }

                if (matchingCaseActivity != null)
                {
                    LogDebug("FindNextActivity", "SwitchActivity -- About to prepare matching CaseActivity");
                    // Prepare runs on the defined case activity before it is launched, so whatever
                    // it writes is in place when LaunchActivity creates the new context.
                    matchingCaseActivity.Prepare(switchActivity);
                    LogDebug("FindNextActivity", "SwitchActivity -- Matching CaseActivity prepared -- Ready to be executed");
                    nextActivity = matchingCaseActivity;
                }
                else if (defaultActivity != null)
                {
                    LogDebug("FindNextActivity", "SwitchActivity -- Found no matching CaseActivity -- Taking DefaultActivity as next activity to execute");
                    nextActivity = defaultActivity;
                }
                else
                {
                    // A switch with neither a matching case nor a default among its successors
                    // ends the run with an error.
                    throw new FensanixException(
                        FensanixErrors.FoundNoSuccessorForSwitchActivity(s_log, switchActivity.QualifiedName)
                    );
                }
            }
            else
            {
                LogDebug("FindNextActivity", "No special activity => taking first found outgoing transition");
                // Any other activity follows its first outgoing transition, and further
                // transitions from it are ignored.
                nextActivity = GetDestinationActivity(outgoingTransitions[0]);
            }
            #endregion
            Validate.IsNotNull(nextActivity, "nextActivity");

            LogDebug("FindNextActivity", "Done -- Next activity: {0}", nextActivity.QualifiedName);
            return nextActivity;
        }

        /// <summary>
        /// Always returns a list, which is empty when nothing leaves the activity. Source names are
        /// compared by plain string equality, which is case-sensitive.
        /// </summary>
        internal ReadOnlyCollection < Transition > GetOutgoingTransitions(System.Workflow.ComponentModel.Activity activity)
        {
            List < Transition > result = new List < Transition >();
            if (this.Transitions != null)
            {
                foreach (Transition transition in this.Transitions)
                {
                    if (transition.SourceActivityName == activity.Name)
                    {	
                        result.Add(transition);
                    }
                }
            }
            return result.AsReadOnly();
        }

        private void LogDebug(String methodName, String message)
        {
            // At design time there is no running instance, so a marker replaces the workflow
            // instance id.
            string workflowId = (this.DesignMode ? "{DESIGN MODE}" : this.WorkflowInstanceId.ToString());
            s_log.DebugFormat("WF ID {0} -- {1} -- {2}", workflowId, methodName, message);
        }

        private void LogDebug(String methodName, string format, params object[] parameters)
        {
            // Skips String.Format entirely when debug logging is off, which matters because every
            // step logs several messages.
            if (s_log.IsDebugEnabled)
            {
                LogDebug(methodName, String.Format(CultureInfo.InvariantCulture,
                    format, parameters));
            }
        }

        private System.Workflow.ComponentModel.Activity GetDestinationActivity(Transition transition)
        {
            Validate.IsNotNull(transition, "transition");
            Validate.IsNotNullOrEmpty(transition.DestinationActivityName,
                "transition.DestinationActivityName");

            // The transition stores only the short name; prepending the prefix from Execute gives
            // a qualified name such as "Main." + "Step2" = "Main.Step2" for GetActivityByName.
            String prefixedActivityName = m_childActivitiesQualifiedNamePrefix +
                transition.DestinationActivityName;
            LogDebug("GetDestinationActivity", "Looking for activity '{0}'", prefixedActivityName);

            System.Workflow.ComponentModel.Activity result = GetActivityByName(prefixedActivityName);
            if (result == null)
            {
                LogDebug("GetDestinationActivity", "Activity '{0}' not found...", prefixedActivityName);
            }
            else
            {
                LogDebug("GetDestinationActivity", "Activity '{0}' found", prefixedActivityName);
            }

            // May be null; callers either skip the transition or reach the null check in
            // FindNextActivity.
            return result;
        }

        // ++ IServiceProvider

        public Object GetService(Type serviceType)
        {
            // No services are provided: every request returns null.
            return null;
        }

        #region - Designer generated code
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.CanModifyActivities = true;
            this.Name = "FlowchartActivity";
            this.CanModifyActivities = false;
        }
        #endregion
    }
}
