/*
 * Turns PDF path-construction callbacks into core drawing entities. LineTo and AddBezier add line
 * and Bezier entities to a pending path while the current layer is importing. Each segment starts
 * at the base class's current point, read before the base call moves it. When a painting call
 * (fill, stroke, fill-and-stroke or no-op) ends the path, FinishPath converts the pending segments
 * into circles, polys or lines and adds them to Paths, subject to the active clipping path. A path
 * flagged by NextPathIsClipping replaces the clipping path. PushClippingPath and PopClippingPath
 * save and restore that clipping path on a stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Conversion.Pdf.Dialog;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Conversion.Pdf.Antlr
{
    using Project = Quaneren.Core.Project;
    public class CorePathBuilder : PathBuilder
    {
        /// <summary>
        /// Segments of the path being built. Each reset replaces the list with a new one rather
        /// than clearing it.
        /// </summary>
        private List<Entity> _currentPath;

        public List<Entity> Paths { get; }

        /// <summary>
        /// Current clip region as entities. An empty collection means no clipping, so every
        /// finished path is kept.
        /// </summary>
        private EntityCollection _clippingPath;
        private readonly Stack<EntityCollection> _clippingPathStack;

        private readonly PdfImportOptions _importOptions;
        /// <summary>
        /// Group layer created lazily by SecondaryLayers. All segments added until the next
        /// ClearGroupLayers share this same instance.
        /// </summary>
        private EntityGroupLayer _entityGroupLayer;

        public CorePathBuilder(ImportLayers importLayers, Dictionary<string, PdfLayerItem> layerMap, PdfLayerItem defaultLayer, PdfImportOptions importOptions)
            : base(importLayers, layerMap, defaultLayer)
        {
            _importOptions = importOptions;
            _currentPath = new List<Entity>();
            Paths = new List<Entity>();
            _entityGroupLayer = null;
            _clippingPath = new EntityCollection();
            _clippingPathStack = new Stack<EntityCollection>();
        }

        public override void Reset()
        {
            _currentPath = new List<Entity>();
            Paths.Clear();
            _entityGroupLayer = null;

            _clippingPath = new EntityCollection();
            _clippingPathStack.Clear();

            base.Reset();
        }

        public override void PushClippingPath()
        {
            // Stores a clone so the saved state does not share the live collection.
            _clippingPathStack.Push(_clippingPath.Clone());
        }

        public override void PopClippingPath()
        {
            // Popping an empty stack falls back to an empty collection, meaning no clipping,
            // instead of throwing.
            _clippingPath = _clippingPathStack.Count > 0 ? _clippingPathStack.Pop() : new EntityCollection();
        }

        public override void AddBezier(Point controlPoint1, Point controlPoint2, Point endPoint)
        {
            if (ShouldImportCurrentLayer)
            {
                // Reads _currentPoint before base.AddBezier moves it to endPoint; calling the base
                // first would start the curve at its own end.
                var bezier = new Bezier2d(_currentPoint.X, _currentPoint.Y, controlPoint1.X, controlPoint1.Y,
                    controlPoint2.X, controlPoint2.Y, endPoint.X, endPoint.Y);
                // Curves with arc length up to 0.01 are dropped. The base call below still
                // advances the current point, so the next segment starts at endPoint.
                if (bezier.GetArcLength() > 0.01)
                {
                    // Only Beziers ask for the fiducial layer; lines below pass false and never
                    // get it.
                    var bezierEntity = new BezierEntity(CurrentCoreLayer, SecondaryLayers(true), bezier);
                    _currentPath.Add(bezierEntity);
                }
            }

            base.AddBezier(controlPoint1, controlPoint2, endPoint);
        }

        public override void LineTo(Point point)
        {
            if (ShouldImportCurrentLayer)
            {
                var line = new Line2d(_currentPoint.X, _currentPoint.Y, point.X, point.Y);
                // Lines that IsSinglePoint reports as one point at tolerance 0.01 are dropped,
                // while the current point still moves.
                if (!line.IsSinglePoint(0.01))
                {
                    var lineEntity = new LineEntity(CurrentCoreLayer, SecondaryLayers(false), line);
                    _currentPath.Add(lineEntity);
                }
            }

            base.LineTo(point);
        }

        /// <summary>
        /// Does nothing. Segments reach Paths only through the painting calls that run FinishPath,
        /// so a path still pending here is not added.
        /// </summary>
        public override void Finish()
        {
        }

        /// <summary>
        /// Converts the pending segments even for a no-op path: it is not drawn, but it may still
        /// become the clipping path. The group layer and the clipping flag are reset even when
        /// nothing was pending.
        /// </summary>
        private void FinishPath(bool isNoOp = false)
        {
            if (_currentPath.Count > 0)
            {
                var conversions = PathConversions(_currentPath).ToList();
                if (!isNoOp)
                {
                    if (_clippingPath.Count == 0)
                    {
                        Paths.AddRange(conversions);
                    }
                    else
                    {
                        // With a clip, the whole converted path is kept only if at least one poly
                        // built from it passes clippingPoly.InPolygon; otherwise all of it is
                        // discarded.
                        var poly = _clippingPath.ContinuousEntities.GetPoly(new PositiveDouble(0.01));
                        var clippingPoly = new Poly2d(poly, false);
                        if (new EntityCollection(conversions)
                            .ContinuousEntities.GetPoly(new PositiveDouble(0.01))
                            .Any(p => clippingPoly.InPolygon(p, 0, 0)))
                        {
                            Paths.AddRange(conversions);
                        }
                    }
                }

                // The path becomes the new clip only after the check above, so it is tested
                // against the previous clip. A clipping path that is also painted is both drawn
                // and used as the clip.
                if (NextPathIsClipping)
                {
                    _clippingPath = new EntityCollection(conversions);
                }

                _currentPath = new List<Entity>();
            }

            ClearGroupLayers();
            NextPathIsClipping = false;
        }

        // When the PDF draws a path it gets wrapped in one of these

        public override void FillAndStrokePath(PdfFillRule fillRule)
        {
            FinishPath();
            base.FillAndStrokePath(fillRule);
        }

        public override void FillPath(PdfFillRule fillRule)
        {
            FinishPath();
            base.FillPath(fillRule);
        }

        public override void StrokePath()
        {
            FinishPath();
            base.StrokePath();
        }

        public override void NoOpPath()
        {
            // Passing true converts the path so it can serve as a clip, but adds nothing to Paths.
            FinishPath(true);
            base.NoOpPath();
        }

        public override void StartNewSubPath()
        {
            // Dropping the group layer makes the next segment create a fresh one. Each subpath
            // then gets its own group, while all subpaths still go into the same pending path.
            ClearGroupLayers();
            base.StartNewSubPath();
        }

        public override void CancelCurrentPath()
        {
            // Discards pending segments without converting them. The base also clears
            // NextPathIsClipping, so a cancelled path never becomes a clip.
            _currentPath = new List<Entity>();
            ClearGroupLayers();
            base.CancelCurrentPath();
        }

        private void ClearGroupLayers()
        {
            _entityGroupLayer = null;
        }

        /// <summary>
        /// Example: with GroupPdfPaths on and a fiducial current layer, a Bezier gets [group layer,
        /// fiducial layer] and a line gets only [group layer].
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<Layer> SecondaryLayers(bool canAddFiducialLayer)
        {
            var secondaryLayers = new List<Layer>();
            if (_importOptions.GroupPdfPaths)
            {
                if (_entityGroupLayer == null)
                {
                    _entityGroupLayer = new EntityGroupLayer();
                }

                secondaryLayers.Add(_entityGroupLayer);
            }

            if (canAddFiducialLayer && CurrentLayerIsFiducial)
            {
                secondaryLayers.Add(FiducialLayer.Layer);
            }

            return secondaryLayers.AsReadOnly();
        }

        private IEnumerable<Entity> PathConversions(ICollection<Entity> entities)
        {
            // A path made only of Beziers becomes one circle when CircleFromBeziers returns one.
            // If it returns null, the Beziers go unchanged to the fiducial pass at the end.
            if (entities.All(e => e is BezierEntity))
            {
                var circle =
                    BezierEntity.CircleFromBeziers(entities.Select(e => e as BezierEntity).ToList());
                if (circle != null)
                {
                    // A lone circle needs no grouping, so its group layer is stripped. On a
                    // fiducial layer the circle is also moved to Project.DefaultReferenceLayer.
                    var layers = circle.SecondaryLayers.Where(l => !(l is EntityGroupLayer)).ToList();
                    if (!CurrentLayerIsFiducial)
                    {
                        return new List<Entity>
                        {
                            circle.With(secondaryLayers: layers.AsReadOnly())
                        };
                    }

                    var listWithLayer = new List<Entity>();
                    listWithLayer.Add(circle.With(Project.DefaultReferenceLayer, layers.AsReadOnly()));
                    return listWithLayer;
                }
            }
            else
            {
                var linesList = entities.OfType<LineEntity>().ToList();
                var otherEntities = entities.Except(linesList).ToList();
                // A single line keeps its group layer only when other entities (Beziers) share the
                // path; alone, the group layer is stripped.
                if (linesList.Count == 1)
                {
                    var line = linesList.First();
                    if (otherEntities.Count > 0)
                    {
                        otherEntities.Add(line);
                    }
                    else
                    {
                        var layers = line.SecondaryLayers.Where(l => !(l is EntityGroupLayer)).ToList();
                        otherEntities.Add(line.With(secondaryLayers: layers.AsReadOnly()));
                    }
                }
                else
                {
                    // Two or more lines, or none, are merged by CombineLinesToPolys. A single
                    // resulting poly with nothing else loses its group layer; otherwise every poly
                    // keeps it.
                    var polys = linesList.CombineLinesToPolys();

                    if (otherEntities.Count == 0 && polys.Count == 1)
                    {
                        var polyEntity = polys.First();
                        var layers = polyEntity.SecondaryLayers.Where(l => !(l is EntityGroupLayer)).ToList();
                        otherEntities.Add(polyEntity.With(secondaryLayers: layers.AsReadOnly()));
                    }
                    else
                    {
                        otherEntities.AddRange(polys);
                    }
                }

                // If there were unsupported entities with the fiducial layer set, turn those into fiducial layer entities
                var otherEntitiesFiducial = otherEntities.Where(FiducialLayer.IsUnsupportedEntityWithFiducialLayer).ToList();
                // Matching entities are removed and their fiducial versions appended, so they move
                // to the end of the list.
                otherEntities.RemoveAll(otherEntitiesFiducial.Contains);
                otherEntities.AddRange(otherEntitiesFiducial.Select(entity => FiducialLayer.SetEntityAsFiducial(entity, true)));

                return otherEntities;
            }

            // Reached only when every entity is a Bezier and no circle was found.
            var updatedEntities = new List<Entity>();
            foreach (var entity in entities)
            {
                if (FiducialLayer.IsUnsupportedEntityWithFiducialLayer(entity))
                {
                    updatedEntities.Add(FiducialLayer.SetEntityAsFiducial(entity, true));
                }
                else
                {
                    updatedEntities.Add(entity);
                }
            }

            return updatedEntities;
        }
    }
}
