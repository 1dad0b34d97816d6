/*
 * Implements IResourceLifetimeManager with a class that declares no members.
 */
namespace Quaneren.Presentation.Core.Utilities.Globalization
{
    public class FictitiousResourceLifetimeManager : IResourceLifetimeManager
    {

    }
}
