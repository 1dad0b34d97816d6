using Workflow.Data.Product;
using Workflow.Orders.Product.Properties;

namespace Workflow.Orders.Product.Interfaces
{
	/// <summary>
	/// The product order at the top of a property tree: it learns of every validity change and every
	/// removed property below it.
	/// </summary>
	public interface IPropertyTopLevel
	{
		ProductType GetProductType();

		void PropertyValidityChanged();

		void DeleteFromTop(Property property);
	}
}
