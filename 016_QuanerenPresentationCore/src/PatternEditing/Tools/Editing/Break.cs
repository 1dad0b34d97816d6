namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing
{
  using Quaneren.Core.Entities;
  using Quaneren.Core.Geometry;
  using Quaneren.Core.Mathematics;
  using Quaneren.Presentation.Core.GeometryBuilders;
  using Quaneren.Presentation.Core.GeometryBuilders.Curves;
  using Quaneren.Presentation.Core.GeometryBuilders.Notches;
  using Quaneren.Presentation.Core.GeometryBuilders.Polygons;
  using Quaneren.Presentation.Core.ExtensionMethods;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Shapes;
  using Quaneren.Presentation.Core.Properties;
  using Quaneren.Presentation.Core.Overlays;
  using Quaneren.Presentation.Core.VisualModel;
  using Quaneren.Presentation.Core.VisualModel.Handles;
  using Quaneren.Presentation.Core.Inputs;
  using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
  using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
  using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
  using System;

  /// <summary>
  /// A tool definition for user's ability to break a selected entity.
  /// </summary>
  /// <remarks>
  ///
  /// This class defines a <see cref="BehaviorTool"/>.
  ///
  /// </remarks>
  [Obfuscation(Exclude = true)]
  public sealed class Break : BehaviorTool
  {
    /// <summary>
    /// The action id for live tracking.
    /// </summary>
    /// <remarks>
    /// Initialized to "LiveTrack".
    /// </remarks>
    public static readonly string LiveTrackId = "LiveTrack";

    /// <summary>
    /// The action id for selecting.
    /// </summary>
    /// <remarks>
    /// Initialized to "Select".
    /// </remarks>
    public static readonly string SelectId = "Select";

    /// <summary>
    /// The action id for modifying marquee selection.
    /// </summary>
    /// <remarks>
    /// Initialized to "MarqueeResize".
    /// </remarks>
    public static readonly string MarqueeResizeId = "MarqueeResize";

    /// <summary>
    /// The action id for canceling marquee selection.
    /// </summary>
    /// <remarks>
    /// Initialized to "MarqueeCancel".
    /// </remarks>
    public static readonly string MarqueeCancelId = "MarqueeCancel";

    /// <summary>
    /// The action id for adding markee results to the break selection.
    /// </summary>
    /// <remarks>
    /// Initialized to "MarqueeSelect".
    /// </remarks>
    public static readonly string MarqueeSelectId = "MarqueeSelect";

    /// <summary>
    /// A <see cref="VisualInstance"/> used during selecting.
    /// </summary>
    /// <remarks>
    /// Initialized in the constructor as readonly. This field is never null.
    /// </remarks>
    private readonly VisualInstance _visualInstance;

    /// <summary>
    /// A <see cref="HandleInstance"/> used during selecting.
    /// </summary>
    /// <remarks>
    /// Initialized in the constructor as readonly. This field is never null.
    /// </remarks>
    private readonly HandleInstance _handleInstance;

    /// <summary>
    /// A <see cref="EllipticalSelectionMarquee"/> used for marquee selecting.
    /// </summary>
    /// <remarks>
    /// Initialized once in class constructor as readonly. Never null.
    /// </remarks>
    private readonly EllipticalSelectionMarquee _marquee = new EllipticalSelectionMarquee();

    /// <summary>
    /// The <see cref="GeometryHandle"/> last tracked and set to break style.
    /// </summary>
    /// <remarks>
    /// Initialized to null.
    /// </remarks>
    private GeometryHandle _lastTrackedHandle;

    /// <summary>
    /// A list of the recently presented breakable handles.
    /// </summary>
    /// <remarks>
    /// Initialized in the constructor. Never null.
    /// </remarks>
    private readonly Dictionary<EntityVisual, GeometryHandle> _presentedCache
      = new Dictionary<EntityVisual, GeometryHandle>();

    /// <summary>
    /// The primary constructor for the <see cref="Break"/> tool.
    /// </summary>
    /// <param name="host">The host for access to the application's current state.
    /// Cannot be null.</param>
    /// <param name="branch">The <see cref="Branch"/> that owns this tool instance.
    /// Cannot be null.</param>
    public Break(IToolHost host, Branch branch)
      : base(host, branch)
    {
      _visualInstance = new VisualInstance(host.StickyInterval);
      _handleInstance = new HandleInstance(host.StickyInterval);

      InitializeBehavior(new SelectAll(host, null));
      InitializeBehavior(new Multiselect(host, _visualInstance, null, null));
      InitializeBehavior(new SelectLinked(host, _visualInstance, null));
      InitializeBehavior(new MarqueeSelect(
        host, _visualInstance, _handleInstance, null, null));
      InitializeBehavior(new DeselectAll(host));
      InitializeBehavior(new BreakPoly(host));
      InitializeBehavior(new Remove(host));

      Host.AddOverlay(_marquee.Path);
      RebuildIntersectionHandles();
    }

    /// <summary>
    /// Rebuilds the intersection handles when the selection changes.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event arguments.</param>
    protected override void OnSelectionChanged(object sender, EventArgs e)
    {
      RebuildIntersectionHandles();
    }

    /// <summary>
    /// Gets the display name of the tool.
    /// </summary>
    /// <remarks>
    ///
    /// The value of this property is dynamically retrieved from the application's
    /// global resource list.  The string used is "BreakTool".
    ///
    /// This property reads from <see cref="Resources"/>.
    /// </remarks>
    public override string Name
    {
      get { return Resources.BreakTool; }
    }

    /// <summary>
    /// Gets a description for the tool's function.
    /// </summary>
    /// <remarks>
    ///
    /// The value of this property is dynamically retrieved from the application's
    /// global resource list.  The string used is "BreakToolDescription".
    ///
    /// This property reads from <see cref="Resources"/>.
    /// </remarks>
    public override string Description
    {
      get { return Resources.BreakToolDescription; }
    }

    private void ClearLiveTrackingHandle()
    {
      if (_lastTrackedHandle == null) return;

      // Restoring fill and stroke returns the handle to its normal look before the reference is
      // dropped.
      _lastTrackedHandle.RestoreFill();
      _lastTrackedHandle.RestoreStroke();
      _lastTrackedHandle = null;
    }

    private static bool IsSupported(GeometryHandle handle)
    {
      return !(NotchHandle.Is(handle) || PreviewHandle.Is(handle) || SnappingHandle.Is(handle)
        || handle.PointType.Equals(GeometryPointType.Start)
        || handle.PointType.Equals(GeometryPointType.End) || handle.PointType.Equals(GeometryPointType.Center)
        || handle.Property.Equals(BezierHandleProperty.StartHandle)
        || handle.Property.Equals(BezierHandleProperty.EndHandle)
        || handle.Property.Equals(BezierGroupHandleProperty.ControlPoint)
        || handle.Property.Equals(BezierGroupHandleProperty.StartHandle)
        || handle.Property.Equals(BezierGroupHandleProperty.EndHandle)
        || handle.Property.Equals(RectangleHandleProperty.PointA)
        || handle.Property.Equals(RectangleHandleProperty.PointB)
        || handle.Property.Equals(RectangleHandleProperty.Center));
    }

    private void LiveTrack(ProfileData data)
    {
      if (!Host.Visuals.SelectedInteractable.Any())
      {
        ClearLiveTrackingHandle();
        return;
      }

      // Check if a tracked handle is available.
      var point = Host.TrackedPosition;
      var visuals = new List<EntityVisual>();
      var mouseOver = Host.HitTestVisual(point, visuals);
      var handles = Host.HitTestGeometryHandles(point, visuals).ToList();

      // Only the topmost hit handle is considered; end points, centers, control points and helper
      // handles never show the break highlight.
      if (handles.Count == 0 || !IsSupported(handles[0]))
      {
        ClearLiveTrackingHandle();
        return;
      }

      // The handle may be the same we are tracking now. If so, do nothing.
      if (_lastTrackedHandle == handles[0]) return;

      // Clear the last tracked handle, we are looking at a new one.
      ClearLiveTrackingHandle();

      // Find the visual this handle is related to, and assign the last tracked to it.
      if (mouseOver == null)
      {
        mouseOver = handles[0].Visual;
      }

      // The previous highlight is already cleared here, so hovering a rectangle or non-continuous
      // shape leaves nothing highlighted.
      if (!IsContinuous(mouseOver) || mouseOver.Entity is RectangleEntity) return;

      _lastTrackedHandle = handles[0];
      _lastTrackedHandle.SetFill(Host.BreakHandleFillBrush);
      _lastTrackedHandle.SetStroke(Host.BreakHandleStrokeBrush);
    }

    private static void HideHandle(GeometryHandle handle, bool isHidden)
    {
      // Modify the presentation of a handle to collapsed.
      var visiblity = isHidden ? Visibility.Collapsed : Visibility.Visible;
      handle.Shape.Visibility = visiblity;

      if (isHidden)
      {
        handle.SetCursor(Cursors.Arrow);
      }
      else
      {
        handle.RestoreCursor();
      }

      if (handle.DisplayLine != null)
      {
        handle.DisplayLine.Visibility = visiblity;
      }
    }

    private void ModifyHandlePresentation(bool isModified)
    {
      // Modify the presentation of remaining handles.
      var handles = Host.Visuals.Interactable
        .SelectMany(v => v.Handles)
        .Where(IsNotIntersectionHandle);

      foreach (var handle in handles)
      {
        if (IsBezierControlPoint(handle) || IsConicHandle(handle)
          || IsRectangleHandle(handle) || NotchHandle.Is(handle))
        {
          // Control points, conic, rectangle and notch handles cannot be break points, so they are
          // collapsed while the tool is active and shown again when it ends.
          HideHandle(handle, isModified);
        }
        else if (!isModified)
        {
          handle.RestoreCursor();
        }
        else
        {
          if (!HasValidPointType(handle))
          {
            // End, center and undefined point handles stay visible but show a no-entry cursor to
            // mark them as unbreakable.
            handle.SetCursor(Cursors.No);
          }
          else
          {
            handle.SetCursor(Cursors.Hand);
          }
        }
      }
    }

    private static void RemoveIntersectionHandles(EntityVisual visual)
    {
      var intersections = visual.Handles.Where(IntersectionHandle.Is).ToArray();

      foreach (var handle in intersections)
      {
        visual.CanvasForHandles.Children.Remove(handle.Shape);
        visual.CanvasForHandles.Children.Remove(handle.CursorShape);
        visual.Handles.Remove(handle);
      }
    }

    private void RemoveIntersectionHandles()
    {
      foreach (var visual in Host.Visuals.Interactable)
      {
        RemoveIntersectionHandles(visual);
      }
    }

    private static Shape MakeEllipse(Point2d position, Size size)
    {
      return new Ellipse
      {
        Width = size.Width,
        Height = size.Height,
        Margin = new Thickness(-0.5 * size.Width, -0.5 * size.Height, 0.0, 0.0),
        RenderTransform = CanvasManager.MakeMatrixTransform(position),
        SnapsToDevicePixels = true,
        Cursor = Cursors.Hand,
      };
    }

    private void CreateIntersectionHandles(EntityVisual visual, IEnumerable<Point2d> intersections)
    {
      var handleRadiusSize = new Size(
        GeometryHandle.DefaultSize.Width,
        GeometryHandle.DefaultSize.Height);

      foreach (var point in intersections)
      {
        var ellipse = MakeEllipse(point, handleRadiusSize);
        var cursor = GeometryHandleBuilder.MakeEllipseCursorShape(
          point, Cursors.Hand);

        // The fill is bound to the visual's stroke, so intersection handles follow the shape's
        // color if it changes.
        ellipse.SetBinding(
          Shape.FillProperty, new Binding("Stroke") { Source = visual.Path });

        var builder = new IntersectionHandle(
          visual, point, ellipse, cursor, handleRadiusSize);

        Host.CanvasManager.UpdateHandleDisplay(builder);
        visual.Handles.Add(builder);
        visual.CanvasForHandles.Children.Add(ellipse);
        visual.CanvasForHandles.Children.Add(cursor);
      }
    }

    /// <summary>
    /// Calculates all Bezier intersection points and presents intersection handles.
    /// </summary>
    private void RebuildIntersectionHandles()
    {
      /* Remove old intersection handles and restore normal handles, since handles
       * can not interact with intersections until they are fully calculated.
       */
      RemoveIntersectionHandles();
      // Handles are switched to break presentation before the new intersection handles exist, so
      // the cursor and visibility rules apply only to the ordinary handles.
      ModifyHandlePresentation(true);

      /* After clearing presentation geometry, get visuals with no handles.
       * Intersection candidates need to be continuous.
       */
      var b1s = Host.Visuals.SelectedInteractable.Where(IsContinuous).ToArray();
      // Only unselected continuous visuals are intersection partners, so two selected shapes never
      // produce handles against each other.
      var b2s = Host.Visuals.UnselectedInteractable.Where(IsContinuous).ToArray();

      // A single selected rectangle gets its corners as intersection handles instead of real
      // intersections, and the method returns before any pairwise search, even if unselected
      // shapes cross it.
      if (b1s.Length == 1 && b1s[0].Entity is RectangleEntity rect)
      {
        // strictly for a selected rectangle, show corners as intersection handles
        CreateIntersectionHandles(b1s[0], rect.AsPoly.Points);
        return;
      }

      // Return if either list is empty. Nothing to calculate.
      if (b1s.Length == 0 || b2s.Length == 0) return;

      foreach (var b1 in b1s)
      {
        if (!(b1.Entity is ContinuousEntity le1)) continue;

        foreach (var b2 in b2s)
        {
          // Pairs whose bounds do not overlap are skipped before any intersection math; the second
          // box is inflated by 0.001 so that shapes touching exactly at an edge or a vertical or
          // horizontal line with zero-width bounds still count.
          if (!(b2.Entity is ContinuousEntity le2) ||
            !b1.Entity.GetBounds().Intersects(b2.Entity
              .GetBounds().Inflate(new Point2d(0.001, 0.001)))) continue;

          // Intersections at the selected entity's own start or end are dropped, since breaking
          // there would leave a zero-length piece; the comparer treats points within 0.001 as
          // equal.
          var removed = new Point2d[] { le1.Start, le1.End };
          IEnumerable<Point2d> intersections;

          /* For two splines, first look for intersections between their polygon
           * approximations, and skip the pair if none remain after removing the
           * end points. Duplicate points are filtered out.
           */
          if (le1 is SplineEntity && le2 is SplineEntity)
          {
            // The spline pair is first tested on 0.001-tolerance polygon approximations as a
            // cheaper pre-check; only when that finds a non-end intersection is the exact spline
            // intersection computed.
            var poly1 = le1.GetPoly(new PositiveDouble(0.001));
            var poly2 = le2.GetPoly(new PositiveDouble(0.001));
            var entity1 = new PolyEntity(
              le1.Layer, le1.SecondaryLayers,
              poly1, le1.Seam, le1.DynamicEntities, le1.ExtensionStyles, le1.Order);
            var entity2 = new PolyEntity(
              le2.Layer, le2.SecondaryLayers,
              poly2, le2.Seam, le2.DynamicEntities, le2.ExtensionStyles, le2.Order);

            // The Except runs on lazy sequences, so ToList forces the evaluation here; the second,
            // exact query below is still deferred until CreateIntersectionHandles enumerates it.
            if (!entity1.GetIntersectionPoints(entity2, 0.001)
              .Except(removed, new Point2dComparer(new PositiveDouble(0.001))).ToList().Any()) continue;

            intersections = le1.GetIntersectionPoints(
              le2, 0.001).Except(removed, new Point2dComparer(new PositiveDouble(0.001)));
          }
          else
          {
            intersections = le1.GetIntersectionPoints(le2, 0.001)
              .Except(removed, new Point2dComparer(new PositiveDouble(0.001)));
          }

          // Handles are only added to the selected visual b1; clicking one later breaks b1 alone,
          // not the other shape.
          CreateIntersectionHandles(b1, intersections);
        }
      }
    }

    private void ReplaceVisuals(
      EntityVisual old, IEnumerable<Entity> entities)
    {
      // The old visual is removed from the view before its entity leaves the pattern; each new
      // entity is added to the pattern and gets its own visual through the callback.
      Host.RemoveVisual(old);
      Host.PatternManager.Remove(old.Entity);

      foreach (var entity in entities)
      {
        Host.PatternManager.Add(
          entity,
          s => (Entity)s,
          (s, e) => Host.AddVisual(e, true, true), true);
      }
    }

    /// <summary>
    /// Only the 0.5 fraction is passed, so an arc always splits into two halves whatever handle was
    /// clicked.
    /// </summary>
    private static IEnumerable<Entity> BreakArcAtMiddle(ArcEntity entity)
    {
      /* Tangent versus non-tangent arcs have no handle at mid-point, so an arc is
       * broken at its middle, with a tolerance of 0.001 as specified in the split call.
       */
      return entity.Split(new[] { 0.5 }, 0.001).Result;
    }

    private static IEnumerable<Entity> BreakAtIndex(PolyEntity entity, int index)
    {
      // Index 0 and the last index are the end points; splitting there would give an empty piece,
      // so the entity is returned unchanged and the caller still replaces its visual with it.
      if (index <= 0 || index >= entity.Geometry.Count - 1)
      {
        yield return entity; // Trying to break at its end points, nothing to do.
      }
      else
      {
        var result = entity.Split(new[] { index });

        foreach (var e in result.Result)
        {
          yield return e;
        }
      }
    }

    private static IEnumerable<Entity> BreakAtIndex(SplineEntity entity, int index)
    {
      if (index <= 0 || index >= entity.Geometry.GetControlPointCount() - 1)
      {
        yield return entity; // Trying to break at its end points, nothing to do.
      }
      else
      {
        var result = entity.Split(new[] { index });

        foreach (var e in result.Result)
        {
          yield return e;
        }
      }
    }

    private static IEnumerable<Entity> BreakAtIndex(BezierGroupEntity entity, int index)
    {
      if (index <= 0 || index >= entity.Geometry.GetControlPointCount() - 1)
      {
        yield return entity; // Trying to break at its end points, nothing to do.
      }
      else
      {
        var result = entity.Split(new[] { index });

        // A bezier group can refuse a split at an interior index, for example when the index lies
        // inside a segment, so NothingToDo hands back the original entity.
        if (result.Type == EntitySplitResult.SplitType.NothingToDo)
        {
          yield return entity; // Nothing was split, return the source.
        }
        else
        {
          foreach (var e in result.Result)
          {
            yield return e;
          }
        }
      }
    }

    /// <summary>
    /// Breaks a <see cref="LineEntity"/> at all intersection points.
    /// </summary>
    /// <param name="entity">Cannot be null.</param>
    /// <param name="intersections">Cannot be null.</param>
    /// <returns>The list of resulting entities.</returns>
    public static IEnumerable<ContinuousEntity> BreakAtIntersections(
      LineEntity entity, IEnumerable<Point2d> intersections)
    {
      // Convert into an array of break fractions.
      var breaks = intersections
        .Select(i => entity.A.DistanceTo(
          entity.ClosestCurvePoint(i)) / entity.GetArcLength()).ToArray();

      // Split at each fraction, removing no geometry in the process.
      var split = entity.Split(breaks, 0.0);

      return split.Result;
    }

    /// <summary>
    /// Breaks a <see cref="PolyEntity"/> and all intersection points.
    /// </summary>
    /// <param name="entity">Cannot be null.</param>
    /// <param name="intersections">Cannot be null.</param>
    /// <returns>The list of resulting entities.</returns>
    public static IEnumerable<ContinuousEntity> BreakAtIntersections(
      PolyEntity entity, IEnumerable<Point2d> intersections)
    {
      // Convert into an array of break fractions.
      var breaks = entity.Geometry.ClosestFractions(intersections);

      // Split at each fraction.
      var split = entity.Split(breaks);

      return split.Result;
    }

    /// <summary>
    /// Breaks a <see cref="CurveEntity"/> at all intersection points.
    /// </summary>
    /// <param name="entity">Cannot be null.</param>
    /// <param name="intersections">Cannot be null.</param>
    /// <returns>The list of resulting entities, or null if there are no intersections.</returns>
    public static IEnumerable<ContinuousEntity> BreakAtIntersections(
      CurveEntity entity, IEnumerable<Point2d> intersections)
    {
      // Convert into an array of break parameters.
      var breaks = intersections.Select(
        i => entity.Curve.GetClosestTval(i)).ToArray();

      // Split at each parameter with a tolerance of 0.001.
      if (breaks.Length == 0) return null;
      var split = entity.Split(breaks, 0.001);

      return split.Result;
    }

    private static IEnumerable<Entity> BreakVisualAtIntersections(
      EntityVisual visual, IEnumerable<Point2d> intersections)
    {
      var entity = visual.Entity;

      // Types are tried in order and the first non-null result wins; a null from the curve branch
      // with no intersections falls through to the next casts, which do not match a curve.
      return entity.As<CurveEntity, IEnumerable<Entity>>(
          e => BreakAtIntersections(e, intersections)) ??
        entity.As<LineEntity, IEnumerable<Entity>>(
          e => BreakAtIntersections(e, intersections)) ??
        entity.As<PolyEntity, IEnumerable<Entity>>(
          e => BreakAtIntersections(e, intersections)) ??
        entity.As<RectangleEntity, IEnumerable<Entity>>(
          e => BreakAtIntersections(e.AsPoly, e.AsPoly.Points));
    }

    private void BreakVisualAtIntersectionHandle(GeometryHandle handle)
    {
      // Intersection must break line or curve at midpoint.
      var point = handle.Point;
      var entities = BreakVisualAtIntersections(handle.Visual, new[] { point });

      // Null means the entity type is unsupported or nothing was found to split, and the visual is
      // left in place.
      if (entities == null) return;
      ReplaceVisuals(handle.Visual, entities);
    }

    private void BreakVisualAtHandle(GeometryHandle handle)
    {
      var entity = handle.Visual.Entity;
      var entities = entity.As<ArcEntity, IEnumerable<Entity>>(BreakArcAtMiddle);

      if (entities != null)
      {
        ReplaceVisuals(handle.Visual, entities);
        return;
      }

      // A point index of -1 means the handle is not tied to a vertex, so index-based splitting
      // cannot proceed.
      if (handle.PointIndex == -1)
      {
        throw new InvalidOperationException(
          "Can't break at geometry handle, invalid point index.");
      }

      entities = entity.As<PolyEntity, IEnumerable<Entity>>(e => BreakAtIndex(e, handle.PointIndex))
        ?? entity.As<SplineEntity, IEnumerable<Entity>>(e => BreakAtIndex(e, handle.PointIndex))
        ?? entity.As<BezierGroupEntity, IEnumerable<Entity>>(e => BreakAtIndex(e, handle.PointIndex));

      if (entities == null)
      {
        throw new InvalidOperationException(
          "Can't break at geometry handle, type not supported.");
      }

      ReplaceVisuals(handle.Visual, entities);
    }

    private void BreakVisuals(
      IEnumerable<EntityVisual> selectedVisuals, EntityVisual intersectingVisual)
    {
      var selected = selectedVisuals.Where(IsContinuous).ToList();
      if (!IsContinuous(intersectingVisual)) return;

      foreach (var visual in selected)
      {
        if (!(visual.Entity is ContinuousEntity e1) ||
          !(intersectingVisual.Entity is ContinuousEntity e2)) return;

        var split = e1.SplitAtIntersections(e2, 0.001);

        // Only a Succeeded split replaces the visual; any other result leaves the original entity
        // in place.
        if (split.Type == EntitySplitResult.SplitType.Succeeded)
        {
          Host.RemoveVisual(visual);
          Host.PatternManager.Remove(visual.Entity);

          foreach (var entity in split.Result)
          {
            Host.PatternManager.Add(
              entity,
              s => (Entity)s,
              (s, e) => Host.AddVisual(e, true, true), true);
          }
        }
      }
    }

    private static bool HasValidPointType(GeometryHandle handle)
    {
      return handle.PointType != GeometryPointType.End
        && handle.PointType != GeometryPointType.Center;
    }

    private void Select(ProfileData data)
    {
      // Check if a tracked handle is available.
      var point = Host.TrackedPosition;
      var visuals = new List<EntityVisual>();
      _visualInstance.Visual = Host.HitTestVisual(point, visuals);
      var handles = Host.HitTestGeometryHandles(point, visuals).ToList();

      // If the user has clicked on a breakable handle, use it instead of the visual
      if (handles.Count > 0)
      {
        // A handle is breakable here only if it is an intersection handle or has a start-side
        // point type, is currently visible, and is not a notch; handles hidden by
        // ModifyHandlePresentation are ignored even if hit.
        if ((IntersectionHandle.Is(handles[0]) || HasValidPointType(handles[0]))
          && handles[0].Shape.Visibility == Visibility.Visible
          && !(handles[0] is NotchHandle))
        {
          _handleInstance.SetHandles(handles);

          // Record and Stop bracket the whole break so the removal and all added pieces undo as a
          // single step.
          Host.UndoRedo.Record();

          try
          {
            // Break based on which type of handle is selected.
            if (IntersectionHandle.Is(_handleInstance.Handle))
            {
              BreakVisualAtIntersectionHandle(_handleInstance.Handle);
            }
            else
            {
              BreakVisualAtHandle(_handleInstance.Handle);
            }
          }
          finally
          {
            Host.UndoRedo.Stop(Resources.BreakUndoHeader);

            // Commit the change, then update our visual handles.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            Host.Dispatcher.BeginInvoke(new Action(RebuildIntersectionHandles));
          }

          return;
        }
      }


      _handleInstance.ClearHandles();

      // If the user didn't click a visual, then return without changing selection state.
      if (_visualInstance.Visual == null) return;

      // If nothing was selected, select the visual 
      if (!Host.Visuals.SelectedInteractable.Any())
      {
        _visualInstance.Visual.IsSelected = true;
        Host.OnSelectedChanged();
        return;
      }

      /* We at least one visual is selected. If the one we clicked on is already selected then
       * break tools do nothing, as it would either have to break a cog or an intersection.
       */
      if (Host.Visuals.SelectedInteractable.Any(v => v == _visualInstance.Visual)) return;

      Host.UndoRedo.Record();
      // Every selected continuous visual is split against the clicked visual; visuals with no
      // intersection are left unchanged.
      BreakVisuals(Host.Visuals.SelectedInteractable, _visualInstance.Visual);
      Host.UndoRedo.Stop(Resources.BreakUndoHeader);

      // Commit the change, then update our visual handles.
      Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
      Host.Dispatcher.BeginInvoke(new Action(RebuildIntersectionHandles));
    }

    private static bool IsNotIntersectionHandle(GeometryHandle handle)
    {
      return !IntersectionHandle.Is(handle);
    }

    private static IEnumerable<GeometryHandle> GetHandlesInBounds(
      IEnumerable<GeometryHandle> handles, Rect bounds)
    {
      return handles.Where(handle => bounds.Contains(handle.Point.ToPoint()));
    }

    private static double GetAngleBetweenLines(
      Point2d point1, Point2d point2, Point2d point3, Point2d point4)
    {
      // The default atan2 is between -π and π.
      var azimuth1 = Math.Atan2(point1.Y - point2.Y, point1.X - point2.X);
      var azimuth2 = Math.Atan2(point3.Y - point4.Y, point3.X - point4.X);

      return azimuth1 - azimuth2;
    }

    private static GeometryHandle FindMinimumAngleFromHandles(
      EntityVisual visual, IEnumerable<GeometryHandle> handles)
    {
      const double PI = Math.PI;

      var angle = double.MaxValue;

      // Keep track of which handle has the smallest angle.
      GeometryHandle result = null;

      foreach (var handle in handles)
      {
        // Find angle between vertex handles and the adjacent points
        var adjacent = visual.GetAdjacentPoints(handle);

        // Handles without adjacent points, such as end points, are never chosen as the sharpest
        // corner.
        if (adjacent == null || adjacent.Length == 0) continue;

        var p1 = handle.Point;
        var p2 = adjacent[0];
        var p3 = adjacent[1];

        // Both lines share the handle point, so this is the turning angle at the vertex; a result
        // above π is folded to 2π minus it so the smaller side is compared.
        var tAngle = Math.Abs(GetAngleBetweenLines(p1, p2, p1, p3));

        if (tAngle > PI) tAngle = PI * 2.0 - tAngle;

        // Keep track of the smallest angle
        if (tAngle < angle)
        {
          angle = tAngle;
          result = handle;
        }
      }

      return result;
    }

    private static bool IsBreakable(GeometryHandle handle)
    {
      return handle.CanBreak;
    }

    private void SearchAndExecute(
      Rect bounds,
      Action<GeometryHandle> predicate,
      Action<EntityVisual> nonePredicate)
    {
      // Convert to world coordinates from screen coordinates.
      var point1 = Host.CanvasManager.GetPosition(bounds.TopLeft);
      var point2 = Host.CanvasManager.GetPosition(bounds.BottomRight);
      var xy1 = new Point(point1.X, point1.Y);
      var xy2 = new Point(point2.X, point2.Y);
      var normalized = new Rect(xy1, xy2);

      var visuals = Host.Visuals.SelectedInteractable.ToList();

      foreach (var visual in visuals)
      {
        // Get handles that are interactive and within the specified view coordinates.
        var handles = GetHandlesInBounds(
          visual.Handles.Where(IsBreakable).Where(IsNotIntersectionHandle), normalized).ToArray();

        // Execute on the single handle in the region, or the one with the smallest angle.
        if (handles.Length == 1)
        {
          predicate.Invoke(handles[0]);
        }
        else if (handles.Length > 1)
        {
          var minHandle = FindMinimumAngleFromHandles(visual, handles);

          if (minHandle != null)
          {
            predicate.Invoke(minHandle);
          }
        }
        else
        {
          // Visuals with no handle in the region get the none action, which clears their preview
          // during live tracking.
          if (nonePredicate != null) nonePredicate.Invoke(visual);
        }
      }
    }

    private GeometryHandle AddPreviewHandle(EntityVisual visual, Point2d position)
    {
      // The preview ring is six units wider than a normal handle so it circles the handle it
      // previews; both sides use the width.
      var size = new Size(GeometryHandle.DefaultSize.Width + 6, GeometryHandle.DefaultSize.Width + 6);
      var shape = MakeEllipse(position, size);

      shape.Fill = Brushes.Transparent;
      shape.Stroke = Brushes.Black;

      var handle = new PreviewHandle(visual, position, shape, size);

      Host.CanvasManager.UpdateHandleDisplay(handle);
      visual.Handles.Add(handle);
      visual.CanvasForHandles.Children.Add(shape);

      return handle;
    }

    private static void RemovePreviewHandle(EntityVisual visual)
    {
      var variables = visual.Handles.Where(PreviewHandle.Is).ToArray();

      foreach (var variable in variables)
      {
        visual.Handles.Remove(variable);
        visual.CanvasForHandles.Children.Remove(variable.Shape);
      }
    }

    private void PresentBreakableHandle(GeometryHandle handle)
    {
      // Present a semi transparent handle for expected change.
      if (_presentedCache.ContainsKey(handle.Visual))
      {
        // The same point is already previewed for this visual, so no new shape is created while
        // the mouse moves.
        if (_presentedCache[handle.Visual].Point == handle.Point)
        {
          return;
        }

        // A visual keeps at most one preview handle; the old one is removed before the new one is
        // cached.
        RemovePreviewHandle(handle.Visual);
      }

      _presentedCache[handle.Visual] = AddPreviewHandle(handle.Visual, handle.Point);
    }

    private void UnpresentBreakableHandle(EntityVisual visual)
    {
      // Remove semi transparent handle for expected change.
      if (!_presentedCache.ContainsKey(visual))
      {
        return;
      }

      RemovePreviewHandle(visual);
      _presentedCache.Remove(visual);
    }

    /// <summary>
    /// The drag must be at least 7 units long and move at least 5 units on both axes, so mostly
    /// horizontal or vertical drags do not open the marquee.
    /// </summary>
    private bool IsValidMarqueeSize(Point point)
    {
      var margin = 5.0;
      var threshold = 7.0;

      // Determine if we should display the marquee
      var screenLen = Host.ClickedPoint - point;
      return screenLen.Length >= threshold
        && (screenLen.X <= -margin || screenLen.X >= margin)
        && (screenLen.Y <= -margin || screenLen.Y >= margin);
    }

    private void MarqueeResize(ProfileData data)
    {
      var point = Host.TrackedPosition;
      if (!IsValidMarqueeSize(point))
      {
        MarqueeCancel(data);
        return;
      }

      if (!_marquee.IsVisible)
      {
        // Mouse capture is taken once, when the marquee first appears, so the drag keeps tracking
        // outside the view.
        Host.CaptureMouseOnView();
        _marquee.Show(Host.ClickedPoint);
      }

      _marquee.Resize(Host.ClickedPoint, point);

      // Search and show previews right away if IsLive.
      if (IsLive)
      {
        SearchAndExecute(
          _marquee.Select(Host.ClickedPoint, point),
          PresentBreakableHandle,
          UnpresentBreakableHandle);
      }
    }

    private void MarqueeCancel(ProfileData data)
    {
      _marquee.Hide();
      Host.ReleaseMouseOnView();
    }

    private void MarqueeSelect(ProfileData data)
    {
      Host.ReleaseMouseOnView();

      if (!Host.Visuals.SelectedInteractable.Any() || !_marquee.IsVisible) return;

      var point = Host.ReleasedPoint;
      var bounds = _marquee.SelectAndHide(Host.ClickedPoint, point);

      // Make sure the marquee is not too small
      if (bounds.Width < 7.0 && bounds.Height < 7.0) return;

      Host.UndoRedo.Record();
      // Unlike a click, the marquee break does not queue a selection refresh or rebuild the
      // intersection handles.
      SearchAndExecute(bounds, BreakVisualAtHandle, null);
      Host.UndoRedo.Stop(Resources.BreakUndoHeader);
    }

    /// <summary>
    /// Gets a list of profiles defined by the given ID.
    /// </summary>
    /// <param name="id">The ID to search for. Cannot be null.</param>
    /// <returns>A sequence of unique profiles. Never returns null.</returns>
    public override IEnumerable<Profile> GetProfiles(string id)
    {
      if (id == LiveTrackId)
      {
        yield return new MouseProfile(LiveTrackId, MouseEvent.MouseMove,
          MouseButtonState.Released, MouseButtonState.Released);
      }
      else if (id == SelectId)
      {
        yield return new MouseProfile(SelectId, MouseEvent.MouseDown,
          MouseButtonState.Pressed, MouseButtonState.Released);
      }
      else if (id == MarqueeResizeId)
      {
        // Ctrl-drag resizes the marquee; releasing either Ctrl key cancels it, and the left button
        // up with Ctrl commits it.
        yield return new ModifierMouseProfile(MarqueeResizeId, MouseEvent.MouseMove,
          MouseButtonState.Pressed, MouseButtonState.Released,
          new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
      }
      else if (id == MarqueeCancelId)
      {
        yield return new KeyProfile(MarqueeCancelId, Key.LeftCtrl, KeyState.Up, false);
        yield return new KeyProfile(MarqueeCancelId, Key.RightCtrl, KeyState.Up, false);
      }
      else if (id == MarqueeSelectId)
      {
        yield return new ModifierMouseProfile(MarqueeSelectId, MouseEvent.MouseUp,
          MouseButton.Left,
          new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
      }
    }

    /// <summary>
    /// Gets a selection action defined by the given ID.
    /// </summary>
    /// <param name="id">The ID to get the action for. Cannot be null.</param>
    /// <returns>The action represented by the given ID. Never returns null.</returns>
    /// <exception cref="InvalidOperationException">No action exists for the ID.</exception>
    public override Action<ProfileData> GetAction(string id)
    {
      if (id == LiveTrackId)
      {
        return LiveTrack;
      }
      else if (id == SelectId)
      {
        return Select;
      }
      else if (id == MarqueeResizeId)
      {
        return MarqueeResize;
      }
      else if (id == MarqueeCancelId)
      {
        return MarqueeCancel;
      }
      else if (id == MarqueeSelectId)
      {
        return MarqueeSelect;
      }

      // Any ID not listed in ActionIds is an error rather than a no-op.
      throw new InvalidOperationException("No action for input id: " + id);
    }

    /// <summary>
    /// Gets all the action IDs that this tool uses.
    /// </summary>
    /// <remarks>
    /// This implementation returns the set of actions IDs defined for break, including:
    /// <see cref="LiveTrackId"/>, <see cref="SelectId"/>, <see cref="MarqueeResizeId"/>,
    /// <see cref="MarqueeCancelId"/>, and <see cref="MarqueeSelectId"/>.
    /// </remarks>
    public override IEnumerable<string> ActionIds
    {
      get
      {
        yield return LiveTrackId;
        yield return SelectId;
        yield return MarqueeResizeId;
        yield return MarqueeCancelId;
        yield return MarqueeSelectId;
      }
    }

    private bool _isLive = true;
    /// <summary>
    /// Gets or sets a boolean for whether or not break previews are live-updating.
    /// </summary>
    public bool IsLive
    {
      get { return _isLive; }
      set { _isLive = value; }
    }

    /// <summary>
    /// Removes the marquee overlay and intersection handles, and restores the
    /// presentation of the remaining handles.
    /// </summary>
    public override void Cleanup()
    {
      // Cleanup undoes the constructor's overlay and handle changes so other tools see the normal
      // handles; preview handles still on visuals are not removed here, only the cache is cleared.
      Host.RemoveOverlay(_marquee.Path);
      RemoveIntersectionHandles();
      ModifyHandlePresentation(false);
      _presentedCache.Clear();

      base.Cleanup();
    }
  }
}
