// Stand-in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel.Design): designers of composite activities and connectors.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace System.Workflow.ComponentModel.Design
{
    /// <summary>
    /// The designer of a composite activity: it creates a designer for each child (ContainedDesigners)
    /// and paints them inside its frame.
    /// </summary>
    public class CompositeActivityDesigner : ActivityDesigner
    {
        private readonly List<ActivityDesigner> m_containedDesigners = new List<ActivityDesigner>();

        public ReadOnlyCollection<ActivityDesigner> ContainedDesigners
        {
            get { return m_containedDesigners.AsReadOnly(); }
        }

        public virtual bool CanExpandCollapse
        {
            get { return false; }
        }

        protected override Rectangle TextRectangle
        {
            get { return new Rectangle(Location.X, Location.Y, Size.Width, 20); }
        }

        /// <summary>
        /// Removes the activities from the composite and their designers.
        /// </summary>
        public virtual void RemoveActivities(ReadOnlyCollection<Activity> activitiesToRemove)
        {
            CompositeActivity composite = (CompositeActivity)Activity;
            foreach (Activity activity in activitiesToRemove)
            {
                composite.Activities.Remove(activity);
                m_containedDesigners.RemoveAll(designer => designer.Activity == activity);
            }
        }

        protected override void Initialize(Activity activity)
        {
            base.Initialize(activity);
            foreach (Activity child in ((CompositeActivity)activity).Activities)
            {
                ActivityDesigner designer = (ActivityDesigner)TypeDescriptor.CreateDesigner(child, typeof(IDesigner)) ?? new ActivityDesigner();
                designer.ParentDesigner = this;
                ((IDesigner)designer).Initialize(child);
                m_containedDesigners.Add(designer);
            }
        }

        protected virtual void OnContainedActivityChanged(ActivityChangedEventArgs e)
        {
        }

        /// <summary>
        /// The frame with the text as title, the connectors if any, then the contained designers.
        /// </summary>
        protected override void OnPaint(ActivityDesignerPaintEventArgs e)
        {
            e.Graphics.FillRectangle(Brushes.White, Bounds);
            base.OnPaint(e);
            PaintConnectors(e.Graphics);
            foreach (ActivityDesigner designer in m_containedDesigners)
            {
                GraphicsState state = e.Graphics.Save();
                designer.Paint(e.Graphics);
                e.Graphics.Restore(state);
            }
        }

        internal virtual void PaintConnectors(Graphics graphics)
        {
        }
    }

    /// <summary>
    /// A composite designer whose children lie anywhere on its surface, linked by connectors.
    /// </summary>
    public class FreeformActivityDesigner : CompositeActivityDesigner
    {
        private readonly List<Connector> m_connectors = new List<Connector>();

        public ReadOnlyCollection<Connector> Connectors
        {
            get { return m_connectors.AsReadOnly(); }
        }

        /// <summary>
        /// Links two connection points with a new connector of this designer.
        /// </summary>
        public virtual Connector AddConnector(ConnectionPoint source, ConnectionPoint target)
        {
            Connector connector = new Connector(source, target);
            connector.ParentDesigner = this;
            m_connectors.Add(connector);
            OnConnectorAdded(new ConnectorEventArgs(connector));
            return connector;
        }

        /// <summary>
        /// Also removes the connectors that touch a removed activity.
        /// </summary>
        public override void RemoveActivities(ReadOnlyCollection<Activity> activitiesToRemove)
        {
            foreach (Connector connector in m_connectors.ToArray())
            {
                if (activitiesToRemove.Contains(connector.Source.AssociatedDesigner.Activity)
                    || activitiesToRemove.Contains(connector.Target.AssociatedDesigner.Activity))
                {
                    m_connectors.Remove(connector);
                    OnConnectorRemoved(new ConnectorEventArgs(connector));
                }
            }
            base.RemoveActivities(activitiesToRemove);
        }

        protected virtual void OnConnectorAdded(ConnectorEventArgs e)
        {
        }

        protected virtual void OnConnectorRemoved(ConnectorEventArgs e)
        {
        }

        protected virtual void OnConnectorChanged(ConnectorEventArgs e)
        {
        }

        /// <summary>
        /// Each connector is an arrow from its source point to its target point.
        /// </summary>
        internal override void PaintConnectors(Graphics graphics)
        {
            using (Pen pen = new Pen(Color.DimGray, 1.5F))
            {
                pen.CustomEndCap = new AdjustableArrowCap(4, 5);
                foreach (Connector connector in m_connectors)
                {
                    graphics.DrawLine(pen, connector.Source.Location, connector.Target.Location);
                }
            }
        }
    }

    /// <summary>
    /// A point on an edge of a designer; connectors start and end at such points.
    /// </summary>
    public class ConnectionPoint
    {
        public ConnectionPoint(ActivityDesigner associatedDesigner, DesignerEdges designerEdge, int connectionIndex)
        {
            AssociatedDesigner = associatedDesigner;
            ConnectionEdge = designerEdge;
            ConnectionIndex = connectionIndex;
        }

        public ActivityDesigner AssociatedDesigner { get; private set; }

        public DesignerEdges ConnectionEdge { get; private set; }

        public int ConnectionIndex { get; private set; }

        /// <summary>
        /// The middle of the edge (the stand-in gives each edge one point, whatever the index).
        /// </summary>
        public Point Location
        {
            get
            {
                Rectangle bounds = AssociatedDesigner.Bounds;
                int midX = bounds.Left + bounds.Width / 2;
                int midY = bounds.Top + bounds.Height / 2;
                switch (ConnectionEdge)
                {
                    case DesignerEdges.Left: return new Point(bounds.Left, midY);
                    case DesignerEdges.Top: return new Point(midX, bounds.Top);
                    case DesignerEdges.Right: return new Point(bounds.Right, midY);
                    default: return new Point(midX, bounds.Bottom);
                }
            }
        }
    }

    public class Connector
    {
        public Connector(ConnectionPoint source, ConnectionPoint target)
        {
            Source = source;
            Target = target;
        }

        public ConnectionPoint Source { get; private set; }

        public ConnectionPoint Target { get; private set; }

        public FreeformActivityDesigner ParentDesigner { get; internal set; }
    }

    public class ConnectorEventArgs : EventArgs
    {
        public ConnectorEventArgs(Connector connector)
        {
            Connector = connector;
        }

        public Connector Connector { get; private set; }
    }
}
