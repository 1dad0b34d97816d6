namespace Quaneren.Presentation.Core.Rendering {
    /// <summary>
    /// Owner of a <see cref="FictitiousVisual"/>: it owns no editor, so no real visual shares it.
    /// </summary>
    public class FictitiousResourceLifetimeManager : IResourceLifetimeManager {
    }
}
