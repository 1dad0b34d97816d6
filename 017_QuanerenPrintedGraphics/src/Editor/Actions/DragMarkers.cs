/*
 * Drives dragging of the selected markers: each Execute first tries to start a drag, then tries to
 * move one that is already running. Starting needs every selected element to be a marker; it
 * stores the margin bounds, renders the selected markers into a bitmap, and only in the render
 * callback switches to the marker dragging state and the size-all cursor. Moving runs only while
 * that state is current, and uses the stored margin bounds to choose between handing off to
 * DoDragDrop and translating the bitmap.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Editor.States;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging.Actions;

namespace Quaneren.PrintedGraphics.Editor.Actions
{
  public sealed class DragMarkers : Drag
  {
    private readonly IPrintedGraphicsEditor _printedGraphicsEditor;
    /// <summary>
    /// Margin rectangle captured when a drag starts and read on every move; when margins are off it
    /// is a default rectangle, and the move check does not consult it.
    /// </summary>
    private RectangularBounds _marginBounds;

    public DragMarkers(IPrintedGraphicsEditor editor) : base(editor)
    {
      _printedGraphicsEditor = editor;
    }
    
    public override string Id => "DragMarkers";

    public override IEnumerable<Profile> GetProfiles()
    {
      // Reuses the input profiles of the standard Drag action, re-keyed to this action's Id.
      return StandardActionInputs.GetProfilesWithNewId("Drag", Id);
    }

    private void TryBeginDragging()
    {
      if (!CanBeginDragging())
        return;

      List<MarkerElement> selectedElements = Editor.Elements.Selected.OfType<MarkerElement>().ToList();
      // A mixed selection blocks the drag: with three selected elements of which two are markers,
      // the counts 2 and 3 differ and nothing starts.
      if (selectedElements.Count != Editor.Elements.Selected.Count)
        return;

      _marginBounds = _printedGraphicsEditor.Helper.Settings.IncludeMargin
                        ? new RectangularBounds(_printedGraphicsEditor.Helper.Settings.MarginStartPoint.ToPoint(), _printedGraphicsEditor.Helper.Settings.MarginEndPoint.ToPoint())
                        : new RectangularBounds();

      List<RenderDescription> descriptions = selectedElements.SelectMany(p => Editor.Elements[p].RenderDescriptions).ToList();

      // The dragging state is set inside the callback, with the click point and the rendered
      // bitmap description, so moves are ignored until the bitmap exists.
      Editor.Canvas.BeginBitmapRendering(GenerateBitmapOption.BackgroundAndForeground, descriptions, BitmapGridConfiguration.Foreground3,
                                         d =>
                                         {
                                           Editor.CurrentState = new States.DragMarkers(Editor.InputEventManager.ClickPoint, d);
                                           Editor.View.Cursor = Cursors.SizeAll;
                                         });
    }
    
    private void TryDraggingElements()
    {
      States.DragMarkers state = Editor.CurrentState as States.DragMarkers;
      
      if (state == null)
        return;

      Point canvasPoint = Editor.Canvas.GetCanvasPoint(Editor.InputEventManager.TrackedPoint);
      
      // Since && binds tighter than ||, this reads as (margins on and point outside the margin) or
      // (point outside the canvas); either case hands off to DoDragDrop.
      if (_printedGraphicsEditor.Helper.Settings.IncludeMargin && !_marginBounds.Contains(canvasPoint.ToPoint()) || !Editor.Canvas.Bounds.Contains(canvasPoint.ToVector2()))
        DoDragDrop();
      else
      {
        // Otherwise the bitmap moves by the displacement the state computes from the tracked
        // pointer point, and the canvas redraws.
        state.BitmapDescription.Transform = SharpDX.Matrix3x2.Translation(state.GetDisplacement(Editor.InputEventManager.TrackedPoint));
        Editor.Canvas.Render();
      }
    }

    public override void Execute(ProfileData data)
    {
      TryBeginDragging();
      TryDraggingElements();
    }
  }
}
