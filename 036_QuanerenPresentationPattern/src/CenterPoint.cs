/*
 * Shows a marker at the center of the bounding box around the current selection, but only when two
 * or more entities are selected, and exposes it as a point that can snap and uses a move cursor.
 * Build must run first, because it creates the single render description; until then Update and
 * Transform return at once. Update decides visibility from the enabled flag, an editor setting and
 * the selection count. It stores the box center in Position and calls Transform, which places the
 * marker at Position plus a view-space displacement converted to canvas units. Setting IsEnabled
 * reruns Update.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern
{
  public class CenterPoint : InterfaceWrapper, IInteractivePoint
  {
    public CenterPoint(IEditor editor) : base(editor)
    {
    }

    /// <summary>
    /// These members return fixed values: no parent visual, property or label, no t value, and zero
    /// priority and index.
    /// </summary>
    public EntityVisualBuilder ParentVisual => null;
    public Enum Property => null;
    public Point2d Position { get; private set; }
    public double PositionTValue => 0;
    public bool HasPositionTValue => false;
    public int Priority => 0;
    public int PointIndex => 0;
    public string PointLabel => null;
    public bool CanSnap => true;
    public Cursor Cursor => Cursors.SizeAll;

    public IEnumerable<RenderDescription> RenderDescriptions
    {
      get
      {
        // Yields the field as it is, which is null until Build has run.
        yield return _renderDescription;
      }
    }

    public IEnumerable<RenderDescription> HoverDetectableRenderDescriptions
    {
      get 
      {
        yield return _renderDescription;
      }
    }

    private RenderDescription _renderDescription;

    private bool _isEnabled = true;

    public bool IsEnabled
    {
      get { return _isEnabled; }
      set
      {
        _isEnabled = value;
        // Visibility is re-evaluated at once, so disabling hides the marker.
        Update();
      }
    }

    public bool IsVisible
    {
      // Reports false before Build has created the description.
      get { return _renderDescription?.IsVisible ?? false; }
      set
      {
        if (_renderDescription != null)
          _renderDescription.IsVisible = value;
      }
    }

    public Vector2 ViewSpaceDisplacement => Vector2.Zero;

    public bool HasRenderDescriptions => _renderDescription != null;

    public void Build()
    {
      // Removes the previous description from the canvas before it is replaced, so repeated builds
      // do not leave old markers behind; a disposed one is skipped.
      if (_renderDescription != null && !_renderDescription.IsDisposed)
        Canvas.RemoveRenderDescription(_renderDescription);

      var pointFillBrush = Brushes.Common[PatternBrush.Transparent];
      var pointPenBrush = Brushes.Common[PatternBrush.GeometryPoint];
      // Twice the geometry point size, rounded down: a size of 4.6 gives 9.
      var pointSize = (float)Math.Floor(GeometryPointSize * 2);
      // Built at the origin; Transform later moves it with a translation matrix.
      _renderDescription = GeometryPointBuilder.BuildCenterGeometryPoint(Editor, Point2d.Zero, pointFillBrush, pointPenBrush, true, pointSize);
      _renderDescription.Flags = RenderDescriptionFlags.None;
      // Starts hidden; only Update makes it visible.
      _renderDescription.IsVisible = false;
      
      _renderDescription.ZOrder = PatternRenderingZOrders.Mark;
    }

    public void Update()
    {
      if (_renderDescription == null)
        return;

      if (!_isEnabled || !EditingSource.SettingsSource.PatternEditorSettings.IsShowingSelectionCenterPoint)
      {
        if (_renderDescription.IsVisible)
          _renderDescription.IsVisible = false;

        return;
      }

      var entities = this.GetSelectedEntities<Entity>().ToList();

      // A selection of zero or one entity hides the marker.
      if (entities.Count < 2)
      {
        if (_renderDescription.IsVisible)
          _renderDescription.IsVisible = false;

        return;
      }

      var bounds = new RectangularBounds(entities);

      var position = bounds.Center;

      Position = position;

      // Zero displacement puts the marker exactly on the new center.
      Transform(Vector2.Zero);

      _renderDescription.IsVisible = true;
    }

    public void Transform(Vector2 displacement)
    {
      if (_renderDescription == null || !_isEnabled)
        return;

      var canvasPosition = Position;

      // With Position (10, 5) and a displacement that converts to (2, 0) on the canvas, the marker
      // is translated to (12, 5).
      var transform = Matrix3x2.Translation(canvasPosition.ToVector2() + Canvas.Viewer.GetCanvasVector(displacement));

      _renderDescription.ElementAs<RectangleElement>(e => e.Transform = transform);
    }

  }
}
