namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Carries a settable, untyped flag state object for collection-change handling.
    /// </summary>
    public interface ICollectionChangedFlaggable
    {
        object FlagState { get; set; }
    }
}
