/*
 * Cuts a pattern into strips along one axis at an ordered list of slice positions and turns each
 * strip into new patterns. The slice list comes from the caller or from one of five static
 * generators chosen by the settings' last slice method. It can then be reshaped by selection,
 * locking and moving; a move goes through NewSlicePositionsForMovedSlice and then
 * WithNewPositions, which builds a new model. PerformSlice walks each adjacent pair of slice
 * lines, clips continuous entities at both lines, builds seam lines and labels from the crossings
 * of cut paths, and splits the strip into islands. It then emits one centered pattern per island.
 * The model listens to its settings' slice-direction event and regenerates slices in place when
 * the direction changes, so Cleanup has to be called when a model is dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Slicer;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Pattern.Tools.Editing;
using Plugin.Slicer.Settings;

namespace Plugin.Slicer.Model
{
  public class SlicerModel : ObservableObject
  {
    /// <summary>
    /// Ordered slice lines. The first and last sit on the pattern's outer bounds, and each adjacent
    /// pair encloses one strip. A model made by With without a new slice list shares this same
    /// instance, and the direction handler clears and refills it in place.
    /// </summary>
    private readonly List<Slice> _slices;
    private readonly Quaneren.Core.Pattern _pattern;
    private readonly SlicerDataContainer _container;
    private readonly ToolCollection _toolCollection;
    /// <summary>
    /// Maps layers to tools. PerformSlice uses it to tell whether an entity's layer cuts, and the
    /// layer properties use it to find the layers of the chosen seam and label tools.
    /// </summary>
    private readonly ToolMap _toolMap;
    /// <summary>
    /// Cached copy of the settings' direction, compared in the handler so slices are only
    /// regenerated on a real change. Vertical means slice positions are X values; horizontal means
    /// Y values.
    /// </summary>
    private AlignmentDirection _sliceDirection;
    private int _slicingProgress;
    #region Constructors

    /// <summary>
    /// Throws when the pattern, the container or its tool references are missing. If no slices are
    /// given, they are generated with the last-used slice method; a generator that returns null
    /// leaves an empty list.
    /// </summary>
    public SlicerModel(Quaneren.Core.Pattern pattern,
      SlicerDataContainer container,
      IEnumerable<Slice> slices)
    {
      _pattern = pattern ?? throw new ArgumentNullException(nameof(pattern));
      _container = container ?? throw new ArgumentNullException(nameof(container));
      if (_container.ToolReferences == null)
        throw new ArgumentNullException();
      _toolCollection = _container.ToolCollectionSource.GetToolCollection();
      _toolMap = new ToolMap(_container.ToolReferences, _toolCollection);
      if (slices == null)
      {
        // Picks the direction from the box bounds before generating. A pattern 300 wide by 120
        // tall gets vertical slice lines, so its strips run across its width. A square pattern
        // gets horizontal lines.
        var bounds = _pattern.GetBoxPerimeterBounds();
        _container.Settings.SliceDirection = bounds.Width > bounds.Height ? AlignmentDirection.Vertical : AlignmentDirection.Horizontal;
      }
      _sliceDirection = _container.Settings.SliceDirection;
      var sliceMethod = GetSliceMethod(_container.Settings.LastSliceMethod);
      // A passed List is used as is, not copied, so the caller and this model share it. Any other
      // sequence is copied into a new list.
      _slices = slices == null
                  ? sliceMethod(pattern, _container.Settings) ?? new List<Slice>()
                  : slices as List<Slice> ?? new List<Slice>(slices);
      // Attached after the direction is written above, so this model does not react to its own
      // initial choice.
      _container.Settings.SliceDirectionChanged += Settings_SliceDirectionChanged;
    }

    /// <summary>
    /// Arguments left null fall back to this model's values. The new model subscribes to the
    /// settings on its own, so this one should get Cleanup once it is replaced.
    /// </summary>
    public SlicerModel With(Quaneren.Core.Pattern pattern = null,
      SlicerDataContainer container = null,
      List<Slice> slices = null)
    {
      return new SlicerModel(pattern ?? _pattern, container ?? _container, slices ?? _slices);
    }

    public override void Cleanup()
    {
      _container.Settings.SliceDirectionChanged -= Settings_SliceDirectionChanged;
      base.Cleanup();
    }

    /// <summary>
    /// Ignores senders that are not SlicerSettings, and events where the direction is unchanged. On
    /// a change, slices are regenerated for the new direction with the last-used method. The list
    /// contents are replaced rather than the list itself, so anyone holding Slices sees the new
    /// lines.
    /// </summary>
    void Settings_SliceDirectionChanged(object sender, System.EventArgs e)
    {
      if (!(sender is SlicerSettings settings))
        return;
      if (settings.SliceDirection != _sliceDirection)
      {
        _sliceDirection = settings.SliceDirection;
        var sliceMethod = GetSliceMethod(_container.Settings.LastSliceMethod);
        var newSlices = sliceMethod(_pattern, _container.Settings);
        // A null result (too many slices) keeps the current slices, as the window's rebuild does.
        if (newSlices == null)
          return;
        _slices.Clear();
        _slices.AddRange(newSlices);
      }
    }

    #endregion
    #region Properties

    public Quaneren.Core.Pattern Pattern => _pattern;
    public ToolCollection ToolCollection => _toolCollection;
    public ToolMap ToolMap => _toolMap;
    public AlignmentDirection SliceDirection => _sliceDirection;

    /// <summary>
    /// Percentage of PerformSlice's work, at most 100. The setter raises the property notification
    /// through Set and also SlicingProgressChanged, the latter on every assignment, even when the
    /// value is the same.
    /// </summary>
    private int SlicingProgress
    {
      get => _slicingProgress;
      set
      {
        Set(() => SlicingProgress, ref _slicingProgress, value);
        OnSlicingProgressChanged();
      }
    }
    public event EventHandler<ProgressChangedEventArgs> SlicingProgressChanged;

    private void OnSlicingProgressChanged()
    {
      SlicingProgressChanged?.Invoke(this, new ProgressChangedEventArgs(_slicingProgress, null));
    }

    #endregion
    #region Slicing

    /// <summary>
    /// Returns the new patterns in strip order. With only two slices, the pattern's own ends, there
    /// is nothing to cut and the list is empty. A cancelled run also returns an empty list instead
    /// of the patterns built so far. onePatternPerSlice keeps each strip whole instead of splitting
    /// it into islands.
    /// </summary>
    public List<Quaneren.Core.Pattern> PerformSlice(CancellationToken cts, bool onePatternPerSlice = false)
    {
      if (_slices.Count == 2)
        return new List<Quaneren.Core.Pattern>();
      var leftSeam = _container.Settings.LeftSeam;
      var rightSeam = _container.Settings.RightSeam;
      // A seam narrower than 0.01 draws its lines on the seam tool's own layer. A wider seam draws
      // them on the slice-line layer, and the seam layer is passed on separately.
      var leftSeamLayer = leftSeam < 0.01 ? LeftSeamLayer : SliceLineLayer;
      var rightSeamLayer = rightSeam < 0.01 ? RightSeamLayer : SliceLineLayer;
      var perPatternEntities = new List<Quaneren.Core.Pattern>();
      // An unnamed pattern uses the resource noun as its prefix. A pattern named "Door" gives the
      // prefix "Door " with a trailing space.
      var patternNamePrefix = _pattern.Name.Length == 0
        ? Properties.Resources.SliceNoun
        : _pattern.Name + " ";
      // sliceNumber is the index of the line that closes the current strip, so strip 1 runs from
      // _slices[0] to _slices[1]. Index 0 only opens the first strip and is skipped.
      var sliceNumber = -1;
      SlicingProgress = 0;
      var totalSteps = _slices.Count * _pattern.Entities.Count;
      var stepCounter = 0;
      foreach (var slice in _slices)
      {
        sliceNumber++;
        if (sliceNumber == 0)
          continue;
        var previousSlice = _slices[sliceNumber - 1];
        // These will hold the entities clipped by the slice lines.
        var entitiesInThisSlice = new List<ContinuousEntity>();
        var discreteEntitiesInThisSlice = new List<DiscreteEntity>();
        var leftSliceIntersections = new List<Point2d>();
        var rightSliceIntersections = new List<Point2d>();

        foreach (var entity in _pattern.Entities)
        {
          if (cts.IsCancellationRequested)
            return new List<Quaneren.Core.Pattern>();
          // Advances once per entity visited, computed in doubles before truncation. For example,
          // step 7 of 40 reports 17.
          SlicingProgress = (int)(100.0 * ++stepCounter / totalSteps);
          switch (entity)
          {
            // Discrete entities are placed by their center only and are never clipped.
            case DiscreteEntity discreteEntity:
            AddDiscreteEntityIfBounded(discreteEntity, previousSlice, slice, discreteEntitiesInThisSlice);
              continue;
            default:
              // Bounds are computed once and reused by every test below.
              var entityBounds = entity.GetBounds();
              if (EntityIsOutsideSlice(entityBounds, previousSlice, slice))
                continue;
              switch (entity)
              {
                case ContinuousEntity ordinaryEntity:
                  // An entity lying along the strip's opening line is left to the previous strip,
                  // where it counts as bounded, so it is not emitted twice. Strip 1 has no
                  // previous strip, so this check starts at strip 2.
                  if (sliceNumber > 1 && EntityIsLineOnSliceLine(entityBounds, previousSlice))
                    continue;
                  // Entities wholly inside the strip are kept intact. The rest cross one or both
                  // lines and are split at the crossings.
                  if (EntityIsBoundedBySlice(entityBounds, slice, previousSlice))
                  {
                    entitiesInThisSlice.Add(ordinaryEntity);
                  }
                  else
                  {
                    // Crossings with the opening line feed the left seam lines, and crossings with
                    // the closing line feed the right ones.
                    var entitySliceIntersections = GetEntitySliceIntersections(ordinaryEntity,
                      previousSlice,
                      entityBounds);
                    var testEntitySliceIntersections = GetEntitySliceIntersections(ordinaryEntity, slice,
                      entityBounds);
                    // Only crossings of entities whose own layer cuts, or whose seam layer cuts,
                    // are recorded for seam lines. Marked and reference entities are still split
                    // but add no seam lines.
                    if (_toolMap[ordinaryEntity.Layer].ProcessType == ProcessType.Cut ||
                      ordinaryEntity.HasSeam && _toolMap[ordinaryEntity.Seam.Layer].ProcessType == ProcessType.Cut)
                    {
                      leftSliceIntersections.AddRange(entitySliceIntersections);
                      rightSliceIntersections.AddRange(testEntitySliceIntersections);
                    }
                    // Union drops points that compare equal, so a point found on both lines splits
                    // the entity only once.
                    var boundedPoints = entitySliceIntersections.Union(testEntitySliceIntersections);
                    // Pieces outside this strip are discarded here. The same source entity is
                    // clipped again when the other strips are processed, so those pieces are
                    // picked up there.
                    var brokenApart = BreakEntityAtPoints(ordinaryEntity, boundedPoints);
                    foreach (var breakPoint in brokenApart)
                    {
                      var breakPointBounds = breakPoint.GetBounds();
                      if (EntityIsBoundedBySlice(breakPointBounds, slice, previousSlice))
                      {
                        if (breakPoint is PolyEntity polyBreakPoint)
                        {
                          // A poly piece with a single point is degenerate and is dropped.
                          if (polyBreakPoint.Points.Count() > 1)
                            entitiesInThisSlice.Add(polyBreakPoint);
                        }
                        else
                        {
                          entitiesInThisSlice.Add(breakPoint);
                        }
                      }
                    }
                  }
                  continue;
              }
              continue;
          }
        }

        if (entitiesInThisSlice.Any() || discreteEntitiesInThisSlice.Any())
        {
        // Add seams and labels where appropriate.
          if (entitiesInThisSlice.Any())
          {
            // Strip 1 gets no left seam lines and the last strip no right seam lines, because
            // their outer edges are the pattern's own bounds.
            var leftSeamLines = sliceNumber <= 1 ? new List<ContinuousEntity>() 
              : SlicerUtilities.SliceLinesAtIntersections(leftSliceIntersections, leftSeamLayer, leftSeam, LeftSeamLayer, false, _sliceDirection).ToList();
            var rightSeamLines = sliceNumber >= _slices.Count - 1 ? new List<ContinuousEntity>() 
              : SlicerUtilities.SliceLinesAtIntersections(rightSliceIntersections, rightSeamLayer, rightSeam, RightSeamLayer, true, _sliceDirection).ToList();
            // Vertical slicing numbers strips left to right by index. Horizontal slicing counts
            // down: with 5 slice lines, strip 1 is numbered 4 and strip 4 is numbered 1.
            var sliceNumberForNameExtension = _sliceDirection == AlignmentDirection.Vertical
              ? sliceNumber
              : _slices.Count - sliceNumber;
            var leftSliceLabel = SlicerUtilities.BuildSliceLabel(_container.Settings.LeftLabel,
              _pattern.Name,
              _container.Settings.AddPatternNameToLeftLabel,
              sliceNumberForNameExtension);
            var rightSliceLabel = SlicerUtilities.BuildSliceLabel(_container.Settings.RightLabel,
              _pattern.Name,
              _container.Settings.AddPatternNameToRightLabel,
              sliceNumberForNameExtension);
            List<List<ContinuousEntity>> sliceIslands;
            // A box-perimeter source or onePatternPerSlice yields one island holding the strip's
            // entities plus every seam line.
            if (onePatternPerSlice || Pattern.PerimeterType == PerimeterType.Box)
            {
              var allEntities = new List<ContinuousEntity>(leftSeamLines);
              allEntities.AddRange(rightSeamLines);
              allEntities.AddRange(entitiesInThisSlice);
              sliceIslands = new List<List<ContinuousEntity>>{allEntities};
            }
            else
            {
              // Seam lines are put in order along the slice line before island finding: by end X
              // ascending for horizontal slicing, by end Y descending for vertical slicing.
              leftSeamLines.Sort((e1, e2) => _sliceDirection != AlignmentDirection.Vertical
                ? e1.End.X.CompareTo(e2.End.X)
                : e2.End.Y.CompareTo(e1.End.Y));
              rightSeamLines.Sort((e1, e2) => _sliceDirection != AlignmentDirection.Vertical
                ? e1.End.X.CompareTo(e2.End.X)
                : e2.End.Y.CompareTo(e1.End.Y));

              sliceIslands = SlicerUtilities.FindIslands(leftSeamLines, rightSeamLines, entitiesInThisSlice);
            }

            // These counters run across all islands of the strip, so labels on one side are
            // numbered 1, 2, 3 in island order. A side with a single seam line uses 0.
            var leftLabelNumber = 1;
            var rightLabelNumber = 1;
            var patternNumber = 1;
            foreach (var sliceCuttable in sliceIslands)
            {
              if (sliceCuttable.Any())
              {
                // checkEntity becomes the island's primary-alignment entity. By default it is the
                // island's first left seam line, else its first right seam line; a replacement
                // made below takes precedence.
                ContinuousEntity checkEntity = null;
                var island = new List<Entity>(sliceCuttable);
                var islandBounds = new EntityCollection(sliceCuttable).GetBounds();
                // Each discrete entity joins the first island whose bounds contain its center. It
                // is removed from the pool so it is not placed twice, and what remains goes to a
                // separate pattern after the islands.
                var discreteEntitiesInIsland = discreteEntitiesInThisSlice.Where(discreteEntity => islandBounds.Contains(discreteEntity.Center)).Cast<Entity>().ToList();
                if (discreteEntitiesInIsland.Any())
                {
                  island.AddRange(discreteEntitiesInIsland);
                  discreteEntitiesInThisSlice.RemoveAll(discreteEntitiesInIsland.Contains);
                }

                foreach (var ordinaryEntity in leftSeamLines)
                {
                  if (sliceCuttable.Contains(ordinaryEntity))
                  {
                    var leftLabelEntityNumber = leftSeamLines.Count <= 1 ? 0 : leftLabelNumber++;
                    if (_container.Settings.IsLabelsAdded)
                      island.Add(SlicerUtilities.LabelForSlice(ordinaryEntity, _container.Settings, leftSliceLabel,
                        leftSeam, LeftLabelLayer, _container.Settings.LeftLabelPlacement, true, leftLabelEntityNumber));
                    if (checkEntity == null)
                      checkEntity = ordinaryEntity;
                  }
                }

                foreach (var ordinaryEntity in rightSeamLines)
                {
                  if (sliceCuttable.Contains(ordinaryEntity))
                  {
                    var rightLabelEntityNumber = rightSeamLines.Count <= 1 ? 0 : rightLabelNumber++;
                    if (_container.Settings.IsLabelsAdded)
                      island.Add(SlicerUtilities.LabelForSlice(ordinaryEntity, _container.Settings, rightSliceLabel,
                        rightSeam, RightLabelLayer, _container.Settings.RightLabelPlacement, false, rightLabelEntityNumber));
                    if (checkEntity == null)
                      checkEntity = ordinaryEntity;
                  }
                }

                // Each seam line that carries its own seam is swapped in the island by
                // ReplacementEntity for four pieces. The first replacement produced becomes the
                // alignment entity.
                ContinuousEntity replacedEntity = null;
                foreach (var ordinaryEntity in leftSeamLines.Concat(rightSeamLines))
                {
                    if (sliceCuttable.Contains(ordinaryEntity) && ordinaryEntity.HasSeam)
                    {
                      var replaceEntity = ReplacementEntity(ordinaryEntity, sliceCuttable, island);
                      if (replacedEntity == null)
                        replacedEntity = replaceEntity;
                    }
                }
                if (replacedEntity != null)
                  checkEntity = replacedEntity;

                // The alignment entity is swapped for the copy returned by AddAlignmentLayer, so
                // the island holds only the copy with the primary alignment layer.
                if (checkEntity != null)
                {
                  var originEntity = checkEntity.AddAlignmentLayer(AlignmentLayer.Primary);
                  island.Remove(checkEntity);
                  island.Add(originEntity);
                }

                // This pattern is built only to measure the island. Its box center, offset by the
                // source location, becomes the new pattern's location, so after CenterEntities the
                // piece stays where it sat. For example, location (10,20) and box center (35,5)
                // give (45,25).
                var thePattern = new Quaneren.Core.Pattern(island, Guid.Empty, PerimeterType.Derived, new PerimeterOptions(true), Quaneren.Core.Pattern.DefaultConstraints);
                var patternCenter = _pattern.Location + thePattern.GetBoxPerimeterBounds().Center;

                // The island number enters the name only when the strip has more than one island;
                // otherwise 0 is passed.
                var patternName = SlicerUtilities.NameForPattern(patternNamePrefix,
                  sliceNumber, sliceIslands.Count <= 1 ? 0 : patternNumber++);

                // Group, perimeter type, constraints, extended properties and all fill colors are
                // copied from the source pattern.
                var slicedPattern = new Quaneren.Core.Pattern(thePattern.CenterEntities(false, false).Entities,
                  _pattern.Group, _pattern.PerimeterType, new PerimeterOptions(true), _pattern.Constraints, _pattern.ExtendedPatternProperties, patternCenter, 0, patternName,
                  false, _pattern.PatternFillColorStyle, _pattern.PatternFillColor, _pattern.QuotaFillColorStyle, _pattern.QuotaFillColor, _pattern.CopyFillColorStyle, _pattern.CopyFillColor);

                if (_container.Settings.PatternNamesEnabled)
                  slicedPattern.Entities.Add(SlicerUtilities.ReferenceTextForPattern(slicedPattern, _container.Settings, patternName, ReferenceLayer));
                // Derived-perimeter pieces are reoriented to a clockwise perimeter. If the derived
                // perimeter is still invalid, the piece falls back to a box perimeter.
                if (_pattern.PerimeterType == PerimeterType.Derived)
                {
                  var fixedEntityPattern = SlicerUtilities.PatternWithClockwisePerimeter(slicedPattern);
                  if (fixedEntityPattern.HasInvalidDerivedPerimeter(out var invalidGroups))
                    fixedEntityPattern = fixedEntityPattern.With(perimeterType: PerimeterType.Box);
                  perPatternEntities.Add(fixedEntityPattern);
                }
                else
                  perPatternEntities.Add(slicedPattern);
              }
            }
          }
          // Discrete entities left outside every island form one box-perimeter pattern per strip,
          // named with zero slice and island numbers. When the strip has no continuous entities,
          // this applies to all of its discrete entities.
          if (discreteEntitiesInThisSlice.Any())
          {
            var discretePattern = new Quaneren.Core.Pattern(discreteEntitiesInThisSlice, Guid.Empty, PerimeterType.Box, new PerimeterOptions(true), Quaneren.Core.Pattern.DefaultConstraints);
            var patternCenter = _pattern.Location + discretePattern.GetBoxPerimeterBounds().Center;
            var patternName = SlicerUtilities.NameForPattern(patternNamePrefix, 0, 0);
            var discreteSlicedPattern = new Quaneren.Core.Pattern(discretePattern.CenterEntities(false, false).Entities, _pattern.Group, PerimeterType.Box, new PerimeterOptions(true), _pattern.Constraints, _pattern.ExtendedPatternProperties, patternCenter, 0,
              patternName, false, _pattern.PatternFillColorStyle, _pattern.PatternFillColor, _pattern.QuotaFillColorStyle, _pattern.QuotaFillColor, _pattern.CopyFillColorStyle, _pattern.CopyFillColor);
            perPatternEntities.Add(discreteSlicedPattern);
          }
        }
      }

      return perPatternEntities;
    }

    /// <summary>
    /// The center is tested on the slicing axis only: Y between the two positions for horizontal
    /// slicing, X for vertical slicing. Any other direction throws.
    /// </summary>
    private void AddDiscreteEntityIfBounded(DiscreteEntity discreteEntity, Slice previousSlice, Slice slice,
      List<DiscreteEntity> discreteEntitiesInThisSlice)
    {
      switch (SliceDirection)
      {
        case AlignmentDirection.Horizontal:
          if (discreteEntity.Center.BetweenY(previousSlice.Position, slice.Position))
          {
            discreteEntitiesInThisSlice.Add(discreteEntity);
            return;
          }
          break;
        case AlignmentDirection.Vertical:
          if (discreteEntity.Center.BetweenX(previousSlice.Position, slice.Position))
          {
            discreteEntitiesInThisSlice.Add(discreteEntity);
            return;
          }
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private bool EntityIsOutsideSlice(RectangularBounds entityBounds, Slice previousSlice, Slice slice)
    {
      switch (SliceDirection)
      {
        case AlignmentDirection.Horizontal:
          return entityBounds.Max.Y < previousSlice.Position - 0.005 &&
            entityBounds.Min.Y > slice.Position + 0.005;
        case AlignmentDirection.Vertical:
          return entityBounds.Max.X < previousSlice.Position - 0.005 &&
            entityBounds.Min.X > slice.Position + 0.005;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// True when both ends of the bounds lie within 0.005 of the slice position on the slicing
    /// axis, meaning the entity lies on that line. For example, position 50 accepts 49.996 through
    /// 50.004.
    /// </summary>
    private bool EntityIsLineOnSliceLine(RectangularBounds entityBounds, Slice slice)
    {
      switch (SliceDirection)
      {
        case AlignmentDirection.Horizontal:
          return entityBounds.Min.BetweenY(slice.Position - 0.005, slice.Position + 0.005) &&
            entityBounds.Max.BetweenY(slice.Position - 0.005, slice.Position + 0.005);
        case AlignmentDirection.Vertical:
          return entityBounds.Min.BetweenX(slice.Position - 0.005, slice.Position + 0.005) &&
            entityBounds.Max.BetweenX(slice.Position - 0.005, slice.Position + 0.005);
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Allows a 0.002 overshoot on each side. For a strip from 50 to 100, bounds from 49.999 to
    /// 100.001 still count as inside, since 100.001 - 0.002 &lt; 100 and 49.999 + 0.002 &gt; 50.
    /// </summary>
    private bool EntityIsBoundedBySlice(RectangularBounds entityBounds, Slice slice, Slice previousSlice)
    {
      switch (SliceDirection)
      {
        case AlignmentDirection.Horizontal:
          return entityBounds.Max.Y - 0.002 < slice.Position &&
                entityBounds.Min.Y + 0.002 > previousSlice.Position;
        case AlignmentDirection.Vertical:
          return entityBounds.Max.X - 0.002 < slice.Position &&
                entityBounds.Min.X + 0.002 > previousSlice.Position;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Swaps a seam line for a version without layer and seam, plus its seam entity moved to the
    /// left seam layer, plus two connecting lines. One line runs from the seam line's start to the
    /// seam entity's start, and the other from the seam entity's end to the seam line's end. Their
    /// layers come from CutLayerAtEndPoint against the island. The seam line is removed from the
    /// pattern's entity list, the four pieces are added, and the layerless copy is returned.
    /// </summary>
    private ContinuousEntity ReplacementEntity(ContinuousEntity sliceConnector, IReadOnlyCollection<ContinuousEntity> island, List<Entity> entitiesForPattern)
    {
      var correspondingEntity = sliceConnector.GetSeamEntity()
          .With(layer: LeftSeamLayer);
      var replacementEntity = sliceConnector.With(layer: null, seam: Seam.EmptySeam);
      var lineIntoIsland = new LineEntity(sliceConnector.Start.CutLayerAtEndPoint(island, _container.ToolReferences),
          sliceConnector.SecondaryLayers,
          sliceConnector.Start,
          correspondingEntity.StartPoint(),
          Seam.EmptySeam,
          dynamicEntities: sliceConnector.DynamicEntities);
      var lineOutOfIsland = new LineEntity(sliceConnector.End.CutLayerAtEndPoint(island, _container.ToolReferences),
          sliceConnector.SecondaryLayers,
          correspondingEntity.EndPoint(),
          sliceConnector.End,
          Seam.EmptySeam,
          dynamicEntities: sliceConnector.DynamicEntities);
      entitiesForPattern.Remove(sliceConnector);
      entitiesForPattern.AddRange(new ContinuousEntity[] { replacementEntity, lineIntoIsland, correspondingEntity, lineOutOfIsland });
      return replacementEntity;
    }

    /// <summary>
    /// Goes through the slices and finds ones that are either too close together or too far apart
    /// </summary>
    /// <returns>A dictionary with -1 for too close, 1 for too far apart</returns>
    public Dictionary<int, int> ValidateSliceSizes()
    {
      var slicesWithIssues = new Dictionary<int, int>();
      // Usable width is the material width less both seams. Only the first strip may add the left
      // seam and only the last strip the right seam, each with a 0.02 tolerance.
      var materialWidth = _container.Settings.MaterialWidth - _container.Settings.LeftSeam - _container.Settings.RightSeam;
      var sliceNumber = -1;
      foreach (var slice in Slices)
      {
        sliceNumber++;
        if (sliceNumber == 0)
          continue;
        // With material 60, seams 2 and 2, and minimum 10: the first strip may reach 58.02, and a
        // middle strip of 56.03 is flagged 1. A strip of 9.97 is below 9.98 and is flagged -1.
        // With only two slices the single strip gets the right seam, because the later check
        // overwrites the first.
        var extraSeamWidth = 0.0;
        if (sliceNumber == 1)
          extraSeamWidth = _container.Settings.LeftSeam;
        if (sliceNumber == Slices.Count - 1)
          extraSeamWidth = _container.Settings.RightSeam;
        var prevPosition = Slices[sliceNumber - 1].Position;
        var sliceWidth = slice.Position - prevPosition;
        if (sliceWidth > materialWidth + extraSeamWidth + 0.02)
          slicesWithIssues.Add(sliceNumber, 1);
        else if (sliceWidth < _container.Settings.MinimumSlice - 0.02)
          slicesWithIssues.Add(sliceNumber, -1);
      }

      return slicesWithIssues;
    }

    /// <summary>
    /// Returns the width of the narrowest slice
    /// </summary>
    public double NarrowestSlice()
    {
      // With fewer than two slices there is no strip, and double.MaxValue is returned.
      var narrowestSlice = double.MaxValue;
      Slice prevSlice = null;
      foreach (var slice in _slices)
      {
        if (prevSlice != null) 
          narrowestSlice = Math.Min(narrowestSlice, Math.Abs(slice.Position - prevSlice.Position));
        prevSlice = slice;
      }

      return narrowestSlice;
    }

    /// <summary>
    /// The two ends are built with true and the interior lines with false. No interior line is
    /// placed within 0.02 of max. For example, min 0, max 100, first 30 and increment 25 give 0,
    /// 30, 55, 80, 100.
    /// </summary>
    private static List<Slice> CreateSlicesWithIncrement(RectangularBounds bounds, AlignmentDirection sliceDirection,
      double firstIncrement, double increment)
    {
      var min = sliceDirection == AlignmentDirection.Vertical ? bounds.Min.X : bounds.Min.Y;
      var max = sliceDirection == AlignmentDirection.Vertical ? bounds.Max.X : bounds.Max.Y;

      var slices = new List<Slice> { new Slice(min, true) };
      for (var sliceValue = min + firstIncrement; sliceValue < max - 0.02; sliceValue += increment)
        slices.Add(new Slice(sliceValue, false));
      slices.Add(new Slice(max, true));
      return slices;
    }

    #region Slice Methods

    /// <summary>
    /// Maps the settings' slice method to its generator, and throws for any value without one. The
    /// Center and CenterPanel generators can return null; callers treat null as no usable slices.
    /// </summary>
    public static Func<Quaneren.Core.Pattern, SlicerSettings, List<Slice>> GetSliceMethod(SliceMethod sliceMethod)
    {
      switch (sliceMethod)
      {
        case SliceMethod.Default:
          return DefaultSlicesForPattern;
        case SliceMethod.Center:
          return CenterSlicesForPattern;
        case SliceMethod.Equal:
          return EqualSlicesForPattern;
        case SliceMethod.Minimum:
          return MinimumSlicesForPattern;
        case SliceMethod.CenterPanel:
          return CenterPanelForPattern;
        default:
          throw new InvalidEnumArgumentException("Unknown slice method in SlicerModel.GetSliceMethod");
      }
    }

    /// <summary>
    /// Targets the midpoint between usable material width and minimum slice, then spreads that
    /// evenly. With length 200, material 60, seams 2 and 2, and minimum 10: half of 56 + 10 is 33,
    /// floor(200 / 33) is 6, the width is 33.33, and the result is 7 lines. A length below that
    /// midpoint divides by zero, giving an infinite width and only the two end lines.
    /// </summary>
    public static List<Slice> EqualSlicesForPattern(Quaneren.Core.Pattern pattern, SlicerSettings settings)
    {
      RectangularBounds bounds = pattern.GetBounds();
      double length = settings.SliceDirection == AlignmentDirection.Vertical ? bounds.Width : bounds.Height;
      var materialWidth = settings.MaterialWidth - settings.LeftSeam - settings.RightSeam;
      var minimumSlice = settings.MinimumSlice;
      var equalSliceWidth = length / Math.Floor(length / ((materialWidth + minimumSlice) / 2));
      return CreateSlicesWithIncrement(bounds, settings.SliceDirection, equalSliceWidth, equalSliceWidth);
    }

    /// <summary>
    /// Uses the fewest equal strips that each fit the usable width. A length of 200 over a usable
    /// 56 needs ceil(3.57) = 4 strips of 50, so the lines are 0, 50, 100, 150, 200.
    /// </summary>
    public static List<Slice> MinimumSlicesForPattern(Quaneren.Core.Pattern pattern, SlicerSettings settings)
    {
      RectangularBounds bounds = pattern.GetBounds();
      var materialWidth = settings.MaterialWidth - settings.LeftSeam - settings.RightSeam;
      var length = settings.SliceDirection == AlignmentDirection.Vertical ? bounds.Width : bounds.Height;

      var equalSliceWidth = length / Math.Ceiling(length / materialWidth);
      return CreateSlicesWithIncrement(bounds, settings.SliceDirection, equalSliceWidth, equalSliceWidth);
    }

    /// <summary>
    /// The first strip is one seam wider because it absorbs the left seam. With a default of 40,
    /// minimum 10, material 60 and seams 2 and 2, a length of 200 gives 0, 42, 82, 122, 162, 200.
    /// </summary>
    public static List<Slice> DefaultSlicesForPattern(Quaneren.Core.Pattern pattern, SlicerSettings settings)
    {
      RectangularBounds bounds = pattern.GetBounds();

      var length = settings.SliceDirection == AlignmentDirection.Vertical ? bounds.Width : bounds.Height;

      if (length <= settings.MaterialWidth + 0.01)
      // whole pattern fits in one piece
        return new List<Slice> { new Slice(settings.SliceDirection == AlignmentDirection.Vertical ? bounds.Min.X : bounds.Min.Y, true),
                               new Slice(settings.SliceDirection == AlignmentDirection.Vertical ? bounds.Max.X : bounds.Max.Y, true) };

      var nominalSlice = Math.Max(settings.MinimumSlice, settings.DefaultSlice);
      nominalSlice = Math.Min(nominalSlice, settings.MaterialWidth - settings.LeftSeam - settings.RightSeam);
      var firstSlice = nominalSlice + settings.LeftSeam;

      if (nominalSlice <= 0)
        nominalSlice = settings.MinimumSlice;

      var slices = CreateSlicesWithIncrement(bounds, settings.SliceDirection, firstSlice, nominalSlice);

      // With a length of 130, the lines are 0, 42, 82, 122, 130 and the last strip is 8. The last
      // two strips span 48, which is at least 20, so 122 moves to 120 to make the last strip
      // exactly the minimum.
      var lastSliceWidth = slices[slices.Count - 1].Position - slices[slices.Count - 2].Position;

      if (slices.Count >= 3 && lastSliceWidth < settings.MinimumSlice)
      {
        // last slice is too narrow; combine with the last slice if that doesn't result in something too wide
        var lastTwoSlicesWidth = slices[slices.Count - 1].Position - slices[slices.Count - 3].Position;
        if (lastTwoSlicesWidth < 2 * settings.MinimumSlice)
        {
          if (lastTwoSlicesWidth < settings.MaterialWidth)
            slices.RemoveAt(slices.Count - 2);
        }
        else
        {
          // combine slices to make final slice the correct width
          slices[slices.Count - 2].Position = slices[slices.Count - 1].Position - settings.MinimumSlice;
        }
      }

      return slices;
    }

    /// <summary>
    /// Places lines symmetrically about the middle of the pattern, with one line on the center.
    /// With start 0, length 200 and nominal 40: floor(100 / 40) is 2, the first interior line is
    /// 100 - 80 = 20, and the lines are 0, 20, 60, 100, 140, 180, 200. A pattern that fits the
    /// material width gets only its two end lines.
    /// </summary>
    public static List<Slice> CenterSlicesForPattern(Quaneren.Core.Pattern pattern, SlicerSettings settings)
    {
      var slices = new List<Slice>();
      RectangularBounds bounds = pattern.GetBounds();

      var start = settings.SliceDirection == AlignmentDirection.Vertical ? bounds.Min.X : bounds.Min.Y;
      var end = settings.SliceDirection == AlignmentDirection.Vertical ? bounds.Max.X : bounds.Max.Y;
      var length = settings.SliceDirection == AlignmentDirection.Vertical ? bounds.Width : bounds.Height;

      var nominalSlice = Math.Max(settings.MinimumSlice, settings.DefaultSlice);
      nominalSlice = Math.Min(nominalSlice, settings.MaterialWidth - settings.LeftSeam - settings.RightSeam);
      if (nominalSlice < 0 || end/nominalSlice > SlicerSettings.MaximumSliceCount)
        return null; // No valid slices

      slices.Add(new Slice(start, true));
      if (length > settings.MaterialWidth + 0.01)
      {
        var firstSlice = length / 2 + start;
        var firstPosition = Math.Floor(length / 2 / nominalSlice);
        var mid = firstSlice - firstPosition * nominalSlice;
        while (mid < end)
        {
          slices.Add(new Slice(mid, false));
          mid += nominalSlice;
        }
      }
      slices.Add(new Slice(end, true));

      // With five or more lines and a first strip below the minimum, the two end strips are fixed
      // together. If the first two strips together are under twice the minimum and under the
      // material width, the first and last interior lines are removed; otherwise the first and
      // last strips are set to exactly the minimum.
      var lastSliceWidth = slices[1].Position - slices[0].Position;

      if (slices.Count >= 5 && lastSliceWidth < settings.MinimumSlice)
      {
        // first slice is too narrow; combine with the second slice if that doesn't result in something too wide
        var firstTwoSlicesWidth = slices[2].Position - slices[0].Position;
        if (firstTwoSlicesWidth < 2*settings.MinimumSlice)
        {
          if (firstTwoSlicesWidth < settings.MaterialWidth)
          {
            slices.RemoveAt(1);
            slices.RemoveAt(slices.Count - 2);
          }
        }
        else
        {
          // combine slices to make first and final slices the correct width
          slices[1].Position = slices[0].Position + settings.MinimumSlice;
          slices[slices.Count - 2].Position = slices[slices.Count - 1].Position - settings.MinimumSlice;
        }
      }
      return slices;
    }

    /// <summary>
    /// Like the center method, but the middle strip is centered instead of a line. With start 0,
    /// length 220 and nominal 40: the first candidate is 90, floor(90 / 40) is 2, so the lines are
    /// 0, 10, 50, 90, 130, 170, 210, 220, and 90 to 130 sits on the center at 110.
    /// </summary>
    public static List<Slice> CenterPanelForPattern(Quaneren.Core.Pattern pattern, SlicerSettings settings)
    {
      var slices = new List<Slice>();
      RectangularBounds bounds = pattern.GetBounds();

      var start = settings.SliceDirection == AlignmentDirection.Vertical ? bounds.Min.X : bounds.Min.Y;
      var end = settings.SliceDirection == AlignmentDirection.Vertical ? bounds.Max.X : bounds.Max.Y;
      var length = settings.SliceDirection == AlignmentDirection.Vertical ? bounds.Width : bounds.Height;

      var nominalSlice = Math.Max(settings.MinimumSlice, settings.DefaultSlice);
      nominalSlice = Math.Min(nominalSlice, settings.MaterialWidth - settings.LeftSeam - settings.RightSeam);
      if (nominalSlice < 0 || end / nominalSlice > SlicerSettings.MaximumSliceCount)
        return null; // No valid slices

      slices.Add(new Slice(start, true));
      if (length > settings.MaterialWidth + 0.01)
      {
        var firstSlice = length / 2 + start - nominalSlice/2;
        var firstPosition = Math.Floor((firstSlice - start) / nominalSlice);
        var mid = firstSlice - firstPosition * nominalSlice;
        while (mid < end)
        {
          slices.Add(new Slice(mid, false));
          mid += nominalSlice;
        }
      }
      slices.Add(new Slice(end, true));

      var lastSliceWidth = slices[1].Position - slices[0].Position;

      if (slices.Count >= 5 && lastSliceWidth < settings.MinimumSlice)
      {
        // first slice is too narrow; combine with the second slice if that doesn't result in something too wide
        var firstTwoSlicesWidth = slices[2].Position - slices[0].Position;
        if (firstTwoSlicesWidth < 2*settings.MinimumSlice)
        {
          if (firstTwoSlicesWidth < settings.MaterialWidth)
          {
            slices.RemoveAt(1);
            slices.RemoveAt(slices.Count - 2);
          }
        }
        else
        {
          // combine slices to make first and final slices the correct width
          slices[1].Position = slices[0].Position + settings.MinimumSlice;
          slices[slices.Count - 2].Position = slices[slices.Count - 1].Position - settings.MinimumSlice;
        }
      }
      return slices;
    }

    #endregion

    #endregion
    #region Manual Slicing

    /// <summary>
    /// Returns positions for every slice without touching the model; WithNewPositions applies them.
    /// End slices never move, moves under 0.01 are ignored, and nothing moves when the neighbours
    /// leave no room for two minimum strips. The target is clamped to keep a minimum strip beside
    /// the next neighbour. Slack is then summed over the strips behind the move, until a locked,
    /// read-only, end or out-of-bounds slice. The moved slice drags trailing slices along once a
    /// strip behind it would exceed the usable width.
    /// </summary>
    public List<double> NewSlicePositionsForMovedSlice(Slice movedSlice, double newPosition, double leftBound, double rightBound)
    {
      var newPositions = _slices.Select(slice => slice.Position).ToList();
      var indexOfMovedSlice = _slices.IndexOf(movedSlice);
      if (indexOfMovedSlice <= 0 || indexOfMovedSlice == _slices.Count - 1)
        return newPositions; // protect the ends

      if (Math.Abs(newPosition - _slices[indexOfMovedSlice].Position) < 0.01)
        return newPositions;

      if (newPositions[indexOfMovedSlice - 1] + _container.Settings.MinimumSlice >
        newPositions[indexOfMovedSlice + 1] - _container.Settings.MinimumSlice)
        return newPositions;

      var direction = newPosition < newPositions[indexOfMovedSlice] ? -1 : 1;

      if (direction == -1)
        newPosition = Math.Max(newPosition, newPositions[indexOfMovedSlice - 1] + _container.Settings.MinimumSlice);
      else
        newPosition = Math.Min(newPosition, newPositions[indexOfMovedSlice + 1] - _container.Settings.MinimumSlice);
      var patternWidth = _container.Settings.MaterialWidth - _container.Settings.LeftSeam - _container.Settings.RightSeam; // we will subtract off the seams
      var sliceRoom = 0.0;
      var i = indexOfMovedSlice;

      while (i > 0 && i < _slices.Count - 1 && !_slices[i].IsLocked && !_slices[i].IsReadOnly && 
             _slices[i].Position >= leftBound && _slices[i].Position <= rightBound)
      {
        var currentSize = Math.Abs(_slices[i].Position - _slices[i - direction].Position);
        var widthAdjustment = WidthAdjustment(i, direction);
        sliceRoom += patternWidth + widthAdjustment - currentSize;
        i -= direction;
      }
      var roomToMove = Math.Min(sliceRoom, Math.Abs(newPosition - movedSlice.Position));
      var movedRoom = 0.0;
      var j = indexOfMovedSlice;
      while (j > 0 && j < _slices.Count - 1 && !_slices[j].IsLocked && !_slices[j].IsReadOnly && movedRoom < roomToMove)
      {
        newPositions[j] += (roomToMove - movedRoom) * direction;
        var widthAdjustment = WidthAdjustment(j, direction);
        movedRoom += patternWidth + widthAdjustment - Math.Abs(_slices[j].Position - _slices[j - direction].Position);
        j -= direction;
      }
      return newPositions;
    }

    /// <summary>
    /// Lets the first strip grow by the left seam when the move widens it, and the last strip by
    /// the right seam, matching the allowance in ValidateSliceSizes.
    /// </summary>
    private double WidthAdjustment(int sliceNumber, int direction)
    {
      var widthAdjustment = 0.0;
      if (sliceNumber == 1 && direction > 0)
        widthAdjustment = _container.Settings.LeftSeam;
      if (sliceNumber == _slices.Count - 2 && direction < 0)
        widthAdjustment = _container.Settings.RightSeam;
      return widthAdjustment;
    }

    /// <summary>
    /// A count mismatch returns this model unchanged. The existing Slice objects are reused with
    /// their positions overwritten, so the positions change in this model too, and the returned
    /// model holds a new list of the same objects.
    /// </summary>
    public SlicerModel WithNewPositions(List<double> positions)
    {
      if (_slices.Count != positions.Count)
        return this;
      var newSlices = new List<Slice>();
      for (var i = 0; i < positions.Count; i++)
      {
        var slice = _slices[i];
        slice.Position = positions[i];
        newSlices.Add(slice);
      }

      return With(slices: newSlices);
    }

    #endregion
    #region Utilities

    public List<Slice> Slices => _slices;

    /// <summary>
    /// Seam lines may use reference, cut or mark tools, while labels and slice lines use only
    /// reference or mark tools. The settings' tool numbers index into these filtered lists.
    /// </summary>
    public IEnumerable<Tool> AvailableSeamTools => _toolCollection.Where(tool => tool.ProcessType == ProcessType.Reference || 
                                                                                 tool.ProcessType == ProcessType.Cut
                                                                                 || tool.ProcessType == ProcessType.Mark);
    public IEnumerable<Tool> AvailableLabelTools => _toolCollection.Where(tool => tool.ProcessType == ProcessType.Reference || 
                                                                                  tool.ProcessType == ProcessType.Mark);
    /// <summary>
    /// Null when no layer is named "Reference".
    /// </summary>
    public Layer ReferenceLayer => ToolMap.Keys.FirstOrDefault(l => l.Name == "Reference");

    /// <summary>
    /// The settings store an index into the filtered tool list, which is rebuilt on every access.
    /// An index past the list's end throws.
    /// </summary>
    private Layer SliceLineLayer => ToolMap.GetLayer(AvailableLabelTools.ToList()[_container.Settings.SliceLineTool]);

    private Layer LeftSeamLayer => ToolMap.GetLayer(AvailableSeamTools.ToList()[_container.Settings.LeftSeamTool]);

    private Layer RightSeamLayer => ToolMap.GetLayer(AvailableSeamTools.ToList()[_container.Settings.RightSeamTool]);

    private Layer LeftLabelLayer => ToolMap.GetLayer(AvailableLabelTools.ToList()[_container.Settings.LeftLabelTool]);

    private Layer RightLabelLayer => ToolMap.GetLayer(AvailableLabelTools.ToList()[_container.Settings.RightLabelTool]);

    /// <summary>
    /// Slices not in this model's list are ignored.
    /// </summary>
    public void ToggleSliceSelection(Slice slice)
    {
      var index = _slices.IndexOf(slice);
      if (index < 0)
        return;
      _slices[index].IsSelected = !_slices[index].IsSelected;
    }

    public void DeselectAllSlices()
    {
      foreach (var slice in _slices)
      {
        slice.IsSelected = false;
      }
    }

    public void LockSelectedSlices()
    {
      foreach (var slice in _slices.Where(s => s.IsSelected))
      {
        slice.IsLocked = true;
      }
    }

    public void UnlockSelectedSlices()
    {
      foreach (var slice in _slices.Where(s => s.IsSelected))
      {
        slice.IsLocked = false;
      }
    }

    /// <summary>
    /// Flips the lock on whatever slice is passed, whether or not it is in this model's list.
    /// </summary>
    public void ToggleSliceLock(Slice slice)
    {
      slice.IsLocked = !slice.IsLocked;
    }

    #endregion

    /// <summary>
    /// Intersects the entity with a line through the slice position and merges points closer than
    /// 0.001.
    /// </summary>
    private List<Point2d> GetEntitySliceIntersections(ContinuousEntity continuousEntity, Slice slice, RectangularBounds entityBounds)
    {
      var sliceLine = CreateIntersectionLine(continuousEntity, slice, entityBounds);
      return continuousEntity.GetIntersectionPoints(sliceLine, 0.001).ToList().RemoveOverlappingPoints(0.001, 1).ToList();
    }

    /// <summary>
    /// The line reaches 1 unit past the entity's bounds at each end, so crossings at the very edges
    /// of the bounds are still found.
    /// </summary>
    private LineEntity CreateIntersectionLine(ContinuousEntity continuousEntity, Slice slice, RectangularBounds entityBounds)
    {
      switch (SliceDirection)
      {
        case AlignmentDirection.Horizontal:
          return new LineEntity(
            continuousEntity.Layer, continuousEntity.SecondaryLayers, new Point2d(entityBounds.Max.X + 1, slice.Position),
            new Point2d(entityBounds.Min.X - 1, slice.Position), null, new DynamicEntityCollection().AsReadOnly());
        case AlignmentDirection.Vertical:
          return new LineEntity(
            continuousEntity.Layer, continuousEntity.SecondaryLayers, new Point2d(slice.Position, entityBounds.Max.Y + 1),
            new Point2d(slice.Position, entityBounds.Min.Y - 1), null, new DynamicEntityCollection().AsReadOnly());
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Tries curve, line, poly and rectangle breaking in turn; a rectangle is broken as its poly
    /// form. The first non-null result is used, and when none applies the entity is returned whole
    /// as a single piece.
    /// </summary>
    internal static IEnumerable<ContinuousEntity> BreakEntityAtPoints(ContinuousEntity continuousEntity,
                                                    IEnumerable<Point2d> entityIntersections)
    {
      var breakEntities = continuousEntity.As<CurveEntity, IEnumerable<ContinuousEntity>>(e =>
          BreakTool.BreakEntityAtPoints(e, entityIntersections)?.Cast<ContinuousEntity>())
        ?? continuousEntity.As<LineEntity, IEnumerable<ContinuousEntity>>(e =>
          BreakTool.BreakEntityAtPoints(e, entityIntersections)?.Cast<ContinuousEntity>())
        ?? continuousEntity.As<PolyEntity, IEnumerable<ContinuousEntity>>(e =>
          BreakTool.BreakEntityAtPoints(e, entityIntersections)?.Cast<ContinuousEntity>())
        ?? continuousEntity.As<RectangleEntity, IEnumerable<ContinuousEntity>>(e =>
          BreakTool.BreakEntityAtPoints(e.AsPoly, entityIntersections)?.Cast<ContinuousEntity>());
      return breakEntities ?? new[] { continuousEntity };
    }
  }
}
