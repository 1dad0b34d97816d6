/*
 * Builds an element from a sequence of points, placed by pointer or typed into coordinate fields.
 * Placed points are kept in order in Points. The pending next point is mirrored in three linked
 * field sets: absolute X/Y, delta from the last point, and length/angle from the last point.
 * Editing any set recomputes the others from the last point, raises change notifications, and
 * moves the preview once X and Y are known. Keys drive the flow: Tab commits a typed point, A, D
 * and P/R switch coordinate mode, and Backspace drops the last point. Subclasses map each mode to
 * the enum values that identify its fields.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using SD = System.Drawing;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	public abstract class MultiPointCreationTool : CreationTool
	{
		/// <summary>
		/// Vertices placed so far, in order. The first entry is the point creation started on, and
		/// the last entry is the origin for delta and polar values.
		/// </summary>
		protected List<Point2d> Points { get; } = new();
		private CoordinateMode _coordinateMode;
		/// <summary>
		/// Null means the value is not known. Outside creation there is no last point, so editing
		/// one set clears the other two.
		/// </summary>
		protected double? _x;
		protected double? _y;
		protected double? _deltaX;
		protected double? _deltaY;
		protected double? _length;
		protected double? _angle;
		/// <summary>
		/// When true, a point placed within 0.011 of the first point closes the element and ends
		/// creation.
		/// </summary>
		protected bool _isEndingCreationOnClosedElement;

		/// <summary>
		/// Raised with the enum of the focused field so its text is pushed to this tool before Tab
		/// decides whether to commit.
		/// </summary>
		public event EventHandler<EventArgs<object>>? BindingSourceUpdate;

		protected MultiPointCreationTool(IEditor editor, string helpUrl) : base(editor, helpUrl)
		{
			ProfileManager.AddProfiles(RemoveLastPointProfiles, RemoveLastPoint);
			ProfileManager.AddProfiles(AxisDragToPolarProfiles, AxisDragToPolar);
		}

		/// <summary>
		/// One-based index of the point being entered; with two points placed it reads 3.
		/// </summary>
		public int PointNumber => Points.Count + 1;

		public virtual CoordinateMode CoordinateMode
		{
			get => _coordinateMode;
			set
			{
				Set(() => CoordinateMode, ref _coordinateMode, value);
				RaisePropertyChanged(() => IsAbsoluteEnabled);
				RaisePropertyChanged(() => IsDeltaEnabled);
				RaisePropertyChanged(() => IsPolarEnabled);
				// Focus moves to the new mode's field only during creation, because the mode
				// applies only then.
				if (IsCreating)
				{
					Focus(GetPropertyToFocus(value));
				}
			}
		}

		/// <summary>
		/// Unlike the property setter, this raises no enabled-state notifications and does not move
		/// focus.
		/// </summary>
		protected void SetCoordinateModeWithoutFocusing(CoordinateMode mode)
		{
			Set(() => CoordinateMode, ref _coordinateMode, mode);
		}

		protected abstract Enum GetPropertyToFocus(CoordinateMode coordinateMode);
		protected abstract (Enum, Enum) GetPropertiesFromCoordinateMode(CoordinateMode coordinateMode);

		public virtual string? X
		{
			get => GetInvariantString(_x);
			set
			{
				// Text that does not parse is ignored, so the previous value stays in place.
				if (!TryParseInvariantString(value, out var x))
				{
					return;
				}
				SetAbsolutePosition(x, _y);
				if (_x.HasValue && _y.HasValue)
				{
					UpdateVisual(new(_x.Value, _y.Value));
				}
			}
		}

		public virtual string? Y
		{
			get => GetInvariantString(_y);
			set
			{
				if (!TryParseInvariantString(value, out var y))
				{
					return;
				}
				SetAbsolutePosition(_x, y);
				if (_x.HasValue && _y.HasValue)
				{
					UpdateVisual(new(_x.Value, _y.Value));
				}
			}
		}

		/// <summary>
		/// Before creation, absolute entry is the only usable mode, since delta and polar need a
		/// last point.
		/// </summary>
		public bool IsAbsoluteEnabled
		{
			get
			{
				if (!IsCreating)
				{
					return true;
				}
				return _coordinateMode == CoordinateMode.Absolute;
			}
		}

		public virtual string? DeltaX
		{
			get => GetInvariantString(_deltaX);
			set
			{
				if (!TryParseInvariantString(value, out var deltaX))
				{
					return;
				}
				SetAbsolutePositionFromDelta(deltaX, _deltaY);
				if (_x.HasValue && _y.HasValue)
				{
					UpdateVisual(new(_x.Value, _y.Value));
				}
			}
		}

		public virtual string? DeltaY
		{
			get => GetInvariantString(_deltaY);
			set
			{
				if (!TryParseInvariantString(value, out var deltaY))
				{
					return;
				}
				SetAbsolutePositionFromDelta(_deltaX, deltaY);
				if (_x.HasValue && _y.HasValue)
				{
					UpdateVisual(new(_x.Value, _y.Value));
				}
			}
		}

		public bool IsDeltaEnabled => _coordinateMode == CoordinateMode.Delta && IsCreating;

		public virtual string? Length
		{
			get => GetInvariantString(_length);
			set
			{
				if (!TryParseInvariantString(value, out var length))
				{
					return;
				}
				SetAbsolutePositionFromRelativePolar(length, _angle);
				if (_x.HasValue && _y.HasValue)
				{
					UpdateVisual(new(_x.Value, _y.Value));
				}
			}
		}

		public virtual string? Angle
		{
			get => GetInvariantString(_angle);
			set
			{
				if (!TryParseInvariantString(value, out var angle))
				{
					return;
				}
				// The typed angle goes through ConstrainAngle(true) before use, so the polar
				// conversion and the displayed field use the same form.
				SetAbsolutePositionFromRelativePolar(_length, angle.ConstrainAngle(true));
				if (_x.HasValue && _y.HasValue)
				{
					UpdateVisual(new(_x.Value, _y.Value));
				}
			}
		}

		public bool IsPolarEnabled => _coordinateMode == CoordinateMode.RelativePolar && IsCreating;

		public bool IsEndingCreationOnClosedElement
		{
			get => _isEndingCreationOnClosedElement;
			set => Set(() => IsEndingCreationOnClosedElement, ref _isEndingCreationOnClosedElement, value);
		}

		/// <summary>
		/// Returns true only when a point was committed. The caller uses this to decide whether Tab
		/// is consumed or left to move focus normally.
		/// </summary>
		protected virtual bool UpdatePropertySourcesAndCreationMode()
		{
			if (FocusedProperty is null)
			{
				return false;
			}
			// Outside creation the Absolute pair is always used, whatever mode is selected.
			var (absolute, delta) = GetPropertiesFromCoordinateMode(IsCreating ? _coordinateMode : CoordinateMode.Absolute);
			if (FocusedProperty.Equals(absolute))
			{
				BindingSourceUpdate?.Invoke(this, new(absolute));
				return false;
			}
			else if (FocusedProperty.Equals(delta))
			{
				BindingSourceUpdate?.Invoke(this, new(delta));
				// With Shift held, Tab only moves between fields and commits nothing.
				if (!(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
				{
					if (_x.HasValue && _y.HasValue)
					{
						var p = new Point2d(_x.Value, _y.Value);
						if (!IsCreating)
						{
							EnterCreation(p);
							RaiseGeometryProperties(false);
							Focus(GetPropertyToFocus(_coordinateMode));
							return true;
						}
						else if (!p.IsWithinCircle(Points.Last(), 0.011))
						{
							ContinueCreation(p);
							Focus(GetPropertyToFocus(_coordinateMode));
							return true;
						}
					}
				}
			}
			return false;
		}

		protected override void KeyDown(KeyEventArgs e)
		{
			base.KeyDown(e);
			switch (e.Key)
			{
				case Key.Tab:
					// Tab is marked handled only after a commit, so otherwise default field
					// navigation still happens.
					if (UpdatePropertySourcesAndCreationMode())
					{
						e.Handled = true;
					}
					break;
				case Key.A:
					CoordinateMode = CoordinateMode.Absolute;
					e.Handled = true;
					break;
				case Key.D:
					CoordinateMode = CoordinateMode.Delta;
					e.Handled = true;
					break;
				case Key.P:
				case Key.R:
					CoordinateMode = CoordinateMode.RelativePolar;
					e.Handled = true;
					break;
			}
		}

		/// <summary>
		/// By default notifications are queued through BeginInvokeOnBackground. Passing false
		/// raises them at once, as after EnterCreation, so the fields are current before focus
		/// moves.
		/// </summary>
		private void RaiseGeometryProperties(bool dispatch = true)
		{
			void RaisePropertiesChanged()
			{
				RaisePropertyChanged(() => X);
				RaisePropertyChanged(() => Y);
				RaisePropertyChanged(() => DeltaX);
				RaisePropertyChanged(() => DeltaY);
				RaisePropertyChanged(() => Length);
				RaisePropertyChanged(() => Angle);
				RaisePropertyChanged(() => IsAbsoluteEnabled);
				RaisePropertyChanged(() => IsDeltaEnabled);
				RaisePropertyChanged(() => IsPolarEnabled);
			}
			if (dispatch)
			{
				BeginInvokeOnBackground(RaisePropertiesChanged);
			}
			else
			{
				RaisePropertiesChanged();
			}
		}

		private void SetAbsolutePosition(double? x, double? y)
		{
			_x = x;
			_y = y;
			// With no last point, derived values cannot be computed and are cleared.
			if (!IsCreating)
			{
				_deltaX = null;
				_deltaY = null;
				_length = null;
				_angle = null;
			}
			else if (x.HasValue && y.HasValue)
			{
				// Example: last point (1,2) and typed (4,6) give delta (3,4), length 5, and the
				// angle of (3,4).
				var d = new Point2d(x.Value, y.Value) - Points.Last();
				_deltaX = d.X;
				_deltaY = d.Y;
				_length = d.Abs();
				_angle = d.Angle.ConstrainAngle(true);
			}
			RaiseGeometryProperties(true);
		}

		protected virtual void SetAbsolutePosition(Point2d point)
		{
			SetAbsolutePosition(point.X, point.Y);
		}

		protected virtual void SetAbsolutePositionFromDelta(double? deltaX, double? deltaY)
		{
			_deltaX = deltaX;
			_deltaY = deltaY;
			if (!IsCreating)
			{
				_x = null;
				_y = null;
				_length = null;
				_angle = null;
			}
			else if (deltaX.HasValue && deltaY.HasValue)
			{
				var d = new Point2d(deltaX.Value, deltaY.Value);
				// Example: last point (1,2) and delta (3,4) give absolute (4,6).
				var p = Points.Last() + d;
				_x = p.X;
				_y = p.Y;
				_length = d.Abs();
				_angle = d.Angle.ConstrainAngle(true);
			}
			RaiseGeometryProperties(true);
		}

		protected virtual void SetAbsolutePositionFromRelativePolar(double? length, double? angle)
		{
			_length = length;
			_angle = angle;
			if (!IsCreating)
			{
				_x = null;
				_y = null;
				_deltaX = null;
				_deltaY = null;
			}
			else if (length.HasValue && angle.HasValue)
			{
				// Rotates a unit x vector by the angle and scales it by the length. Example: last
				// point (1,1), length 2, angle 0 give delta (2,0) and point (3,1).
				var d = new Point2d(1, 0).Rotate(angle.Value) * length.Value;
				var point = Points.Last() + d;
				_x = point.X;
				_y = point.Y;
				_deltaX = d.X;
				_deltaY = d.Y;
			}
			RaiseGeometryProperties(true);
		}

		public override void Focus()
		{
			// During creation focus goes to the field for the current mode. Otherwise the base
			// focus runs and entity selection is cleared.
			if (IsCreating)
			{
				Focus(GetPropertyToFocus(_coordinateMode));
			}
			else
			{
				base.Focus();
				DeselectAllEntities();
			}
		}

		protected Enum FocusedProperty { get; set; }

		protected override void EnterCreation(Point2d point, bool isCreatingVisualPreview = true)
		{
			// Clearing the list first means a new creation never inherits points from a previous
			// one.
			Points.Clear();
			Points.Add(point);
			RaisePropertyChanged(() => PointNumber);
			base.EnterCreation(point, isCreatingVisualPreview);
		}

		protected override void ContinueCreation(Point2d point)
		{
			// With snapping active, a point is dropped when the last point already sits within
			// 0.011 of the snap target. Without snapping, a point closer than 0.0195 to
			// LastCreatedPoint is dropped.
			if (SnapController.Mode is not null)
			{
				if (Points.Last().IsWithinCircle(SnapController.TargetCanvasPosition, 0.011))
				{
					return;
				}
			}
			else if (point.DistanceTo(LastCreatedPoint) < 0.0195)
			{
				return;
			}

			Points.Add(point);
			RaisePropertyChanged(() => PointNumber);
			LastCreatedPoint = point;

			// The closing point has already been added, so the element ends with a vertex that
			// lies on its start.
			if (_isEndingCreationOnClosedElement && point.IsWithinCircle(Points.First(), 0.011))
			{
				ExitCreation(point);
				return;
			}

			// Rebuilds the preview from the updated points. The queued action then reapplies angle
			// snapping or axis-drag behaviour for the current state.
			Canvas.EndBitmapRendering();
			Canvas.RequestChanges(
				new RebuildVisualPreviewParameter(GetVisualDataSource(), BuildEntity(GetCreationPoints().ToList()),
					EntityVisualBuildOptions.GeometryPoints | EntityVisualBuildOptions.SnapPoints, true, true, 1f, true)
			);
			Canvas.QueueDispatch(() =>
			{
				switch (CurrentState)
				{
					case SnapToAngle:
						EnableSnapToAngle();
						break;
					case AxisDrag:
						UpdateVisual(LastMutationCanvasPoint);
						break;
				}
			});
		}

		protected override void EndCreation(ProfileData data)
		{
			// Ending through a modifier-key gesture appends the cursor point and moves the pointer
			// to that point's view position.
			if (data.Profile is ModifierKeyProfile)
			{
				Points.Add(LastMutationCanvasPoint);
				InputEventManager.SetPointsTo(Canvas.Viewer.GetViewPoint(LastMutationCanvasPoint.ToVector2()).ToPoint());
			}
			base.EndCreation(data);
		}

		protected override void ExitCreation(Point2d point)
		{
			// The point list is emptied before the base exit runs. Afterwards the fields are
			// reseeded from the cursor point.
			Points.Clear();
			RaisePropertyChanged(() => PointNumber);
			base.ExitCreation(point);
			SetAbsolutePosition(LastMutationCanvasPoint);
		}

		protected override void CancelCreating()
		{
			base.CancelCreating();
			Points.Clear();
			RaisePropertyChanged(() => PointNumber);
			SetAbsolutePosition(LastMutationCanvasPoint);
		}

		protected override void RebuildVisualPreview()
		{
			base.RebuildVisualPreview();
			if (!IsCreating)
			{
				return;
			}

			Canvas.EndBitmapRendering();
			Canvas.RequestChanges(
				new RebuildVisualPreviewParameter(GetVisualDataSource(), BuildEntity(GetCreationPoints().ToList()),
					EntityVisualBuildOptions.GeometryPoints | EntityVisualBuildOptions.SnapPoints, true, true, 1f, true)
			);
			Canvas.QueueDispatch(() =>
			{
				// While the view has keyboard focus the preview follows LastMutationCanvasPoint;
				// otherwise it follows LastCreatedPoint.
				UpdateVisual(((IPatternEditor)Editor).View.IsKeyboardFocused ? LastMutationCanvasPoint : LastCreatedPoint);
			});
		}

		protected override void OnSelectedPlottingToolChanged()
		{
			base.OnSelectedPlottingToolChanged();
			RebuildVisualPreview();
		}

		protected virtual void RemoveLastPoint(ProfileData data)
		{
			// At least two points are required, so the starting point can never be removed;
			// Backspace with a single point does nothing.
			if (!IsCreating || Points.Count < 2)
			{
				return;
			}

			Points.RemoveAt(Points.Count - 1);
			RaisePropertyChanged(() => PointNumber);
			// LastCreatedPoint is kept in step so the minimum-distance check in ContinueCreation
			// measures from the new last point.
			LastCreatedPoint = Points.Last();
			RebuildVisualPreview();
		}

		public IEnumerable<Profile> RemoveLastPointProfiles
		{
			get
			{
				yield return new KeyProfile("RemoveLastPoint", Key.Back, KeyState.Down, false);
			}
		}

		private void AxisDragToPolar(ProfileData data)
		{
			// During creation the switch to polar needs Alt as well; outside creation the gesture
			// always switches.
			if (IsCreating && !CurrentModifierFlags.HasFlag(ModifierFlags.Alt))
			{
				return;
			}

			CoordinateMode = CoordinateMode.RelativePolar;
		}

		public IEnumerable<Profile> AxisDragToPolarProfiles
		{
			get
			{
				// Matches Tab pressed while either Shift key is down.
				yield return new ModifierKeyProfile("AxisDragToPolar", Key.Tab, KeyState.Down,
					false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
			}
		}

		protected override GeometryPoint? MutationGeometryPoint => Visual?.GeometryPoints.Last();
		protected override void UpdateCreation(ProfileData? data = null)
		{
			base.UpdateCreation(data);
			// Each pointer update reseeds every field set from the cursor, so typed values are
			// replaced while the pointer moves.
			SetAbsolutePosition(LastMutationCanvasPoint);
		}
		protected override bool CanAccept()
		{
			// Accepting needs an active creation and both absolute coordinates known.
			return IsCreating && _x.HasValue && _y.HasValue;
		}
		protected override void Accept(ProfileData? data = null)
		{
			if (!CanAccept())
			{
				return;
			}
			var p = new Point2d(_x ?? Points.Last().X, _y ?? Points.Last().Y);
			// The accepted point is appended only if it is at least 0.011 away from the last
			// point, then creation ends at it.
			if (!Points.Last().IsWithinCircle(p, 0.011))
			{ 
				Points.Add(p);
			}
			ExitCreation(p);
		}
	}
}
