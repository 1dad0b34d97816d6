using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation {
	[Obfuscation(Exclude = true)]
	public abstract class CreationTool : ContentTool {
		public static readonly string CreateId = "Create";
		public static readonly string ExitCreateId = "ExitCreate";
		public static readonly string MutateId = "Mutate";
		public static readonly string DeselectId = "Deselect";
		public static readonly string EnableSnappingId = "EnableSnapping";
		public static readonly string DisableSnappingId = "DisableSnapping";
		public static readonly string PositionTrackingId = "PositionTracking";
		public static readonly string SnapHandleId = "SnapHandle";
		public static readonly string SnapCreateId = "SnapCreate";
		public static readonly string ConstrainedMutateId = "ConstrainedMutate";
		public static readonly string ConstrainedClickId = "ConstrainedClick";
		public static readonly string CancelDeleteId = "CancelDelete";


		protected EntityVisual Visual;
		private bool _isCreating;
		private List<IVisualHandle> _snappingHandles;
		private Point _lastViewPoint;
		private Point2d _lastCanvasPoint;
		private Point2d _lastCanvasSnapPoint;
		private SnappingScheme _snappingScheme;

		public bool IsCreating {
			get { return _isCreating; }
			set {
				_isCreating = value;
				RaisePropertyChanged(() => IsCreating);
			}
		}

		protected override void OnCloseRequested(CloseToolEventArgs e) {
			// Closing while drawing only cancels the shape in progress; a second close request
			// then closes the tool.
			if (IsCreating) {
				Cancel(null);
			} else {
				base.OnCloseRequested(e);
			}
		}

		protected Point2d InitialCreationPoint { get; set; }
		protected Point2d LastCreatedPoint { get; set; }

		protected Point LastViewPoint { get { return _lastViewPoint; } }
		protected Point2d LastCanvasPoint { get { return _lastCanvasPoint; } set { _lastCanvasPoint = value; } }
		protected Point2d LastCanvasSnapPoint { get { return _lastCanvasSnapPoint; } set { _lastCanvasSnapPoint = value; } }

		protected SnappingScheme SnappingScheme {
			get { return _snappingScheme; }
			private set {
				_snappingScheme = value;
				RaisePropertyChanged(() => SnappingScheme);
			}
		}

		/*
		 * Create a new creation tool.
		 *
		 * Deselects all geometry before the tool is used.
		 *
		 * If undo-redo is done with this tool, we need to invoke `ResetSnappingHandles`, since the intersections may have changed.
		 */

		protected CreationTool(IToolHost host, Branch branch) : base(host, branch) {
			IsCreating = false;
			host.DeselectAll();
			host.UndoRedo.Undid += UndoRedo_Undid;
			host.UndoRedo.Redid += UndoRedo_Redid;
			host.CanvasManager.StrokeThicknessChanged += CanvasManager_StrokeThicknessChanged;
		}

		private void UpdateHandles() {
			if (_snappingHandles == null) {
				return;
			}
			foreach (var handle in _snappingHandles.OfType<GeometryHandle>()) {
				Host.CanvasManager.UpdateHandleDisplay(handle);
			}
		}

		private void CanvasManager_StrokeThicknessChanged(object sender, EventArgs e) {
			UpdateHandles();
		}

		private void UndoRedo_Undid(object sender, EventArgs e) {
			ResetSnappingHandles();
		}

		private void UndoRedo_Redid(object sender, EventArgs e) {
			ResetSnappingHandles();
		}

		/*
		 * Cancels the pending pattern operation and removes the visual for the tool.
		 */

		protected virtual void CancelOperation() {
			if (!IsCreating) {
				return;
			}
			// The pending pattern operation is cancelled before the temporary visual is removed.
			Host.PatternManager.Cancel();
			Host.RemoveVisual(Visual);
			IsCreating = false;
			Host.SetViewCursor("");
		}

		public override void Cancel(ProfileData data) {
			if (IsCreating) {
				CancelOperation();
			} else {
				base.Cancel(data);
			}
		}

		/*
		 * Tools should always supply CreationPoints, which are the points that will be used
		 * to generate the new entity.
		 */

		/// <summary>
		/// Override this, return the points for new creation.
		/// </summary>
		/// <returns></returns>
		protected abstract IEnumerable<Point2d> GetCreationPoints();

		/*
		 * Override this to return the layer to be used for point creation.
		 *
		 * By default, this is the process layer of the editing source, or its reference layer if there is none.
		 */

		/// <summary>
		/// Returns the layer to be used for point creation.
		/// </summary>
		/// <returns></returns>
		protected virtual Layer GetLayer() {
			return Host.EditingSource.ProcessLayer ?? Host.EditingSource.ReferenceLayer;
		}

		/*
		 * Given a set of points (from GetCreationPoints), this generates a coordinate source with absolute coordinates on the layer from GetLayer.
		 */

		/// <summary>
		/// Returns the source that the tool should use for creation.
		/// </summary>
		/// <param name="points">Points to create.</param>
		/// <returns></returns>
		protected virtual CreationSource GetSource(IEnumerable<Point2d> points) {
			return new CoordinateCreationSource(Visual, GetLayer(), points.ToList().AsReadOnly(), CoordinateMode.Absolute);
		}

		/*
		 * Runs when the creation state is first entered.
		 *
		 * This records the point, deselects everything, gathers all the points, generates the source and entity, and adds the visual to the canvas.
		 *
		 * At the end, we set the cursor type if snapping is off.
		 */

		protected virtual void EnterCreation(Point2d point) {
			InitialCreationPoint = point;
			LastCreatedPoint = point;
			Host.DeselectAll();
			Host.ValidateProcessTool(ElementType);
			IEnumerable<Point2d> points = GetCreationPoints();
			CreationSource source = GetSource(points);
			Entity entity = MakeEntity(source);
			Visual = Host.AddVisual(entity, true, true);
			// The visual in progress must not be culled while its points move beyond the current
			// view.
			Visual.IsCullable = false;
			Host.OnSelectedChanged();
			IsCreating = true;
			// The crosshair cursor is set only without snapping, so the snap-search cursor is not
			// replaced.
			if (SnappingScheme == SnappingScheme.None) {
				Host.SetViewCursor(Cursors.Cross);
			}
		}

		/*
		 * Continues the creation at the point selected.
		 *
		 * By default, this records the point and exits creation.
		 */
		protected virtual void ContinueCreation(Point point, Point2d canvasPoint) {
			LastCreatedPoint = canvasPoint;
			ExitCreation(canvasPoint);
		}

		/*
		 * Concludes the creation by resetting the IsCreating flag.
		 */

		protected virtual void ExitCreation(Point2d point) {
			IsCreating = false;
			// The view cursor is reset only when snapping is off; otherwise the snap cursor stays.
			if (_snappingHandles == null) {
				Host.SetViewCursor("");
			}
		}

		/*
		 * This replaces the visual of the creation source with the created entity.
		 */

		protected override void AddToHost(object state, Entity entity) {
			var source = (CreationSource)state;
			// The temporary creation visual is replaced by the final entity, and the snapping
			// handles are rebuilt so the new geometry can be snapped to.
			Host.ReplaceVisual(source.Visual, entity, true).SetHandleCursors(null);
			ResetSnappingHandles();
			Host.FocusView();
		}

		/*
		 * Primary hook for creating.
		 *
		 * If IsCreating is true, this continues the creation.
		 * Otherwise, this enters creation mode at the tracked position.
		 */
		protected virtual void Create(ProfileData data) {
			Point point = Host.TrackedPosition;
			Point2d canvasPoint = Host.CanvasManager.GetPosition(point);
			if (IsCreating) {
				ContinueCreation(point, canvasPoint);
			} else {
				EnterCreation(canvasPoint);
			}
		}

		/*
		 * Exits creation mode if we're in creation mode.
		 */

		protected virtual void ExitCreate(ProfileData data) {
			if (!IsCreating) {
				return;
			}
			Point point = Host.ReleasedPoint;
			Point2d canvasPoint = Host.CanvasManager.GetPosition(point);
			ExitCreation(canvasPoint);
		}

		/*
		 * When the points are being moved, mutate the current state to reflect their movement.
		 */

		protected virtual bool ForceVisualMutation(Point point) {
			_lastViewPoint = point;
			_lastCanvasPoint = Host.CanvasManager.GetPosition(point);
			foreach (var handle in MutationHandles) {
				handle.InvokeVisualMutator(LastCanvasPoint);
			}
			return true;
		}

		/*
		 * This does the movement around for the cursor placement.
		 * 
		 * As the cursor moves around, the visual is mutated.
		 */

		protected virtual bool MutateVisual(ProfileData data) {
			return IsCreating && ForceVisualMutation(Host.TrackedPosition);
		}

		/*
		 * Deselects everything if IsCreating is false.
		 */

		protected virtual void Deselect(ProfileData data) {
			if (IsCreating) {
				return;
			}
			Host.DeselectAll();
		}

		protected Point2d GetLastMutationPoint() {
			// While snapping, the last snapped point is the point that counts, not the raw cursor
			// position.
			return SnappingScheme != SnappingScheme.None ? LastCanvasSnapPoint : LastCanvasPoint;
		}

		/*
		 * This does the snapping work necessary to find the nearest snapping handles.
		 */

		private IVisualHandle[] GetNearestHandles(Point point) {
			var minDistance = double.PositiveInfinity;
			var nearestHandles = new List<IVisualHandle>();
			foreach (IVisualHandle h in _snappingHandles) {
				// Fill and stroke are restored on every handle each pass, so the highlight from
				// the previous cursor position is cleared before a new handle is chosen.
				h.RestoreFill();
				h.RestoreStroke();
				Point screenPos = Host.CanvasManager.GetViewPosition(h.Point);
				double d = (point - screenPos).Length;

				// If the handle is far away, hide it from display, unconditionally, if it's not a guide.
				if (d > Host.SnappingTolerances.Visibility && !(h is GuideVisual)) {
					h.Hide();
					continue;
				}
				// Otherwise, show it and collect the nearest handles.
				h.Show();
				// Only handles within the snapping tolerance that are no farther than the best so
				// far (within 0.001 view units) can join the nearest set, so handles at equal
				// distance pile up together instead of the first one winning.
				if (d > Host.SnappingTolerances.Snapping || (d >= minDistance + 0.001)) {
					continue;
				}

				// Clear the nearest handles if this one is at a different position.
				if (nearestHandles.Count > 0) {
					Point nearestPosition = Host.CanvasManager.GetViewPosition(nearestHandles[0].Point);
					// Handles less than 0.001 view units apart count as one position, such as a
					// shared end point of two entities. A strictly closer handle at another
					// position replaces the whole set, because minDistance only grows when a later
					// handle is at least 0.001 farther.
					if ((screenPos - nearestPosition).Length > .001) {
						nearestHandles.Clear();
					}
				}
				minDistance = d;
				nearestHandles.Add(h);
			}

			return nearestHandles.ToArray();
		}

		private static bool IsStartHandle(IVisualHandle handle) {
			var gh = handle as GeometryHandle;
			return gh != null && gh.PointType == GeometryPointType.Start;
		}

		private static bool IsPointHandle(IVisualHandle handle) {
			var gh = handle as GeometryHandle;
			return gh != null && gh.PointType == GeometryPointType.Point;
		}

		private static bool IsEndHandle(IVisualHandle handle) {
			var gh = handle as GeometryHandle;
			return gh != null && gh.PointType == GeometryPointType.End;
		}

		private static IVisualHandle SelectHandleByType(IList<IVisualHandle> handles) {
			if (handles.Count == 0) {
				return null;
			}
			// When several handles share the nearest position, a start point wins over a plain
			// point, which wins over an end point. Any other handle type is used only when none of
			// these is present.
			if (handles.Any(IsStartHandle)) {
				return handles.First(IsStartHandle);
			}
			if (handles.Any(IsPointHandle)) {
				return handles.First(IsPointHandle);
			}
			if (handles.Any(IsEndHandle)) {
				return handles.First(IsEndHandle);
			}
			return handles[0];
		}

		private Point2d GetNearestHandlePosition(Point point) {
			IVisualHandle[] nearest = GetNearestHandles(point);
			if (nearest.Length == 0) {
				// With no handle in range, the nearest guide point is used if there is one, and
				// otherwise the raw cursor position, so snapping never leaves the point unset.
				var pos = SnappingManager.GetNearestGuidePoint(Host, point);
				return pos ?? Host.CanvasManager.GetPosition(point);
			}
			IVisualHandle selected = SelectHandleByType(nearest);
			// The chosen handle is highlighted only while not creating; during creation the
			// snapped point moves the mutation handles instead.
			if (!IsCreating) {
				selected.SetFill(Brushes.SteelBlue);
				selected.SetStroke(Brushes.SlateGray);
			}

			return selected.Point;
		}

		private static IEnumerable<IVisualHandle> AllHandles(EntityVisual visual) { return visual.Handles; }

		private static bool CanSnap(IVisualHandle handle) { return handle.CanSnap; }

		private IEnumerable<GeometryHandle> GetImpracticalHandles() {
			if (Visual == null) {
				yield break;
			}
			if (!IsCreating) {
				yield break;
			}
			var handles = MutationHandles.ToArray();
			if (handles.Length == 0) {
				yield break;
			}
			// While creating, the handles that the snapping rules call impractical for the first
			// mutation handle are excluded, along with every mutation handle after the first, so
			// the shape being drawn cannot snap to its own moving points.
			IEnumerable<GeometryHandle> impractical = GeometryHandleSnappingRules.GetImpracticalHandles(Visual, handles[0]);
			foreach (GeometryHandle h in impractical) {
				yield return h;
			}
			foreach (GeometryHandle h in handles.Skip(1)) {
				yield return h;
			}
		}

		private void ShowHandleCanvases() {
			foreach (EntityVisual visual in Host.Visuals.Interactable) {
				visual.ShowHandles();
			}
		}

		/*
		 * Gets the last mutation handle at an end point, which the tangent and perpendicular handles start from.
		 */

		private IVisualHandle GetEndMutationHandle() {
			if (!IsCreating || MutationHandles == null) {
				return null;
			}
			// Tangent and perpendicular handles start from the last end-point mutation handle; the
			// result is null when not creating or when no such handle exists.
			return 
				(MutationHandles.LastOrDefault(h => h.PointType == GeometryPointType.End));
		}

		/*
		 * This method establishes the snapping handles, which are the shapes added to the canvas that have snapping code.
		 */

		private void SetupSnappingHandles() {
			IVisualHandle endHandle = GetEndMutationHandle();
			IEnumerable<IVisualHandle> intersections = SnappingManager.MakeIntersectionHandles(Host, new[] {Visual});
			IEnumerable<IVisualHandle> tangents = SnappingManager.MakeTangentHandles(Host, endHandle);
			IEnumerable<IVisualHandle> perpendiculars = SnappingManager.MakePerpendicularHandles(Host, endHandle);
			// Every interactable handle except the mutation handles is hidden first;
			// GetNearestHandles then shows again only the ones near the cursor.
			IVisualHandle[] spareHandles =
				Host.Visuals.Interactable
					.SelectMany(AllHandles)
					.Except(MutationHandles)
					.ToArray();
			foreach (IVisualHandle h in spareHandles) {
				h.Hide();
			}
			// Snapping candidates are the snappable spare handles, minus the impractical ones,
			// plus generated intersection, tangent and perpendicular handles and the host guides.
			_snappingHandles = spareHandles
				.Where(CanSnap)
				.Except(GetImpracticalHandles())
				.Concat(intersections)
				.Concat(tangents)
				.Concat(perpendiculars)
				.Concat(Host.Guides)
				.ToList();
			// Only SnappableHandle instances own an overlay shape; ClearSnappingHandles removes
			// the same set, so the two loops must stay matched.
			foreach (var h in _snappingHandles.OfType<SnappableHandle>()) {
				Host.AddCanvasOverlay(h.Shape);
			}
			UpdateHandles();
			ShowHandleCanvases();
			// The scheme is set to Handle before SnapHandle runs, because SnapHandle does nothing
			// under any other scheme.
			SnappingScheme = SnappingScheme.Handle;
			SnapHandle(null);
		}

		private void ClearSnappingHandles() {
			// A None scheme means there is nothing to tear down, which makes this safe to call
			// again from Cleanup.
			if (_snappingScheme == SnappingScheme.None) {
				return;
			}
			SnappingScheme = SnappingScheme.None;
			foreach (EntityVisual visual in Host.Visuals.Interactable) {
				visual.HideHandles(true);
				foreach (GeometryHandle h in visual.Handles.ToArray()) {
					// These need to be hidden, the rest can go visible.
					if (SnappingHandle.Is(h)) {
						h.Hide();
					} else {
						h.Show();
						h.RestoreFill();
						h.RestoreStroke();
					}
				}
			}
			foreach (var h in _snappingHandles.OfType<SnappableHandle>()) {
				Host.RemoveCanvasOverlay(h.Shape);
			}
			_snappingHandles.Clear();
			_snappingHandles = null;
		}

		/*
		 * Reset the snapping handles.
		 *
		 * This is called after undo, redo and creation, since the set of snapping handles may have changed.
		 */

		protected void ResetSnappingHandles() {
			// Reset only runs when snapping is active with at least one handle, so undo, redo or a
			// finished creation never turns snapping on.
			bool have = _snappingHandles != null && _snappingHandles.Count > 0;
			if (!have) {
				return;
			}

			ClearSnappingHandles();
			SetupSnappingHandles();
		}

		protected virtual void TrackPosition(ProfileData data) {
			_lastViewPoint = Host.TrackedPosition;
			_lastCanvasPoint = Host.CanvasManager.GetPosition(_lastViewPoint);
		}

		/*
		 * This is non-private so it can be more generically used.
		 */

		protected virtual bool SnapHandle() {
			if (_snappingScheme != global::Quaneren.Presentation.Core.PatternEditing.Tools.SnappingScheme.Handle) {
				return false;
			}

			_lastCanvasSnapPoint = GetNearestHandlePosition(_lastViewPoint);
			// With nothing to mutate, the tracked position is refreshed instead and false reports
			// that no visual changed.
			if (!IsCreating || !MutationHandles.Any()) {
				TrackPosition(null);
				return false;
			}
			foreach (var handle in MutationHandles) {
				handle.InvokeVisualMutator(_lastCanvasSnapPoint);
			}
			return true;
		}

		private void SnapHandle(ProfileData data) {
			_lastViewPoint = Host.TrackedPosition;
			_lastCanvasPoint = Host.CanvasManager.GetPosition(_lastViewPoint);
			SnapHandle();
		}

		private void SnapCreate(ProfileData data) {
			// A Ctrl-click can arrive before the Ctrl key-down action has set up snapping, so
			// snapping is enabled here first.
			if (_snappingHandles == null || _snappingHandles.Count == 0) {
				EnableSnappingMode(null);
			}
			_lastViewPoint = Host.TrackedPosition;
			_lastCanvasPoint = Host.CanvasManager.GetPosition(_lastViewPoint);
			_lastCanvasSnapPoint = GetNearestHandlePosition(_lastViewPoint);

			if (IsCreating) {
				ContinueCreation(_lastViewPoint, _lastCanvasSnapPoint);
			} else {
				EnterCreation(_lastCanvasSnapPoint);
			}

			// Creation changes the geometry, so the snapping handles are rebuilt to include the
			// new or changed entity.
			ResetSnappingHandles();
		}

		protected virtual void EnableSnappingMode(ProfileData data) {
			SetupSnappingHandles();
			Host.SetViewCursor(Host.GetCursor("Resources/Cursors/SnapSearch.cur"));
			_lastCanvasSnapPoint = GetNearestHandlePosition(_lastViewPoint);
			foreach (var handle in MutationHandles) {
				// The mutation handle collection may hold null entries here, which are skipped.
				handle?.InvokeVisualMutator(_lastCanvasSnapPoint);
			}
		}

		protected virtual void DisableSnappingMode(ProfileData data) {
			// If we haven't already disabled the snapping scheme in SnapCreate (which disables it and moves the input on to creation), we need to do it here again.
			if (SnappingScheme != SnappingScheme.Handle) {
				return;
			}
			ClearSnappingHandles();
			// On leaving snapping, the mutation handles jump back to the unsnapped cursor position
			// so the shape follows the real pointer again.
			if (IsCreating && MutationHandles.Any()) {
				foreach (var handle in MutationHandles) {
					handle.InvokeVisualMutator(_lastCanvasPoint);
				}
				Host.SetViewCursor(Cursors.Cross);
			} else {
				Host.SetViewCursor("");
			}
		}

		protected EntityVisual GetVisualFromSnapPoint(Point2d point) {
			// Matching uses a 1e-12 radius, so only a snapping handle at the exact snap point is
			// found. This needs snapping to be active, since the handle list is null otherwise.
			IVisualHandle handle = _snappingHandles.FirstOrDefault(h => h.Point.IsWithinCircle(point, 1e-12));
			return handle?.Visual;
		}

		protected virtual void ConstrainedMutate(ProfileData obj) {
			if (!IsCreating) {
				return;
			}
			// The constraint is measured from the last created point, not the initial one, so each
			// new segment is locked to horizontal or vertical on its own.
			Point pointFromInitialCreationPoint = GetConstrainedMutationPoint(Host.CanvasManager.GetViewPosition(LastCreatedPoint), Host.TrackedPosition);
			ForceVisualMutation(pointFromInitialCreationPoint);
		}

		protected virtual void ConstrainedClick(ProfileData obj) {
			Point trackedPoint = Host.TrackedPosition;
			if (IsCreating) {
				Point pointFromInitialCreationPoint = GetConstrainedMutationPoint(Host.CanvasManager.GetViewPosition(LastCreatedPoint), trackedPoint);
				ContinueCreation(trackedPoint, Host.CanvasManager.GetPosition(pointFromInitialCreationPoint));
			} else {
				EnterCreation(Host.CanvasManager.GetPosition(trackedPoint));
			}
		}

		/// <summary>
		/// This keeps the larger axis movement and locks the other axis to the reference point. For
		/// example, reference (10,10) and cursor (50,20) give dx 40 &gt; dy 10, so the result is
		/// (50,10). On a tie the line becomes vertical.
		/// </summary>
		public static Point GetConstrainedMutationPoint(Point referencePoint, Point mutationPoint) {
			var dx = Math.Abs(mutationPoint.X - referencePoint.X);
			var dy = Math.Abs(mutationPoint.Y - referencePoint.Y);
			var isHorizontal = (dx > dy);
			return new Point(
				!isHorizontal ? referencePoint.X : mutationPoint.X,
				!isHorizontal ? mutationPoint.Y : referencePoint.Y);
		}

		private void CancelDelete(ProfileData data) {
			if (IsCreating) {
				CancelOperation();
			} else {
				Host.RemoveSelectedVisuals();
			}
		}

		/*
		 * This stops the tool and resets it's various pieces; functionally removing it but leaving the geometry in the view.
		 */

		public override void Cleanup() {
			base.Cleanup();

			ClearSnappingHandles();
			foreach (EntityVisual visual in Host.Visuals) {
				visual.RestoreHandleCursors();
			}
			Host.SetViewCursor("");
			// The handlers are detached so that a tool that has been cleaned up no longer reacts
			// to host undo, redo or stroke-width changes.
			Host.UndoRedo.Undid -= UndoRedo_Undid;
			Host.UndoRedo.Redid -= UndoRedo_Redid;
			Host.CanvasManager.StrokeThicknessChanged -= CanvasManager_StrokeThicknessChanged;
		}

		/// <summary>
		/// Each action id maps to one or more input profiles. Create and ExitCreate differ only in
		/// which mouse button state is pressed, and Ctrl and Shift variants are registered under
		/// their own ids.
		/// </summary>
		public override IEnumerable<Profile> GetProfiles(string id) {
			if (id == CreateId) {
				yield return new MouseProfile(CreateId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
			}

			if (id == ExitCreateId) {
				yield return new MouseProfile(ExitCreateId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
			}

			if (id == MutateId) {
				yield return new MouseProfile(MutateId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
				yield return new MouseProfile(MutateId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
			}

			if (id == DeselectId) {
				yield return new MouseProfile(DeselectId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
			}

			if (id == EnableSnappingId) {
				yield return new KeyProfile(EnableSnappingId, Key.LeftCtrl, KeyState.Down, false);
				yield return new KeyProfile(EnableSnappingId, Key.RightCtrl, KeyState.Down, false);
			}

			if (id == DisableSnappingId) {
				yield return new KeyProfile(DisableSnappingId, Key.LeftCtrl, KeyState.Up, false);
				yield return new KeyProfile(DisableSnappingId, Key.RightCtrl, KeyState.Up, false);
			}

			if (id == PositionTrackingId) {
				yield return new MouseProfile(PositionTrackingId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
			}

			if (id == SnapHandleId) {
				yield return new ModifierMouseProfile(SnapHandleId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
			}

			if (id == SnapCreateId) {
				yield return new ModifierMouseProfile(SnapCreateId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
			}

			if (id == ConstrainedMutateId) {
				yield return new ModifierMouseProfile(ConstrainedMutateId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
			}

			if (id == ConstrainedClickId) {
				yield return new ModifierMouseProfile(ConstrainedClickId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
			}

			if (id == CancelDeleteId) {
				yield return new KeyProfile(CancelDeleteId, Key.Delete, KeyState.Down, false);
			}
		}

		public override IEnumerable<string> ActionIds {
			get {
				yield return DeselectId;
				yield return CreateId;
				yield return ExitCreateId;
				yield return MutateId;
				yield return EnableSnappingId;
				yield return DisableSnappingId;
				yield return PositionTrackingId;
				yield return SnapHandleId;
				yield return SnapCreateId;
				yield return ConstrainedMutateId;
				yield return ConstrainedClickId;
				yield return CancelDeleteId;
			}
		}

		public override Action<ProfileData> GetAction(string id) {
			if (id == CreateId) {
				return Create;
			}
			if (id == ExitCreateId) {
				return ExitCreate;
			}
			if (id == MutateId) {
				return d => MutateVisual(d);
			}
			if (id == DeselectId) {
				return Deselect;
			}
			if (id == EnableSnappingId) {
				return EnableSnappingMode;
			}
			if (id == DisableSnappingId) {
				return DisableSnappingMode;
			}
			if (id == PositionTrackingId) {
				return TrackPosition;
			}
			if (id == SnapHandleId) {
				return SnapHandle;
			}
			if (id == SnapCreateId) {
				return SnapCreate;
			}
			if (id == ConstrainedMutateId) {
				return ConstrainedMutate;
			}
			if (id == ConstrainedClickId) {
				return ConstrainedClick;
			}
			if (id == CancelDeleteId) {
				return CancelDelete;
			}
			// An id missing from ActionIds has no action, and this throws instead of returning
			// null.
			throw new InvalidOperationException("No action for input id: " + id);
		}

		/*
		 * Return the type of the object that this tool generates.
		 */

		public abstract Type ElementType { get; }

		/*
		 * These are the mutation handles, which are moved to follow the cursor while creating.
		 */

		protected abstract IEnumerable<GeometryHandle> MutationHandles { get; }
		protected override bool CanAccept() { return true; }

		/*
		 * Override this to create your entity from the given source.
		 */

		/// <summary>
		/// Overridden by derived classes.
		/// </summary>
		/// <param name="state"></param>
		/// <returns></returns>
		protected abstract Entity MakeEntity(object state);
	}
}
