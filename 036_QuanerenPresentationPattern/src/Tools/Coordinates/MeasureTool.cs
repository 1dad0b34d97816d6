/*
 * Implements an interactive ruler on the pattern canvas: a mouse press fixes a start point, mouse
 * moves drag an end point, and the next press ends the measurement. Both canvas points live in
 * fields shared by every handler, and each update goes through MeasureCanvasPoints. That method
 * recomputes the deltas, length and angle, mutates the dashed line and label elements in place,
 * and posts property-change notifications. Holding Ctrl alone moves the end point to the snap
 * controller's target, and Shift alone constrains it through CreationTool.GetAxisPosition. Space
 * or middle-button drags pan the view in a separate state, after which BuildMeasureLine rebuilds
 * the renderables. BuildMeasureLine must run before MeasureCanvasPoints, because it creates the
 * elements that method mutates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.CursorsPlus;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Creating;
using SharpDX;

namespace Quaneren.Presentation.Pattern.Tools.Coordinates;

[Obfuscation(Exclude = true)]
public sealed class MeasureTool : EditingTool
{
    /// <summary>
    /// The element fields hold the same objects as their render descriptions, cast once, so later
    /// moves can change geometry and text without building new descriptions. All four stay null
    /// until the first BuildMeasureLine.
    /// </summary>
    private RenderDescription _lineRenderDescription;
    private GeometryElement _lineElement;

    private RenderDescription _textRenderDescription;
    private TextElement _textElement;

    /// <summary>
    /// Start point in canvas coordinates; only StartOrEndMeasuring sets it. _canvasPointB is the
    /// end point, and moves, snapping, view changes and modifier changes overwrite it.
    /// </summary>
    private Vector2 _canvasPointA;
    private Vector2 _canvasPointB;

    /// <summary>
    /// The LimitsChanged subscription made here is removed in Cleanup. Each profile set is bound to
    /// the handler of the same name, so the names passed to the profiles must match the method
    /// names.
    /// </summary>
    public MeasureTool(IEditor editor) : base(editor, "https://help.vendor.example/docs/patternsmith-11/pattern-editor/toolbar/measuring/", EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectAllEntities, maximumSelectedCount: int.MaxValue, selectionFlags: SelectionVisibilityFlags.AllExceptSnapPoints)
    {
        // Register for limit events
        SnapController.LimitsChanged += SnapController_LimitsChanged;

        // Bind profile sequences
        ProfileManager.AddProfiles(StartOrEndMeasuringProfiles, StartOrEndMeasuring);
        ProfileManager.AddProfiles(MeasureProfiles, Measure);
        ProfileManager.AddProfiles(EnablePanningWhileMeasuringProfiles, EnablePanningWhileMeasuring);
        ProfileManager.AddProfiles(DisablePanningWhileMeasuringProfiles, DisablePanningWhileMeasuring);
        ProfileManager.AddProfiles(PanWhileMeasuringProfiles, PanWhileMeasuring);

        // Set default cursor
        SetCursor(Cursors.Cross);
    }

    /// <summary>
    /// Snapping is disabled before the limit handler is unsubscribed, and only descriptions that
    /// were actually built are removed from the canvas.
    /// </summary>
    public override void Cleanup()
    {
        // Ensure snapping is disabled
        SnapController.Disable(true);

        // Unregister limit events
        SnapController.LimitsChanged -= SnapController_LimitsChanged;

        // Remove renderables
        if (RenderDescriptions.Any())
        {
            Canvas.RemoveRenderDescriptions(RenderDescriptions, true);
        }

        // Ensure no cursor is set
        SetCursor(string.Empty);

        // Chain
        base.Cleanup();
    }

    public override string Name => Resources.MeasureTool;
    public override string Description => Resources.MeasureToolDescription;
    public override string ImageName => "Ruler";

    /// <summary>
    /// Yields only the descriptions that exist, so it is empty before the first measurement.
    /// Because it is an iterator, it is re-read on each enumeration, which is why BuildMeasureLine
    /// copies it with ToList before overwriting the fields.
    /// </summary>
    private IEnumerable<RenderDescription> RenderDescriptions
    {
        get
        {
            if (_lineRenderDescription != null) yield return _lineRenderDescription;
            if (_textRenderDescription != null) yield return _textRenderDescription;
        }
    }

    /// <summary>
    /// The four results are in native canvas units. Only the label text goes through the length
    /// converter, so Length can differ from the number displayed.
    /// </summary>
    public double DeltaX { get; private set; }
    public double DeltaY { get; private set; }
    public double Length { get; private set; }
    public double Angle { get; private set; }

    /// <summary>
    /// Runs when a measurement ends (Measuring to None). Without a snap mode, it ends the bitmap
    /// rendering that BuildMeasureLine began; with a snap mode, it turns snapping off so snap
    /// points stop showing.
    /// </summary>
    protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
    {
        // Chain
        base.Editor_CurrentStateChanged(sender, e);

        if (e.CurrentState is None && e.PreviousState is Measuring)
        {
            if (SnapController.Mode == null)
            {
                // Stop bitmap rendering
                Canvas.EndBitmapRendering();
            }
            else
            {
                // Ensure we are no longer showing snap points
                SnapController.Disable(true);
            }
        }
    }

    /// <summary>
    /// The default case covers no modifiers and any combination other than Shift alone or Ctrl
    /// alone: it drops snapping and re-measures from the cursor. Ctrl alone does not call Measure,
    /// because EnableSnapping already re-measures when a measurement is active.
    /// </summary>
    protected override void Editor_CurrentModifierFlagsChanged(object sender, System.EventArgs e)
    {
        // Chain
        base.Editor_CurrentModifierFlagsChanged(sender, e);

        switch (CurrentModifierFlags)
        {
            default:
                if (SnapController.Mode != null)
                {
                    DisableSnapping();
                }
                Measure();
                break;
            case ModifierFlags.Shift:
                Measure();
                break;
            case ModifierFlags.Ctrl:
                if (SnapController.Mode == null)
                {
                    EnableSnapping();
                }
                break;
        }
    }

    /// <summary>
    /// A pan or zoom changes which canvas point lies under the cursor, but this only needs work
    /// while a snap mode is active. The work is queued, and re-enabling the same mode refreshes its
    /// limits for the new view before the end point is recomputed.
    /// </summary>
    protected override void Viewer_ViewChanged(object sender, System.EventArgs e)
    {
        var mode = SnapController.Mode;

        // We only need to apply this method if we have a snap controller mode
        if (mode == null)
        {
            return;
        }

        // Dispatch our processing
        Canvas.QueueDispatch(() =>
        {
            // Re-enable the mode to update the limits quickly
            SnapController.Enable(mode);

            if (CurrentModifierFlags == ModifierFlags.Ctrl)
            {
                if (SnapController.Mode is not CursorPointMode || CurrentState is not Measuring)
                {
                    return;
                }

                _canvasPointB = SnapController.TargetCanvasPosition.ToVector2();
            }
            else
            {
                if (CurrentState is not Measuring)
                {
                    return;
                }

                // The axis branch reads TrackedCanvasPoint, which is already in canvas space,
                // while the free branch converts the view-space TrackedPoint through the viewer.
                _canvasPointB = CurrentModifierFlags == ModifierFlags.Shift
                    ? CreationTool.GetAxisPosition(_canvasPointA.ToPoint2d(), InputEventManager.TrackedCanvasPoint.ToPoint2d()).ToVector2()
                    : Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2());
            }

            // Measure
            MeasureCanvasPoints();
        });
    }

    /// <summary>
    /// Builds the dashed line from A to B with square caps on the ends and on every dash. It shares
    /// the label's Z-order, so both draw in the same layer.
    /// </summary>
    private RenderDescription BuildMeasureLineRenderDescription(Vector2 canvasPointA, Vector2 canvasPointB)
    {
        // Create geometry
        var geometry = LineBuilder.Make(canvasPointA, canvasPointB, 0.0f);

        // Define brush
        int index = ((IPatternEditor)Editor).Brushes.Common[PatternBrush.MeasureLine];

        // Define stroke style
        var blockyStrokeProperties = new SharpDX.Direct2D1.StrokeStyleProperties
        {
            DashStyle = SharpDX.Direct2D1.DashStyle.Custom,
            StartCap = SharpDX.Direct2D1.CapStyle.Square,
            EndCap = SharpDX.Direct2D1.CapStyle.Square,
            DashCap = SharpDX.Direct2D1.CapStyle.Square
        };
        // Direct2D reads custom dash lengths as multiples of the drawn stroke width, so the 10-on,
        // 2-off pattern keeps its proportions when the stroke width changes.
        var strokeStyle = new SharpDX.Direct2D1.StrokeStyle(ResourceManager.Direct2DFactory, blockyStrokeProperties, new[] { 10.0f, 2.0f });

        // Define element
        var element = new GeometryElement(geometry, index, drawMethod: GeometryDrawMethod.Stroked, strokeWidth: 1.5f, strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromView, strokeStyle: strokeStyle);

        // Define our render description
        return new RenderDescription(element)
        {
            Flags = RenderDescriptionFlags.None,
            ZOrder = PatternRenderingZOrders.MeasureLine
        };
    }

    /// <summary>
    /// The label is positioned only by a translation to canvasPoint and is centred on it. The
    /// initial vertical displacement is replaced on the first MeasureCanvasPoints call by one
    /// perpendicular to the line.
    /// </summary>
    private RenderDescription BuildMeasureTextRenderDescription(Vector2 canvasPoint, string text)
    {
        // Define brush
        int index = ((IPatternEditor)Editor).Brushes.Common[PatternBrush.MeasureText];

        // Define our element
        var element = new TextElement(Canvas, Matrix3x2.Translation(canvasPoint), text, DefaultFontFamily, DefaultFontSize, index, flags: BasicElementFlags.Scaled | BasicElementFlags.TranslationVectorOnly,
            horizontalAlignment: TextElementHorizontalAlignment.Center, verticalAlignment: TextElementVerticalAlignment.Center, viewSpaceDisplacement: new Vector2(0.0f, DefaultFontPadding));

        // Define our render description
        return new RenderDescription(element)
        {
            Flags = RenderDescriptionFlags.None,
            ZOrder = PatternRenderingZOrders.MeasureLine
        };
    }

    /// <summary>
    /// Replaces any existing line and label with fresh ones, starts bitmap rendering and enters
    /// Measuring. The old descriptions are captured first; otherwise the iterator would yield the
    /// new ones and the replace call would not find the old ones.
    /// </summary>
    private void BuildMeasureLine(Vector2 pointA, Vector2 pointB)
    {
        // Remember the current render descriptions
        var previousRenderDescriptions = RenderDescriptions.ToList();

        // Enqueue our render descriptions
        _lineRenderDescription = BuildMeasureLineRenderDescription(pointA, pointB);
        _lineElement = (GeometryElement)_lineRenderDescription.Element;

        // The label starts as a zero placeholder at point A. It only shows the real length after
        // the next MeasureCanvasPoints, which is why DisablePanningWhileMeasuring queues one after
        // rebuilding.
        _textRenderDescription = BuildMeasureTextRenderDescription(pointA, "0.000 " + EditingSource.SettingsSource.LengthUnitsLabel);
        _textElement = (TextElement)_textRenderDescription.Element;

        if (previousRenderDescriptions.Any())
        {
            Canvas.ReplaceRenderDescriptions(previousRenderDescriptions, RenderDescriptions, true);
        }
        else
        {
            Canvas.AddRenderDescriptions(RenderDescriptions);
        }

        // Change state
        Canvas.BeginBitmapRendering(GenerateBitmapOption.BackgroundAndForeground);
        CurrentState = new Measuring();
        if (SnapController.Mode == null)
        {
            SetCursor(Cursors.Cross);
        }
    }

    /// <summary>
    /// Does nothing unless a measurement is active. The snap mode is read before Idle, because
    /// leaving Measuring can disable snapping in Editor_CurrentStateChanged. Snapping is then
    /// turned back on so a held Ctrl keeps its snap points.
    /// </summary>
    private void EndMeasuring()
    {
        if (CurrentState is not Measuring)
        {
            return;
        }

        // Remember our previous snap controller mode
        bool hasSnapControllerMode = SnapController.Mode != null;

        // Change state
        Idle();

        if (hasSnapControllerMode)
        {
            // Reset snapping
            EnableSnapping();
        }
        else
        {
            SetCursor(Cursors.Cross);
        }
    }

    #region Profiles

    /// <summary>
    /// Each qualifying press toggles: it ends an active measurement, or else starts one. With Ctrl
    /// alone, both points start at the snap target, giving a zero-length line. Otherwise A comes
    /// from the press point and B from the current cursor, both converted from view space to canvas
    /// space.
    /// </summary>
    private void StartOrEndMeasuring(ProfileData data)
    {
        if (CurrentState is Measuring)
        {
            EndMeasuring();
        }
        else
        {
            if (CurrentModifierFlags == ModifierFlags.Ctrl)
            {
                _canvasPointA = SnapController.TargetCanvasPosition.ToVector2();
                _canvasPointB = _canvasPointA;
            }
            else
            {
                _canvasPointA = Canvas.Viewer.GetCanvasPoint(InputEventManager.ClickPoint.ToVector2());
                _canvasPointB = Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2());
            }

            BuildMeasureLine(_canvasPointA, _canvasPointB);
        }
    }

    /// <summary>
    /// A plain press profile plus presses with one, two or all of the six modifier keys. Each
    /// modifier tier is registered twice, with the two button-state arguments swapped, so a
    /// modified press is accepted in either button arrangement.
    /// </summary>
    public IEnumerable<Profile> StartOrEndMeasuringProfiles
    {
        get
        {
            yield return new MouseProfile(nameof(StartOrEndMeasuring),
                MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            yield return new ModifierMouseProfile(nameof(StartOrEndMeasuring),
                MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.One);
            yield return new ModifierMouseProfile(nameof(StartOrEndMeasuring),
                MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.One);

            yield return new ModifierMouseProfile(nameof(StartOrEndMeasuring),
                MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.Two);
            yield return new ModifierMouseProfile(nameof(StartOrEndMeasuring),
                MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.Two);

            yield return new ModifierMouseProfile(nameof(StartOrEndMeasuring),
                MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.All);
            yield return new ModifierMouseProfile(nameof(StartOrEndMeasuring),
                MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.All);
        }
    }

    /// <summary>
    /// Example: A=(0,0) and B=(3,4) give pC=(3,4), Length 5, the label converted from 5 native
    /// units, and the text anchored at the midpoint (1.5,2). The label is pushed off the line along
    /// the unit direction (0.6,0.8) turned a quarter turn by −π/2, keeping it beside the line
    /// rather than on it.
    /// </summary>
    private void MeasureCanvasPoints()
    {
        var pA = _canvasPointA.ToPoint2d();
        var pB = _canvasPointB.ToPoint2d();

        var pC = pB - pA;
        var length = SettingsSource.LengthConverter.FromNative(pC.Abs());
        var textPoint = pA.Center(pB);

        // The lambdas capture the locals pA, pB and textString, not the fields, so the drawn line
        // and text change only when this method runs again.
        _lineElement.MutateGeometryFunction = () => LineBuilder.Make(pA, pB, 0.0f);
        string textString = length.ToString(LengthUnitsConverter.GetFormat()) + " " + EditingSource.SettingsSource.LengthUnitsLabel;
        _textElement.TextQueryFunction = () => textString;
        // The displacement is recomputed from the label's current layout rectangle, so it follows
        // both the text size and the line direction.
        _textElement.ViewSpaceDisplacement = TextPlacementHelpers.GetViewSpaceDisplacementVector(_textElement.LayoutRectangle, pC.Unit().Rotate(-System.Math.PI / 2.0), DefaultFontPadding);
        _textElement.Transform = Matrix3x2.Translation(textPoint.ToVector2());

        DeltaX = pC.X;
        DeltaY = pC.Y;
        Length = pC.Abs();
        Angle = pC.Angle;

        // The notifications are posted at Background priority so they do not hold up input and
        // rendering. Bindings read the properties when notified, so a burst of moves shows the
        // latest values.
        Canvas.Dispatcher.BeginInvoke(new System.Action(() =>
        {
            RaisePropertyChanged(() => DeltaX);
            RaisePropertyChanged(() => DeltaY);
            RaisePropertyChanged(() => Length);
            RaisePropertyChanged(() => Angle);
        }), DispatcherPriority.Background);
    }

    /// <summary>
    /// Does nothing while panning, so a Ctrl press during a pan cannot start snapping. When a
    /// measurement is active, the end point jumps straight to the current snap target.
    /// </summary>
    private void EnableSnapping()
    {
        if (CurrentState is Pan or States.PanWhileMeasuring)
        {
            return;
        }

        // Enable snapping
        SnapController.Enable(new CursorPointMode(ModifierFlags.Ctrl));

        // Redefine end point
        if (CurrentState is not Measuring)
        {
            return;
        }

        _canvasPointB = SnapController.TargetCanvasPosition.ToVector2();
        MeasureCanvasPoints();
    }

    /// <summary>
    /// Besides Measuring, this also re-measures during PanWhileMeasuring, turning on continuous
    /// rendering and moving the end point back to the cursor.
    /// </summary>
    private void DisableSnapping()
    {
        // Disable snapping
        SnapController.Disable(true);
        SetCursor(Cursors.Cross);

        // Redefine end point
        if (CurrentState is not Measuring and not States.PanWhileMeasuring)
        {
            return;
        }

        Canvas.EnableContinuousRendering(true);

        _canvasPointB = Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2());
        MeasureCanvasPoints();
    }

    /// <summary>
    /// The parameter is optional so the modifier handler can call this directly. With Ctrl alone
    /// and an active snap mode, the state decides: in SnapCursor the snap indicator follows the
    /// cursor with no line to update; PanWhileMeasuring ends the pan and takes the existing target;
    /// Measuring snaps first.
    /// </summary>
    private void Measure(ProfileData data = null)
    {
        if (CurrentModifierFlags == ModifierFlags.Ctrl)
        {
            // Ensure we are snapping
            if (SnapController.Mode is not CursorPointMode)
            {
                return;
            }

            switch (CurrentState)
            {
                case States.PanWhileMeasuring:
                    // Disable panning
                    DisablePanningWhileMeasuring(null);
                    break;
                case SnapCursor:
                    // Find snap point
                    SnapController.Snap(InputEventManager.TrackedPoint);
                    return;
                case Measuring:
                    // Find snap point
                    SnapController.Snap(InputEventManager.TrackedPoint);
                    break;
                default:
                    // Not interested
                    return;
            }

            _canvasPointB = SnapController.TargetCanvasPosition.ToVector2();
        }
        else
        {
            if (CurrentState is not Measuring)
            {
                return;
            }

            // Shift alone constrains the end point relative to A; any other combination without
            // Ctrl alone follows the cursor freely.
            _canvasPointB = CurrentModifierFlags == ModifierFlags.Shift
                ? CreationTool.GetAxisPosition(_canvasPointA.ToPoint2d(), InputEventManager.TrackedCanvasPoint.ToPoint2d()).ToVector2()
                : Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2());
        }

        // Measure
        MeasureCanvasPoints();
    }

    /// <summary>
    /// Move profiles use the same modifier tiers as the press profiles. The two button states cover
    /// moves with no buttons held and with the first button held, so dragging and hovering both
    /// update the end point.
    /// </summary>
    public IEnumerable<Profile> MeasureProfiles
    {
        get
        {
            yield return new MouseProfile(nameof(Measure),
                MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
            yield return new MouseProfile(nameof(Measure),
                MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);

            yield return new ModifierMouseProfile(nameof(Measure),
                MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.One);
            yield return new ModifierMouseProfile(nameof(Measure),
                MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.One);

            yield return new ModifierMouseProfile(nameof(Measure),
                MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.Two);
            yield return new ModifierMouseProfile(nameof(Measure),
                MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.Two);

            yield return new ModifierMouseProfile(nameof(Measure),
                MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.All);
            yield return new ModifierMouseProfile(nameof(Measure),
                MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
                new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl }, ModifierKeyState.All);
        }
    }

    /// <summary>
    /// Only starts from Measuring. Bitmap rendering ends and the canvas enters pan mode. The cursor
    /// position is stored in the new state as the pan anchor, and the mouse is captured so the drag
    /// continues outside the control.
    /// </summary>
    private void EnablePanningWhileMeasuring(ProfileData data)
    {
        if (CurrentState is not Measuring)
        {
            return;
        }

        Canvas.RemoveFlaggedRenderDescriptions(RenderDescriptions, RenderDescriptionFlags.NormalRenderInBitmapRendering);

        Canvas.EndBitmapRendering();
        Canvas.Pan(true);

        CurrentState = new States.PanWhileMeasuring(InputEventManager.TrackedPoint);

        CaptureMouse(Grabbing.Cursor);
    }

    /// <summary>
    /// Space down, a press whose third button state is pressed, or that press with Ctrl held all
    /// begin a measuring pan.
    /// </summary>
    public IEnumerable<Profile> EnablePanningWhileMeasuringProfiles
    {
        get
        {
            yield return new KeyProfile(nameof(EnablePanningWhileMeasuring), Key.Space, KeyState.Down);
            yield return new MouseProfile(nameof(EnablePanningWhileMeasuring),
                MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
            yield return new ModifierMouseProfile(nameof(EnablePanningWhileMeasuring),
                MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Left, 1,
                new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
        }
    }

    /// <summary>
    /// Rebuilding the line restores bitmap rendering and the Measuring state using the stored
    /// points. The queued measure then replaces the placeholder label. HasFlag re-enables snapping
    /// whenever Ctrl is among the held modifiers, not only when Ctrl is held alone.
    /// </summary>
    private void DisablePanningWhileMeasuring(ProfileData data)
    {
        if (CurrentState is not States.PanWhileMeasuring)
        {
            return;
        }

        Canvas.Pan(false);

        BuildMeasureLine(_canvasPointA, _canvasPointB);

        Canvas.QueueDispatch(() =>
        {
            MeasureCanvasPoints();
        });

        ReleaseMouseCapture(Cursors.Cross);

        if (CurrentModifierFlags.HasFlag(ModifierFlags.Ctrl))
        {
            EnableSnapping();
        }
    }

    /// <summary>
    /// Space up or a middle-button release, with or without Ctrl, ends the measuring pan.
    /// </summary>
    public IEnumerable<Profile> DisablePanningWhileMeasuringProfiles
    {
        get
        {
            yield return new KeyProfile(nameof(DisablePanningWhileMeasuring), Key.Space, KeyState.Up);
            yield return new MouseProfile(nameof(DisablePanningWhileMeasuring),
                MouseEvent.MouseUp, MouseButton.Middle);
            yield return new ModifierMouseProfile(nameof(DisablePanningWhileMeasuring),
                MouseEvent.MouseUp, MouseButton.Middle,
                new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
        }
    }

    /// <summary>
    /// The offset is taken from the fixed anchor stored in the state, not from the previous move.
    /// For example, anchor (100,100) and cursor (130,90) pass (30,-10).
    /// </summary>
    private void PanWhileMeasuring(ProfileData data)
    {
        if (CurrentState is not States.PanWhileMeasuring state)
        {
            return;
        }

        Canvas.Pan((InputEventManager.TrackedPoint - state.ClickPoint).ToVector2());
    }

    /// <summary>
    /// Middle-button drags, plain or with one Ctrl key held, drive the pan while it lasts.
    /// </summary>
    public IEnumerable<Profile> PanWhileMeasuringProfiles
    {
        get
        {
            yield return new MouseProfile(nameof(PanWhileMeasuring),
                MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
            yield return new ModifierMouseProfile(nameof(PanWhileMeasuring),
                MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed, MouseButton.Middle, 1,
                new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
        }
    }

    /// <summary>
    /// Accept does nothing and CanAccept always returns false, so this tool never commits a change
    /// to the pattern.
    /// </summary>
    protected override void Accept(ProfileData data = null) { }

    protected override bool CanAccept() { return false; }

    /// <summary>
    /// An active measurement is ended first, restoring snapping or the cursor, before the base
    /// cancel runs.
    /// </summary>
    public override void Cancel(ProfileData data = null)
    {
        if (CurrentState is Measuring)
        {
            EndMeasuring();
        }

        // Chain
        base.Cancel(data);
    }

    #endregion

    /// <summary>
    /// The Ctrl entry carries ModifierFlags.Ctrl, tying that help line to the Ctrl modifier.
    /// </summary>
    protected override IEnumerable<object> GetHelpTextItems()
    {
        yield return new HelpTextItem("LMB", Properties.Resources.MeasureToolHelpTextForLmb);
        yield return new HelpTextItem("Ctrl", Properties.Resources.MeasureToolHelpTextForCtrl, ModifierFlags.Ctrl);
        yield return new HelpTextItem("Tab", Properties.Resources.FocusPropertiesHelpText);
        yield return new HelpTextItem("Esc", Properties.Resources.ActivateSelectorHelpText);
    }

    /// <summary>
    /// Shows the editing source's warning while the snap controller reports a limited set of snap
    /// points, and collapses it otherwise.
    /// </summary>
    private void SnapController_LimitsChanged(object sender, SnapControllerLimitsChangedEventArgs e)
    {
        EditingSource.SnapLimitWarningVisibility = e.IsSnapPointsLimited
            ? Visibility.Visible
            : Visibility.Collapsed;
    }
}
