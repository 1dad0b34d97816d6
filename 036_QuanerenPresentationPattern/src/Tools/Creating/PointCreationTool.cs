/*
 * Lets the user place one point entity, whose designator, radius and rotation are copied from the
 * tool settings on construction and written back in Cleanup. The preview geometry is built once at
 * the origin with zero rotation. A rotation-then-translation transform puts it in place, so moving
 * the center only resets that transform. Changing the designator, radius, rotation or plotting
 * tool rebuilds the geometry and replaces the render description. Pointer updates, snapping and
 * axis dragging move the center through SetCenterPoint. ExitCreation, which Accept calls with the
 * current center, trims the designator, adds the entity and may restart snapping on a queued
 * dispatch.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;
using Geometry = SharpDX.Direct2D1.Geometry;
using Matrix3x2 = SharpDX.Matrix3x2;

namespace Quaneren.Presentation.Pattern.Tools.Creating;

[Obfuscation(Exclude = true)]
public sealed class PointCreationTool : CreationTool
{
    /// <summary>
    /// Holds null until the first successful BuildPreviewVisual adds a description to the canvas,
    /// despite the null-forgiving initializer, so every other member checks it for null before use.
    /// </summary>
    RenderDescription _previewRenderDescription = null!;
    /// <summary>
    /// Filled lazily by the Settings property on first access.
    /// </summary>
    PointCreationToolSettings? _settings;
    /// <summary>
    /// Working copies of the settings values, read in the constructor and written back to Settings
    /// in Cleanup.
    /// </summary>
    string _designator;
    /// <summary>
    /// Canvas coordinates of the point; they stay at zero when the mouse is outside the view at
    /// construction.
    /// </summary>
    double _centerX;
    double _centerY;
    double _radius;
    double _rotation;

    public PointCreationTool(IEditor editor) : base(editor, "https://help.vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/point/")
    {
        // Passes the plotting tool reference that Cleanup stores from the selected tool, so the
        // last choice is offered again.
        GetAvailablePlottingTools(typeof(PointEntity), SettingsSource.PatternEditorSettings.LastPointEntityPlottingToolReference);

        this._designator = this.Settings.Designator;
        this._radius = this.Settings.Radius;
        this._rotation = this.Settings.Rotation;
        this._isAutomaticallyClosing = this.Settings.IsAutomaticallyClosing;

        // Center the base point on the mouse pointer if necessary
        if (View.IsMouseOver)
        {
            _centerX = InputEventManager.TrackedCanvasPoint.X;
            _centerY = InputEventManager.TrackedCanvasPoint.Y;
        }

        // The preview starts hidden when the pointer is outside the view; UpdateCreation makes it
        // visible once a pointer update arrives.
        BuildPreviewVisual(View.IsMouseOver);
        // Cleanup switches continuous rendering off again before removing the preview.
        Canvas.EnableContinuousRendering(true);
        this.IsCreating = true;
    }

    public override void Cleanup()
    {
        // Rendering stops and the preview leaves the canvas before the settings are saved and the
        // base class cleans up.
        Canvas.EnableContinuousRendering(false);
        Canvas.RemoveRenderDescription(this._previewRenderDescription, true);

        this.SettingsSource.PatternEditorSettings.LastPointEntityPlottingToolReference = this.SettingsSource.ToolCollection.GetToolReference(this.SelectedPlottingTool);
        this.Settings.Designator = this._designator;
        this.Settings.Radius = this._radius;
        this.Settings.Rotation = this._rotation;
        this.Settings.IsAutomaticallyClosing = this.IsAutomaticallyClosing;

        base.Cleanup();
    }

    public override string Name => Resources.PointCreationTool;

    public override string Description => Resources.PointCreationToolDescription;

    public override string ImageName => "Points";

    public override Type ElementType => typeof(PointEntity);

    /// <summary>
    /// Evaluated once; later reads reuse the cached object, including the reads made by the
    /// constructor.
    /// </summary>
    public PointCreationToolSettings Settings => this._settings ??= this.GetSettings<PointCreationToolSettings>(true);

    public override bool IsUsingBitmapRenderingInCreation => false;

    public override bool IsUsingContinuousRenderingInCreation => true;

    public override bool PreventUndoWhenCreating => false;

    public string Designator
    {
        get => this._designator;
        set
        {
            // The designator is part of the entity given to PointBuilder, so the geometry is
            // rebuilt rather than only moved, and the preview is shown.
            Set(() => this.Designator, ref this._designator, value);
            BuildPreviewVisual(true);
        }
    }

    public double CenterX
    {
        get => this._centerX;
        // Goes through SetCenterPoint so the preview transform follows without rebuilding the
        // geometry.
        set => SetCenterPoint(new Point2d(value, this._centerY));
    }

    public double CenterY
    {
        get => this._centerY;
        set => SetCenterPoint(new Point2d(this._centerX, value));
    }

    public double Radius
    {
        get => this._radius;
        set
        {
            // The radius never falls below zero, so a typed negative value is raised to zero.
            Set(() => this.Radius, ref this._radius, Math.Max(value, 0));
            BuildPreviewVisual(true);
        }
    }

    public double Rotation
    {
        get => this._rotation;
        set
        {
            // The value is passed through ConstrainAngle before it is stored and the preview
            // rebuilt.
            Set(() => this.Rotation, ref this._rotation, value.ConstrainAngle());
            BuildPreviewVisual(true);
        }
    }

    /// <summary>
    /// Uses the selected plotting layer, or the reference layer when none is selected, no secondary
    /// layers, the radius wrapped in NonnegativeDouble with 1e-05, and an empty string in place of
    /// a null designator.
    /// </summary>
    PointEntity BuildEntity(Point2d center, double rotation) => new(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer,
                                                                    new List<Layer>().AsReadOnly(),
                                                                    center,
                                                                    rotation,
                                                                    new NonnegativeDouble(this._radius, 1e-05),
                                                                    this._designator ?? string.Empty);

    /// <summary>
    /// Only the first point is used; the rotation comes from the field, not from the points.
    /// </summary>
    protected override Entity BuildEntity(IList<Point2d> points) => BuildEntity(points[0], this._rotation);

    /// <summary>
    /// SharpDX applies the left matrix first, and Rotation takes radians. With rotation π/2 and
    /// center (10, 5), the local point (1, 0) turns to (0, 1) and then moves to (10, 6).
    /// </summary>
    Matrix3x2 GetTransform() => Matrix3x2.Rotation((float)_rotation) * Matrix3x2.Translation((float)this._centerX, (float)this._centerY);

    void BuildPreviewVisual(bool isVisible)
    {
        // Without initialization or a tool map there is no geometry to build; the preview stays
        // absent until a later call succeeds.
        if (!IsInitialized || EditingSource.ToolMap is null)
        {
            return;
        }

        // The geometry is made at the origin with zero rotation, because GetTransform supplies
        // position and angle.
        PointEntity e = BuildEntity(Point2d.Zero, 0);
        Geometry g = PointBuilder.Make(e, EditingSource.ToolMap);
        // The tool mapped to the entity's layer selects the brush index for the preview.
        Tool t = EditingSource.ToolMap[e.Layer];

        int i = Brushes.Tools[t];

        Matrix3x2 s = GetTransform();

        // The preview is drawn at the dimming opacity used for discrete entities.
        GeometryElement el = new(g, i)
        {
            Opacity = DiscreteEntityDimmingOpacity
        };

        el.SetTransform(s);

        RenderDescription rd = new(el)
        {
            IsVisible = isVisible,
            Flags = RenderDescriptionFlags.None,
            ZOrder = PatternRenderingZOrders.Mark
        };

        // The first call adds the description; later calls replace the previous one, so the canvas
        // holds a single preview.
        if (this._previewRenderDescription is null)
        {
            Canvas.AddRenderDescription(rd);
        }
        else
        {
            Canvas.ReplaceRenderDescription(this._previewRenderDescription, rd, true);
        }

        this._previewRenderDescription = rd;
    }

    /// <summary>
    /// Moves the point without rebuilding the geometry; before any preview exists only the fields
    /// change.
    /// </summary>
    void SetCenterPoint(Point2d point)
    {
        Set(() => this.CenterX, ref this._centerX, point.X);
        Set(() => this.CenterY, ref this._centerY, point.Y);

        this._previewRenderDescription?.ElementAs<GeometryElement>(e =>
        {
            e.SetTransform(GetTransform());
        });
    }

    protected override void UpdateCreation(ProfileData? data = null)
    {
        base.UpdateCreation(data);

        // The point follows the last mutation canvas point on each update.
        SetCenterPoint(LastMutationCanvasPoint);

        // Reveals a preview that the constructor created hidden because the pointer was outside
        // the view.
        if (this._previewRenderDescription is not null && !this._previewRenderDescription.IsVisible)
        {
            this._previewRenderDescription.IsVisible = true;
        }
    }

    protected override void EnableSnapping()
    {
        // Does nothing when snapping is switched off or a snap mode is already active.
        if (!IsSnappingEnabled || this.SnapController.Mode is not null)
        {
            return;
        }

        this.SnapController.Enable(new CursorPointMode(ModifierFlags.Ctrl));
        // The center jumps to the snap target rather than the raw pointer.
        SetCenterPoint(this.SnapController.TargetCanvasPosition);
    }

    protected override void DisableSnapping()
    {
        // Only acts when a snap mode is active.
        if (this.SnapController.Mode is null)
        {
            return;
        }

        this.SnapController.Disable();
        Canvas.EnableContinuousRendering(true);

        // After detection state is cleared, the center returns to the raw tracked pointer and the
        // default cursor is restored.
        this.SelectionAssistant.ClearDetectionState();

        SetCenterPoint(InputEventManager.TrackedCanvasPoint.ToPoint2d());
        SetCursor(DefaultCursor);
    }

    protected override void EnableAxisDragging()
    {
        // The axis guide is anchored at the current pointer, which is also recorded as the last
        // created point.
        LastCreatedPoint = InputEventManager.TrackedCanvasPoint.ToPoint2d();
        AddAxisGuideVisual(LastCreatedPoint);

        this.SnapController.Enable(new CursorPointMode(ModifierFlags.Ctrl));
        SetCenterPoint(LastMutationCanvasPoint);
        this.CurrentState = new AxisDrag();
    }

    protected override void DisableAxisDragging()
    {
        // Leaves axis dragging only from the AxisDrag state; any other state is kept.
        if (this.CurrentState is not AxisDrag)
        {
            return;
        }

        RemoveAxisGuideVisual();
        this.SnapController.Disable();
        Canvas.EnableContinuousRendering(true);

        // Returns to idle before the center is updated from the last mutation point.
        Idle();
        SetCenterPoint(LastMutationCanvasPoint);
    }

    protected override void OnSelectedPlottingToolChanged()
    {
        base.OnSelectedPlottingToolChanged();

        // The plotting tool affects the layer and brush of the preview, so it is rebuilt.
        BuildPreviewVisual(true);
    }

    protected override void View_GotKeyboardFocus(object? sender, KeyboardFocusChangedEventArgs e)
    {
        base.View_GotKeyboardFocus(sender, e);

        if (!View.IsMouseOver)
        {
            // Do not update position if the mouse pointer has left the view
            return;
        }

        SetCenterPoint(LastMutationCanvasPoint);
    }

    protected override void Editor_ChangesCompleted(object? sender, ChangesCompletedEventArgs e)
    {
        base.Editor_ChangesCompleted(sender, e);

        // When the tool closes after each point, axis dragging is not restored.
        if (IsAutomaticallyClosing)
        {
            return;
        }

        // Enable axis dragging again if the SHIFT key is pressed
        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        {
            this.CurrentState = new AxisDrag();
        }
    }

    protected override void ExitCreation(Point2d point)
    {
        // Nothing is placed while busy, unless the state is snapping or axis dragging. Nothing is
        // placed either when the mouse press happened without keyboard focus and the view now has
        // it.
        if ((IsBusy && this.CurrentState is not SnapCursor and not AxisDrag) || (!InputEventManager.HadKeyboardFocusOnMouseDown && View.IsKeyboardFocused))
        {
            return;
        }

        // Trimming goes through Set so bindings see the stored designator change.
        Set(() => this.Designator, ref this._designator, this._designator.Trim());

        Entity e = BuildEntity([point]);
        PointCreationToolReport r = new((PointEntity)e);

        // The new entity is selected only when the tool closes automatically.
        AddEntity(e, r, selectionState: IsAutomaticallyClosing);

        // Snapping is restarted only when the tool stays open and a snap mode was active.
        if (IsAutomaticallyClosing || this.SnapController.Mode is null)
        {
            return;
        }

        // Snapping is held off here; the queued action turns it back on with a fresh cursor mode
        // and re-centers the point.
        IsSnappingEnabled = false;

        // Start a new snapping sequence after all queued invocations have finished
        Canvas.QueueDispatch(() =>
        {
            IsSnappingEnabled = true;
            this.SnapController.Enable(new CursorPointMode(ModifierFlags.Ctrl));
            SetCenterPoint(LastMutationCanvasPoint);
        });
    }

    protected override void EndCreation(ProfileData? data)
    {
        // There is nothing to be completed
    }

    public override void Cancel(ProfileData? data = null)
    {
        // Stops creating and requests closing as a cancel, without calling the base
        // implementation.
        this.IsCreating = false;
        OnCloseRequested(new CloseToolEventArgs(EditingToolClosedBy.Cancel, false));
    }

    /// <summary>
    /// Accept is never refused here; ExitCreation applies its own guards.
    /// </summary>
    protected override bool CanAccept() => true;

    protected override void Accept(ProfileData? data = null)
    {
        // Places the point at the current center, which may come from typed CenterX and CenterY
        // values.
        ExitCreation(new Point2d(this._centerX, this._centerY));
    }

    protected override IEnumerable<object> GetHelpTextItems()
    {
        yield return new HelpTextItem("LMB", Pattern.Properties.Resources.PointCreationHelpTextForLmb);
        yield return new HelpTextItem("Ctrl", Pattern.Properties.Resources.PointCreationHelpTextForCtrl,
                                      ModifierFlags.Ctrl);
        yield return new HelpTextItem("Shift", Pattern.Properties.Resources.PointCreationHelpTextForShift,
                                      ModifierFlags.Shift);
        yield return new HelpTextItem("Tab", Pattern.Properties.Resources.FocusPropertiesHelpText);
        yield return new HelpTextItem("Esc", Pattern.Properties.Resources.ActivateSelectorToolHelpText);
    }
}
