/*
 * Presents the rotation constraint of all of a material's patterns as a single property. The base
 * class reports a value only when every pattern agrees and null or false when they do not, and it
 * writes each change to all of them. The combined property never enters the immutable model, and
 * removing it is handed to the owning material.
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
    /// Class for material pattern rotation. Displays all properties that
    /// matched the WorkflowPatternRotation as a single virtual property
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MaterialPatternsRotationProperty : MaterialPatternsBaseProperty<PatternRotationProperty>
    {
        /// <inheritdoc />
        public MaterialPatternsRotationProperty(IProductMaterial parent) : base(parent, Workflow.Properties.Resources.CsvPatternRotation)
        {
        }

        /// <inheritdoc />
        public override bool IncludeInImmutable => false;

        /// <inheritdoc />
        public override WorkflowProperty ToImmutable()
        {
            // This always throws, matching IncludeInImmutable being false, so this combined view
            // cannot be converted to a WorkflowProperty.
            throw new InvalidOperationException("This property should never be included in the immutable model.");
        }

        /// <inheritdoc />
        public override ColumnType ColumnType => ColumnType.PatternRotationalParameterColumn;

        /// <inheritdoc />
        public override string Nickname => Workflow.Properties.Resources.RotationConstraint;

        /// <inheritdoc />
        public override string ImageName => "RotationConstraint";

        /// <inheritdoc />
        protected override void Remove()
        {
            // The material removes the rotation properties from its patterns, since this object
            // only stands in for them.
            MaterialParent.RemoveRotationalPatternProperty();
        }

        /// <inheritdoc />
        public override bool CanRemove => true;
    }
}
