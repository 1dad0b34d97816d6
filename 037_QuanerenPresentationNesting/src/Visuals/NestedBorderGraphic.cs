using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Nesting.Actions;
using Quaneren.Presentation.Nesting.States;
using DragCopies = Quaneren.Presentation.Nesting.States.DragCopies;
using RotateCopiesAboutCenter = Quaneren.Presentation.Nesting.States.RotateCopiesAboutCenter;
using RotateCopiesAboutCentroid = Quaneren.Presentation.Nesting.States.RotateCopiesAboutCentroid;

using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Nesting.Visuals
{
	/// <summary>
	/// Draws up to two dotted lines, one vertical and one horizontal, at the maximum X and Y of the
	/// current nest's copies, and shifts them live while copies are dragged or rotated.
	/// </summary>
	public class NestedBorderGraphic : InterfaceWrapper, IDisposable
	{
		/// <summary>
		/// Bounds of all copies captured when a drag or rotate state begins; live displacements are
		/// measured against its Max.
		/// </summary>
		private RectangularBounds _originalBounds;

		public NestedBorderGraphic(IEditor editor) : base(editor)
		{
			CurrentStateChanged += Editor_CurrentStateChanged;
		}

		public void Cleanup()
		{
			// Removes the lines from the canvas before unsubscribing, so no visuals stay behind
			// once this object stops following state changes.
			Dispose();
			CurrentStateChanged -= Editor_CurrentStateChanged;
		}

		public void Dispose()
		{
			// The cached elements are cleared first so that a later Transform call becomes a no-op
			// instead of moving detached geometry.
			_verticalGeometryElement = null;
			_horizontalGeometryElement = null;
			// Either description may be null when only one line was requested, so nulls are
			// filtered out before removal.
			if (RenderDescriptions.Any(d => d != null)) {
				Canvas.RemoveRenderDescriptions(RenderDescriptions.Where(d => d != null), true);
			}
			VerticalRenderDescription = null;
			HorizontalRenderDescription = null;
		}

		public RenderDescription VerticalRenderDescription { get; private set; }

		public RenderDescription HorizontalRenderDescription { get; private set; }

		/// <summary>
		/// Always yields two entries, either of which may be null.
		/// </summary>
		public IEnumerable<RenderDescription> RenderDescriptions  {
			get {
				yield return VerticalRenderDescription;
				yield return HorizontalRenderDescription;
			}
		}

		/// <summary>
		/// Given a nest, returns the start and end points of the horizontal and/or vertical lines,
		/// depending on whether that line has been requested.
		/// </summary>
		/// <param name="nest">Nest to be used to locate nest-border and as a bounds extent.</param>
		/// <param name="a">The start point, possibly equal to the end point if no line is indicated.</param>
		/// <param name="b">The end point, possibly equal to the start point if no line is indicated.</param>
		private void GetLinePoints(Nest nest, NestedBorderLines buildOption, NestLineBoundsOption boundsOption, out Vector2 a, out Vector2 b)
		{
			// The copy bounds' Max gives the line position: X for the vertical line, Y for the
			// horizontal one.
			var copyBounds = nest.Copies.GetBounds();
			// Needed for "ExtendToMaterial" option.
			var nestBounds = GetNestBounds(nest);
			a = Vector2.Zero;
			b = Vector2.Zero;

			// Build vertical and/or horizontal lines.
			switch (boundsOption) {
			// Lines start at the origin and end at the far corner of the copies, for example
			// copies reaching (120, 80) give a vertical line from (120, 0) to (120, 80).
			case NestLineBoundsOption.ExtendToCopies:
				switch (buildOption) {
				case NestedBorderLines.Vertical:
					a = new Vector2((float)copyBounds.Max.X, 0);
					b = new Vector2((float)copyBounds.Max.X, (float)copyBounds.Max.Y);
					break;
				case NestedBorderLines.Horizontal:
					a = new Vector2(0, (float)copyBounds.Max.Y);
					b = new Vector2((float)copyBounds.Max.X, (float)copyBounds.Max.Y);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(buildOption), buildOption, null);
				}
				break;
			// Lines span the whole material instead of just the copies, for example nest bounds
			// Min.Y 0 and Height 300 give a vertical line from (X, 0) to (X, 300).
			case NestLineBoundsOption.ExtendToMaterial:
				switch (buildOption) {
				case NestedBorderLines.Vertical:
					a = new Vector2((float)copyBounds.Max.X, (float)nestBounds.Min.Y);
					b = new Vector2((float)copyBounds.Max.X, (float)(nestBounds.Min.Y + nestBounds.Height));
					break;
				case NestedBorderLines.Horizontal:
					a = new Vector2((float)nestBounds.Min.X, (float)copyBounds.Max.Y);
					b = new Vector2((float)(nestBounds.Min.X + nestBounds.Width), (float)copyBounds.Max.Y);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(buildOption), buildOption, null);
				}
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(boundsOption), boundsOption, null);
			}
		}

		/// <summary>
		/// Makes a render description having an element with a path formed by straight lines 
		/// joining the vertices, open.
		/// </summary>
		private RenderDescription BuildLineDescription(Vector2 a, Vector2 b)
		{
			// Draws a dotted stroke of fixed width on screen regardless of zoom.
			var geometry = LineBuilder.Make(a, b, 0);
			var strokeStyleProperties = new StrokeStyleProperties {
				DashStyle = DashStyle.Dot,
				StartCap = CapStyle.Square,
				EndCap = CapStyle.Square,
				DashCap = CapStyle.Square
			};
			return new RenderDescription(
				new GeometryElement(geometry, Brushes.Common[ProjectBrush.NestAreaLine], 0, 0, 1.0f, GeometryStrokeWidthOptions.UseStrokeWidthFromElement, 
					new StrokeStyle(ResourceManager.Direct2DFactory, strokeStyleProperties)),
				null) {
				AntialiasMode = AntialiasMode.PerPrimitive,
				Flags = RenderDescriptionFlags.ExcludeInBitmapGeneration | RenderDescriptionFlags.NormalRenderInBitmapRendering,
				ZOrder = ProjectRenderingZOrders.AreaLines
			};
		}

		public void Build(VisualBuildingDependencies buildingDependencies)
		{
			// Any earlier lines are removed first, so repeated builds never stack duplicate lines
			// on the canvas.
			Dispose();
			// A nest with any hidden perimeter entries gets no border lines at all.
			if (buildingDependencies.CurrentNest.HidePerimeter != null && buildingDependencies.CurrentNest.HidePerimeter.Any()) {
				return;
			}

			if (buildingDependencies.NestedBorderLines.HasFlag(NestedBorderLines.Horizontal)) {
				GetLinePoints(buildingDependencies.CurrentNest, NestedBorderLines.Horizontal, NestLineBoundsOption.ExtendToMaterial, out var aPoint, out var bPoint);
				HorizontalRenderDescription = BuildLineDescription(aPoint, bPoint);
				// The element is cached so Transform can move it without rebuilding the geometry.
				_horizontalGeometryElement = (GeometryElement)HorizontalRenderDescription.Element;
			}

			if (buildingDependencies.NestedBorderLines.HasFlag(NestedBorderLines.Vertical)) {
				GetLinePoints(buildingDependencies.CurrentNest, NestedBorderLines.Vertical, NestLineBoundsOption.ExtendToMaterial, out var aPoint, out var bPoint);
				VerticalRenderDescription = BuildLineDescription(aPoint, bPoint);
				_verticalGeometryElement = (GeometryElement)VerticalRenderDescription.Element;
			}
		}

		private void Editor_CurrentStateChanged(object sender, EventArgs e)
		{
			// Only the drag and rotate states capture the baseline; other states leave the
			// previous value in place.
			switch (CurrentState) {
			case DragCopies _:
			case RotateCopiesAboutCenter _:
			case RotateCopiesAboutCentroid _:
				_originalBounds = CurrentNest.Copies.GetBounds();
				break;
			}
		}

		/// <summary>
		/// The vertical line only ever moves along X and the horizontal line only along Y, because
		/// each marks one extent.
		/// </summary>
		private void Transform(Point2d displacement)
		{
			_verticalGeometryElement?.SetTransform(Matrix3x2.Translation((float)displacement.X, 0));
			_horizontalGeometryElement?.SetTransform(Matrix3x2.Translation(0, (float)displacement.Y));
		}

		private GeometryElement _verticalGeometryElement;

		private GeometryElement _horizontalGeometryElement;

		private void OnDragCopies(DragCopies state)
		{
			// The bounds combine the unselected copies with the dragged ones, so the line follows
			// whichever of them reaches furthest.
			var selection = new RectangularBounds(CurrentCopies.Unselected.Concat(state.NestedCopies.Keys));
			Transform(selection.Max - _originalBounds.Max);
		}

		private void OnRotateCopiesAboutCenter(RotateCopiesAboutCenter state)
		{
			// Expand nest bounds to include any copies that don't rotation, they could exceed the bounds.
			// For rotated now, first assume no rotation, given bounds.
			var originalBounds = new RectangularBounds(CurrentCopies.Unselected);
			// The maximum starts from the unselected copies and grows with each rotated copy's
			// perimeter points.
			var max = originalBounds.Max;
			foreach (var copy in CurrentCopies.Selected) {
				CommitRotatedCopiesAboutCenter.GetRotatedCopyInfo(copy, state.Center, state.Angle, out var location, out var angle);
				// Transform the copy onto a (dummy) result, having this angle and location.
				var transformedCopy = Copy.GetCopyTransform(location, angle, copy.Flip);
				// Get its transform points.
				var newPoints = transformedCopy.Transform(copy.Source.GetNestingPerimeter());
				// Aggregate the maximums.
				max = newPoints.Aggregate(max, (current, point) => current.Maximize(point));
			}

			// Transform points back to current-accounted display.
			Transform(max - _originalBounds.Max);

		}

		private void OnRotateCopiesAboutCentroid(RotateCopiesAboutCentroid state)
		{
			// Expand nest bounds to include any copies that don't rotation, they could exceed the bounds.
			var originalBounds = new RectangularBounds(CurrentCopies.Unselected);
			var max = originalBounds.Max;
			foreach (var copy in CurrentCopies.Selected) {
				// Get the rotated angle for the copy.
				CommitRotatedCopiesAboutCentroid.GetRotatedCopyInfo(copy, state.Rotations[copy], out var angle);
				// Transform the copy onto a (dummy) result, having this angle and location.
				var transformedCopy = Copy.GetCopyTransform(copy.Location, angle, copy.Flip);
				// Get its transform points.
				var newPoints = transformedCopy.Transform(copy.Source.GetNestingPerimeter());
				// Aggregate the maximums.
				max = newPoints.Aggregate(max, (current, point) => current.Maximize(point));
			}

			// Transform points back to current-accounted display.
			Transform(max - _originalBounds.Max);
		}

		/// <summary>
		/// Call this on each render while a drag or rotate state is active; in any other state it
		/// does nothing.
		/// </summary>
		public void Transform()
		{
			// If it's a drag
			switch (CurrentState) {
			case DragCopies _:
				OnDragCopies((DragCopies)CurrentState);
				break;
			case RotateCopiesAboutCenter _:
				OnRotateCopiesAboutCenter((RotateCopiesAboutCenter)CurrentState);
				break;
			case RotateCopiesAboutCentroid _:
				OnRotateCopiesAboutCentroid((RotateCopiesAboutCentroid)CurrentState);
				break;
			}
		}

		public void Reset()
		{
			// A zero translation puts both lines back where Build placed them.
			Transform(Point2d.Zero);
		}
	}
}
