using Quaneren.Core.Serialization;
using Workflow.Properties;

namespace Workflow.Data.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// Order number column of the order CSV. Like the bin, it is required, locked and read from the
    /// order.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true)]
    public class WorkflowProductOrderId : WorkflowRequiredProductProperty
    {
        #region Element

        /// <summary>
        /// The XML element to store the <see cref="WorkflowProductOrderId.Column"/>.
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
        /// The XML element to store the <see cref="WorkflowProductOrderId.Value"/>.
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
        /// The XML element to store the <see cref="WorkflowProductOrderId.ReadFromOrder"/>.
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
        public WorkflowProductOrderId() : base(Resources.CsvOrderID, "", "")
        {
            // The default instance stores the integer 1 as its value, not the empty string passed
            // to the base constructor.
            _value = 1;
        }

        /// <summary>
        /// Initializes an instance with a column and value.
        /// </summary>
        /// <param name="value">The value in the selected column of the CSV file to search for.</param>
        /// <param name="column">The column of the CSV file to read from.</param>
        public WorkflowProductOrderId(string value, string column) : base(Resources.CsvOrderID, value, column)
        {
        }

        /// <summary>
        /// Gets a new instance of this type with specified properties. This is used for creating instance with value type changed.
        /// </summary>
        /// <param name="value">The value with type to search for.</param>
        /// <param name="column">The column of the CSV file to read from.</param>
        /// <returns></returns>
        public WorkflowProductOrderId With(string value = null, string column = null)
        {
            // A null argument keeps the current setting. For example, With(column: "B") keeps the
            // value text and only swaps the column.
            return new WorkflowProductOrderId(value ?? Value.ToString(), column ?? Column);
        }
    }
}
