using System.Windows;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Interface for source objects that need lazy populating for to be performed in batches rather than all at once.
    /// </summary>
    public interface ILazyPopulationSource
    {
        /// <summary>
        /// Must be assigned before OnInitialPopulating runs, because that method schedules the
        /// remaining batches through this supervisor; reset it with ResetForPopulatingCollection
        /// before a new run.
        /// </summary>
        ILazyPopulationSupervisor PopulationSupervisor { get; set; }

        /// <summary>
        /// Using the supervisor assigned to the implementor, invokes the optimization process
        /// using batch scheduling and performs initial batch before handing over to the dispatcher.
        /// </summary>
        /// <returns>True if the optimization has completed. False if there is more work to be performed</returns>
        bool OnInitialPopulating();

        /// <summary>
        /// Called when the initial optimization run is ended to allow
        /// for UI controls to reset themselves.
        /// </summary>
        void OnInitialPopulatingEnded();

        /// <summary>
        /// The batch dispatcher will call this method on allocated time until the method
        /// returns false.
        /// </summary>
        /// <returns>True if there are more batches to run. False on completion of the batch run.</returns>
        bool PopulateBatch();
    }
}
