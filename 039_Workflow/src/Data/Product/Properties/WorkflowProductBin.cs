using Quaneren.Core.Serialization;
using Workflow.Properties;

namespace Workflow.Data.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// Bin identifier column of the order CSV. It is required, locked, and always read from the
    /// order through WorkflowRequiredProductProperty.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true)]
    public class WorkflowProductBin : WorkflowRequiredProductProperty
    {
        #region Element

        /// <summary>
        /// The XML element to store the <see cref="WorkflowProductBin.Column"/>.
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
        /// The XML element to store the <see cref="WorkflowProductBin.Value"/>.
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
        /// The XML element to store the <see cref="WorkflowProductBin.ReadFromOrder"/>.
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
        public WorkflowProductBin() : base(Resources.CsvBinId, "", "")
        {
        }

        /// <summary>
        /// Initializes an instance with a column and value.
        /// </summary>
        /// <param name="value">The value in the selected column of the CSV file to search for.</param>
        /// <param name="column">The column of the CSV file to read from.</param>
        public WorkflowProductBin(string value, string column) : base(Resources.CsvBinId, value, column)
        {
            // Sets the stored value to the string passed in, on top of what the base constructor
            // received.
            _value = value;
        }

        /// <summary>
        /// Gets a new instance of this type with specified properties. This is used for creating instance with value type changed.
        /// </summary>
        /// <param name="value">The value with type to search for.</param>
        /// <param name="column">The column of the CSV file to read from.</param>
        /// <returns></returns>
        public WorkflowProductBin With(string value = null, string column = null)
        {
            // A null argument keeps the current setting, so With() alone gives a copy with the
            // same value and column. The current value is passed on as its ToString() text.
            return new WorkflowProductBin(value ?? Value.ToString(), column ?? Column);
        }
    }
}
