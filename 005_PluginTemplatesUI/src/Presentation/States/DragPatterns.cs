/*
 * State for dragging patterns that holds the press point and a bitmap description. GetDisplacement
 * returns the vector from the press point; for example, a start of (10, 20) and a current point of
 * (15, 18) give (5, -2).
 */
namespace Plugin.Templates.UI.Presentation.States
{
	using System;
	using System.Windows;
	using Quaneren.Presentation.Core.Editors;
	using Quaneren.Presentation.Core.Rendering.Extensions;
	using Quaneren.Presentation.Core.Rendering.Elements;
	using System.Globalization;
	using SharpDX;
	using Point = System.Windows.Point;

	public sealed class DragPatterns : State
	{
		public DragPatterns(Point startPoint, BitmapDescription bitmapDescription)
		{
			BitmapDescription = bitmapDescription ?? throw new ArgumentNullException(nameof(bitmapDescription));
			StartPoint        = startPoint;
		}

		public Point StartPoint { get; }

		public BitmapDescription BitmapDescription { get; }

		public Vector2 GetDisplacement(Point point) => (point - StartPoint).ToVector2();
	}
}
