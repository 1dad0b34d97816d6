/*
 * Holds the material id of one material in an order line. The item name shown is the material name
 * passed in, a value is valid only when PropertyUtilities recognizes it as a material template,
 * and ToImmutable writes the chosen value back with its column.
 */
using System.Reflection;
using Quaneren.Presentation.Core.MarkupExtensions;
using Workflow.Data.Product.Properties;
using Workflow.Orders.Product.Interfaces;
using Workflow.Utilities;

namespace Workflow.Orders.Product.Properties
{
    /// <summary>
    /// The material id of a material in an order; valid when the material library knows it.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class MaterialProperty : Property
    {
        private readonly string _materialName;

        public MaterialProperty(IPropertyTopLevel topLevel, IPropertyParent parent, WorkflowMaterialIdProperty property, string materialName)
            : base(topLevel, parent, property)
        {
            _materialName = materialName;
        }

        public override string Nickname => global::Workflow.Properties.Resources.MaterialId;

        public override object NicknameImageSource => BindImageExtension.Get("MaterialID", 16, 16, this);

        public override string PropertyItemName => _materialName;

        public override string ValueCriteria => global::Workflow.Properties.Resources.ValueCriteriaMaterialId;

        public override bool IsValid(string value) => PropertyUtilities.IsMaterialTemplate(value);

        /// <summary>
        /// Only the value and column are carried into the new property.
        /// </summary>
        public override WorkflowProperty ToImmutable() => new WorkflowMaterialIdProperty(Value, Column);
    }
}
