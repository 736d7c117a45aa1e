 /*
  * Matches a switch's incoming Message against a template message supplied by a subclass, and
  * exposes the template's parameters as dynamic workflow properties. UpdateTemplate lets a
  * subclass set Template. GetPropertyDescriptors turns each template parameter into a property
  * descriptor; InitializeProperties uses these to create one parameter binding per name, and
  * GetPropertyType uses them to report a parameter's type. When FlowchartActivity finds a switch
  * successor, Matches compares the message and template names, and Prepare copies the message's
  * parameter values into the bindings of the same names before the activity runs.
  */
 using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;

using Fensanix.Foundation;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Messages;

namespace Fensanix.Foundation.Wwf.Activities
{
    [Designer(typeof(ProcessMessageActivityDesigner), typeof(System.ComponentModel.Design.IDesigner))]
    public class ProcessMessageActivity : CaseActivity, IDynamicPropertyTypeProvider
    {
        #region - Constants

        private static readonly ILog s_log =
            LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Registered as read-only metadata, so it can only be filled through
        /// SetReadOnlyPropertyValue, as the constructor does; it is hidden from the property grid
        /// but serialized by content.
        /// </summary>
        public static readonly DependencyProperty ParameterBindingsProperty = DependencyProperty.Register("ParameterBindings", typeof(WorkflowParameterBindingCollection), typeof(ProcessMessageActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata | DependencyPropertyOptions.ReadOnly, new Attribute[] { new BrowsableAttribute(false), new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content) }));
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(Message), typeof(ProcessMessageActivity));

        /// <summary>
        /// Null until a subclass sets it, normally from UpdateTemplate; with no template the
        /// activity has no dynamic properties and never matches.
        /// </summary>
        private Message m_template;
        #endregion

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "ProcessMessageActivity";
        }

        #region - Constructor

        public ProcessMessageActivity()
        {
            s_log.Debug(".ctor -- Start");

            // Initialize the ParameterBindingsProperty since it is needed when
            // the InitializeProperties method is called.
            SetReadOnlyPropertyValue(ParameterBindingsProperty, new WorkflowParameterBindingCollection(this));

            InitializeComponent();
            s_log.Debug(".ctor -- Done");
        }

        protected override void InitializeProperties()
        {
            s_log.Debug("InitializeProperties -- Start");
            // Every call re-runs UpdateTemplate through GetPropertyDescriptors, so the bindings
            // follow the template that is current at this point.
            IDictionary properties = new Hashtable();
            GetPropertyDescriptors(properties);
            IDictionaryEnumerator enumerator = properties.GetEnumerator();
            while (enumerator.MoveNext())
            {
                String parameterName = enumerator.Key as String;
                // Template parameters must have non-empty names, since each name becomes a binding
                // key.
                Validate.IsNotNullOrEmpty(parameterName, "parameterName");
                // A binding the workflow already declares (e.g. bound to one of its properties) is
                // kept; adding a second one of the same name would throw.
                if (!ParameterBindings.Contains(parameterName))
                {
                    s_log.DebugFormat("InitializeProperties -- Adding WorkflowParameterBinding '{0}'", parameterName);
                    // Each binding starts without a value; Prepare fills it at runtime.
                    ParameterBindings.Add(new WorkflowParameterBinding(parameterName));
                }
            }
            base.InitializeProperties();
            s_log.Debug("InitializeProperties -- Start");
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public WorkflowParameterBindingCollection ParameterBindings
        {
            // Returns the binding collection created in the constructor, read back through the
            // dependency property.
            get { return this.GetValue(ParameterBindingsProperty) as WorkflowParameterBindingCollection; }
        }
        #endregion

        // ++ IDynamicPropertyTypeProvider
        public AccessTypes GetAccessType(IServiceProvider serviceProvider, string propertyName)
        {
            // Prepare writes the message's values into every dynamic parameter property.
            return AccessTypes.Write;
        }

        public Type GetPropertyType(IServiceProvider serviceProvider, string propertyName)
        {
            // A fresh dictionary is filled on each call; an unknown name, or the absence of a
            // template, gives null.
            Dictionary<string, object> properties = new Dictionary<string, object>();
            GetPropertyDescriptors(properties);
            if (properties.ContainsKey(propertyName))
            {
                DynamicWorkflowPropertyDescriptor descriptor = properties[propertyName] as DynamicWorkflowPropertyDescriptor;
                if (descriptor != null)
                {
                    return descriptor.PropertyType;
                }
            }
            return null;
        }

        /// <summary>
        /// The template to match against must be provided by a sub class.
        /// We can not provide this template in other ways (attribute, XML...) 
        /// because the case statement may vary.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected internal Message Template
        {
            get { return m_template; }
            protected set { m_template = value; }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("The message that will be matched against the template")]
        public Message Message
        {
            // Backed by a dependency property, so the value can be bound in the workflow rather
            // than stored in a field.
            get { return (Message)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// One have to override this method in a subclass to update the template
        /// with the proper message.
        /// </summary>
        protected virtual void UpdateTemplate()
        {

        }

        #region - Implementation

        internal void GetPropertyDescriptors(IDictionary properties)
        {
            s_log.Debug("GetPropertyDescriptors -- Start");

            // The subclass hook runs first, so Template reflects the current case before it is
            // read.
            UpdateTemplate();

            Message template = Template;
            if (template == null)
            {
                s_log.Debug("GetPropertyDescriptors -- Template is null => nothing to do");
                return;
            }

            Collection<Parameter> parameters = template.Parameters;
            if ((parameters == null) || (parameters.Count == 0))
            {
                s_log.Debug("GetPropertyDescriptors -- Template has no parameters => nothing to do");
                return;
            }

            // Each parameter name becomes one dynamic property of its declared type; two
            // parameters with the same name make IDictionary.Add throw.
            foreach (Parameter parameter in parameters)
            {
                DynamicWorkflowPropertyDescriptor descriptor =
                    new DynamicWorkflowPropertyDescriptor(
                        this.GetType(),
                        parameter.Name,
                        parameter.Type);
                properties.Add(parameter.Name, descriptor);
                s_log.DebugFormat("GetPropertyDescriptors -- Added property '{0}' of type '{1}'", parameter.Name, parameter.Type.FullName);
            }
            s_log.DebugFormat("GetPropertyDescriptors -- Done");
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            s_log.DebugFormat("Execute -- QualifiedName = {0}", this.QualifiedName);
            // The activity does no work of its own when run; its effect is the binding values set
            // by Prepare beforehand.
            return ActivityExecutionStatus.Closed;
        }
        #endregion

        #region - Code contracts

        /// <summary>
        /// Succeeds only when both Message and Template are set and their names are equal.
        /// Parameters are not compared, and the switch and context arguments are not used.
        /// </summary>
        public override bool Matches(SwitchActivity switchActivity, ActivityExecutionContext context)
        {
            Message message = this.Message;
            if (message == null)
            {
                s_log.Debug("Matches -- No match because the Message property is null");
                return false;
            }

            Message template = this.Template;
            if (template == null)
            {
                s_log.Debug("Matches -- No match because the Template property of this activity is null");
                return false;
            }

            if (template.Name != message.Name)
            {
                s_log.DebugFormat("Matches -- No match because the message names differ -- Expected: {0}; Message: {1}", template.Name, message.Name);
                return false;
            }
            s_log.DebugFormat("Matches -- Message name matches: {0}", message.Name);
            return true;
        }

        /// <summary>
        /// Called by FlowchartActivity only after Matches returned true. Each message parameter
        /// must have a binding of the same name, which InitializeProperties created from the
        /// template; a parameter the template lacks has no binding.
        /// </summary>
        public override void Prepare(SwitchActivity switchActivity)
        {
            Message message = this.Message;
            if (message == null)
            {
                s_log.Warn("Prepare -- Message is null");
                return;
            }

            // Parameters are copied by name, so the message may list them in any order.
            foreach (Parameter parameter in message.Parameters)
            {
                Object value = parameter.Value;
                WorkflowParameterBinding parameterBinding = ParameterBindings[parameter.Name];
                Validate.IsNotNull(parameterBinding, "binding");
                parameterBinding.Value = parameter.Value;

                Object valueForLogging = (value == null) ? "<null>" : value;
                s_log.DebugFormat("Prepare -- Set dynamic property: {0} = {1}", parameter.Name, valueForLogging);
            }
        }
        #endregion
    }
}
