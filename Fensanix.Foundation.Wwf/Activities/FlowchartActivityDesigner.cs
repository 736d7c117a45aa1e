namespace Fensanix.Foundation.Wwf.Activities
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Design;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Designer for a flowchart activity.
    /// </summary>
    public class FlowchartActivityDesigner : FreeformActivityDesigner
    {
        /// <summary>
        /// The flowchart activity represented by this designer.
        /// </summary>
        private FlowchartActivity m_activity;

        /// <summary>
        /// Gets a value indicating whether this designer can expand or collapse its display. 
        /// The activity designer can have either a expanded or collapsed appearance which it can be toggled between at runtime.
        /// </summary>
        /// <returns>true if the designer can expand or collapse its display; otherwise, false.</returns>
        public override bool CanExpandCollapse
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Initializes the designer with a workflow element.
        /// </summary>
        /// <param name="activity">The workflow element that this designer represents.</param>
        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            // Null when the designer hosts another activity type; RebuildTransitions then does
            // nothing.
            m_activity = activity as FlowchartActivity;
        }

        /// <summary>
        /// After a connector is added the designer is called to create new transitions that represent the new connector.
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnConnectorAdded(ConnectorEventArgs e)
        {
            // Transitions are rebuilt before the base handler runs so listeners see the updated
            // list.
            RebuildTransitions();
            base.OnConnectorAdded(e);
        }

        /// <summary>
        /// After a connector is removed the designer is called to update the transitions that represent the new connector.
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnConnectorRemoved(ConnectorEventArgs e)
        {
            RebuildTransitions();
            base.OnConnectorRemoved(e);
        }

        /// <summary>
        /// After a connector is changed the designer is called to update the transitions that represent the new connector.
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnConnectorChanged(ConnectorEventArgs e)
        {
            RebuildTransitions();
            base.OnConnectorChanged(e);
        }

        /// <summary>
        /// Removes the activities.
        /// </summary>
        /// <param name="activitiesToRemove">The activities to remove.</param>
        public override void RemoveActivities(ReadOnlyCollection<Activity> activitiesToRemove)
        {
            // Removal happens first so connectors of deleted activities are gone before
            // rebuilding.
            base.RemoveActivities(activitiesToRemove);
            RebuildTransitions();
        }

        /// <summary>
        /// After a connected activity changes, update the transitions.
        /// </summary>
        /// <param name="e">The <see cref="System.Workflow.ComponentModel.Design.ActivityChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnContainedActivityChanged(ActivityChangedEventArgs e)
        {
            base.OnContainedActivityChanged(e);
            RebuildTransitions();
        }

        /// <summary>
        /// Rebuilds the transitions.
        /// </summary>
        private void RebuildTransitions()
        {
            if (m_activity == null)
            {
                return;
            }

            // make a list of transition info objects
            Collection<Transition> transitions = new Collection<Transition>();

            // loop the connectors
            foreach (Connector connector in this.Connectors)
            {
                // Only connectors owned by this designer count; connectors drawn in nested
                // designers are skipped.
                if (ReferenceEquals(this, connector.ParentDesigner))
                {
                    // get the activities of the source and target designers of the connector.
                    Activity sourceActivity = connector.Source.AssociatedDesigner.Activity;

                    // Both ends must be direct children of this flowchart, so links to nested or
                    // outer activities produce no transition.
                    if (sourceActivity != null && ReferenceEquals(m_activity, sourceActivity.Parent))
                    {
                        Activity targetActivity = connector.Target.AssociatedDesigner.Activity;
                        if (targetActivity != null && ReferenceEquals(m_activity, targetActivity.Parent))
                        {
                            Transition t = new Transition();
                            // Transitions refer to activities by name, so renaming an activity
                            // relies on OnContainedActivityChanged to rebuild them.
                            t.SourceActivityName = sourceActivity.Name;
                            t.SourceActivityEdge = connector.Source.ConnectionEdge;
                            t.SourceActivityIndex = connector.Source.ConnectionIndex;
                            t.DestinationActivityName = targetActivity.Name;
                            t.DestinationActivityEdge = connector.Target.ConnectionEdge;
                            t.DestinationActivityIndex = connector.Target.ConnectionIndex;

                            transitions.Add(t);
                        }
                    }
                }
            }

            // The list is fully replaced, so transitions not backed by a connector are discarded.
            m_activity.Transitions.Clear();
            foreach (Transition transition in transitions)
            {
                m_activity.Transitions.Add(transition);
            }
        }

        /// <summary>
        /// Gets the minimum size of the activity designer display area in the form of a Size object (width and height).
        /// </summary>
        /// <value>A Size object specifying the width and height of the minimum size for the activity designer display area.</value>
        public override Size MinimumSize
        {
            get
            {
                return new Size(100, 50);
            }
        }
    }
}
