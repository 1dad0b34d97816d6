/*
 * Places points along selected continuous entities at a set distance from their start, their end
 * or both, once or repeated along the length. The constructor copies the stored settings into
 * private fields, builds the preview render descriptions and adds them to the canvas; Cleanup
 * removes them and writes the fields back to the settings. Each property setter updates its field
 * and calls RebuildVisualPreview, which turns the selection into point positions through
 * GetPointsFromSelectedEntities and GetPoints and updates _canGeneratePoints for CanAccept. Accept
 * runs the same computation again, adds geometry points to most entity types and creates new point
 * entities for arcs, circles and ellipses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using SharpDX;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
  [Obfuscation(Exclude = true)]
  public sealed class PointAtDistanceTool : EditingTool
  {
    /// <summary>
    /// Raw text of the distance field; it is parsed on demand by GetEntityDistance,
    /// RebuildVisualPreview and CanAccept rather than stored as a number.
    /// </summary>
    private string _distance;
    private DistanceUnits _distanceUnits;
    private PointAtDistanceToolDatum _selectedDatum;
    private bool _isRepeating;
    private bool _isUsingSelectedPlottingTool;
    private Tool _selectedTool;
    private string _pointLabel;
    private double _pointRadius;
    private double _pointRotation;
    /// <summary>
    /// One preview render description per point-capable tool, filled in the constructor and reused
    /// by every rebuild.
    /// </summary>
    private readonly Dictionary<Tool, RenderDescription> _renderDescriptionMap = new Dictionary<Tool, RenderDescription>();
    private readonly RenderDescription _point1RenderDescription;
    private readonly RenderDescription _point2RenderDescription;
    /// <summary>
    /// Set by RebuildVisualPreview to whether the last computation produced at least one point;
    /// CanAccept refuses while it is false.
    /// </summary>
    private bool _canGeneratePoints = true;

    /// <summary>
    /// Builds a new sequence over the same objects on each call, so the add in the constructor and
    /// the remove in Cleanup cover the same descriptions.
    /// </summary>
    private IEnumerable<RenderDescription> AllRenderDescriptions => new List<RenderDescription>
    {
      _point1RenderDescription,
      _point2RenderDescription
    }.Concat(_renderDescriptionMap.Values);

    public PointAtDistanceTool(IEditor editor)
        : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/points?section=point-at-distance", EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectUnusableEntityTypes | EditingToolFlags.AllowEntitySelection | EditingToolFlags.DimUnusableEntityTypes, int.MaxValue, SelectionVisibilityFlags.GeometryPointsExceptHandles)
    {
      // Settings must be loaded before the fields below are copied from them and before
      // PointEntityProperties is read while the preview templates are built.
      Settings = GetSettings<PointAtDistanceToolSettings>();
      SelectionAssistant.InstallDefaultSelectionActions(this);
      SelectionCenterPoint.IsEnabled = false;
      InstallAction(new CutEntities(editor, false));
      InstallAction(new CopyEntities(editor, false));
      InstallAction(new PasteEntities(editor, false));
      InstallAction(new ClearPseudoClipboard(editor, false));
      InstallAction(new RemoveEntities(editor));
      InstallAction(new BreakAtCorners(editor));
      InstallAction(new FlipEntitiesHorizontal(editor));
      InstallAction(new FlipEntitiesVertical(editor));
      // Only tools whose process type can produce point entities are offered, ordered by process
      // type.
      AvailableTools = EditingSource.ToolCollection.Where(t => ProcessTypeUtilities.GetProcessTypesByEntityType<PointEntity>().Contains(t.ProcessType)).OrderBy(t => t.ProcessType).ToList().AsReadOnly();

      _distance = Settings.Distance;
      _distanceUnits = Settings.DistanceUnits;
      _selectedDatum = Settings.Datum;
      _isRepeating = Settings.IsRepeating;
      _isUsingSelectedPlottingTool = Settings.OverrideInheritingPlottingTool;
      // Maps the stored tool reference back to an available tool; null here is filled lazily by
      // the SelectedTool getter.
      _selectedTool = AvailableTools.FirstOrDefault(t => t.References(Settings.SelectedPointTool));
      _pointLabel = Settings.PointLabel;
      _pointRadius = Settings.PointRadius;
      _pointRotation = Settings.PointRotation;
      _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

      _point1RenderDescription = GeometryPointBuilder.BuildMidGeometryPoint(Editor, Point2d.Zero, ((IPatternEditor)Editor).Brushes.Common[PatternBrush.GeometryPoint], ((IPatternEditor)Editor).Brushes.Common[PatternBrush.Background], false);
      _point2RenderDescription = GeometryPointBuilder.BuildGeometryPointSelectionEllipse(Editor, Point2d.Zero, ((IPatternEditor)Editor).Brushes.Common[PatternBrush.GeometryPoint], -1, false);
      // The selection ellipse sits one Z step above the mid point, so it is drawn over it at the
      // same positions.
      _point1RenderDescription.ZOrder = PatternRenderingZOrders.IntersectionPoint;
      _point2RenderDescription.ZOrder = PatternRenderingZOrders.IntersectionPoint + 1;

      // One template per point-capable tool; RebuildVisualPreview later picks a tool per entity
      // and fills in that tool's render positions.
      foreach (Tool tool in ProcessTypeUtilities.GetProcessTypesByEntityType<PointEntity>().SelectMany(p => EditingSource.ToolCollection.Where(t => t.ProcessType == p)))
      {
        _renderDescriptionMap.Add(tool, BuildPointEntityRenderDescription(tool));
      }
      Canvas.AddRenderDescriptions(AllRenderDescriptions, RenderDescriptionFlags.None);
      RebuildVisualPreview();
    }

    public override void Cleanup()
    {
      // Removes the descriptions before writing back, so the canvas holds none of this tool's
      // previews after cleanup.
      Canvas.RemoveRenderDescriptions(AllRenderDescriptions, true);
      Settings.Distance = _distance;
      Settings.DistanceUnits = _distanceUnits;
      Settings.Datum = _selectedDatum;
      Settings.IsRepeating = _isRepeating;
      Settings.OverrideInheritingPlottingTool = _isUsingSelectedPlottingTool;
      Settings.SelectedPointTool = _selectedTool;
      Settings.PointLabel = _pointLabel;
      Settings.PointRadius = _pointRadius;
      Settings.PointRotation = _pointRotation;
      Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;
      base.Cleanup();
    }

    public PointAtDistanceToolSettings Settings { get; }

    public override string Name => Resources.PointAtDistanceTool;
    public override string Description => Resources.PointAtDistanceToolDescription;
    public override string ImageName => "PointAtDistance";

    public override Visibility IsShowingPreviewVisibility => Visibility.Collapsed;
    public override Visibility IsAutomaticallyClosingVisibility => Visibility.Visible;

    public string Distance
    {
      get => _distance;
      set
      {
        // The value is reformatted for the current units before it is stored, then the percentage
        // view, the accept command and the preview are refreshed.
        Set(() => Distance, ref _distance, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(value, _distanceUnits));
        RaisePropertyChanged(() => DistancePercentage);
        AcceptCommand.RaiseCanExecuteChanged();
        RebuildVisualPreview();
      }
    }

    public DistanceUnits DistanceUnits
    {
      get => _distanceUnits;
      set
      {
        // The old units are kept so the stored text can be converted from them to the new units,
        // using the selected continuous entities.
        DistanceUnits oldValue = _distanceUnits;
        Set(() => DistanceUnits, ref _distanceUnits, value);
        Set(() => Distance, ref _distance, DistanceUnitsUtilities.GetReformattedDistance(_distance, oldValue, _distanceUnits, EntityVisuals.SelectedInteractive.OfType<ContinuousEntity>().ToList()));
        RaisePropertyChanged(() => DistanceUnitsToolTip);
        RaisePropertyChanged(() => DistancePercentage);
        RaisePropertyChanged(() => IsPercentageRangeEnabled);
        RaisePropertyChanged(() => PercentagePopupButtonVisibility);
        RebuildVisualPreview();
      }
    }

    /// <summary>
    /// Any units other than Native show the percent tooltip.
    /// </summary>
    public string DistanceUnitsToolTip => DistanceUnits != DistanceUnits.Native ? Resources.Percent : SettingsSource.LengthUnitsToolTip;

    public double DistancePercentage
    {
      get => _distance.IsDouble() ? _distance.AsDouble() : 0;
      set
      {
        // Ignored in Native units, so the percentage control cannot overwrite a length.
        if (DistanceUnits == DistanceUnits.Native)
          return;
        // Clamped to 0.1..99.9 before formatting; for example 150 becomes "99.9" and 0 becomes
        // "0.1".
        Distance = value.MinMax(0.1, 99.9).ToString(CultureInfo.CurrentCulture);
      }
    }
    public bool IsPercentageRangeEnabled => DistanceUnits == DistanceUnits.Percentage;
    public Visibility PercentagePopupButtonVisibility => DistanceUnits == DistanceUnits.Percentage ? Visibility.Visible : Visibility.Hidden;

    public PointAtDistanceToolDatum SelectedDatum
    {
      get => _selectedDatum;
      set
      {
        Set(() => SelectedDatum, ref _selectedDatum, value);
        // Repeating is not supported with StartAndEnd (GetPoints throws for that pair), so
        // choosing StartAndEnd clears it first.
        if (value == PointAtDistanceToolDatum.StartAndEnd && _isRepeating)
        {
          Set(() => IsRepeating, ref _isRepeating, false);
        }
        RaisePropertyChanged(() => IsRepeatingEnabled);
        RebuildVisualPreview();
      }
    }

    public bool IsRepeatingEnabled => _selectedDatum != PointAtDistanceToolDatum.StartAndEnd;

    public bool IsRepeating
    {
      get => _isRepeating;
      set
      {
        Set(() => IsRepeating, ref _isRepeating, value);
        RebuildVisualPreview();
      }
    }

    public bool IsUsingSelectedPlottingTool
    {
      get => _isUsingSelectedPlottingTool;
      set
      {
        Set(() => IsUsingSelectedPlottingTool, ref _isUsingSelectedPlottingTool, value);
        RaisePropertyChanged(() => MixedLayersVisibility);
        RebuildVisualPreview();
      }
    }

    public System.Collections.ObjectModel.ReadOnlyCollection<Tool> AvailableTools { get; }

    public Tool SelectedTool
    {
      // Falls back to the first available tool and caches it in the field.
      get => _selectedTool ?? (_selectedTool = AvailableTools.First());
      set
      {
        Set(() => SelectedTool, ref _selectedTool, value);
        RebuildVisualPreview();
      }
    }

    private bool HasMixedLayersInSelectedEntities()
    {
      List<Entity> selectedEntities = EntityVisuals.SelectedInteractive.ToList();
      if (selectedEntities.Count == 0)
        return false;

      // More than one distinct layer among the selected entities counts as mixed; an empty
      // selection is never mixed.
      List<Layer> layers = selectedEntities.Select(e => e.Layer).Distinct().ToList();

      return layers.Count > 1;
    }

    /// <summary>
    /// The warning shows only when layers are mixed and the layer is still inherited per entity
    /// rather than taken from the chosen tool.
    /// </summary>
    public Visibility MixedLayersVisibility => HasMixedLayersInSelectedEntities() && !_isUsingSelectedPlottingTool ? Visibility.Visible : Visibility.Hidden;

    public string PointLabel
    {
      get => _pointLabel;
      set
      {
        Set(() => PointLabel, ref _pointLabel, value);
        RebuildVisualPreview();
      }
    }

    public double PointRadius
    {
      get => _pointRadius;
      set
      {
        Set(() => PointRadius, ref _pointRadius, value);
        RebuildVisualPreview();
      }
    }

    public double PointRotation
    {
      get => _pointRotation;
      set
      {
        // The angle is normalized by ConstrainAngle before it is stored.
        Set(() => PointRotation, ref _pointRotation, value.ConstrainAngle());
        RebuildVisualPreview();
      }
    }

    protected override bool IsEntityTypeUsable(Entity entity) => entity is ContinuousEntity;

    public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
    {
      return new SelectionAssistantConfiguration
      {
        AssistantMode = SelectionAssistantMode.DetectionOnly,
        EntityDetectionRange = GetSettings<SelectorToolSettings>().EntityDetectionRange,
        FilterFunction = IsEntityTypeUsable,
        DetectInteractivePoints = false
      };
    }

    /// <summary>
    /// Builds a template point entity at the origin on the tool's layer with the current radius,
    /// rotation and label, drawn in the tool's brush; the preview places copies of it by setting
    /// translation matrices.
    /// </summary>
    private RenderDescription BuildPointEntityRenderDescription(Tool tool)
    {
      return new RenderDescription(new GeometryElement(PointBuilder.Make(new PointEntity(EditingSource.ToolMap.GetLayer(tool), new System.Collections.ObjectModel.ReadOnlyCollection<Layer>(new List<Layer>()), Point2d.Zero, PointEntityProperties.Rotation, new NonnegativeDouble(PointEntityProperties.Radius), PointEntityProperties.Label), EditingSource.ToolMap), ((IPatternEditor)Editor).Brushes.Tools[tool]))
      {
        ZOrder = PatternRenderingZOrders.Entity + 1
      };
    }

    /// <summary>
    /// Iterator: nothing runs until it is enumerated. An entity shorter than the distance yields
    /// nothing, and any candidate within 0.011 of an existing geometry point is skipped.
    /// </summary>
    private IEnumerable<Point2d> GetPoints(ContinuousEntity entity, double distance, PointAtDistanceToolDatum datum, bool isRepeat)
    {
      double arcLength = entity.GetArcLength();
      if (arcLength < distance)
        yield break;

      List<Point2d> geometryPoints = EntityVisuals[entity].GeometryPoints.Select(p => p.Position).ToList();

      if (!isRepeat)
      {
        switch (datum)
        {
          case PointAtDistanceToolDatum.Start:
          {
            // Example: arc length 10 and distance 3 give a point at 3 for Start, at 7 for End, and
            // both points for StartAndEnd.
            Point2d point = entity.GetPointAtDistance(distance, 0.005);
            if (geometryPoints.Any(p => p.IsWithinCircle(point, 0.011)))
              break;

            yield return point;
            break;
          }
          case PointAtDistanceToolDatum.End:
          {
            Point2d point = entity.GetPointAtDistance(arcLength - distance, 0.005);
            if (geometryPoints.Any(p => p.IsWithinCircle(point, 0.011)))
              break;

            yield return point;
            break;
          }
          case PointAtDistanceToolDatum.StartAndEnd:
          {
            Point2d point1 = entity.GetPointAtDistance(distance, 0.005);
            Point2d point2 = entity.GetPointAtDistance(arcLength - distance, 0.005);
            if (!geometryPoints.Any(p => p.IsWithinCircle(point1, 0.011)))
              yield return point1;
            if (!geometryPoints.Any(p => p.IsWithinCircle(point2, 0.011)))
              yield return point2;
            break;
          }
          default:
            throw new ArgumentOutOfRangeException(nameof(datum), datum, null);
        }
      }
      else
      {
        // Repeating example: arc length 10 and distance 3 give floor(10/3) = 3 steps, at 3, 6 and
        // 9 from Start, or at 7, 4 and 1 from End.
        double start = datum == PointAtDistanceToolDatum.Start ? distance : arcLength - distance;
        double count = Math.Floor(arcLength / distance);
        for (int i = 0; i < count; i++)
        {
          Point2d point = entity.GetPointAtDistance(start, 0.005);
          if (!geometryPoints.Any(p => p.IsWithinCircle(point, 0.011)))
            yield return point;

          switch (datum)
          {
            case PointAtDistanceToolDatum.Start:
              start += distance;
              break;
            case PointAtDistanceToolDatum.End:
              start -= distance;
              break;
            case PointAtDistanceToolDatum.StartAndEnd:
              throw new NotSupportedException("Datum not supported for repeating");
            default:
              throw new ArgumentOutOfRangeException(nameof(datum), datum, null);
          }
        }
      }
    }

    /// <summary>
    /// Returns a length along the given entity. Native text is parsed in the current culture and
    /// converted to native units; Percentage is scaled by the entity's arc length, so "25" on a
    /// length of 8 gives 2. Text that does not parse gives 0.
    /// </summary>
    private double GetEntityDistance(ContinuousEntity entity)
    {
      switch (DistanceUnits)
      {
        case DistanceUnits.Native:
          double distance;
          if (!double.TryParse(_distance, NumberStyles.Any, CultureInfo.CurrentCulture, out distance))
            return 0;
          return LengthUnitsConverter.CurrentConverter.ToNative(distance);
        case DistanceUnits.Percentage:
          double percentage;
          if (double.TryParse(_distance, out percentage))
            return (percentage / 100) * entity.GetArcLength();
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
      return 0;
    }

    private Dictionary<ContinuousEntity, List<Point2d>> GetPointsFromSelectedEntities()
    {
      // Computes the distance for each entity separately, because in Percentage units it depends
      // on that entity's arc length.
      return EntityVisuals.SelectedInteractive.OfType<ContinuousEntity>().Select(e => new { Entity = e, Points = GetPoints(e, GetEntityDistance(e), _selectedDatum, _isRepeating).ToList() }).ToDictionary(a => a.Entity, a => a.Points);
    }

    /// <summary>
    /// Entities of these types get new point entities on Accept instead of added geometry points,
    /// and are previewed with per-tool templates.
    /// </summary>
    private static IEnumerable<Type> PointEntityTypes
    {
      get
      {
        yield return typeof(ArcEntity);
        yield return typeof(CircleEntity);
        yield return typeof(EllipseEntity);
      }
    }

    /// <summary>
    /// A new snapshot is built on each read; its first argument is the inverse of
    /// _isUsingSelectedPlottingTool.
    /// </summary>
    private PointEntityProperties PointEntityProperties => new PointEntityProperties(!_isUsingSelectedPlottingTool, EditingSource.ToolMap.GetLayer(SelectedTool), _pointLabel, _pointRadius, _pointRotation);

    private void HidePointPreview()
    {
      _point1RenderDescription.IsVisible = false;
      _point2RenderDescription.IsVisible = false;
      // Clearing the render lists as well as hiding them keeps stale positions from showing when
      // visibility is turned back on.
      _point1RenderDescription.Element.MultipleRenders = null;
      _point2RenderDescription.Element.MultipleRenders = null;
    }

    private void HidePointEntityPreviews()
    {
      foreach (RenderDescription renderDescription in _renderDescriptionMap.Values)
      {
        renderDescription.Element.MultipleRenders = null;
        renderDescription.IsVisible = false;
      }
    }

    /// <summary>
    /// Converts a point into the translation matrix that moves a preview template onto that point.
    /// </summary>
    private static Matrix3x2 Translate(Point2d point) => Matrix3x2.Translation(point.ToVector2());

    protected override void RebuildVisualPreview()
    {
      // Returns early until the base reports initialization, so calls made before that draw
      // nothing.
      if (!IsInitialized)
        return;

      double distance;
      // The preview runs only with a selection and a parseable distance of at least 0.0195;
      // otherwise every preview is hidden.
      if (EntityVisuals.SelectedInteractive.Any() && double.TryParse(_distance, out distance) && 0.0195 <= distance)
      {
        Dictionary<ContinuousEntity, List<Point2d>> entityPointsMap = GetPointsFromSelectedEntities();

        // Entities outside PointEntityTypes share the two geometry-point descriptions, with one
        // translation per computed point.
        List<Matrix3x2> geometryPointRenders = entityPointsMap.Where(p => !PointEntityTypes.Contains(p.Key.GetType())).SelectMany(p => p.Value).Select(Translate).ToList();
        if (!geometryPointRenders.Any())
          HidePointPreview();
        else
        {
          _point1RenderDescription.Element.MultipleRenders = geometryPointRenders;
          _point2RenderDescription.Element.MultipleRenders = geometryPointRenders;
          _point1RenderDescription.IsVisible = true;
          _point2RenderDescription.IsVisible = true;
        }

        // All per-tool previews are hidden first, so tools that receive no points in this pass do
        // not keep old positions.
        HidePointEntityPreviews();
        List<KeyValuePair<ContinuousEntity, List<Point2d>>> pointEntityPointsMap = entityPointsMap.Where(p => PointEntityTypes.Contains(p.Key.GetType())).ToList();
        if (pointEntityPointsMap.Any())
        {
          Dictionary<Tool, List<Point2d>> dictionary = new Dictionary<Tool, List<Point2d>>();
          List<ProcessType> pointProcessTypes = ProcessTypeUtilities.GetProcessTypesByEntityType<PointEntity>().ToList();
          foreach (KeyValuePair<ContinuousEntity, List<Point2d>> pointEntityPoints in pointEntityPointsMap)
          {
            // The entity layer's tool is the default; the chosen tool wins when overriding is on,
            // and the reference layer's tool stands in when the layer's tool cannot make points.
            Tool tool = EditingSource.ToolMap[pointEntityPoints.Key.Layer];
            if (_selectedTool != null && _isUsingSelectedPlottingTool)
              tool = _selectedTool;
            else if (!pointProcessTypes.Contains(tool.ProcessType))
              tool = EditingSource.ToolMap[EditingSource.ReferenceLayer];
            // Points from several entities that resolve to the same tool are merged into one
            // render list.
            if (!dictionary.ContainsKey(tool))
              dictionary.Add(tool, pointEntityPoints.Value.ToList());
            else
              dictionary[tool].AddRange(pointEntityPoints.Value);
          }
          foreach (KeyValuePair<Tool, List<Point2d>> tool_points_map in dictionary)
          {
            _renderDescriptionMap[tool_points_map.Key].Element.MultipleRenders = tool_points_map.Value.Select(Translate).ToList();
            _renderDescriptionMap[tool_points_map.Key].IsVisible = true;
          }
        }
        Canvas.Render();
        // Accept is enabled only when at least one entity produced a point.
        _canGeneratePoints = entityPointsMap.Any(p => p.Value.Any());
        AcceptCommand.RaiseCanExecuteChanged();
      }
      else
      {
        HidePointPreview();
        HidePointEntityPreviews();
        // With nothing selected, _canGeneratePoints is left unchanged; CanAccept still refuses
        // because it requires a selected continuous entity.
        if (EntityVisuals.SelectedInteractive.Any())
        {
          _canGeneratePoints = false;
          AcceptCommand.RaiseCanExecuteChanged();
        }
      }
    }

    private void RefreshSelectedTool()
    {
      // While an explicit tool is chosen, the selection does not change it.
      if (_isUsingSelectedPlottingTool)
        return;

      List<Layer> layers = EntityVisuals.SelectedInteractive.OfType<ContinuousEntity>().Select(e => e.Layer).Distinct().ToList();
      if (layers.Count != 1)
        return;

      // When every selected continuous entity is on one layer, picks the available tool matching
      // that layer's tool, or else the first Drill tool.
      Tool tool = AvailableTools.FirstOrDefault(t => t.References(EditingSource.ToolMap[layers[0]])) ?? AvailableTools.First(t => t.ProcessType == ProcessType.Drill);
      Set(() => SelectedTool, ref _selectedTool, tool);
    }

    protected override void Editor_SelectedChanged(object sender, EventArgs e)
    {
      // The tool is refreshed before the notices are raised, so bindings read the updated values.
      RefreshSelectedTool();
      RaisePropertyChanged(() => MixedLayersVisibility);
      RaisePropertyChanged(() => Distance);
      base.Editor_SelectedChanged(sender, e);
    }

    protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
    {
      // The base handler runs first so the preview is rebuilt from the finished changes.
      base.Editor_ChangesCompleted(sender, e);
      RebuildVisualPreview();
    }

    private Layer GetLayerFromPointEntityProperties(PointEntityProperties properties, Entity entity)
    {
      // When the layer is not inherited, a fresh snapshot supplies the selected tool's layer.
      if (!properties.InheritLayerWhenPossible)
        return PointEntityProperties.Layer;

      Tool tool = EditingSource.ToolMap[entity.Layer];
      // Inheriting from a layer whose tool cannot make points falls back to the reference layer.
      if (!ProcessTypeUtilities.GetProcessTypesByEntityType<PointEntity>().Contains(tool.ProcessType))
        return EditingSource.ReferenceLayer;

      return EditingSource.ToolMap.GetLayer(tool);
    }

    private static bool HasExistingPointEntity(IEnumerable<PointEntity> entities, PointEntityProperties properties, Point2d center)
    {
      // A point counts as existing when its center is within 0.011 and both its radius and its
      // rotation are within 0.01 of the new properties.
      return entities.Any(e => e.Center.IsWithinCircle(center, 0.011) && Math.Abs(e.Radius - properties.Radius) < 0.01 && Math.Abs(e.Rotation - properties.Rotation) < 0.01);
    }

    private IEnumerable<Entity> CreatePointEntities(PointEntityProperties properties, Entity entity, IEnumerable<Point2d> points)
    {
      List<PointEntity> entities = EntityVisuals.SelectedInteractive.OfType<PointEntity>().ToList();
      Layer layer = GetLayerFromPointEntityProperties(properties, entity);
      // Lazy query: the selected point entities and the layer are captured at call time, and
      // duplicates of existing selected points are left out.
      return from point in points where HasExistingPointEntity(entities, properties, point) == false select new PointEntity(layer, new System.Collections.ObjectModel.ReadOnlyCollection<Layer>(new List<Layer>()), point, properties.Rotation, new NonnegativeDouble(properties.Radius), properties.Label);
    }

    protected override void Accept(ProfileData data = null)
    {
      if (!CanAccept())
        return;

      Dictionary<ContinuousEntity, List<Point2d>> entityPointsMap = GetPointsFromSelectedEntities();
      List<Entity> entitiesToReplace = new List<Entity>();
      List<Entity> newEntities = new List<Entity>();
      foreach (KeyValuePair<ContinuousEntity, List<Point2d>> entityPointsPair in entityPointsMap)
      {
        if (PointEntityTypes.Contains(entityPointsPair.Key.GetType()))
        {
          // Arcs, circles and ellipses keep their entity; new point entities are only added
          // alongside them.
          newEntities.AddRange(CreatePointEntities(PointEntityProperties, entityPointsPair.Key, entityPointsPair.Value));
        }
        else
        {
          // Other entities are replaced by a copy carrying the new geometry points; a null result
          // leaves that entity untouched.
          Entity newEntity = AddRemovePointsTool.AddGeometryPoints(entityPointsPair.Key, entityPointsPair.Value);
          if (newEntity != null)
          {
            entitiesToReplace.Add(entityPointsPair.Key);
            newEntities.Add(newEntity);
          }
        }
      }
      // Nothing is replaced and no report is made when no entity or point was produced.
      if (newEntities.Count == 0)
        return;
      ReplaceEntities(entitiesToReplace.AsReadOnly(), newEntities.AsReadOnly(), new PointAtDistanceToolReport(entitiesToReplace, newEntities, _distance.AsDouble(), DistancePercentage, SelectedDatum, PointEntityProperties));
    }

    protected override bool CanAccept()
    {
      if (IsBusy || !_canGeneratePoints)
        return false;

      if (!EntityVisuals.SelectedInteractive.OfType<ContinuousEntity>().Any())
        return false;

      // Example in Percentage units: "50" passes; "99.995" fails because 100 minus it is 0.005,
      // below 0.011. In Native units any value of at least 0.011 passes.
      double distance = DistanceUnitsUtilities.GetValueBasedOnDistanceUnits(_distance, _distanceUnits);
      switch (_distanceUnits)
      {
        case DistanceUnits.Native:
          return 0.011 <= distance;
        case DistanceUnits.Percentage:
          return 0.011 <= distance
              && distance < 100
              && 0.011 <= Math.Abs(100 - distance);
      }

      return false;
    }

    /// <summary>
    /// Focusing the tool moves the keyboard focus to the distance field.
    /// </summary>
    public override void Focus() => Focus(PointAtDistanceToolFocusProperty.Distance);

    /// <summary>
    /// Lists the Tab and Esc keys with their help texts.
    /// </summary>
    protected override IEnumerable<object> GetHelpTextItems()
    {
      yield return new HelpTextItem("Tab", Properties.Resources.FocusPropertiesHelpText, null);
      yield return new HelpTextItem("Esc", Properties.Resources.ActivateSelectorHelpText);
    }
  }
}
