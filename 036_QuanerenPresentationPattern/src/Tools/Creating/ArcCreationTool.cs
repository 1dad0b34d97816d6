/*
 * Drives interactive creation of a three-point arc, moving through the Start, End and Middle steps
 * as the user clicks, moves the pointer or types coordinates. The current step decides what a
 * pointer update changes: the start, the end, or a middle point fitted onto the preview arc.
 * Start, end and middle are stored as six nullable coordinates, which both the text properties and
 * the Point2d properties read and write, so typing and pointing edit the same state. Each change
 * rebuilds the canvas preview and, at background dispatcher priority, the derived center, radius
 * and sweep text. Finishing adds an arc, or a line when the middle sits almost on the chord, and
 * the next start is placed where the last creation ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Parameters;
using PatternResources = Quaneren.Presentation.Pattern.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Tools.Creating;

[Obfuscation(Exclude = true)]
public sealed class ArcCreationTool : CreationTool
{
    #region Constructors ======================================================

    public ArcCreationTool(IEditor editor)
        : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/curves?section=arc")
    {
        // Loads the plotting tools that apply to arcs and preselects the one stored in the editor
        // settings; Cleanup writes the current selection back to that same setting.
        GetAvailablePlottingTools(typeof(ArcEntity),
            SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference);

        // Seeds the auto-closing flag from the persisted tool settings; Cleanup copies the
        // property back so the choice survives between sessions.
        _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
    }
    #endregion // Constructors

    #region Cleanup ===========================================================

    /// <summary>
    /// Persists the selected plotting tool and the auto-closing flag before base cleanup runs,
    /// while SelectedPlottingTool is still available.
    /// </summary>
    public override void Cleanup()
    {
        SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference =
            SettingsSource.ToolCollection.GetToolReference(SelectedPlottingTool);
        Settings.IsAutomaticallyClosing = IsAutomaticallyClosing;
        base.Cleanup();
    }
    #endregion // Cleanup

    #region Properties ========================================================

    public override string Name => Core.Properties.Resources.ArcCreationTool;

    public override string Description => Core.Properties.Resources.ArcCreationToolDescription;

    public override string ImageName => "Arc";

    public override Type ElementType => typeof(ArcEntity);
    #endregion // Properties

    #region Settings ==========================================================

    private ArcCreationToolSettings _settings;

    /// <summary>
    /// Loaded lazily on first access and cached in _settings, so later reads return the same
    /// settings object.
    /// </summary>
    public ArcCreationToolSettings Settings => _settings ??= GetSettings<ArcCreationToolSettings>(true);
    #endregion // Settings

    #region State =============================================================

    private ArcCreationToolStep _step;

    public ArcCreationToolStep Step
    {
        get => _step;
        private set
        {
            // The three Is*Enabled properties depend on _step, so they are re-raised after every
            // step change to keep the bound inputs in sync.
            Set(() => Step, ref _step, value);
            RaisePropertyChanged(() => IsStartEnabled);
            RaisePropertyChanged(() => IsEndEnabled);
            RaisePropertyChanged(() => IsMiddleEnabled);
        }
    }
    #endregion // State

    #region Axis ==============================================================

    /// <inheritdoc />
    public override bool AllowDraggingAlongAxis => _step != ArcCreationToolStep.Middle;
    #endregion // Axis

    #region Interaction =======================================================

    /// <summary>
    /// When exactly one interactive visual is selected, the start is reset to the pointer position
    /// and the end and middle text is cleared. Then base cancellation runs and the tool always
    /// returns to the Start step.
    /// </summary>
    public override void Cancel(ProfileData data = null)
    {
        if (EntityVisuals.SelectedInteractive.Count() == 1)
        {
            StartPoint = LastMutationCanvasPoint;
            EndX = string.Empty;
            EndY = string.Empty;
            MiddleX = string.Empty;
            MiddleY = string.Empty;
        }

        base.Cancel(data);
        Step = ArcCreationToolStep.Start;
    }

    /// <summary>
    /// Does nothing unless an end exists and the preview entity is an arc. Otherwise it moves the
    /// arc's end to EndPoint and asks the arc for the middle nearest the desired point, so the
    /// stored middle comes from arc geometry rather than from the raw pointer position.
    /// </summary>
    private void SetClosestMiddle(Point2d desiredMiddle)
    {
        if (EndPoint is null) return;
        if (Visual?.Entity is not ArcEntity arc) return;

        MiddlePoint = arc.WithEnd(EndPoint.Value).WithClosestMiddle(desiredMiddle).Middle;
    }
    #endregion // Interaction

    #region Creation ==========================================================

    protected override void UpdateCreation(ProfileData data = null)
    {
        // Any pointer-driven creation update clears the keyboard-focus flag, which narrows the
        // Is*Enabled properties back to the current step only.
        base.UpdateCreation(data);

        if (_isContentKeyboardFocused)
        {
            _isContentKeyboardFocused = false;
            RaisePropertyChanged(() => IsStartEnabled);
            RaisePropertyChanged(() => IsEndEnabled);
            RaisePropertyChanged(() => IsMiddleEnabled);
        }

        // Routes the latest pointer position to the point that the current step edits; an unknown
        // step value throws.
        switch (_step)
        {
            case ArcCreationToolStep.Start:
                StartPoint = LastMutationCanvasPoint;
                break;

            case ArcCreationToolStep.End:
                EndPoint = LastMutationCanvasPoint;
                break;

            case ArcCreationToolStep.Middle:
                // Hides the snap cursor preview during the Middle step, since the pointer position
                // is only used as a hint for the fitted middle.
                SnapController.IsCursorPointPreviewVisible = false;
                SetClosestMiddle(LastMutationCanvasPoint);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        UpdateReadOnlyProperties();
    }

    /// <summary>
    /// Yields the first point plus a second point offset by 0.0195 along X, giving a two-point
    /// creation seed.
    /// </summary>
    protected override IEnumerable<Point2d> GetCreationPoints()
    {
        yield return FirstCreatedPoint;
        yield return FirstCreatedPoint + new Point2d(0.0195, 0);
    }

    /// <summary>
    /// Selects which preview geometry point follows the pointer: none at Start, the end during End,
    /// and the arc midpoint during Middle.
    /// </summary>
    protected override GeometryPoint MutationGeometryPoint
    {
        get
        {
            if (Visual is null)
                return null;

            switch (_step)
            {
                case ArcCreationToolStep.Start:
                    // Need to start moving over the entity to report the B point
                    return null;

                case ArcCreationToolStep.End:
                    // During End the preview may be either a line or an arc, so the line's B point
                    // is tried first and the arc's end is used when it is absent.
                    return Visual.GetGeometryPoint(Elements.Line.LineGeometryPointProperty.B)
                           ?? Visual.GetGeometryPoint(Elements.Arc.ArcGeometryPointProperty.End);

                case ArcCreationToolStep.Middle:
                    return Visual.GetGeometryPoint(Elements.Arc.ArcGeometryPointProperty.Midpoint);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Uses the selected plotting layer, or the reference layer when none is selected, with an
    /// empty extra-layer list and an empty dynamic entity collection.
    /// </summary>
    private Entity BuildLineEntity(Point2d a, Point2d b)
    {
        return new LineEntity(
            GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer,
            new List<Layer>().AsReadOnly(),
            new Line2d(a, b),
            null,
            new DynamicEntityCollection().AsReadOnly(),
            null,
            -1);
    }

    /// <summary>
    /// Returns false when the middle lies within 1e-3 of the chord from start to end, which is too
    /// flat to define an arc. For example, start (0,0), end (4,0) and middle (2,0.0005) counts as
    /// flat.
    /// </summary>
    private static bool HasEnoughBulge(Point2d start, Point2d end, Point2d middle)
    {
        const double bulgeTolerance = 1e-3;
        var chord = new Line2d(start, end);
        return !chord.IsCloseEnough(middle, bulgeTolerance);
    }

    /// <summary>
    /// Points arrive ordered start, end, middle; Arc2d takes start, middle, end, hence the index
    /// order 0, 2, 1. A flat middle falls back to a line.
    /// </summary>
    private Entity BuildArcEntity(IList<Point2d> points)
    {
        if (!HasEnoughBulge(points[0], points[1], points[2]))
            return BuildLineEntity(points[0], points[1]);

        return new ArcEntity(
            GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer,
            new List<Layer>().AsReadOnly(),
            new Arc2d(points[0], points[2], points[1]),
            null,
            new DynamicEntityCollection().AsReadOnly(),
            null,
            -1);
    }

    /// <summary>
    /// Two points give a line, three give an arc (or a line when flat), and any other count gives
    /// null, which callers must handle.
    /// </summary>
    protected override Entity BuildEntity(IList<Point2d> points)
    {
        switch (points.Count)
        {
            case 2:
                return BuildLineEntity(points[0], points[1]);

            case 3:
                return BuildArcEntity(points);

            default:
                return null;
        }
    }

    protected override EntityVisualBuildOptions VisualPreviewBuildOptions => EntityVisualBuildOptions.GeometryPoints;

    /// <summary>
    /// The first click places both start and end at the same point and moves to the End step, so
    /// the preview begins as a zero-length line that stretches with the pointer.
    /// </summary>
    protected override void EnterCreation(Point2d point, bool isCreatingVisualPreview = true)
    {
        base.EnterCreation(point, isCreatingVisualPreview);
        StartPoint = point;
        EndPoint = point;
        Step = ArcCreationToolStep.End;
    }

    /// <summary>
    /// Places the initial middle a quarter of the chord length away from the chord center, on the
    /// perpendicular. For example, start (0,0) and end (4,0) give center (2,0), d = 1, and a middle
    /// one unit off (2,0) perpendicular to the chord.
    /// </summary>
    private static Point2d GetDefaultMiddle(Point2d start, Point2d end)
    {
        var orB = new Line2d(start, end);
        var midPoint = orB.Center();
        var d = orB.Length / 4;

        return midPoint + (end - midPoint).Unit().Rotate(Math.PI / 2) * d;
    }

    /// <summary>
    /// Each click is recorded as the last created point. What happens next depends on the step: a
    /// click at Middle finishes the arc, a click at End confirms the end, and a click at Start is
    /// ignored here.
    /// </summary>
    protected override void ContinueCreation(Point2d point)
    {
        LastCreatedPoint = point;

        if (Step == ArcCreationToolStep.Middle)
        {
            // Finishing via ExitCreation resets the step to Start, and the context menu is
            // re-enabled only once that is done.
            ExitCreation(point);
            ContextMenuOpeningMode = ContextMenuOpeningMode.Enabled;
            return;
        }

        if (Step != ArcCreationToolStep.End)
            return;

        // A click within 0.011 of the first created point does not confirm an end, which prevents
        // a degenerate chord.
        if (FirstCreatedPoint.IsWithinCircle(point, 0.011))
            return; // We are the first point, do not create a line between these two points

        if (StartPoint is null || EndPoint is null)
            return;

        // Computes a default middle so the Middle step starts with a visible bulge instead of a
        // flat arc.
        MiddlePoint = GetDefaultMiddle(StartPoint.Value, EndPoint.Value);

        Step = ArcCreationToolStep.Middle;

        // Axis dragging is turned off because the middle is fitted onto the arc;
        // AllowDraggingAlongAxis also reports false during Middle.
        DisableAxisDragging();
        // Rebuilds the preview straight from the three points, so the next SetClosestMiddle call
        // finds an arc entity on the visual.
        Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(),
            BuildEntity([StartPoint.Value, EndPoint.Value, MiddlePoint.Value]), VisualPreviewBuildOptions));

        UpdateReadOnlyProperties();
    }

    protected override void ExitCreation(Point2d point)
    {
        // Adds an entity only when all three points exist. The bulge check picks between a
        // two-point and a three-point list, so BuildEntity returns a line or an arc, and the
        // operation report is chosen to match.
        if (StartPoint is not null && EndPoint is not null && MiddlePoint is not null)
        {
            var start = StartPoint.Value;
            var end = EndPoint.Value;
            var middle = MiddlePoint.Value;
            Point2d[] points = HasEnoughBulge(start, end, middle)
                ? [StartPoint.Value, EndPoint.Value, MiddlePoint.Value]
                : [StartPoint.Value, EndPoint.Value];

            var entity = BuildEntity(points);

            if (entity is not null)
            {
                OperationReport report = entity is LineEntity line
                    ? new LineCreationToolReport(line)
                    : new ArcCreationToolReport((ArcEntity)entity);
                AddEntity(entity, report, selectionState: IsAutomaticallyClosing);
            }
        }

        // Once base exit runs, the start moves to the exit point and the end, middle and derived
        // text are cleared. The next arc can then begin where this one ended.
        base.ExitCreation(point);
        StartPoint = point;
        EndPoint = null;
        MiddlePoint = null;
        CenterX = string.Empty;
        CenterY = string.Empty;
        Radius = string.Empty;
        SweepAngle = string.Empty;
        RaisePropertyChanged();
        // The step is reset last so that the Is*Enabled notifications see the cleared state.
        Step = ArcCreationToolStep.Start;
    }

    private void UpdateReadOnlyProperties()
    {
        // Skips the derived values while not creating, while any point is missing, or while the
        // middle is too flat to form an arc.
        if (!IsCreating || StartPoint is null || EndPoint is null || MiddlePoint is null)
            return;

        if (!HasEnoughBulge(StartPoint.Value, EndPoint.Value, MiddlePoint.Value))
            return;

        // Runs at background priority, so the points are checked again inside the callback,
        // because they may have changed or been cleared before it runs. Exceptions are written to
        // the console instead of propagating out of the dispatcher callback.
        Canvas.Dispatcher.BeginInvoke(DispatcherPriority.Background, () =>
        {
            try
            {
                if (StartPoint is null || MiddlePoint is null || EndPoint is null)
                    return;

                // CenterX, CenterY, Radius and SweepAngle have private setters that raise nothing
                // themselves, so the parameterless RaisePropertyChanged call that follows is what
                // publishes the new values.
                var arc = new Arc2d(StartPoint.Value, MiddlePoint.Value, EndPoint.Value);
                CenterX = GetInvariantString(arc.Center.X);
                CenterY = GetInvariantString(arc.Center.Y);
                Radius = GetInvariantString(arc.Radius);
                SweepAngle = GetInvariantString(arc.SweepAngle);
                RaisePropertyChanged();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        });
    }

    /// <summary>
    /// Mirrors the routing in UpdateCreation for pointer moves, without hiding the cursor preview;
    /// derived values are refreshed only while creating.
    /// </summary>
    protected override void UpdateVisual(Point2d point)
    {
        base.UpdateVisual(point);

        switch (_step)
        {
            case ArcCreationToolStep.Start:
                StartPoint = LastMutationCanvasPoint;
                break;

            case ArcCreationToolStep.End:
                EndPoint = LastMutationCanvasPoint;
                break;

            case ArcCreationToolStep.Middle:
                SetClosestMiddle(LastMutationCanvasPoint);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        if (IsCreating)
            UpdateReadOnlyProperties();
    }

    /// <summary>
    /// Sends nothing until creation has started and both start and end exist; the preview uses
    /// three points once a middle exists and two before that.
    /// </summary>
    protected override void RebuildVisualPreview()
    {
        if (!IsCreating || Visual is null || StartPoint is null || EndPoint is null)
            return;

        var points = MiddlePoint is not null
            ? new[] { StartPoint.Value, EndPoint.Value, MiddlePoint.Value }
            : new[] { StartPoint.Value, EndPoint.Value };
        Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(),
            BuildEntity(points), VisualPreviewBuildOptions));
    }

    /// <summary>
    /// Rebuilds the preview after the plotting tool changes so that it reflects the new selection.
    /// </summary>
    protected override void OnSelectedPlottingToolChanged()
    {
        base.OnSelectedPlottingToolChanged();
        RebuildVisualPreview();
    }

    #endregion // Creation

    #region Content properties ================================================

    #region Start -------------------------------------------------------------
    public string StartX
    {
        get => GetInvariantString(_startX);
        set
        {
            // Blank input clears only this coordinate, which makes StartPoint null, and skips the
            // preview rebuild. Unparsable input is ignored and leaves the previous value.
            if (string.IsNullOrWhiteSpace(value))
            {
                _startX = null;
                RaisePropertyChanged(() => StartX);
                return;
            }

            if (!TryParseInvariantString(value, out var x))
                return;

            _startX = x;
            RaisePropertyChanged(() => StartX);
            RaisePropertyChanged(() => StartPoint);
            UpdateReadOnlyProperties();
            RebuildVisualPreview();
        }
    }

    public string StartY
    {
        get => GetInvariantString(_startY);
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                _startY = null;
                RaisePropertyChanged(() => StartY);
                return;
            }

            if (!TryParseInvariantString(value, out var y))
                return;

            _startY = y;
            RaisePropertyChanged(() => StartY);
            RaisePropertyChanged(() => StartPoint);

            // Once both start coordinates are typed, an idle tool enters creation at that point;
            // while already creating, the typed point replaces the first created point instead.
            if (StartPoint is not null)
            {
                if (!IsCreating)
                    EnterCreation(StartPoint.Value); // put into creation mode so we can snap next time the user tabs out of the creation
                else
                    FirstCreatedPoint = StartPoint.Value;
            }

            UpdateReadOnlyProperties();
            RebuildVisualPreview();
        }
    }

    /// <summary>
    /// Gets whether the tool is currently allowing the user to enter the Start position values via pointing device.
    /// </summary>
    public bool IsStartEnabled => _isContentKeyboardFocused || _step == ArcCreationToolStep.Start;
    #endregion // Start

    #region End ---------------------------------------------------------------
    /// <summary>
    /// Typing an end X also moves LastCreatedPoint once both end coordinates exist, but the step
    /// does not advance; that happens only from EndY.
    /// </summary>
    public string EndX
    {
        get => GetInvariantString(_endX);
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                _endX = null;
                RaisePropertyChanged(() => EndX);
                return;
            }

            if (!TryParseInvariantString(value, out var x))
                return;

            _endX = x;
            RaisePropertyChanged(() => EndX);
            RaisePropertyChanged(() => EndPoint);

            if (EndPoint is not null)
                LastCreatedPoint = EndPoint.Value;

            UpdateReadOnlyProperties();
            RebuildVisualPreview();
        }
    }

    public string EndY
    {
        get => GetInvariantString(_endY);
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                _endY = null;
                RaisePropertyChanged(() => EndY);
                return;
            }

            if (!TryParseInvariantString(value, out var y))
                return;

            _endY = y;
            RaisePropertyChanged(() => EndY);
            RaisePropertyChanged(() => EndPoint);

            // Completing EndY while creating at the End step acts like a click at that point and
            // advances to the Middle step.
            if (IsCreating && Step == ArcCreationToolStep.End)
                if (EndPoint is not null)
                    ContinueCreation(EndPoint.Value);

            UpdateReadOnlyProperties();
            RebuildVisualPreview();
        }
    }

    /// <summary>
    /// Gets whether the tool is currently allowing the user to enter the End position values via pointing device.
    /// </summary>
    public bool IsEndEnabled => _isContentKeyboardFocused || _step == ArcCreationToolStep.End;
    #endregion // End

    #region Middle ------------------------------------------------------------
    /// <summary>
    /// Typed middle values are stored as given and are not fitted onto the arc, unlike pointer
    /// updates, which go through SetClosestMiddle.
    /// </summary>
    public string MiddleX
    {
        get => GetInvariantString(_middleX);
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                _middleX = null;
                RaisePropertyChanged(() => MiddleX);
                return;
            }

            if (!TryParseInvariantString(value, out var x))
                return;

            _middleX = x;
            RaisePropertyChanged(() => MiddleX);
            RaisePropertyChanged(() => MiddlePoint);

            UpdateReadOnlyProperties();
            RebuildVisualPreview();
        }
    }

    public string MiddleY
    {
        get => GetInvariantString(_middleY);
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                _middleY = null;
                RaisePropertyChanged(() => MiddleY);
                return;
            }

            if (!TryParseInvariantString(value, out var y))
                return;

            _middleY = y;
            RaisePropertyChanged(() => MiddleY);
            RaisePropertyChanged(() => MiddlePoint);

            UpdateReadOnlyProperties();
            RebuildVisualPreview();
        }
    }

    /// <summary>
    /// Gets whether the tool is currently allowing the user to enter the Middle position values via pointing device.
    /// </summary>
    public bool IsMiddleEnabled => (IsCreating && _isContentKeyboardFocused) || _step == ArcCreationToolStep.Middle;

    #endregion // Middle

    #region Collated Point values ---------------------------------------------
    private double? _startX;
    private double? _startY;
    private double? _endX;
    private double? _endY;
    private double? _middleX;
    private double? _middleY;

    /// <summary>
    /// Null when either coordinate is missing. Assigning null clears both coordinates; assigning a
    /// point notifies the point and both text properties at once.
    /// </summary>
    public Point2d? StartPoint
    {
        get => _startX is not null && _startY is not null
            ? new Point2d(_startX.Value, _startY.Value)
            : null;
        set
        {
            if (value is null)
            {
                _startX = null;
                _startY = null;
            }
            else
            {
                _startX = value.Value.X;
                _startY = value.Value.Y;
            }

            RaisePropertyChanged(() => StartPoint);
            RaisePropertyChanged(() => StartX);
            RaisePropertyChanged(() => StartY);
        }
    }

    public Point2d? EndPoint
    {
        get => _endX is not null && _endY is not null
            ? new Point2d(_endX.Value, _endY.Value)
            : null;
        set
        {
            if (value is null)
            {
                _endX = null;
                _endY = null;
            }
            else
            {
                _endX = value.Value.X;
                _endY = value.Value.Y;
            }

            // Unlike StartPoint, the End and Middle notifications are queued on the background
            // dispatcher rather than raised inline.
            BeginInvokeOnBackground(() =>
            {
                RaisePropertyChanged(() => EndPoint);
                RaisePropertyChanged(() => EndX);
                RaisePropertyChanged(() => EndY);
            });
        }
    }

    public Point2d? MiddlePoint
    {
        get => _middleX is not null && _middleY is not null
            ? new Point2d(_middleX.Value, _middleY.Value)
            : null;
        set
        {
            if (value is null)
            {
                _middleX = null;
                _middleY = null;
            }
            else
            {
                _middleX = value.Value.X;
                _middleY = value.Value.Y;
            }

            BeginInvokeOnBackground(() =>
            {
                RaisePropertyChanged(() => MiddlePoint);
                RaisePropertyChanged(() => MiddleX);
                RaisePropertyChanged(() => MiddleY);
            });
        }
    }
    #endregion // Collated Point values

    #region Read-only values --------------------------------------------------
    public string CenterX { get; private set; }
    public string CenterY { get; private set; }
    public string Radius { get; private set; }
    public string SweepAngle { get; private set; }
    #endregion // Read-only values
    #endregion // Content properties

    #region Focus =============================================================

    private bool _isContentKeyboardFocused;

    /// <inheritdoc />
    public override void Focus()
    {
        // Setting the flag enables all point inputs (Middle only while creating), then focuses the
        // X field of the current step.
        _isContentKeyboardFocused = true;

        RaisePropertyChanged(() => IsStartEnabled);
        RaisePropertyChanged(() => IsEndEnabled);
        RaisePropertyChanged(() => IsMiddleEnabled);

        switch (_step)
        {
            case ArcCreationToolStep.Start:
                Focus(ArcCreationToolFocusProperty.StartX);
                break;
            case ArcCreationToolStep.End:
                Focus(ArcCreationToolFocusProperty.EndX);
                break;
            case ArcCreationToolStep.Middle:
                Focus(ArcCreationToolFocusProperty.MiddleX);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <inheritdoc />
    protected override void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        base.View_GotKeyboardFocus(sender, e);

        // Keyboard focus returning to the view clears the content-focus flag, which restricts the
        // inputs to the current step again.
        _isContentKeyboardFocused = false;

        RaisePropertyChanged(() => IsStartEnabled);
        RaisePropertyChanged(() => IsEndEnabled);
        RaisePropertyChanged(() => IsMiddleEnabled);
    }
    #endregion // Focus

    #region Acceptance ========================================================

    /// <inheritdoc />
    protected override void Accept(ProfileData data = null)
    {
        // Accepting finishes the arc at the middle point, or at the last created point when there
        // is no middle, through the same path as a Middle-step click.
        if (!CanAccept())
            return;

        ExitCreation(MiddlePoint ?? LastCreatedPoint);
    }

    /// <inheritdoc />
    protected override bool CanAccept()
    {
        // Acceptance is possible only during creation at the Middle step with start, end and
        // middle all present.
        if (!IsCreating || Step != ArcCreationToolStep.Middle)
            return false;

        if (StartPoint is null || EndPoint is null)
            return false;

        if (MiddlePoint is null)
            return false;

        return true;
    }
    #endregion // Acceptance

    #region HelpText ==========================================================

    /// <inheritdoc />
    protected override IEnumerable<object> GetHelpTextItems()
    {
        // Five help entries are listed; the Ctrl and Shift entries carry their modifier flags, so
        // they can be matched to the keys the user is holding.
        yield return new HelpTextItem("LMB", PatternResources.ArcCreationHelpTextForLmb);
        yield return new HelpTextItem("Ctrl", PatternResources.ArcCreationHelpTextForCtrl, ModifierFlags.Ctrl);
        yield return new HelpTextItem("Shift", PatternResources.ArcCreationHelpTextForShift, ModifierFlags.Shift);
        yield return new HelpTextItem("Tab", PatternResources.FocusPropertiesHelpText);
        yield return new HelpTextItem("Esc", PatternResources.CancelElementCreationHelpText);
    }
    #endregion // HelpText
}
