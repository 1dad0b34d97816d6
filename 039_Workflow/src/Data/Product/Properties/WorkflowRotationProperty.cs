/*
 * Abstract base for rotation properties: it passes name, value, column and readFromOrder to
 * WorkflowProperty unchanged and reports a shared resource nickname.
 */
using Workflow.Properties;

namespace Workflow.Data.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    [System.Reflection.Obfuscation(Exclude=true)]
    public abstract class WorkflowRotationProperty : WorkflowProperty
    {
        protected WorkflowRotationProperty(string name, object value, string column, bool readFromOrder) : base(name, value, column, readFromOrder)
        {
        }

        /// <summary>
        /// Sealed, so every derived rotation property stays editable and cannot override Locked
        /// again.
        /// </summary>
        public override sealed bool Locked => false;

        public override string GetNickname()
        {
            return Resources.RotationProperty;
        }
    }
}
