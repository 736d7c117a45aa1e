// Stand-in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel): property values, metadata and bindings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace System.Workflow.ComponentModel
{
    [Flags]
    public enum DependencyPropertyOptions
    {
        Default = 1,
        ReadOnly = 2,
        Metadata = 8
    }

    public class PropertyMetadata
    {
        /// <summary>
        /// The attributes are for a property grid; the stand-in has none.
        /// </summary>
        public PropertyMetadata(DependencyPropertyOptions options, params Attribute[] attributes)
        {
            Options = options;
        }

        public DependencyPropertyOptions Options { get; private set; }

        public bool IsReadOnly
        {
            get { return (Options & DependencyPropertyOptions.ReadOnly) != 0; }
        }
    }

    /// <summary>
    /// Names a value that a DependencyObject stores for its owner type.
    /// </summary>
    public sealed class DependencyProperty
    {
        private DependencyProperty(string name, Type propertyType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            DefaultMetadata = metadata ?? new PropertyMetadata(DependencyPropertyOptions.Default);
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            return Register(name, propertyType, ownerType, null);
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, propertyType, defaultMetadata);
        }

        public string Name { get; private set; }

        public Type PropertyType { get; private set; }

        public PropertyMetadata DefaultMetadata { get; private set; }

        /// <summary>
        /// The value of an unset property: the type's default (null, 0, false, the first enum value).
        /// </summary>
        internal object DefaultValue
        {
            get { return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null; }
        }
    }

    /// <summary>
    /// Holds dependency property values; a property bound with an ActivityBind reads and writes
    /// the bound member instead of its own value.
    /// </summary>
    public class DependencyObject : IComponent
    {
        private readonly Dictionary<DependencyProperty, object> m_values = new Dictionary<DependencyProperty, object>();
        private readonly Dictionary<DependencyProperty, ActivityBind> m_bindings = new Dictionary<DependencyProperty, ActivityBind>();

        public event EventHandler Disposed;

        public ISite Site { get; set; }

        /// <summary>
        /// The object that owns this one (the activity of a parameter binding), used to resolve
        /// bindings of objects that are not activities themselves.
        /// </summary>
        internal DependencyObject ParentDependencyObject { get; set; }

        /// <summary>
        /// True while the object is not part of a running workflow instance.
        /// </summary>
        protected bool DesignMode
        {
            get
            {
                DependencyObject root = this;
                while (root.ParentDependencyObject != null)
                {
                    root = root.ParentDependencyObject;
                }
                Activity activity = root as Activity;
                return activity == null || activity.Instance == null;
            }
        }

        public object GetValue(DependencyProperty dependencyProperty)
        {
            ActivityBind bind;
            if (m_bindings.TryGetValue(dependencyProperty, out bind))
            {
                return bind.GetRuntimeValue(BindingContext);
            }
            object value;
            return m_values.TryGetValue(dependencyProperty, out value) ? value : dependencyProperty.DefaultValue;
        }

        public void SetValue(DependencyProperty dependencyProperty, object value)
        {
            if (dependencyProperty.DefaultMetadata.IsReadOnly)
            {
                throw new InvalidOperationException("The property '" + dependencyProperty.Name + "' is read-only.");
            }
            ActivityBind bind;
            if (m_bindings.TryGetValue(dependencyProperty, out bind))
            {
                bind.SetRuntimeValue(BindingContext, value);
                return;
            }
            m_values[dependencyProperty] = value;
        }

        protected void SetReadOnlyPropertyValue(DependencyProperty dependencyProperty, object value)
        {
            m_values[dependencyProperty] = value;
        }

        public bool IsBindingSet(DependencyProperty dependencyProperty)
        {
            return m_bindings.ContainsKey(dependencyProperty);
        }

        public ActivityBind GetBinding(DependencyProperty dependencyProperty)
        {
            ActivityBind bind;
            return m_bindings.TryGetValue(dependencyProperty, out bind) ? bind : null;
        }

        public void SetBinding(DependencyProperty dependencyProperty, ActivityBind bind)
        {
            m_values.Remove(dependencyProperty);
            m_bindings[dependencyProperty] = bind;
        }

        /// <summary>
        /// Called once for every activity of a workflow when the runtime creates an instance of it.
        /// </summary>
        protected internal virtual void InitializeProperties()
        {
        }

        public void Dispose()
        {
            EventHandler disposed = Disposed;
            if (disposed != null)
            {
                disposed(this, EventArgs.Empty);
            }
        }

        private Activity BindingContext
        {
            get
            {
                for (DependencyObject o = this; o != null; o = o.ParentDependencyObject)
                {
                    Activity activity = o as Activity;
                    if (activity != null)
                    {
                        return activity;
                    }
                }
                throw new InvalidOperationException("A binding needs an activity to resolve against.");
            }
        }
    }

    /// <summary>
    /// Binds a property to a member of an activity of the same workflow: Name names the activity
    /// (the root by its name, any other activity by its Name or QualifiedName), Path the member,
    /// dotted for nested members.
    /// </summary>
    public sealed class ActivityBind
    {
        public ActivityBind(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; set; }

        public string Path { get; set; }

        public object GetRuntimeValue(Activity activity)
        {
            object target = ResolveActivity(activity);
            if (string.IsNullOrEmpty(Path))
            {
                return target;
            }
            foreach (string member in Path.Split('.'))
            {
                if (target == null)
                {
                    return null;
                }
                target = Member(target, member, null, false);
            }
            return target;
        }

        public void SetRuntimeValue(Activity activity, object value)
        {
            object target = ResolveActivity(activity);
            string[] members = (Path ?? string.Empty).Split('.');
            for (int i = 0; i < members.Length - 1; i++)
            {
                target = Member(target, members[i], null, false);
            }
            Member(target, members[members.Length - 1], value, true);
        }

        public override string ToString()
        {
            return "Activity=" + Name + ", Path=" + Path;
        }

        private Activity ResolveActivity(Activity activity)
        {
            Activity root = activity;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            Activity target = root.GetActivityByName(Name) ?? Activity.Find(root, candidate => candidate.Name == Name);
            if (target == null)
            {
                throw new InvalidOperationException("The activity '" + Name + "' of binding " + this + " was not found.");
            }
            return target;
        }

        private static object Member(object target, string name, object value, bool set)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            PropertyInfo property = target.GetType().GetProperty(name, flags);
            if (property != null)
            {
                if (!set)
                {
                    return property.GetValue(target, null);
                }
                property.SetValue(target, value, null);
                return null;
            }
            FieldInfo field = target.GetType().GetField(name, flags);
            if (field == null)
            {
                throw new InvalidOperationException("'" + target.GetType().FullName + "' has no member '" + name + "'.");
            }
            if (!set)
            {
                return field.GetValue(target);
            }
            field.SetValue(target, value);
            return null;
        }
    }

    /// <summary>
    /// The converter a property grid uses for bindable properties.
    /// </summary>
    public class ActivityBindTypeConverter : TypeConverter
    {
    }
}
