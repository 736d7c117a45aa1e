namespace Fensanix.Foundation.Wwf.Activities
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Reflection;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Compiler;
    using Fensanix.Foundation.Diagnostics;

    /// <summary>
    /// Activity where you can define properties as code in a class derived from this class.
    /// The only neccesairy override function is the GetPropertyDescriptors.
    /// Automatically defines a WorkflowParameterBinding and DependencyProperty for each PropertyDescriptor.
    /// </summary>
    [Designer(typeof(DynamicPropertyActivityDesigner), typeof(IDesigner))]
    public class DynamicPropertyActivity : BaseActivity, IDynamicPropertyTypeProvider
    {
        #region Class variables

        /// <summary>
        /// The logger of this class.
        /// </summary>
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The ParameterBindings property.
        /// </summary>
        public static readonly DependencyProperty ParameterBindingsProperty = DependencyProperty.Register(
            "ParameterBindings",
            typeof(WorkflowParameterBindingCollection),
            typeof(DynamicPropertyActivity),
            new PropertyMetadata(
                DependencyPropertyOptions.Metadata | DependencyPropertyOptions.ReadOnly,
                new Attribute[] { new BrowsableAttribute(false), new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content) }));

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPropertyActivity"/> class.
        /// </summary>
        public DynamicPropertyActivity()
        {
            // The bindings collection is created before InitializeComponent so the read-only
            // property already holds a collection for the activity's whole lifetime;
            // ParameterBindings assumes it is never null.
            this.SetReadOnlyPropertyValue(ParameterBindingsProperty, new WorkflowParameterBindingCollection(this));

            this.InitializeComponent();
        }

        /// <summary>
        /// It returns the access type of a particular property.
        /// </summary>
        /// <param name="serviceProvider">The serviceprovider</param>
        /// <param name="propertyName">The name of the property</param>
        /// <returns>The access type of the property</returns>
        public AccessTypes GetAccessType(IServiceProvider serviceProvider, string propertyName)
        {
            // Note that set could still occur because a new property is added through a Dictionary.
            return AccessTypes.Read;
        }

        /// <summary>
        /// Set of WorkflowParameterBindings that map properties on this activity to properties of the DynamicActivity.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public WorkflowParameterBindingCollection ParameterBindings
        {
            get
            {
                return this.GetValue(ParameterBindingsProperty) as WorkflowParameterBindingCollection;
            }
        }

        /// <summary>
        /// It returns the type of a particular property.
        /// </summary>
        /// <param name="serviceProvider">The serviceprovider</param>
        /// <param name="propertyName">The name of the property</param>
        /// <returns>The type of the property</returns>
        public Type GetPropertyType(IServiceProvider serviceProvider, string propertyName)
        {

            // --- Local variables ---
            IDictionary properties;
            DynamicWorkflowPropertyDescriptor propertyDescriptor;
            // --- End local variables --- 

            properties = new Dictionary<string, object>();
            // Subclasses fill the dictionary on every call, so the type reflects the current
            // descriptors rather than a cached snapshot.
            this.GetPropertyDescriptors(properties);

            if (properties.Contains(propertyName))
            {
                // An entry that is not a DynamicWorkflowPropertyDescriptor is treated the same as
                // an unknown name and yields null.
                propertyDescriptor = properties[propertyName] as DynamicWorkflowPropertyDescriptor;
                if (propertyDescriptor != null)
                {
                    return propertyDescriptor.PropertyType;
                }
            }

            // Null is returned both for unknown names and for descriptors of another type; callers
            // cannot tell the two apart.
            return null;
        }

        /// <summary>
        /// Initializes all the properties for this activitiy.
        /// </summary>
        protected override void InitializeProperties()
        {
            s_log.Debug("InitializeProperties -- Start");

            IDictionary workflowProperties = new Hashtable();

            // Keys must be non-empty strings; a non-string key becomes null and fails the
            // validation below.
            this.GetPropertyDescriptors(workflowProperties);

            IDictionaryEnumerator propertyEnumerator = workflowProperties.GetEnumerator();

            while (propertyEnumerator.MoveNext())
            {
                string parameterName = propertyEnumerator.Key as string;

                Validate.IsNotNullOrEmpty(parameterName, "parameterName");

                // Existing bindings are kept, so calling this again adds only names that are new;
                // bindings for removed descriptors stay in the collection.
                if (!this.ParameterBindings.Contains(parameterName))
                {
                    s_log.DebugFormat("InitializeProperties -- Adding WorkflowParameterBinding '{0}'", parameterName);

                    this.ParameterBindings.Add(new WorkflowParameterBinding(parameterName));
                }
            }

            // Bindings are added before the base call so that they exist when base initialization
            // runs.
            base.InitializeProperties();

            s_log.Debug("InitializeProperties -- Start");
        }

        /// <summary>
        /// Collection of of the property keys along with their values.
        /// </summary>
        /// <param name="properties">IDictionary containing the PropertyDescriptor's for the workflow</param>
        protected internal virtual void GetPropertyDescriptors(IDictionary properties)
        {
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "DynamicPropertyActivity";
        }
    }
}
