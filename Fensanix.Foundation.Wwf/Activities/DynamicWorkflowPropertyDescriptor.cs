/*
 * Exposes a workflow parameter as a design-time property whose value is kept in the component's
 * ParameterBindings collection, not in a field of the descriptor. GetValue and SetValue find that
 * collection by reflection, so this works with any component that has a public ParameterBindings
 * property of type WorkflowParameterBindingCollection. Entries are keyed by the descriptor's Name,
 * and SetValue creates an entry the first time it is called for that name. An ActivityBind value
 * is stored as a binding and any other value as a plain value, and GetValue returns whichever one
 * is set. When the component is sited, SetValue wraps the edit in a ComponentChangeDispatcher,
 * which raises the designer's changing and changed notifications with the old and new values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Globalization;
using System.Reflection;
using System.Linq.Expressions;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// This class is used to inject property information to the workflow at run-time
    /// </summary>
    public class DynamicWorkflowPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Both types are fixed at construction. The descriptor itself holds no property value.
        /// </summary>
        private Type m_propertyType;
        private Type m_componentType;
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constructor of DynamicWorkflowPropertyDescriptor.
        /// </summary>
        /// <param name="componentType"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyType"></param>
        public DynamicWorkflowPropertyDescriptor(Type componentType, string propertyName, Type propertyType) : base(propertyName, new Attribute[] { DesignOnlyAttribute.Yes })
        {
            // The base constructor tags the property with DesignOnlyAttribute.Yes. Attributes
            // later merges that tag with the attributes of the property type.
            m_propertyType = propertyType;
            m_componentType = componentType;
        }

        /// <summary>
        /// Type of the component the property belongs to.
        /// </summary>
        public override Type ComponentType
        {
            get { return m_componentType; }
        }

        /// <summary>
        /// The property is never read-only.
        /// </summary>
        public override bool IsReadOnly
        {
            // Always writable, so the property grid lets SetValue run for every component.
            get { return false; }
        }

        /// <summary>
        /// Type of the property.
        /// </summary>
        public override Type PropertyType
        {
            get { return m_propertyType; }
        }

        /// <summary>
        /// Reset the value of the property to its default value, if any.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override bool CanResetValue(object component)
        {
            // Reset is not offered, and ResetValue does nothing.
            return false;
        }


        /// <summary>
        /// Combines the descriptor's own attributes with those declared on PropertyType. For
        /// example, an editor attribute placed on the parameter's type also appears on this
        /// property.
        /// </summary>
        public override AttributeCollection Attributes
        {
            get
            {
                ArrayList attrs = new ArrayList();
                attrs.AddRange(base.Attributes);
                attrs.AddRange(TypeDescriptor.GetAttributes(PropertyType));
                return new AttributeCollection((Attribute[])attrs.ToArray(typeof(Attribute)));
            }
        }

        /// <summary>
        /// See:
        /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dnwf/html/datamodel.asp
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override Object GetValue(Object component)
        {
            // Returns null and logs a warning when the component is null, has no ParameterBindings
            // collection, or has no entry named Name. The null check must come first because
            // GetParameterBindings rejects a null component through Validate.
            s_log.DebugFormat("GetValue -- {0}", this);
            if (component == null)
            {
                s_log.Warn("GetValue -- Component is null, returning null");
                return null;
            }
            WorkflowParameterBindingCollection parameterBindings = GetParameterBindings(component);
            if (parameterBindings == null)
            {
                s_log.Warn("GetValue -- No WorkflowParameterBindingCollection found, returning null");
                return null;
            }
            if (parameterBindings.Contains(Name) == false)
            {
                s_log.WarnFormat("GetValue -- Parameter '{0}' not in collection, returning null", Name);
                return null;
            }
            // For a bound entry, the ActivityBind object itself is returned, not the value it
            // points to, so the designer can show the binding. Only an unbound entry returns its
            // stored value.
            if (parameterBindings[Name].IsBindingSet(WorkflowParameterBinding.ValueProperty))
            {
                return parameterBindings[Name].GetBinding(WorkflowParameterBinding.ValueProperty);
            }
            else
            {
                return parameterBindings[Name].GetValue(WorkflowParameterBinding.ValueProperty);
            }
        }

        /// <summary>
        /// See:
        /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dnwf/html/datamodel.asp
        /// </summary>
        /// <param name="component"></param>
        /// <param name="value"></param>
        public override void SetValue(object component, object value)
        {
            // An unsited component gets no dispatcher. A null using resource is simply not
            // disposed, so the update still happens, just without change notifications.
            IServiceProvider serviceProvider = MemberDescriptor.GetSite(component);
            // Creating the dispatcher records the old value and announces OnComponentChanging
            // before the binding is touched. Leaving the using block announces OnComponentChanged,
            // including on the early return below.
            using (ComponentChangeDispatcher changeDispatcher = (serviceProvider != null) ? new ComponentChangeDispatcher(serviceProvider, component, this) : null)
            {
                s_log.DebugFormat("SetValue -- {0}", this);
                WorkflowParameterBindingCollection parameterBindings = GetParameterBindings(component);
                if (parameterBindings == null)
                {
                    s_log.Warn("SetValue -- No WorkflowParameterBindingCollection found");
                    return;
                }

                //find the property if it exists
                WorkflowParameterBinding parameter = null;
                // Entries are found by Name. A missing entry is added, so the first SetValue for a
                // parameter creates its binding entry in the collection.
                if (parameterBindings.Contains(Name))
                {
                    parameter = parameterBindings[Name];
                }
                else
                {
                    //add if not exists
                    parameter = new WorkflowParameterBinding(Name);
                    parameterBindings.Add(parameter);
                }

                //set value
                ActivityBind bind = value as ActivityBind;
                // An ActivityBind is stored as a binding on ValueProperty. Every other value,
                // including null, is stored directly.
                if (bind != null)
                    parameter.SetBinding(WorkflowParameterBinding.ValueProperty, bind);
                else
                    parameter.SetValue(WorkflowParameterBinding.ValueProperty, value);

                // Raises ValueChanged. The dispatcher's handler uses it to read the new value
                // before Dispose reports the change.
                this.OnValueChanged(component, EventArgs.Empty);
            }
        }

        /// <summary>
        /// See:
        /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dnwf/html/datamodel.asp
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override bool ShouldSerializeValue(object component)
        {
            // Always true, so the value is written out for every component, even when it was never
            // set.
            return true;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="component"></param>
        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// Returns converter
        /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dnwf/html/datamodel.asp
        /// </summary>
        public override TypeConverter Converter
        {
            // A new converter instance is created on each access.
            get { return new ActivityBindTypeConverter(); }
        }

        /// <summary>
        /// Describes the descriptor with its component type and name.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // This text is what the GetValue and SetValue debug log lines print for the
            // descriptor.
            return string.Format(CultureInfo.InvariantCulture, "{0} -- ComponentType = {1}; Name = {2}", GetType().FullName, ComponentType.FullName, Name);
        }

        #region Helpers
        /// <summary>
        /// Looks for a public instance property named ParameterBindings whose type is exactly
        /// WorkflowParameterBindingCollection and that takes no index arguments. If found, it reads
        /// the property. A component without such a property yields null, which both callers treat
        /// as nothing to read or write.
        /// </summary>
        private static WorkflowParameterBindingCollection GetParameterBindings(object component)
        {
            Validate.IsNotNull(component, "component");

            WorkflowParameterBindingCollection parameterBindings = null;
            // Checking first keeps InvokeMember from throwing MissingMethodException on components
            // that lack the property.
            if (component.GetType().GetProperty("ParameterBindings",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.GetProperty | BindingFlags.ExactBinding,
                null, typeof(WorkflowParameterBindingCollection), new Type[0], new ParameterModifier[0]) != null)
            {
                // The as cast yields null rather than throwing if the returned object is not a
                // WorkflowParameterBindingCollection.
                parameterBindings = component.GetType().InvokeMember("ParameterBindings",
                    BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance | BindingFlags.ExactBinding | BindingFlags.FlattenHierarchy,
                    null, component, new object[0], CultureInfo.InvariantCulture) as WorkflowParameterBindingCollection;
            }
            return parameterBindings;
        }
        #endregion
    }

    /// <summary>
    /// Brackets one property edit with designer change notifications. The constructor records the
    /// old value and announces OnComponentChanging, the property's ValueChanged event captures the
    /// new value, and Dispose announces OnComponentChanged with both values. It must be created
    /// before the edit and disposed after it, as the using block in SetValue does.
    /// </summary>
    internal class ComponentChangeDispatcher : IDisposable
    {
        private IServiceProvider m_serviceProvider;
        private object m_component;
        private PropertyDescriptor m_property;
        /// <summary>
        /// Both values start as the value read before the edit. m_newValue changes only if
        /// ValueChanged fires before Dispose.
        /// </summary>
        private object m_oldValue;
        private object m_newValue;

        public ComponentChangeDispatcher(IServiceProvider serviceProvider, object component, PropertyDescriptor propertyDescriptor)
        {
            m_serviceProvider = serviceProvider;
            m_component = component;
            m_property = propertyDescriptor;
            // Without a change service, nothing is recorded or hooked here.
            IComponentChangeService cs = serviceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (cs != null)
            {
                try
                {
                    // Save current value
                    m_newValue = m_oldValue = propertyDescriptor.GetValue(component);

                    // Hook up value changed event for capturing new value
                    propertyDescriptor.AddValueChanged(component, new EventHandler(OnValueChanged));

                    // Indicate we are about to change this component
                    cs.OnComponentChanging(component, propertyDescriptor);
                }
                catch (CheckoutException ce)
                {
                    // A canceled checkout is swallowed, so the constructor returns normally. Any
                    // other CheckoutException is rethrown and escapes SetValue before the binding
                    // is changed.
                    if (ce == CheckoutException.Canceled)
                        return;
                    throw;
                }
            }
        }//eo Constructor

        public void Dispose()
        {
            // The service is queried again rather than stored. When it is present, it receives the
            // recorded old value and the captured new value.
            IComponentChangeService cs = m_serviceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (cs != null)
            {
                // OK, announce that the change is complete as well as a bit more detail about what
                // just changed.
                cs.OnComponentChanged(m_component, m_property, m_oldValue, m_newValue);
            }
        }

        /// <summary>
        /// Capture new value for when we announce the change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValueChanged(object sender, EventArgs e)
        {
            // Reads the value after the edit, then unhooks itself, so only the first change is
            // captured. Removing with a new delegate works because delegates for the same method
            // and target compare equal.
            m_newValue = m_property.GetValue(m_component);
            m_property.RemoveValueChanged(m_component, new EventHandler(OnValueChanged));
        }//eo OnValueChanged



    }//eo helper class ComponentChangeDispatcher


}//eon Fensanix.Foundation.Wwf.Activities
