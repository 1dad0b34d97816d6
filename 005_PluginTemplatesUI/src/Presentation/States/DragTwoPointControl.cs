/*
 * Immutable state for dragging a two-point control. It records the press point, the control, its
 * render descriptions, a brush value, start and end points, the visual control ends and the
 * current offset. Each drag step replaces the state through With, which changes only the
 * descriptions and the offset. On commit, the control is rebuilt with that Offset.
 */
namespace Plugin.Templates.UI.Presentation.States
{
	using System;
	using System.Windows;
	using Quaneren.Core.Geometry;
	using Quaneren.Presentation.Core.Editors;
	using Quaneren.Presentation.Core.Rendering.Extensions;
	using Quaneren.Presentation.Core.Rendering.Elements;
	using System.Globalization;
	using SharpDX;
	using Point = System.Windows.Point;
	using global::Templates.Engine.Controls;

	public sealed class DragTwoPointControl : State
	{
		public DragTwoPointControl(Point startPoint, TwoPointControl control, RenderDescriptions descriptions, int brush, Point2d start, Point2d end, double offset, Point2d visualControlStart, Point2d visualControlEnd)
		{
			StartPoint            = startPoint;
			RenderDescriptions    = descriptions ?? throw new ArgumentNullException(nameof(descriptions));
			Control               = control ?? throw new ArgumentNullException(nameof(control));
			Brush                 = brush;
			Start                 = start;
			End                   = end;
			Offset                = offset;
			VisualControlStart    = visualControlStart;
			VisualControlEnd      = visualControlEnd;
		}

		public Point2d VisualControlStart { get; }

		public Point2d VisualControlEnd { get; }

		public double Offset { get; }

		public Point2d Start { get; }

		public Point2d End { get; }

		public int Brush { get; }

		public RenderDescriptions RenderDescriptions { get; }

		public TwoPointControl Control { get; }

		public Point StartPoint { get; }

		/// <summary>
		/// Displacement is measured from the fixed press point, not from the previous step, so it
		/// covers the whole drag: a press at (0, 0) followed by (3, 4) gives (3, 4).
		/// </summary>
		public Vector2 GetDisplacement(Point point) => (point - StartPoint).ToVector2();

		public DragTwoPointControl With(RenderDescriptions descriptions, double offset)
		{
			return new DragTwoPointControl(StartPoint, Control, descriptions, Brush, Start, End, offset, VisualControlStart, VisualControlEnd);
		}
	}
}
