/*
 * Maps stored workflow property objects to property wrappers, each bound to its parent pattern,
 * material or product, and looks up material templates in the material library cached in the
 * application container. Each mapping method picks the wrapper from the property's runtime type
 * and throws ArgumentOutOfRangeException for any type it does not handle.
 */
using System;
using Quaneren.Core.Nesting.Materials;
using Workflow.Composition;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate.Interfaces;
using Workflow.ProductCreate.Properties;
using Unity;

namespace Workflow.Utilities
{
    public static class PropertyUtilities
    {
        /// <summary>
        /// Extension method for pattern-level properties: rotation, initial rotation and text
        /// replacement.
        /// </summary>
        public static Property GetPatternProperty(this WorkflowProperty property, IMaterialPattern parent)
        {
            switch (property)
            {
                case WorkflowPatternRotationProperty p:
                    return new PatternRotationProperty(p, parent);
                case WorkflowPatternInitialRotation p:
                    return new PatternInitialRotation(p, parent);
                case WorkflowTextReplacementProperty p:
                    return new TextReplacementProperty(p, parent);
            }
            throw new ArgumentOutOfRangeException(nameof(property));
        }

        public static Property GetMaterialProperty(WorkflowProperty property, IProductMaterial parent)
        {
            switch (property)
            {
                case WorkflowMaterialIdProperty p:
                    return new MaterialProperty(p, parent);
            }
            throw new ArgumentOutOfRangeException(nameof(property));
        }

        public static Property GetProductProperty(WorkflowProperty property, IProduct parent)
        {
            switch (property)
            {
                case WorkflowProductQuantity p:
                    return new ProductQuantityProperty(p, parent);
                case WorkflowProductOrderId p:
                    return new ProductOrderIdProperty(p, parent);
                case WorkflowProductBin p:
                    return new ProductBinProperty(p, parent);
                case WorkflowProductTemplatesVariable p:
                    // Template variables pick their wrapper from ValueType, so length, angle and
                    // string variables of the same class get different wrappers; an unknown value
                    // type throws without a parameter name.
                    switch (p.ValueType)
                    {
                        case WorkflowTemplatesVariableType.Length:
                            return new TemplatesLengthVariableProperty(p, parent);
                        case WorkflowTemplatesVariableType.Angle:
                            return new TemplatesAngleVariableProperty(p, parent);
                        case WorkflowTemplatesVariableType.String:
                            return new TemplatesStringVariableProperty(p, parent);
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
            }
            throw new ArgumentOutOfRangeException(nameof(property));
        }

        /// <summary>
        /// Tries to get a material template from a material id. If none can be found null is returned.
        /// </summary>
        public static MaterialTemplate GetMaterialTemplate(string materialId)
        {
            if (string.IsNullOrWhiteSpace(materialId))
                return null;

            var actualId = materialId;

            // A single leading "#" is stripped before lookup, so "#ABC" and "ABC" find the same
            // template.
            if (actualId.StartsWith("#"))
                actualId = actualId.Substring(1);

            // Returns null instead of failing when the container has no material library root
            // group cache registered.
            if (!ApplicationContainer.Default.CanResolveMaterialLibraryRootGroupCache())
                return null;

            var rootGroup = ApplicationContainer.Default.Resolve<Quaneren.Core.Nesting.MaterialLibrary.MaterialGroup>(ApplicationContainer.MaterialLibraryRootGroupCacheName);

            // A null root group also yields null; otherwise the result is whatever GetMaterial
            // returns for the trimmed id.
            return rootGroup?.GetMaterial(actualId);
        }

        /// <summary>
        /// Returns if a given material id refers to a material template in the current material library.
        /// </summary>
        public static bool IsMaterialTemplate(string materialId)
        {
            // True only when GetMaterialTemplate finds a template, so blank ids or a missing
            // library cache give false.
            return GetMaterialTemplate(materialId) != null;
        }
    }
}
