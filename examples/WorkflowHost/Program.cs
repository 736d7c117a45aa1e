/*
 * Runs the OrderFlow workflow four times, each with a scripted reply, then builds its flowchart
 * designer and paints it into a PNG. RunFlows hosts a workflow runtime whose message service
 * raises NewMessageForWorld. The handler answers a "Ready" message with the reply stored for that
 * instance in s_replies. Completion or termination sets one AutoResetEvent, so each run waits for
 * the previous one before starting. PaintDesigners then works on a fresh OrderFlow instance,
 * separate from the runtime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Runtime;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.Wwf.Activities;
using Fensanix.Foundation.Wwf.LocalServices;
using Fensanix.Foundation.Wwf.Runtime.Hosting;

namespace Fensanix.Examples.WorkflowHost
{
    /// <summary>
    /// The host's part for the workflow activities: runs the order flowchart once for each kind of
    /// reply and prints the messages and the path taken, then paints the flowchart's designers
    /// into a PNG (first argument, default workflow-designers.png).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Maps each workflow instance id to the message the host sends back. The loop writes it
        /// and the event handler reads it, possibly on another thread, so both sides lock it.
        /// </summary>
        private static readonly Dictionary<Guid, Message> s_replies = new Dictionary<Guid, Message>();

        public static int Main(string[] args)
        {
            LogProvider.SetConsoleAppender("W");
            RunFlows();
            PaintDesigners(args.Length > 0 ? args[0] : "workflow-designers.png");
            return 0;
        }

        private static void RunFlows()
        {
            MessageService messageService = new MessageService();
            using (WorkflowRuntime runtime = new WorkflowRuntime())
            {
                ExternalDataExchangeService exchange = new ExternalDataExchangeService();
                runtime.AddService(exchange);
                exchange.AddService(messageService);
                // Scheduler and persistence services are core runtime services and must be added
                // before StartRuntime, which would refuse them afterwards.
                runtime.AddService(new STAThreadWorkflowSchedulerService());
                runtime.AddService(new DummyPersistenceService());
                runtime.StartRuntime();

                AutoResetEvent ended = new AutoResetEvent(false);
                messageService.NewMessageForWorld += (sender, e) =>
                {
                    Console.WriteLine("  workflow says: " + Describe(e.Message));
                    Message reply;
                    lock (s_replies)
                    {
                        // Only a "Ready" message gets an answer; any other message is just
                        // printed. The indexer finds the entry because it is stored before the
                        // instance starts.
                        reply = (e.Message.Name == "Ready") ? s_replies[e.InstanceId] : null;
                    }
                    if (reply != null)
                    {
                        Console.WriteLine("  host replies:  " + Describe(reply));
                        messageService.SendMessageToWorkflow(e.InstanceId, reply);
                    }
                };
                runtime.WorkflowCompleted += (sender, e) =>
                {
                    Console.WriteLine("  path: " + e.OutputParameters["Path"]);
                    ended.Set();
                };
                runtime.WorkflowTerminated += (sender, e) =>
                {
                    Console.WriteLine("  terminated: " + e.Exception.Message);
                    ended.Set();
                };

                // Each entry starts one run; the four replies are two orders with different
                // numbers, an "Urgent" message and a "Hello" message.
                Message[] replies = { Order(42), Order(7), new Message("Urgent"), new Message("Hello") };
                for (int i = 0; i < replies.Length; i++)
                {
                    Console.WriteLine("Run {0}: OrderFlow", i + 1);
                    WorkflowInstance instance = runtime.CreateWorkflow(typeof(OrderFlow));
                    lock (s_replies)
                    {
                        // Stored before Start so the handler can find the reply as soon as the
                        // instance sends "Ready".
                        s_replies[instance.InstanceId] = replies[i];
                    }
                    instance.Start();
                    // Waits up to 10000 ms; if the run has not ended by then, the loop moves on to
                    // the next run anyway.
                    if (!ended.WaitOne(10000))
                    {
                        Console.WriteLine("  did not end within 10 s");
                    }
                }
            }
        }

        /// <summary>
        /// Lays the flowchart's designers out, links them with connectors from the transitions
        /// (the flowchart designer rebuilds its transitions from them) and paints it.
        /// </summary>
        private static void PaintDesigners(string path)
        {
            OrderFlow flow = new OrderFlow();
            flow.Activities.Add(new DynamicPropertyActivity { Name = "DynamicProperty" });
            flow.Activities.Add(new BaseActivity { Name = "Base" });
            // Snapshot taken before any connector is added, because the designer rebuilds
            // flow.Transitions from its connectors and the list would change while being copied.
            Transition[] transitions = flow.Transitions.ToArray();

            FlowchartActivityDesigner designer = (FlowchartActivityDesigner)TypeDescriptor.CreateDesigner(flow, typeof(IDesigner));
            ((IDesigner)designer).Initialize(flow);
            designer.Location = new Point(10, 10);
            designer.Size = new Size(860, 760);
            // Keyed by activity name; ToDictionary throws if two contained activities share a
            // name, and Place throws if a name is missing.
            Dictionary<string, ActivityDesigner> designers = designer.ContainedDesigners.ToDictionary(d => d.Activity.Name);
            Place(designers, "Start", 370, 50);
            Place(designers, "SendReady", 370, 120);
            Place(designers, "WaitForReply", 370, 190);
            Place(designers, "Switch", 370, 260);
            Place(designers, "OrderCase", 60, 340);
            Place(designers, "UrgentCase", 470, 340);
            Place(designers, "Default", 690, 340);
            Place(designers, "GetOrder", 60, 420);
            Place(designers, "Found", 45, 500);
            Place(designers, "SendUnknown", 280, 505);
            Place(designers, "SendConfirmed", 60, 600);
            Place(designers, "SendEscalated", 470, 420);
            Place(designers, "SendUnclear", 690, 420);
            Place(designers, "Finish", 370, 690);
            Place(designers, "Note", 40, 60);
            Place(designers, "DynamicProperty", 690, 560);
            Place(designers, "Base", 690, 640);

            // Each transition's source and destination edge and index become one connector between
            // the named designers, which makes the designer rebuild the transition list from these
            // connectors.
            foreach (Transition t in transitions)
            {
                designer.AddConnector(
                    new ConnectionPoint(designers[t.SourceActivityName], t.SourceActivityEdge, t.SourceActivityIndex),
                    new ConnectionPoint(designers[t.DestinationActivityName], t.DestinationActivityEdge, t.DestinationActivityIndex));
            }
            Console.WriteLine("Designers: {0} transitions rebuilt from {1} connectors", flow.Transitions.Count, designer.Connectors.Count);

            // PreFilterProperties adds the designer's extra properties to this table; only their
            // names are printed.
            Hashtable properties = new Hashtable();
            ((IDesignerFilter)designers["GetOrder"]).PreFilterProperties(properties);
            Console.WriteLine("  GetOrder offers the query parameter(s): " + string.Join(", ", properties.Keys.Cast<string>()));

            // A designer at (10, 10) of size 860×760 plus a 10-pixel margin on the right and
            // bottom gives the 880×780 bitmap.
            using (Bitmap bitmap = new Bitmap(880, 780))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.WhiteSmoke);
                designer.Paint(graphics);
                bitmap.Save(path, ImageFormat.Png);
            }
            // The added 1 counts the flowchart designer itself alongside its contained designers.
            Console.WriteLine("  painted {0} designers into {1}", designers.Count + 1, path);
        }

        private static void Place(Dictionary<string, ActivityDesigner> designers, string name, int x, int y)
        {
            designers[name].Location = new Point(x, y);
        }

        private static Message Order(int orderNo)
        {
            Message order = new Message("Order");
            // The order number is passed as a typed int parameter, e.g. Order(42) carries
            // OrderNo=42.
            order.Parameters.Add(new Parameter("OrderNo", typeof(int), orderNo));
            return order;
        }

        private static string Describe(Message message)
        {
            // A null message becomes "(none)"; a message without parameters shows only its name;
            // otherwise each parameter is listed as name=value, e.g. "Order(OrderNo=42)".
            if (message == null)
            {
                return "(none)";
            }
            if (message.Parameters.Count == 0)
            {
                return message.Name;
            }
            return message.Name + "(" + string.Join(", ", message.Parameters.Select(p => p.Name + "=" + p.Value)) + ")";
        }
    }
}
