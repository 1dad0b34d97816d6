/*
 * Holds a template variable that carries an angle. It can be created from a column item or from a
 * stored WorkflowProductTemplatesVariable. Every value written is run through GetAngleValue and
 * stored as invariant-culture text. ToImmutable then tags the variable with the Angle type.
 */
using System.Globalization;
using Workflow.Data.Configuration;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate.Interfaces;
using Workflow.Utilities;

namespace Workflow.ProductCreate.Properties
{
    /// <summary>
    /// User templates variable property for angle variables (an angle value that can be used by templates function calls)
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TemplatesAngleVariableProperty : TemplatesVariableProperty
    {

        /// <summary>
        /// When built from a column item, the column name serves as both name and column, and the
        /// variable starts at "0" with ReadFromOrder set to true.
        /// </summary>
        public TemplatesAngleVariableProperty(ColumnItem columnItem, IPropertyParent parent) : base(parent, columnItem.ColumnName, columnItem.ColumnName, "0", true)
        {
        }

        /// <summary>
        /// Restores a saved variable, keeping its name, column, value text and ReadFromOrder.
        /// </summary>
        public TemplatesAngleVariableProperty(WorkflowProductTemplatesVariable templatesVariable, IPropertyParent parent) :
            base(parent, templatesVariable.Name, templatesVariable.Column, templatesVariable.Value.ToString(), templatesVariable.ReadFromOrder)
        {
        }
        
        public override string Value 
        {
            get => base.Value;
            // Invariant culture keeps '.' as the decimal separator whatever the UI locale is, so
            // the stored text reads the same on any machine.
            set => base.Value = Utilities.Utilities.GetAngleValue(value, 0d).ToString(CultureInfo.InvariantCulture);
        }

        public override WorkflowProperty ToImmutable()
        {
            // The Angle type is recorded alongside the name, value, column and ReadFromOrder.
            return new WorkflowProductTemplatesVariable(Name, Value, WorkflowTemplatesVariableType.Angle, Column, ReadFromOrder);
        }
        public override ColumnType ColumnType => ColumnType.TemplatesAngleVariableColumn;
        public override string Nickname => Workflow.Properties.Resources.TemplatesAngleVariable;
    }
}
