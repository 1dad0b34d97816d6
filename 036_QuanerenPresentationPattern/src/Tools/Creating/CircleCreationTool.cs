/*
 * Implements an interactive circle tool: the first click calls EnterCreation with the center,
 * pointer movement updates the radius, and a second click or Accept calls ExitCreation, which
 * builds and adds a CircleEntity. The center and radius are also kept as nullable numbers behind
 * the text properties CenterX, CenterY, Radius and Diameter. Typed values move FirstCreatedPoint
 * and redraw the preview through RebuildVisualPreview. Radii below 0.0195 are raised to that floor
 * when set or when a circle is built. Pressing Tab from the X field before creation starts
 * creation at the typed center.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Tools.Creating;

[Obfuscation(Exclude = true)]
public sealed class CircleCreationTool : CreationTool, IKeyboardFocusState, IExplicitBindingSource
{
    /// <summary>
    /// Loaded on first access through the Settings property.
    /// </summary>
    private CircleCreationToolSettings? _settings;
    /// <summary>
    /// Null means there is no usable radius, for example after the Radius or Diameter field is
    /// cleared. GetRadius then returns null, and Accept and RebuildVisualPreview do nothing.
    /// </summary>
    private double? _radius = null;
    /// <summary>
    /// Set and cleared by the keyboard focus callbacks, so that KeyDown starts creation on Tab only
    /// when the X field has focus.
    /// </summary>
    private bool _isXPropertyFocused;

    public CircleCreationTool(IEditor editor)
        : base(editor, "https://help.example/docs/pattern-editor/design-tab/create-tools/conics?section=circle")
    {
        // Restores the plotting tool last used for continuous entities; Cleanup writes the current
        // choice back.
        GetAvailablePlottingTools(typeof(CircleEntity), SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference);

        _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
    }

    public override void Cleanup()
    {
        // Saves the selected plotting tool and the closing flag so the next instance of the tool
        // starts with them.
        SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference = SettingsSource.ToolCollection.GetToolReference(SelectedPlottingTool);
        Settings.IsAutomaticallyClosing = IsAutomaticallyClosing;

        base.Cleanup();
    }

    public override string Name => Core.Properties.Resources.CircleCreationTool;

    public override string Description => Core.Properties.Resources.CircleCreationToolDescription;

    public override string ImageName => "Circle";

    public override Type ElementType => typeof(CircleEntity);

    public CircleCreationToolSettings Settings => _settings ??= this.GetSettings<CircleCreationToolSettings>(true);

    public override bool AllowDraggingAlongAxis => false;

    /// <summary>
    /// Returns null when either coordinate field has been cleared, so callers skip the preview or
    /// the accept.
    /// </summary>
    private Point2d? GetCenter()
    {
        if (!_centerX.HasValue || !_centerY.HasValue)
        {
            return null;
        }

        return new Point2d(_centerX.Value, _centerY.Value);
    }

    private void SetCenter(Point2d point)
    {
        _centerX = point.X;
        _centerY = point.Y;

        RaisePropertyChanged(() => CenterX);
        RaisePropertyChanged(() => CenterY);
    }

    /// <summary>
    /// The center starts at the origin, not null, so GetCenter has a value until a field is
    /// emptied.
    /// </summary>
    private double? _centerX = 0, _centerY = 0;

    /// <summary>
    /// A missing radius and one under the 0.0195 floor are both reported as no radius.
    /// </summary>
    private double? GetRadius()
    {
        if (!_radius.HasValue || _radius.Value < 0.0195)
        {
            return null;
        }

        return _radius.Value;
    }

    /// <summary>
    /// Clamps to the floor, so 0.01 is stored as 0.0195. The change notifications are queued with
    /// BeginInvokeOnBackground rather than raised inline.
    /// </summary>
    private void SetRadius(double radius)
    {
        _radius = Math.Max(radius, 0.0195);

        BeginInvokeOnBackground(() =>
        {
            RaisePropertyChanged(() => Radius);
            RaisePropertyChanged(() => Diameter);
        });
    }

    public override void Cancel(ProfileData? data = null)
    {
        // With exactly one interactive visual selected, the center fields are reset to the last
        // pointer position before the base cancel runs.
        if (EntityVisuals.SelectedInteractive.Count() == 1)
        {
            SetCenter(LastMutationCanvasPoint);
        }

        base.Cancel(data);
        // IsRadiusEnabled depends on IsCreating, which the cancel can change.
        RaisePropertyChanged(() => IsRadiusEnabled);
    }

    protected override void UpdateCreation(ProfileData? data = null)
    {
        base.UpdateCreation(data);

        // Outside creation, the center fields follow the pointer, showing where a click would
        // place the center.
        if (!IsCreating)
        {
            SetCenter(LastMutationCanvasPoint);
        }
    }

    /// <summary>
    /// The center and a point 0.0195 to its right, which starts the circle at the minimum radius.
    /// </summary>
    protected override IEnumerable<Point2d> GetCreationPoints()
    {
        yield return FirstCreatedPoint;
        yield return FirstCreatedPoint + new Point2d(0.0195, 0);
    }

    protected override GeometryPoint? MutationGeometryPoint =>
        Visual?.GetGeometryPoint(Elements.Circle.CircleGeometryPointProperty.Radius);

    /// <summary>
    /// The first point is the center and its distance to the second is the radius; (1,1) and (4,5)
    /// give radius 5. The selected plotting layer is used, or EditingSource.ReferenceLayer when
    /// there is none, and the circle runs counterclockwise.
    /// </summary>
    protected override Entity BuildEntity(IList<Point2d> points)
    {
        var center = points[0];
        var radius = (points[0] - points[1]).Abs();

        return new CircleEntity(
            GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer,
            new List<Layer>().AsReadOnly(),
            new Circle2d(center, radius, CircularDirection.Counterclockwise),
            null,
            new DynamicEntityCollection().AsReadOnly());
    }

    protected override EntityVisualBuildOptions VisualPreviewBuildOptions =>
        EntityVisualBuildOptions.GeometryPoints;

    protected override void EnterCreation(Point2d point, bool isCreatingVisualPreview = true)
    {
        base.EnterCreation(point, isCreatingVisualPreview);
        SetCenter(point);
        // Creation starts at the minimum radius, and the Radius field is enabled from now on.
        SetRadius(0.0195);
        RaisePropertyChanged(() => IsRadiusEnabled);
    }

    protected override void ExitCreation(Point2d point)
    {
        var distance = point - FirstCreatedPoint;
        var radius = distance.Abs();

        // A click closer than the floor is pushed out to it. A click 0.01 away along +X ends
        // 0.0195 away along +X. A click on the center itself has no direction, so +X is used.
        if (radius < 0.0195)
        {
            if (radius > 0)
                point = FirstCreatedPoint + distance.Unit() * 0.0195;
            else
                point = FirstCreatedPoint + new Point2d(0.0195, 0);

        }

        var entity = BuildEntity([FirstCreatedPoint, point]);
        var report = new CircleCreationToolReport((CircleEntity)entity);
        AddEntity(entity, report, false, IsAutomaticallyClosing);

        base.ExitCreation(point);

        // Clearing Radius through its setter sets _radius to null and refreshes both the Radius
        // and Diameter fields.
        Radius = "";
        RaisePropertyChanged(() => IsRadiusEnabled);
    }

    protected override void UpdateVisual(Point2d point)
    {
        var distance = point - FirstCreatedPoint;

        // The drawn point is pushed out to the floor. The Radius field takes its value from
        // LastMutationCanvasPoint instead.
        if (distance.Abs() < 0.0195)
        {
            point = FirstCreatedPoint + distance.Unit() * 0.0195;
        }

        SetRadius((LastMutationCanvasPoint - FirstCreatedPoint).Abs());

        base.UpdateVisual(point);
    }

    protected override void OnSelectedPlottingToolChanged()
    {
        base.OnSelectedPlottingToolChanged();
        RebuildVisualPreview();
    }

    protected override void EnableSnapping()
    {
        base.EnableSnapping();
        RaisePropertyChanged(() => IsRadiusEnabled);
    }

    protected override void DisableSnapping()
    {
        base.DisableSnapping();
        RaisePropertyChanged(() => IsRadiusEnabled);
    }

    protected override void RebuildVisualPreview()
    {
        // Nothing is redrawn outside creation, without a visual, or while the center or radius is
        // cleared.
        if (!IsCreating || Visual == null) return;

        var center = GetCenter();
        var radius = GetRadius();

        if (!center.HasValue || !radius.HasValue)
        {
            return;
        }

        // The second point lies directly right of the center, so BuildEntity recovers the same
        // radius.
        var points = new[] { center.Value, center.Value + new Point2d(radius.Value, 0) };

        Canvas.RequestChanges(new RebuildVisualPreviewParameter(
            GetVisualDataSource(), BuildEntity(points), VisualPreviewBuildOptions));
    }

    public string CenterX
    {
        get => GetInvariantString(_centerX);
        set
        {
            // Empty text clears the coordinate without moving FirstCreatedPoint or redrawing.
            if (string.IsNullOrEmpty(value))
            {
                _centerX = null;
                RaisePropertyChanged(() => CenterX);
                return;
            }

            // Unparseable text is ignored. A value within float.Epsilon of the current one causes
            // no notification or redraw.
            if (!TryParseInvariantString(value, out double number)) return;
            if (_centerX.HasValue && Math.Abs(_centerX.Value - number) < float.Epsilon) return;

            _centerX = number;
            RaisePropertyChanged(() => CenterX);

            // FirstCreatedPoint moves only when both coordinates are present.
            if (_centerX.HasValue && _centerY.HasValue)
            {
                FirstCreatedPoint = new Point2d(_centerX.Value, _centerY.Value);
            }

            RebuildVisualPreview();
        }
    }

    public string CenterY
    {
        get => GetInvariantString(_centerY);
        set
        {
            // Works like CenterX, for the Y coordinate.
            if (string.IsNullOrEmpty(value))
            {
                _centerY = null;
                RaisePropertyChanged(() => CenterY);
                return;
            }

            if (!TryParseInvariantString(value, out double number)) return;
            if (_centerY.HasValue && Math.Abs(_centerY.Value - number) < float.Epsilon) return;

            _centerY = number;
            RaisePropertyChanged(() => CenterY);

            if (_centerX.HasValue && _centerY.HasValue)
            {
                FirstCreatedPoint = new Point2d(_centerX.Value, _centerY.Value);
            }

            RebuildVisualPreview();
        }
    }

    public string Radius
    {
        get => GetInvariantString(_radius);
        set
        {
            // Both fields are notified because Diameter is derived from _radius.
            if (string.IsNullOrEmpty(value))
            {
                _radius = null;
                RaisePropertyChanged(() => Radius);
                RaisePropertyChanged(() => Diameter);
                return;
            }

            if (!TryParseInvariantString(value, out double number)) return;
            if (_radius.HasValue && Math.Abs(_radius.Value - number) < float.Epsilon) return;

            // Parsed values below the floor are stored as the floor.
            _radius = Math.Max(number, 0.0195);
            RaisePropertyChanged(() => Radius);
            RaisePropertyChanged(() => Diameter);

            RebuildVisualPreview();
        }
    }

    public string Diameter
    {
        // Derived from _radius. A cleared radius gives a null diameter.
        get => GetInvariantString(_radius * 2);
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                _radius = null;
                RaisePropertyChanged(() => Radius);
                RaisePropertyChanged(() => Diameter);
                return;
            }

            if (!TryParseInvariantString(value, out double number)) return;
            // The floor is applied before comparing, so any diameter below 0.039 is stored as
            // radius 0.0195. "10" stores radius 5.
            number = Math.Max(number, 0.0195 * 2);
            if (_radius.HasValue && Math.Abs(_radius.Value * 2 - number) < float.Epsilon) return;

            _radius = number / 2;
            RaisePropertyChanged(() => Radius);
            RaisePropertyChanged(() => Diameter);

            RebuildVisualPreview();
        }
    }

    /// <summary>
    /// The radius field is editable only during creation and while no snap mode is active.
    /// </summary>
    public bool IsRadiusEnabled => SnapController.Mode == null && IsCreating;

    public override void Focus()
    {
        // During creation, focus goes to the radius. Otherwise focus goes to X and the radius
        // field is cleared.
        if (IsCreating)
        {
            Focus(CircleCreationToolFocusProperty.Radius);
            return;
        }

        Focus(CircleCreationToolFocusProperty.CenterX);
        Radius = "";
        RaisePropertyChanged(() => IsRadiusEnabled);
    }

    public void GotKeyboardFocus(object? source)
    {
        if (source!.Equals(CircleCreationToolFocusProperty.CenterX))
            _isXPropertyFocused = true;
    }

    public void LostKeyboardFocus(object? source)
    {
        if (source!.Equals(CircleCreationToolFocusProperty.CenterX))
            _isXPropertyFocused = false;
    }

    public event EventHandler<EventArgs<object>>? BindingSourceUpdate;

    protected override void KeyDown(KeyEventArgs e)
    {
        base.KeyDown(e);

        // Raising BindingSourceUpdate pushes the X field's pending text into CenterX first.
        // Creation then starts at the typed center, or at the origin if a coordinate is cleared.
        if (e.Key == Key.Tab && _isXPropertyFocused && !IsCreating)
        {
            BindingSourceUpdate?.Invoke(this, new EventArgs<object>(CircleCreationToolFocusProperty.CenterX));
            EnterCreation(GetCenter() ?? new Point2d(0, 0));
        }
    }

    protected override bool CanAccept()
    {
        return IsCreating;
    }

    /// <summary>
    /// Finishes the circle at the point one radius right of the typed center. Nothing happens if
    /// either value is cleared.
    /// </summary>
    protected override void Accept(ProfileData? data = null)
    {
        var center = GetCenter();
        var radius = GetRadius();

        if (!center.HasValue || !radius.HasValue)
        {
            return;
        }

        ExitCreation(center.Value + new Point2d(radius.Value, 0));
    }

    /// <summary>
    /// Only the Ctrl entry carries a modifier flag.
    /// </summary>
    protected override IEnumerable<object> GetHelpTextItems() =>
    [
        new HelpTextItem("LMB", Pattern.Properties.Resources.CircleCreationToolHelpTextForLmb, null),
        new HelpTextItem("Ctrl", Pattern.Properties.Resources.CircleCreationToolHelpTextForCtrl, ModifierFlags.Ctrl),
        new HelpTextItem("Tab", Pattern.Properties.Resources.FocusPropertiesHelpText, null),
        new HelpTextItem("Esc", Pattern.Properties.Resources.CancelElementCreationHelpText, null)
    ];
}
