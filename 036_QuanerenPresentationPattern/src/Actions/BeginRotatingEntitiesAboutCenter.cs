/*
 * Starts rotating entities about the center of their bounding box on a mouse move while one Alt
 * key is held. Execute rotates the selected interactive entities, real or virtual, or every
 * interactive entity when none is selected. It measures their bounds, widened by the background
 * image when settings ask for it. It then draws a rotation visual and puts the editor into a
 * SetupRotatingEntitiesAboutCenter state. The visual reads its angle label back through
 * GetAngleFromCurrentState. The state's cancel callback ends the rotation and finalizes the
 * operation.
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
	using Core.Rendering;
	using Core.Rendering.Elements;
	using States;
	using Tools.Tracing;

	public class BeginRotatingEntitiesAboutCenter : Action
	{
		public BeginRotatingEntitiesAboutCenter(IEditor editor) : base(editor, false) { }

		public override string Id => nameof(BeginRotatingEntitiesAboutCenter);

		public override IEnumerable<Core.Inputs.Profile> Profiles
		{
			get
			{
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
			}
		}

		private string GetAngleFromCurrentState()
		{
			// The label shows a real angle only once a RotateEntitiesAboutCenter state exists;
			// before that it reads zero.
			if (CurrentState is States.RotateEntitiesAboutCenter rotateEntitiesAboutCenter)
			{
				// The sign is dropped, so a rotation of -π/2 and one of π/2 both read as 90°,
				// assuming ConstrainAngle leaves that value as it is.
				return ((double)Math.Abs(rotateEntitiesAboutCenter.Angle).ConstrainAngle(true)).ToDegrees().ToString(AngleUnitsConverter.GetFormat()) + "°";
			}

			return 0.ToString(AngleUnitsConverter.GetFormat()) + "°";
		}

		/// <summary>
		/// Returns the entity bounds. When an image exists and the setting rotates the background
		/// too, the image bounds are merged in and the combined result is returned in place.
		/// </summary>
		public static RectangularBounds GetBounds(BackgroundPhotoEditor editor, IEnumerable<Entity> entities)
		{
			RectangularBounds bounds = RotateEntityUtilities.GetBounds(entities);

			// Without an image, or with background rotation turned off, only the entity bounds are
			// used.
			if (!editor.HasImage || !editor.SettingsSource.PatternEditorSettings.IsRotatingBackgroundImageInRotateAction)
			{
				return bounds;
			}

			return editor.GetBounds().Combine(bounds);
		}

		private void CancelOperation()
		{
			Run<EndRotatingEntitiesAboutCenter>();

			Run<FinalizeOperation>();
		}

		public override void Execute(Core.Inputs.ProfileData data)
		{
			var realOrVirtualSelectedInteractives = EntityVisuals.GetRealOrVirtualSelectedInteractive();

			// No rotation starts while another operation is busy or while the cursor has a closest
			// interactive point.
			if (IsBusy || SelectionAssistant.ClosestInteractivePoint != null)
			{
				return;
			}

			// An empty selection means the rotation applies to every interactive entity.
			var entities = !realOrVirtualSelectedInteractives.Any() ? EntityVisuals.Interactive.ToList() : realOrVirtualSelectedInteractives;

			RectangularBounds combinedBounds = GetBounds(BackgroundPhotoEditor, entities);

			IEditorSettings settings = EditingSource.SettingsSource.PatternEditorSettings;

			// The two final arguments are 5 divided by the viewer scale factor, so at scale factor
			// 2 each one is 2.5. The snapping flag and snapping delta come from the pattern editor
			// settings.
			RotationVisual rotationVisual = RotationVisualBuilder.GetRotationVisual(new RotationVisualConstructionParameters(combinedBounds, Canvas, Brushes.Common[PatternBrush.DisplayLine], Brushes.Common[PatternBrush.GuidePoint], Brushes.Common[PatternBrush.GeometryPoint], Brushes.Common[PatternBrush.MeasureText],
				GetAngleFromCurrentState, DefaultFontFamily, DefaultFontSize, DefaultFontPadding,
				settings.IsRotationSnapping, settings.RotationSnappingDelta, 5 / Canvas.Viewer.ScaleFactor, 5 / Canvas.Viewer.ScaleFactor));

			// The active tick starts at angle 0, with a width of stroke width times scale factor.
			rotationVisual.UpdateActiveTick(0.0, Canvas.Viewer.StrokeWidth * Canvas.Viewer.ScaleFactor);

			Canvas.AddRenderDescriptions(rotationVisual.AllRenderDescriptions);

			// Later rotation actions read the click point, entities, combined bounds and visual
			// from this state.
			CurrentState = new SetupRotatingEntitiesAboutCenter(InputEventManager.ClickPoint, entities, combinedBounds, rotationVisual, CancelOperation);
		}
	}
}
