namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Curves.Bezier {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Media;

	using Quaneren.Core;
	using Quaneren.Core.Entities;
	using Quaneren.Core.Geometry;
	using Quaneren.Core.Mathematics;
	using Quaneren.Presentation.Core;
	using Quaneren.Presentation.Core.GeometryBuilders;
	using Quaneren.Presentation.Core.GeometryBuilders.Curves;
	using Quaneren.Presentation.Core.GeometryBuilders.Lines;
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.PatternEditing;
	using Quaneren.Presentation.Core.PatternEditing.DataSources;
	using Quaneren.Presentation.Core.PatternEditing.Tools;
	using Quaneren.Presentation.Core.PatternEditing.Tools.Creation;
	using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Curves;
	using Quaneren.Presentation.Core.Properties;
	using Quaneren.Presentation.Core.VisualModel;
	using Quaneren.Presentation.Core.VisualModel.Handles;

	[Obfuscation(Exclude = true)]
	public sealed class Tool: MultiPointCreationTool {

		#region IRibbonTool Members

		public override string Name{
			get{
				return Resources.BezierCreationTool;
			}
		}

		#endregion

		public override string Description{
			get {
				return Resources.BezierCreationToolDescription;
			}
		}

		public override Type ElementType {
			get {
				return typeof(BezierEntity);
			}
		}

		private Point _lastClickPoint;

		private ToolPanelView _view;

		public override object View {
			get {
				return _view ?? (_view = new ToolPanelView { DataContext = this });
			}
		}

		public override string ImageName {
			get {
				return "Bezier";
			}
		}

		public Tool(IToolHost host, Branch branch)
			: base(host, branch) {
		}

		/// <summary>
		/// The internal set of points.
		/// </summary>
		private readonly List<Point2d> _points = new List<Point2d>();

		/// <summary>
		/// The two X and Y doubles that hold the bound values for the text boxes.
		/// </summary>
		private double? _x, _y;

		private void SetPoint(Point2d point) {
			_x = point.X;
			_y = point.Y;
			RaisePropertyChanged(() => this.X);
			RaisePropertyChanged(() => this.Y);
		}

		/// <summary>
		/// The tool is being cancelled. Resets the UI to the creation values.
		/// </summary>
		public override void Cancel(ProfileData data) {
			// If we are still in an active selection, then we want to
			// restore the last selected point instead of the last known
			// canvas point.
			if(Host.Visuals.SelectedInteractable.Count() == 1) {
				SetPoint(GetLastMutationPoint());
			}
			// If not, we just want to leave them as is.
			base.Cancel(data);
		}

		#region PatternTool_Creation_MultiPointCurve Members

		/// <summary>
		/// Gets the initial creational points that occur on entering creation mode:
		/// the first point and a second point just to the right of it.
		/// </summary>
		protected override IEnumerable<Point2d> GetCreationPoints() {
			yield return InitialCreationPoint;
			// The second point is offset by 0.002 so the first segment never has zero length.
			yield return InitialCreationPoint + new Point2d(0.002, 0);
		}

		/// <summary>
		/// Makes a polyline entity from the passed layer and set of points.
		/// </summary>
		private static Entity MakePolyEntity(Layer layer, IEnumerable<Point2d> points) {
			return new PolyEntity(layer, new List<Layer>().AsReadOnly(), points, null, new DynamicEntityCollection().AsReadOnly());
		}

		/// <summary>
		/// Makes a Bezier entity from the passed layer and points.
		/// </summary>
		private Entity MakeBezierEntity(Layer layer, IEnumerable<Point2d> points) {
			// While creating, the last point is still moving with the mouse, so the curve is
			// extended and its end reshaped; once creation is done the plain spline conversion is
			// used.
			if(IsCreating) {
				// We need to add additional points to the curve while it's being created ...
				var pointList = points.ToList();
				// We need to pretend we have an extra point beyond the last, but don't want
				// a zero-distance between the last two, so we take a tiny step along the tangent
				// at the end of the curve and add it to the last point.
				var tangent = new Spline2d(pointList, false).TangentAtEnd() * 1e-05;
				var next = pointList.Last() + tangent;
				// Add the dummy point to the very end.
				pointList.Add(next);
				// Create a new spline through all points, including the dummy one.
				var spline = new SplineEntity(layer, new List<Layer>().AsReadOnly(), new Spline2d(pointList, false), null, new DynamicEntityCollection().AsReadOnly());
				// Pull out the bezier group ..., change the last point so that it's mirrored:
				var group = (BezierGroupEntity)new EntityToBezierConverter().Convert(spline).First();
				var convPoints = group.ControlPoints.ToArray();
				// The handle before the defining point.
				var h1 = convPoints.Length - 5;
				// The defining point, which the handle is mirrored about.
				var p = convPoints.Length - 4;
				// The handle after the defining point, which gets mirrored.
				var p2 = convPoints.Length - 3;
				// The point after it, which is collapsed onto the defining point.
				var end = convPoints.Length - 2;
				// Perform the mirroring ...
				convPoints[p2] = convPoints[h1].RotateAbout(convPoints[p], Math.PI);
				// The control point after the mirrored handle is collapsed onto the defining
				// point, so the dummy segment past the last real point has no visible length.
				convPoints[end] = convPoints[p];
				// Make a copy of the group with the changed control points.
				return group.WithGeometry(new BezierGroup2d(convPoints));
			}
			// When we're not creating, we just convert the spline through the points into a bezier group ..
			{
			var spline = new SplineEntity(layer, new List<Layer>().AsReadOnly(), new Spline2d(points, false), null, new DynamicEntityCollection().AsReadOnly());
				// Get the converted bezier group ..
				return new EntityToBezierConverter().Convert(spline).First();
			}
		}

		/// <summary>
		/// This is only for visual stuff now, not the actual creation. Since this might happen during MutateVisual, or after creation
		/// has finished (when it does a final visual update) we have to check what kind of entity they are ..
		/// </summary>
		protected override Entity MakeEntity(object state) {
			var source = (CoordinateCreationSource)state;
			// We always have at least the first point to make something ....
			if (source.Points.Count >= 4)
				return MakeBezierEntity(source.Layer, source.Points);
			else
				return MakePolyEntity(source.Layer, source.Points);
		}

		/// <summary>
		/// Entry point for the creation, since it takes two clicks to create we store data in the
		/// internal point list.
		/// </summary>
		protected override void EnterCreation(Point2d point) {
			base.EnterCreation(point);
			// Add our first point ...
			_points.Clear();
			_points.Add(point);
			RaisePropertyChanged(() => this.PointCount);
			this.CurrentCoordinateMode = CoordinateMode.Absolute;
		}

		/// <summary>
		/// Recreates the visual being created.
		/// </summary>
		private void ReconstructVisual() {
			var layer = GetLayer();
			// Below four points the live mouse point is appended so the preview reaches the
			// cursor; from four points on the curve is built from the stored points only.
			var entity = _points.Count < 4 ? 
				MakePolyEntity(layer, _points.Concat(new Point2d[] {GetLastMutationPoint() })) : 
				MakeBezierEntity(layer, _points);
			Visual = Host.ReplaceVisual(Visual, entity, true);
		}

		/// <summary>
		/// Adds the passed canvas point to our internal track of points, constructs a visual out of it.
		/// </summary>
		private void AddPoint(Point2d canvasPoint) {
			// Remember ..
			_points.Add(canvasPoint);
			LastCreatedPoint = canvasPoint;
			ReconstructVisual();
			RaisePropertyChanged(() => this.PointCount);
		}

		/// <summary>
		/// Continues the creation of the polyline, as often as it is clicked.
		/// </summary>
		protected override void ContinueCreation(Point point, Point2d canvasPoint) {
			// For snapping there are a few conditions we don't want to meet.
			if (this.SnappingScheme != SnappingScheme.None) {
				// The last point must not have been the last snap point, if it was 
				// then we don't want to try to add a point at that location again.
				if (_points.Last() == LastCanvasSnapPoint) {
					return;
				}					
			}
			else {
				// Ignore points that are too close to the last point we created. This is 
				// only when we're not using a snapping scheme, because otherwise the snapped
				// points need to mirror this threshold to the scheme we're snapping to -- in
				// the snapping case, we handle this elsewhere (SnapHandle).
				if ((point - _lastClickPoint).Length <= GeometryHandle.DefaultSize.Width) {
					return;
				}
			}
			AddPoint(canvasPoint);
			// The click point is updated only when a point was added, so ignored clicks do not
			// move the reference.
			_lastClickPoint = point;
		}

		/// <summary>
		/// Ends the creation of the polyline. Reverts the visual back to the original so that we can record the 
		/// creation.
		/// </summary>
		protected override void ExitCreation(Point2d point) {
			base.ExitCreation(point);
			// If we only have one point, then we're reverting back to the original state, which means the entire creation
			// operation has to be wiped out without anything really being recorded. To do this, we just remove the visual.
			if (_points.Count < 2) {
				Host.RemoveVisual(Visual);
				return;
			}
			// Record our visual, what it has become.
			Host.UndoRedo.Record(new[] { Visual });
			// Add it as an entity.
			Host.PatternManager.Add(GetSource(_points), MakeEntity, AddToHost, true);
			// End the recording.
			Host.UndoRedo.Stop(Resources.CreatedBezierElement);
			// We are not creating anymore.
			Visual = null;
			// For the final coordinates, take the current mouse position on the canvas.
			SetPoint(Host.CanvasManager.GetPosition(Host.GetCurrentMousePosition()));
			// The points are cleared only after the entity source is built from them.
			_points.Clear();
			RaisePropertyChanged(() => this.PointCount);
		}

		/// <summary>
		/// Creation is about to happen.
		/// </summary>
		protected override void Create(ProfileData data) {
			base.Create(data);
			_lastClickPoint = Host.ClickedPoint;
		}

		#endregion

		/// <summary>
		/// Called when we select the tool from the ribbon or the commands.
		/// </summary>
		public override void Focus() {
			base.Focus();
			// This uses the view field directly, so View must have been read first or _view is
			// null here.
			_view.XTextBox.Focus();
			if (!IsCreating) {
				Host.DeselectAll();
			}
		}

		/// <summary>
		/// Tracks the position change of the mouse and applies it to the current doubles.
		/// </summary>
		protected override void TrackPosition(ProfileData data) {
			base.TrackPosition(data);
			this.SetPoint(this.GetLastMutationPoint());
			this.CurrentCoordinateMode = CoordinateMode.Absolute;
		}

		/// <summary>
		/// The visual has mutated, update the doubles with the new value.
		/// </summary>
		protected override bool MutateVisual(ProfileData data) {
			var result = base.MutateVisual(data);
			if (result) {
				SetPoint(GetLastMutationPoint());
			}
			return result;
		}

		#region PatternTool_Creation_CoordinateCreation Members

		/// <summary>
		/// With fewer than four points the base constraint applies; otherwise the visual
		/// is mutated without constraint.
		/// </summary>
		protected override void ConstrainedMutate(ProfileData obj) {
			if (_points.Count < 4)
				base.ConstrainedMutate(obj);
			else
				MutateVisual(obj);
		}

		/// <summary>
		/// When the visual is clicked and we are constrained, we use our internal
		/// methods that do the same, except now have a canvas point.
		/// </summary>
		protected override void ConstrainedClick(ProfileData obj) {
			var point = Host.ClickedPoint;
			if (IsCreating) {
				if (_points.Count < 4)
					base.ConstrainedClick(obj);
				else
					ContinueCreation(point, Host.CanvasManager.GetPosition(point));
			}
			else {
				EnterCreation(Host.CanvasManager.GetPosition(point));
			}
		}
		#endregion

		#region PatternTool_Creation_PointCreation Members

		protected override IEnumerable<GeometryHandle> MutationHandles {
			get {
				if (Visual == null) {
					yield break;
				}
				if (_points.Count < 4)
					yield return Visual.Handles.GetHandle(PolylineHandleProperty.End);
				else
					yield return Visual.Handles.GetHandle(BezierGroupHandleProperty.End);
			}
		}

		/// <summary>
		/// If the user deselects the tool via right click, we need to commit the visual before exiting
		/// the selection. This method does that.
		/// </summary>
		protected override void Deselect(ProfileData data) {
			base.Deselect(data);
			// If we are still active, we have to process the last click first.
			if (IsCreating) {
				// The pending click is applied before leaving so the last position is not lost.
				ForceVisualMutation(Host.ClickedPoint);
			}
		}

		/// <summary>
		/// Removes the last point from the current visual.
		/// </summary>
		protected override void RemoveLastPoint() {
			// The first point is never removed, so the visual always has something to rebuild
			// from.
			if (_points.Count < 2) {
				return;
			}
			//Remove previous element.
			_points.RemoveAt(_points.Count - 1);
			ReconstructVisual();
		}

		/// <summary>
		/// Snaps the internal point to the snap points. We have to record what the last point was before the snap
		/// because the snapped point may not be in the same location as the unsnapped point (but within the threshold radius)...
		/// </summary>
		protected override bool SnapHandle() {
			// The unsnapped point is read before snapping so the text boxes show it rather than
			// the snapped one.
			var point = GetLastMutationPoint();
			var val = base.SnapHandle();
			SetPoint(point);
			return val;
		}
		#endregion

		/// <summary>
		/// Sets a new coordinate for the point value and mutates the visual via it's visual mutator. This is the function
		/// that is used to move the visual around via the text boxes.
		/// </summary>
		private void ReviseVisualPoint() {
			if (!IsCreating || Visual == null) {
				return;
			}
			if (!_x.HasValue || !_y.HasValue) {
				return;
			}
			// The last handle that is not a snapping handle is the one that moves with typed
			// input.
			var handle = Visual.Handles.Where(SnappingHandle.IsNot).Last();
			var visualPoint = GetCoordinateModePoint(_currentCoordinateMode, _points.Last(), new Point2d(_x.Value, _y.Value));
			// We do this so that it's tagged with undo (if applicable). We want the doubles to be part of that for snapping.
			handle.InvokeVisualMutator(visualPoint);
		}

		#region Coordinates

		/// <summary>
		/// The displayed value of x.
		/// </summary>
		public string X {
			get {
				return _x.HasValue ? _x.Value.ToString(CultureInfo.InvariantCulture) : "";
			}
			set {
				if (string.IsNullOrEmpty(value)) {
					_x = null;
				}
				else {
					double result;
					if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result)) {
						_x = result;
						RaisePropertyChanged(() => this.X);
						ReviseVisualPoint();
					}
				}
			}
		}

		/// <summary>
		/// The displayed value of y.
		/// </summary>
		public string Y {
			get {
				return _y.HasValue ? _y.Value.ToString(CultureInfo.InvariantCulture) : "";
			}
			set {
				if (string.IsNullOrEmpty(value)) {
					_y = null;
				}
				else {
					double result;
					if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result)) {
						// In polar mode Y is an angle, so it is constrained as one before storing.
						_y = (IsPolarMode) ? result.ConstrainAngle(true) : result;
						RaisePropertyChanged(() => this.Y);
						ReviseVisualPoint();
					}
				}
			}
		}

		/// <summary>
		/// The mode used for coordinate conversions.
		/// </summary>
		private CoordinateMode _currentCoordinateMode;

		public CoordinateMode CurrentCoordinateMode {
			get {
				return _currentCoordinateMode;
			}
			set {
				var last = _currentCoordinateMode;
				// The old mode is kept before Set because it is needed to read back the values
				// still shown in the text boxes.
				Set(() => this.CurrentCoordinateMode, ref _currentCoordinateMode, value);
				// Notify that IsPolarMode property has also changed
				RaisePropertyChanged(() => this.IsPolarMode);
				if(_points.Any() && _x.HasValue && _y.HasValue) {
					var point1 = _points.Last();
					// The shown values are first read back into a canvas point in the old mode,
					// then redisplayed in the new mode, so switching modes keeps the same point.
					var canvasPoint = GetCoordinateModePoint(last, point1, new Point2d(_x.Value, _y.Value));
					SetCoordinateModePoint(value, point1, canvasPoint);
				}
				ReviseVisualPoint();
			}
		}

		/// <summary>
		/// True if and only if it's using polar mode to display points.
		/// </summary>
		public bool IsPolarMode {
			get {
				return _currentCoordinateMode == CoordinateMode.RelativePolar;
			}
		}

		/// <summary>
		/// Changes the canvas point from the delta part to the coordinate mode part.
		/// </summary>
		private static Point2d GetCoordinateModePoint(CoordinateMode mode, Point2d point1, Point2d point2) {
			switch (mode) {
				case CoordinateMode.Absolute:
					return point2;
				case CoordinateMode.Delta:
					return point1 + point2;
				case CoordinateMode.RelativePolar:
					// Polar input holds the distance in X and the angle in Y: distance 2 and angle
					// pi/2 from (1, 1) give about (1, 3).
					return point1 + new Point2d(1, 0).Rotate(point2.Y) * point2.X;
				default:
					throw new NotSupportedException("Coordinate mode not supported.");
			}
		}

		/// <summary>
		/// Sets the displayed coordinate for the selected machine point mode when given a canvas point.
		/// </summary>
		private void SetCoordinateModePoint(CoordinateMode mode, Point2d start, Point2d point) {
			switch (mode) {
				case CoordinateMode.Absolute:
					SetPoint(point);
					break;
				case CoordinateMode.Delta:
					SetPoint(point - start);
					break;
				case CoordinateMode.RelativePolar:
					var distance = start.DistanceTo(point);
					if (distance < 0.01) { distance = 0.01; }
					// The angle covers the full circle, so a point below the start keeps its own
					// angle. The distance has a 0.01 floor when the point is on the start.
					var angle = Math.Atan2(point.Y - start.Y, point.X - start.X);
					SetPoint(new Point2d(distance, angle));
					break;
			}
		}

		/// <summary>
		/// Gets the internal canvas point from the two doubles (call this when a point is accepted).
		/// </summary>
		private Point2d? GetPoint() {
			if (!_x.HasValue) {
				UniformMessageBox.ShowError(Quaneren.Presentation.Core.Properties.Resources.InvalidXAxis, MessageBoxButton.OK);
				return null;
			}
			if (!_y.HasValue) {
				UniformMessageBox.ShowError(Quaneren.Presentation.Core.Properties.Resources.InvalidYAxis, MessageBoxButton.OK);
				return null;
			}
			return new Point2d(_x.Value, _y.Value);
		}

		#endregion

		#region UpdateSources

		/// <summary>
		/// Updates x text boxes source.
		/// </summary>
		private void UpdateXPropertySource() {
			var exp = _view.XTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
			if (exp == null) {
				return;
			}
			exp.UpdateSource();
		}

		/// <summary>
		/// Updates y text boxes source.
		/// </summary>
		private void UpdateYPropertySource() {
			var exp = _view.YTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
			if (exp == null) {
				return;
			}
			exp.UpdateSource();
		}

		/// <summary>
		/// A method that updates the text box sources if the user is using the keyboard. If we do not do this
		/// then the source values will not update if the user uses the tab key to change text boxes.
		/// </summary>
		private void UpdateSourcesAndMode() {
			// If the shift key is pressed, let the editor handle tab navigation.
			var shiftKeyDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
			// With Shift held, Tab navigation backwards is left to the editor and no value is
			// committed.
			if (shiftKeyDown) {
				return;
			}
			if (_view.XTextBox.IsFocused) {
				UpdateXPropertySource();
				return;
			}
			if (_view.YTextBox.IsFocused) {
				// Careful with the logic path here, if we are not in creation mode we need slightly different
				// logic than if we are.
				if (IsCreating == false) {
					// Outside creation, tabbing out of Y with both values set starts creation at
					// the typed point.
					UpdateYPropertySource();
					var point = GetPoint();

					if (point == null) {
						return;
					}
					EnterCreation(point.Value);
				}
				else if (_view.YTextBox.IsFocused && IsCreating) {
					UpdateYPropertySource();
					var point = GetPoint();

					if (point == null) {
						return;
					}
					LastCanvasPoint = GetCoordinateModePoint(_currentCoordinateMode, _points.Last(), point.Value);
					// A typed point within 0.011 of the last point ends creation instead of adding
					// a point, the same rule Accept uses.
					if (LastCanvasPoint.IsWithinCircle(_points.Last(), 0.011)) {
						ExitCreation(LastCanvasPoint);
					}
					else {
						ContinueCreation(Host.CanvasManager.GetViewPosition(LastCanvasPoint), LastCanvasPoint);
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Responds to key down operations from the user.
		/// </summary>
		protected override void KeyDown(KeyEventArgs e) {
			switch (e.Key) {
				case Key.Escape:
					Cancel(null);
					e.Handled = true;
					break;
				case Key.Tab:
					UpdateSourcesAndMode();
					break;
				case Key.Return:
					Accept();
					e.Handled = true;
					break;
				case Key.A:
					this.CurrentCoordinateMode = CoordinateMode.Absolute;
					e.Handled = true;
					break;
				case Key.D:
					this.CurrentCoordinateMode = CoordinateMode.Delta;
					e.Handled = true;
					break;
				case Key.R:
				case Key.P:
					this.CurrentCoordinateMode = CoordinateMode.RelativePolar;
					e.Handled = true;
					break;
			}
		}

		/// <summary>
		/// The live point count.
		/// </summary>
		public int PointCount {
			get {
				return _points.Count;
			}
		}

		protected override void OnCloseRequested(CloseToolEventArgs e) {
			// The incoming arguments are replaced so the base handler always gets a close request
			// built with true.
			base.OnCloseRequested(new CloseToolEventArgs(true));
		}

		#region Accept

		protected override bool CanAccept() {
			return IsCreating;
		}

		/// <summary>
		/// Accepts the current point and adds it to the visual.
		/// </summary>
		protected override void Accept() {
			// Get the canvas point from the coordinates typed in.
			var point = GetPoint();
			// Without typed X and Y values, or outside creation, Accept does nothing; GetPoint has
			// already shown the error for missing values.
			if (point == null || IsCreating == false) {
				return;
			}
			// Convert the point back.
			var canvasPoint = GetCoordinateModePoint(_currentCoordinateMode, _points.Last(), point.Value);
			Point2d p = _points.Last();
			// If we're not trying to stop creating
			if(p.IsWithinCircle(canvasPoint, 0.011) == false) {
				_points.Add(canvasPoint);
			}
			ExitCreation(canvasPoint);
		}
		#endregion
	}
}
