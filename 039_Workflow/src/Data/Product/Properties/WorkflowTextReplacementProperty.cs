using Quaneren.Core.Serialization;
using Workflow.Properties;

namespace Workflow.Data.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// Specifies a column from a CSV file that contains unique text to be inserted into the patterns by its index and type.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true)]
    public class WorkflowTextReplacementProperty : WorkflowProperty
    {
        #region Element

        /// <summary>
        /// The XML element to store the <see cref="WorkflowTextReplacementProperty.Column"/>.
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
        /// The XML element to store the <see cref="WorkflowTextReplacementProperty.Value"/>.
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
        /// The XML element to store the <see cref="WorkflowTextReplacementProperty.ReadFromOrder"/>.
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
        /// The XML element to store the <see cref="WorkflowTextReplacementProperty.CustomReplacementTag"/>.
        /// </summary>
        public static readonly AtomicElement<string> CustomReplacementTagElement = new AtomicElement<string>(
            fieldName: "_customReplacementTag",
            defaultValue: "",
            versions: new AtomicVersion<string>[]
            {
                new AtomicVersion<string>(
                    version: 1,
                    name: WorkflowTextReplacementPropertyXmlConstants.V0001.CustomReplacementTag,
                    valueConverter: AtomicReader.ReadAsString,
                    objectConverter: AtomicBuilder.BuildAsIs)
            });

        #endregion

        /// <summary>
        /// The user override custom tag to be replaced in patterns.
        /// </summary>
        private readonly string _customReplacementTag;

        /// <summary>
        /// Initializes a default instance with an empty column and value.
        /// </summary>
        public WorkflowTextReplacementProperty() : base(Resources.CsvTextReplacement, "", "", false)
        {
            // Starts with no custom tag, so the property holds an empty string rather than null
            // after default construction.
            _customReplacementTag = "";
        }

        /// <summary>
        /// Initializes an instance with a column and value.
        /// </summary>
        /// <param name="column">The column of the CSV file to read from.</param>
        /// <param name="value">The although not used but unique and preferably descriptive value to be inserted into the patterns by its type. For example, product number.</param>
        /// <param name="readFromOrder">Indicates if this property is to be saved and load from LOT order job data file.</param>
        /// <param name="customReplacementTag">The user override custom tag to be replaced in patterns.</param>
        public WorkflowTextReplacementProperty(string column, string value, bool readFromOrder, string customReplacementTag) : base(Resources.CsvTextReplacement, value, column, readFromOrder)
        {
            // The tag is stored as given, so a null argument leaves CustomReplacementTag null.
            _customReplacementTag = customReplacementTag;
        }

        /// <summary>
        /// Gets indicatings whether the property is locked.
        /// </summary>
        public override bool Locked => false;

        /// <summary>
        /// Gets the token string for this type.
        /// </summary>
        /// <returns></returns>
        public override string GetNickname()
        {
            // Text replacement properties share one token string, whatever their column or tag.
            return Resources.TextReplacementProperty;
        }

        /// <summary>
        /// Gets the user override custom tag to be replaced in patterns.
        /// </summary>
        public string CustomReplacementTag => _customReplacementTag;
    }
}
