#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

using Fensanix.Foundation.Diagnostics;

#endregion

namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// The GetDataSet activity, which retrieves rows from a table or view
    /// </summary>
    [Designer(typeof(GetDataSetActivityDesigner), typeof(IDesigner))]
    public class GetDataSetActivity : BaseActivity, IDynamicPropertyTypeProvider
    {
        #region Constants

        /// <summary>
        /// Default row limit; it must match the DefaultValue attribute on Count, or the designer
        /// will serialize five as a changed value.
        /// </summary>
        private const long DEFAULT_COUNT = 5L;

        #endregion

        #region Activity dependency properties

        /// <summary>
        /// Dependency property for adding parameters from activity
        /// </summary>
        public static readonly DependencyProperty ParameterBindingsProperty = DependencyProperty.Register("ParameterBindings", typeof(WorkflowParameterBindingCollection),
            typeof(GetDataSetActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata | DependencyPropertyOptions.ReadOnly, new Attribute[]
			{
				new BrowsableAttribute(false),
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)
			}));

        #endregion

        #region Variables

        /// <summary>
        /// Each declaration here becomes a bindable dynamic property; declarations with an
        /// unsupported type are skipped.
        /// </summary>
        private Collection<DynamicPropertyDeclaration> m_dynamicQueryParameterDeclarations = new Collection<DynamicPropertyDeclaration>();

        /// <summary>
        /// The result dataset (hidden on the workflow canvas)
        /// </summary>
        private DataSet m_dataSet;

        private string m_viewOrTableName;

        /// <summary>
        /// Sent unchanged to GetDataSet; whether zero or a negative number means no limit depends
        /// on the override.
        /// </summary>
        private long m_count = DEFAULT_COUNT;

        private Collection<WhereParameter> m_whereParameters = new Collection<WhereParameter>();

        private Collection<OrderByParameter> m_orderByParameters = new Collection<OrderByParameter>();
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Constructor

        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "GetDataSetActivity";
        }

        public GetDataSetActivity()
        {
            this.InitializeComponent();
            // The binding collection is read-only, so it can only be set here once through
            // SetReadOnlyPropertyValue; the designer fills its contents.
            this.SetReadOnlyPropertyValue(ParameterBindingsProperty, new WorkflowParameterBindingCollection(this));
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Property to store and retrieve the dependency properties added by the user
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public WorkflowParameterBindingCollection ParameterBindings
        {
            get
            {
                // Not null once the constructor has run.
                return this.GetValue(ParameterBindingsProperty) as WorkflowParameterBindingCollection;
            }
        }

        [Category("Query")]
        [Description("The collection of dynamically declared parameters that can be used to construct the query parameters.")]
        public Collection<DynamicPropertyDeclaration> DynamicQueryParameterDeclarations
        {
            get
            {
                return m_dynamicQueryParameterDeclarations;
            }
            // Accepts null; GetPropertyDescriptors then adds no dynamic properties.
            set
            {
                m_dynamicQueryParameterDeclarations = value;
            }
        }

        [Category("Query")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Description("The name of the table or view from which data needs to be retrieved")]
        public string ViewOrTableName
        {
            get
            {
                return m_viewOrTableName;
            }
            set
            {
                m_viewOrTableName = value;
            }
        }

        [Category("Query")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Description("A collection of parameters by which the data in the table or view will be matched")]
        [CLSCompliant(false)]
        public Collection<WhereParameter> WhereParameters
        {
            get
            {
                return m_whereParameters;
            }
            set
            {
                m_whereParameters = value;
            }
        }

        [Category("Query")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Description("A collection of parameters by which the data in the table or view will be sorted")]
        [CLSCompliant(false)]
        public Collection<OrderByParameter> OrderByParameters
        {
            get
            {
                return m_orderByParameters;
            }
            set
            {
                m_orderByParameters = value;
            }
        }

        [Category("Query")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Description("The maximum number of rows to return")]
        [DefaultValue(DEFAULT_COUNT)]
        public long Count
        {
            get
            {
                return m_count;
            }
            set
            {
                m_count = value;
            }
        }

        /// <summary>
        /// Hidden from serialization because it holds a runtime result and not design data.
        /// </summary>
        [Category("Query Result")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [Description("The resulting data set.")]
        public DataSet Result
        {
            get
            {
                return m_dataSet;
            }
            set
            {
                m_dataSet = value;
            }
        }

        #endregion

        #region IPropertyTypeProvider Members

        /// <summary>
        /// This method is used to determine the AccessType of a dynamic property
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public AccessTypes GetAccessType(IServiceProvider serviceProvider, string propertyName)
        {
            // All dynamic properties are read-only for bindings, which means workflow values flow
            // into the query and are not written back.
            return AccessTypes.Read;
        }

        /// <summary>
        /// This method is used to determine the type of a dynamic property
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public Type GetPropertyType(IServiceProvider serviceProvider, string propertyName)
        {
            // Builds the full descriptor set on every call; a name that was skipped or never
            // declared gives null.
            var descriptors = new Dictionary<string, object>();
            GetPropertyDescriptors(descriptors);

            if (descriptors.ContainsKey(propertyName))
            {
                var dynamicWorkflowPropertyDescriptor = descriptors[propertyName] as DynamicWorkflowPropertyDescriptor;
                if (null != dynamicWorkflowPropertyDescriptor)
                {
                    return dynamicWorkflowPropertyDescriptor.PropertyType;
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Adds one descriptor per declaration with a supported type. Duplicate names make
        /// IDictionary.Add throw, and names that already exist among the designer's properties
        /// collide the same way.
        /// </summary>
        internal void GetPropertyDescriptors(IDictionary properties)
        {
            s_log.Debug("GetPropertyDescriptors -- Start");

            if (null == m_dynamicQueryParameterDeclarations)
            {
                s_log.Debug("GetPropertyDescriptors -- No dynamic query parameters declared -- Done");
                return;
            }

            // For each dynamic query parameter declaration...
            foreach (var dynamicQueryParameterDeclaration in m_dynamicQueryParameterDeclarations)
            {
                // Convert declared type to system type
                var propertyType = ConvertType(dynamicQueryParameterDeclaration.Type);

                // Unknown types are logged and skipped so that one bad declaration does not hide
                // the others.
                if (null == propertyType)
                {
                    s_log.DebugFormat("GetPropertyDescriptors -- Parameter '{0}' has an unrecognised type: '{1}' -- Skipping",
                        dynamicQueryParameterDeclaration.Name,
                        dynamicQueryParameterDeclaration.Type);

                    continue;
                }

                // Create property descriptor for this property
                var propertyDescriptor = new DynamicWorkflowPropertyDescriptor(GetType(),
                                                                                dynamicQueryParameterDeclaration.Name, propertyType);

                // Add property descriptor to properties collection
                properties.Add(dynamicQueryParameterDeclaration.Name, propertyDescriptor);
                s_log.DebugFormat("GetPropertyDescriptors -- Added dynamic property '{0}' of type '{1}'",
                                  dynamicQueryParameterDeclaration.Name,
                                  propertyType.FullName);
            }

            s_log.Debug("GetPropertyDescriptors -- Done");
        }

        #region Execution

        /// <summary>
        /// Bound values must be copied into the where parameters before the query runs, or the
        /// query sees stale or unset values.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            s_log.Debug("Execute -- Start");

            // Fill any where parameter values that reference a property value
            FillWhereParameterValues(m_whereParameters);

            // Fetch the data set
            m_dataSet = GetDataSet(
                executionContext,
                m_viewOrTableName,      // Name of view
                m_whereParameters,      // Query parameters
                m_orderByParameters,    // OrderBy parameters
                m_count);               // Maximum number of rows to return

            // Validate the data set
            Validate.IsNotNull(m_dataSet, "m_dataSet");

            // Reaching this line means the result is not null; an override that returns null makes
            // the check above throw.
            s_log.Debug("Execute -- GetDataSet called -- Done");

            // Close automatically
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// This method provides an additional parameter context for the query.
        /// This method is meant to be overridden by more specialized versions of the GetDataSet activity that know in advance what service can be used to retrieve data
        /// </summary>
        protected virtual DataSet GetDataSet(ActivityExecutionContext context, string tableOrViewName, Collection<WhereParameter> whereParameters, Collection<OrderByParameter> orderByParameters, long count)
        {
            // Returns null in this base class, so Execute only succeeds when an override supplies
            // a data set.
            return null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Sets the parameter values for all Where Parameters declared to be the value of the corresponding workflow parameters referenced.
        /// </summary>
        /// <param name="whereParameters"></param>
        private void FillWhereParameterValues(Collection<WhereParameter> whereParameters)
        {
            // Copies each bound value into its where parameter, recursing into nested
            // combinations.
            s_log.Debug("FillWhereParameterValues -- Start");

            // For each runtime parameter need to match it with a stored query parameter to retrieve the correct value
            foreach (var whereParameter in whereParameters)
            {
                // Need to check if the whereParameter is a sort of collection of whereparameters
                var whereParameterCombination = whereParameter as WhereParameterCombination;
                // A combination carries no value of its own; only its members are filled.
                if (whereParameterCombination != null)
                {
                    // If so, we need to call this function again to update the values of the different elements of the collection.
                    s_log.Debug("FillWhereParameterValues -- WhereParameter is a collection => about to process collection elements");

                    // The new collection wraps the same parameter objects, so values set during
                    // the recursion land in the combination's own members.
                    Collection<WhereParameter> whereParameterSubCollection = new Collection<WhereParameter>(whereParameterCombination.WhereParameters);
                    FillWhereParameterValues(whereParameterSubCollection);
                    s_log.Debug("FillWhereParameterValues -- Collection elements processed");
                }
                else
                {
                    // A parameter with no PropertyName keeps the literal Value it already has.
                    if (string.IsNullOrEmpty(whereParameter.PropertyName))
                    {
                        // If no reference is specified directly continue
                        s_log.Debug("FillWhereParameterValues -- PropertyName not set => skipping");
                        continue;
                    }

                    // Retrieve the referenced property value
                    var parameterBindings = ParameterBindings;

                    // If we cannot find the referenced property log a warning and continue
                    if (!parameterBindings.Contains(whereParameter.PropertyName))
                    {
                        // A missing binding is not an error; the parameter keeps its previous
                        // Value.
                        s_log.WarnFormat("FillWhereParameterValues -- Could not find referenced property '{0}'",
                                         whereParameter.PropertyName);
                        continue;
                    }

                    // Retrieve the parameter binding
                    var binding = parameterBindings[whereParameter.PropertyName];
                    s_log.DebugFormat("FillWhereParameterValues -- About to set parameter value to referenced property value '{0}'",
                                      whereParameter.PropertyName);

                    // Put the referenced value directly in the whereParameter
                    whereParameter.Value = binding.Value;
                }
            }

            s_log.Debug("FillWhereParameterValues -- Done");
        }

        #endregion

        #region Helper method

        /// <summary>
        /// Only Int32 and String are supported; every other declared type maps to null and is
        /// ignored by the callers.
        /// </summary>
        private static Type ConvertType(DynamicPropertyType type)
        {
            switch (type)
            {
                case DynamicPropertyType.SystemInt32:
                    return typeof(int);
                case DynamicPropertyType.SystemString:
                    return typeof(string);
                default:
                    return null;
            }
        }

        #endregion
    }
}
