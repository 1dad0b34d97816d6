using Workflow.Properties;

namespace Workflow.Data.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// Base type for required property as part of the product identifier.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true)]
    public abstract class WorkflowRequiredProductProperty : WorkflowProperty
    {
        /// <summary>
        /// Initializes an instance with name, value and column from the CSV file.
        /// </summary>
        /// <param name="value">The value in the selected column of the CSV file to search for.</param>
        /// <param name="name">The name of the variable.</param>
        /// <param name="column">The column of the CSV file to read from.</param>
        protected WorkflowRequiredProductProperty(string name, string value, string column) : base(name, value, column, true)
        {
        }

        /// <summary>
        /// Gets if this parameter is locked and cannot be changed.
        /// </summary>
        public override bool Locked => true;

        /// <summary>
        /// Gets the token string for this type.
        /// </summary>
        public override string GetNickname()
        {
            // Bin and order number return this shared token, not a token of their own.
            return Resources.RequiredProductProperty;
        }
    }
}
