/*
 * Decides whether this switch case is taken by evaluating the ActivityCondition attached to it
 * against the current execution context. The condition is stored in a dependency property, so it
 * can be set in the designer, and Matches reads it back. A missing condition, a false result and
 * an exception thrown during evaluation all count as no match. An exception is logged as a warning
 * and does not propagate.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Fensanix.Foundation.Diagnostics;


namespace Fensanix.Foundation.Wwf.Activities
{
    public class ConditionCaseActivity : CaseActivity
    {
        private static readonly ILog s_log = LogProvider.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Registered with the Metadata option, so the condition belongs to the activity definition
        /// and is set at design time rather than per running instance.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register("Condition", typeof(ActivityCondition), typeof(ConditionCaseActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("The condition that will be evaluated")]
        public ActivityCondition Condition
        {
            get
            {
                return (ActivityCondition)GetValue(ConditionProperty);
            }
            set
            {
                SetValue(ConditionProperty, value);
            }
        }


        /// <summary>
        /// Only a non-null condition that evaluates to true returns true. The switchActivity
        /// argument is not read here.
        /// </summary>
        public override bool Matches(SwitchActivity switchActivity, ActivityExecutionContext context)
        {
            s_log.Debug("Matches -- Start");
            if (Condition == null)
            {
                s_log.Debug("Matches -- No match -- Condition is null");
                return false;
            }
            bool result = false;
            try
            {
                result = Condition.Evaluate(this, context);
            }
            catch (Exception ex)
            {
                // Any evaluation failure is treated as a non-matching case instead of faulting the
                // switch.
                s_log.Warn("Matches -- No match -- An exception was thrown while evaluating the condition:", ex);
                return false;
            }
            if (result == false)
            {
                s_log.Debug("Matches -- No match -- Condition evaluated to false");
                return false;
            }
            s_log.Debug("Matches -- Match -- Condition evaluated to true");
            return true;
        }

    }//eo ConditionCaseActivity
}
