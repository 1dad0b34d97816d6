/*
 * Reorders a conveyer frame so that all non-cut work comes before cut work. Figures from every
 * group are split into a tagged list and an exploded list by the process type the tool map gives
 * each layer. Each list is wrapped in a temporary single-group ConveyerFrame and sorted by the
 * inherited nearest-neighbour column sort, and the cut pass starts where the first pass ended.
 * Both results are joined into one group of a new ConveyerFrame that keeps the input's frame
 * width, advance distance and sorting options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting.Sorting.Collections;

namespace Quaneren.Core.Plotting.Sorting.Sorters;

[DataContract(Namespace = "http://fabrication.example/xml/plotting")]
[Obfuscation(Exclude = true)]
public class ConveyerNearestNeighborSingleColumnSorter : NearestNeighborSingleColumnSorter
{
    /// <summary>
    /// Tool map set at construction; only it decides which list a layer goes to and whether an
    /// untagged entity is dropped, while the map given to Sort is just forwarded to the base sort.
    /// </summary>
    private readonly ToolMap _toolMap;

    /// <summary>
    /// The base column width is the smaller of the two values: a column width of 500 with a bite
    /// size of 200 gives columns 200 wide.
    /// </summary>
    public ConveyerNearestNeighborSingleColumnSorter(PositiveDouble columnWidth, PositiveDouble nestTargetBiteSize, ToolMap toolMap) : base(columnWidth > nestTargetBiteSize ? nestTargetBiteSize : columnWidth)
    {
        _toolMap = toolMap;
    }

    public override TablePass<Entity> Sort(TablePass<Figure> tablePass, Point2d startPoint, ToolMap toolMap)
    {
        // Only conveyer frames are accepted, because their frame width and advance distance are
        // needed to rebuild the temporary and final frames.
        if (tablePass is not ConveyerFrame<Figure> conveyerFrame) throw new Exception("Incorrect object passed to conveyer sort");
        NonnegativeDouble frameWidth = conveyerFrame.FrameWidth;
        NonnegativeDouble advanceDistance = conveyerFrame.AdvanceDistance;
         
        List<PatternElements<Figure>> taggedFigures = new List<PatternElements<Figure>>();
        List<PatternElements<Figure>> explodedFigures = new List<PatternElements<Figure>>(); // Explode cut off lines

        foreach (PatternGroupingList<Figure> group in conveyerFrame)
        {
            foreach (PatternElements<Figure> collection in group)
            {
                // A single element holding exactly one entity is routed here only if it is
                // exploded or shares the cut-off line pattern's name; any other single-entity
                // element falls through to the checks below.
                if (collection.Count == 1 && collection[0].Entities.Count == 1) //make sure only to take line entities
                {
                    if (collection[0].PatternInfo.IsExploded || collection[0].PatternInfo.PatternName == PlotPatternInfo.CutOffLinePatternInfo.PatternName)
                    {
                        //This should break it into two passes, the last one being cutting. 
                        var entity = collection[0].Entities[0];
                        //check if tagged just in case
                        if (!_toolMap.ContainsKey(entity.Layer))
                        {
                            // An entity whose layer has no tool entry goes into neither list and
                            // so is missing from the result.
                            continue;
                        }

                        if (_toolMap[entity.Layer].GetTrueTool.ProcessType == ProcessType.Cut)
                        {
                            explodedFigures.Add(collection);
                            continue;
                        }
                        taggedFigures.Add(collection);
                        continue;
                    }
                }

                // An exploded element with no direct entities but with internals is split entity
                // by entity: cut-layer entities form one new figure in the exploded list, other
                // tagged entities form one in the tagged list, and entities on unmapped layers are
                // discarded.
                if (collection.Count == 1 && collection[0].Entities.Count == 0 && collection[0].PatternInfo.IsExploded && collection[0].HasInternals)
                {
                    //split the internal entities as well.
                    List<Entity> internalEntities = new List<Entity>();
                    List<Entity> explodedInternalEntities = new List<Entity>();
                    foreach (Entity entity in collection[0].InternalEntities)
                    {
                        if (_toolMap.ContainsKey(entity.Layer))
                        {
                            //check if tagged just in case
                            if (_toolMap[entity.Layer].GetTrueTool.ProcessType == ProcessType.Cut)
                            {
                                explodedInternalEntities.Add(entity);
                            }
                            else
                            {
                                internalEntities.Add(entity);
                            }
                        }
                    }
                    if (internalEntities.Any())
                    {
                        var figure = Figure.BuildInternals(collection.PatternInfo, new EntityCollection(internalEntities),collection[0].SortingOptions, _toolMap );
                        taggedFigures.Add(new FigureCollection(collection.PatternInfo, new List<Figure> { figure }));
                    }

                    if (explodedInternalEntities.Any())
                    {
                        var figure = Figure.BuildInternals(collection.PatternInfo, new EntityCollection(explodedInternalEntities), collection[0].SortingOptions, _toolMap);

                        explodedFigures.Add(new FigureCollection(collection.PatternInfo, new List<Figure> { figure }));
                    }
                }
                else if (collection[0].Entities.Count >= 1 || collection[0].Internals.Count >= 1)
                {
                    taggedFigures.Add(collection);
                }
            }
        }
        //Do the tagged figures first
          
        var orderedTaggedEntities = new List<PatternElements<Entity>>();
        if (taggedFigures.Any())
        {
            PatternGroupingList<Figure> taggedGroup = new PatternGroupingList<Figure>(taggedFigures, conveyerFrame.SortingOptions);
            ConveyerFrame<Figure> taggedTablePass = new ConveyerFrame<Figure>(new List<PatternGroupingList<Figure>> { taggedGroup }, frameWidth, advanceDistance, conveyerFrame.SortingOptions);

            orderedTaggedEntities = new List<PatternElements<Entity>>(base.Sort(taggedTablePass, startPoint, toolMap).CopyFragments);
            if (orderedTaggedEntities.Any() && orderedTaggedEntities[0].Count > 0)
            {
                // The cut pass begins at the end of the last sorted entity only when that entity
                // is continuous; otherwise it starts from the original start point.
                if (orderedTaggedEntities.Last().Last() is ContinuousEntity polylineEntity1)
                {
                    startPoint = polylineEntity1.End;
                }
            }
        }

        if (explodedFigures.Any())
        {
            PatternGroupingList<Figure> exGroup = new PatternGroupingList<Figure>(explodedFigures, conveyerFrame.SortingOptions);
            ConveyerFrame<Figure> exTablePass = new ConveyerFrame<Figure>(new List<PatternGroupingList<Figure>> { exGroup }, frameWidth, advanceDistance, conveyerFrame.SortingOptions);

            var orderedExEntities = new List<PatternElements<Entity>>(base.Sort(exTablePass, startPoint, toolMap).CopyFragments);
            // Cut work is appended after tagged work, so when both lists are non-empty cutting
            // comes last.
            orderedTaggedEntities.AddRange(orderedExEntities);
        }


        // All ordered elements end up in a single group, so the input's group structure is not
        // kept.
        PatternGroupingList<Entity> finalGroup = new PatternGroupingList<Entity>(orderedTaggedEntities, conveyerFrame.SortingOptions);
        return new ConveyerFrame<Entity>(new List<PatternGroupingList<Entity>> { finalGroup }, frameWidth, advanceDistance, conveyerFrame.SortingOptions);
    }
}
