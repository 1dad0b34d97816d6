/*
 * Dragging state for markers that ignores key gesture changes, does no snapping, and previews a
 * move by translating the dragged bitmap by the raw displacement.
 */
using System.Windows;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;

namespace Quaneren.PrintedGraphics.Editor.States
{
  public class DragMarkers : DraggingElements
  {
    public DragMarkers(Point origin, BitmapDescription bitmapDescription) : base(origin, bitmapDescription)
    {
    }

    /// <summary>
    /// Empty on purpose here: key gesture changes during a marker drag have no effect.
    /// </summary>
    public override void HandleKeyGestureChange(KeyGestureChange changeArgs)
    {
    }

    protected override void Snap(ref Vector2 displacement)
    {
      // no magnetic, because there are guides (no snapping along the rulers)
    }

    protected override void Preview(Vector2 displacement)
    {
      // Pure translation: a displacement of (10, -5) shifts the bitmap 10 units along x and -5
      // along y, with no rotation or scaling.
      BitmapDescription.Transform = Matrix3x2.Translation(displacement);
    }
  }
}
