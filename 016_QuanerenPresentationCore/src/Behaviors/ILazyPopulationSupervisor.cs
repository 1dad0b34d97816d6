namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Interface for supervisor object handling the management of the population steps via the dispatcher
    /// </summary>
    public interface ILazyPopulationSupervisor
    {
        /// <summary>
        /// Reset the supervisor to handle a new population run.
        /// </summary>
        void ResetForPopulatingCollection();

        /// <summary>
        /// Requests the management of the allocated task to populate the collection.
        /// </summary>
        void RequestPopulatingCollection();
    }
}
