/*
 * Hosts the interactive pattern-editing canvas for the editing source's pattern. It builds one
 * visual per entity and places the visuals on a stack of template canvases, most of which share
 * one canvas transform that CanvasManager drives for zoom and pan. Keyboard, mouse and wheel
 * events go first to this view's ProfileManager and then, when a tool is usable, to the active
 * tool's manager. It also covers selection, hit testing, clipboard, relics, overlays and the
 * perimeter and seam paths, which RebuildPaths regenerates after edits. Setting EditingSource
 * creates PatternManager, OnInitialized creates CanvasManager and VisualFactory, and
 * OnApplyTemplate resolves the parts and calls BuildView.
 */
using System;
using System.Collections.Generic;
 using System.Collections.Specialized;
 using System.ComponentModel;
 using System.IO;
using System.Linq;
 using System.Reflection;
 using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
 using Quaneren.Core;
 using Quaneren.Core.Entities;
 using Quaneren.Core.Entities.Cycles;
 using Quaneren.Core.Entities.Extensions;
 using Quaneren.Core.Entities.Notches;
 using Quaneren.Core.Entities.Parts;
 using Quaneren.Core.Geometry;
 using Quaneren.Core.Graphs;
 using Quaneren.Core.Mathematics;
 using Quaneren.Core.Plotting;
 using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Data;
 using Quaneren.Presentation.Core.Editors;
 using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
 using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
 using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
 using Quaneren.Presentation.Core.PatternEditing.Properties.Elements;
 using Quaneren.Presentation.Core.PatternEditing.Tools;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.CircleToPoint;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Array;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Delta;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.PolarArray;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Measure;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Anchors;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Arc;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Circle;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Ellipse;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Curves.Bezier;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Curves.Spline;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Lines.Line;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Lines.Polyline;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.EvenlySpaced;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.Midpoint;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.Single;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Points;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Barcode;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Text;
using Quaneren.Presentation.Core.PatternEditing.Tools.Guides;
using Quaneren.Presentation.Core.PatternEditing.Tools.Guides.AngleGuide;
using Quaneren.Presentation.Core.PatternEditing.Tools.Guides.DistanceGuide;
using Quaneren.Presentation.Core.PatternEditing.Tools.Guides.TangentGuide;
using Quaneren.Presentation.Core.PatternEditing.Tools.Imaging;
using Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Fillet;
using Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Offset;
using Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fillet;
using Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fit;
using Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Spline;
using Quaneren.Presentation.Core.PatternEditing.Tools.Selectors;
 using Quaneren.Presentation.Core.PatternEditing.UndoRedo;
using Quaneren.Presentation.Core.Properties;
 using Quaneren.Presentation.Core.VisualModel;
 using Quaneren.Presentation.Core.VisualModel.Handles;
 using UPoint = Quaneren.Core.Geometry.Point2d;
 using WPFPoint = System.Windows.Point;
 using WPFSize = System.Windows.Size;
 using WPFVector = System.Windows.Vector;

// ReSharper disable once CheckNamespace

namespace Quaneren.Presentation.Core.PatternEditing {
  /// <summary>
  /// The template must supply all ten named Canvas parts. OnApplyTemplate fetches each one through
  /// GetTemplatePart, which throws if a part is missing or is not a Canvas.
  /// </summary>
  [TemplatePart(Name = "PART_view", Type = typeof(Canvas))]
  [TemplatePart(Name = "PART_imageCanvas", Type = typeof(Canvas))]
  [TemplatePart(Name = "PART_underlay", Type = typeof(Canvas))]
  [TemplatePart(Name = "PART_origin", Type = typeof(Canvas))]
  [TemplatePart(Name = "PART_relic", Type = typeof(Canvas))]
  [TemplatePart(Name = "PART_canvasUnderlay", Type = typeof(Canvas))]
  [TemplatePart(Name = "PART_canvas", Type = typeof(Canvas))]
  [TemplatePart(Name = "PART_canvasOverlay", Type = typeof(Canvas))]
  [TemplatePart(Name = "PART_handles", Type = typeof(Canvas))]
  [TemplatePart(Name = "PART_overlay", Type = typeof(Canvas))]
  [Obfuscation(Exclude = true)]
  public class EditorView : Control, IToolHost, IView, IBuildableView, IZoomableView, IFocusableView, IPanelContentHost, IToolMapSource {
    /// <summary>
    /// Gap, before scaling, between a continuous entity's start and its part image.
    /// UpdateVisualDisplay multiplies it by the current stroke thickness so the gap scales with the
    /// zoom along with the image.
    /// </summary>
    private const double PartImageOffset = 20.0;

    /// <summary>
    /// Set in the static constructor to EntityCollection's full type name. Copy, cut and paste all
    /// read and write clipboard data under this one format, so paste only accepts data that this
    /// control serialized.
    /// </summary>
    private static readonly string EntityCollectionClipboardFormat;

    /// <summary>
    /// Registered with a change callback that builds a new ConcurrentPatternManager around the new
    /// source.
    /// </summary>
    public static readonly DependencyProperty EditingSourceProperty;
    /// <summary>
    /// The brush properties from here down are registered in the static constructor with fixed
    /// defaults. This class only declares and wraps them; the template and styles consume them.
    /// </summary>
    public static readonly DependencyProperty StartHandleFillBrushProperty;
    public static readonly DependencyProperty StartHandleStrokeBrushProperty;
    public static readonly DependencyProperty PointHandleFillBrushProperty;
    public static readonly DependencyProperty PointHandleStrokeBrushProperty;
    public static readonly DependencyProperty EndHandleFillBrushProperty;
    public static readonly DependencyProperty EndHandleStrokeBrushProperty;
    public static readonly DependencyProperty DisplayLineStrokeBrushProperty;
    public static readonly DependencyProperty GuideLineStrokeBrushProperty;
    public static readonly DependencyProperty OriginLineStrokeBrushProperty;
    public static readonly DependencyProperty MeasureLineStrokeBrushProperty;
    public static readonly DependencyProperty BreakHandleFillBrushProperty;
    public static readonly DependencyProperty BreakHandleStrokeBrushProperty;

    /// <summary>
    /// Transform of the origin canvas. SetOrigin writes its offset, and CanvasManager receives it
    /// at construction and updates it during zoom and pan.
    /// </summary>
    private readonly MatrixTransform _originTm = new MatrixTransform();
    /// <summary>
    /// Shared by the image, relic, canvas underlay, canvas, canvas overlay and handles parts. A
    /// single change through CanvasManager therefore moves all of them together, and entity
    /// geometry can stay in pattern coordinates.
    /// </summary>
    private readonly MatrixTransform _canvasTm = new MatrixTransform();

    /// <summary>
    /// View-level input profiles, filled by InitializeInput. Every input event is matched against
    /// these profiles before the active tool's own ProfileManager sees it.
    /// </summary>
    private readonly ProfileManager _profileManager = new ProfileManager();
    /// <summary>
    /// Every live entity visual, including relics and non-interactable ones. Hit testing,
    /// selection, culling and ZoomAll all iterate this collection.
    /// </summary>
    private readonly EntityVisualCollection _visuals = new EntityVisualCollection();
    /// <summary>
    /// Visuals created by AddPreview. They are kept out of _visuals so that they are never hit
    /// tested or selected, but UpdateVisuals still rescales them.
    /// </summary>
    private readonly EntityVisualCollection _previewVisuals = new EntityVisualCollection();
    /// <summary>
    /// Detached, non-interactable visuals for perimeter and seam path pieces. RebuildPaths removes
    /// and recreates all of them each time it runs.
    /// </summary>
    private readonly EntityVisualCollection _pathVisuals = new EntityVisualCollection();
    /// <summary>
    /// Relic visuals drawn on the relic canvas. Each one is also added to _visuals, so ClearRelics
    /// must remove it from both collections.
    /// </summary>
    private readonly EntityVisualCollection _relicVisuals = new EntityVisualCollection();
    /// <summary>
    /// Break markers currently shown at the open ends of a derived perimeter. ClearPerimeterBreaks
    /// uses this list to detach and remove them.
    /// </summary>
    private readonly List<PerimeterBreak> _perimeterBreaks = new List<PerimeterBreak>();
    /// <summary>
    /// Cursors keyed by resource path. GetCursor fills it, and a failed load is not stored, so the
    /// next request tries the load again.
    /// </summary>
    private readonly Dictionary<string, Cursor> _cursorCache = new Dictionary<string, Cursor>();
    /// <summary>
    /// Fallback bounds for ZoomAll and ZoomSelected when there is nothing to fit: a 24 by 24 square
    /// centred on the pattern origin.
    /// </summary>
    private readonly RectangularBounds _emptyViewBounds = new RectangularBounds(new Point2d(-12.0, -12.0), new Point2d(12.0, 12.0));

    /// <summary>
    /// Set at the end of OnApplyTemplate. BuildView and ClearView do nothing until it is set,
    /// because the part canvases they touch are null before then.
    /// </summary>
    private bool _isTemplateApplied;
    /// <summary>
    /// The part that receives all keyboard, mouse and drag events. Its size defines the viewport
    /// for culling and zoom.
    /// </summary>
    private Canvas _partView;
    private Canvas _partImageCanvas;
    private Canvas _partUnderlay;
    private Canvas _partOrigin;
    private Canvas _partRelic;
    private Canvas _partCanvasUnderlay;
    private Canvas _partCanvas;
    private Canvas _partCanvasOverlay;
    private Canvas _partHandles;
    private Canvas _partOverlay;

    /// <summary>
    /// View-space position of the last mouse down. DeltaZoom zooms around it, and
    /// HitTestVisual(IList) tests against it.
    /// </summary>
    private WPFPoint _clickedPoint;
    /// <summary>
    /// View-space position of the last mouse up, exposed through ReleasedPoint for tools.
    /// </summary>
    private WPFPoint _releasedPoint;
    /// <summary>
    /// Current mouse position in view space. The move and wheel handlers set it before dispatching,
    /// so actions read the new position.
    /// </summary>
    private WPFPoint _trackedPosition;
    /// <summary>
    /// Previous mouse position. It is updated only after a move or wheel dispatch, so Pan,
    /// DeltaZoom and GetDragDelta can compute movement since the last event.
    /// </summary>
    private WPFPoint _lastTrackedPosition;
    /// <summary>
    /// Created lazily by the SnappingTolerances property.
    /// </summary>
    private SnappingTolerances _snappingTolerances;

    /// <summary>
    /// Guide collection. Its CollectionChanged events are mirrored into shapes on the underlay
    /// canvas.
    /// </summary>
    private readonly GuideVisualCollection _guides;

    /// <summary>
    /// Undo/redo manager bound to this view. Cut and paste wrap their pattern changes in
    /// Record/Stop on it.
    /// </summary>
    private readonly Manager _undoRedo;

    /// <summary>
    /// Visual currently highlighted while a part template is dragged over the view. The drop
    /// applies the template to this visual, and a null value means the drop does nothing.
    /// </summary>
    private EntityVisual _lastVisualFromDraggingPart;

    /// <summary>
    /// Only the readonly collaborators that need this instance are built here. CanvasManager and
    /// VisualFactory are created later in OnInitialized.
    /// </summary>
    public EditorView() {
      _undoRedo = new Manager(this);
      _guides = new GuideVisualCollection(this);
    }

    /// <summary>
    /// Guide shapes depend on both zoom and canvas transform, so either change triggers a full
    /// guide rebuild. All other CanvasManager property changes are ignored.
    /// </summary>
    private void CanvasManager_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      if (e.PropertyName == nameof(CanvasManager.ZoomFactor) || e.PropertyName == nameof(CanvasManager.CanvasTransform))
        _guides.Rebuild();
    }

    /// <summary>
    /// The underlay is given no canvas transform in OnApplyTemplate, so guide shapes do not follow
    /// pan and zoom by themselves; CanvasManager_PropertyChanged rebuilds them instead.
    /// </summary>
    private void AddGuideVisuals(IEnumerable<GuideVisual> visuals) {
      foreach (var shape in visuals.SelectMany(v => v.Shapes))
        _partUnderlay.Children.Add(shape);
    }

    private void RemoveGuideVisuals(IEnumerable<GuideVisual> visuals) {
      foreach (var shape in visuals.SelectMany(v => v.Shapes))
        _partUnderlay.Children.Remove(shape);
    }

    /// <summary>
    /// Adds and removes guide shapes to match the collection change. Replace removes the old shapes
    /// before adding the new ones, Move and Reset change no canvas children, and any other action
    /// throws.
    /// </summary>
    private void GuideVisuals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
      switch (e.Action) {
        case NotifyCollectionChangedAction.Add:
          AddGuideVisuals(e.NewItems.Cast<GuideVisual>());
          break;
        case NotifyCollectionChangedAction.Remove:
          RemoveGuideVisuals(e.OldItems.Cast<GuideVisual>());
          break;
        case NotifyCollectionChangedAction.Replace:
          RemoveGuideVisuals(e.OldItems.Cast<GuideVisual>());
          AddGuideVisuals(e.NewItems.Cast<GuideVisual>());
          break;
        case NotifyCollectionChangedAction.Move:
        case NotifyCollectionChangedAction.Reset:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// CanvasManager wraps the two shared transforms, so its zoom and pan write straight into the
    /// part canvases. It must exist before any handler that calls it runs. This view is passed as
    /// both factory arguments.
    /// </summary>
    protected override void OnInitialized(EventArgs e) {
      base.OnInitialized(e);

      CanvasManager = new CanvasManager(_originTm, _canvasTm);
      CanvasManager.PropertyChanged += CanvasManager_PropertyChanged;
      VisualFactory = new EntityVisualFactory(this, this);

      _guides.CollectionChanged += GuideVisuals_CollectionChanged;
    }

    /// <summary>
    /// Yields only selected interactable visuals, so relics and non-interactable visuals never
    /// reach copy or cut.
    /// </summary>
    public IEnumerable<Entity> GetSelected() {
      return _visuals.SelectedInteractable.Select(v => v.Entity);
    }

    /// <summary>
    /// A selected visual takes the current canvas transform and gets its handles sized for the
    /// current zoom. Deselecting clears the transform, so unselected visuals do no transform
    /// bookkeeping.
    /// </summary>
    private void EntityVisual_IsSelectedChanged(object sender, EventArgs e) {
      EntityVisual visual = (EntityVisual)sender;
      if (visual.IsSelected) {
        visual.SetTransform(CanvasManager.Transform);
        visual.Handles.ForEach(h => CanvasManager.UpdateHandleDisplay(h));
      } else {
        visual.ClearTransform();
      }
    }

    /// <summary>
    /// Subscribe and unsubscribe calls are paired through this method, so a visual removed by
    /// RemoveVisual or ClearView stops reacting to selection changes.
    /// </summary>
    private void RegisterVisualSelection(EntityVisual visual, bool isRegistered) {
      if (isRegistered) {
        visual.IsSelectedChanged += EntityVisual_IsSelectedChanged;
      } else {
        visual.IsSelectedChanged -= EntityVisual_IsSelectedChanged;
      }
    }

    /// <summary>
    /// Does nothing until the template is applied and a pattern exists. It clears everything, then
    /// creates an interactable visual per entity; null results from the factory are skipped. Each
    /// visual's path, dynamic shapes, handle canvas and part image go onto their canvases, and
    /// RebuildPaths runs last. Unlike AddVisual, it neither sets IsSelected nor runs
    /// UpdateVisualDisplay.
    /// </summary>
    public void BuildView() {
      if (!_isTemplateApplied || EditingSource?.EditablePattern == null)
        return;

      ClearView();

      foreach (var visual in EditingSource.EditablePattern.Entities.Select(entity => VisualFactory.Create(entity, true)).Where(v => v != null)) {
        RegisterVisualSelection(visual, true);
        _partCanvas.Children.Add(visual.Path);
        visual.ForEachDynamicShape(s => _partCanvas.Children.Add(s));
        if (visual.CanvasForHandles != null)
          _partHandles.Children.Add(visual.CanvasForHandles);
        if (visual.PartImage != null)
          _partCanvasOverlay.Children.Add(visual.PartImage);
        _visuals.Add(visual);
      }

      RebuildPaths();
    }

    public void Cleanup() { }

    /// <summary>
    /// Adds a non-interactable visual for one piece of a perimeter or seam path. Source points back
    /// to the pattern entity so RemovePath can find it. The stroke is the base thickness times the
    /// scalar; for example a base of 0.5 and a scalar of 2 give 1.0. Only the path is placed, with
    /// no handles or dynamic shapes.
    /// </summary>
    private void AddDetachedVisual(ContinuousEntity source, ContinuousEntity entity, double thickness) {
      var visual = VisualFactory.Create(entity, false);
      visual.Source = source;
      visual.ThicknessScalar = thickness;
      visual.Path.StrokeThickness = CanvasManager.StrokeThickness * thickness;
      _partCanvas.Children.Add(visual.Path);
      _pathVisuals.Add(visual);
    }

    /// <summary>
    /// Each break shape is removed from the canvas underlay and detached from the geometry handle
    /// it was attached to. The list is then emptied so a rebuild starts clean.
    /// </summary>
    private void ClearPerimeterBreaks() {
      foreach (var perimeterBreak in _perimeterBreaks) {
        _partCanvasUnderlay.Children.Remove(perimeterBreak.BreakHandle.Shape);
        perimeterBreak.VisualHandle.ClearAttachedHandles();
      }

      _perimeterBreaks.Clear();
    }

    /// <summary>
    /// Builds a fixed break marker that is stretched uniformly into its box. A negative margin of
    /// half the size centres the box on the point the render transform moves it to. Hit testing is
    /// off so clicks pass through to the entity, and aliased edges keep it sharp. The size argument
    /// only affects the margin.
    /// </summary>
    private static Shape MakeBreakShape(UPoint position, double size) {
      var shape = new Polyline {
        Width = 15.0,
        Height = 15.0,
        Stretch = Stretch.Uniform,
        Fill = new SolidColorBrush(Color.FromArgb(255, 220, 127, 140)),
        Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0)),
        StrokeThickness = 2.0,
        StrokeStartLineCap = PenLineCap.Round,
        StrokeEndLineCap = PenLineCap.Round,
        StrokeLineJoin = PenLineJoin.Round,
        Points = PointCollection.Parse("10,1 5,1 5,1 1,5 1,5 1,10 1,10 5,14 5,14 10,14 10,14 14,10 14,10 14,5 14,5 10,1"),
        Margin = new Thickness(-0.5 * size, -0.5 * size, 0.0, 0.0),
        RenderTransform = CanvasManager.MakeMatrixTransform(position),
        IsHitTestVisible = false,
        SnapsToDevicePixels = true
      };
      RenderOptions.SetEdgeMode(shape, EdgeMode.Aliased);
      return shape;
    }

    /// <summary>
    /// Draws a marker at one open end of the perimeter. It takes the first or last perimeter
    /// entity, finds that entity's visual, and matches the break point to the entity's start or end
    /// within 0.011 to pick the Start or End geometry handle. If the perimeter is closed, or the
    /// entity, visual or handle is missing, nothing is drawn.
    /// </summary>
    private void BuildPerimeterBreak(EntityGroupResult result, bool isStart) {
      if (result.PerimeterIsClosed)
        return;

      // Bindings tie stroke thickness, size and margin to the zoom, so the marker keeps a steady
      // on-screen size however far the view is zoomed.
      var thicknessBinding = CanvasManager.MakeScaledZoomThicknessBinding(2.0);
      var sizeBinding = CanvasManager.MakeScaledZoomThicknessBinding(15.0);
      var marginBinding = CanvasManager.MakeScaledZoomMarginBinding(new WPFPoint(15.0, 15.0));

      ContinuousEntity entity = isStart ? result.Perimeter.FirstOrDefault() : result.Perimeter.LastOrDefault();
      EntityVisual visual = _visuals.FirstOrDefault(v => v.Entity == entity);
      if (entity == null || visual == null)
        return;

      GeometryHandle handle = null;
      UPoint point = isStart ? result.PerimeterBreakStart : result.PerimeterBreakEnd;
      // The start is tested first. If a break point lies within tolerance of both ends, as on a
      // very short entity, the Start handle is chosen.
      if (entity.Start.IsWithinCircle(point, 0.011))
        handle = visual.Handles.FirstOrDefault(h => h.PointType == GeometryPointType.Start);
      else if (entity.End.IsWithinCircle(point, 0.011))
        handle = visual.Handles.FirstOrDefault(h => h.PointType == GeometryPointType.End);

      if (handle == null)
        return;

      Shape breakShape = MakeBreakShape(handle.Point, 15.0);
      breakShape.SetBinding(Shape.StrokeThicknessProperty, thicknessBinding);
      breakShape.SetBinding(WidthProperty, sizeBinding);
      breakShape.SetBinding(HeightProperty, sizeBinding);
      breakShape.SetBinding(MarginProperty, marginBinding);
      // The break handle is attached to the geometry handle, and the visual, handle and break
      // handle are recorded together so ClearPerimeterBreaks can undo both the shape and the
      // attachment.
      var breakHandle = new BreakHandle(visual, handle.Point, breakShape, new Size(15.0, 15.0));
      handle.AttachHandles(new[] { breakHandle });
      _partCanvasUnderlay.Children.Add(breakShape);
      _perimeterBreaks.Add(new PerimeterBreak(visual, handle, breakHandle));
    }

    /// <summary>
    /// Break markers are shown only for a derived perimeter that is open. Every piece of the
    /// perimeter path is then mapped back to its source entity, and a detached visual is added
    /// according to the pattern's perimeter type and the source's seam.
    /// </summary>
    private void BuildPerimeterVisuals(EntityGroupResult result) {
      ClearPerimeterBreaks();

      if (PatternManager.EditingSource.EditablePattern.PerimeterType == PerimeterType.Derived && !result.PerimeterIsClosed) {
        BuildPerimeterBreak(result, true);
        BuildPerimeterBreak(result, false);
      }

      // GetPathEntities can split or replace entities. SourceToPathMap links each source entity to
      // the path pieces produced from it.
      var path = result.Perimeter.GetPathEntities(new PerimeterPathOptions());
      foreach (var entity in path.Path) {
        // When no source lists this piece, the default pair has a null key, so the piece stands as
        // its own source.
        var source = path.SourceToPathMap.FirstOrDefault(p => p.Value.Contains(entity)).Key ?? entity;

        var editablePattern = EditingSource.EditablePattern;

        // A box perimeter with exactly one entity only shows a path when that entity is continuous
        // and seamed, drawn at normal thickness.
        if (editablePattern.Entities.Count == 1 && editablePattern.PerimeterType == PerimeterType.Box) {
          if (editablePattern.Entities[0] is ContinuousEntity continuous && continuous.HasSeam) {
            AddDetachedVisual(source, entity, 1.0);
          }
        } else if (editablePattern.PerimeterType == PerimeterType.Derived) {
          if (ReferenceEquals(source, entity) && path.SourceToPathMap.Count == 1 && path.Path.Count == 1) {
            source = path.SourceToPathMap.Keys.First();
          }

          AddDetachedVisual(source, entity, 2);
        } else if (source.HasSeam) {
          AddDetachedVisual(source, entity, 1.0);
        }
      }
    }

    /// <summary>
    /// For each non-perimeter path, only pieces whose source entity is seamed get a visual, at
    /// normal thickness. Pieces with no source are skipped, unlike in BuildPerimeterVisuals, which
    /// falls back to the piece itself.
    /// </summary>
    private void BuildPathVisuals(EntityGroupResult result) {
      foreach (var path in result.PathsResult) {
        var pathEntities = path.GetPathEntities(new PerimeterPathOptions());
        foreach (var entity in pathEntities.Path) {
          var source = pathEntities.SourceToPathMap.FirstOrDefault(p => p.Value.Contains(entity));
          if (source.Key != null && source.Key.HasSeam)
            AddDetachedVisual(source.Key, entity, 1.0);
        }
      }
    }

    /// <summary>
    /// Only runs once the control is loaded. Box perimeters and open perimeters just rebuild paths.
    /// A closed perimeter is regrouped under DirectionConstraint.Clockwise with the pattern's
    /// perimeter options. When the result differs from the current order, the changed entities'
    /// visuals and the pattern are replaced, then paths are rebuilt and SelectedChanged is raised.
    /// </summary>
    public void MakePerimeterCounterClockwise() {
      if (!IsLoaded)
        return;

      var pattern = EditingSource.EditablePattern;

      if (pattern.PerimeterType == PerimeterType.Box) {
        RebuildPaths();
        return;
      }

      var perimeterBoundsResult = pattern.GetGroupedEntities(DirectionConstraint.None, CycleGroups.All);
      if (!perimeterBoundsResult.PerimeterIsClosed) {
        RebuildPaths();
        return;
      }

      var oldPerimeter = new EntityCollection(perimeterBoundsResult.Perimeter);
      var newPerimeter = oldPerimeter.GetGroupedEntities(pattern.PerimeterOptions, DirectionConstraint.Clockwise, CycleGroups.Perimeter).Perimeter;

      // rotate to align the the first element
      var alignIndex = newPerimeter.IndexOf(newPerimeter.FirstOrDefault(entity => entity.PersistentId == oldPerimeter[0].PersistentId));
      // Rotation example: if the old first entity sits at index 2 of five new entities, the order
      // becomes 2,3,4,0,1. A missing match gives IndexOf(null) = -1, and the order is left as is.
      if (alignIndex > 0) {
        newPerimeter = newPerimeter.Skip(alignIndex).Concat(newPerimeter.Take(alignIndex)).ToList().AsReadOnly();
      }

      // Same count with every entity reference-equal means nothing changed, so only the paths are
      // rebuilt and the pattern is left alone.
      if (newPerimeter.Count == oldPerimeter.Count) {
        var areEqual = newPerimeter.Zip(oldPerimeter, (e1, e2) => ReferenceEquals(e1, e2)).All(r => r);
        if (areEqual) {
          RebuildPaths();
          return;
        }
      }

      // Entities in the old perimeter that are absent from the new one were replaced during
      // regrouping. Each one's visual is swapped for the new entity at the same index, keeping its
      // selection state.
      foreach (var reversedEntity in oldPerimeter.Except(newPerimeter)) {
        var visual = _visuals.FirstOrDefault(v => v.Entity.PersistentId == reversedEntity.PersistentId);
        if (visual == null)
          continue;

        try {
          ReplaceVisual(visual, newPerimeter[oldPerimeter.IndexOf(reversedEntity)], visual.IsSelected);
        }
        catch (IndexOutOfRangeException) { }
      }

      // The old perimeter entities are removed and the regrouped ones appended, so after this call
      // the perimeter entities sit at the end of the entity list. A new pattern instance is
      // assigned through With.
      var entities = pattern.Entities;
      entities.RemoveRange(oldPerimeter);
      entities = entities.Concat(newPerimeter).ToEntityCollection();
      EditingSource.EditablePattern = pattern.With(entities: entities);

      RebuildPaths();
      OnSelectedChanged();
    }

    /// <summary>
    /// Removes all detached path visuals first. A box perimeter with no seamed interactable visual
    /// needs no grouping, so the cache is cleared and the break markers removed. Otherwise all
    /// cycle groups are computed, cached in EntityGroupResultCache, and turned into perimeter and
    /// path visuals.
    /// </summary>
    public void RebuildPaths() {
      foreach (var visual in _pathVisuals)
        _partCanvas.Children.Remove(visual.Path);
      _pathVisuals.Clear();

      var pattern = EditingSource.EditablePattern;
      if (pattern.PerimeterType == PerimeterType.Box && _visuals.Interactable.FirstOrDefault(v => v.Entity.HasSeam()) == null) {
        EntityGroupResultCache = null;
        ClearPerimeterBreaks();
        return;
      }

      EntityGroupResultCache = pattern.GetGroupedEntities(DirectionConstraint.None, CycleGroups.All);
      BuildPerimeterVisuals(EntityGroupResultCache);
      BuildPathVisuals(EntityGroupResultCache);
    }

    /// <summary>
    /// Removes the canvas paths of detached visuals whose Source is this entity. The visuals stay
    /// in _pathVisuals until the next RebuildPaths clears that list.
    /// </summary>
    public void RemovePath(EntityVisual visual) {
      if (!(visual.Entity is ContinuousEntity source))
        return;

      foreach (var pathVisual in _pathVisuals.Where(v => v.Source == source)) {
        _partCanvas.Children.Remove(pathVisual.Path);
      }
    }

    /// <summary>
    /// Returns null when there is no editing source or the layer has no entry in its tool map;
    /// otherwise the mapped process tool.
    /// </summary>
    public Quaneren.Core.Plotting.Tool GetProcessTool(Layer layer) {
      if (EditingSource == null)
        return null;

      if (!EditingSource.ToolMap.ContainsKey(layer))
        return null;

      return EditingSource.ToolMap[layer];
    }

    /// <summary>
    /// Empties the relic, main, canvas overlay and handle canvases, unsubscribes each visual from
    /// selection changes, and clears the visual and path lists. The underlay, canvas underlay,
    /// origin and overlay canvases are left untouched.
    /// </summary>
    private void ClearView() {
      if (!_isTemplateApplied)
        return;

      _partRelic.Children.Clear();
      _partCanvas.Children.Clear();
      _partCanvasOverlay.Children.Clear();
      _partHandles.Children.Clear();

      foreach (var visual in _visuals)
        RegisterVisualSelection(visual, false);

      _visuals.Clear();
      _pathVisuals.Clear();
    }

    /// <summary>
    /// Profile identifiers. InitializeInput maps each one to an action, and DefaultProfiles binds
    /// each one to an input, so the two must use the same strings.
    /// </summary>
    public static readonly string FactorZoomInId = "FactorZoomIn";
    public static readonly string FactorZoomOutId = "FactorZoomOut";
    public static readonly string DeltaZoomId = "DeltaZoom";
    public static readonly string ZoomAllId = "ZoomAll";
    public static readonly string EnablePanningId = "EnablePanning";
    public static readonly string DisablePanningId = "DisablePanning";
    public static readonly string PanId = "Pan";
    public static readonly string UndoId = "Undo";
    public static readonly string RedoId = "Redo";
    public static readonly string CopyId = "Copy";
    public static readonly string CutId = "Cut";
    public static readonly string PasteId = "Paste";
    public static readonly string FocusToolId = "FocusTool";
    public static readonly string SearchElementsId = "SearchElements";

    /// <summary>
    /// Identifiers for the selector and measure tools.
    /// </summary>
    public static readonly string ActivateSelectorId = "ActivateSelector";
    public static readonly string ActivateAltSelectorId = "ActivateAltSelector";
    public static readonly string MeasureId = "Measure";

    /// <summary>
    /// Identifiers for the duplication actions, each activating its own tool.
    /// </summary>
    public static readonly string DuplicateDeltaId = "DuplicateDelta";
    public static readonly string DuplicateArrayId = "DuplicateArray";
    public static readonly string DuplicatePolarArrayId = "DuplicatePolarArray";
    public static readonly string DuplicateOffsetTrimId = "DuplicateOffsetTrim";

    /// <summary>
    /// Identifiers for the replace actions. Some toggle a tool group and the fillet ones activate a
    /// single tool.
    /// </summary>
    public static readonly string ReplaceSplineId = "ReplaceSpline";
    public static readonly string ReplaceArcFitId = "ReplaceArcFit";
    public static readonly string ReplaceArcOffsetId = "ReplaceArcOffset";
    public static readonly string ReplaceBezierId = "ReplaceBezier";
    public static readonly string ReplaceBezierFitId = "ReplaceBezierFit";
    public static readonly string ReplaceArcFilletId = "ReplaceArcFillet";
    public static readonly string ReplaceBezierFilletId = "ReplaceBezierFillet";

    /// <summary>
    /// Identifiers for guide tools, plus GuideErase, which clears every guide.
    /// </summary>
    public static readonly string GuideNormalId = "GuideNormal";
    public static readonly string GuideAngleId = "GuideAngle";
    public static readonly string GuideTangentId = "GuideTangent";
    public static readonly string GuideDistanceId = "GuideDistance";
    public static readonly string GuideEraseId = "GuideErase";

    /// <summary>
    /// Identifiers for creation tools, one per entity kind.
    /// </summary>
    public static readonly string CreatePointsId = "CreatePoints";
    public static readonly string CreateLineId = "CreateLine";
    public static readonly string CreatePolylineId = "CreatePolyline";
    public static readonly string CreateBezierId = "CreateBezier";
    public static readonly string CreateSplineId = "CreateSpline";
    public static readonly string CreateArcId = "CreateArc";
    public static readonly string CreateCircleId = "CreateCircle";
    public static readonly string CreateEllipseId = "CreateEllipse";
    public static readonly string CreateRectangleId = "CreateRectangle";
    public static readonly string CreatePolygonId = "CreatePolygon";
    public static readonly string CreateTextId = "CreateText";
    public static readonly string CreateBarcodeId = "CreateBarcode";
    public static readonly string CreateSingleNotchId = "CreateSingleNotch";
    public static readonly string CreateMidpointNotchId = "CreateMidpointNotch";
    public static readonly string CreateEvenlySpacedNotchId = "CreateEvenlySpacedNotch";
    public static readonly string CreateAnchorId = "CreateAnchor";

    /// <summary>
    /// Identifiers for the Extend group and the circle-to-points group.
    /// </summary>
    public static readonly string ExtendId = "Extend";
    public static readonly string CircleToPointsId = "CircleToPoints";

    /// <summary>
    /// Identifiers for pattern-wide actions: optimize, zoom to the background image, and clear
    /// relics.
    /// </summary>
    public static readonly string OptimizeId = "Optimize";
    public static readonly string ZoomBackgroundImageId = "ZoomBackgroundImage";
    public static readonly string ClearOriginalsId = "ClearOriginals";

    /// <summary>
    /// Identifiers for activating process tools by process type; Cut2 also passes a tool name.
    /// </summary>
    public static readonly string MarkToolId = "MarkTool";
    public static readonly string PrintToolId = "PrintTool";
    public static readonly string CutToolId = "CutTool";
    public static readonly string Cut2ToolId = "Cut2Tool";
    public static readonly string DrillToolId = "DrillTool";
    public static readonly string CreaseToolId = "CreaseTool";
    public static readonly string ReferenceToolId = "ReferenceTool";

    /// <summary>
    /// Created on first use by the ImageProperties property.
    /// </summary>
    private ImageProperties _imageProperties;

    /// <summary>
    /// Builds the identifier-to-action table, clears the profile manager, and registers profiles
    /// against it. A branch whose ID equals IToolHost's full type name supplies the profiles;
    /// otherwise DefaultProfiles is used. Every profile ID must be a table key, or the dictionary
    /// indexer throws KeyNotFoundException. Calling this again replaces all earlier registrations.
    /// </summary>
    public void InitializeInput(Branch branch) {
      var keyActionMap = new Dictionary<string, Action<ProfileData>> {
        {
          FactorZoomInId, FactorZoomIn
        }, {
          FactorZoomOutId, FactorZoomOut
        }, {
          DeltaZoomId, DeltaZoom
        }, {
          ZoomAllId, ZoomAll
        }, {
          ZoomBackgroundImageId, _ => ImageProperties.Zoom()
        }, {
          EnablePanningId, EnablePanning
        }, {
          DisablePanningId, DisablePanning
        }, {
          PanId, Pan
        }, {
          UndoId, Undo
        }, {
          RedoId, Redo
        }, {
          CopyId, CopyAction
        }, {
          CutId, CutAction
        }, {
          PasteId, PasteAction
        }, {
          FocusToolId, FocusTool
        }, {
          SearchElementsId, SearchElements
        }, {
          ActivateSelectorId, _ => ActivateTool(typeof(Selector))
        }, {
          ActivateAltSelectorId, _ => ActivateTool(typeof(ScaleSelector))
        }, {
          MeasureId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Measure.Tool))
        }, {
          CreatePointsId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Points.Tool))
        }, {
          CreateLineId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Lines.Line.Tool))
        }, {
          CreatePolylineId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Lines.Polyline.Tool))
        }, {
          CreateSplineId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Curves.Spline.Tool))
        }, {
          CreateBezierId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Curves.Bezier.Tool))
        }, {
          CreateArcId, _ => {
              ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Arc.Tool));
            }
        }, {
          CreateCircleId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Circle.Tool))
        }, {
          CreateEllipseId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Ellipse.Tool))
        }, {
          CreateRectangleId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle.Tool))
        }, {
          CreatePolygonId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon.Tool))
        }, {
          CreateTextId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Text.Tool))
        }, {
          CreateBarcodeId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Barcode.Tool))
        }, {
          CreateSingleNotchId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.Single.Tool))
        }, {
          CreateMidpointNotchId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.Midpoint.Tool))
        }, {
          CreateEvenlySpacedNotchId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.EvenlySpaced.Tool))
        }, {
          CreateAnchorId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Anchors.Tool))
        }, {
          ExtendId, _ => ToggleToolGroup(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Extend))
        }, {
          CircleToPointsId, _ => ToggleToolGroup(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Actions.CircleToPoint.Tool))
        }, {
          DuplicateDeltaId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Delta.Tool))
        }, {
          DuplicateArrayId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Array.Tool))
        }, {
          DuplicatePolarArrayId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.PolarArray.Tool))
        }, {
          DuplicateOffsetTrimId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Tool))
        }, {
          ReplaceSplineId, _ => ToggleToolGroup(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Spline.Tool))
        }, {
          ReplaceArcFitId, _ => ToggleToolGroup(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Fit))
        }, {
          ReplaceArcOffsetId, _ => ToggleToolGroup(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Offset.Tool))
        }, {
          ReplaceBezierId, _ => ToggleToolGroup(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Convert))
        }, {
          ReplaceBezierFitId, _ => ToggleToolGroup(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fit.Tool))
        }, {
          ReplaceArcFilletId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Fillet.Tool))
        }, {
          ReplaceBezierFilletId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fillet.Tool))
        }, {
          GuideNormalId, _ => ActivateTool(typeof(NormalGuide))
        }, {
          GuideAngleId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Guides.AngleGuide.Tool))
        }, {
          GuideTangentId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Guides.TangentGuide.Tool))
        }, {
          GuideDistanceId, _ => ActivateTool(typeof(Quaneren.Presentation.Core.PatternEditing.Tools.Guides.DistanceGuide.Tool))
        }, {
          GuideEraseId, _ => Guides.Clear()
        }, {
          OptimizeId, _ => EditingSource.Optimize()
        }, {
          ClearOriginalsId, _ => ClearRelics()
        }, {
          MarkToolId, _ => ActivateProcessTool(ProcessType.Mark)
        }, {
          PrintToolId, _ => ActivateProcessTool(ProcessType.Print)
        }, {
          CutToolId, _ => ActivateProcessTool(ProcessType.Cut)
        }, {
          Cut2ToolId, _ => ActivateProcessTool(ProcessType.Cut, "Cut2")
        }, {
          DrillToolId, _ => ActivateProcessTool(ProcessType.Drill)
        }, {
          CreaseToolId, _ => ActivateProcessTool(ProcessType.Crease)
        }, {
          ReferenceToolId, _ => ActivateProcessTool(ProcessType.Reference)
        }
      };

      // Clearing first means re-initializing does not stack a second set of handlers onto the same
      // identifiers.
      _profileManager.Clear();
      // Any other branch, or a null one, falls back to the built-in defaults.
      if (branch != null && branch.ID == typeof(IToolHost).FullName) {
        foreach (var profile in branch.Profiles) {
          _profileManager.AddProfile(profile, keyActionMap[profile.ID]);
        }
      } else {
        foreach (var profile in DefaultProfiles) {
          _profileManager.AddProfile(profile, keyActionMap[profile.ID]);
        }
      }
    }

    /// <summary>
    /// Each visual raises IsSelectedChanged as it is cleared, which drops its transform.
    /// SelectedChanged is raised once at the end, even if nothing was selected.
    /// </summary>
    private void Deselect(IEnumerable<EntityVisual> visuals) {
      foreach (EntityVisual visual in visuals) {
        visual.IsSelected = false;
      }

      OnSelectedChanged();
    }

    /// <summary>
    /// Same as the overload above, but runs the optional callback on each visual right after
    /// clearing its selection.
    /// </summary>
    private void Deselect(IEnumerable<EntityVisual> visuals, Action<EntityVisual> predicate) {
      foreach (EntityVisual visual in visuals) {
        visual.IsSelected = false;
        predicate?.Invoke(visual);
      }

      OnSelectedChanged();
    }

    /// <summary>
    /// A visual that is not cullable is never culled. The entity bounds are mapped to view space,
    /// with the (Min.X, Max.Y) corner taken as the top-left. The visual is culled when that
    /// rectangle misses the 0,0 to ActualWidth,ActualHeight viewport.
    /// </summary>
    private bool IsCullingVisual(EntityVisual visual) {
      if (!visual.IsCullable)
        return false;

      var bounds = visual.Entity.GetBounds();
      var position = CanvasManager.GetViewPosition(new UPoint(bounds.Min.X, bounds.Max.Y));
      var size = CanvasManager.GetViewSize(bounds);
      var entityBounds = new Rect(position, size);
      var viewBounds = new Rect(0.0, 0.0, _partView.ActualWidth, _partView.ActualHeight);

      return !viewBounds.IntersectsWith(entityBounds);
    }

    /// <summary>
    /// Stroke width is the base thickness times the visual's scalar, for example 0.25 × 2 = 0.5.
    /// The part image is scaled by the stroke thickness and then translated in canvas units.
    /// Handles are resized only for selected visuals, because only those show handles.
    /// </summary>
    private void UpdateVisualDisplay(EntityVisual visual) {
      visual.Path.StrokeThickness = CanvasManager.StrokeThickness * visual.ThicknessScalar;
      visual.ForEachDynamicShape(s => s.StrokeThickness = CanvasManager.StrokeThickness * visual.ThicknessScalar);

      if (visual.PartImage?.Source != null) {
        var mtx = new MatrixTransform();
        var m = mtx.Matrix;
        m.Scale(CanvasManager.StrokeThickness, CanvasManager.StrokeThickness);
        if (visual.Entity is ContinuousEntity entity) {
          // Worked example: with stroke thickness 0.1, a 40×20 image, start (10,0) and start
          // vector (1,0), the offset is 2 and pos is (8,0). The image then goes to x = 8 − 2 = 6
          // and y = 0 − 1 = −1, centring it on pos.
          var offset = PartImageOffset * CanvasManager.StrokeThickness;
          var pos = entity.Start - entity.StartVector * offset;
          var x = pos.X - visual.PartImage.Source.Width / 2 * CanvasManager.StrokeThickness;
          var y = pos.Y - visual.PartImage.Source.Height / 2 * CanvasManager.StrokeThickness;
          m.Translate(x, y);
        } else {
          // For non-continuous entities, the image's top-left corner, not its centre, is placed at
          // the bounds centre.
          m.Translate(visual.Entity.GetBounds().Center.X, visual.Entity.GetBounds().Center.Y);
        }

        mtx.Matrix = m;
        visual.PartImage.RenderTransform = mtx;
      }

      if (!visual.IsSelected)
        return;

      visual.Handles.ForEach(h => CanvasManager.UpdateHandleDisplay(h));
    }

    /// <summary>
    /// Refreshes stroke widths for live, preview and path visuals. When culling is on, an
    /// off-screen visual is skipped; it is hidden only for derived perimeters and otherwise left as
    /// drawn. A collapsed visual back in view is shown again under the same perimeter type. Path
    /// visuals get only their stroke updated.
    /// </summary>
    public void UpdateVisuals(bool enableCulling = true) {
      foreach (var visual in _visuals) {
        if (enableCulling && IsCullingVisual(visual)) {
          if (EditingSource.EditablePattern.PerimeterType == PerimeterType.Derived)
            visual.Hide();
          continue;
        }

        if (EditingSource.EditablePattern.PerimeterType == PerimeterType.Derived && visual.Path.Visibility == Visibility.Collapsed)
          visual.Show();

        UpdateVisualDisplay(visual);
      }

      foreach (var visual in _previewVisuals) {
        if (enableCulling && IsCullingVisual(visual)) {
          if (EditingSource.EditablePattern.PerimeterType == PerimeterType.Derived)
            visual.Hide();
          continue;
        }

        if (EditingSource.EditablePattern.PerimeterType == PerimeterType.Derived && visual.Path.Visibility == Visibility.Collapsed)
          visual.Show();

        UpdateVisualDisplay(visual);
      }

      foreach (var visual in _pathVisuals) {
        if (enableCulling && IsCullingVisual(visual)) {
          if (EditingSource.EditablePattern.PerimeterType == PerimeterType.Derived)
            visual.Hide();
          continue;
        }

        if (EditingSource.EditablePattern.PerimeterType == PerimeterType.Derived && visual.Path.Visibility ==
            Visibility.Collapsed) {
          visual.Show();
        }

        visual.Path.StrokeThickness = CanvasManager.StrokeThickness * visual.ThicknessScalar;
      }
    }

    /// <summary>
    /// Zooms by the fixed factor around the mouse position set by the wheel handler, then refreshes
    /// visuals for the new scale.
    /// </summary>
    private void FactorZoomIn(ProfileData data) {
      CanvasManager.Zoom(_trackedPosition, CanvasManager.ZoomInFactor);
      UpdateVisuals();
    }

    private void FactorZoomOut(ProfileData data) {
      CanvasManager.Zoom(_trackedPosition, CanvasManager.ZoomOutFactor);
      UpdateVisuals();
    }

    /// <summary>
    /// Movement since the last event, divided by 100, drives a zoom around the clicked point;
    /// moving from (200,100) to (150,100) gives (0.5,0). Steps shorter than 0.001 are ignored.
    /// </summary>
    private void DeltaZoom(ProfileData data) {
      var delta = new WPFVector((_lastTrackedPosition.X - _trackedPosition.X) / 100,
        (_lastTrackedPosition.Y - _trackedPosition.Y) / 100);
      if (delta.Length < 1e-3)
        return;

      CanvasManager.Zoom(_clickedPoint, delta);
      UpdateVisuals();
    }

    /// <summary>
    /// Sets the hand cursor and locks both managers to the Pan and DisablePanning identifiers. It
    /// captures the mouse so dragging outside the view still pans, and refreshes without culling.
    /// IsPanning is set last, which makes CanUseTool false so tool profiles stop receiving input.
    /// </summary>
    private void EnablePanning(ProfileData data) {
      SetViewCursor(Cursors.Hand);
      LockProfiles(new[] { PanId, DisablePanningId });

      CaptureMouseOnView();
      UpdateVisuals(false);

      IsPanning = true;
    }

    /// <summary>
    /// Does nothing unless panning is active. Passing an empty resource resets the cursor to null,
    /// then the capture and the profile locks are released.
    /// </summary>
    private void DisablePanning(ProfileData data) {
      if (!IsPanning)
        return;

      IsPanning = false;
      SetViewCursor("");
      ReleaseMouseOnView();

      ClearLockedProfiles();
    }

    /// <summary>
    /// The pan vector is the current position minus the last one, in view pixels; for example
    /// (300,200) after (290,205) pans by (10,−5). Steps shorter than 0.001 are ignored.
    /// </summary>
    private void Pan(ProfileData data) {
      if (!IsPanning)
        return;

      var delta = new WPFVector(-(_lastTrackedPosition.X - _trackedPosition.X),
        -(_lastTrackedPosition.Y - _trackedPosition.Y));
      if (delta.Length < 1e-3)
        return;

      CanvasManager.Pan(delta);
    }

    /// <summary>
    /// Copies get fresh persistent IDs before being serialized to XML and placed on the clipboard
    /// under the entity-collection format. With nothing selected, the clipboard is left untouched.
    /// </summary>
    private void CopyAction(ProfileData data) {
      var copies = new EntityCollection(GetSelected().Select(e => e.With(persistentId: Guid.NewGuid())));
      if (!copies.Any())
        return;

      using (var stream = new StringWriter()) {
        using (var xmlWriter = new XmlTextWriter(stream)) {
          Operations.Write(copies, xmlWriter);
          var data2 = stream.GetStringBuilder().ToString();
          ClipboardEx.SetData(EntityCollectionClipboardFormat, data2);
        }
      }
    }

    /// <summary>
    /// Callback for PatternManager.Remove. It serializes the removed entities as they are, without
    /// new IDs; MakeCopies assigns fresh IDs when they are pasted.
    /// </summary>
    private static void CutCompletion(EntityCollection entities) {
      using (var stream = new StringWriter()) {
        using (var xmlWriter = new XmlTextWriter(stream)) {
          Operations.Write(entities, xmlWriter);
          var data = stream.GetStringBuilder().ToString();
          ClipboardEx.SetData(EntityCollectionClipboardFormat, data);
        }
      }
    }

    /// <summary>
    /// The selected visuals are captured before anything is removed. Recording wraps both the
    /// pattern removal and the visual removal, so the whole cut undoes as one step labelled with
    /// the cut header.
    /// </summary>
    private void CutAction(ProfileData data) {
      var copies = new EntityCollection(GetSelected());
      if (!copies.Any())
        return;

      var visuals = Visuals.Selected.ToArray();
      this.UndoRedo.Record();
      PatternManager.Remove(copies, CutCompletion);
      foreach (var visual in visuals) {
        RemoveVisual(visual);
      }
      this.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.ClipboardCutElementsUndoHeader);
    }

    /// <summary>
    /// Keeps the entity's layer when the list contains an equal layer, returning the list's own
    /// instance. Otherwise it falls back to the reference layer.
    /// </summary>
    private static Layer GetValidatedEntityLayer(Entity entity, IList<Layer> layers, Layer referenceLayer) {
      int index = layers.IndexOf(entity.Layer);

      return index == -1 ? referenceLayer : layers[index];
    }

    /// <summary>
    /// Runs as PatternManager.Add's factory with a CopyEntitiesSource state. Each entity gets a
    /// validated layer and a new persistent ID, and the whole collection is then translated by the
    /// paste delta.
    /// </summary>
    private static EntityCollection MakeCopies(object state) {
      var source = (CopyEntitiesSource)state;

      var layers = source.ToolMap.Keys.ToList();
      var copies = new EntityCollection(source.Entities.Select(e => e.With(GetValidatedEntityLayer(e, layers, source.ReferenceLayer), persistentId: Guid.NewGuid())));

      var matrix = new Quaneren.Core.Geometry.Transform2d();
      matrix.Translate(source.Delta);

      copies.Transform(matrix);

      return copies;
    }

    /// <summary>
    /// Clears the selection and adds every pasted entity as a selected, interactable visual, so the
    /// paste result becomes the new selection.
    /// </summary>
    private void PasteCompletion(object state, EntityCollection entities) {
      DeselectAll();

      foreach (var entity in entities) {
        AddVisual(entity, true, true);
      }
    }

    /// <summary>
    /// Needs an editing source and clipboard text in the entity-collection format. The delta moves
    /// the copies' bounds centre onto the mouse: with the mouse at pattern point (50,20) and the
    /// centre at (10,10), the delta is (40,10). The add is recorded as one undo step.
    /// </summary>
    private void PasteAction(object obj) {
      if (EditingSource == null)
        return;

      if (!ClipboardEx.TryGetData(EntityCollectionClipboardFormat, out string data))
        return;

      EntityCollection copies;
      using (var stream = new StringReader(data)) {
        using (var xmlReader = new XmlTextReader(stream)) {
          copies = Operations.Read<EntityCollection>(xmlReader);
        }
      }

      var position = CanvasManager.GetPosition(GetCurrentMousePosition());
      var bound = new RectangularBounds(copies);
      var delta = new UPoint(position.X - bound.Center.X, position.Y - bound.Center.Y);

      var state = new CopyEntitiesSource(copies, EditingSource.ToolMap, EditingSource.ReferenceLayer, bound, delta);

      this.UndoRedo.Record();
      PatternManager.Add(state, MakeCopies, PasteCompletion);
      this.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.ClipboardPasteElementsUndoHeader);

      // Both calls are queued on the dispatcher, so they run after the current input handling
      // instead of inside this method.
      Dispatcher.BeginInvoke(new Action(OnSelectedChanged));
      Dispatcher.BeginInvoke(new Action(MakePerimeterCounterClockwise));
    }

    private void Undo(ProfileData data) {
      _undoRedo.Undo();
    }

    private void Redo(ProfileData data) {
      _undoRedo.Redo();
    }

    /// <summary>
    /// Tool profiles and key handling run only when a tool is active and the view is not panning.
    /// </summary>
    private bool CanUseTool() {
      return EditingSource?.EditingTool != null && !IsPanning;
    }

    /// <summary>
    /// Bound to Tab by default, which partView_KeyDown otherwise marks handled.
    /// </summary>
    private void FocusTool(ProfileData data) {
      FocusPanelContent();
    }

    private void SearchElements(ProfileData data) {
      ActivatePanelContent(PanelContentType.Search);
    }

    /// <summary>
    /// Tool activation and toggling are delegated to the editing source, which owns the active
    /// tool.
    /// </summary>
    private void ActivateTool(Type toolType) {
      EditingSource.ActivateTool(toolType);
    }

    /// <summary>
    /// The optional name selects a specific tool of that process type, as the Cut2 binding does.
    /// </summary>
    private void ActivateProcessTool(ProcessType type, string name = null) {
      EditingSource.TryActivateProcessTool(type, name);
    }

    private void ToggleToolGroup(Type toolType) {
      EditingSource.ToggleToolGroup(toolType);
    }

    /// <summary>
    /// The identifier string, such as "A + RepeatKeyDown", labels the event for the manager. The
    /// predicate demands the same key, a down state and the same repeat flag, so profiles
    /// registered with repeat false do not fire on auto-repeat.
    /// </summary>
    private static void ExecuteKeyDownProfiles(ProfileManager manager, KeyEventArgs e) {
      string id = e.Key + (e.IsRepeat ? " + RepeatKeyDown" : " + RepeatlessKeyDown");
      manager.Execute<KeyProfile>(e, id, profile => profile.Key == e.Key && profile.State == KeyState.Down && profile.Repeat == e.IsRepeat);
    }

    /// <summary>
    /// View profiles run first, then the active tool's profiles, then the tool's raw key handler.
    /// If nothing handled Tab, it is marked handled here so WPF focus navigation does not move
    /// focus off the view.
    /// </summary>
    private void partView_KeyDown(object sender, KeyEventArgs e) {
      ExecuteKeyDownProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteKeyDownProfiles(EditingSource.EditingTool.ProfileManager, e);
        EditingSource.EditingTool.HandleKeyEvent(e);
      }

      if (!e.Handled)
        e.Handled = e.Key == Key.Tab;
    }

    /// <summary>
    /// Key-up profiles match the key in its Up state with repeat false.
    /// </summary>
    private static void ExecuteKeyUpProfiles(ProfileManager manager, KeyEventArgs e) {
      manager.Execute<KeyProfile>(e, e.Key + " + KeyUp", profile => profile.Key == e.Key && profile.State == KeyState.Up && !profile.Repeat);
    }

    /// <summary>
    /// Handled is overwritten: it ends true for the Alt keys and false for every other key,
    /// whatever the profiles set.
    /// </summary>
    private void partView_KeyUp(object sender, KeyEventArgs e) {
      ExecuteKeyUpProfiles(_profileManager, e);
      if (CanUseTool())
        ExecuteKeyUpProfiles(EditingSource.EditingTool.ProfileManager, e);

      e.Handled = e.Key == Key.LeftAlt || e.Key == Key.RightAlt;
    }

    /// <summary>
    /// A ClickCount of int.MaxValue acts as a wildcard for any click count; any other value must
    /// match exactly, so 2 matches only double clicks.
    /// </summary>
    private static bool IncludeClickCount(MouseProfile profile, int clickCount) {
      return profile.ClickCount == int.MaxValue || profile.ClickCount == clickCount;
    }

    /// <summary>
    /// Matches mouse-down profiles with left pressed and right released. The click count is part of
    /// the identifier, for example "LeftMouseDown+2".
    /// </summary>
    private void ExecuteLeftMouseDownProfiles(ProfileManager manager, MouseButtonEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "LeftMouseDown+" + e.ClickCount,
        profile => profile.MouseEvent == MouseEvent.MouseDown && profile.LeftButton == MouseButtonState.Pressed &&
                   profile.RightButton == MouseButtonState.Released && IncludeClickCount(profile, e.ClickCount));
    }

    /// <summary>
    /// Like every two-stage dispatcher below, this runs the view's profiles and then the tool's,
    /// the latter only when CanUseTool allows.
    /// </summary>
    private void ExecuteLeftMouseDownProfiles(MouseButtonEventArgs e) {
      ExecuteLeftMouseDownProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteLeftMouseDownProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    /// <summary>
    /// Mirror of the left-button case: right pressed, left released, same click-count rule.
    /// </summary>
    private void ExecuteRightMouseDownProfiles(ProfileManager manager, MouseButtonEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "RightMouseDown+" + e.ClickCount,
        profile => profile.MouseEvent == MouseEvent.MouseDown && profile.LeftButton == MouseButtonState.Released && profile.RightButton == MouseButtonState.Pressed &&
                   IncludeClickCount(profile, e.ClickCount));
    }

    private void ExecuteRightMouseDownProfiles(MouseButtonEventArgs e) {
      ExecuteRightMouseDownProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteRightMouseDownProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    /// <summary>
    /// Both left and right must be pressed; the identifier still carries the click count.
    /// </summary>
    private void ExecuteBothMouseDownProfiles(ProfileManager manager, MouseButtonEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "BothMouseDown+" + e.ClickCount,
        profile => profile.MouseEvent == MouseEvent.MouseDown && profile.LeftButton == MouseButtonState.Pressed && profile.RightButton == MouseButtonState.Pressed &&
                   IncludeClickCount(profile, e.ClickCount));
    }

    private void ExecuteBothMouseDownProfiles(MouseButtonEventArgs e) {
      ExecuteBothMouseDownProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteBothMouseDownProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    /// <summary>
    /// The identifier has no click count, but the predicate still filters on it through
    /// IncludeClickCount.
    /// </summary>
    private void ExecuteMiddleMouseDownProfiles(ProfileManager manager, MouseButtonEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "MiddleMouseDown",
        profile => profile.MouseEvent == MouseEvent.MouseDown &&
                   profile.LeftButton == MouseButtonState.Released &&
                   profile.RightButton == MouseButtonState.Released &&
                   profile.MiddleButton == MouseButtonState.Pressed &&
                   IncludeClickCount(profile, e.ClickCount));
    }

    private void ExecuteMiddleMouseDownProfiles(MouseButtonEventArgs e) {
      ExecuteMiddleMouseDownProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteMiddleMouseDownProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    /// <summary>
    /// Focuses the view, records the clicked point and resets both tracked positions to it, so the
    /// first move measures from the click. If the view lacked keyboard focus before, the click only
    /// focuses it and no profiles run.
    /// </summary>
    private void partView_MouseDown(object sender, MouseButtonEventArgs e) {
      var wasKeyFocused = _partView.IsKeyboardFocused;

      _partView.Focus();

      _clickedPoint = e.GetPosition(_partView);
      _trackedPosition = _clickedPoint;
      _lastTrackedPosition = _clickedPoint;
      OnFocused();

      if (!wasKeyFocused)
        return;

      // The button combination picks one dispatcher; None does nothing and an unknown state
      // throws.
      var state = MouseStateHelper.GetMouseState(e);
      switch (state) {
        case MouseState.Left:
          ExecuteLeftMouseDownProfiles(e);
          break;
        case MouseState.Right:
          ExecuteRightMouseDownProfiles(e);
          break;
        case MouseState.LeftRight:
          ExecuteBothMouseDownProfiles(e);
          break;
        case MouseState.Middle:
          ExecuteMiddleMouseDownProfiles(e);
          break;
        case MouseState.None:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Mouse-up profiles match only on the button that changed, not on the state of the other
    /// buttons.
    /// </summary>
    private void ExecuteLeftMouseUpProfiles(ProfileManager manager, MouseButtonEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "LeftMouseUp",
        profile => profile.MouseEvent == MouseEvent.MouseUp && profile.ChangedButton == MouseButton.Left);
    }

    private void ExecuteLeftMouseUpProfiles(MouseButtonEventArgs e) {
      ExecuteLeftMouseUpProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteLeftMouseUpProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    private void ExecuteMiddleMouseUpProfiles(ProfileManager manager, MouseButtonEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "MiddleMouseUp",
        profile => profile.MouseEvent == MouseEvent.MouseUp && profile.ChangedButton == MouseButton.Middle);
    }

    private void ExecuteMiddleMouseUpProfiles(MouseButtonEventArgs e) {
      ExecuteMiddleMouseUpProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteMiddleMouseUpProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    private void ExecuteRightMouseUpProfiles(ProfileManager manager, MouseButtonEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "RightMouseUp",
        profile => profile.MouseEvent == MouseEvent.MouseUp && profile.ChangedButton == MouseButton.Right);
    }

    private void ExecuteRightMouseUpProfiles(MouseButtonEventArgs e) {
      ExecuteRightMouseUpProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteRightMouseUpProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    /// <summary>
    /// Records the release position, then dispatches by the button that changed. The X buttons are
    /// ignored and any other value throws.
    /// </summary>
    private void partView_MouseUp(object sender, MouseButtonEventArgs e) {
      _releasedPoint = e.GetPosition(_partView);

      switch (e.ChangedButton) {
        case MouseButton.Left:
          ExecuteLeftMouseUpProfiles(e);
          break;
        case MouseButton.XButton1:
        case MouseButton.XButton2:
          break;
        case MouseButton.Middle:
          ExecuteMiddleMouseUpProfiles(e);
          break;
        case MouseButton.Right:
          ExecuteRightMouseUpProfiles(e);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Plain move profiles require both left and right released.
    /// </summary>
    private void ExecuteMouseMoveProfiles(ProfileManager manager, MouseEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "MouseMove",
        profile => profile.MouseEvent == MouseEvent.MouseMove &&
                   profile.LeftButton == MouseButtonState.Released &&
                   profile.RightButton == MouseButtonState.Released);
    }

    private void ExecuteMouseMoveProfiles(MouseEventArgs e) {
      ExecuteMouseMoveProfiles(_profileManager, e);
      if (CanUseTool())
        ExecuteMouseMoveProfiles(EditingSource.EditingTool.ProfileManager, e);
    }

    /// <summary>
    /// Left-drag profiles need left pressed and right released. The default Pan binding uses this
    /// pattern, acting only while panning is enabled.
    /// </summary>
    private void ExecuteLeftMouseMoveProfiles(ProfileManager manager, MouseEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "LeftMouseMove",
        profile => profile.MouseEvent == MouseEvent.MouseMove &&
                   profile.LeftButton == MouseButtonState.Pressed &&
                   profile.RightButton == MouseButtonState.Released);
    }

    private void ExecuteLeftMouseMoveProfiles(MouseEventArgs e) {
      ExecuteLeftMouseMoveProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteLeftMouseMoveProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    /// <summary>
    /// Right-drag profiles need right pressed and left released.
    /// </summary>
    private void ExecuteRightMouseMoveProfiles(ProfileManager manager, MouseEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "RightMouseMove",
        profile => profile.MouseEvent == MouseEvent.MouseMove &&
                   profile.LeftButton == MouseButtonState.Released &&
                   profile.RightButton == MouseButtonState.Pressed);
    }

    private void ExecuteRightMouseMoveProfiles(MouseEventArgs e) {
      ExecuteRightMouseMoveProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteRightMouseMoveProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    /// <summary>
    /// Both buttons pressed; the default DeltaZoom binding uses this pattern.
    /// </summary>
    private void ExecuteBothMouseMoveProfiles(ProfileManager manager, MouseEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "BothMouseMove",
        profile => profile.MouseEvent == MouseEvent.MouseMove &&
                   profile.LeftButton == MouseButtonState.Pressed &&
                   profile.RightButton == MouseButtonState.Pressed);
    }

    private void ExecuteBothMouseMoveProfiles(MouseEventArgs e) {
      ExecuteBothMouseMoveProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteBothMouseMoveProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    /// <summary>
    /// Middle-drag requires left and right released, matching the default middle-button Pan
    /// binding.
    /// </summary>
    private void ExecuteMiddleMouseMoveProfiles(ProfileManager manager, MouseEventArgs e) {
      manager.Execute<MouseProfile>(e,
        "MiddleMouseMove",
        profile => profile.MouseEvent == MouseEvent.MouseMove &&
                   profile.LeftButton == MouseButtonState.Released &&
                   profile.RightButton == MouseButtonState.Released &&
                   profile.MiddleButton == MouseButtonState.Pressed);
    }

    private void ExecuteMiddleMouseMoveProfiles(MouseEventArgs e) {
      ExecuteMiddleMouseMoveProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteMiddleMouseMoveProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    /// <summary>
    /// Copies a pattern-space point into a WPF point so it can be reported through
    /// MouseCoordinatesChanged.
    /// </summary>
    private static WPFPoint ToPoint(in UPoint point) {
      return new WPFPoint(point.X, point.Y);
    }

    /// <summary>
    /// An unfocused view drops the move; with ForceFocusOnMouseMove it only takes focus, and this
    /// move is still not processed. A position identical to the last one is ignored.
    /// </summary>
    private void partView_MouseMove(object sender, MouseEventArgs e) {
      if (!_partView.IsFocused || !_partView.IsKeyboardFocused) {
        if (ForceFocusOnMouseMove)
          _partView.Focus();
        return;
      }

      _trackedPosition = e.GetPosition(_partView);

      if ((_lastTrackedPosition - _trackedPosition).Length < double.Epsilon)
        return;

      var state = MouseStateHelper.GetMouseState(e);
      switch (state) {
        case MouseState.None:
          ExecuteMouseMoveProfiles(e);
          break;
        case MouseState.Left:
          ExecuteLeftMouseMoveProfiles(e);
          break;
        case MouseState.Right:
          ExecuteRightMouseMoveProfiles(e);
          break;
        case MouseState.LeftRight:
          ExecuteBothMouseMoveProfiles(e);
          break;
        case MouseState.Middle:
          ExecuteMiddleMouseMoveProfiles(e);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      // The last position is updated only after dispatch, so handlers see both the previous and
      // the current position.
      _lastTrackedPosition = _trackedPosition;

      // Converts to pattern coordinates before raising MouseCoordinatesChanged.
      var position = ToPoint(CanvasManager.GetPosition(_trackedPosition));
      OnMouseCoordinatesChanged(position);
    }

    /// <summary>
    /// A negative wheel delta matches Down-direction profiles, bound to zoom out by default.
    /// </summary>
    private void ExecuteMouseWheelDeltaMinusProfiles(ProfileManager manager, MouseWheelEventArgs e) {
      manager.Execute<MouseWheelProfile>(e,
        "MouseWheelDeltaMinus",
        profile => profile.Direction == WheelDirection.Down);
    }

    private void ExecuteMouseWheelDeltaMinusProfiles(MouseWheelEventArgs e) {
      ExecuteMouseWheelDeltaMinusProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteMouseWheelDeltaMinusProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    private void ExecuteMouseWheelDeltaPlusProfiles(ProfileManager manager, MouseWheelEventArgs e) {
      manager.Execute<MouseWheelProfile>(e,
        "MouseWheelDeltaPlus",
        profile => profile.Direction == WheelDirection.Up);
    }

    private void ExecuteMouseWheelDeltaPlusProfiles(MouseWheelEventArgs e) {
      ExecuteMouseWheelDeltaPlusProfiles(_profileManager, e);
      if (CanUseTool()) {
        ExecuteMouseWheelDeltaPlusProfiles(EditingSource.EditingTool.ProfileManager, e);
      }
    }

    /// <summary>
    /// Setting the tracked position first lets the wheel zoom centre on the cursor. The last
    /// position is synced afterwards so the next move's delta starts here.
    /// </summary>
    private void partView_MouseWheel(object sender, MouseWheelEventArgs e) {
      _trackedPosition = e.GetPosition(_partView);

      if (e.Delta < 0) {
        ExecuteMouseWheelDeltaMinusProfiles(e);
      } else {
        ExecuteMouseWheelDeltaPlusProfiles(e);
      }

      _lastTrackedPosition = _trackedPosition;
    }

    /// <summary>
    /// Every resize refits the whole pattern to the new viewport, then raises ViewSizeChanged.
    /// </summary>
    private void partView_SizeChanged(object sender, SizeChangedEventArgs e) {
      ZoomAll();
      OnViewSizeChanged();
    }

    /// <summary>
    /// Starting a drag into the view clears the selection, so only the drop target's handles are
    /// shown.
    /// </summary>
    private void _partView_DragEnter(object sender, DragEventArgs e) {
      if (Visuals.Selected.Count > 0)
        DeselectAll();
    }

    private void _partView_DragLeave(object sender, DragEventArgs e) {
    }

    /// <summary>
    /// Hides the highlighted visual's handles and forgets it, so a later drop has no target.
    /// </summary>
    private void ClearVisualFromDraggingPart() {
      if (_lastVisualFromDraggingPart == null)
        return;

      _lastVisualFromDraggingPart.HideHandles(true);
      _lastVisualFromDraggingPart = null;
    }

    /// <summary>
    /// Hit tests at the drag position. An unchanged target returns early; otherwise the old
    /// highlight is cleared first. A None constraint never highlights, and Continuous or Discrete
    /// require the matching entity type before falling through to All, which sizes and shows the
    /// handles and remembers the visual.
    /// </summary>
    private void OnDraggingPart(DragEventArgs e, PartTemplate template) {
      var position = e.GetPosition(_partView);

      var list = new List<EntityVisual>();
      EntityVisual visual = HitTestVisual(position, list);

      if (visual == _lastVisualFromDraggingPart)
        return;

      ClearVisualFromDraggingPart();

      if (visual == null)
        return;

      switch (template.ElementTypeConstraint) {
        case PartElementTypeConstraint.None:
          return;
        case PartElementTypeConstraint.Continuous:
          if (!(visual.Entity is ContinuousEntity))
            return;
          goto case PartElementTypeConstraint.All;
        case PartElementTypeConstraint.Discrete:
          if (!(visual.Entity is DiscreteEntity))
            return;
          goto case PartElementTypeConstraint.All;
        case PartElementTypeConstraint.All:
          visual.SetTransform(CanvasManager.Transform);
          visual.Handles.ForEach(h => CanvasManager.UpdateHandleDisplay(h));
          visual.ShowHandles();
          _lastVisualFromDraggingPart = visual;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Only drags carrying a PartTemplate are tracked; other data is ignored.
    /// </summary>
    private void _partView_DragOver(object sender, DragEventArgs e) {
      if (e.Data.GetData(typeof(PartTemplate)) is PartTemplate template)
        OnDraggingPart(e, template);
    }

    /// <summary>
    /// Needs both a PartTemplate and a highlighted visual. The template is applied to that visual,
    /// the perimeter direction is normalised, and the highlight is cleared.
    /// </summary>
    private void _partView_Drop(object sender, DragEventArgs e) {
      if (!(e.Data.GetData(typeof(PartTemplate)) is PartTemplate template))
        return;

      if (_lastVisualFromDraggingPart == null)
        return;

      AddPart(_lastVisualFromDraggingPart, template);
      MakePerimeterCounterClockwise();
      ClearVisualFromDraggingPart();
    }

    /// <summary>
    /// Throws NotImplementedException when the named part is missing or is not of type T.
    /// </summary>
    private T GetTemplatePart<T>(string partName) where T : class {
      if (!(GetTemplateChild(partName) is T p)) {
        throw new NotImplementedException("Required template part not implemented.");
      }

      return p;
    }

    /// <summary>
    /// The template can be applied more than once. Handlers are detached from the old view part and
    /// old part children are cleared, so nothing is subscribed twice or left on old canvases. The
    /// new parts are then resolved, wired up and given transforms, the flag is set, and BuildView
    /// fills the canvases.
    /// </summary>
    public override void OnApplyTemplate() {
      base.OnApplyTemplate();

      if (_partView != null) {
        _partView.KeyDown -= partView_KeyDown;
        _partView.KeyUp -= partView_KeyUp;
        _partView.MouseDown -= partView_MouseDown;
        _partView.MouseUp -= partView_MouseUp;
        _partView.MouseMove -= partView_MouseMove;
        _partView.MouseWheel -= partView_MouseWheel;
        _partView.SizeChanged -= partView_SizeChanged;
        _partView.DragEnter -= _partView_DragEnter;
        _partView.DragLeave -= _partView_DragLeave;
        _partView.DragOver -= _partView_DragOver;
        _partView.Drop -= _partView_Drop;
      }

      _partOrigin?.Children.Clear();
      _partRelic?.Children.Clear();
      _partHandles?.Children.Clear();
      _partOverlay?.Children.Clear();
      _partCanvasUnderlay?.Children.Clear();
      _partCanvas?.Children.Clear();
      _partCanvasOverlay?.Children.Clear();
      _partUnderlay?.Children.Clear();
      _partImageCanvas?.Children.Clear();

      // Only this part receives input, so all eleven handlers are attached here.
      _partView = GetTemplatePart<Canvas>("PART_view");
      _partView.KeyDown += partView_KeyDown;
      _partView.KeyUp += partView_KeyUp;
      _partView.MouseDown += partView_MouseDown;
      _partView.MouseUp += partView_MouseUp;
      _partView.MouseMove += partView_MouseMove;
      _partView.MouseWheel += partView_MouseWheel;
      _partView.SizeChanged += partView_SizeChanged;
      _partView.DragEnter += _partView_DragEnter;
      _partView.DragLeave += _partView_DragLeave;
      _partView.DragOver += _partView_DragOver;
      _partView.Drop += _partView_Drop;
      _partView.Focus();

      _partImageCanvas = GetTemplatePart<Canvas>("PART_imageCanvas");
      _partImageCanvas.RenderTransform = _canvasTm;

      // The underlay and overlay get no transform, so their children are placed in view space.
      _partUnderlay = GetTemplatePart<Canvas>("PART_underlay");
      _partOrigin = GetTemplatePart<Canvas>("PART_origin");
      // The origin canvas uses its own transform; SetOrigin copies its offset onto the shared
      // canvas transform.
      _partOrigin.RenderTransform = _originTm;

      _partRelic = GetTemplatePart<Canvas>("PART_relic");
      _partRelic.RenderTransform = _canvasTm;

      _partCanvasUnderlay = GetTemplatePart<Canvas>("PART_canvasUnderlay");
      _partCanvasUnderlay.RenderTransform = _canvasTm;

      _partCanvas = GetTemplatePart<Canvas>("PART_canvas");
      _partCanvas.RenderTransform = _canvasTm;

      _partCanvasOverlay = GetTemplatePart<Canvas>("PART_canvasOverlay");
      _partCanvasOverlay.RenderTransform = _canvasTm;

      _partHandles = GetTemplatePart<Canvas>("PART_handles");
      _partHandles.RenderTransform = _canvasTm;

      _partOverlay = GetTemplatePart<Canvas>("PART_overlay");

      _isTemplateApplied = true;

      BuildView();
    }

    /// <summary>
    /// Adds the visual to _visuals and to its canvases. Interactable visuals are subscribed to
    /// selection changes; others are drawn at half opacity and never subscribed. IsSelected is set
    /// after subscribing, so a visual added as selected gets its transform and handle sizes at
    /// once.
    /// </summary>
    private void AddVisual(EntityVisual visual, bool isSelected, bool isInteractable) {
      _visuals.Add(visual);
      _partCanvas.Children.Add(visual.Path);
      visual.ForEachDynamicShape(s => _partCanvas.Children.Add(s));

      if (visual.CanvasForHandles != null)
        _partHandles.Children.Add(visual.CanvasForHandles);
      if (visual.PartImage != null)
        _partCanvasOverlay.Children.Add(visual.PartImage);

      if (isInteractable) {
        RegisterVisualSelection(visual, true);
      } else {
        visual.Path.Opacity = 0.5;
      }

      visual.IsSelected = isSelected;

      UpdateVisualDisplay(visual);
    }

    /// <summary>
    /// Returns null when the factory produces no visual for the entity; nothing is added in that
    /// case.
    /// </summary>
    public EntityVisual AddVisual(Entity entity, bool isSelected, bool isInteractable) {
      var visual = VisualFactory.Create(entity, isInteractable);
      if (visual == null)
        return null;

      AddVisual(visual, isSelected, isInteractable);
      return visual;
    }

    /// <summary>
    /// Returns false for visuals not in _visuals, such as previews. Shapes are removed from both
    /// the main and relic canvases, since a visual may live on either. For a continuous entity, its
    /// seam or perimeter path pieces also come off the canvas.
    /// </summary>
    public bool RemoveVisual(EntityVisual visual) {
      if (!_visuals.Contains(visual))
        return false;

      RegisterVisualSelection(visual, false);
      _partCanvas.Children.Remove(visual.Path);
      _partRelic.Children.Remove(visual.Path);
      visual.ForEachDynamicShape(s => {
        _partCanvas.Children.Remove(s);
        _partRelic.Children.Remove(s);
      });

      if (visual.PartImage != null)
        _partCanvasOverlay.Children.Remove(visual.PartImage);

      _partHandles.Children.Remove(visual.CanvasForHandles);
      _visuals.Remove(visual);

      if (visual.Entity is ContinuousEntity)
        RemovePath(visual);

      return true;
    }

    public void RemoveVisuals(IEnumerable<EntityVisual> visuals) {
      foreach (var visual in visuals) {
        RemoveVisual(visual);
      }
    }

    /// <summary>
    /// Removes the selected interactable entities from the pattern through the pattern manager,
    /// then removes their visuals. No undo step is recorded here.
    /// </summary>
    public void RemoveSelectedVisuals() {
      var interactables = Visuals.SelectedInteractable.ToList();
      PatternManager.Remove(new EntityCollection(interactables.Select(v => v.Entity)));
      foreach (var visual in interactables) {
        RemoveVisual(visual);
      }
    }

    /// <summary>
    /// The new visual inherits interactability from the old visual's IsHitTestable; a null old
    /// visual yields an interactable one. Removing an unknown visual is a harmless false.
    /// </summary>
    public EntityVisual ReplaceVisual(EntityVisual oldVisual, Entity newEntity, bool isSelected) {
      RemoveVisual(oldVisual);
      bool interactable = oldVisual == null || oldVisual.IsHitTestable;
      return AddVisual(newEntity, isSelected, interactable);
    }

    /// <summary>
    /// Turns a live visual into a relic. The live visual is removed, notches are moved to the
    /// reference layer, and the entity itself is put on the reference layer. A non-interactable
    /// visual for the result goes on the relic canvas, with no handles, and is tracked in both
    /// _relicVisuals and _visuals.
    /// </summary>
    public void AddRelic(EntityVisual visual) {
      if (_partRelic == null || EditingSource == null)
        return;

      RemoveVisual(visual);

      var entity = visual.Entity;
      if (entity is ContinuousEntity continuousEntity) {
        var notches = continuousEntity.DynamicEntities.Select(dynamicEntity => new {
          dynamicEntity,
          notch = dynamicEntity as Notch
        }).Select(a => a.notch == null ? a.dynamicEntity : ((DynamicEntity)a.notch.WithLayer(EditingSource.ReferenceLayer))).ToList();

        entity = continuousEntity.With(dynamicEntities: notches.AsReadOnly());
      }

      entity = entity.With(EditingSource.ReferenceLayer);

      var newVisual = VisualFactory.Create(entity, false);

      _partRelic.Children.Add(newVisual.Path);
      newVisual.ForEachDynamicShape(s => _partRelic.Children.Add(s));
      _relicVisuals.Add(newVisual);
      _visuals.Add(newVisual);
      UpdateVisualDisplay(newVisual);
    }

    /// <summary>
    /// Adds the entity as a relic on the reference layer without removing any live visual or
    /// converting notches, and returns the new visual.
    /// </summary>
    public EntityVisual AddRelic(Entity entity) {
      if (_partRelic == null || EditingSource == null)
        return null;

      var visual = VisualFactory.Create(entity.With(EditingSource.ReferenceLayer), false);
      _partRelic.Children.Add(visual.Path);
      visual.ForEachDynamicShape(s => _partRelic.Children.Add(s));
      _relicVisuals.Add(visual);
      _visuals.Add(visual);
      UpdateVisualDisplay(visual);
      return visual;
    }

    /// <summary>
    /// Relic visuals are removed from _visuals one by one, because both lists hold them; then the
    /// relic list and canvas are cleared.
    /// </summary>
    public void ClearRelics() {
      if (_partRelic == null)
        return;

      foreach (var visual in _relicVisuals) {
        _visuals.Remove(visual);
      }

      _relicVisuals.Clear();
      _partRelic.Children.Clear();
    }

    /// <summary>
    /// Tags the entity with the template's ID and applies the same type constraint as dragging.
    /// With seams enabled on a continuous entity, an existing seam's layer is kept, otherwise the
    /// entity's layer is used, with the template width and slant style, and the entity moves to the
    /// reference layer. The pattern entry and visual are then replaced and PartAdded is raised.
    /// </summary>
    private void AddPart(EntityVisual visual, PartTemplate template) {
      var entity = visual.Entity.With(partTemplateId: template.UniqueId);
      var continuousEntity = entity as ContinuousEntity;
      switch (template.ElementTypeConstraint) {
        case PartElementTypeConstraint.None:
          break;
        case PartElementTypeConstraint.Continuous:
          if (continuousEntity == null)
            break;
          goto case PartElementTypeConstraint.All;
        case PartElementTypeConstraint.Discrete:
          if (!(entity is DiscreteEntity))
            break;
          goto case PartElementTypeConstraint.All;
        case PartElementTypeConstraint.All:
          if (template.IsSeamEnabled && continuousEntity != null) {
            var seamLayer = continuousEntity.HasSeam ? continuousEntity.Seam.Layer : entity.Layer;
            entity = continuousEntity.With(seam: new Seam(seamLayer, template.SeamWidth, SeamStyle.Slant)).With(EditingSource.ReferenceLayer);
          }

          EditingSource.EditablePattern.Entities.ReplaceEntity(visual.Entity, entity);
          ReplaceVisual(visual, entity, visual.IsSelected);
          OnPartAdded(template);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Raised once for each entity the template was actually applied to.
    /// </summary>
    public event EventHandler<EventArgs<PartTemplate>> PartAdded;

    private void OnPartAdded(PartTemplate template) {
      PartAdded?.Invoke(this, new EventArgs<PartTemplate>(template));
    }

    /// <summary>
    /// The selection is snapshotted because ReplaceVisual changes _visuals during the loop. The
    /// perimeter direction is normalised once after all replacements.
    /// </summary>
    public void AddPart(PartTemplate template) {
      foreach (var visual in Visuals.Selected.ToList()) {
        AddPart(visual, template);
      }

      MakePerimeterCounterClockwise();
    }

    /// <summary>
    /// Adds the element once; repeated adds and calls before the template is applied are ignored.
    /// </summary>
    public void AddOverlay(UIElement element) {
      if (_partOverlay == null || _partOverlay.Children.Contains(element))
        return;

      _partOverlay.Children.Add(element);
    }

    public void RemoveOverlay(UIElement element) {
      _partOverlay?.Children.Remove(element);
    }

    /// <summary>
    /// The element is placed in view space and tied to a pattern position through StickyManager. A
    /// zero-vector pan leaves the view in place but runs the canvas manager's pan step once after
    /// registration.
    /// </summary>
    public void AddStickyOverlay(UIElement element, Point2d position) {
      if (_partOverlay == null)
        return;

      _partOverlay.Children.Add(element);

      CanvasManager.StickyManager.AddSticky(element, position);
      CanvasManager.Pan(new WPFVector());
    }

    /// <summary>
    /// The sticky registration is removed before the element leaves the overlay.
    /// </summary>
    public void RemoveStickyOverlay(UIElement element) {
      if (_partOverlay == null)
        return;

      CanvasManager.StickyManager.RemoveSticky(element);
      _partOverlay.Children.Remove(element);
    }

    public void RemoveStickyOverlays(IEnumerable<UIElement> elements) {
      foreach (var element in elements) {
        RemoveStickyOverlay(element);
      }
    }

    /// <summary>
    /// Only updates the sticky's pattern position; the element stays in the overlay.
    /// </summary>
    public void MoveStickyOverlay(UIElement element, Point2d position) {
      if (_partOverlay == null)
        return;

      CanvasManager.StickyManager.MoveSticky(element, position);
    }

    /// <summary>
    /// Checks overlay membership only, so it is also true for elements added with AddOverlay.
    /// </summary>
    public bool HasStickyOverlay(UIElement element) {
      return _partOverlay != null && _partOverlay.Children.Contains(element);
    }

    /// <summary>
    /// Underlay elements sit in view space, beneath the entity canvases.
    /// </summary>
    public void AddUnderlay(UIElement element) {
      _partUnderlay?.Children.Add(element);
    }

    public void RemoveUnderlay(UIElement element) {
      _partUnderlay?.Children.Remove(element);
    }

    /// <summary>
    /// Canvas overlay elements share the canvas transform and so are placed in pattern coordinates.
    /// </summary>
    public void AddCanvasOverlay(UIElement element) {
      _partCanvasOverlay?.Children.Add(element);
    }

    public void RemoveCanvasOverlay(UIElement element) {
      _partCanvasOverlay?.Children.Remove(element);
    }

    /// <summary>
    /// Preview visuals are non-interactable and kept out of _visuals, so hit testing and selection
    /// ignore them. IsSelected is set without a selection subscription. Handles are added when
    /// present, then the stroke is sized for the current zoom.
    /// </summary>
    public EntityVisual AddPreview(Entity entity, bool isSelected) {
      var visual = VisualFactory.Create(entity, false);
      if (visual == null)
        return null;

      _previewVisuals.Add(visual);
      _partCanvas.Children.Add(visual.Path);
      visual.ForEachDynamicShape(s => _partCanvas.Children.Add(s));
      visual.IsSelected = isSelected;

      if (visual.CanvasForHandles != null)
        _partHandles.Children.Add(visual.CanvasForHandles);

      UpdateVisualDisplay(visual);

      return visual;
    }

    /// <summary>
    /// Removes the preview from its list, then its path, handle canvas and dynamic shapes from the
    /// canvases.
    /// </summary>
    public void RemovePreview(EntityVisual visual) {
      _previewVisuals.Remove(visual);
      _partCanvas.Children.Remove(visual.Path);
      _partHandles.Children.Remove(visual.CanvasForHandles);

      visual.ForEachDynamicShape(s => _partCanvas.Children.Remove(s));
    }

    /// <summary>
    /// Mouse movement since the last event, converted to pattern units with the y axis flipped
    /// because screen y grows downward. Example: last (100,100), point (110,90), zoom 2 gives
    /// (5,5).
    /// </summary>
    public WPFVector GetDragDelta(WPFPoint point) {
      return new WPFVector((-(_lastTrackedPosition.X - point.X)) / CanvasManager.ZoomFactor,
        (_lastTrackedPosition.Y - point.Y) / CanvasManager.ZoomFactor);
    }

    /// <summary>
    /// With scaled false, the same flipped movement is returned in view pixels.
    /// </summary>
    public WPFVector GetDragDelta(WPFPoint point, bool scaled) {
      return scaled ? GetDragDelta(point) : new WPFVector(-(_lastTrackedPosition.X - point.X), _lastTrackedPosition.Y - point.Y);
    }

    /// <summary>
    /// Movement from point1 to point2, divided by the zoom, with y flipped: from (0,0) to (4,−6) at
    /// zoom 2 gives (2,3).
    /// </summary>
    public WPFVector GetDragDelta(WPFPoint point1, WPFPoint point2) {
      return new WPFVector((-(point1.X - point2.X)) / CanvasManager.ZoomFactor,
        (point1.Y - point2.Y) / CanvasManager.ZoomFactor);
    }

    public WPFVector GetDragDelta(WPFPoint point1, WPFPoint point2, bool scaled) {
      return scaled ? GetDragDelta(point1, point2) : new WPFVector(-(point1.X - point2.X), (point1.Y - point2.Y));
    }

    /// <summary>
    /// Mouse position relative to the view part, read directly rather than from a tracked field.
    /// </summary>
    public WPFPoint GetCurrentMousePosition() {
      return Mouse.GetPosition(_partView);
    }

    /// <summary>
    /// Returns the default when no resource is found under the key; a resource of another type
    /// makes the cast throw.
    /// </summary>
    public T GetResource<T>(object resourceKey, T defaultValue) {
      var value = TryFindResource(resourceKey);
      return value == null ? defaultValue : (T)value;
    }

    /// <summary>
    /// Hit tests at the last mouse-down position.
    /// </summary>
    public EntityVisual HitTestVisual(IList<EntityVisual> boundingVisuals) {
      return HitTestVisual(_clickedPoint, boundingVisuals);
    }

    /// <summary>
    /// Fixed tolerance passed to every visual's HitTest.
    /// </summary>
    public double HitTestTolerance {
      get { return 12.0; }
    }

    /// <summary>
    /// Attempts to find a <see cref="EntityVisual"/> instance that is within close proximity to the specified coordinates.
    /// </summary>
    /// <param name="point">The coordinates in canvas space to test.</param>
    /// <param name="boundingVisuals">Gets a collection of visuals that bound the specified point.</param>
    /// <returns>A <see cref="EntityVisual"/> object if the coordinates are near it, or null otherwise.</returns>
    public EntityVisual HitTestVisual(WPFPoint point, IList<EntityVisual> boundingVisuals) {
      // Scans every visual in _visuals order. The first Success wins, while every Success and
      // InBounds visual is collected into the optional list. Returns null when nothing succeeded.
      EntityVisual visual = null;
      foreach (var v in _visuals) {
        switch (v.HitTest(CanvasManager, point, HitTestTolerance)) {
          case VisualHitTestResult.InBounds:
            boundingVisuals?.Add(v);
            break;
          case VisualHitTestResult.OutOfBounds:
          case VisualHitTestResult.Untestable:
            break;
          case VisualHitTestResult.Success:
            boundingVisuals?.Add(v);
            if (visual == null)
              visual = v;
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }

      return visual;
    }

    /// <summary>
    /// Attempts to find the <see cref="GeometryHandle"/> instances that are within close proximity to the specified coordinates.
    /// </summary>
    /// <param name="point">The coordinates in canvas space to test.</param>
    /// <param name="boundingVisuals">Gets a collection of visuals that bound the specified point.</param>
    /// <returns>The <see cref="GeometryHandle"/> objects sorted by distance, or an empty sequence if no handle was resolved.</returns>
    public IEnumerable<GeometryHandle> HitTestGeometryHandles(WPFPoint point, IList<EntityVisual> boundingVisuals) {
      // Preview and snapping handles are excluded. A single hit is yielded directly, several hits
      // are ordered by distance to the pattern point, and none yields nothing. As an iterator, the
      // hit test runs only when enumerated and runs again on each enumeration.
      var elements = GetHitTestedGeometryHandles(point, boundingVisuals, true);

      switch (elements.Length) {
        case 1:
          yield return elements[0];
          break;
        default:
        {
          var position = CanvasManager.GetPosition(point);
          var collection = elements.OrderBy(h => (h.Point - position).Abs());

          foreach (var h in collection) {
            yield return h;
          }

          break;
        }
        case 0:
          yield break;
      }
    }

    /// <summary>
    /// Same as HitTestGeometryHandles, but snapping handles stay in the results.
    /// </summary>
    public IEnumerable<GeometryHandle> HitTestGeometryHandlesWithSnapping(WPFPoint point, IList<EntityVisual> boundingVisuals) {
      var elements = GetHitTestedGeometryHandles(point, boundingVisuals, false);

      switch (elements.Length) {
        case 1:
          yield return elements[0];
          break;
        default:
        {
          var position = CanvasManager.GetPosition(point);
          var collection = elements.OrderBy(h => (h.Point - position).Abs());

          foreach (var h in collection) {
            yield return h;
          }

          break;
        }
        case 0:
          yield break;
      }
    }

    /// <summary>
    /// Preview handles are always removed; snapping handles only when asked. The result is
    /// materialised so its length can select the branch in the callers.
    /// </summary>
    private GeometryHandle[] GetHitTestedGeometryHandles(WPFPoint point, IList<EntityVisual> boundingVisuals, bool excludeSnappingHandles) {
      var handles = GeometryHandle.HitTest(CanvasManager, point, boundingVisuals)
        .Where(PreviewHandle.IsNot);

      if (excludeSnappingHandles)
        handles = handles.Where(SnappingHandle.IsNot);

      return handles.ToArray();
    }

    /// <summary>
    /// Tests only the handles supplied, instead of those found through visuals.
    /// </summary>
    public IEnumerable<GeometryHandle> HitTestHandles(IEnumerable<GeometryHandle> handles, WPFPoint point) {
      return GeometryHandle.HitTest(CanvasManager, point, handles);
    }

    /// <summary>
    /// The path geometry is evaluated in view space, and its render bounds with the given pen are
    /// compared to the view rectangle.
    /// </summary>
    private bool IsPathIntersecting(System.Windows.Shapes.Path path, Rect rect, Pen pen) {
      return CanvasManager.PushToViewSpace(path.Data, g => rect.IntersectsWith(g.GetRenderBounds(pen)));
    }

    /// <summary>
    /// Ignored when both sides are under 10, treating the gesture as a click; a 5×30 rectangle
    /// still selects. The rectangle becomes a closed pattern-space polyline. Non-continuous visuals
    /// match on path bounds; continuous ones match if they cross the polyline within 0.001 or any
    /// sampled point lies inside.
    /// </summary>
    private void SelectVisualsByRect(Rect rect, IEnumerable<EntityVisual> visuals, Func<EntityVisual, bool> cannotSelectVisual = null) {
      if (rect.Width < 10.0 && rect.Height < 10.0)
        return;

      var poly = new PolyEntity(EditingSource.ReferenceLayer, new List<Layer>().AsReadOnly(), new[] {
        CanvasManager.GetPosition(rect.TopLeft), CanvasManager.GetPosition(rect.BottomLeft), CanvasManager.GetPosition(rect.BottomRight),
        CanvasManager.GetPosition(rect.TopRight), CanvasManager.GetPosition(rect.TopLeft)
      });
      var bounds = poly.GetBounds();

      var pen = new Pen(Brushes.Black, 1.0);
      pen.Freeze();
      // Snapshotted so that selection changes during the loop do not disturb enumeration. Matches
      // toggle selection, so already selected visuals get deselected, and SelectGroupOnly then
      // adjusts the visual's group.
      foreach (var visual in visuals.ToArray()) {
        if (cannotSelectVisual != null && cannotSelectVisual(visual))
          continue;

        if (!(visual.Entity is ContinuousEntity entity)) {
          if (IsPathIntersecting(visual.Path, rect, pen)) {
            visual.ToggleSelection();
            Tools.Behaviors.Select.SelectGroupOnly(this, visual);
          }
        } else if (entity.GetIntersectionPoints(poly, 0.001).ToArray().Length != 0) {
          visual.ToggleSelection();
          Tools.Behaviors.Select.SelectGroupOnly(this, visual);
        } else if (entity.GetPoly(new PositiveDouble(0.001)).Any(bounds.Contains)) {
          visual.ToggleSelection();
          Tools.Behaviors.Select.SelectGroupOnly(this, visual);
        }
      }

      OnSelectedChanged();
    }

    /// <summary>
    /// Replaces the selection with what the rectangle hits among interactable visuals.
    /// </summary>
    public void Select(Rect rect) {
      DeselectAll();
      SelectVisualsByRect(rect, _visuals.Interactable, null);
    }

    public void SelectExcept(Rect rect, Func<EntityVisual, bool> cannotSelectVisual) {
      DeselectAll();
      SelectVisualsByRect(rect, _visuals.Interactable, cannotSelectVisual);
    }

    /// <summary>
    /// Adds to the selection without clearing first; because matches toggle, hit visuals that were
    /// already selected become deselected.
    /// </summary>
    public void AddToSelection(Rect rect) {
      SelectVisualsByRect(rect, _visuals.Interactable, null);
    }

    public void AddToSelectionExcept(Rect rect, Func<EntityVisual, bool> cannotSelectVisual) {
      SelectVisualsByRect(rect, _visuals.Interactable, cannotSelectVisual);
    }

    /// <summary>
    /// Selects every visual in _visuals, relics and non-interactable ones included, then raises
    /// SelectedChanged once.
    /// </summary>
    public void SelectAll() {
      foreach (EntityVisual visual in _visuals.ToArray())
        visual.IsSelected = true;
      OnSelectedChanged();
    }

    /// <summary>
    /// The excluded set is materialised once for repeated Contains checks. Excluded visuals are
    /// deselected and passed to the callback, and all others are selected.
    /// </summary>
    public void SelectAllExcept(IEnumerable<EntityVisual> excluded, Action<EntityVisual> predicate) {
      var collection = excluded as IList<EntityVisual> ?? excluded.ToList();
      foreach (var visual in _visuals.ToArray()) {
        if (collection.Contains(visual)) {
          visual.IsSelected = false;
          predicate?.Invoke(visual);
        } else {
          visual.IsSelected = true;
        }
      }

      OnSelectedChanged();
    }

    /// <summary>
    /// Toggles every visual, then raises one SelectedChanged.
    /// </summary>
    public void InvertSelection() {
      foreach (var visual in _visuals.ToArray())
        visual.ToggleSelection();
      OnSelectedChanged();
    }

    public void DeselectAll() {
      Deselect(_visuals.ToArray());
    }

    /// <summary>
    /// Only currently selected visuals other than the given one are deselected and passed to the
    /// callback.
    /// </summary>
    public void DeselectAllExcept(EntityVisual visual, Action<EntityVisual> predicate) {
      var elements = new[] {visual};
      var entities = Visuals.Selected.Except(elements).ToArray();
      Deselect(entities, predicate);
    }

    /// <summary>
    /// Unlike the single-visual overload, this takes every visual not excluded, selected or not.
    /// </summary>
    public void DeselectAllExcept(IEnumerable<EntityVisual> excluded, Action<EntityVisual> predicate) {
      var entities = _visuals.Except(excluded).ToArray();
      Deselect(entities, predicate);
    }

    /// <summary>
    /// Capturing keeps move events coming while the pointer leaves the view, as panning needs.
    /// </summary>
    public void CaptureMouseOnView() {
      _ = Mouse.Capture(_partView);
    }

    public void ReleaseMouseOnView() {
      _ = Mouse.Capture(null);
    }

    /// <summary>
    /// Does nothing before the template is applied; otherwise focuses the view and raises Focused.
    /// </summary>
    public void FocusView() {
      if (_partView == null)
        return;

      _partView.Focus();
      OnFocused();
    }

    public event EventHandler Focused;

    private void OnFocused() {
      Focused?.Invoke(this, new EventArgs());
    }

    public event EventHandler<ProcessToolValidationEventArgs> ProcessToolValidationRequest;

    /// <summary>
    /// Asks subscribers to validate a process tool of the given type; nothing happens without
    /// subscribers.
    /// </summary>
    public void ValidateProcessTool(Type type) {
      ProcessToolValidationRequest?.Invoke(this, new ProcessToolValidationEventArgs(type));
    }

    public event EventHandler<MouseCoordinateChangedEventArgs> MouseCoordinatesChanged;

    private void OnMouseCoordinatesChanged(WPFPoint point) {
      MouseCoordinatesChanged?.Invoke(this, new MouseCoordinateChangedEventArgs(point));
    }

    private object _panelContent;

    /// <summary>
    /// Cleanup runs on the previous content when it is an ObservableObject, even if the same
    /// instance is assigned again, and then PanelContentChanged is raised.
    /// </summary>
    public object PanelContent {
      get { return _panelContent; }
      set {
        (_panelContent as ObservableObject)?.Cleanup();
        _panelContent = value;
        OnPanelContentChanged(value);
      }
    }

    public event EventHandler<ContentEventArgs> PanelContentChanged;

    private void OnPanelContentChanged(object content) {
      PanelContentChanged?.Invoke(this, new ContentEventArgs(content));
    }

    public event EventHandler<PanelContentTypeEventArgs> PanelContentActivationRequested;

    public void ActivatePanelContent(object type) {
      PanelContentActivationRequested?.Invoke(this, new PanelContentTypeEventArgs(type));
    }

    public event EventHandler<PanelContentDockingStateEventArgs> PanelContentDockingStateRequested;

    /// <summary>
    /// Without subscribers, the stored state is left unchanged. Otherwise the handler fills the
    /// event args, and their state and side are saved for RestorePanelContentDockingState.
    /// </summary>
    public void SavePanelContentDockingState() {
      EventHandler<PanelContentDockingStateEventArgs> handler = PanelContentDockingStateRequested;
      if (handler == null)
        return;

      var eventArgs = new PanelContentDockingStateEventArgs();
      handler(this, eventArgs);

      _panelContentDockingState = eventArgs.State;
      _panelContentDockingSide = eventArgs.Side;
    }

    /// <summary>
    /// Starts as None with the right side, so a restore before any save does nothing.
    /// </summary>
    private PanelContentDockingState _panelContentDockingState;
    private Dock _panelContentDockingSide = Dock.Right;

    /// <summary>
    /// Replays the saved state as a dock or hide request on the saved side. None does nothing and
    /// an unknown value throws.
    /// </summary>
    public void RestorePanelContentDockingState() {
      switch (_panelContentDockingState) {
        case PanelContentDockingState.None:
          break;
        case PanelContentDockingState.Docked:
          DockPanelContent(_panelContentDockingSide);
          break;
        case PanelContentDockingState.Hiding:
          HidePanelContent(_panelContentDockingSide);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    public event EventHandler<EventArgs<Dock>> PanelContentDockRequested;

    /// <summary>
    /// The parameterless overloads use the side saved by SavePanelContentDockingState, Right by
    /// default.
    /// </summary>
    public void DockPanelContent() {
      PanelContentDockRequested?.Invoke(this, new EventArgs<Dock>(_panelContentDockingSide));
    }

    public void DockPanelContent(Dock side) {
      PanelContentDockRequested?.Invoke(this, new EventArgs<Dock>(side));
    }

    public event EventHandler<EventArgs<Dock>> PanelContentHideRequested;

    public void HidePanelContent() {
      PanelContentHideRequested?.Invoke(this, new EventArgs<Dock>(_panelContentDockingSide));
    }

    public void HidePanelContent(Dock side) {
      PanelContentHideRequested?.Invoke(this, new EventArgs<Dock>(side));
    }

    /// <summary>
    /// A properties panel takes focus first. Otherwise the active tool is focused when it is a
    /// ContentTool and CanUseTool allows it.
    /// </summary>
    public void FocusPanelContent() {
      if (PanelContent is BaseProperties properties) {
        properties.Focus();
        return;
      }

      if (!CanUseTool())
        return;

      if (EditingSource.EditingTool is ContentTool editingTool)
        editingTool.Focus();
    }

    public void SetViewCursor(Cursor cursor) {
      if (_partView == null)
        return;

      _partView.Cursor = cursor;
    }

    /// <summary>
    /// A null, empty or whitespace resource clears the cursor; any other value goes through the
    /// cached loader.
    /// </summary>
    public void SetViewCursor(string resource) {
      if (_partView == null)
        return;

      _partView.Cursor = string.IsNullOrWhiteSpace(resource) ? null : GetCursor(resource);
    }

    /// <summary>
    /// Lets a tool restart a gesture from the most recent tracked position.
    /// </summary>
    public void SetClickedPointToLastTracked() {
      _clickedPoint = _lastTrackedPosition;
    }

    /// <summary>
    /// The same identifiers are locked on the view's manager and on the current tool's manager. A
    /// tool activated afterwards does not inherit the locks.
    /// </summary>
    public void LockProfiles(params string[] ids) {
      string[] arrayIds = ids.ToArray();

      _profileManager.Lock(arrayIds);
      EditingSource?.EditingTool?.ProfileManager.Lock(arrayIds);
    }

    /// <summary>
    /// Clears locks on both managers, so every profile is live again.
    /// </summary>
    public void ClearLockedProfiles() {
      _profileManager.ClearLocks();
      EditingSource?.EditingTool?.ProfileManager.ClearLocks();
    }

    public event EventHandler SelectedChanged;

    public void OnSelectedChanged() {
      SelectedChanged?.Invoke(this, new EventArgs());
    }

    public CanvasManager CanvasManager {
      get; private set;
    }

    /// <summary>
    /// Null until EditingSource is first set to an IEditingSource.
    /// </summary>
    public ConcurrentPatternManager PatternManager {
      get; private set;
    }

    public EntityVisualFactory VisualFactory {
      get; private set;
    }

    public EntityVisualCollection Visuals {
      get {
        return _visuals;
      }
    }

    public GuideVisualCollection Guides {
      get {
        return _guides;
      }
    }

    public Manager UndoRedo {
      get {
        return _undoRedo;
      }
    }

    public WPFPoint ClickedPoint {
      get {
        return _clickedPoint;
      }
    }

    public WPFPoint ReleasedPoint {
      get {
        return _releasedPoint;
      }
    }

    public WPFPoint TrackedPosition {
      get {
        return _trackedPosition;
      }
    }

    public WPFPoint LastTrackedPosition {
      get {
        return _lastTrackedPosition;
      }
    }

    /// <summary>
    /// Created on first read with the values 30 and 100, then reused.
    /// </summary>
    public SnappingTolerances SnappingTolerances {
      get {
        return _snappingTolerances ?? (_snappingTolerances = new SnappingTolerances(30.0, 100.0));
      }
    }

    public double StickyTolerance {
      get { return 2.0; }
    }

    public double StickyInterval {
      get { return 300.0; }
    }

    public double CornerVisibilityTolerance {
      get { return 200.0; }
    }

    /// <summary>
    /// Size.Empty before the template is applied.
    /// </summary>
    public WPFSize ViewSize {
      get {
        return _partView == null ? WPFSize.Empty : new WPFSize(_partView.ActualWidth, _partView.ActualHeight);
      }
    }

    public event EventHandler ViewSizeChanged;

    private void OnViewSizeChanged() {
      ViewSizeChanged?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// A near-zero width or height is widened by 0.5 through Inflate, so a single point or a
    /// straight axis-aligned line still gives ZoomTo a non-degenerate box.
    /// </summary>
    private RectangularBounds CheckForValidBounds(RectangularBounds bounds) {
      if (Math.Abs(bounds.Width) < 0.005)
        bounds = bounds.Inflate(new UPoint(0.5, 0.0));

      if (Math.Abs(bounds.Height) < 0.005)
        bounds = bounds.Inflate(new UPoint(0.0, 0.5));

      return bounds;
    }

    /// <summary>
    /// Needs the view part and an editing source. Fits the nesting bounds when a pattern exists and
    /// any visual is present, otherwise the fallback square, then refreshes with culling.
    /// </summary>
    public void ZoomAll() {
      if (_partView == null || EditingSource == null)
        return;

      var bounds = EditingSource.EditablePattern != null && Visuals.Count > 0 ? EditingSource.EditablePattern.GetNestingBounds() : _emptyViewBounds;
      CanvasManager.ZoomTo(_partView, CheckForValidBounds(bounds));
      UpdateVisuals();
    }

    public bool CanZoomAll() {
      return true;
    }

    /// <summary>
    /// Fits the bounds of every selected visual, relics included, or the fallback square when
    /// nothing is selected.
    /// </summary>
    public void ZoomSelected() {
      if (_partView == null)
        return;

      var entities = Visuals.Where(v => v.IsSelected).Select(v => v.Entity).ToArray();
      var bounds = entities.Any() ? new RectangularBounds(entities) : _emptyViewBounds;

      CanvasManager.ZoomTo(_partView, CheckForValidBounds(bounds));
      UpdateVisuals();
    }

    public bool CanZoomSelected() {
      return true;
    }

    private void ZoomAll(ProfileData data) {
      ZoomAll();
    }

    /// <summary>
    /// The origin is the translation part of the origin transform, in view pixels.
    /// </summary>
    public WPFPoint GetOrigin() {
      return new WPFPoint(_originTm.Matrix.OffsetX, _originTm.Matrix.OffsetY);
    }

    /// <summary>
    /// Only the offset is replaced, keeping the scale. The offset is then copied onto the shared
    /// canvas transform so the entities move with the origin.
    /// </summary>
    public void SetOrigin(WPFPoint position) {
      var matrix = _originTm.Matrix;
      matrix.OffsetX = position.X;
      matrix.OffsetY = position.Y;
      _originTm.Matrix = matrix;

      CanvasManager.CopyOffset(_originTm, _canvasTm);
    }

    /// <summary>
    /// Cache hits return at once. A resource that does not convert to a Cursor returns null and is
    /// not cached.
    /// </summary>
    public Cursor GetCursor(string filePath) {
      if (_cursorCache.ContainsKey(filePath))
        return _cursorCache[filePath];
      var antCursor = LoadCursorFromResource("pack://application:,,,/Quaneren.Presentation.Core;component/" + filePath);
      if (antCursor == null)
        return null;
      _cursorCache.Add(filePath, antCursor);
      return antCursor;
    }

    /// <summary>
    /// CursorConverter resolves the resource string into a cursor object.
    /// </summary>
    private static Cursor LoadCursorFromResource(string resourceName) {
      var cc = new CursorConverter();
      return cc.ConvertFrom(resourceName) as Cursor;
    }

    /// <summary>
    /// Values that are not an IEditingSource, null included, leave the existing manager in place.
    /// Notch.ValidateNotches is passed as the manager's per-entity validation function.
    /// </summary>
    private void OnEditingSourceChanged(object newSource) {
      if (!(newSource is IEditingSource editingSource))
        return;

      PatternManager = new ConcurrentPatternManager(Dispatcher, editingSource, (Func<Entity, Entity>) Notch.ValidateNotches);
    }

    /// <summary>
    /// Static dependency-property callback that forwards to the instance method.
    /// </summary>
    private static void OnEditingSourceChanged(object sender, DependencyPropertyChangedEventArgs e) {
      ((EditorView)sender).OnEditingSourceChanged(e.NewValue);
    }

    public IEditingSource EditingSource {
      get { return (IEditingSource)GetValue(EditingSourceProperty); }
      set { SetValue(EditingSourceProperty, value); }
    }

    public bool IsPanning {
      get; private set;
    }

    public bool IsViewFocused => _partView != null && _partView.IsFocused;

    public ProfileManager ProfileManager => _profileManager;

    /// <summary>
    /// Written only by RebuildPaths; null for a box perimeter with no seamed interactable visual.
    /// </summary>
    public EntityGroupResult EntityGroupResultCache {
      get; private set;
    }

    /// <summary>
    /// Each enumeration yields fresh profile objects. Several identifiers have two triggers:
    /// panning is enabled by Space down or a middle press and disabled by Space up or middle
    /// release; Pan runs on left-drag or middle-drag but acts only while panning is enabled; Redo
    /// is Ctrl+Y or a Ctrl+Shift+Z chord.
    /// </summary>
    public static IEnumerable<Profile> DefaultProfiles {
      get {
        yield return new MouseWheelProfile(FactorZoomInId, WheelDirection.Up);
        yield return new MouseWheelProfile(FactorZoomOutId, WheelDirection.Down);
        // Dragging with both buttons pressed drives DeltaZoom.
        yield return new MouseProfile(DeltaZoomId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Pressed);
        yield return new ModifierKeyProfile(ZoomAllId, Key.Space, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl
        }, ModifierKeyState.One);
        yield return new KeyProfile(EnablePanningId, Key.Space, KeyState.Down, false);
        yield return new MouseProfile(EnablePanningId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
        yield return new KeyProfile(DisablePanningId, Key.Space, KeyState.Up, false);
        yield return new MouseProfile(DisablePanningId, MouseEvent.MouseUp, MouseButton.Middle);
        yield return new MouseProfile(PanId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
        yield return new MouseProfile(PanId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
        yield return new ModifierKeyProfile(UndoId, Key.Z, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(RedoId, Key.Y, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(RedoId, Key.Z, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.LeftShift
        }, ModifierKeyState.All);
        yield return new ModifierKeyProfile(CopyId, Key.C, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(CutId, Key.X, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(PasteId, Key.V, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl
        }, ModifierKeyState.One);
        yield return new KeyProfile(FocusToolId, Key.Tab, KeyState.Down, false);
        yield return new ModifierKeyProfile(SearchElementsId, Key.F, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(SearchElementsId, Key.A, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl, Key.RightAlt, Key.LeftAlt
        }, ModifierKeyState.Two);
        // Plain letter keys activate tools, while the same letters with Shift often map to other
        // actions, such as C for circle and Shift+C for the cut process tool.
        yield return new KeyProfile(ActivateSelectorId, Key.S, KeyState.Down, false);
        yield return new KeyProfile(ActivateAltSelectorId, Key.T, KeyState.Down, false);
        yield return new KeyProfile(MeasureId, Key.M, KeyState.Down, false);
        yield return new KeyProfile(CreatePointsId, Key.P, KeyState.Down, false);
        yield return new KeyProfile(CreateLineId, Key.L, KeyState.Down, false);
        yield return new KeyProfile(CreatePolylineId, Key.Y, KeyState.Down, false);
        yield return new KeyProfile(CreateBezierId, Key.B, KeyState.Down, false);
        yield return new KeyProfile(CreateSplineId, Key.E, KeyState.Down, false);
        yield return new KeyProfile(CreateArcId, Key.A, KeyState.Down, false);
        yield return new KeyProfile(CreateCircleId, Key.C, KeyState.Down, false);
        yield return new KeyProfile(CreateEllipseId, Key.I, KeyState.Down, false);
        yield return new KeyProfile(CreateRectangleId, Key.R, KeyState.Down, false);
        yield return new KeyProfile(CreatePolygonId, Key.G, KeyState.Down, false);
        yield return new KeyProfile(CreateTextId, Key.W, KeyState.Down, false);
        yield return new ModifierKeyProfile(CreateBarcodeId, Key.W, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(CreateSingleNotchId, Key.N, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift
        }, ModifierKeyState.Two);
        yield return new ModifierKeyProfile(CreateMidpointNotchId, Key.M, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift
        }, ModifierKeyState.Two);
        yield return new ModifierKeyProfile(CreateEvenlySpacedNotchId, Key.E, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift
        }, ModifierKeyState.Two);
        yield return new ModifierKeyProfile(CreateAnchorId, Key.P, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl, Key.RightAlt, Key.LeftAlt
        }, ModifierKeyState.Two);
        yield return new KeyProfile(ExtendId, Key.X, KeyState.Down, false);
        yield return new ModifierKeyProfile(CircleToPointsId, Key.C, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift
        }, ModifierKeyState.Two);
        yield return new ModifierKeyProfile(DuplicateDeltaId, Key.K, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(DuplicateArrayId, Key.L, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(DuplicatePolarArrayId, Key.P, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(DuplicateOffsetTrimId, Key.O, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(ReplaceSplineId, Key.S, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(ReplaceArcFitId, Key.F, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(ReplaceArcOffsetId, Key.U, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(ReplaceBezierId, Key.J, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(ReplaceBezierFitId, Key.I, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new KeyProfile(ReplaceArcFilletId, Key.F, KeyState.Down, false);
        yield return new KeyProfile(ReplaceBezierFilletId, Key.J, KeyState.Down, false);
        yield return new ModifierKeyProfile(GuideNormalId, Key.H, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(GuideAngleId, Key.Y, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(GuideTangentId, Key.T, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(GuideDistanceId, Key.G, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(GuideEraseId, Key.X, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new KeyProfile(OptimizeId, Key.O, KeyState.Down, false);
        yield return new ModifierKeyProfile(ZoomBackgroundImageId, Key.F12, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(MarkToolId, Key.M, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(PrintToolId, Key.B, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(CutToolId, Key.C, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(Cut2ToolId, Key.A, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(DrillToolId, Key.D, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(CreaseToolId, Key.V, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(ReferenceToolId, Key.R, KeyState.Down, false, new[] {
          Key.LeftShift, Key.RightShift
        }, ModifierKeyState.One);
        yield return new ModifierKeyProfile(ClearOriginalsId, Key.Q, KeyState.Down, false, new[] {
          Key.LeftCtrl, Key.RightCtrl
        }, ModifierKeyState.One);
      }
    }

    public ToolMap ToolMap => EditingSource?.ToolMap;
    public Layer ReferenceLayer => EditingSource?.ReferenceLayer;

    public event EventHandler ActiveProcessToolChanged;

    public void NotifyActiveProcessToolChanged() {
      ActiveProcessToolChanged?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Fits the given bounds and refreshes every visual without culling.
    /// </summary>
    public void ZoomTo(RectangularBounds bounds) {
      CanvasManager.ZoomTo(_partView, CheckForValidBounds(bounds));
      UpdateVisuals(false);
    }

    public Canvas ImageCanvas => _partImageCanvas;

    /// <summary>
    /// Created on first use and bound to this view.
    /// </summary>
    public ImageProperties ImageProperties {
      get {
        return _imageProperties ?? (_imageProperties = new ImageProperties(this));
      }
    }

    /// <summary>
    /// When true, a mouse move over an unfocused view focuses it; that move is still not
    /// dispatched.
    /// </summary>
    public bool ForceFocusOnMouseMove { get; set; }

    /// <summary>
    /// Dependency-property wrappers for brushes bound by the template, one pair per registered
    /// property.
    /// </summary>
    public Brush StartHandleFillBrush {
      get { return (Brush)GetValue(StartHandleFillBrushProperty); }
      set { SetValue(StartHandleFillBrushProperty, value); }
    }

    public Brush StartHandleStrokeBrush {
      get { return (Brush)GetValue(StartHandleStrokeBrushProperty); }
      set { SetValue(StartHandleStrokeBrushProperty, value); }
    }

    public Brush PointHandleFillBrush {
      get { return (Brush)GetValue(PointHandleFillBrushProperty); }
      set { SetValue(PointHandleFillBrushProperty, value); }
    }

    public Brush PointHandleStrokeBrush {
      get { return (Brush)GetValue(PointHandleStrokeBrushProperty); }
      set { SetValue(PointHandleStrokeBrushProperty, value); }
    }

    public Brush EndHandleFillBrush {
      get { return (Brush)GetValue(EndHandleFillBrushProperty); }
      set { SetValue(EndHandleFillBrushProperty, value); }
    }

    public Brush EndHandleStrokeBrush {
      get { return (Brush)GetValue(EndHandleStrokeBrushProperty); }
      set { SetValue(EndHandleStrokeBrushProperty, value); }
    }

    public Brush DisplayLineStrokeBrush {
      get { return (Brush)GetValue(DisplayLineStrokeBrushProperty); }
      set { SetValue(DisplayLineStrokeBrushProperty, value); }
    }

    public Brush GuideLineStrokeBrush {
      get { return (Brush)GetValue(GuideLineStrokeBrushProperty); }
      set { SetValue(GuideLineStrokeBrushProperty, value); }
    }

    public Brush OriginLineStrokeBrush {
      get { return (Brush)GetValue(OriginLineStrokeBrushProperty); }
      set { SetValue(OriginLineStrokeBrushProperty, value); }
    }

    public Brush MeasureLineStrokeBrush {
      get { return (Brush)GetValue(MeasureLineStrokeBrushProperty); }
      set { SetValue(MeasureLineStrokeBrushProperty, value); }
    }

    public Brush BreakHandleFillBrush {
      get { return (Brush)GetValue(BreakHandleFillBrushProperty); }
      set { SetValue(BreakHandleFillBrushProperty, value); }
    }

    public Brush BreakHandleStrokeBrush {
      get { return (Brush)GetValue(BreakHandleStrokeBrushProperty); }
      set { SetValue(BreakHandleStrokeBrushProperty, value); }
    }

    /// <summary>
    /// Exposes the control's dispatcher to tools through IToolHost.
    /// </summary>
    System.Windows.Threading.Dispatcher IToolHost.Dispatcher => Dispatcher;

    /// <summary>
    /// Fixes the clipboard format name and registers the dependency properties with their defaults;
    /// only EditingSource has a change callback. The style-key override makes the default style for
    /// EditorView supply the template with the required parts.
    /// </summary>
    static EditorView() {
      EntityCollectionClipboardFormat = typeof(EntityCollection).FullName;

      EditingSourceProperty =
        DependencyProperty.Register("EditingSource", typeof(IEditingSource), typeof(EditorView), new PropertyMetadata(null, OnEditingSourceChanged));
      StartHandleFillBrushProperty = DependencyProperty.Register("StartHandleFillBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(Brushes.Transparent));
      StartHandleStrokeBrushProperty = DependencyProperty.Register("StartHandleStrokeBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(Brushes.Black));
      PointHandleFillBrushProperty = DependencyProperty.Register("PointHandleFillBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(Brushes.Transparent));
      PointHandleStrokeBrushProperty = DependencyProperty.Register("PointHandleStrokeBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(Brushes.Black));
      EndHandleFillBrushProperty = DependencyProperty.Register("EndHandleFillBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(Brushes.Black));
      EndHandleStrokeBrushProperty = DependencyProperty.Register("EndHandleStrokeBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(Brushes.Black));
      DisplayLineStrokeBrushProperty = DependencyProperty.Register("DisplayLineStrokeBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(Brushes.Black));
      GuideLineStrokeBrushProperty = DependencyProperty.Register("GuideLineStrokeBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(default(Brush)));
      OriginLineStrokeBrushProperty = DependencyProperty.Register("OriginLineStrokeBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(default(Brush)));
      MeasureLineStrokeBrushProperty = DependencyProperty.Register("MeasureLineStrokeBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(default(Brush)));
      BreakHandleFillBrushProperty = DependencyProperty.Register("BreakHandleFillBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(Brushes.Red));
      BreakHandleStrokeBrushProperty = DependencyProperty.Register("BreakHandleStrokeBrush", typeof(Brush), typeof(EditorView),
        new PropertyMetadata(Brushes.Black));

      DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorView), new FrameworkPropertyMetadata(typeof(EditorView)));
    }
  }
}
