/*
 * Builds a flowchart workflow in code. Named children are added first, then transitions join them
 * by those names, and the bindings also find activities by name, so every name given to Add must
 * match the strings in Link and ActivityBind. The reply that WaitForReply receives drives the
 * Switch with three cases: OrderCase, UrgentCase (ReplyNamed reads the flow's Reply) and Default.
 * On the order branch, OrderFound and the Confirmation property both read the result of
 * OrderTableActivity. Each child that closes adds its name to a list that Path joins.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.Wwf.Activities;

namespace Fensanix.Examples.WorkflowHost
{
    /// <summary>
    /// Says it is ready, waits for the reply and answers it: an order (looked up in the order
    /// table) is confirmed or reported unknown, an urgent reply is escalated, anything else is
    /// not understood.
    /// </summary>
    public class OrderFlow : FlowchartActivity
    {
        /// <summary>
        /// The same list instance is handed to the PathRecorder made in Execute, which appends to
        /// it.
        /// </summary>
        private readonly List<string> m_path = new List<string>();
        /// <summary>
        /// Kept as fields so that Reply, Confirmation and Order can read these activities' results.
        /// </summary>
        private readonly WaitForMessageActivity m_waitForReply = new WaitForMessageActivity();
        private readonly OrderTableActivity m_getOrder = new OrderTableActivity();
        /// <summary>
        /// Cache for Confirmation, which stays null until the order query returns a row.
        /// </summary>
        private Message m_confirmation;

        public OrderFlow()
        {
            // ActivityBind("OrderFlow", ...) resolves OrderNo and Confirmation through this name,
            // so it must match those bindings.
            Name = "OrderFlow";
            // Children can be added to a composite activity only while CanModifyActivities is
            // true; it is set back to false before the transitions are added.
            CanModifyActivities = true;
            Add(new StartActivity(), "Start");
            Add(new SendMessageActivity { Message = new Message("Ready") }, "SendReady");
            Add(m_waitForReply, "WaitForReply");
            Add(new SwitchActivity(), "Switch");

            OrderCase orderCase = Add(new OrderCase(), "OrderCase");
            // The case receives the message that WaitForReply got. Its OrderNo binding and
            // GetOrder's query binding both point to the flow's OrderNo, and that property is the
            // only link between them.
            orderCase.SetBinding(ProcessMessageActivity.MessageProperty, new ActivityBind("WaitForReply", "Message"));
            WorkflowParameterBinding orderNo = new WorkflowParameterBinding("OrderNo");
            orderNo.SetBinding(WorkflowParameterBinding.ValueProperty, new ActivityBind("OrderFlow", "OrderNo"));
            orderCase.ParameterBindings.Add(orderNo);
            Add(new ConditionCaseActivity { Condition = new ReplyNamed("Urgent") }, "UrgentCase");
            Add(new DefaultActivity(), "Default");

            Add(m_getOrder, "GetOrder");
            m_getOrder.ViewOrTableName = "Orders";
            // The where parameter compares the OrderNo column with the OrderNo query parameter
            // declared here, which is bound to the flow's OrderNo.
            m_getOrder.DynamicQueryParameterDeclarations.Add(new DynamicPropertyDeclaration { Name = "OrderNo", Type = DynamicPropertyType.SystemInt32 });
            m_getOrder.WhereParameters.Add(new WhereParameter { ColumnName = "OrderNo", CompareOperator = "=", PropertyName = "OrderNo" });
            WorkflowParameterBinding queryOrderNo = new WorkflowParameterBinding("OrderNo");
            queryOrderNo.SetBinding(WorkflowParameterBinding.ValueProperty, new ActivityBind("OrderFlow", "OrderNo"));
            m_getOrder.ParameterBindings.Add(queryOrderNo);
            Add(new OrderFound(), "Found");

            SendMessageActivity sendConfirmed = Add(new SendMessageActivity(), "SendConfirmed");
            // The message is bound to Confirmation instead of being set here, because the customer
            // is known only after GetOrder has run.
            sendConfirmed.SetBinding(SendMessageActivity.MessageProperty, new ActivityBind("OrderFlow", "Confirmation"));
            Add(new SendMessageActivity { Message = new Message("UnknownOrder") }, "SendUnknown");
            Add(new SendMessageActivity { Message = new Message("Escalated") }, "SendEscalated");
            Add(new SendMessageActivity { Message = new Message("NotUnderstood") }, "SendUnclear");
            Add(new FinishActivity(), "Finish");
            Add(new NoteActivity { Message = "Replies: Order (with OrderNo), Urgent, anything else" }, "Note");
            CanModifyActivities = false;

            Link("Start", "SendReady");
            Link("SendReady", "WaitForReply");
            Link("WaitForReply", "Switch");
            // The edge arguments choose where a connector leaves and enters each shape in the
            // designer; the two-name overload always uses Bottom to Top.
            Link("Switch", DesignerEdges.Left, "OrderCase", DesignerEdges.Top);
            Link("Switch", "UrgentCase");
            Link("Switch", DesignerEdges.Right, "Default", DesignerEdges.Top);
            Link("OrderCase", "GetOrder");
            Link("GetOrder", "Found");
            // Found's two transitions go to SendConfirmed and SendUnknown; all four sending
            // branches end at Finish.
            Link("Found", DesignerEdges.Bottom, "SendConfirmed", DesignerEdges.Top);
            Link("Found", DesignerEdges.Right, "SendUnknown", DesignerEdges.Left);
            Link("UrgentCase", "SendEscalated");
            Link("Default", "SendUnclear");
            Link("SendConfirmed", DesignerEdges.Bottom, "Finish", DesignerEdges.Left);
            Link("SendUnknown", "Finish");
            Link("SendEscalated", "Finish");
            Link("SendUnclear", DesignerEdges.Bottom, "Finish", DesignerEdges.Right);
        }

        /// <summary>
        /// The names of the activities in the order they closed.
        /// </summary>
        public string Path
        {
            // Empty until children close; names are joined in the order the recorder received
            // them.
            get { return string.Join(" > ", m_path); }
        }

        public int OrderNo { get; set; }

        public Message Reply
        {
            get { return m_waitForReply.Message; }
        }

        public Message Confirmation
        {
            get
            {
                // Built on the first read after GetOrder returned at least one row, then cached,
                // so later reads return the same message. Before that, or when no row matched, the
                // result is null. Example: OrderNo 42 gives Confirmed with OrderNo 42 and Customer
                // Harbour Bakery, taken from the first row.
                if (m_confirmation == null && m_getOrder.Result != null && m_getOrder.Result.Tables[0].Rows.Count > 0)
                {
                    m_confirmation = new Message("Confirmed");
                    m_confirmation.Parameters.Add(new Parameter("OrderNo", typeof(int), OrderNo));
                    m_confirmation.Parameters.Add(new Parameter("Customer", typeof(string), m_getOrder.Result.Tables[0].Rows[0]["Customer"]));
                }
                return m_confirmation;
            }
        }

        internal DataSet Order
        {
            get { return m_getOrder.Result; }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // One recorder per run, registered on each direct child before the base starts the
            // flowchart; the flow itself is not registered, so its own name never appears in Path.
            PathRecorder recorder = new PathRecorder(m_path);
            foreach (Activity activity in Activities)
            {
                activity.RegisterForStatusChange(ClosedEvent, recorder);
            }
            return base.Execute(executionContext);
        }

        /// <summary>
        /// Returns the activity with its own type, so the constructor can set bindings on it right
        /// after naming and adding it.
        /// </summary>
        private T Add<T>(T activity, string name) where T : Activity
        {
            activity.Name = name;
            Activities.Add(activity);
            return activity;
        }

        private void Link(string source, string destination)
        {
            Link(source, DesignerEdges.Bottom, destination, DesignerEdges.Top);
        }

        private void Link(string source, DesignerEdges sourceEdge, string destination, DesignerEdges destinationEdge)
        {
            Transitions.Add(new Transition
            {
                SourceActivityName = source,
                SourceActivityEdge = sourceEdge,
                DestinationActivityName = destination,
                DestinationActivityEdge = destinationEdge
            });
        }

        private sealed class PathRecorder : IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
        {
            private readonly List<string> m_path;

            public PathRecorder(List<string> path)
            {
                m_path = path;
            }

            public void OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
            {
                m_path.Add(e.Activity.Name);
            }
        }
    }

    /// <summary>
    /// The case of a reply named Order; its OrderNo parameter is bound to the flow's OrderNo.
    /// </summary>
    public class OrderCase : ProcessMessageActivity
    {
        protected override void UpdateTemplate()
        {
            // The template is a message named Order with an int parameter OrderNo that has no
            // value.
            Message template = new Message("Order");
            template.Parameters.Add(new Parameter("OrderNo", typeof(int), null));
            Template = template;
        }
    }

    /// <summary>
    /// True when the flow's reply has the given name.
    /// </summary>
    public class ReplyNamed : ActivityCondition
    {
        private readonly string m_name;

        public ReplyNamed(string name)
        {
            m_name = name;
        }

        public override bool Evaluate(Activity activity, IServiceProvider provider)
        {
            // Requires the condition's activity to be a direct child of OrderFlow, as UrgentCase
            // is; without a reply the result is false.
            Message reply = ((OrderFlow)activity.Parent).Reply;
            return reply != null && reply.Name == m_name;
        }
    }

    /// <summary>
    /// Yes when the order was found.
    /// </summary>
    public class OrderFound : DecisionActivity
    {
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // Reads GetOrder's result through the flow, so GetOrder must have run first, which the
            // GetOrder to Found transition provides; zero rows gives false.
            Result = ((OrderFlow)Parent).Order.Tables[0].Rows.Count > 0;
            return ActivityExecutionStatus.Closed;
        }
    }

    /// <summary>
    /// Reads an in-memory order table; the where parameters compare numbers.
    /// </summary>
    public class OrderTableActivity : GetDataSetActivity
    {
        protected override DataSet GetDataSet(ActivityExecutionContext context, string tableOrViewName, Collection<WhereParameter> whereParameters, Collection<OrderByParameter> orderByParameters, long count)
        {
            DataTable orders = new DataTable(tableOrViewName);
            orders.Columns.Add("OrderNo", typeof(int));
            orders.Columns.Add("Customer", typeof(string));
            orders.Rows.Add(42, "Harbour Bakery");
            orders.Rows.Add(43, "Mill Lane Deli");

            // One where parameter OrderNo = with value 42 gives "OrderNo = 42"; several are joined
            // with AND; with none the filter is empty and Select returns every row.
            string filter = string.Join(" AND ", whereParameters.Select(p => p.ColumnName + " " + p.CompareOperator + " " + p.Value));
            // Clone copies the columns without the rows, so matching rows can be imported into an
            // empty table of the same shape; at most count rows are kept. Example: 43 gives the
            // Mill Lane Deli row, and 7 gives an empty table, so OrderFound is false.
            DataTable result = orders.Clone();
            foreach (DataRow row in orders.Select(filter).Take((int)count))
            {
                result.ImportRow(row);
            }
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(result);
            return dataSet;
        }
    }
}
