/*
 * Base for properties owned by one material pattern. It seeds the shared Property state from a
 * WorkflowProperty's name, column, value text and ReadFromOrder, and it removes itself through its
 * pattern.
 */
using GalaSoft.MvvmLight;
using Workflow.Data.Product.Properties;
using Workflow.ProductCreate.Interfaces;

namespace Workflow.ProductCreate.Properties
{
    /// <summary>
    /// Base class for all pattern properties.
    /// </summary>
    public abstract class PatternProperty : Property
    {
        /// <summary>
        /// Typed pattern reference kept so that Remove can call RemoveProperty.
        /// </summary>
        private readonly IMaterialPattern _parent;

        /// <inheritdoc />
        protected PatternProperty(WorkflowProperty property, IMaterialPattern parent) : base(parent, property.Name, property.Column, property.Value.ToString(), property.ReadFromOrder)
        {
            _parent = parent;
        }

        /// <inheritdoc />
        protected override void Remove()
        {
            _parent.RemoveProperty(this);
        }

        /// <inheritdoc />
        public override bool CanRemove => true;
    }
}
