/*
 * Provides an update product id and an application icon name, both as strings.
 */
namespace Quaneren.Common.UI.Updates
{
    public interface IRightsManagementWithUpdates
    {
        string UpdateProductId { get; }
        string ApplicationIconName { get; }
    }
}
