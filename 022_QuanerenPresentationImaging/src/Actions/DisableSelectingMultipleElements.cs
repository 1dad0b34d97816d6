using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;
using JetBrains.Annotations;
using Action = Quaneren.Presentation.Imaging.Actions.Action;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// An action that ends additive selection of <see cref="Element"/> objects.
    /// </summary>
    public class DisableSelectingMultipleElements : Action
    {
        /// <summary>
        /// Constructs a new <see cref="DisableSelectingMultipleElements"/>.
        /// </summary>
        /// <param name="editor">The editor that this action will affect.</param>
        public DisableSelectingMultipleElements(IEditor editor) : base(editor)
        {
        }

        /// <inheritdoc/>
        public override string Id => "DisableSelectingMultiple";

        /// <summary>
        /// Executes this action.
        /// </summary>
        [UsedImplicitly]
        public override void Execute(ProfileData data)
        {
            // Only leaves SelectMultipleElements; in any other state this does nothing.
            if (!(Editor.CurrentState is SelectMultipleElements))
            {
                return;
            }
            Editor.CurrentState = new None();
        }
    }
}
