/*
 * State for dragging geometry points constrained to an axis, reached from a DragGeometryPoints
 * state whose points it reuses. It holds guide render descriptions and an optional reference
 * position, and it builds preview entities for a target point from each point's build method.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class DragGeometryPointsAlongAxis : CancelableState, IContinuousRenderState, IMouseCapturedState
	{
		public DragGeometryPointsAlongAxis(DragGeometryPoints previousState, List<RenderDescription> guideRenderDescriptions, System.Action cancelAction) : base(cancelAction)
		{
			PreviousState = previousState ?? throw new ArgumentNullException(nameof(previousState));
			GuideRenderDescriptions = guideRenderDescriptions.AsReadOnly();
		}

		public DragGeometryPoints PreviousState { get; }

		public ReadOnlyCollection<RenderDescription> GuideRenderDescriptions { get; set; }
		/// <summary>
		/// Reads through the previous state on every access, so it always reflects that state's
		/// current collection.
		/// </summary>
		public ReadOnlyCollection<GeometryPoint> GeometryPoints => PreviousState.GeometryPoints;

		/// <summary>
		/// Stays null until a caller sets it.
		/// </summary>
		public Point2d? ReferencePosition { get; set; }


		/// <summary>
		/// Lazily maps each geometry point to the entity its BuildEntityMethod builds from its
		/// MutationSource and the given point. A point with no method yields null, so three points
		/// with one missing method give three items, one of them null.
		/// </summary>
		public IEnumerable<Entity> GetEntities(Point2d point) =>
			GeometryPoints.Select(p => p.BuildEntityMethod?.Invoke(p.MutationSource, point));

		#region IMouseCapturedState

		/// <summary>
		/// While the mouse is captured, the cursor is a cross.
		/// </summary>
		public object RecaptureCursor => Cursors.Cross;

		#endregion
	}
}
