/*
 * Pairs a column name with a ColumnType and serializes both through AtomicElement definitions,
 * like ColumnConfiguration does. Two static methods map a property object to its column type, one
 * for the workflow property model and one for the product-create model. Both methods match exact
 * runtime types, so a subclass of a listed type is not recognized and throws.
 */
using System;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate;
using Workflow.ProductCreate.Properties;

namespace Workflow.Data.Configuration
{
    [Obfuscation(Exclude = true)]
    public class ColumnItem
    {
        /// <summary>
        /// nameof ties the element to the private field it fills.
        /// </summary>
        public static readonly AtomicElement<string> ColumnNameElement = new AtomicElement<string>(
            nameof(_columnName),
            "",
            new AtomicVersion<string>(1, ColumnItemXmlConstants.V0001.ColumnName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// The group is stored as a ColumnType enum and read with ReadAsEnum; NotAssigned is given
        /// as the element's default.
        /// </summary>
        public static readonly AtomicElement<ColumnType> ColumnGrouElement = new AtomicElement<ColumnType>(
            nameof(_columnGroup),
            ColumnType.NotAssigned,
            new AtomicVersion<ColumnType>(1, ColumnItemXmlConstants.V0001.ColumnGroup, AtomicReader.ReadAsEnum<ColumnType>, AtomicBuilder.BuildAsIs));




        private readonly string _columnName;
        private readonly ColumnType _columnGroup;

        /// <summary>
        /// Leaves the fields at their defaults: the name is null and the group is the enum's zero
        /// value.
        /// </summary>
        public ColumnItem()
        {
            
        }

        public ColumnItem(string columnName, ColumnType columnType)
        {
            _columnName = columnName;
            _columnGroup = columnType;
        }

        public string ColumnName => _columnName;
        public ColumnType ColumnGroup => _columnGroup;

        /// <summary>
        /// Quantity and order id both map to RequiredProductPropertyColumn, the group that
        /// ColumnConfiguration.GetRequiredColumnList collects; rotation and initial rotation share
        /// PatternRotationalParameterColumn.
        /// </summary>
        public static ColumnType GetColumnTypeFromWorkflowProperty(WorkflowProperty property)
        {
            // A null property throws NullReferenceException here, before any match is tried.
            if (property.GetType() == typeof(WorkflowProductQuantity))
            {
                return ColumnType.RequiredProductPropertyColumn;
            }

            if (property.GetType() == typeof(WorkflowProductOrderId))
            {
                return ColumnType.RequiredProductPropertyColumn;
            }

            if (property.GetType() == typeof(WorkflowProductBin))
            {
                return ColumnType.OptionalProductBinColumn;
            }

            if (property.GetType() == typeof(WorkflowMaterialIdProperty))
            {
                return ColumnType.MaterialIdColumn;
            }

            if (property.GetType() == typeof(WorkflowPatternRotationProperty))
            {
                return ColumnType.PatternRotationalParameterColumn;
            }

            if (property.GetType() == typeof(WorkflowPatternInitialRotation))
            {
                return ColumnType.PatternRotationalParameterColumn;
            }

            if (property.GetType() == typeof(WorkflowTextReplacementProperty))
            {
                return ColumnType.TextReplacementColumn;
            }

            if (property.GetType() == typeof(WorkflowProductTemplatesVariable))
            {
                WorkflowProductTemplatesVariable variableType = property as WorkflowProductTemplatesVariable;
                if (!(property is WorkflowProductTemplatesVariable))
                {
                    throw new ArgumentException("Invalid argument in GetColumnTypeFromWorkflowProperty", nameof(property));
                }

                // ValueType picks the template column kind; for example, a Length variable gives
                // TemplatesLengthVariableColumn. Any other value leaves the switch and reaches the
                // exception below.
                switch (variableType.ValueType)
                {
                    case WorkflowTemplatesVariableType.Angle:
                        return ColumnType.TemplatesAngleVariableColumn;
                    case WorkflowTemplatesVariableType.Length:
                        return ColumnType.TemplatesLengthVariableColumn;
                    case WorkflowTemplatesVariableType.String:
                        return ColumnType.TemplatesStringVariableColumn;
                }
            }

            // Reached for every type not listed above, including subclasses of listed types,
            // because each comparison uses GetType() equality.
            throw new ArgumentException("Invalid argument in GetColumnTypeFromWorkflowProperty", nameof(property));
        }

        /// <summary>
        /// Mirrors the workflow mapping for the product-create model, where each template variable
        /// kind is its own class and not a single class with a ValueType.
        /// </summary>
        public static ColumnType GetColumnTypeFromProductCreateProperty(Property property)
        {
            if (property.GetType() == typeof(ProductQuantityProperty))
            {
                return ColumnType.RequiredProductPropertyColumn;
            }

            if (property.GetType() == typeof(ProductOrderIdProperty))
            {
                return ColumnType.RequiredProductPropertyColumn;
            }

            if (property.GetType() == typeof(ProductBinProperty))
            {
                return ColumnType.OptionalProductBinColumn;
            }

            if (property.GetType() == typeof(MaterialProperty))
            {
                return ColumnType.MaterialIdColumn;
            }

            if (property.GetType() == typeof(PatternRotationProperty))
            {
                return ColumnType.PatternRotationalParameterColumn;
            }

            if (property.GetType() == typeof(PatternInitialRotation))
            {
                return ColumnType.PatternRotationalParameterColumn;
            }

            if (property.GetType() == typeof(TemplatesAngleVariableProperty))
            {
                return ColumnType.TemplatesAngleVariableColumn;
            }

            if (property.GetType() == typeof(TemplatesLengthVariableProperty))
            {
                return ColumnType.TemplatesLengthVariableColumn;
            }

            if (property.GetType() == typeof(TemplatesStringVariableProperty))
            {
                return ColumnType.TemplatesStringVariableColumn;
            }

            if (property.GetType() == typeof(TextReplacementProperty))
            {
                return ColumnType.TextReplacementColumn;
            }

            // Any unlisted type, including a subclass of a listed one, ends here.
            throw new ArgumentException("Invalid argument in GetColumnTypeFromProductCreateProperty", nameof(property));
        }
    }
}
