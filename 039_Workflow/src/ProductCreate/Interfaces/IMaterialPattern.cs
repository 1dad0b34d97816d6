using Workflow.ProductCreate.Properties;

namespace Workflow.ProductCreate.Interfaces
{
    /// <summary>
    /// A pattern of a material, as its own properties see it.
    /// </summary>
    public interface IMaterialPattern : IPropertyParent
    {
        void RemoveProperty(Property property);
    }
}
