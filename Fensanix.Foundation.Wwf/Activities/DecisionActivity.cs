/*
 * Defines a two-way branch for a flowchart: a subclass sets Result, and FlowchartActivity reads it
 * after the activity closes to follow the outgoing transition that leaves from TrueEdge or
 * FalseEdge. The edge and label properties are virtual so subclasses can move the exits or rename
 * them. By default the flow enters at the top, leaves downward on true and leaves to the right on
 * false.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;

using Fensanix.Foundation;

namespace Fensanix.Foundation.Wwf.Activities
{
    [Designer(typeof(DecisionActivityDesigner), typeof(System.ComponentModel.Design.IDesigner))]
    public class DecisionActivity : Activity
    {
        private static class Defaults {
            public const string TEXT_TRUE = "YES";
            public const string TEXT_FALSE = "NO";
        }

        /// <summary>
        /// False until a subclass sets it, so a decision that never sets it takes the FalseEdge.
        /// </summary>
        private bool m_result;

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "DecisionActivity";
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected internal bool Result
        {
            get { return m_result; }
            protected set { m_result = value; }
        }

         public DecisionActivity()
        {
            InitializeComponent();
        }

        protected internal virtual System.Workflow.ComponentModel.Design.DesignerEdges IncomingEdge
        {
            get { return System.Workflow.ComponentModel.Design.DesignerEdges.Top; }
        }
        protected internal virtual System.Workflow.ComponentModel.Design.DesignerEdges TrueEdge
        {
            get { return System.Workflow.ComponentModel.Design.DesignerEdges.Bottom; }
        }
        protected internal virtual System.Workflow.ComponentModel.Design.DesignerEdges FalseEdge
        {
            get { return System.Workflow.ComponentModel.Design.DesignerEdges.Right; }
        }
        /// <summary>
        /// Used only for labels and the debug log; branching depends on the edge, not on the text.
        /// </summary>
        protected internal virtual string TrueText
        {
            get { return Defaults.TEXT_TRUE; }
        }
        protected internal virtual string FalseText
        {
            get { return Defaults.TEXT_FALSE; }
        }
    }
}
