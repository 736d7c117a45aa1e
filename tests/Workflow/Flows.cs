/*
 * Builds small test flowcharts in their constructors from named child activities joined by
 * transitions, plus the custom activities and conditions those charts use. TestFlow supplies the
 * helpers that name, add and connect children. When a flow runs, it stores a fresh recorder in the
 * static Paths map under the workflow instance id and subscribes it to each child's Closed event
 * before the base flowchart executes. A test holding only the instance id can then read the order
 * in which the children closed. The subclasses cover a message round trip with a switch, charts
 * lacking a start, an end or a matching case, a two-way decision, a throwing step and a throwing
 * condition.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.Wwf.Activities;

namespace Enterprise.Tests.Workflow
{
    /// <summary>
    /// A flowchart that records, per instance, the names of its children in the order they close.
    /// </summary>
    public abstract class TestFlow : FlowchartActivity
    {
        /// <summary>
        /// Static so the test, which only has the instance id, can read a path after the run ends.
        /// A concurrent dictionary lets the workflow and the test touch it from different threads.
        /// </summary>
        internal static readonly ConcurrentDictionary<Guid, List<string>> Paths = new ConcurrentDictionary<Guid, List<string>>();

        protected TestFlow()
        {
            // The base constructor runs first, so Name is already set when MessageFlow binds to
            // ActivityBind(Name, "OrderNo").
            Name = GetType().Name;
        }

        /// <summary>
        /// Transitions refer to children by name, so the name given here must match the strings
        /// passed to Link and Chain. Returning the activity lets a caller keep a typed reference,
        /// as MessageFlow does for m_wait and order.
        /// </summary>
        protected T Add<T>(T activity, string name) where T : Activity
        {
            activity.Name = name;
            Activities.Add(activity);
            return activity;
        }

        /// <summary>
        /// NoFlow passes Right for its Decide-to-No edge and keeps the Bottom default for
        /// Decide-to-Yes.
        /// </summary>
        protected void Link(string source, string destination, DesignerEdges sourceEdge = DesignerEdges.Bottom)
        {
            Transitions.Add(new Transition { SourceActivityName = source, SourceActivityEdge = sourceEdge, DestinationActivityName = destination });
        }

        protected void Chain(params string[] names)
        {
            // Links each neighbouring pair, so Chain("A", "B", "C") adds A→B and B→C. Fewer than
            // two names add nothing.
            for (int i = 1; i < names.Length; i++)
            {
                Link(names[i - 1], names[i]);
            }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            PathRecorder recorder = new PathRecorder();
            // A run under an existing instance id replaces the earlier recorder.
            Paths[WorkflowInstanceId] = recorder;
            foreach (Activity activity in Activities)
            {
                // Subscribing before base.Execute catches every close during the run. Only direct
                // children in Activities are watched.
                activity.RegisterForStatusChange(ClosedEvent, recorder);
            }
            return base.Execute(executionContext);
        }

        private class PathRecorder : List<string>, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
        {
            public void OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
            {
                // Names are appended in the order the Closed events arrive.
                Add(e.Activity.Name);
            }
        }
    }

    /// <summary>
    /// Sends Ready, waits for the reply, switches: Order (OrderNo bound to the flow's), Urgent, default.
    /// </summary>
    public class MessageFlow : TestFlow
    {
        /// <summary>
        /// Kept so Reply can read the message this step received.
        /// </summary>
        private readonly WaitForMessageActivity m_wait;

        public MessageFlow()
        {
            Add(new StartActivity(), "Start");
            Add(new SendMessageActivity { Message = new Message("Ready") }, "Send");
            m_wait = Add(new WaitForMessageActivity(), "Wait");
            Add(new SwitchActivity(), "Switch");
            OrderCase order = Add(new OrderCase(), "OrderCase");
            // The Order case examines the message the Wait step received, not a message of its
            // own.
            order.SetBinding(ProcessMessageActivity.MessageProperty, new ActivityBind("Wait", "Message"));
            WorkflowParameterBinding orderNo = new WorkflowParameterBinding("OrderNo");
            // Binds the case's OrderNo parameter to this flow's OrderNo property. After an Order
            // reply carrying 42, the tests expect 42 in the completed flow's OrderNo output.
            orderNo.SetBinding(WorkflowParameterBinding.ValueProperty, new ActivityBind(Name, "OrderNo"));
            order.ParameterBindings.Add(orderNo);
            // ReplyIs casts its parent to MessageFlow, so this case only works inside a
            // MessageFlow.
            Add(new ConditionCaseActivity { Condition = new ReplyIs("Urgent") }, "UrgentCase");
            Add(new DefaultActivity(), "Default");
            Add(new FinishActivity(), "Finish");
            Chain("Start", "Send", "Wait", "Switch");
            // Each branch gets Switch→branch and branch→Finish, added in the order OrderCase,
            // UrgentCase, Default.
            foreach (string branch in new[] { "OrderCase", "UrgentCase", "Default" })
            {
                Chain("Switch", branch, "Finish");
            }
        }

        /// <summary>
        /// Left at 0 unless the Order case binds a value, which the Urgent and Hello test rows
        /// expect.
        /// </summary>
        public int OrderNo { get; set; }

        public Message Reply
        {
            get { return m_wait.Message; }
        }
    }

    public class NoStartFlow : TestFlow
    {
        public NoStartFlow()
        {
            // Only a Finish and no transitions at all.
            Add(new FinishActivity(), "Finish");
        }
    }

    public class TwoStartsFlow : TestFlow
    {
        public TwoStartsFlow()
        {
            Add(new StartActivity(), "Start");
            Add(new StartActivity(), "Start2");
            Add(new FinishActivity(), "Finish");
            Chain("Start", "Finish");
            // Two start activities that both lead to Finish.
            Chain("Start2", "Finish");
        }
    }

    public class DeadEndFlow : TestFlow
    {
        public DeadEndFlow()
        {
            Add(new StartActivity(), "Start");
            // Step has no outgoing transition.
            Add(new BaseActivity(), "Step");
            Chain("Start", "Step");
        }
    }

    public class FaultFlow : TestFlow
    {
        public FaultFlow()
        {
            Add(new StartActivity(), "Start");
            Add(new Boom(), "Boom");
            Add(new FinishActivity(), "Finish");
            // Boom throws. The tests expect the path "Start > Boom" and an
            // InvalidOperationException fault, so Finish is never reached.
            Chain("Start", "Boom", "Finish");
        }
    }

    /// <summary>
    /// Start, a decision (yes in a YesFlow) with its false edge to No and its true edge to Yes, Finish.
    /// </summary>
    public class NoFlow : TestFlow
    {
        public NoFlow()
        {
            Add(new StartActivity(), "Start");
            Add(new Decide(), "Decide");
            Add(new BaseActivity(), "Yes");
            Add(new BaseActivity(), "No");
            Add(new FinishActivity(), "Finish");
            Chain("Start", "Decide");
            Link("Decide", "No", DesignerEdges.Right);
            Chain("Decide", "Yes", "Finish");
            Chain("No", "Finish");
        }
    }

    /// <summary>
    /// Builds the same chart as NoFlow. Decide checks whether its parent is a YesFlow, so only the
    /// type changes the branch taken.
    /// </summary>
    public class YesFlow : NoFlow
    {
    }

    public abstract class SwitchFlow : TestFlow
    {
        /// <summary>
        /// The condition guards the single Case. withDefault adds a Default branch that also leads
        /// to Finish.
        /// </summary>
        protected SwitchFlow(ActivityCondition condition, bool withDefault)
        {
            Add(new StartActivity(), "Start");
            Add(new SwitchActivity(), "Switch");
            Add(new ConditionCaseActivity { Condition = condition }, "Case");
            Add(new FinishActivity(), "Finish");
            Chain("Start", "Switch", "Case", "Finish");
            if (withDefault)
            {
                Add(new DefaultActivity(), "Default");
                Chain("Switch", "Default", "Finish");
            }
        }
    }

    public class UnmatchedSwitchFlow : SwitchFlow
    {
        /// <summary>
        /// Fixed(false) never matches, and there is no default branch.
        /// </summary>
        public UnmatchedSwitchFlow() : base(new Fixed(false), false)
        {
        }
    }

    public class ThrowingConditionFlow : SwitchFlow
    {
        /// <summary>
        /// Fixed(null) throws when evaluated. The tests still expect the Default path and no fault.
        /// </summary>
        public ThrowingConditionFlow() : base(new Fixed(null), true)
        {
        }
    }

    public class OrderCase : ProcessMessageActivity
    {
        protected override void UpdateTemplate()
        {
            // The template is a message named Order with an int OrderNo parameter.
            Template = new Message("Order");
            Template.Parameters.Add(new Parameter("OrderNo", typeof(int), null));
        }
    }

    public class Decide : DecisionActivity
    {
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // Parent is the flow itself, so Result is true only directly under a YesFlow.
            Result = Parent is YesFlow;
            return ActivityExecutionStatus.Closed;
        }
    }

    public class Boom : BaseActivity
    {
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            throw new InvalidOperationException("boom");
        }
    }

    public class ReplyIs : ActivityCondition
    {
        private readonly string m_name;

        public ReplyIs(string name)
        {
            m_name = name;
        }

        public override bool Evaluate(Activity activity, IServiceProvider provider)
        {
            // A null reply, for example before the Wait step has received anything, yields false
            // rather than throwing.
            Message reply = ((MessageFlow)activity.Parent).Reply;
            return reply != null && reply.Name == m_name;
        }
    }

    /// <summary>
    /// Evaluates to its value; without one it throws.
    /// </summary>
    public class Fixed : ActivityCondition
    {
        private readonly bool? m_value;

        public Fixed(bool? value)
        {
            m_value = value;
        }

        public override bool Evaluate(Activity activity, IServiceProvider provider)
        {
            // A null value means the condition throws instead of choosing a branch.
            if (m_value == null)
            {
                throw new InvalidOperationException("condition fails");
            }
            return m_value.Value;
        }
    }
}
