/*
 * Abstract base for tools that paint on the image, with a brush outline that follows the pointer
 * in the editor overlay. Brush type and size come from application settings, and the on-screen
 * width is scaled by the viewer's scale factor. The constructor subscribes to settings and
 * zoom-all events that Cleanup detaches. A press inside the image records MouseDownPoint and locks
 * brush-type changes; a release inside accepts and one outside resets. Zoom inputs or a brush size
 * change reset the tool and rebuild the outline. Subclasses supply Points and CanvasPoints and may
 * override the mouse handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Settings;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using MouseButtonState = System.Windows.Input.MouseButtonState;

namespace Quaneren.CadShotVision.Tools.Painting
{
	/// <summary>
	/// Base tool for painting onto the image with a brush cursor.
	/// </summary>
	public abstract class PaintTool : ProfileTool
	{
		/// <summary>
		/// Records a brush type change that arrived while settings were locked, so Reset can apply
		/// it later.
		/// </summary>
		private bool _changeBrushOnReset;
		private PaintCursor _cursor;
		/// <summary>
		/// Computed on the first ImageBounds access and reused for every later call.
		/// </summary>
		private RectangularBounds _imageBounds;

		protected PaintTool(ICadShotEditor editor, Branch branch)
			: base(editor, branch)
		{
			// the view cursor is set to None since the visual cursor is defined in PaintCursor.
			SetViewCursor(System.Windows.Input.Cursors.None);

			// BrushType must be read before the cursor is built below, because PaintCursor is
			// given its value.
			UpdateType();
			Settings.Settings.Default.PaintToolBrushTypeChanged += Settings_PaintToolBrushTypeChanged;
			Settings.Settings.Default.PaintBrushSizeChanged += Settings_PaintBrushSizeChanged;

			// Visibility starts as false since we don't want the cursor to show up unsnapped before they make their first move/touch.
			_cursor = new PaintCursor(Canvas, new System.Windows.Point(0, 0), BrushType, StrokeWidth, false);
			_cursor.AddToCanvas(Editor.Overlay);
			Editor.ZoomAllRequested += Editor_ZoomAllRequested;
		}

		public double StrokeWidth
		{
			// With a brush size of 20 and a scale factor of 0.5, the outline and the path ends are
			// 10 across.
			get { return Settings.Settings.Default.PaintBrushSize * Editor.Canvas.Viewer.ScaleFactor; }
		}

		public BrushType BrushType
		{
			get;
			private set;
		}

		public abstract IEnumerable<Point2d> Points { get; }
		public abstract IEnumerable<Point2d> CanvasPoints { get; }

		public System.Windows.Point MouseDownPoint { get; private set; }

		protected System.Windows.Point TrackedPoint { get; private set; }

		private RectangularBounds ImageBounds
		{
			get
			{
				if (_imageBounds == null)
					_imageBounds = Editor.GetTransformedImageBounds();

				return _imageBounds;
			}
		}

		private void UpdateType()
		{
			this.BrushType = Settings.Settings.Default.PaintToolBrushType;
		}

		protected virtual void HandleMouseUp(ProfileData data)
		{
			// Uses the input manager's release point, not the last tracked point.
			if (ValidatePoint(Editor.InputEventManager.ReleasePoint))
				Accept();
			else
				Reset();
		}

		protected virtual bool HandleMouseDown(ProfileData data)
		{
			// Settings are locked before the bounds check, so even a press outside the image
			// defers brush-type changes until the next Reset.
			CanChangeSettings = false;
			if (!ValidatePoint(Editor.InputEventManager.ClickPoint))
				return false;

			MouseDownPoint = Editor.InputEventManager.ClickPoint;
			return true;
		}

		protected virtual bool HandleMouseDownMove(ProfileData data)
		{
			UpdateTrackedPointAndCursor(data);
			// The tracked point and outline update even when the point is outside, so the cursor
			// keeps following the pointer; only the return value reports validity.
			return (ValidatePointOnMouseDownMove());
		}

		protected virtual bool ValidatePointOnMouseDownMove()
		{
			return ValidatePoint(TrackedPoint);
		}

		protected virtual void HandleMouseMove(ProfileData data)
		{
			UpdateTrackedPointAndCursor(data);
		}

		private void UpdateTrackedPointAndCursor(ProfileData data)
		{
			TrackedPoint = Editor.InputEventManager.TrackedPoint;
			// The first move makes the outline visible, because it was created hidden at the
			// origin.
			_cursor.Visibility = System.Windows.Visibility.Visible;
			_cursor.Center = TrackedPoint;
		}

		private void HandleZoomLevelChanged(ProfileData data)
		{
			// Reset runs first so that any deferred brush type is applied. UpdateCursor then
			// rebuilds the outline with the current StrokeWidth.
			Reset();
			UpdateCursor();
		}

		/// <summary>
		/// Determines if the point is within the image bounds.
		/// </summary>
		protected bool ValidatePoint(System.Windows.Point point)
		{
			// Converts the input point to canvas coordinates before testing it against the cached
			// bounds.
			return ImageBounds.Contains(GetCanvasPoint(point.ToVector2()));
		}

		protected System.Windows.Media.TranslateTransform GetCenteredPositionTransform(System.Windows.Point point)
		{
			return new System.Windows.Media.TranslateTransform(point.X - StrokeWidth * 0.5, point.Y - StrokeWidth * 0.5);
		}

		protected System.Windows.Shapes.Shape CreatePathEnd(System.Windows.Point point)
		{
			switch (BrushType)
			{
				case BrushType.Circle:
					return new System.Windows.Shapes.Ellipse
					{
						Fill = new System.Windows.Media.SolidColorBrush(Settings.Settings.Default.SelectedPaintColor),
						StrokeThickness = 0,
						Width = StrokeWidth,
						Height = StrokeWidth,
						RenderTransform = GetCenteredPositionTransform(point)
					};
				case BrushType.Square:
					return new System.Windows.Shapes.Rectangle()
					{
						Fill = new System.Windows.Media.SolidColorBrush(Settings.Settings.Default.SelectedPaintColor),
						StrokeThickness = 0,
						Width = StrokeWidth,
						Height = StrokeWidth,
						RenderTransform = GetCenteredPositionTransform(point)
					};
			}
			// Reached for any BrushType other than Circle or Square.
			throw new ArgumentOutOfRangeException();
		}

		private void HandleBack(ProfileData data)
		{
			Cancel();
		}

		protected override IEnumerable<Profile> GetProfiles()
		{
			yield return new MouseProfile(MouseDownId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
			yield return new MouseProfile(MouseUpId, MouseEvent.MouseUp, MouseButtonState.Released, MouseButtonState.Released);
			yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
			// A second profile maps to the same MouseMoveId, so both move variants reach
			// HandleMouseMove.
			yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
			yield return new MouseProfile(MouseDownMoveId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
			yield return new KeyProfile(BackId, System.Windows.Input.Key.Escape, KeyState.Down);
			yield return new MouseProfile(BackId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
			// The standard zoom profiles are added so that their ids are matched in GetAction and
			// routed to HandleZoomLevelChanged.
			var result = Quaneren.Presentation.Core.Editors.Actions.StandardActionInputs.GetProfiles("Zoom");
			foreach (var profile in result)
				yield return profile;

			result = Quaneren.Presentation.Core.Editors.Actions.StandardActionInputs.GetProfiles("ZoomAll");
			foreach (var profile in result)
				yield return profile;

			result = Quaneren.Presentation.Core.Editors.Actions.StandardActionInputs.GetProfiles("ZoomIn");
			foreach (var profile in result)
				yield return profile;

			result = Quaneren.Presentation.Core.Editors.Actions.StandardActionInputs.GetProfiles("ZoomOut");
			foreach (var profile in result)
				yield return profile;

			result = Quaneren.Presentation.Core.Editors.Actions.StandardActionInputs.GetProfiles("ZoomSelected");
			foreach (var profile in result)
				yield return profile;
		}

		protected override Action<ProfileData> GetAction(string id)
		{
			switch (id)
			{
				case MouseDownId:
					// The lambdas drop the bool results so these handlers fit Action<ProfileData>.
					return d => HandleMouseDown(d);
				case MouseMoveId:
					return HandleMouseMove;
				case BackId:
					return HandleBack;
				case MouseUpId:
					return HandleMouseUp;
				case MouseDownMoveId:
					return d => HandleMouseDownMove(d);
				case "Zoom":
				case "ZoomAll":
				case "ZoomIn":
				case "ZoomOut":
				case "ZoomSelected":
					return HandleZoomLevelChanged;
			}
			throw new InvalidOperationException("No action for input id: " + id);
		}

		private void Settings_PaintToolBrushTypeChanged(object sender, EventArgs e)
		{
			// After a press has locked settings, the new brush type is held back until Reset;
			// otherwise the type and outline update at once.
			if (!CanChangeSettings)
			{
				_changeBrushOnReset = true;
				return;
			}

			UpdateBrushTypeAndCursor();
		}

		private void Settings_PaintBrushSizeChanged(object sender, EventArgs e)
		{
			// Passing null is allowed because the zoom handler never reads its argument.
			HandleZoomLevelChanged(null);
		}

		private void Editor_ZoomAllRequested(object sender, EventArgs e)
		{
			HandleZoomLevelChanged(null);
		}

		private void UpdateBrushTypeAndCursor()
		{
			UpdateType();
			UpdateCursor();
		}

		private void UpdateCursor()
		{
			// Update Cursor properties...
			_cursor.RemoveFromCanvas(Editor.Overlay);
			// The outline is replaced rather than edited, and the new one is visible immediately
			// at the last tracked point.
			_cursor = new PaintCursor(Canvas, TrackedPoint, BrushType, StrokeWidth, true);
			_cursor.AddToCanvas(Editor.Overlay);
		}

		public override void Cleanup()
		{
			// Clears every child of the editor's paint surface when the tool ends.
			Editor.PaintSurface.Children.Clear();
			Editor.ZoomAllRequested -= Editor_ZoomAllRequested;
			_cursor.RemoveFromCanvas(Editor.Overlay);
			Settings.Settings.Default.PaintToolBrushTypeChanged -= Settings_PaintToolBrushTypeChanged;
			Settings.Settings.Default.PaintBrushSizeChanged -= Settings_PaintBrushSizeChanged;
			base.Cleanup();
		}

		public bool CanChangeSettings { get; private set; } = true;

		/// <summary>
		/// Resets the tool so it can be used again.
		/// </summary>
		public virtual void Reset()
		{
			// Unlocks settings and applies any brush type change that was deferred during the
			// press.
			CanChangeSettings = true;

			if (_changeBrushOnReset)
			{
				_changeBrushOnReset = false;
				UpdateBrushTypeAndCursor();
			}
		}
	}
}
