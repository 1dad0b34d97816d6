/*
 * Editor state for rotating several copies, each about its own center, while the mouse is
 * captured. It holds one bitmap description and one center per copy. A per-copy rotation map
 * starts at zero for every copy in the descriptions, and GetDisplacement gives the mouse offset
 * from StartPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SharpDX;

using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Nesting.States
{
	public class RotateCopiesAboutCentroid : CancelableState, IContinuousRenderState, IMouseCapturedState
	{
		/// <param name="startPoint">The view's origin, which is the center we rotate about.</param>
		public RotateCopiesAboutCentroid(System.Windows.Point startPoint, IDictionary<Copy, BitmapDescription> descriptions,
			IDictionary<Copy, Vector2> centers, System.Action cancelAction) : base(cancelAction)
		{
			StartPoint = startPoint;
			Descriptions = descriptions ?? throw new ArgumentNullException(nameof(descriptions));
			Centers = centers ?? throw new ArgumentNullException(nameof(centers));

			// Keys come from descriptions, not centers, so a copy missing from centers still gets
			// a rotation entry.
			Rotations = descriptions.ToDictionary(i => i.Key, i => 0f);
		}

		public System.Windows.Point StartPoint { get; }

		public IDictionary<Copy, BitmapDescription> Descriptions { get; }

		public IDictionary<Copy, Vector2> Centers { get; }

		public Dictionary<Copy, float> Rotations { get; }

		public Vector2 GetDisplacement(System.Windows.Point point)
		{
			return (point - StartPoint).ToVector2();
		}

		public object RecaptureCursor => CursorsPlus.Rotate.Cursor;
	}
}
