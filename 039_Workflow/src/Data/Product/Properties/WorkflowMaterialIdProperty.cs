using Quaneren.Core.Serialization;
using Workflow.Properties;

namespace Workflow.Data.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// Specifies the column from a CSV file that contains the material identifier.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true)]
    public class WorkflowMaterialIdProperty : WorkflowMaterialProperty
    {
        #region Element

        /// <summary>
        /// The XML element to store the <see cref="WorkflowMaterialIdProperty.Column"/>.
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
        /// The XML element to store the <see cref="WorkflowMaterialIdProperty.Value"/>.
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
        /// The XML element to store the <see cref="WorkflowMaterialIdProperty.ReadFromOrder"/>.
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

        #endregion

        /// <summary>
        /// Initializes a default instance with an empty column and value.
        /// </summary>
        public WorkflowMaterialIdProperty() : base(Resources.CsvMaterialId, "", "", true)
        {
        }

        /// <summary>
        /// Initializes an instance with a column and value.
        /// </summary>
        /// <param name="value">The value in the selected column of the CSV file to search for.</param>
        /// <param name="column">The column of the CSV file to read from.</param>
        public WorkflowMaterialIdProperty(string value, string column) : base(Resources.CsvMaterialId, value, column, true)
        {
        }

        /// <summary>
        /// Gets indicatings whether the property is locked.
        /// </summary>
        public override bool Locked => true;
    }
}
