/*
 * Drives interactive line drawing, either by pointer or by typed coordinates in one of three
 * modes: absolute end, delta, or length and angle. The nullable start, end, delta, length and
 * angle fields are kept consistent by the Set*Position methods, which recompute the derived values
 * and queue change notifications. Pointer updates, snapping and modifier changes move the start
 * point before creation and the end point during it. Tab commits the focused text field and, from
 * a Y or Angle field, can start creation at the typed start. Accept or a click ends creation by
 * adding a LineEntity with its report. Cleanup writes the coordinate mode, the closing flag and
 * the plotting tool back to settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Elements.Line;
using Quaneren.Presentation.Pattern.Parameters;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	/// <summary>
	/// Line creation tool.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class LineCreationTool : CreationTool, IKeyboardFocusState, IExplicitBindingSource
	{
		/// <summary>
		/// Lazily filled cache behind the Settings property.
		/// </summary>
		private LineCreationToolSettings _settings;

		/// <summary>
		/// Working copy of Settings.CoordinateMode, written back in Cleanup.
		/// </summary>
		private CoordinateMode _coordinateMode;

		/// <summary>
		/// Null means no value. The end, delta, length and angle fields are cleared whenever a
		/// setter runs while not creating, and are recomputed together while creating.
		/// </summary>
		private double? _startX;
		private double? _startY;
		private double? _endX;
		private double? _endY;
		private double? _deltaX;
		private double? _deltaY;
		private double? _length;
		private double? _angle;

		/// <summary>
		/// Create new instance of <see cref="LineCreationTool"/>.
		/// </summary>
		/// <param name="editor"></param>
		public LineCreationTool(IEditor editor) : base(editor, "https://help.vendor.example/docs/pattern-editor/design-tab/create-tools/lines?section=line")
		{
			// Restores the plotting tool last used for continuous entities. Cleanup stores the
			// current choice back under the same reference.
			GetAvailablePlottingTools(typeof(LineEntity), SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference);
			// Registers the Shift+Tab profile that switches to polar editing.
			ProfileManager.AddProfiles(AxisDragToPolarProfiles, AxisDragToPolar);

			_coordinateMode = Settings.CoordinateMode;
			_isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
		}

		/// <inheritdoc />
		public override void Cleanup()
		{
			// Settings are written back before base.Cleanup runs.
			SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference = SettingsSource.ToolCollection.GetToolReference(SelectedPlottingTool);
			Settings.CoordinateMode = _coordinateMode;
			Settings.IsAutomaticallyClosing = IsAutomaticallyClosing;

			base.Cleanup();
		}

		/// <inheritdoc />
		public override string Name => Core.Properties.Resources.LineCreationTool;

		/// <inheritdoc />
		public override string Description => Core.Properties.Resources.LineCreationToolDescription;

		/// <inheritdoc />
		public override string ImageName => "Line";

		/// <inheritdoc />
		public override Type ElementType => typeof(LineEntity);

		/// <inheritdoc />
		public override bool AllowSnappingToAngle => true;

		/// <summary>
		/// Get settings of the tool.
		/// </summary>
		public LineCreationToolSettings Settings => _settings ?? (_settings = GetSettings<LineCreationToolSettings>());

		/// <summary>
		/// By default notifications are queued through BeginInvokeOnBackground. Pass false to raise
		/// them immediately, as UpdatePropertySourcesAndCreationMode does before moving focus.
		/// </summary>
		private void RaiseGeometryProperties(bool dispatch = true)
		{
			void RaisePropertiesChanged()
			{
				RaisePropertyChanged(() => StartX);
				RaisePropertyChanged(() => StartY);
				RaisePropertyChanged(() => EndX);
				RaisePropertyChanged(() => EndY);
				RaisePropertyChanged(() => DeltaX);
				RaisePropertyChanged(() => DeltaY);
				RaisePropertyChanged(() => Length);
				RaisePropertyChanged(() => Angle);
				RaisePropertyChanged(() => IsEndEnabled);
				RaisePropertyChanged(() => IsDeltaEnabled);
				RaisePropertyChanged(() => IsPolarEnabled);
			}

			if (dispatch) BeginInvokeOnBackground(RaisePropertiesChanged);
			else RaisePropertiesChanged();
		}

		/// <summary>
		/// Stores the start without moving FirstCreatedPoint; that only happens on Tab. While
		/// creating, delta, length and angle are recomputed against the current end, with a missing
		/// end coordinate taken as 0. For example, start (1,1) and end (4,5) give delta (3,4) and
		/// length 5. If either argument is null while creating, the derived values keep their old
		/// values.
		/// </summary>
		private void SetStartPosition(double? x, double? y)
		{
			_startX = x;
			_startY = y;

			if (IsCreating)
			{
				if (x.HasValue && y.HasValue)
				{
					var start = new Point2d(x.Value, y.Value);
					var delta = new Point2d(_endX ?? 0, _endY ?? 0) - start;
					_deltaX = delta.X;
					_deltaY = delta.Y;
					_length = delta.Abs();
					_angle = delta.Angle.ConstrainAngle();
				}
			}
			else
			{
				_endX = _endY = _deltaX = _deltaY = _length = _angle = null;
			}

			RaiseGeometryProperties();
		}

		private void SetStartPosition(Point2d point)
		{
			SetStartPosition(point.X, point.Y);
		}

		/// <summary>
		/// Derived values are measured from FirstCreatedPoint, not from the typed start. For
		/// example, with the first point at (2,0), an end of (2,3) gives delta (0,3) and length 3.
		/// </summary>
		private void SetEndPosition(double? x, double? y)
		{
			if (IsCreating)
			{
				_endX = x;
				_endY = y;

				if (x.HasValue && y.HasValue)
				{
					var end = new Point2d(x.Value, y.Value);
					var delta = end - FirstCreatedPoint;
					_deltaX = delta.X;
					_deltaY = delta.Y;
					_length = delta.Abs();
					_angle = delta.Angle.ConstrainAngle();
				}
			}
			else
			{
				_endX = _endY = _deltaX = _deltaY = _length = _angle = null;
			}

			RaiseGeometryProperties();
		}

		private void SetEndPosition(Point2d point)
		{
			SetEndPosition(point.X, point.Y);
		}

		/// <summary>
		/// The end is FirstCreatedPoint plus the given delta, and the length and angle are
		/// re-derived from that delta.
		/// </summary>
		private void SetEndPositionFromDelta(Point2d delta)
		{
			if (IsCreating)
			{
				var end = FirstCreatedPoint + delta;
				_endX = end.X;
				_endY = end.Y;
				_deltaX = delta.X;
				_deltaY = delta.Y;
				_length = delta.Abs();
				_angle = delta.Angle.ConstrainAngle();
			}
			else
			{
				_endX = _endY = _deltaX = _deltaY = _length = _angle = null;
			}

			RaiseGeometryProperties();
		}

		/// <summary>
		/// The delta is a unit X vector rotated by angle and scaled by length. Length and angle are
		/// then read back from that delta, so a negative length yields a positive _length and the
		/// opposite angle.
		/// </summary>
		private void SetEndPositionFromRelativePolar(double length, double angle)
		{
			if (IsCreating)
			{
				var delta = new Point2d(1, 0).Rotate(angle) * length;
				var end = FirstCreatedPoint + delta;
				_endX = end.X;
				_endY = end.Y;
				_deltaX = delta.X;
				_deltaY = delta.Y;
				_length = delta.Abs();
				_angle = delta.Angle.ConstrainAngle();
			}
			else
			{
				_endX = _endY = _deltaX = _deltaY = _length = _angle = null;
			}

			RaiseGeometryProperties();
		}

		/// <inheritdoc />
		protected override void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
		{
			base.Editor_CurrentModifierFlagsChanged(sender, e);

			// While creating, a modifier change re-evaluates the end from the last canvas point.
			// This is skipped when axis guides are shown and the view lacks keyboard focus.
			if (IsCreating)
			{
				if (HasAxisGuideRenderDescriptions && !View.IsKeyboardFocused) return;
				SetEndPosition(LastMutationCanvasPoint);
			}
		}

		/// <inheritdoc />
		protected override IEnumerable<Point2d> GetCreationPoints()
		{
			// Creation begins as a zero-length line on the first point; its second point, geometry
			// point B, is the one later moved.
			yield return FirstCreatedPoint;
			yield return FirstCreatedPoint;
		}

		/// <inheritdoc />
		protected override GeometryPoint MutationGeometryPoint => Visual?.GeometryPoints.First(p => p.Property.Equals(LineGeometryPointProperty.B));

		/// <inheritdoc />
		protected override Entity BuildEntity(IList<Point2d> points)
		{
			// Uses points[0] and points[1], so at least two points are needed. Falls back to the
			// reference layer when no plotting layer is selected.
			return new LineEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, points[0], points[1]);
		}

		/// <inheritdoc />
		protected override EntityVisualBuildOptions VisualPreviewBuildOptions => EntityVisualBuildOptions.GeometryPoints;

		/// <inheritdoc />
		protected override void ExitCreation(Point2d point)
		{
			// double clicks
			if ((point - FirstCreatedPoint).Abs() < 0.0195) return;

			// Reached only when the end is at least 0.0195 from the first point. An end 0.01 away
			// returns above and leaves creation untouched.
			var entity = BuildEntity(new[] { FirstCreatedPoint, point }.ToList());

			var report = new LineCreationToolReport((LineEntity)entity);
			// The new entity is selected only when IsAutomaticallyClosing is set.
			AddEntity(entity, report, selectionState: IsAutomaticallyClosing);
			base.ExitCreation(point);

			// Moves the start to the last canvas point for the next line. If creation has ended by
			// now, the end and derived fields are cleared.
			SetStartPosition(LastMutationCanvasPoint);
		}

		/// <inheritdoc />
		protected override void UpdateCreation(ProfileData data = null)
		{
			base.UpdateCreation(data);

			// Pointer updates move the end while creating and the start otherwise.
			if (IsCreating) SetEndPosition(LastMutationCanvasPoint);
			else SetStartPosition(LastMutationCanvasPoint);
		}

		/// <inheritdoc />
		protected override void CancelCreating()
		{
			base.CancelCreating();
			// After a cancel, the start follows the pointer again.
			SetStartPosition(LastMutationCanvasPoint);
		}

		/// <inheritdoc />
		protected override void OnSelectedPlottingToolChanged()
		{
			base.OnSelectedPlottingToolChanged();

			// Rebuilds the preview so the newly chosen plotting tool is shown.
			RebuildVisualPreview();
		}

		/// <inheritdoc />
		protected override void EnableSnapping()
		{
			base.EnableSnapping();
			// Repositions after snapping is turned on, using LastMutationCanvasPoint.
			if (IsCreating) SetEndPosition(LastMutationCanvasPoint);
			else SetStartPosition(LastMutationCanvasPoint);
		}

		/// <inheritdoc />
		protected override void DisableSnapping()
		{
			base.DisableSnapping();

			// Before creation, the start is taken from the input manager's tracked canvas point
			// instead of LastMutationCanvasPoint.
			if (IsCreating) SetEndPosition(LastMutationCanvasPoint);
			else SetStartPosition(InputEventManager.TrackedCanvasPoint.ToPoint2d());
		}

		/// <inheritdoc />
		protected override void RebuildVisualPreview()
		{
			// The preview is built from the typed start, not FirstCreatedPoint, and only while
			// creating with all four coordinates set.
			if (!IsCreating || !_startX.HasValue || !_startY.HasValue || !_endX.HasValue || !_endY.HasValue) return;

			Canvas.RequestChanges(new RebuildVisualPreviewParameter(
				GetVisualDataSource(),
				BuildEntity(new[]
				{
					new Point2d(_startX.Value, _startY.Value),
					new Point2d(_endX.Value, _endY.Value),
				}),
				VisualPreviewBuildOptions));
		}

		/// <summary>
		/// Current coordinate mode.
		/// </summary>
		public CoordinateMode CoordinateMode
		{
			get => _coordinateMode;
			set
			{
				// Changing the mode also toggles which field group is enabled. While creating,
				// focus moves to the first field of the new mode.
				Set(() => CoordinateMode, ref _coordinateMode, value);

				RaisePropertyChanged(() => IsEndEnabled);
				RaisePropertyChanged(() => IsDeltaEnabled);
				RaisePropertyChanged(() => IsPolarEnabled);

				if (IsCreating) FocusCreationControl();
			}
		}

		/// <summary>
		/// Starting X coordinate as invariant culture.
		/// </summary>
		public string StartX
		{
			get => GetInvariantString(_startX);
			set
			{
				// Unparsable text is ignored, and a value equal to the current one within
				// double.Epsilon changes nothing.
				if (!TryParseInvariantString(value, out var x)) return;
				if (_startX.HasValue && Math.Abs(_startX.Value - x) < double.Epsilon) return;

				SetStartPosition(x, _startY);
				RebuildVisualPreview();
			}
		}

		/// <summary>
		/// Starting Y coordinate as invariant culture.
		/// </summary>
		public string StartY
		{
			get => GetInvariantString(_startY);
			set
			{
				if (!TryParseInvariantString(value, out var y)) return;

				SetStartPosition(_startX, y);
				RebuildVisualPreview();
			}
		}

		/// <summary>
		/// Ending X coordinate as invariant culture.
		/// </summary>
		public string EndX
		{
			get => GetInvariantString(_endX);
			set
			{
				if (!TryParseInvariantString(value, out var x)) return;
				if (_endX.HasValue && Math.Abs(_endX.Value - x) < double.Epsilon) return;

				SetEndPosition(x, _endY);
				RebuildVisualPreview();
			}
		}

		/// <summary>
		/// Ending Y coordinate as invariant culture.
		/// </summary>
		public string EndY
		{
			get => GetInvariantString(_endY);
			set
			{
				if (!TryParseInvariantString(value, out var y)) return;
				if (_endY.HasValue && Math.Abs(_endY.Value - y) < double.Epsilon) return;

				SetEndPosition(_endX, y);
				RebuildVisualPreview();
			}
		}

		/// <summary>
		/// Controls the enabled state of the ending X and Y coordinates.
		/// </summary>
		public bool IsEndEnabled => CoordinateMode == CoordinateMode.Absolute && IsCreating;

		/// <summary>
		/// Delta X coordinate as invariant culture.
		/// </summary>
		public string DeltaX
		{
			get => GetInvariantString(_deltaX);
			set
			{
				if (!TryParseInvariantString(value, out var deltaX)) return;
				if (_deltaX.HasValue && Math.Abs(_deltaX.Value - deltaX) < double.Epsilon) return;

				// Keeps the current delta Y, or 0 if none, so only the X component changes.
				SetEndPositionFromDelta(new Point2d(deltaX, _deltaY ?? 0));
				RebuildVisualPreview();
			}
		}

		/// <summary>
		/// Delta Y coordinate as invariant culture.
		/// </summary>
		public string DeltaY
		{
			get => GetInvariantString(_deltaY);
			set
			{
				if (!TryParseInvariantString(value, out var deltaY)) return;
				if (_deltaY.HasValue && Math.Abs(_deltaY.Value - deltaY) < double.Epsilon) return;

				// Keeps the current delta X, or 0 if none.
				SetEndPositionFromDelta(new Point2d(_deltaX ?? 0, deltaY));
				RebuildVisualPreview();
			}
		}

		/// <summary>
		/// Controls the enabled state of the Delta X and Y coordinates.
		/// </summary>
		public bool IsDeltaEnabled => CoordinateMode == CoordinateMode.Delta && IsCreating;

		/// <summary>
		/// Length coordinate as invariant culture.
		/// </summary>
		public string Length
		{
			get => GetInvariantString(_length);
			set
			{
				if (!TryParseInvariantString(value, out var length)) return;
				if (_length.HasValue && Math.Abs(_length.Value - length) < double.Epsilon) return;

				// Keeps the current angle, or 0 if none.
				SetEndPositionFromRelativePolar(length, _angle ?? 0);
				RebuildVisualPreview();
			}
		}

		/// <summary>
		/// Angle coordinate as invariant culture.
		/// </summary>
		public string Angle
		{
			get => GetInvariantString(_angle);
			set
			{
				if (!TryParseInvariantString(value, out var angle)) return;
				if (_angle.HasValue && Math.Abs(_angle.Value - angle) < double.Epsilon) return;

				// Without a length, falls back to 0.0195, the same value ExitCreation uses as its
				// minimum distance. The typed angle is constrained first.
				SetEndPositionFromRelativePolar(_length ?? 0.0195, angle.ConstrainAngle());
				RebuildVisualPreview();
			}
		}

		/// <summary>
		/// Controls the enabled state of the Length and Angle coordinates.
		/// </summary>
		public bool IsPolarEnabled => CoordinateMode == CoordinateMode.RelativePolar && IsCreating;

		/// <inheritdoc />
		public override void Focus()
		{
			// While creating, focus goes to the current mode's field. Otherwise it goes to StartX.
			if (IsCreating)
			{
				FocusCreationControl();
				return;
			}

			Focus(LineCreationToolFocusProperty.StartX);
		}

		private void FocusCreationControl()
		{
			// Each mode focuses the first field of its pair. An unknown mode throws.
			switch (_coordinateMode)
			{
				case CoordinateMode.Absolute: Focus(LineCreationToolFocusProperty.EndX); break;
				case CoordinateMode.Delta: Focus(LineCreationToolFocusProperty.DeltaX); break;
				case CoordinateMode.RelativePolar: Focus(LineCreationToolFocusProperty.Length); break;
				default: throw new ArgumentOutOfRangeException(nameof(_coordinateMode), _coordinateMode, null);
			}
		}

		// IExplicitBindingSource
		/// <inheritdoc />
		public event EventHandler<EventArgs<object>> BindingSourceUpdate;

		/// <summary>
		/// Handles Tab. First it asks bindings to commit the focused field. Only when leaving the
		/// second field of a pair (StartY, EndY, DeltaY or Angle), without Shift, and with a
		/// complete start does it go further. If not yet creating, it enters creation at the typed
		/// start and returns true so the Tab is consumed. For example, start (10,5) with the end
		/// set to (0,0) gives delta (-10,-5). While creating, it moves FirstCreatedPoint to the
		/// typed start and returns false.
		/// </summary>
		private bool UpdatePropertySourcesAndCreationMode()
		{
			if (FocusedProperty == LineCreationToolFocusProperty.None) return false;

			var fullSet = FocusedProperty == LineCreationToolFocusProperty.StartY ||
				          FocusedProperty == LineCreationToolFocusProperty.EndY ||
			              FocusedProperty == LineCreationToolFocusProperty.DeltaY ||
			              FocusedProperty == LineCreationToolFocusProperty.Angle;

			// Raised before the pair check, so every focused field is committed, not just the
			// second of a pair.
			BindingSourceUpdate?.Invoke(this, new EventArgs<object>(FocusedProperty));

			if (!fullSet) return false;
			if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) return false;

			if (!_startX.HasValue || !_startY.HasValue) return false;
			var start = new Point2d(_startX.Value, _startY.Value);

			if (!IsCreating)
			{
				EnterCreation(start);
				SetEndPosition(Point2d.Zero);
				RaiseGeometryProperties(false);
				FocusCreationControl();

				return true;
			}

			FirstCreatedPoint = new Point2d(_startX.Value, _startY.Value);
			return false;
		}

		/// <inheritdoc />
		protected override void KeyDown(KeyEventArgs e)
		{
			// A, D, and P or R switch the coordinate mode and mark the key handled. Tab is marked
			// handled only when it started creation. base.KeyDown runs in every case.
			switch (e.Key)
			{
				case Key.Tab:
					if (UpdatePropertySourcesAndCreationMode()) e.Handled = true;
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

			base.KeyDown(e);
		}

		/// <summary>
		/// The current focused creation property.
		/// </summary>
		private LineCreationToolFocusProperty FocusedProperty { get; set; }

		// IKeyboardFocusState
		/// <inheritdoc />
		public void GotKeyboardFocus(object source)
		{
			// A source that is not a LineCreationToolFocusProperty maps to None, which makes Tab
			// do nothing here.
			FocusedProperty = source as LineCreationToolFocusProperty? ?? LineCreationToolFocusProperty.None;
		}
		/// <inheritdoc />
		public void LostKeyboardFocus(object source)
		{
			FocusedProperty = LineCreationToolFocusProperty.None;
		}

		private void AxisDragToPolar(ProfileData data)
		{
			// Before creation, this always switches to polar. While creating, it switches only
			// when Shift is among the current modifiers.
			if (IsCreating && !CurrentModifierFlags.HasFlag(ModifierFlags.Shift)) return;
			CoordinateMode = CoordinateMode.RelativePolar;
		}

		/// <summary>
		/// Enumerates profiles to change to polar editing while drag-creating.
		/// </summary>
		public IEnumerable<Profile> AxisDragToPolarProfiles
		{
			get
			{
				// Fires on Tab key down with one of the Shift keys as the modifier.
				yield return new ModifierKeyProfile(
					"AxisDragToPolar",
					Key.Tab, KeyState.Down, false,
					new[] { Key.LeftShift, Key.RightShift },
					ModifierKeyState.One);
			}
		}

		/// <inheritdoc />
		protected override bool CanAccept() => IsCreating;
		/// <inheritdoc />
		protected override void Accept(ProfileData data = null)
		{
			// Finishes at the typed end, not the pointer. It needs an active creation and both end
			// coordinates.
			if (!CanAccept() || !_endX.HasValue || !_endY.HasValue) return;

			ExitCreation(new Point2d(_endX.Value, _endY.Value));
		}

		/// <inheritdoc />
		protected override IEnumerable<object> GetHelpTextItems()
		{
			// Items with modifier flags are tied to those modifiers. LMB, Tab and Esc carry none.
			yield return new HelpTextItem("LMB", Properties.Resources.LineCreationHelpTextForLmb);
			yield return new HelpTextItem("Ctrl", Properties.Resources.LineCreationHelpTextForCtrl, ModifierFlags.Ctrl);
			yield return new HelpTextItem("Ctrl + Alt", Properties.Resources.SelectorHelpTextForCtrlShift, ModifierFlags.Ctrl | ModifierFlags.Alt);
			yield return new HelpTextItem("Shift", Properties.Resources.LineCreationHelpTextForShift, ModifierFlags.Shift);
			yield return new HelpTextItem("Wheel Up", Properties.Resources.SelectorHelpTextForMouseWheelUp, ModifierFlags.Ctrl | ModifierFlags.Alt);
			yield return new HelpTextItem("Wheel Down", Properties.Resources.SelectorHelpTextForMouseWheelDown, ModifierFlags.Ctrl | ModifierFlags.Alt);
			yield return new HelpTextItem("Tab", Properties.Resources.FocusPropertiesHelpText);
			yield return new HelpTextItem("Esc", Properties.Resources.CancelElementCreationHelpText);
		}
	}
}
