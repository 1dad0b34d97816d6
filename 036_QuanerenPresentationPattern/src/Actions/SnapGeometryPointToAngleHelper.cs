/*
 * Builds angle snap points around one geometry point for a given delta and shows them on the
 * canvas. It hides the entity's path, perimeter, dynamic-entity and notch visuals, switches the
 * snap controller to those points, and sets the editor state to SnapGeometryPointToAngle.
 * ChangeDelta removes the current points, disables snapping, then rebuilds everything through
 * BuildAndBeginSnapping.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;
using System.Linq;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Provides helper methods for snapping geometry point to angle.
	/// </summary>
	public static class SnapGeometryPointToAngleHelper
	{
		/// <summary>
		/// Build snap points and begin snapping based on angle.
		/// </summary>
		public static void BuildAndBeginSnapping(IEditor editor, SnapController snapController, GeometryPoint geometryPoint, double delta)
		{
			// Update render descriptions.
			//
			var points = SnapPointBuilder.BuildSnapPoints(editor, geometryPoint, delta).ToList();

			editor.Canvas.AddRenderDescriptions(points.Select(p => p.RenderDescription), RenderDescriptionFlags.None);

			var entity = geometryPoint.ParentVisual.Entity;
			var entityVisual = editor.EntityVisuals[entity];
			
			editor.Canvas.AddFlaggedRenderDescriptions(entityVisual.GetRenderDescriptionsWithAdditional(), RenderDescriptionFlags.NormalRenderInBitmapRendering);

			// Path and perimeter visuals may not exist for every entity, so each lookup is
			// optional and is skipped when missing.
			if (editor.PathVisuals.TryGetValue(entity, out var pathVisuals))
				pathVisuals.ForEach(p => p.Value.RenderDescriptions.ForEach(d => d.IsVisible = false));

			if (editor.PerimeterVisuals.TryGetValue(entity, out var perimeterVisuals))
				perimeterVisuals.ForEach(p => p.Value.RenderDescriptions.ForEach(d => d.IsVisible = false));

			entityVisual.DynamicEntities.Values.SelectMany(l => l).ForEach(d => d.IsVisible = false);
			entityVisual.NotchPoints.ForEach(p => p.IsVisible = false);

			// Switch to snap mode.
			//
			snapController.Enable(new CustomInteractivePointsMode(points, SnapControllerFlags.IgnoreSnappingDistanceToleranceCheck));
			// The callback runs the cancel action first; the cast on the next line needs that
			// action to leave an OperationCanceled state.
			editor.CurrentState = new States.SnapGeometryPointToAngle(geometryPoint, points, () =>
			{
				editor.Run<CancelSnappingGeometryPointToAngle>(null);
				((OperationCanceled)editor.CurrentState).IsNotCancelingWithLeftMouseDown = false;

				editor.Run<FinalizeOperation>(null);
			});

			editor.InteractiveObjectClicked = null;
		}

		/// <summary>
		/// Change delta used when building snap points.
		/// </summary>
		public static void ChangeDelta(IEditor editor, SnapController snapController, States.SnapGeometryPointToAngle currentState, double delta)
		{
			// The intermediate state replaces the snapping state before its points are removed and
			// snapping is disabled; BuildAndBeginSnapping then sets a new SnapGeometryPointToAngle
			// state.
			editor.CurrentState = new ChangingSnapToAngleDelta();
			editor.Canvas.RemoveRenderDescriptions(currentState.SnapPoints.Select(p => p.RenderDescription));

			snapController.Disable(true);
			// The same geometry point is reused, so only the delta changes between rebuilds.
			BuildAndBeginSnapping(editor, snapController, currentState.GeometryPoint, delta);
		}
	}
}
