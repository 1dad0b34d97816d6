using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;

namespace Quaneren.Presentation.Nesting
{
    /// <summary>
    /// The feature class is a base class for intracacies specific to a particular functional area in the program.
    /// </summary>
    /// <seealso cref="Quaneren.Presentation.Core.Editors.InterfaceWrapper" />
    public abstract class Feature : InterfaceWrapper
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Feature"/> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        protected Feature(IEditor editor) : base(editor)
        {
        }

        #endregion Constructor

        /// <summary>
        /// Restores the editor none state after committed changes completed.
        /// </summary>
        protected void RestoreEditorNoneStateAfterCommittedChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // Ignores completions that arrive when no commit is in progress, so the handler stays
            // attached until one does.
            if (!(CurrentState is CommittingChanges))
            {
                return;
            }

            // Unsubscribes itself so the None state is restored only once per commit.
            ChangesCompleted -= RestoreEditorNoneStateAfterCommittedChangesCompleted;
            CurrentState = new None();
        }
    };
}
