/*
 * Holds a fixed report for priming the undo stack: the caller sets four texts once, and the report
 * is never locked and never marks the data model as changed.
 */
namespace Quaneren.Presentation.Core.UndoRedo {
    /// <summary>
    /// A report used for the initial priming/setup operation of the undo stack.
    /// </summary>
    public class PrimeReport : OperationReport {
        public PrimeReport(string title, string description, string imageName, string details)
            : base(null, null) {
            Title = title;
            Description = description;
            ImageName = imageName;
            Details = details;
        }

        public override string Title { get; }

        public override string Description { get; }

        public override string ImageName { get; }

        public override string Details { get; }

        /// <summary>
        /// These are constant, so the priming entry never counts as locked or as a change to the
        /// data.
        /// </summary>
        public override bool IsLocked => false;

        public override bool IsDataModelChanged => false;
    }
}
