using Quaneren.Common.UI;
using Quaneren.Plotting.UI;
using Quaneren.PatternSmith.ProjectEditing;

namespace Quaneren.PatternSmith.Plotting
{
    /// <summary>
    /// Event data for a cancelled plot job that also carries the project document the job was
    /// plotting.
    /// </summary>
    public class PlotJobCancelCompletedEventArgs : JobCancelEventArgs
    {
        private readonly ProjectDocument _document;
        /// <summary>
        /// Gets a project document corresponding to the plot job.
        /// </summary>
        public ProjectDocument Document
        {
            get 
            { 
                return _document; 
            }
        }
        /// <summary>
        /// Only an alias for the base flag: true when the job reached its completed state before
        /// the cancel took effect.
        /// </summary>
        public bool JobCompletedSuccessfully
        {
            get { return IsJobCompletedStateReached; }
        }
        
        /// <summary>
        /// Creates an instance of the class specifying whether the job was started and completed.
        /// </summary>
        /// <param name="document">A project document corresponding to the plot job.</param>
        /// <param name="didJobStart">Specifies whether the job was started.</param>
        /// <param name="stateReachedJobCompleted">Specifies whether the job completed successfully.</param>
        public PlotJobCancelCompletedEventArgs(ProjectDocument document, bool didJobStart, bool stateReachedJobCompleted)
            : base(didJobStart, stateReachedJobCompleted)
        {
            _document = document;
        }

        /// <summary>
        /// Copies only the started and completed flags from e, so other data on e is not carried
        /// over; e must not be null.
        /// </summary>
        public PlotJobCancelCompletedEventArgs(ProjectDocument document, JobCancelEventArgs e)
            : base(e.DidJobStart, e.IsJobCompletedStateReached)
        {
            _document = document;
        }
    }
}
