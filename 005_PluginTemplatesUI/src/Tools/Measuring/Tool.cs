/*
 * A three-mode measuring tool for the selected template pattern: the distance between two template
 * points, the angle at a template point between its two connected points, and the arc length of a
 * hovered continuous entity. Input profiles map mouse and key events to handlers through string
 * ids. In length mode each click advances the Initial → Subsequent → None cycle, and a click in
 * None resets to Initial. While the state is Subsequent, every mouse move updates the bindable
 * values and redraws a measuring line on the canvas from the start point to the tracked point.
 * Reset, a mode change and Cleanup remove that line. The copy commands convert the values out of
 * native units before placing them on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Presentation.Visuals.Selectors;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;
using Templates.Engine.Utilities;
using Quaneren.Presentation.Core.Editors;
using Point = Quaneren.Core.Geometry.Point2d;
using ResourceStrings = Plugin.Templates.UI.Properties.Resources;

namespace Plugin.Templates.UI.Tools.Measuring
{
	public sealed class Tool : ProfileTool
	{
		#region Constants

		/// <summary>
		/// Two profiles share MouseMoveId, one for each button state, so a move routes to
		/// HandleMouseMove whether or not a button is held.
		/// </summary>
		private const string MouseMoveId = "Move";
		private const string MouseClickId = "Click";
		private const string EscapeId = "Escape";
		private const string ResetId = "Reset";

		#endregion

		/// <summary>
		/// This starts as the cursor's canvas point and snaps to an activated template point. It is
		/// in the same coordinates as GetTransformedStart, so UpdateEnd can subtract the two
		/// directly.
		/// </summary>
		private Point2d TrackedPoint { get; set; }

		#region Fields

		private MeasureToolView _view;

		private MeasureMode _measureMode;
		private RenderDescriptions _measuringVisual;

		/// <summary>
		/// The state starts as Initial, so the first length-mode click captures the start point.
		/// </summary>
		private ToolState _state = ToolState.Initial;

		/// <summary>
		/// This holds the start point in pattern-local coordinates. Pattern.Location is added
		/// wherever it is drawn or measured.
		/// </summary>
		private TemplatePoint _start;

		private readonly TemplatePointSelector _templatePointSelector;
		private readonly SingleEntitySelector _entitySelector;
		private readonly AngleSetSelector _angleSetSelector;

		private double _angleAtPoint;
		/// <summary>
		/// This holds the direction of the length-mode delta. _angleAtPoint holds the angle-mode
		/// result.
		/// </summary>
		private double _angle;

		#endregion

		#region Construction

		public Tool(IEditor editor) : base(editor)
		{
			SetStatusText(ResourceStrings.MeasureToolFirst);
			SetViewCursor(Cursors.Cross);
			_templatePointSelector = new TemplatePointSelector(editor, CheckTemplatePointAvailability);
			_entitySelector = new SingleEntitySelector(editor, (entity, state) => entity is ContinuousEntity, entity => true);
			// The lambda reads SelectedPattern on every check, so validity follows whichever
			// pattern is selected at hover time.
			_angleSetSelector = new AngleSetSelector(editor, (point, state) => ToolUtilities.IsPointValidForAngle(point, SelectedPattern.Pattern));
			_templatePointSelector.ToggleVisualStates(_state, true);
			_entitySelector.ToggleVisualStates(ToolState.None, true);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The view is created once, on first access, with this tool as its binding source.
		/// </summary>
		public override object View => _view ?? (_view = new MeasureToolView { DataContext = this });

		public override string Name => Resources.MeasureTool;
		public override string ImageName => "Ruler";

		public bool MeasureDistance
		{
			get => _measureMode == MeasureMode.Length;
			set
			{
				// Setting the property to false does nothing. The mode changes only when one of
				// the three mode properties is set to true.
				if (!value) return;
				SetViewCursor(Cursors.Cross);
				SetMode(MeasureMode.Length);
			}
		}
		public bool MeasureAngle
		{
			get => _measureMode == MeasureMode.Angle;
			set
			{
				if (!value) return;
				SetViewCursor(Cursors.Cross);
				SetMode(MeasureMode.Angle);
				_angleSetSelector.ToggleVisualStates(ToolState.None, true);
			}
		}

		public bool MeasureEntity
		{
			get => _measureMode == MeasureMode.Entity;
			set
			{
				if (!value) return;
				// The cursor stays default until HandleMouseMove finds an entity under it and
				// switches to Hand.
				SetViewCursor(null);
				SetMode(MeasureMode.Entity);
			}
		}

		public double AngleAtPoint
		{
			get => _angleAtPoint;
			set => Set(() => AngleAtPoint, ref _angleAtPoint, value);
		}

		#endregion

		#region Data-Bindable Properties

		public string PatternName => SelectedPattern.Pattern.Name;
		public double DeltaX { get; private set; }
		public double DeltaY { get; private set; }
		public double Length { get; private set; }
		public double Angle
		{
			get { return _angle; }
			private set
			{
				// Angle raises its own change notification through Set. UpdateEnd raises DeltaX,
				// DeltaY and Length explicitly because their setters do not.
				Set(() => Angle, ref _angle, value);
			}
		}
		public double EntityLength { get; private set; }

		#endregion

		#region Commands

		private RelayCommand _copyDeltaXCommand;

		private void CopyDeltaX()
		{
			CopyToClipboard(DeltaX);
		}
		public RelayCommand CopyDeltaXCommand => _copyDeltaXCommand ?? (_copyDeltaXCommand = new RelayCommand(CopyDeltaX));


		private RelayCommand _copyDeltaYCommand;

		private void CopyDeltaY()
		{
			CopyToClipboard(DeltaY);
		}
		public RelayCommand CopyDeltaYCommand => _copyDeltaYCommand ?? (_copyDeltaYCommand = new RelayCommand(CopyDeltaY));

		private RelayCommand _copyLengthCommand;
		private void CopyLength()
		{
			CopyToClipboard(Length);
		}
		public RelayCommand CopyLengthCommand => _copyLengthCommand ?? (_copyLengthCommand = new RelayCommand(CopyLength));

		private RelayCommand _copyEntityLengthCommand;

		public RelayCommand CopyEntityLengthCommand => _copyEntityLengthCommand ?? (_copyEntityLengthCommand = new RelayCommand(CopyEntityLength));

		private void CopyEntityLength()
		{
			CopyToClipboard(EntityLength);
		}

		private RelayCommand _copyAngleCommand;
		private void CopyAngle()
		{
			CopyToClipboard(_angle, true);
		}
		public RelayCommand CopyAngleCommand => _copyAngleCommand ?? (_copyAngleCommand = new RelayCommand(CopyAngle));

		private RelayCommand _copyAngleAtPointCommand;
		public RelayCommand CopyAngleAtPointCommand => _copyAngleAtPointCommand ?? (_copyAngleAtPointCommand = new RelayCommand(CopyAngleAtPoint));
		private void CopyAngleAtPoint()
		{
			CopyToClipboard(_angleAtPoint, true);
		}

		#endregion

		#region Event Handlers

		private void SetMode(MeasureMode mode)
		{
			var old = _measureMode;
			_measureMode = mode;

			// All three properties are raised so every bound mode flag refreshes, including the
			// one that just turned false.
			RaisePropertyChanged(() => MeasureAngle);
			RaisePropertyChanged(() => MeasureDistance);
			RaisePropertyChanged(() => MeasureEntity);

			// A real mode change drops any half-finished length measurement without re-rendering
			// and restores the point visuals for Initial.
			if (old != _measureMode)
			{
				Reset(false);
				_templatePointSelector.ToggleVisualStates(_state, true);
			}
		}

		private void HandleMouseDown(ProfileData data)
		{
			if (_measureMode == MeasureMode.Length && _templatePointSelector.ActivePoint != null)
			{
				switch (_state)
				{
					case ToolState.None:
						// A click after a finished measurement only clears it back to Initial.
						// Starting a new measurement takes another click.
						Reset(true);
						break;
					case ToolState.Initial:
						_state = ToolState.Subsequent;
						_templatePointSelector.ToggleVisualStates(_state, false);
						SetStatusText(ResourceStrings.MeasureToolMeasure);

						// The start point must be set before MakeVisual, because MakeVisual reads
						// GetTransformedStart.
						_start = _templatePointSelector.ActivePoint.Point;
						_measuringVisual = MakeVisual();
						Canvas.AddRenderDescriptions(_measuringVisual, RenderDescriptionFlags.None);
						break;
					case ToolState.Subsequent:
						// In None, HandleMouseMove returns at once, so the last DeltaX, DeltaY and
						// Length stay displayed and frozen.
						_state = ToolState.None;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		private void HandleMouseMove(ProfileData data)
		{
			if (_state == ToolState.None)
				return;

			var mousePoint = Editor.InputEventManager.TrackedPoint;
			TrackedPoint = GetCanvasPoint(mousePoint.ToVector2());

			switch (_measureMode)
			{
				case MeasureMode.Length:
					// Passing _state lets CheckTemplatePointAvailability exclude the start point
					// from snapping during Subsequent.
					if (_templatePointSelector.TryActivateVisual(mousePoint.ToVector2(), _state))
					{
						TrackedPoint = SelectedPattern.Pattern.Location + _templatePointSelector.ActivePoint.Point.Point;
					}

					if (_state == ToolState.Subsequent)
					{
						ModifyVisual();
						UpdateEnd(TrackedPoint);
					}
					break;
				case MeasureMode.Angle:
					// If no valid angle point is under the cursor, AngleAtPoint keeps its previous
					// value.
					if (!_angleSetSelector.TryActivateVisual(mousePoint.ToVector2(), ToolState.None))
					{
						return;
					}
					TrackedPoint = SelectedPattern.Pattern.Location + _angleSetSelector.ActivePoint.Point.Point;
					UpdateAngleAtPoint();
					break;
				case MeasureMode.Entity:
					if (!_entitySelector.TryActivateVisual(TrackedPoint.ToVector2(), ToolState.None))
					{
						SetViewCursor(null);
						break;
					}
					SetViewCursor(Cursors.Hand);

					// The cast holds because the entity selector accepts only ContinuousEntity
					// instances.
					EntityLength = ((ContinuousEntity)_entitySelector.ActiveEntity.Entity).GetArcLength();
					RaisePropertyChanged(()=> EntityLength);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void UpdateAngleAtPoint()
		{
			// Connected points are gathered in the dictionary's enumeration order, not in
			// ConnectedPoints order. The active point is passed as the middle argument, i.e. the
			// vertex.
			var connectedPoints = SelectedPattern.Pattern.TemplatePoints.Where(p => _angleSetSelector.ActivePoint.Point.ConnectedPoints.Contains(p.Key))
				.Select(p => p.Value).ToList();
			// Points with any other number of connections leave AngleAtPoint unchanged.
			if (connectedPoints.Count != 2)
				return;

			var angleAtPoint = EngineUtilities.FindAngleBetweenPoints(connectedPoints[0], _angleSetSelector.ActivePoint.Point,
				connectedPoints[1]);
			AngleAtPoint = angleAtPoint;
		}

		private void UpdateEnd(Point2d end)
		{
			// For example, start (1,2) with pattern location (10,0) gives (11,2). An end of (14,6)
			// then gives delta (3,4), DeltaX 3, DeltaY 4 and Length 5.
			var delta = end - GetTransformedStart();

			DeltaX = delta.X;
			DeltaY = delta.Y;
			Length = delta.Abs();
			Angle = delta.Angle;

			RaisePropertyChanged(() => DeltaX);
			RaisePropertyChanged(() => DeltaY);
			RaisePropertyChanged(() => Length);
		}

		private void HandleEscape(ProfileData data)
		{
			// Escape leaves the tool when nothing is in progress or the mode is not length.
			// Otherwise it only cancels the current measurement.
			if (_state == ToolState.Initial || _measureMode != MeasureMode.Length)
			{
				Editor.StopMeasuring();
				return;
			}

			Reset(true);
		}

		private void HandleReset(ProfileData data)
		{
			// The Reset mouse profile behaves exactly like Escape.
			HandleEscape(data);
		}

		#endregion

		#region Measuring

		private void Reset(bool render)
		{
			RemoveMeasuringVisual(render);

			_state = ToolState.Initial;
			SetStatusText(ResourceStrings.MeasureToolFirst);
		}

		private void ModifyVisual()
		{
			var newValue = MakeVisual();
			// The canvas swaps the old descriptions for the new ones. _measuringVisual is then
			// refilled in place, so later replace and remove calls use the same collection object
			// that was added.
			Editor.Canvas.ReplaceRenderDescriptions(_measuringVisual, newValue, false);
			_measuringVisual.Clear();
			_measuringVisual.AddRange(newValue);
		}

		private RenderDescriptions MakeVisual()
		{
			return ControlVisualBuilder.BuildCreationVisualRenderDescriptions(
				Editor,
				GetTransformedStart().ToVector2(),
				TrackedPoint.ToVector2(),
				Editor.Brushes.Common[TemplateBrush.MeasureLineStroke],
				false);
		}

		private Point2d GetTransformedStart()
		{
			return _start.Point + SelectedPattern.Pattern.Location;
		}

		#endregion

		/// <summary>
		/// This filters the points the point selector may activate. None allows no point, Initial
		/// allows every point, and Subsequent allows every point except the start (by reference).
		/// </summary>
		private bool CheckTemplatePointAvailability(TemplatePoint point, ToolState state)
		{
			switch (state)
			{
				case ToolState.None:
					return false;
				case ToolState.Initial:
					return true;
				case ToolState.Subsequent:
					return ReferenceEquals(point, _start) == false;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		#region Profile Tool Implementation

		#region Overrides of ProfileTool

		protected override IEnumerable<Quaneren.Presentation.Core.Inputs.Profile> GetProfiles()
		{
			yield return new MouseProfile(MouseClickId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
			yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
			yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
			yield return new KeyProfile(EscapeId, Key.Escape, KeyState.Down, false);
			yield return new MouseProfile(ResetId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
		}

		protected override Action<ProfileData> GetAction(string id)
		{
			switch (id)
			{
				case MouseClickId: return HandleMouseDown;
				case MouseMoveId: return HandleMouseMove;
				case EscapeId: return HandleEscape;
				case ResetId: return HandleReset;
				default:
					// Any id not returned by GetProfiles ends here.
					throw new InvalidOperationException($"No action for input id: {id}");
			}
		}

		#endregion

		#region Tool Overrides

		private void CopyToClipboard(double value, bool isAngle = false)
		{
			// The value is converted to display units, then formatted with three decimals. For
			// example, 12.34567 becomes "12.346".
			double newValue = isAngle ? SettingsSource.AngleConverter.FromNative(value) : SettingsSource.LengthConverter.FromNative(value);
			ClipboardEx.SetText(string.Format("{0:F3}", newValue), TextDataFormat.UnicodeText);
		}

		#endregion

		#region Conversions

		private void RemoveMeasuringVisual(bool render)
		{
			// _measuringVisual is null until the first length-mode click, so the null check guards
			// removal before that click.
			if (_measuringVisual != null && _measuringVisual.Any())
			{
				Editor.Canvas.RemoveRenderDescriptions(_measuringVisual, true);
				_measuringVisual.Clear();
			}

			// Rendering happens even when nothing was removed, whenever the caller asks for it.
			if (render) Editor.Canvas.Render();
		}

		#endregion

		#region Clean-Up

		public override void Cleanup()
		{
			// Template point visuals left Disabled or Enabled by the selectors are returned to
			// Normal before the tool goes away.
			foreach (var visualPair in SelectedPattern.TemplatePointVisuals)
				if (visualPair.Value.State != VisualAvailabilityState.Normal) visualPair.Value.SetVisualState(VisualAvailabilityState.Normal);

			RemoveMeasuringVisual(true);

			// Setting None makes any later mouse moves no-ops.
			_state = ToolState.None;

			base.Cleanup();
		}

		#endregion

		#region HandleStateRetriever interface

		protected override void RequestFocus(object state)
		{
			// The current measure mode is passed instead of the supplied state.
			base.RequestFocus(_measureMode);
		}

		#endregion

		#endregion
	}
}
