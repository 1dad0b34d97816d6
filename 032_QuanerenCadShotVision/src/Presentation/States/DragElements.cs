using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging.States;
using System;
using System.Windows;

namespace Quaneren.CadShotVision.Presentation.States
{
	/// <summary>
	/// State handler for dragging <see cref="PatternElement"/>s during the ElementDrag
	/// and the PatternPlace operations.
	/// </summary>
	public sealed class DragElements : Drag
	{
		public BitmapDescription BitmapDescription { get; }

		public DragElements(Point startPoint, BitmapDescription bitmapDescription)
			: base(startPoint)
		{
			// A drag without a bitmap has nothing to move, so null fails at construction.
			BitmapDescription = bitmapDescription ?? throw new ArgumentNullException(nameof(bitmapDescription));
		}
	}
}
