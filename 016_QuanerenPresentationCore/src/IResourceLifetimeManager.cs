namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Marks the owner of rendering resources (an editor); visuals keep it to tell whose resources
    /// they hold, compared by identity.
    /// </summary>
    public interface IResourceLifetimeManager
    {
    }
}
