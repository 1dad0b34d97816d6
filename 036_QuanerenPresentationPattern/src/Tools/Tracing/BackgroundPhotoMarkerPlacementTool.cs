/*
 * Lets the user set a background photo's scale by clicking two points on it. The constructor fits
 * the canvas to the rotated photo and holds back undo/redo until the tool finishes. The first left
 * release stores marker A in canvas coordinates and switches to marker B. The second release, if
 * more than one canvas unit away, rescales the photo and asks to close. Cleanup puts back the
 * canvas bounds and overlay, and restores the photo when no scale was applied.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using PatternProperties = Quaneren.Presentation.Pattern.Properties.Resources;
using SharpDX;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;

namespace Quaneren.Presentation.Pattern.Tools.Tracing
{
	[Obfuscation(Exclude = true)]
	public class BackgroundPhotoMarkerPlacementTool : EditingTool
	{
		#region Fields

		/// <summary>
		/// Canvas bounds from before the tool resized the canvas to the photo; Cleanup puts them
		/// back.
		/// </summary>
		private readonly RectangleF _originalBounds;
		private readonly BackgroundPhotoMarker _markerA;
		private readonly BackgroundPhotoMarker _markerB;
		private BackgroundPhotoMarker _activeMarker;
		/// <summary>
		/// Marker A's placed point in canvas coordinates, so it can be mapped back to the view
		/// after zooming or panning.
		/// </summary>
		private Vector2 _markerAPoint;
		/// <summary>
		/// Set only once a scale has been applied; Cleanup then skips re-permitting undo/redo and
		/// rebuilding the photo.
		/// </summary>
		private bool _accepted;

		#endregion

		#region Constructor

		public BackgroundPhotoMarkerPlacementTool(IEditor editor) : base(editor, "https://help.vendor.example/docs/patternsmith-11/pattern-editor/background-photo?section=current-scaling", EditingToolFlags.AutomaticallyClosing, selectionFlags: SelectionVisibilityFlags.AllExceptSnapPoints)
		{
			// Undo/redo stays blocked until PlaceMarker applies a scale or Cleanup runs.
			UndoRedoManager.PreventExecutionFrom(Editor);

			_originalBounds = Editor.Canvas.Bounds;

			ProfileManager.AddProfiles(DragMarkerProfiles, DragMarker);
			ProfileManager.AddProfiles(PlaceMarkerProfiles, PlaceMarker);

			ContextMenuOpeningMode = ContextMenuOpeningMode.Disabled;

			Canvas.GotKeyboardFocus += Canvas_GotKeyboardFocus;
			Canvas.LostKeyboardFocus += Canvas_LostKeyboardFocus;

			// Limits the canvas to the photo's pixel rectangle, rotated like the photo, so ZoomAll
			// fills the view with it.
			Canvas.Bounds = RectangularBounds.Centered(
				width: BackgroundPhotoEditor.BitmapImage.PixelWidth,
				height: BackgroundPhotoEditor.BitmapImage.PixelHeight)
				.Rotate(BackgroundPhotoEditor.Rotation)
				.ToRectangleF();

			Canvas.ZoomAll();

			// The negative margin shifts each marker 14.5 units up and left of the point given by
			// SetLeft/SetTop.
			_markerA = new BackgroundPhotoMarker { Margin = new Thickness(-14.5, -14.5, 0, 0) };
			_markerB = new BackgroundPhotoMarker { Margin = new Thickness(-14.5, -14.5, 0, 0), Visibility = Visibility.Hidden };
			_activeMarker = _markerA;

			Overlay.Children.Add(_markerA);
			Overlay.Children.Add(_markerB);

			// Places or hides marker A at once, without waiting for a mouse move.
			DragMarker();
		}

		#endregion

		#region Methods

		public override void Cleanup()
		{
			// Without an accepted placement, this re-permits undo/redo, unshelves render
			// descriptions and rebuilds the photo visual.
			if (!_accepted)
			{
				UndoRedoManager.PermitExecutionFrom(Editor);

				Canvas.UnshelveRenderDescriptions();
				BackgroundPhotoEditor.RebuildBackgroundPhotoVisual();
			}

			Canvas.Bounds = _originalBounds;
			Canvas.ZoomAll();

			Canvas.GotKeyboardFocus -= Canvas_GotKeyboardFocus;
			Canvas.LostKeyboardFocus -= Canvas_LostKeyboardFocus;

			Overlay.Children.Remove(_markerA);
			Overlay.Children.Remove(_markerB);

			BindingOperations.ClearAllBindings(_markerA);
			BindingOperations.ClearAllBindings(_markerB);

			base.Cleanup();
		}

		private void Canvas_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => DragMarker();
		/// <summary>
		/// An empty cursor name gives back the normal cursor, which DragMarker hides over the
		/// photo.
		/// </summary>
		private void Canvas_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => SetCursor(string.Empty);

		private bool IsCursorOutsideImage()
		{
			// A photo without a bitmap counts as outside, so no marker is shown or placed.
			if (BackgroundPhotoEditor.BitmapImage is null)
				return true;

			var bounds = RectangularBounds.Centered(BackgroundPhotoEditor.BitmapImage.PixelWidth, BackgroundPhotoEditor.BitmapImage.PixelHeight).Rotate(BackgroundPhotoEditor.Rotation);
			// The tracked point is in view coordinates and is converted to canvas coordinates to
			// match the bounds.
			var canvasCursorPoint = Editor.Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2()).ToPoint2d();
			return !bounds.Contains(canvasCursorPoint);
		}

		private static void SetPosition(BackgroundPhotoMarker marker, Vector2 position)
		{
			System.Windows.Controls.Canvas.SetLeft(marker, position.X);
			System.Windows.Controls.Canvas.SetTop(marker, position.Y);
		}

		protected override void Viewer_ViewChanged(object sender, EventArgs e)
		{
			base.Viewer_ViewChanged(sender, e);

			if (_activeMarker is null)
				return;

			// Runs after the view change has been processed, so view positions come from the
			// updated transform.
			Canvas.Dispatcher.BeginInvoke(new System.Action(() =>
			{
				if (_activeMarker == _markerA)
				{
					SetPosition(_markerA, InputEventManager.TrackedPoint.ToVector2());
				}
				else if (_activeMarker == _markerB)
				{
					// Marker A is fixed in canvas space, so its view position is worked out again
					// from the stored point.
					SetPosition(_markerA, Canvas.Viewer.GetViewPoint(_markerAPoint));
					SetPosition(_markerB, InputEventManager.TrackedPoint.ToVector2());
				}
			}));
		}

		protected override void Viewer_PanningViewChanged(object sender, EventArgs e)
		{
			base.Viewer_PanningViewChanged(sender, e);

			// While panning, the click point plus the pan translation gives the marker's position,
			// matching how the content is moved.
			if (_activeMarker.References(_markerA))
			{
				SetPosition(_markerA, InputEventManager.ClickPoint.ToVector2() + Canvas.Viewer.PanningTransform.TranslationVector);
			}
			else if (_activeMarker.References(_markerB))
			{
				SetPosition(_markerA, Canvas.Viewer.GetViewPoint(_markerAPoint) + Canvas.Viewer.PanningTransform.TranslationVector);
				SetPosition(_markerB, InputEventManager.ClickPoint.ToVector2() + Canvas.Viewer.PanningTransform.TranslationVector);
			}
		}

		#endregion

		#region Properties

		public override string Name => PatternProperties.BackgroundImageMarkingTool;
		public override string Description => PatternProperties.BackgroundImageMarkingToolDescription;
		public override string ImageName => "BackgroundTool";

		public IEnumerable<Profile> DragMarkerProfiles
		{
			get
			{
				// Mouse moves with the three button-state pairs other than both Pressed.
				yield return new MouseProfile(nameof(DragMarker), MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
				yield return new MouseProfile(nameof(DragMarker), MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Pressed);
				yield return new MouseProfile(nameof(DragMarker), MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
			}
		}

		private void DragMarker(ProfileData? data = null)
		{
			if (IsCursorOutsideImage())
			{
				SetCursor(string.Empty);
				_activeMarker.Visibility = Visibility.Hidden;
				return;
			}

			// Over the photo the marker replaces the system cursor.
			SetCursor(Cursors.None);
			System.Windows.Controls.Canvas.SetLeft(_activeMarker, InputEventManager.TrackedPoint.X);
			System.Windows.Controls.Canvas.SetTop(_activeMarker, InputEventManager.TrackedPoint.Y);
			_activeMarker.Visibility = Visibility.Visible;
		}

		public IEnumerable<Profile> PlaceMarkerProfiles
		{
			// Only a left-button release places a marker.
			get { yield return new MouseProfile(nameof(PlaceMarker), MouseEvent.MouseUp, MouseButton.Left); }
		}

		private void PlaceMarker(ProfileData data)
		{
			// Ignored while the right button is held or when released off the photo.
			if (Mouse.RightButton == MouseButtonState.Pressed || IsCursorOutsideImage())
				return;

			if (_activeMarker.References(_markerB))
			{
				var markerAPoint = _markerAPoint.ToPoint();
				var distance = Canvas.Viewer.GetCanvasPoint(InputEventManager.ReleasePoint.ToVector2()).ToPoint() - markerAPoint;

				// Releases within one canvas unit of marker A are ignored, which also prevents
				// division by a zero distance below.
				if (distance.Length <= 1)
					return;

				_accepted = true;

				UndoRedoManager.PermitExecutionFrom(Editor);

				Canvas.UnshelveRenderDescriptions();

				// The factor maps the measured length onto the reference distance, e.g. a
				// reference of 100 and markers 50 units apart give 100 / 50 = 2.
				BackgroundPhotoEditor.ChangeScaleDistanceAndFactor(BackgroundPhotoEditor.MarkerPlacementScaleDistance, BackgroundPhotoEditor.MarkerPlacementScaleDistance / distance.Length);

				OnCloseRequested(new CloseToolEventArgs(EditingToolClosedBy.Accept, false));
			}
			else
			{
				// First placement: stores A's point, then marker B follows the cursor.
				_markerAPoint = Canvas.Viewer.GetCanvasPoint(InputEventManager.ReleasePoint.ToVector2());

				_activeMarker = _markerB;
				_activeMarker.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Generic accept is turned off; the second placement in PlaceMarker applies the result and
		/// closes the tool.
		/// </summary>
		protected override bool CanAccept() => false;

		protected override void Accept(ProfileData? data = null)
		{
		}

		#endregion
	}
}
