/*
 * A drag action that moves the selected elements' render descriptions over the image as one
 * transformed bitmap. Each Execute first tries to begin a drag and then tries to continue one. So
 * the event that starts the DragElements state can also apply the first displacement.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.CadShotVision.Presentation.Perimeter.Notches;
using Quaneren.CadShotVision.Presentation.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Presentation.Imaging.States;
using Drag = Quaneren.Presentation.Imaging.Actions.Drag;

namespace Quaneren.CadShotVision.Presentation.Actions
{
  public sealed class DragElements : Drag
  {
    public DragElements(ICadShotEditor editor)
      : base(editor) {}

    public override string Id
    {
      get { return "Drag"; }
    }

    private void TryBeginDragging()
    {
      Guid notchId;
      // When a notch can be dragged, this action steps aside so that DragNotches alone handles the
      // gesture.
      if (!CanBeginDragging() || 
          NotchUtilities.CanDragNotches(Editor, out notchId))
      {
        return;
      }
      var descriptions = Editor.Elements.Selected
        .SelectMany(p => Editor.Elements[p].RenderDescriptions)
        .ToList();
      
      // The selected descriptions are transformed together. The callback then enters the drag
      // state, anchored at the click point, and shows the move cursor.
      Editor.Canvas.TransformDescriptions(descriptions, 3, 3, false, d =>
      {
        Editor.CurrentState = new States.DragElements(Editor.InputEventManager.ClickPoint, d);
        Editor.View.Cursor = Cursors.SizeAll;
      });
    }

    private void TryDraggingElements()
    {
      var state = Editor.CurrentState as States.DragElements;
      if (state == null)
      {
        return;
      }
      
      var cp = Editor.Canvas.GetCanvasPoint(Editor.InputEventManager.TrackedPoint).ToPoint();
      
      // When the pointer leaves the transformed image bounds, a drag-and-drop operation takes over
      // instead of moving further.
      if (!Editor.GetTransformedImageBounds().Contains(cp))
      {
        DoDragDrop();
        return;
      }

      // Only the bitmap's transform is translated by the displacement from the click point; the
      // elements are not changed here.
      state.BitmapDescription.Transform = SharpDX.Matrix3x2.Translation(
        state.GetDisplacement(Editor.InputEventManager.TrackedPoint));
      
      Editor.Canvas.Render();
    }

    public override void Execute(ProfileData data)
    {
      TryBeginDragging();
      TryDraggingElements();
    }
  }
}
