using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Presentation.Imaging.States;
using Quaneren.PrintedGraphics.Editor.Elements;
using System.Linq;
using Quaneren.Presentation.Core.Editors.States;

namespace Quaneren.PrintedGraphics.Editor.Actions
{
    /// <summary>
    /// An <see cref="ElementsAction"/> which removes selected separators.
    /// </summary>
    public sealed class RemoveSeparators : RemoveElements
    {
        /// <summary>
        /// Instantiates a new <see cref="RemoveSeparators"/> object.
        /// </summary>
        /// <param name="editor">The editor to use.</param>
        public RemoveSeparators(IEditor editor) : base(editor)
        {
        }

        /// <inheritdoc />
        public override string Id => nameof(RemoveSeparators);

        /// <inheritdoc />
        public override void Execute(ProfileData data)
        {
            // With no canvas there is nothing to remove from.
            if (Editor.Canvas == null) return;
            // Removal is allowed only when the editor is idle or hovering, never in the middle of
            // a drag or another operation.
            if (!(Editor.CurrentState is None || Editor.CurrentState is Hovering)) return;
            var separators = Editor.Elements.Selected.OfType<Separator>().ToList();
            // Only separators are removed, and any markers in the selection stay. With no
            // separators selected, nothing happens and no undo entry is recorded.
            if (!separators.Any()) return;
            Editor.RemoveElements(separators, PrintShotChanges.RemoveSeparators, true);
        }
    }
}
