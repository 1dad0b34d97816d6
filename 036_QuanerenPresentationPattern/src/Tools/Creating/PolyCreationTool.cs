/*
 * Builds a polyline from the points that the base multi-point tool collects: exactly two points
 * give a line entity, and any other count gives a poly entity. When IsCreatingLineElements is set,
 * a poly result is split into one line entity per geometry segment, added together under one
 * report. Coordinate mode, auto closing, line splitting and ending on closed elements are read
 * from settings in the constructor and written back in Cleanup. The coordinate mode also decides
 * which pair of input properties the panel focuses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Tools.Creating;

[Obfuscation(Exclude = true)]
public class PolyCreationTool : MultiPointCreationTool, IKeyboardFocusState, IExplicitBindingSource
{
    PolyCreationToolSettings? _settings;
    bool _isCreatingLineElements;

    public PolyCreationTool(IEditor editor) : base(editor, "https://help.vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/lines?section=polyline")
    {
        GetAvailablePlottingTools(typeof(PolyEntity), SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference);
        // Restores the saved coordinate mode without moving keyboard focus to an input.
        SetCoordinateModeWithoutFocusing(this.Settings.CoordinateMode);

        this._isAutomaticallyClosing = this.Settings.IsAutomaticallyClosing;
        this._isCreatingLineElements = this.Settings.IsCreatingLineElements;
        this._isEndingCreationOnClosedElement = this.Settings.IsEndingCreationOnClosedElement;
    }

    public override void Cleanup()
    {
        this.SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference = this.SettingsSource.ToolCollection.GetToolReference(this.SelectedPlottingTool);
        this.Settings.CoordinateMode = this.CoordinateMode;
        this.Settings.IsAutomaticallyClosing = this.IsAutomaticallyClosing;
        this.Settings.IsCreatingLineElements = this.IsCreatingLineElements;
        this.Settings.IsEndingCreationOnClosedElement = this.IsEndingCreationOnClosedElement;

        base.Cleanup();
    }

    public override string Name => Resources.PolylineCreationTool;

    public override string Description => Resources.PolylineCreationToolDescription;

    public override string ImageName => "Polyline";

    public override Type ElementType => typeof(PolyEntity);

    public override bool AllowSnappingToAngle => true;

    public PolyCreationToolSettings Settings => this._settings ??= this.GetSettings<PolyCreationToolSettings>(true);

    public bool IsCreatingLineElements
    {
        get => this._isCreatingLineElements;
        set => Set(() => this.IsCreatingLineElements, ref this._isCreatingLineElements, value);
    }

    /// <summary>
    /// Appends one extra point, the last created point moved along X by 0.0195; from (10, 5) it
    /// yields (10.0195, 5).
    /// </summary>
    protected override IEnumerable<Point2d> GetCreationPoints() => Points.Concat(new[] { LastCreatedPoint + new Point2d(0.0195, 0) });

    /// <summary>
    /// Exactly two points give a LineEntity; every other count gives a PolyEntity. In both cases
    /// the layer falls back to the reference layer when no plotting layer is selected.
    /// </summary>
    protected override Entity BuildEntity(IList<Point2d> points) => points.Count != 2
        ? new PolyEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, points, null, ContinuousEntity.EmptyDynamicEntityCollection)
        : new LineEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, points[0], points[1], null, ContinuousEntity.EmptyDynamicEntityCollection);

    /// <summary>
    /// Each segment becomes a LineEntity that copies the layer, secondary layers, seam, dynamic
    /// entities, extension styles and order. A line passes through unchanged, and null or any other
    /// type yields nothing.
    /// </summary>
    static IEnumerable<Entity> BuildLineEntities(Entity? entity) => entity switch
    {
        PolyEntity p => p.Geometry.Segments.Select(s => new LineEntity(entity.Layer, entity.SecondaryLayers, s, p.Seam, p.DynamicEntities, p.ExtensionStyles, p.Order)),
        LineEntity l => [l],
        _ => Enumerable.Empty<Entity>()
    };

    protected override void ExitCreation(Point2d point)
    {
        // With fewer than two points nothing is added, but base.ExitCreation still runs.
        if (Points.Count > 1)
        {
            Entity e = BuildEntity(Points);

            if (!IsCreatingLineElements)
            {
                // The report type follows the entity type that BuildEntity chose.
                OperationReport r = e is LineEntity le ? new LineCreationToolReport(le) : new PolyCreationToolReport((PolyEntity)e);

                AddEntity(e, r, selectionState: IsAutomaticallyClosing);
            }
            else
            {
                switch (e)
                {
                    case LineEntity l:
                        {
                            OperationReport r = new LineCreationToolReport(l);

                            AddEntity(l, r, selectionState: IsAutomaticallyClosing);

                            break;
                        }
                    case PolyEntity p:
                        {
                            var es = new ReadOnlyCollection<Entity>(BuildLineEntities(e).ToList());
                            // The report carries both the split lines and the poly they came from.
                            OperationReport r = new PolyCreationToolReport(es, p);

                            AddEntities(es, r, selectionState: IsAutomaticallyClosing);

                            break;
                        }
                }
            }
        }

        base.ExitCreation(point);
    }

    /// <summary>
    /// A source that is not a focus property sets the enum's zero value.
    /// </summary>
    public void GotKeyboardFocus(object source) => FocusedProperty = source is PolyCreationToolFocusProperty p ? p : 0;

    /// <summary>
    /// Losing focus clears the property regardless of the source.
    /// </summary>
    public void LostKeyboardFocus(object source) => FocusedProperty = PolyCreationToolFocusProperty.None;

    /// <summary>
    /// Returns the first property of each pair given by GetPropertiesFromCoordinateMode; an unknown
    /// mode throws.
    /// </summary>
    protected override Enum GetPropertyToFocus(CoordinateMode coordinateMode) => coordinateMode switch
    {
        CoordinateMode.Absolute => PolyCreationToolFocusProperty.X,
        CoordinateMode.Delta => PolyCreationToolFocusProperty.DeltaX,
        CoordinateMode.RelativePolar => PolyCreationToolFocusProperty.Length,
        _ => throw new ArgumentOutOfRangeException(nameof(coordinateMode), coordinateMode, null)
    };

    /// <summary>
    /// Maps each coordinate mode to the two inputs it edits; an unknown mode throws.
    /// </summary>
    protected override (Enum, Enum) GetPropertiesFromCoordinateMode(CoordinateMode coordinateMode) => coordinateMode switch
    {
        CoordinateMode.Absolute => (PolyCreationToolFocusProperty.X, PolyCreationToolFocusProperty.Y),
        CoordinateMode.Delta => (PolyCreationToolFocusProperty.DeltaX, PolyCreationToolFocusProperty.DeltaY),
        CoordinateMode.RelativePolar => (PolyCreationToolFocusProperty.Length, PolyCreationToolFocusProperty.Angle),
        _ => throw new ArgumentOutOfRangeException()
    };

    protected override IEnumerable<object> GetHelpTextItems()
    {
        yield return new HelpTextItem("LMB", Pattern.Properties.Resources.PolyCreationToolHelpTextForLmb);
        yield return new HelpTextItem("RMB", Pattern.Properties.Resources.PolyCreationToolHelpTextForRmb);
        yield return new HelpTextItem("Ctrl", Pattern.Properties.Resources.PolyCreationToolHelpTextForCtrl,
                                      ModifierFlags.Ctrl);
        yield return new HelpTextItem("Ctrl + Alt", Pattern.Properties.Resources.SelectorHelpTextForCtrlShift,
                                      ModifierFlags.Ctrl | ModifierFlags.Alt);
        yield return new HelpTextItem("Shift", Pattern.Properties.Resources.PolyCreationToolHelpTextForShift,
                                      ModifierFlags.Shift);
        yield return new HelpTextItem("Wheel Up", Pattern.Properties.Resources.SelectorHelpTextForMouseWheelUp,
                                      ModifierFlags.Ctrl | ModifierFlags.Alt);
        yield return new HelpTextItem("Wheel Down", Pattern.Properties.Resources.SelectorHelpTextForMouseWheelDown,
                                      ModifierFlags.Ctrl | ModifierFlags.Alt);
        yield return new HelpTextItem("Tab", Pattern.Properties.Resources.FocusPropertiesHelpText);
        yield return new HelpTextItem("Esc", Pattern.Properties.Resources.CancelElementCreationHelpText);
    }
}
