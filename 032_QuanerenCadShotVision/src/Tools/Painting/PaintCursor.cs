/*
 * Builds a two-shape WPF outline of the paint brush. One shape is stroked with the resource
 * PaintCursor brush at the given width, and the other is black and two units wider. Both are
 * moved, shown, hidden, added and removed together. Each shape is paired with its own width, so
 * setting Center offsets each by half its own size and the two stay concentric.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.CadShotVision.Presentation;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;

namespace Quaneren.CadShotVision.Tools.Painting
{
	/// <summary>
	/// The paint cursor constructs a number of shapes and anchors them to the canvas/editor.
	/// </summary>
	internal class PaintCursor
	{
		public PaintCursor(Canvas canvas, System.Windows.Point point, BrushType brushType, double strokeWidth, bool isVisible)
        {
	        // Common brushes are loaded from the resource so that we don't add a million UI elements to create and shape a single color paint.
	        var brushes = CadShotBrushes.GetCommonBrushesFromResources(canvas);
	        _visuals.Add(CreateShape(point, brushes[CadShotBrush.PaintCursor], brushType, strokeWidth, isVisible));
			// The black outline is 2 wider. With width 10 the shapes are 10 and 12 across and are
			// offset from the center by 5 and 6.
			_visuals.Add(CreateShape(point, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black), brushType, strokeWidth + 2, isVisible));
		}

		public System.Windows.Point Center
		{
			set
			{
				foreach (var visual in _visuals)
				{
					visual.Item1.RenderTransform = GetCenteredPositionTransform(value, visual.Item2);
				}
			}
		}

		public System.Windows.Visibility Visibility
		{
			set
			{
				foreach (var visual in _visuals)
				{
					visual.Item1.Visibility = value;
				}
			}
		}

		public void AddToCanvas(System.Windows.Controls.Canvas canvas)
		{
			foreach (var visual in _visuals)
			{
				canvas.Children.Add(visual.Item1);
			}
		}

		public void RemoveFromCanvas(System.Windows.Controls.Canvas canvas)
		{
			foreach (var visual in _visuals)
			{
				canvas.Children.Remove(visual.Item1);
			}
		}

		/// <summary>
		/// Each tuple holds a shape and the width used to center it; after construction the list
		/// has two entries.
		/// </summary>
		private readonly List<Tuple<System.Windows.Shapes.Shape, double>> _visuals = new List<Tuple<System.Windows.Shapes.Shape, double>>();

		/// <summary>
		/// Creates the shape tuple. The double value is the strokeWidth by itself.
		/// </summary>
		private static Tuple<System.Windows.Shapes.Shape, double> CreateShape(System.Windows.Point point, System.Windows.Media.Brush brush, BrushType brushType, double strokeWidth, bool isVisible)
		{
			System.Windows.Shapes.Shape shape;
			switch (brushType)
			{
				case BrushType.Circle:
					shape = new System.Windows.Shapes.Ellipse
					{
						Fill = System.Windows.Media.Brushes.Transparent,
						Stroke = brush,
						StrokeThickness = 1,
						Width = strokeWidth,
						Height = strokeWidth,
						RenderTransform = GetCenteredPositionTransform(point, strokeWidth),
						Visibility = isVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden
					};
					break;
				case BrushType.Square:
					shape = new System.Windows.Shapes.Rectangle()
					{
						Fill = System.Windows.Media.Brushes.Transparent,
						Stroke = brush,
						StrokeThickness = 1,
						Width = strokeWidth,
						Height = strokeWidth,
						RenderTransform = GetCenteredPositionTransform(point, strokeWidth),
						Visibility = isVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden
					};
					break;
				default:
					// Any brush type other than Circle or Square throws.
					throw new ArgumentOutOfRangeException();
			}

			// Z-index 1 keeps the outline above siblings that keep the default Z-index 0 in the
			// same panel.
			System.Windows.Controls.Panel.SetZIndex(shape, 1);
			return new Tuple<System.Windows.Shapes.Shape, double>(shape, strokeWidth);
		}

		private static System.Windows.Media.TranslateTransform GetCenteredPositionTransform(System.Windows.Point point, double strokeWidth)
		{
			// Shifts the shape's top-left corner up and left by half its width; for point (100,
			// 50) and width 20 the transform is (90, 40).
			return new System.Windows.Media.TranslateTransform(point.X - strokeWidth * 0.5, point.Y - strokeWidth * 0.5);
		}
	}
}
