using System;
using System.Collections.Generic;

using SharpDX;

using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Nesting.States
{
	/// <summary>
	/// State for dragging copies; a Cancel action is supplied to restore them.
	/// </summary>
	public sealed class DragCopies : CancelableState, IContinuousRenderState, IMouseCapturedState
	{
		public DragCopies(IDictionary<Copy, BitmapDescription> bitmapDescriptions, System.Action cancelAction) : base(cancelAction)
		{
			BitmapDescriptions = bitmapDescriptions ?? throw new ArgumentNullException(nameof(bitmapDescriptions));
			// Every key initially maps to itself; NestedBorderGraphic reads these keys to get the
			// live bounds.
			NestedCopies = new Dictionary<Copy, Copy>();
			// Rebuild the nested copies with the selected copies as copies from the perspective of the nest, and the new ones as NestedCopies.
			foreach (var bitmapDescription in bitmapDescriptions.Keys) {
				NestedCopies[bitmapDescription] = bitmapDescription;
			}
		}

		public IDictionary<Copy, BitmapDescription> BitmapDescriptions { get; }

		public Dictionary<Copy, Copy> NestedCopies { get; }

		/// <summary>
		/// Cursor shown again whenever the mouse is recaptured during the drag.
		/// </summary>
		public object RecaptureCursor => System.Windows.Input.Cursors.SizeAll;
	}
}
