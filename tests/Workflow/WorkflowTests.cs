/*
 * Runs the flows from the test flows file inside a WorkflowRuntime and checks their behaviour. Run
 * hooks up message exchange, scheduling and persistence services, answers each outgoing message
 * with a fixed reply, and waits for completion or termination. It then joins the path TestFlow
 * recorded for the instance id into an Outcome. The tests compare that path with the messages
 * sent, the output parameters and the fault. Separate tests attach a flowchart designer, add
 * connectors to it and paint it, and drive scheduler timers through a subclass that exposes its
 * protected members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Runtime;
using Fensanix.Foundation;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.Wwf.Activities;
using Fensanix.Foundation.Wwf.LocalServices;
using Fensanix.Foundation.Wwf.Runtime.Hosting;
using Xunit;

namespace Enterprise.Tests.Workflow
{
    public class WorkflowTests
    {
        [Theory]
        [InlineData("Order", "OrderCase", 42)]
        [InlineData("Urgent", "UrgentCase", 0)]
        [InlineData("Hello", "Default", 0)]
        public void FlowchartSendsWaitsSwitchesAndFinishes(string reply, string chosenCase, int orderNo)
        {
            Message message = new Message(reply);
            // Every reply carries OrderNo 42, but only the Order case binds it, so the other rows
            // expect 0.
            message.Parameters.Add(new Parameter("OrderNo", typeof(int), 42));

            Outcome outcome = Run(typeof(MessageFlow), message);

            Assert.Null(outcome.Fault);
            Assert.Equal(new[] { "Ready" }, outcome.Sent);
            Assert.Equal("Start > Send > Wait > Switch > " + chosenCase + " > Finish", outcome.Path);
            Assert.Equal(orderNo, outcome.Output["OrderNo"]);
        }

        [Fact]
        public void FlowchartDesignerRebuildsTransitionsFromConnectorsAndEveryDesignerPaints()
        {
            MessageFlow flow = new MessageFlow();
            // Extra children with no transitions, so their designers are laid out and painted too.
            flow.Activities.Add(new DecisionActivity { Name = "Decision" });
            flow.Activities.Add(new NoteActivity { Name = "Note", Message = "note" });
            FlowchartActivityDesigner designer = (FlowchartActivityDesigner)TypeDescriptor.CreateDesigner(flow, typeof(IDesigner));
            ((IDesigner)designer).Initialize(flow);
            designer.Size = new Size(700, 320);
            Dictionary<string, ActivityDesigner> designers = designer.ContainedDesigners.ToDictionary(d => d.Activity.Name);
            int i = 0;
            foreach (ActivityDesigner child in designers.Values)
            {
                // Places the children in a grid four across. Index 0 lands at (10,30) and index 5
                // at (180,120). With ten children, index 9 lands at (180,210).
                child.Location = new Point(10 + 170 * (i % 4), 30 + 90 * (i / 4));
                i++;
            }

            designer.AddConnector(new ConnectionPoint(designers["Start"], DesignerEdges.Right, 0), new ConnectionPoint(designers["Send"], DesignerEdges.Left, 0));
            designer.AddConnector(new ConnectionPoint(designers["Switch"], DesignerEdges.Bottom, 0), new ConnectionPoint(designers["Default"], DesignerEdges.Top, 1));
            // Only the two connected pairs remain, so the transitions built in MessageFlow's
            // constructor are not kept.
            Assert.Equal(2, flow.Transitions.Count);
            Transition t = flow.Transitions[1];
            // Connector index 1 on Default's top edge must come back as DestinationActivityIndex.
            Assert.Equal(new object[] { "Switch", DesignerEdges.Bottom, "Default", DesignerEdges.Top, 1 },
                new object[] { t.SourceActivityName, t.SourceActivityEdge, t.DestinationActivityName, t.DestinationActivityEdge, t.DestinationActivityIndex });

            using (Bitmap bitmap = new Bitmap(720, 340))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                designer.Paint(graphics);
                foreach (ActivityDesigner child in designer.ContainedDesigners)
                {
                    Point centre = new Point(child.Bounds.Left + child.Bounds.Width / 2, child.Bounds.Top + child.Bounds.Height / 2);
                    // The centre of each child must differ from white, showing that each designer
                    // drew over the background.
                    Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(centre.X, centre.Y).ToArgb());
                }
                // A new Bitmap starts transparent, so white near the designer's bottom-right
                // corner shows that the designer filled its own background.
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(690, 310).ToArgb());
            }
        }

        [Theory]
        [InlineData(typeof(NoStartFlow), 20000)]
        [InlineData(typeof(TwoStartsFlow), 20001)]
        [InlineData(typeof(DeadEndFlow), 20003)]
        [InlineData(typeof(UnmatchedSwitchFlow), 20004)]
        public void BrokenFlowchartTerminatesWithItsError(Type flow, int errorCode)
        {
            // These flows send nothing, so a null reply is never used.
            Outcome outcome = Run(flow, null);

            // The fault must be exactly the library's exception type, and its error code is
            // compared with the number in the row.
            Assert.Equal(errorCode, Assert.IsType<FensanixException>(outcome.Fault).Error.ErrorCode);
        }

        [Theory]
        [InlineData(typeof(YesFlow), "Start > Decide > Yes > Finish", null)]
        [InlineData(typeof(NoFlow), "Start > Decide > No > Finish", null)]
        [InlineData(typeof(ThrowingConditionFlow), "Start > Switch > Default > Finish", null)]
        [InlineData(typeof(FaultFlow), "Start > Boom", typeof(InvalidOperationException))]
        public void FlowchartTakesThePathItsStepsChoose(Type flow, string path, Type fault)
        {
            Outcome outcome = Run(flow, null);

            // Rows expecting null require no fault. For ThrowingConditionFlow the run still
            // completes through Default even though the condition throws.
            Assert.Equal(fault, (outcome.Fault == null) ? null : outcome.Fault.GetType());
            Assert.Equal(path, outcome.Path);
        }

        [Fact]
        public void SchedulerTimerFiresALaterCallbackAndCancelRemovesOne()
        {
            TimerScheduler scheduler = new TimerScheduler();
            ManualResetEvent fired = new ManualResetEvent(false);
            ManualResetEvent cancelled = new ManualResetEvent(false);
            Guid timerId = Guid.NewGuid();
            scheduler.Begin();
            try
            {
                // Both callbacks are due at the same time, 400 ms from now.
                DateTime when = DateTime.UtcNow.AddMilliseconds(400);
                scheduler.Later(state => fired.Set(), Guid.NewGuid(), when, Guid.NewGuid());
                scheduler.Later(state => cancelled.Set(), Guid.NewGuid(), when, timerId);
                // Cancels the second timer by its id before it is due.
                scheduler.Drop(timerId);
                // Further away than one timer can wait: armed all the same.
                Guid farTimerId = Guid.NewGuid();
                scheduler.Later(state => cancelled.Set(), Guid.NewGuid(), DateTime.UtcNow.AddDays(60), farTimerId);
                // Dropped straight away, so it must not fire during the test either.
                scheduler.Drop(farTimerId);

                // Nothing fires in the first 100 ms, since the callback is due at 400 ms. It must
                // then fire within 5 s.
                Assert.False(fired.WaitOne(100));
                Assert.True(fired.WaitOne(5000));
                // Both dropped callbacks share this event, so it must stay unset for a further 500
                // ms.
                Assert.False(cancelled.WaitOne(500));
            }
            finally
            {
                // Runs in finally so the scheduler stops even when an assertion fails.
                scheduler.End();
            }
        }

        private static Outcome Run(Type flow, Message reply)
        {
            Outcome outcome = new Outcome();
            MessageService messages = new MessageService();
            ManualResetEvent ended = new ManualResetEvent(false);
            using (WorkflowRuntime runtime = new WorkflowRuntime())
            {
                ExternalDataExchangeService exchange = new ExternalDataExchangeService();
                runtime.AddService(exchange);
                exchange.AddService(messages);
                runtime.AddService(new STAThreadWorkflowSchedulerService());
                runtime.AddService(new DummyPersistenceService());
                // Records each outgoing message and answers it with the same reply object, which
                // is null for flows that never wait.
                messages.NewMessageForWorld += (sender, e) =>
                {
                    outcome.Sent.Add(e.Message.Name);
                    messages.SendMessageToWorkflow(e.InstanceId, reply);
                };
                // Completion and termination both release the wait. Only completion fills Output,
                // and only termination fills Fault.
                runtime.WorkflowCompleted += (sender, e) => { outcome.Output = e.OutputParameters; ended.Set(); };
                runtime.WorkflowTerminated += (sender, e) => { outcome.Fault = e.Exception; ended.Set(); };

                WorkflowInstance instance = runtime.CreateWorkflow(flow);
                instance.Start();

                // Fails after 10 s. The assertion then throws, and the using block disposes the
                // runtime.
                Assert.True(ended.WaitOne(10000));
                // Read only after the run ends. If the flow never executed, no recorder exists and
                // the indexer throws KeyNotFoundException.
                outcome.Path = string.Join(" > ", TestFlow.Paths[instance.InstanceId]);
            }
            return outcome;
        }

        private class Outcome
        {
            /// <summary>
            /// Created up front so the message handler can add to it during the run.
            /// </summary>
            public readonly List<string> Sent = new List<string>();
            public Dictionary<string, object> Output;
            public Exception Fault;
            public string Path;
        }

        /// <summary>
        /// Exposes the protected Start, Stop, Schedule and Cancel members so the timer test can
        /// call them directly.
        /// </summary>
        private class TimerScheduler : STAThreadWorkflowSchedulerService
        {
            public void Begin() { Start(); }
            public void End() { Stop(); }
            public void Later(WaitCallback callback, Guid instanceId, DateTime whenUtc, Guid timerId) { Schedule(callback, instanceId, whenUtc, timerId); }
            public void Drop(Guid timerId) { Cancel(timerId); }
        }
    }
}
