/*
 * Finds which patterns lie under a screen point. The point is converted to canvas coordinates and
 * the spatial grid cell holding it is looked up. If the editor has canvas statistics, that cell's
 * size and contents are written there. The patterns in the cell are then filtered lazily through a
 * per-pattern test. That test chooses between a plain bounds check, the perimeter fill, and a
 * widened perimeter for patterns that are small on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Spatial;
using SharpDX;
using SharpDX.Direct2D1;

// ReSharper disable PossibleNullReferenceException

namespace Quaneren.Presentation.Project
{
	public class PatternHitTester
	{
		public PatternHitTester( IEditor editor ) => _editor = editor ?? throw new ArgumentNullException( nameof( editor ) );

		#region Private Fields

		readonly IEditor _editor;
		const float MinimumViewSize = 5;
		const float AreaCutoff = 200;

		#endregion

		#region Private Methods

		/// <summary>
		/// A pattern with no visual in the editor, or whose perimeter geometry is already disposed,
		/// never hits.
		/// </summary>
		bool HitTest( Vector2 point, Pattern pattern )
		{
			if(!_editor.Patterns.TryGetValue( pattern.PersistentId, out var visual ) || visual.PerimeterGeometry.IsDisposed)
				return false;

			var viewRect = _editor.Canvas.Viewer.GetViewRectangle( visual.Pattern.GetBounds().ToRect().ToRectangleF() );
			var isInBounds = visual.Pattern.GetPresentationBounds().Contains( point.ToPoint2d() );

			// Box-perimeter patterns visible at least 5 by 5 on screen hit on their presentation bounds
			// alone, skipping the geometry test.
			if(pattern.PerimeterType == PerimeterType.Box && viewRect.Width >= MinimumViewSize &&
			   viewRect.Height >= MinimumViewSize)
				return isInBounds;

			if(isInBounds && visual.PerimeterGeometry.FillContainsPoint( point ))
				return true;

			// For example, area 50 at scale factor 2 gives 100, which is under 200, so the widened
			// test runs; area 150 at the same scale gives 300, and the miss stands.
			var isWidenedPerimeterNeeded =
				pattern.GetArea() * _editor.Canvas.Viewer.ScaleFactor < AreaCutoff; // tiny, wider geometry wins

			if(!isWidenedPerimeterNeeded)
				return false;

			// The widened outline is tested without the presentation bounds check, so points just
			// outside those bounds can still hit.
			using var wide = new PathGeometry( ResourceManager.Direct2DFactory );

			using(var sink = wide.Open())
			{
				// The width is 5 divided by the scale factor, 2.5 at scale 2, so it narrows in
				// canvas units as the scale factor grows.
				var widthA = MinimumViewSize / _editor.Canvas.Viewer.ScaleFactor;
				visual.PerimeterGeometry.Widen( widthA, sink );
				sink.Close();
			}

			return wide.FillContainsPoint( point );
		}

		static SpatialGridCellName MakeSpatialGridCellName( Pattern pattern )
		{
			var shortPatternId = SpatialGridCellName.GetShortIdentifier( pattern.PersistentId );
			var patternName = string.IsNullOrWhiteSpace( pattern.Name ) ? Resources.NoNameInBrackets : pattern.Name;

			return new SpatialGridCellName( $"{shortPatternId}: {patternName}" );
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// As an iterator, nothing runs until the result is enumerated, not even the statistics
		/// update, and the hit-test timer is stopped only when enumeration reaches the end.
		/// </summary>
		public IEnumerable< Pattern > Test( System.Windows.Point point )
		{
			if(_editor.Canvas == null)
				yield break;

			var canvasPoint = _editor.Canvas.Viewer.GetCanvasPoint( point.ToVector2() );
			// A NaN coordinate from the conversion ends the sequence with no hits.
			if(float.IsNaN( canvasPoint.X ) || float.IsNaN( canvasPoint.Y ))
				yield break;

			var cell = _editor.SpatialGrid.GetCell( canvasPoint.ToPoint2d() );

			// When the point falls outside every cell, the statistics are set to zeros and an
			// empty name list, so no values from an earlier cell remain.
			if(_editor.CanvasStatistics != null)
			{
				if(cell != null)
				{
					_editor.CanvasStatistics.SpatialGridCellWidth = cell.Parent.CellWidth;
					_editor.CanvasStatistics.SpatialGridCellHeight = cell.Parent.CellHeight;
					_editor.CanvasStatistics.SpatialGridCellCount = cell.Count;
					_editor.CanvasStatistics.SpatialGridCellNames =
						cell.Select( MakeSpatialGridCellName ).ToList().AsReadOnly();
				}
				else
				{
					_editor.CanvasStatistics.SpatialGridCellWidth = 0;
					_editor.CanvasStatistics.SpatialGridCellHeight = 0;
					_editor.CanvasStatistics.SpatialGridCellCount = 0;
					_editor.CanvasStatistics.SpatialGridCellNames =
						new List< SpatialGridCellName >().AsReadOnly();
				}
			}

			if(cell == null)
				yield break;

			_editor.CanvasStatistics?.HitTest.Start();

			foreach(var pattern in cell.Where( p => HitTest( canvasPoint, p ) ))
				yield return pattern;

			_editor.CanvasStatistics?.HitTest.Stop();
		}

		#endregion
	}
}
