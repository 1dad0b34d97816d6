/*
 * Finds which copies on a plotting view lie under a screen point. Test maps the point into canvas
 * space and takes the spatial-grid cell there. It records that cell's size and members in the
 * view's canvas statistics when present, then lazily yields the cell's copies that pass HitTest.
 * HitTest uses bounds for large box-shaped copies and the perimeter geometry, widened by a fixed
 * on-screen tolerance, for the rest.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Presentation.Core.Rendering.Spatial;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Plotting
{
  public class PlottingHitTester
  {
    private readonly IPlottingView _editor;

    /// <summary>
    /// Screen size used both as the threshold for trusting a box's bounds and as the stroke width
    /// of the hit tolerance around perimeters.
    /// </summary>
    private const float MinimumViewSize = 20f;

    public PlottingHitTester(IPlottingView editor)
    {
      _editor = editor ?? throw new ArgumentNullException(nameof(editor));
    }

    private bool HitTest(Vector2 point, Copy copy)
    {
      // A copy without a visual or with a disposed perimeter is never hit.
      if (!_editor.Visuals.TryGetValue(copy, out PlottingVisual value) || value.PerimeterGeometry.IsDisposed)
        return false;
      // On-screen size of the copy's source bounds.
      RectangleF viewRectangle = _editor.Canvas.Viewer.GetViewRectangle(value.Copy.Source.GetBounds().ToRect().ToRectangleF());
      bool result = value.Copy.GetBounds().Contains(point.ToPoint2d());
      // A box at least 20 view units wide and tall is judged by its bounds alone.
      if ((value.Copy.Source.PerimeterType == PerimeterType.Box) && (viewRectangle.Width >= MinimumViewSize) && (viewRectangle.Height >= MinimumViewSize))
        return result;
      // Inside both the bounds and the filled perimeter is a direct hit; otherwise a widened
      // outline is tried.
      if (result && value.PerimeterGeometry.FillContainsPoint(point))
        return true;
      SharpDX.Direct2D1.PathGeometry pathGeometry = new SharpDX.Direct2D1.PathGeometry(ResourceManager.Direct2DFactory);
      
      using (var sink = pathGeometry.Open())
      {
        // Dividing by the scale factor keeps the stroke 20 view units wide at any zoom; for
        // example, a scale factor of 4 gives 5 canvas units.
        float num = MinimumViewSize / _editor.Canvas.Viewer.ScaleFactor;
        value.PerimeterGeometry.Widen(num, sink);

        sink.Close();
      }
      try
      {
        return pathGeometry.FillContainsPoint(point);
      }
      finally
      {
        // The temporary geometry is disposed whether or not FillContainsPoint throws.
        pathGeometry.Dispose();
      }
    }

    #region Statistics
    /// <summary>
    /// Builds a label of the form "id: name", with a placeholder when the source name is blank.
    /// </summary>
    private static SpatialGridCellName MakeSpatialGridCellName(Copy copy)
    {
      string shortIdentifier = SpatialGridCellName.GetShortIdentifier(copy.Source.PersistentId);
      string name = string.IsNullOrWhiteSpace(copy.Source.Name) ? Resources.NoNameInBrackets : copy.Source.Name;
      return new SpatialGridCellName(shortIdentifier + ": " + name);
    }

    #endregion

    #region HitTest An Entire Cell For Its Members
    /// <summary>
    /// As an iterator, nothing here runs, statistics included, until the result is enumerated. No
    /// canvas or no cell yields nothing, and statistics are zeroed when there is no cell.
    /// </summary>
    public IEnumerable<Copy> Test(Point point)
    {
      if (_editor.Canvas == null)
        yield break;
      
      var canvasPoint = _editor.Canvas.Viewer.GetCanvasPoint(point.ToVector2());
      SpatialCell<Copy> spatialCell = _editor.SpatialGrid.GetCell(canvasPoint.ToPoint2d());
      if (_editor.CanvasStatistics != null)
      {
        if (spatialCell != null)
        {
          _editor.CanvasStatistics.SpatialGridCellWidth = spatialCell.Parent.CellWidth;
          _editor.CanvasStatistics.SpatialGridCellHeight = spatialCell.Parent.CellHeight;
          _editor.CanvasStatistics.SpatialGridCellCount = ((List<Copy>)spatialCell).Count;
          _editor.CanvasStatistics.SpatialGridCellNames = ((IEnumerable<Copy>)spatialCell).Select(MakeSpatialGridCellName).ToList().AsReadOnly();
        }
        else
        {
          _editor.CanvasStatistics.SpatialGridCellWidth = 0.0;
          _editor.CanvasStatistics.SpatialGridCellHeight = 0.0;
          _editor.CanvasStatistics.SpatialGridCellCount = 0;
          _editor.CanvasStatistics.SpatialGridCellNames = new List<SpatialGridCellName>().AsReadOnly();
        }
      }
      if (spatialCell == null)
        yield break;
      foreach (Copy copy in spatialCell.Where(p => HitTest(canvasPoint, p)))
      {
        yield return copy;
      }
    }
    #endregion
  }
}
