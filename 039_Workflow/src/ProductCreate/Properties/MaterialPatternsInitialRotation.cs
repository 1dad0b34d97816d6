/*
 * Presents the initial rotation settings of all of a material's patterns as one combined property.
 * The base class reads each setting across the patterns and reports the shared value, or null or
 * false when the patterns differ, and a write is copied to every pattern. This combined view is
 * left out of the immutable model, and removing it is handed to the owning material.
 */
using System;
using GalaSoft.MvvmLight;
using Workflow.Data.Configuration;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate.Interfaces;

namespace Workflow.ProductCreate.Properties
{
    /// <summary>
    /// Class for material initial pattern rotation. Displays all properties that
    /// matched the WorkflowInitialPatternRotation as a single virtual property
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MaterialPatternsInitialRotation : MaterialPatternsBaseProperty<PatternInitialRotation>
    {
        /// <inheritdoc />
        public MaterialPatternsInitialRotation(IProductMaterial parent) : base(parent, Workflow.Properties.Resources.CsvPatternInitialRotation)
        {
        }

        /// <inheritdoc />
        public override bool IncludeInImmutable => false;

        /// <inheritdoc />
        public override WorkflowProperty ToImmutable()
        {
            // Calling this always throws, so only properties whose IncludeInImmutable is true can
            // be turned into a WorkflowProperty.
            throw new InvalidOperationException("This property should never be included in the immutable model.");
        }

        /// <inheritdoc />
        public override ColumnType ColumnType => ColumnType.PatternRotationalParameterColumn;

        /// <inheritdoc />
        public override string Nickname => Workflow.Properties.Resources.InitialCopyRotation;

        /// <inheritdoc />
        public override string ImageName => "RotationalProperty";

        /// <inheritdoc />
        protected override void Remove()
        {
            // Removal goes to the owning material, because the rotation properties shown here
            // belong to its patterns and not to this combined view.
            MaterialParent.RemoveInitialPatternRotationProperty();
        }

        /// <inheritdoc />
        public override bool CanRemove => true;
    }
}
