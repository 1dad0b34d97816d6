/*
 * Finds the copies of the current nest that lie under a view-space point. Test converts the point
 * to canvas coordinates, takes the spatial grid cell there, records that cell in the editor's
 * statistics, and lazily yields the cell's copies that pass HitTest. HitTest uses a bounding-box
 * check, an exact perimeter check, or, for copies that are small on screen, a widened perimeter so
 * they can still be picked near their outline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using Quaneren.Presentation.Core.Rendering.Spatial;

namespace Quaneren.Presentation.Nesting
{
	public class CopyHitTester
	{
		#region Readonly/Constant Fields

		private readonly IEditor _editor;

		private const float MinimumViewSize = 5f;
		private const float AreaCutoff = 200;

		#endregion Readonly/Constant Fields

		public CopyHitTester(IEditor editor)
		{
			_editor = editor ?? throw new ArgumentNullException("editor");
		}

		/// <summary>
		/// Returns false when the copy has no visual in CurrentCopies or its perimeter geometry is
		/// disposed. copyBounds measures the source bounds in view units, while inside tests the
		/// point against the copy's own bounds in canvas units.
		/// </summary>
		private bool HitTest(Vector2 point, Copy copy)
		{
			CopyVisual copyVisual;

			if (_editor.CurrentCopies.TryGetValue(copy, out copyVisual) == false || copyVisual.PerimeterGeometry.IsDisposed)
			{
				return false;
			}

			var copyBounds = _editor.Canvas.Viewer.GetViewRectangle(copyVisual.Copy.Source.GetBounds().ToRect().ToRectangleF());
			var inside = copyVisual.Copy.GetBounds().Contains(point.ToPoint2d());

			// Box-perimeter copies, whose outline is their bounding box, that are at least 5 view
			// units in each direction use a bounding-box test, which avoids a geometry query.
			if (copyVisual.Copy.Source.PerimeterType == PerimeterType.Box && copyBounds.Width >= MinimumViewSize && copyBounds.Height >= MinimumViewSize)
			{
				return inside;
			}

			// A point inside both the bounds and the filled perimeter is a hit at once; otherwise
			// only small copies get the widened test below.
			if (inside && copyVisual.PerimeterGeometry.FillContainsPoint(point))
			{
				return true;
			}

			bool result;
			// The widened test runs only when area times ScaleFactor is under 200: area 50 at
			// scale 2 gives 100 and qualifies, while at scale 5 it gives 250 and returns false.
			if ((copy.GetArea() * _editor.Canvas.Viewer.ScaleFactor) < AreaCutoff)
			{
				var path = new PathGeometry(ResourceManager.Direct2DFactory);

				using (var sink = path.Open())
				{
					// Converts 5 view units to canvas units, for example 2.5 at scale 2, so the
					// widened band keeps the same on-screen width at any zoom.
					var widenAmount = MinimumViewSize / _editor.Canvas.Viewer.ScaleFactor;
					copyVisual.PerimeterGeometry.Widen(widenAmount, sink);
					sink.Close();
				}

				try
				{
					result = path.FillContainsPoint(point);
				}

				finally
				{
					path.Dispose();
				}
			}
			else
			{
				return false;
			}

			return result;
		}

		private static SpatialGridCellName MakeSpatialGridCellName(Copy copy)
		{
			var id = SpatialGridCellName.GetShortIdentifier(copy.Source.PersistentId);
			var name = string.IsNullOrWhiteSpace(copy.Source.Name) ? Resources.NoNameInBrackets : copy.Source.Name;
			return new SpatialGridCellName($"{id}: {name}");
		}

		public IEnumerable<Copy> Test(System.Windows.Point point)
		{
			// Yields nothing without a canvas, a current nest, or a spatial grid for that nest.
			if (_editor.Canvas == null || _editor.CurrentNest == null)
				yield break;
			if (_editor.SpatialGrids.ContainsKey(_editor.CurrentNest) == false)
				yield break;

			var canvasPoint = _editor.Canvas.Viewer.GetCanvasPoint(point.ToVector2());
			var cell = _editor.SpatialGrids[_editor.CurrentNest].GetCell(canvasPoint.ToPoint2d());

			// When no cell is found, the statistics are zeroed and given an empty name list so
			// values from an earlier cell are not shown.
			if (_editor.CanvasStatistics != null)
			{
				if (cell != null)
				{
					_editor.CanvasStatistics.SpatialGridCellWidth = cell.Parent.CellWidth;
					_editor.CanvasStatistics.SpatialGridCellHeight = cell.Parent.CellHeight;
					_editor.CanvasStatistics.SpatialGridCellCount = cell.Count;
					_editor.CanvasStatistics.SpatialGridCellNames = cell.Select(MakeSpatialGridCellName).ToList().AsReadOnly();
				}
				else
				{
					_editor.CanvasStatistics.SpatialGridCellWidth = 0;
					_editor.CanvasStatistics.SpatialGridCellHeight = 0;
					_editor.CanvasStatistics.SpatialGridCellCount = 0;
					_editor.CanvasStatistics.SpatialGridCellNames = new List<SpatialGridCellName>().AsReadOnly();
				}
			}

			if (cell == null)
				yield break;

			// Because Test is an iterator, this timer starts only when enumeration begins, and
			// Stop is reached only after the caller consumes the whole sequence.
			_editor.CanvasStatistics?.HitTest.Start();

			foreach (var item in cell.Where(c => HitTest(canvasPoint, c)))
				yield return item;

			_editor.CanvasStatistics?.HitTest.Stop();
		}
	}
}
