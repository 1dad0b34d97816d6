/*
 * Lets the user add and remove guides on a pattern canvas, by hovering, clicking or dragging a
 * marquee. Subclasses supply the cursors, the preview parameters and the actual add logic. On
 * pointer moves, DetectAndPreview picks a cursor and sends guide previews to
 * Canvas.RequestChanges, which comes back through Canvas_ChangesRequested to redraw the previews.
 * While a marquee is dragged, SelectionMarquee_Resizing settles on either adding or removing and
 * stores that choice in DecidedMarqueeSelectionMarker. AddOrRemoveGuidesFromMarqueeSelection reads
 * that choice on release and then resets it. Two crossed-line render descriptions, registered once
 * under one key, mark the guides a marquee would remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Visuals;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Presentation.Core.ExtensionMethods;
using SharpDX.Direct2D1;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.Presentation.Pattern.Tools.Guides
{
	public abstract class GuideTool : EditingTool
	{
		private RelayCommand<Type> _activateGuideToolCommand;
		private RelayCommand _eraseGuidesCommand;
		/// <summary>
		/// The two halves of the X drawn over each guide a marquee would remove; both stay hidden
		/// until a Remove marquee shows them.
		/// </summary>
		private readonly RenderDescription _removeMarkerRenderDescription1;

		private readonly RenderDescription _removeMarkerRenderDescription2;
		/// <summary>
		/// Render descriptions for the current hover or marquee previews; ClearPreviews removes
		/// them from the canvas before new ones are built.
		/// </summary>
		private readonly List<RenderDescription> _previewRenderDescriptions = new List<RenderDescription>();
		/// <summary>
		/// Key under which both marker descriptions are added, so Cleanup can remove them together
		/// in one call.
		/// </summary>
		private readonly object _removeMarkerCollectionKey = new object();

		protected GuideTool(IEditor editor) : 
			base(editor, "https://help.example/docs/pattern-editor/bottom-controls/guides/", EditingToolFlags.SkipSelectionAssistantDetection | EditingToolFlags.DeselectAllEntities | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.ChangePanelContent, int.MaxValue, SelectionVisibilityFlags.AllExceptSnapPoints)
		{
			ProfileManager.AddProfiles(DetectAndPreviewProfiles, DetectAndPreview);
			ProfileManager.AddProfiles(AddOrRemoveGuidesProfiles, AddOrRemoveGuides);
			// Half-size of the X: with a GeometryPointSize of 4, num is 6, so each stroke runs
			// from (-6, 6) to (6, -6) or from (-6, -6) to (6, 6) around the origin.
			float num = editor.GeometryPointSize * 1.5f;
			int handle = editor.Brushes.Common[PatternBrush.GuidePoint];
			// Places the markers just above point selection visuals.
			var zOrder = PatternRenderingZOrders.PointSelection + 1;
			_removeMarkerRenderDescription1 = new RenderDescription(new GeometryElement(
					LineBuilder.Make(new SharpDX.Vector2(-num, num), new SharpDX.Vector2(num, -num)), handle,
					BasicElementFlags.None, GeometryDrawMethod.Stroked, 4f, GeometryStrokeWidthOptions.UseStrokeWidthFromView), null)
				{ IsVisible = false, ZOrder = zOrder };
			_removeMarkerRenderDescription2 = new RenderDescription(new GeometryElement(
					LineBuilder.Make(new SharpDX.Vector2(-num, -num), new SharpDX.Vector2(num, num)), handle,
					BasicElementFlags.None, GeometryDrawMethod.Stroked, 4f, GeometryStrokeWidthOptions.UseStrokeWidthFromView), null)
				{ IsVisible = false, ZOrder = zOrder };
			Canvas.AddRenderDescriptions(new[]
			{
				_removeMarkerRenderDescription1,
				_removeMarkerRenderDescription2 
			}, RenderDescriptionFlags.None, _removeMarkerCollectionKey);
			ConfigureInteractiveVisuals(true);
			// Background priority lets work already queued at higher priority run before the first
			// detection and preview, so the pointer state is shown as soon as the tool starts.
			Canvas.Dispatcher.BeginInvoke(new System.Action(() =>
			{
				SelectionAssistant.Detect();
				DetectAndPreview();
			}), System.Windows.Threading.DispatcherPriority.Background);
		}

		public override void Cleanup()
		{
			// Uses the shared key to take both X markers off the canvas before the base class
			// cleans up.
			Canvas.RemoveRenderDescriptions(_removeMarkerCollectionKey);
			ConfigureInteractiveVisuals(false);
			base.Cleanup();
		}

		public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
		{
			var aConfig = new SelectionAssistantConfiguration
			{
				AssistantMode = SelectionAssistantMode.DetectionAndSelection,
				EntityDetectionMode = SelectionAssistantEntityDetectionMode.InBounds,
				EntityDetectionRange = 100,
				OriginDetectionRange = Editor.GuidePointSize,
				IsCursorChangesAllowed = false
			};
			return aConfig;
		}

		/// <summary>
		/// Swaps between the entity selection visuals of the tool. The entity selection visuals change
		/// so as to show only the points relevant to the tool.
		/// </summary>
		protected void ConfigureInteractiveVisuals(bool isConfigured)
		{
			EntityVisuals.Interactive.ForEach(e => EntityVisuals[e].IsSelectedFlags = isConfigured
				? SelectionVisibilityFlags.GeometryPointsExceptHandles | SelectionVisibilityFlags.SnapPoints
				: SelectionVisibilityFlags.GeometryPointsExceptHandles | SelectionVisibilityFlags.SnapPoints);
			Canvas.Render();
		}

		private void ClearPreviews()
		{
			// Returns early so that nothing is asked of the canvas when there are no previews.
			if (!_previewRenderDescriptions.Any())
			{
				return;
			}

			Canvas.RemoveRenderDescriptions(_previewRenderDescriptions, true);
			_previewRenderDescriptions.Clear();
		}

		private void BuildPreviews(IEnumerable<GuideParameter> parameters)
		{
			_previewRenderDescriptions.AddRange(parameters.SelectMany(GuideVisualCollection.GetRenderDescriptions));
			Canvas.AddRenderDescriptions(_previewRenderDescriptions);
		}

		protected override void Canvas_ChangesRequested(object sender, ChangesRequested e)
		{
			// Every change request first wipes the old previews and hides the X markers. An empty
			// list still matches the guide-parameter pattern, so it only clears; any other
			// parameter type also only clears.
			ClearPreviews();
			if (_removeMarkerRenderDescription1 != null)
			{ _removeMarkerRenderDescription1.IsVisible = false; }
			if (_removeMarkerRenderDescription2 != null)
			{ _removeMarkerRenderDescription2.IsVisible = false; }
			if (e.Parameter is IEnumerable<GuideParameter> previewInfos)
			{ BuildPreviews(previewInfos); }
		}

		protected override void Viewer_ViewChanged(object sender, EventArgs e)
		{
			base.Viewer_ViewChanged(sender, e);
			// Panning or zooming moves things under the pointer, so detection and preview are run
			// again.
			SelectionAssistant.Detect();
			DetectAndPreview();
		}

		protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
		{
			base.Editor_CurrentStateChanged(sender, e);
			// After a pan ends, hover state is stale. The cursor DetectAndPreview leaves on the
			// view is passed on as the cursor to use when mouse capture is released.
			if (e.PreviousState != null && e.PreviousState is Pan)
			{
				SelectionAssistant.Detect();
				DetectAndPreview();
				e.ReleaseMouseCaptureCursor = View.Cursor;
			}
		}

		/// <summary>
		/// The marquee's current mode: None until the first guide or point enters the bounds, then
		/// Add or Remove. It is reset to None on release.
		/// </summary>
		protected GuideToolMarker DecidedMarqueeSelectionMarker { get; set; }

		protected override void SelectionMarquee_Resizing(object sender, MarqueeResizeEventArgs e)
		{
			//Loop through the existing guides in the view model.
			var viewGuides = new List<GuideVisual>();
			// Existing guides are tested in view coordinates against the marquee bounds, which are
			// in view space.
			foreach (var guide in Guides)
			{
				var p = Canvas.Viewer.GetViewPoint(guide.Position.ToVector2()).ToPoint();
				if (e.Bounds.Contains(p))
				{ viewGuides.Add(guide); }
			}

			IEnumerable<IInteractivePoint> points = EntityVisuals.SelectedInteractive.SelectMany(
				entity => EntityVisuals[entity].AllInteractivePoints);
			//Loop through the interactive points of the selected entities available for guide creation.
			var newGuidePoints = new List<IInteractivePoint>();
			foreach (var interactivePoint in points)
			{
				var p = Canvas.Viewer.GetViewPoint(interactivePoint.Position.ToVector2()).ToPoint();
				// Points that already have a guide near them are not offered as new guides.
				if (e.Bounds.Contains(p) && !Guides.ExistsNear(interactivePoint.Position))
				{ newGuidePoints.Add(interactivePoint); }
			}

			// The marquee has become empty after choosing a mode, so previews are destroyed and
			// the mode is reset. If the mode was already None, the method falls through and the
			// switch does nothing.
			if (!viewGuides.Any() && !newGuidePoints.Any() && DecidedMarqueeSelectionMarker != GuideToolMarker.None)
			{
				Canvas.RequestChanges(new DestroyVisualPreviewParameter());
				DecidedMarqueeSelectionMarker = GuideToolMarker.None;
				return;
			}

			//Evaluate to see if we are going back and forth selecting both view guide markers AND available new guides.
			if (viewGuides.Any() && !newGuidePoints.Any() && DecidedMarqueeSelectionMarker == GuideToolMarker.Add)
			{
				DecidedMarqueeSelectionMarker = GuideToolMarker.Remove;
			}
			if (!viewGuides.Any() && newGuidePoints.Any() && DecidedMarqueeSelectionMarker == GuideToolMarker.Remove)
			{
				DecidedMarqueeSelectionMarker = GuideToolMarker.Add;
			}

			if (DecidedMarqueeSelectionMarker == GuideToolMarker.None)
			{
				//We only want to use the list that includes the first item the cursor touches.
				if (viewGuides.Any())
				{ DecidedMarqueeSelectionMarker = GuideToolMarker.Remove; }
				else if (newGuidePoints.Any())
				{ DecidedMarqueeSelectionMarker = GuideToolMarker.Add; }
			}

			switch (DecidedMarqueeSelectionMarker)
			{
				case GuideToolMarker.Add:
					Canvas.RequestChanges(GetGuidePreviewParameters(newGuidePoints.ToArray()));
					SetCursor(AddGuideCursor);
					break;
				case GuideToolMarker.Remove:
					// One translation per guide position lets each half of the X be drawn at every
					// guide from a single element.
					var newList = viewGuides.Select(p => SharpDX.Matrix3x2.Translation(p.Position.ToVector2())).ToList();
					_removeMarkerRenderDescription1.Element.MultipleRenders = newList;
					_removeMarkerRenderDescription2.Element.MultipleRenders = newList;
					_removeMarkerRenderDescription1.IsVisible = true;
					_removeMarkerRenderDescription2.IsVisible = true;
					Canvas.Render();
					SetCursor(NormalGuideTool.RemoveGuideCursorName);
					break;
				case GuideToolMarker.None:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public override void Cancel(ProfileData data = null)
		{
			// A visible marquee is dismissed on its own: it is hidden, capture and previews are
			// dropped, and the method returns without calling base.Cancel.
			if (SelectionMarquee.IsVisible)
			{
				SelectionMarquee.Hide();
				ReleaseMouseCapture(string.Empty);
				Canvas.RequestChanges(new DestroyVisualPreviewParameter());
				return;
			}
			base.Cancel(data);
		}

		protected abstract string GuideCursor { get; }

		protected abstract string AddGuideCursor { get; }

		protected static Point2d ConvertViewSpaceDisplacement(IEditor editor, IInteractivePoint interactivePoint) =>
			editor.Canvas.Viewer.GetCanvasVector(interactivePoint.ViewSpaceDisplacement).ToPoint2d();

		/// <summary>
		/// Maps a guide's visual property to the remove cursor of the tool kind that made it. Any
		/// other enum type, or an unlisted value, falls back to the normal tool's remove cursor.
		/// </summary>
		private static string GetRemoveGuideCursor(Enum property)
		{
			switch (property)
			{
				case GuideVisualProperty guideVisualProperty:
					switch (guideVisualProperty)
					{
						case GuideVisualProperty.Normal:
							return NormalGuideTool.RemoveGuideCursorName;
						case GuideVisualProperty.Angle:
							return AngleGuideTool.RemoveGuideCursor;
						case GuideVisualProperty.Tangent:
							return TangentGuideTool.RemoveGuideCursor;
						case GuideVisualProperty.Distance:
							return DistanceGuideTool.RemoveGuideCursor;
					}
					break;
			}
			return NormalGuideTool.RemoveGuideCursorName;
		}

		/// <summary>
		/// The distance is measured in view space from the tracked pointer to where canvas (0, 0)
		/// is drawn. Example: origin drawn at (100, 100) and pointer at (103, 104) gives a length
		/// of 5, which is near when GuidePointSize is 5 or more.
		/// </summary>
		protected bool IsNearOrigin =>
			(InputEventManager.TrackedPoint - Canvas.Viewer.GetViewPoint(0f, 0f).ToPoint()).Length <= GuidePointSize;

		protected void DetectAndPreview(ProfileData data = null)
		{
			// Hovering over an existing guide shows that guide kind's remove cursor.
			if (Guides.TryGet(InputEventManager.TrackedPoint) is { } visual)
			{
				SetCursor(GetRemoveGuideCursor(visual.Property));
				SetCursorTip(SelectionAssistant.ClosestInteractivePoint);
				// Normal and tangent tools stop here, so their previews are not updated while over
				// a guide; other tools go on to preview.
				if (this is (NormalGuideTool or TangentGuideTool)) { return; }
			}
			else if (SelectionAssistant.ClosestEntity == null && !IsNearOrigin)
			{
				SetCursor(string.Empty);
			}
			else
			{
				// Shows the add cursor when there is a point to add a guide at, or the origin is
				// close. Shows the plain guide cursor when only an entity is near.
				SetCursor(SelectionAssistant.ClosestInteractivePoint != null || IsNearOrigin
					? AddGuideCursor
					: GuideCursor);
			}

			SetCursorTip(SelectionAssistant.ClosestInteractivePoint);
			// With no detected point, an empty list is still sent, and Canvas_ChangesRequested
			// uses it to clear the old previews.
			var parameters = SelectionAssistant.ClosestInteractivePoint != null
				? GetGuidePreviewParameters(SelectionAssistant.ClosestInteractivePoint).ToList()
				: new List<GuideParameter>();
			Canvas.RequestChanges(parameters);
		}

		public IEnumerable<Profile> DetectAndPreviewProfiles
		{
			get
			{
				// Hover preview runs on any mouse move with both buttons released, whether no
				// modifier key is held or ModifierKeyState One, Two or Three applies to the Alt,
				// Shift and Ctrl keys.
				yield return new MouseProfile("DetectAndPreview", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
				yield return new ModifierMouseProfile("DetectAndPreview", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released,
					new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
				yield return new ModifierMouseProfile("DetectAndPreview", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released,
					new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile("DetectAndPreview", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released,
					new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.Three);
			}
		}

		protected abstract IEnumerable<GuideParameter>
			GetGuidePreviewParameters(params IInteractivePoint[] interactivePoints);

		/// <summary>
		/// Every selected point inside the bounds goes to addFunction, including points that
		/// already have a guide near them; addFunction decides what to do with each.
		/// </summary>
		protected void AddGuidesInBounds(Rect bounds, Action<IInteractivePoint> addFunction)
		{
			IEnumerable<IInteractivePoint> points = EntityVisuals.SelectedInteractive.SelectMany(
				entity => EntityVisuals[entity].AllInteractivePoints);
			foreach (var interactivePoint in points)
			{
				var p = Canvas.Viewer.GetViewPoint(interactivePoint.Position.ToVector2()).ToPoint();
				if (bounds.Contains(p))
				{ addFunction(interactivePoint); }
			}
		}

		protected void RemoveGuidesInBounds(Rect bounds)
		{
			// Iterates over a snapshot, because TryRemoveAt changes Guides during the loop.
			foreach (var guide in Guides.ToList())
			{
				var p = Canvas.Viewer.GetViewPoint(guide.Position.ToVector2()).ToPoint();
				if (bounds.Contains(p))
				{ Guides.TryRemoveAt(guide.Position); }
			}
		}

		protected abstract void AddOrRemoveGuides(ProfileData data);

		protected void AddOrRemoveGuidesFromMarqueeSelection(MarqueeSelecting state, Action<IInteractivePoint> addFunction)
		{
			// The bounds span from the drag's click point to the release point, and the marquee is
			// hidden at the same time.
			var markerBounds = SelectionMarquee.SelectAndHide(state.ClickPoint, InputEventManager.ReleasePoint);
			switch (DecidedMarqueeSelectionMarker)
			{
				case GuideToolMarker.Add:
					AddGuidesInBounds(markerBounds, addFunction);
					break;
				case GuideToolMarker.Remove:
					RemoveGuidesInBounds(markerBounds);
					break;
				case GuideToolMarker.None:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// The mode is reset and previews are destroyed before detection state is cleared and
			// detection runs again. This way hover feedback reflects the guides just added or
			// removed.
			DecidedMarqueeSelectionMarker = GuideToolMarker.None;
			Canvas.RequestChanges(new DestroyVisualPreviewParameter());
			Idle();
			ReleaseMouseCapture();
			SelectionAssistant.ClearDetectionState();
			SelectionAssistant.Detect();
			DetectAndPreview();
		}

		public IEnumerable<Profile> AddOrRemoveGuidesProfiles
		{
			get
			{
				yield return new MouseProfile("AddOrRemoveGuides", MouseEvent.MouseUp, MouseButton.Left);
				yield return new ModifierMouseProfile("DetectAndPreview", MouseEvent.MouseUp, MouseButton.Left,
					new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
				yield return new ModifierMouseProfile("DetectAndPreview", MouseEvent.MouseUp, MouseButton.Left,
					new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile("DetectAndPreview", MouseEvent.MouseUp, MouseButton.Left,
					new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.Three);
			}
		}

		protected override void Accept(ProfileData data = null)
		{
			AddOrRemoveGuides(data);
		}

		protected override bool CanAccept()
		{
			// Accepting needs a detected interactive point; Accept then hands off to the
			// subclass's AddOrRemoveGuides.
			return SelectionAssistant.ClosestInteractivePoint != null;
		}

		private void ActivateGuideTool(Type type)
		{
			// Picking the tool that is already active only shows a warning. Any other type is set
			// as the editing tool type.
			if (type == GetType())
			{
				UniformMessageBox.ShowWarning(EditingSource.EditorWindow, Presentation.Pattern.Properties.Resources.GuideToolAlreadyActiveWarning);
				return;
			}
			EditingSource.EditingToolType = type;
		}

		public RelayCommand<Type> ActivateGuideToolCommand =>
			_activateGuideToolCommand ?? (_activateGuideToolCommand = new RelayCommand<Type>(ActivateGuideTool));


		public virtual Visibility NormalGuideToolVisibility => Visibility.Visible;

		public virtual Visibility AngleGuideToolVisibility => Visibility.Visible;

		public virtual Visibility DistanceGuideToolVisibility => Visibility.Visible;

		public virtual Visibility TangentGuideToolVisibility => Visibility.Visible;

		private void EraseGuides()
		{
			Editor.Guides.Clear();
		}

		/// <summary>
		/// Erasing is enabled only while the editor has at least one guide.
		/// </summary>
		private bool CanEraseGuides() =>
			Editor.Guides.Any();

		public RelayCommand EraseGuidesCommand => _eraseGuidesCommand ?? (_eraseGuidesCommand = 
			new RelayCommand(EraseGuides, CanEraseGuides));

		public override void UpdateFromContextMenuClose()
		{
			// Hover feedback is refreshed after a context menu closes, since the pointer may have
			// moved.
			DetectAndPreview();
		}
	}
}
