using Quaneren.Core.Serialization;
using Workflow.Properties;

namespace Workflow.Data.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// A named template variable whose value comes from a CSV column. It is not locked, and its
    /// ValueType tells how the value is meant.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true)]
    public class WorkflowProductTemplatesVariable : WorkflowProperty
    {
        #region Element

        /// <summary>
        /// The XML element to store the <see cref="WorkflowProductTemplatesVariable.Name"/>.
        /// </summary>
        public static readonly AtomicElement<string> NameElement = new AtomicElement<string>(
            fieldName: "_name",
            defaultValue: "",
            versions: new AtomicVersion<string>[]
            {
                new AtomicVersion<string>(
                    version: 1,
                    name: WorkflowPS8PropertyXmlConstants.V0001.Name,
                    valueConverter: AtomicReader.ReadAsString,
                    objectConverter: AtomicBuilder.BuildAsIs)
            });

        /// <summary>
        /// The XML element to store the <see cref="WorkflowProductTemplatesVariable.Column"/>.
        /// </summary>
        public static readonly AtomicElement<string> ColumnElement = new AtomicElement<string>(
            fieldName: "_column",
            defaultValue: "",
            versions: new AtomicVersion<string>[]
            {
                new AtomicVersion<string>(
                    version: 1,
                    name: WorkflowPS8PropertyXmlConstants.V0001.Column,
                    valueConverter: AtomicReader.ReadAsString,
                    objectConverter: AtomicBuilder.BuildAsIs)
            });

        /// <summary>
        /// The XML element to store the <see cref="WorkflowProductTemplatesVariable.Value"/>.
        /// </summary>
        public static readonly AtomicElement<string> ValueElement = new AtomicElement<string>(
            fieldName: "_value",
            defaultValue: "",
            versions: new AtomicVersion<string>[]
            {
                new AtomicVersion<string>(
                    version: 1,
                    name: WorkflowPS8PropertyXmlConstants.V0001.Value,
                    valueConverter: AtomicReader.ReadAsString,
                    objectConverter: AtomicBuilder.BuildAsIs)
            });

        /// <summary>
        /// The XML element to store the <see cref="WorkflowProductTemplatesVariable.ReadFromOrder"/>.
        /// </summary>
        public static readonly AtomicElement<bool> ReadFromOrderElement = new AtomicElement<bool>(
            fieldName: "_readFromOrder",
            defaultValue: true,
            versions: new AtomicVersion<bool>[]
            {
                new AtomicVersion<bool>(
                    version: 1,
                    name: WorkflowPS8PropertyXmlConstants.V0001.ReadFromOrder,
                    valueConverter: AtomicReader.ReadAsBoolean,
                    objectConverter: AtomicBuilder.BuildAsIs)
            });

        /// <summary>
        /// The default value of the <see cref="WorkflowProductTemplatesVariable.ValueType"/>.
        /// </summary>
        public static readonly WorkflowTemplatesVariableType ValueTypeDefault = WorkflowTemplatesVariableType.Length;

        /// <summary>
        /// The XML element to store the <see cref="WorkflowProductTemplatesVariable.ValueType"/>.
        /// </summary>
        public static readonly AtomicElement<WorkflowTemplatesVariableType> ValueTypeElement = new AtomicElement<WorkflowTemplatesVariableType>(
            fieldName: "_valueType",
            defaultValue: ValueTypeDefault,
            versions: new AtomicVersion<WorkflowTemplatesVariableType>[]
            {
                new AtomicVersion<WorkflowTemplatesVariableType>(
                    version: 1,
                    name: WorkflowProductTemplatesVariableXml.Constants.V0001.ValueType,
                    valueConverter: AtomicReader.ReadAsEnum<WorkflowTemplatesVariableType>,
                    objectConverter: AtomicBuilder.BuildAsIs)
            });

        #endregion

        /// <summary>
        /// The type of value.
        /// </summary>
        private readonly WorkflowTemplatesVariableType _valueType = ValueTypeDefault;

        /// <summary>
        /// Initializes a default instance with an empty name, column and value.
        /// </summary>
        public WorkflowProductTemplatesVariable() : base("", null, "", false)
        {
        }

        /// <summary>
        /// Initializes an instance with a name, column and value.
        /// </summary>
        /// <param name="value">The value in the selected column of the CSV file to search for.</param>
        /// <param name="valueType">The type of value.</param>
        /// <param name="name">The name of the variable.</param>
        /// <param name="column">The column of the CSV file to read from.</param>
        /// <param name="readFromOrder">Indicates if this property is to be saved and load from LOT order job data file.</param>
        public WorkflowProductTemplatesVariable(string name, string value, WorkflowTemplatesVariableType valueType, string column, bool readFromOrder) : base(name, value, column, readFromOrder)
        {
            // Any other value keeps the default from the field initializer,
            // WorkflowTemplatesVariableType.Length. The parameterless constructor relies on that
            // default.
            _valueType = valueType;
        }

        /// <summary>
        /// Gets if this parameter is locked and cannot be changed.
        /// </summary>
        public override bool Locked => false;

        /// <summary>
        /// Gets the token string for this type.
        /// </summary>
        public override string GetNickname()
        {
            // All template variables share this token string, whatever their name.
            return Resources.TemplatesVariableProperty;
        }

        /// <summary>
        /// Gets the type of value.
        /// </summary>
        public WorkflowTemplatesVariableType ValueType => _valueType;
    }
}
