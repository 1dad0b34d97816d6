/*
 * Starts rotating entities about their centroid on a mouse move while Alt and Shift on the same
 * side are both held. Execute picks the same entities as the center rotation: the selected
 * interactives, or all interactives when none is selected. Unlike the center rotation, it builds
 * the rotation visual from the entity bounds only and never includes the background image. It then
 * enters a SetupRotatingEntitiesAboutCentroid state, whose cancel callback ends the rotation and
 * finalizes.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
	using System;
	using Action = Quaneren.Presentation.Pattern.Action;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Input;
	using Quaneren.Core.Entities;
	using Quaneren.Core.Geometry;
	using Quaneren.Core.Mathematics;
	using Core.Converters;
	using Core.Data;
	using Core.Editors;
	using Core.Editors.Visuals;
	using Core.Inputs.Profiles.Keyboard;
	using Core.Inputs.Profiles.Mouse;
	using Core.Rendering.Elements;

	public class BeginRotatingEntitiesAboutCentroid : Action
	{
		public BeginRotatingEntitiesAboutCentroid(IEditor editor) : base(editor, false) { }

		public override string Id => nameof(BeginRotatingEntitiesAboutCentroid);

		public override IEnumerable<Core.Inputs.Profile> Profiles
		{
			get
			{
				// ModifierKeyState.Two with the left pair (or, below, the right pair) requires
				// both keys of that side.
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftAlt, Key.LeftShift }, ModifierKeyState.Two);

				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.RightAlt, Key.RightShift }, ModifierKeyState.Two);
			}
		}

		private string GetAngleFromCurrentState()
		{
			if (CurrentState is States.RotateEntitiesAboutCentroid rotateEntitiesAboutCentroid)
			{
				// The label is filled only in the RotateEntitiesAboutCentroid state, as an
				// absolute angle in degrees; in any other state it reads zero.
				return ((double)Math.Abs(rotateEntitiesAboutCentroid.Angle).ConstrainAngle(true)).ToDegrees().ToString(AngleUnitsConverter.GetFormat()) + "°";
			}

			return 0.ToString(AngleUnitsConverter.GetFormat()) + "°";
		}

		private void CancelOperation()
		{
			Run<EndRotatingEntitiesAboutCentroid>();

			Run<FinalizeOperation>();
		}

		public override void Execute(Core.Inputs.ProfileData data)
		{
			var realOrVirtualSelectedInteractives = EntityVisuals.GetRealOrVirtualSelectedInteractive();

			// Rotation does not start while busy or while an interactive point is closest to the
			// cursor.
			if (IsBusy || SelectionAssistant.ClosestInteractivePoint != null)
			{
				return;
			}

			var entities = !realOrVirtualSelectedInteractives.Any() ? EntityVisuals.Interactive.ToList() : realOrVirtualSelectedInteractives;

			// These bounds only size the visual; unlike the center rotation, they are not passed
			// to the state.
			RectangularBounds bounds = RotateEntityUtilities.GetBounds(entities);

			IEditorSettings settings = EditingSource.SettingsSource.PatternEditorSettings;

			// Size arguments of 5 / ScaleFactor become 2.5 at scale factor 2.
			RotationVisual rotationVisual = RotationVisualBuilder.GetRotationVisual(new RotationVisualConstructionParameters(bounds, Canvas, Brushes.Common[PatternBrush.DisplayLine], Brushes.Common[PatternBrush.GuidePoint], Brushes.Common[PatternBrush.GeometryPoint], Brushes.Common[PatternBrush.MeasureText],
				GetAngleFromCurrentState, DefaultFontFamily, DefaultFontSize, DefaultFontPadding,
				settings.IsRotationSnapping, settings.RotationSnappingDelta, 5 / Canvas.Viewer.ScaleFactor, 5 / Canvas.Viewer.ScaleFactor));

			rotationVisual.UpdateActiveTick(0.0, Canvas.Viewer.StrokeWidth * Canvas.Viewer.ScaleFactor);

			Canvas.AddRenderDescriptions(rotationVisual.AllRenderDescriptions);

			// The state gets no bounds; it keeps the click point, entities, visual and cancel
			// callback.
			CurrentState = new States.SetupRotatingEntitiesAboutCentroid(InputEventManager.ClickPoint, entities, rotationVisual, CancelOperation);
		}
	}
}
