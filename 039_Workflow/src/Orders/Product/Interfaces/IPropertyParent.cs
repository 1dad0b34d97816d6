using Workflow.Orders.Product.Properties;

namespace Workflow.Orders.Product.Interfaces
{
	/// <summary>
	/// Owner of order properties: the product order, a material, a project file or a pattern.
	/// </summary>
	public interface IPropertyParent
	{
		void PropertyValidityChanged();

		void DeleteProperty(Property property);
	}
}
