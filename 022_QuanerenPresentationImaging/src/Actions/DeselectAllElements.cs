using System.Windows.Input;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;
using JetBrains.Annotations;
using Action = Quaneren.Presentation.Imaging.Actions.Action;
using Resources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// An action that deselects all <see cref="Element"/> objects that are in the <see cref="IEditor.Elements"/>.<see cref="IElementCollection.Selected"/> collection.
    /// </summary>
    public class DeselectAllElements : Action
    {
        /// <summary>
        /// Constructs a new <see cref="DeselectAllElements"/>.
        /// </summary>
        /// <param name="editor">The editor that this action will affect.</param>
        public DeselectAllElements(IEditor editor) : base(editor)
        {
        }

        /// <inheritdoc/>
        public override string Id => "DeselectAll";

        /// <summary>
        /// Executes this action.
        /// </summary>
        [UsedImplicitly]
        public override void Execute(ProfileData data)
        {
            if (Editor.Canvas == null)
            {
                return;
            }
            var args = data.EventArgs as KeyEventArgs;
            // Does nothing if an earlier handler already handled the key, or if the editor is in
            // any state other than Hovering or None.
            if (args != null && args.Handled || !(Editor.CurrentState is Hovering || Editor.CurrentState is None))
            {
                return;
            }
            if (Editor.Elements.Selected.Count == 0)
            {
                return;
            }
            Editor.Status = Resources.Ready;
            // Toggling the current selection deselects all of it, because every element in
            // Selected is currently selected.
            Editor.ToggleElementSelectionState(Editor.Elements.Selected, Editor.GetOperationReport(Quaneren.Presentation.Imaging.Actions.Reports.OperationReportType.DeselectAll, Quaneren.Presentation.Imaging.ElementChanges.ChangeSelection, Editor.Elements.Selected));
        }
    }
}
