/*
 * Abstract base for material properties: it forwards the name, value, column and read-from-order
 * flag unchanged to WorkflowProperty, and always reports the MaterialProperty resource string as
 * its nickname.
 */
using Quaneren.Core.Serialization;
using System.Reflection;
using Workflow.Properties;

namespace Workflow.Data.Product.Properties
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public abstract class WorkflowMaterialProperty : WorkflowProperty
    {
        protected WorkflowMaterialProperty(string name, string value, string column, bool readFromOrder)
            : base(name, value, column, readFromOrder)
        {
        }

        public override string GetNickname()
        {
            return Resources.MaterialProperty;
        }
    }
}
