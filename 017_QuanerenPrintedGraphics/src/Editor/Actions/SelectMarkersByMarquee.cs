/*
 * Finishes a marquee selection of markers: once the marquee is released it selects marker elements
 * inside the rectangle, then leaves the marquee state. Holding Shift decides both how the
 * selection is applied and which state follows.
 */
using System.Windows;
using System.Windows.Input;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Presentation.Imaging.States;
using State = Quaneren.Presentation.Core.Editors.State;

namespace Quaneren.PrintedGraphics.Editor.Actions
{
  public class SelectMarkersByMarquee : SelectElementsByMarquee
  {
    public SelectMarkersByMarquee(IEditor editor) : base(editor)
    {
    }

    public override void Execute(ProfileData data)
    {
      if (!(Editor.CurrentState is MarqueeSelecting))
        return;

      // While the undo/redo manager reports an execution source for this editor, no selection is
      // made now; the action subscribes to ExecutionSourcesChanged and returns.
      if (Editor.UndoRedoManager.HasExecutionSource(Editor))
      {
        Editor.UndoRedoManager.ExecutionSourcesChanged += UndoRedoManager_ExecutionSourcesChanged;
        return;
      }

      // The rectangle spans from the press point to the release point, and the marquee is hidden
      // in the same call.
      Rect selectionRect = Editor.SelectionMarquee.SelectAndHide(Editor.InputEventManager.ClickPoint, Editor.InputEventManager.ReleasePoint);
      bool visualsAreSelectable = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

      // Only elements of type MarkerElement are passed as the selectable type.
      Editor.SelectElements(selectionRect, visualsAreSelectable, typeof(MarkerElement));
      // With Shift held the editor enters SelectMultipleElements; without it, it returns to None.
      Editor.CurrentState = visualsAreSelectable ? (State)new Quaneren.Presentation.Imaging.States.SelectMultipleElements() : (State)new None();
      // Mouse capture is released last, after the state has changed.
      Editor.View.ReleaseMouseCapture();
    }
  }
}
