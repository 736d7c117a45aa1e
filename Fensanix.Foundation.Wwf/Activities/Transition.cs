/*
 * Records one connection in a workflow: the source and destination activities by name, the side of
 * each that the connection attaches to, and an index for each end. All six values are kept as
 * registered dependency properties rather than fields, so they live in the DependencyObject's
 * value store and go through GetValue and SetValue. The class is marked serializable so that
 * transitions can be saved with the workflow.
 */
#region Using

using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// Describes a transition from a source activity to a destination activity of a workflow
    /// </summary>
    [Serializable]
    public class Transition : DependencyObject
    {
        #region Records

        // Dependency properties
        private static readonly DependencyProperty SourceActivityNameProperty = DependencyProperty.Register("SourceActivityName", typeof(string), typeof(Transition));
        /// <summary>
        /// The edge properties take DesignerEdges values, the same flags that
        /// DecisionActivityDesigner uses to place its labels.
        /// </summary>
        private static readonly DependencyProperty SourceActivityEdgeProperty = DependencyProperty.Register("SourceActivityEdge", typeof(DesignerEdges), typeof(Transition));
        private static readonly DependencyProperty SourceActivityIndexProperty = DependencyProperty.Register("SourceActivityIndex", typeof(int), typeof(Transition));
        private static readonly DependencyProperty DestinationActivityNameProperty = DependencyProperty.Register("DestinationActivityName", typeof(string), typeof(Transition));
        private static readonly DependencyProperty DestinationActivityEdgeProperty = DependencyProperty.Register("DestinationActivityEdge", typeof(DesignerEdges), typeof(Transition));
        private static readonly DependencyProperty DestinationActivityIndexProperty = DependencyProperty.Register("DestinationActivityIndex", typeof(int), typeof(Transition));

        #endregion

        #region Accessors

        /// <summary>
        /// Reads the value back with "as string", so a value of any other type comes back as null
        /// instead of throwing.
        /// </summary>
        public string SourceActivityName
        {
            get
            {
                return GetValue(SourceActivityNameProperty) as string;
            }
            set
            {
                SetValue(SourceActivityNameProperty, value);
            }
        }

        /// <summary>
        /// The getter casts the stored object directly to DesignerEdges.
        /// </summary>
        public DesignerEdges SourceActivityEdge
        {
            get
            {
                return (DesignerEdges)GetValue(SourceActivityEdgeProperty);
            }
            set
            {
                SetValue(SourceActivityEdgeProperty, value);
            }
        }

        /// <summary>
        /// The getter casts the stored object directly to int.
        /// </summary>
        public int SourceActivityIndex
        {
            get
            {
                return (int)GetValue(SourceActivityIndexProperty);
            }
            set
            {
                SetValue(SourceActivityIndexProperty, value);
            }
        }

        /// <summary>
        /// Names the activity that the transition leads to, read back with "as string" in the same
        /// way as SourceActivityName.
        /// </summary>
        public string DestinationActivityName
        {
            get
            {
                return GetValue(DestinationActivityNameProperty) as string;
            }
            set
            {
                SetValue(DestinationActivityNameProperty, value);
            }
        }

        /// <summary>
        /// Gives the side of the destination activity where the transition ends.
        /// </summary>
        public DesignerEdges DestinationActivityEdge
        {
            get
            {
                return (DesignerEdges)GetValue(DestinationActivityEdgeProperty);
            }
            set
            {
                SetValue(DestinationActivityEdgeProperty, value);
            }
        }

        /// <summary>
        /// The getter casts the stored object directly to int, in the same way as
        /// SourceActivityIndex.
        /// </summary>
        public int DestinationActivityIndex
        {
            get
            {
                return (int)GetValue(DestinationActivityIndexProperty);
            }
            set
            {
                SetValue(DestinationActivityIndexProperty, value);
            }
        }

        #endregion
    }
}
