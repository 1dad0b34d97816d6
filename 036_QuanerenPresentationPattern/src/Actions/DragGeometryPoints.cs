/*
 * Drags single geometry points of entities and reshapes their geometry live. A press records the
 * closest geometry point. Once the pointer has moved far enough with no modifier or Shift alone,
 * the owning visuals are hidden, their descriptions are re-added with a bitmap-rendering flag, and
 * the state becomes DragGeometryPoints. Each move then rebuilds the affected geometry elements
 * around the new canvas position and translates the points. With Shift held, coincident points of
 * other selected entities are dragged too, and a lone point switches to dragging along an axis.
 */
using Quaneren.Core.Entities;
using static Quaneren.Core.Extensions;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.States;

using SharpDX;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Action = Quaneren.Presentation.Pattern.Action;
using State = Quaneren.Presentation.Core.Editors.State;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Actions
{
	public sealed class DragGeometryPoints : Action
	{
		public DragGeometryPoints(IEditor editor) : base(editor) { }

		#region Action Overrides

		/// <inheritdoc />
		public override string Id => nameof(DragGeometryPoints);

		/// <inheritdoc />
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				yield return new MouseProfile(SetupId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
				// A Shift-press is accepted as setup so Shift can choose connected points or axis
				// mode.
				yield return new ModifierMouseProfile(SetupId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);


				yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
				// Alt moves are registered, but setup refuses Alt, so Alt only continues a drag
				// already under way.
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
			}
		}

		#endregion

		#region Private Helpers

		/// <summary>
		/// Figures out if it's possible to transition to a draggable state.
		/// </summary>
		/// <param name="data">Input state data.</param>
		/// <param name="geometryPoint">Clicked geometryPoint, if valid.</param>
		/// <returns>True to proceed with drawing, false otherwise.</returns>
		private bool HasValidSetupConditions(ProfileData data, out GeometryPoint geometryPoint)
		{
			if (data.Profile.ID == SetupId && InteractiveObjectClicked == null)
			{
				// The as cast leaves this null when the closest interactive point is not a
				// geometry point, and then the press does not qualify.
				InteractiveObjectClicked = SelectionAssistant.ClosestInteractivePoint as GeometryPoint;
			}

			geometryPoint = InteractiveObjectClicked as GeometryPoint;
			// Only no modifier or Shift alone qualify; combinations such as Shift with Ctrl
			// compare unequal and fail.
			if (geometryPoint != null && (CurrentModifierFlags == ModifierFlags.Shift || CurrentModifierFlags == ModifierFlags.None))
			{
				// A tracked length of at least 4 must build up before a press becomes a drag.
				return InputEventManager.TrackedLength >= 4d;
			}
			return false;
		}

		private void CancelOperation()
		{
			Run<CancelDraggingGeometryPoints>();
			Run<FinalizeOperation>();
		}

		/// <summary>
		/// Lazily yields the given point first, then every point of the other selected entities
		/// within 0.011 of its position; with isOnlyStartEnd, only the first Start and End point of
		/// each entity are tested. Example: dragging an end at (5, 5) also picks up another
		/// entity's start at (5.005, 5), which then moves with it.
		/// </summary>
		public static IEnumerable<GeometryPoint> GetConnectedGeometryPoints(EntityVisualDictionary visuals, GeometryPoint geometryPoint, bool isOnlyStartEnd = false)
		{
			yield return geometryPoint;

			// The point's own entity is excluded so its other points are not pulled along; with
			// nothing else selected, only the point itself is produced.
			var entities = visuals.GetRealOrVirtualSelectedInteractive().Except(new[] { geometryPoint.ParentVisual.Entity }).ToList();
			if (entities.Count == 0)
				yield break;

			IEnumerable<ReadOnlyCollection<GeometryPoint>> geomPoints = entities.Select(e => visuals[e].GeometryPoints);
			foreach (var geometryPoints in geomPoints)
			{
				if (isOnlyStartEnd)
				{
					var start = geometryPoints.FirstOrDefault(p => p.PointType == GeometryPointType.Start);
					if (start != null)
					{
						if (start.Position.IsWithinCircle(geometryPoint.Position, 0.011))
						{
							yield return start;
						}
					}
					var end = geometryPoints.FirstOrDefault(p => p.PointType == GeometryPointType.End);
					if (end != null)
					{
						if (end.Position.IsWithinCircle(geometryPoint.Position, 0.011))
						{
							yield return end;
						}
					}
				}
				else
				{
					foreach (var p in geometryPoints)
					{
						if (p.Position.IsWithinCircle(geometryPoint.Position, 0.011))
							yield return p;
					}
				}
			}
		}

		private void SetupDraggingGeometryPoints(ICollection<GeometryPoint> geometryPoints)
		{
			var visuals = geometryPoints.Select(p => (EntityVisual)p.ParentVisual).ToList();

			var entities = visuals.Select(v => v.Entity);
			ChangeVisibilityOfEntityParts(entities, EntityParts.All, false);
			// The hidden visuals' descriptions are re-added with the NormalRenderInBitmapRendering
			// flag before bitmap rendering begins.
			Canvas.AddFlaggedRenderDescriptions(visuals.SelectMany(v => v.GetRenderDescriptionsWithAdditional()), RenderDescriptionFlags.NormalRenderInBitmapRendering);

			Canvas.BeginBitmapRendering();
			CurrentState = new States.DragGeometryPoints(geometryPoints, CancelOperation);
			InteractiveObjectClicked = null;

			// Shift with a single point, as when no coincident points were found, hands over to
			// axis-constrained dragging; Shift with several points drags them together freely.
			if (CurrentModifierFlags.HasFlag(ModifierFlags.Shift) && geometryPoints.Count == 1)
				Run<BeginDraggingGeometryPointsAlongAxis>();
		}

		public static void SetGeometryPointPosition(ReadOnlyCollection<GeometryPoint> geometryPoints, Vector2 canvasPosition)
		{

			// The canvas is taken from the first point, so the collection must not be empty.
			var canvas = geometryPoints[0].ParentVisual.Canvas;

			foreach (var geometryPoint in geometryPoints)
			{

				foreach (var description in geometryPoint.ParentVisual.EntityRenderDescriptions)
				{
					// The alternate element chosen for the current scale factor stops rendering
					// while the point moves.
					var renderElement = description.AlternateElements.DetermineElement(canvas.Viewer.ScaleFactor);
					if (renderElement != null)
					{
						renderElement.IsRendering = false;
					}

					switch (description.Element)
					{
						case GeometryElement geometryElement:
							// The geometry is rebuilt through a mutate function made from the new
							// position and the description's builder key.
							geometryElement.MutateGeometryFunction = geometryPoint.GetBuildGeometryFunction(canvasPosition.ToPoint2d(), description.GeometryBuilderKey);
							break;
						case BitmapElement bitmapElement:
							// The bitmap is centered on the position: bounds center (10, 10) and
							// position (12, 15) give a translation of (2, 5).
							bitmapElement.Transform = Matrix3x2.Translation(canvasPosition - bitmapElement.Bounds.Center);
							break;
						default:
							continue;
					}
				}

                switch (geometryPoint.ParentVisual.Entity)
                {
                    // Aspect-locked fonts in the snapping state have the point hidden instead of
                    // moved; EndSnappingGeometryPoints shows their points again.
                    case FontEntity currentFont when currentFont.MaintainAspectRatio && geometryPoint.ParentVisual.Editor.CurrentState is SnapGeometryPoints:
                        // Do not transpose scaled control points
                        if (geometryPoint.IsVisible)
                        {
                            geometryPoint.IsVisible = false;
                        }
						break;
					default:
                        geometryPoint.Translate(canvasPosition);
                        break;
                }
			}
		}

		#endregion Private Helpers

		#region Action Overrides

		/// <inheritdoc />
		public override void Execute(ProfileData data)
		{
			switch (CurrentState)
			{
				case Core.Editors.States.None state:
					if (!HasValidSetupConditions(data, out var geometryPoint))
						break;

					// Shift pulls in coincident points of other selected entities; otherwise only
					// the pressed point moves.
					var connectedGeometryPoints = CurrentModifierFlags.HasFlag(ModifierFlags.Shift) 
						? GetConnectedGeometryPoints(EntityVisuals, geometryPoint, false) 
						: new[] { geometryPoint };
					
                    // ToList runs the lazy sequence once, so setup and the new state share one
                    // fixed list.
                    SetupDraggingGeometryPoints(connectedGeometryPoints.ToList());

					if (data != null)
						data.IsHandled = true;

					break;
				case BypassSetupConditions state:
					if (state.Type != typeof(DragGeometryPoints))
						break;

					SetupDraggingGeometryPoints(state.InteractivePoints.OfType<GeometryPoint>().ToList());
					// A bypass sets up and positions the points at once, so they jump to the
					// pointer without waiting for the next move.
					SetGeometryPointPosition(state.InteractivePoints.OfType<GeometryPoint>().ToList().AsReadOnly(), InputEventManager.TrackedCanvasPoint);

					break;
				case Quaneren.Presentation.Pattern.States.DragGeometryPoints state:
					SetGeometryPointPosition(state.GeometryPoints, InputEventManager.TrackedCanvasPoint);

					break;
			}
		}
		#endregion
	}
}
