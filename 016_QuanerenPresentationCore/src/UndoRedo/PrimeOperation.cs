namespace Quaneren.Presentation.Core.UndoRedo {
    /// <summary>
    /// An operation used when <see cref="UndoProvider.Prime"/> is called.  This is what allows
    /// the UI to initially have a reason to show up without anything being performed.
    /// </summary>
    public class PrimeOperation : Operation {
        /// <summary>
        /// No cleanup action is passed, so this entry has nothing to release when the history
        /// discards it.
        /// </summary>
        public PrimeOperation(OperationReport report)
            : base(report, (CleanupAction)null) {
        }
    }
}
