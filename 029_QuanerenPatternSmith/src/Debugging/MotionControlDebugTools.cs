/*
 * Takes the selected pattern of the active project document and runs its entities through the
 * motion-control element generator. It then adds copies of the pattern back to the project so the
 * results can be compared side by side. Core beziers are converted to motion-control beziers for
 * subdivision, and the resulting elements are converted back into core entities on a layer whose
 * name contains "Mark". Each command reads the active document when it runs, so the class keeps no
 * state beyond the window context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.CommandWpf;

using CoreElement = Quaneren.Core.Entities.Entity;
using CoreBezier = Quaneren.Core.Geometry.Bezier2d;
using CoreArc = Quaneren.Core.Geometry.Arc2d;
using CoreLine = Quaneren.Core.Geometry.Line2d;
using Core = Quaneren.Core;

using MotionControl = Quaneren.MotionControl.Engine;
using MotionElement = Quaneren.MotionControl.Engine.Elements.Element;
using MotionBezier = Quaneren.MotionControl.Engine.Elements.Bezier;
using MotionArc = Quaneren.MotionControl.Engine.Elements.Arc;
using MotionLine = Quaneren.MotionControl.Engine.Elements.Line;
using MotionPoint = Quaneren.MotionControl.Engine.Elements.Point;
using ElementGeneration = Quaneren.MotionControl.Engine.ElementGeneration;
using ProjectDocument = Quaneren.PatternSmith.ProjectEditing.ProjectDocument;

namespace Quaneren.PatternSmith.Debugging
{
    /// <summary>
    /// Exposes the debug commands for binding; all work happens when a command executes.
    /// </summary>
    public sealed class MotionControlDebugTools
    {
        private readonly MainWindowContext _context;
        public MotionControlDebugTools(MainWindowContext context) => _context = context;

        #region Conversion methods

        /// <summary>
        /// Copies the four control points into a motion-control bezier, passing zero for both
        /// trailing arguments.
        /// </summary>
        private static MotionBezier ToBezier(CoreBezier bezier2d)
        {
            var start = new MotionPoint(bezier2d.Start.X, bezier2d.Start.Y);
            var p1 = new MotionPoint(bezier2d.StartHandle.X, bezier2d.StartHandle.Y);
            var p2 = new MotionPoint(bezier2d.EndHandle.X, bezier2d.EndHandle.Y);
            var end = new MotionPoint(bezier2d.End.X, bezier2d.End.Y);

            return new MotionBezier(start, p1, p2, end, 0, 0);
        }

        /// <summary>
        /// Maps the control points back in start, start handle, end handle, end order, the same
        /// order ToBezier reads them.
        /// </summary>
        private static CoreBezier ToBezier2d(MotionBezier bezier)
        {
            var start = ToPoint2d(bezier.Start);
            var p1 = ToPoint2d(bezier.StartHandle);
            var p2 = ToPoint2d(bezier.EndHandle);
            var end = ToPoint2d(bezier.End);

            return new CoreBezier(start.X, start.Y, p1.X, p1.Y, p2.X, p2.Y, end.X, end.Y);
        }

        private static CoreLine ToLine2d(MotionLine line)
        {
            var start = ToPoint2d(line.Start);
            var end = ToPoint2d(line.End);

            return new CoreLine(start, end);
        }

        /// <summary>
        /// Center, radius, start angle and sweep are passed straight through with no unit
        /// conversion.
        /// </summary>
        private static CoreArc ToArc2d(MotionArc arc)
        {
            var center = ToPoint2d(arc.Center);

            return new CoreArc(center, arc.Radius, arc.StartAngle, arc.Sweep);
        }

        private static Point2d ToPoint2d(MotionPoint point)
        {
            return new Point2d(point.X, point.Y);
        }

        /// <summary>
        /// Wraps a motion element as a core entity on the given layer, with the default secondary
        /// layers, an empty seam and no dynamic entities.
        /// </summary>
        private static CoreElement ToCoreEntity(MotionElement element, Layer layer)
        {
            switch (element)
            {
                case MotionBezier bezier:
                    return new BezierEntity(layer, Core::Project.DefaultSecondaryLayers, ToBezier2d(bezier), Seam.EmptySeam,
                        new List<DynamicEntity>().AsReadOnly());

                case MotionLine line:
                    return new LineEntity(layer, Core::Project.DefaultSecondaryLayers, ToLine2d(line), Seam.EmptySeam,
                        new List<DynamicEntity>().AsReadOnly());

                case MotionArc arc:
                    return new ArcEntity(layer, Core::Project.DefaultSecondaryLayers, ToArc2d(arc), Seam.EmptySeam,
                         new List<DynamicEntity>().AsReadOnly());
            }

            // Any element type not matched above yields null, so callers must filter the result.
            return null;
        }

        #endregion

        #region Commands

        private RelayCommand _replaceBeziersWithArcsCommand;
        /// <summary>
        /// Created on first access and cached, so every binding gets the same command instance.
        /// </summary>
        public RelayCommand ReplaceBeziersWithArcsCommand =>
            _replaceBeziersWithArcsCommand ?? (_replaceBeziersWithArcsCommand = new RelayCommand(ReplaceBeziersWithArcs));

        private void ReplaceBeziersWithArcs()
        {
        }

        private RelayCommand _convertToPlottableEntitiesCommand;
        public RelayCommand ConvertToPlottableEntitiesCommand =>
            _convertToPlottableEntitiesCommand ?? (_convertToPlottableEntitiesCommand = new RelayCommand(ConvertToPlottableEntities));

        private void ConvertToPlottableEntities()
        {
            // Does nothing unless the active document is a project document with a selected
            // pattern.
            var document = _context.DocumentManager.ActiveDocument as ProjectDocument;
            if (document == null) return;

            var pattern = document.ProjectEditor.SelectedPattern;
            if (pattern == null) return;

            var info = new PlotPatternInfo(pattern.Name, pattern.PersistentId, false);
            // Fixed generator settings; the same config object is reused later for bezier
            // subdivision.
            var config = new ElementGeneration.ElementGeneratorConfig(0.002945243088165755, true, 0.005, 4.2, 6, true, false, false);
            // Each entity may expand to several plottable entities, and only their Entity part is
            // kept. They go into a mutable list so the repair pass can edit it in place.
            var converted = pattern.Entities
                .SelectMany(e => ElementGeneration.ElementGenerator.GetPlottableEntities(e, info, config, document.ProjectDefinition.ToolMap))
                .Select(e => e.Entity)
                .ToList();

            // A fixed tool profile and a tool instance at the origin exist only to drive the
            // subdivision below.
            var profile = new MotionControl.Engine.ToolProfile(true, true, 100, 100, 25, 40, 40, 4, 12, new[]{1.0}, new[]{1.0});
            var toolInstance = new MotionControl.Engine.ToolInstance("Steered 1", profile, MotionPoint.Zero, 0, 0, 0);

            var elements = new List<MotionElement>();

            ContinuousEntity repaired = null;
            // Walks backwards so RemoveAt never shifts an index not yet visited.
            for (var i = converted.Count - 1; i >= 0; i--)
            {
                var entity = converted[i];
                switch (entity)
                {
                    case BezierGroupEntity bge:
                        // Invalid bezier groups are dropped outright, without a repair attempt.
                        if (!entity.IsValid())
                        {
                            converted.RemoveAt(i);
                            break;
                        }

                        // A successful repair replaces the group, or removes it when the repair
                        // yields null. A failed repair leaves the group as it was.
                        if (bge.TryRepairEntity(out repaired))
                        {
                            if (repaired != null)
                                converted[i] = repaired;
                            else
                                converted.RemoveAt(i);
                        }
                        break;
                }
            }

            // Each bezier, alone or in a group, is subdivided for the steered tool into the elements
            // of the "beziers" copy.
            foreach (var curve in converted.SelectMany(e => e is BezierGroupEntity g ? g.Geometry.Curves.OfType<CoreBezier>() : e is BezierEntity b ? new[] { b.Geometry } : new CoreBezier[0]))
                elements.AddRange(MotionControl.Engine.Elements.BezierSegmentFactory.SubdivideBezier(ToBezier(curve), toolInstance, config));

            // First throws if no layer name contains "Mark", and string.Contains matches
            // case-sensitively.
            var layer = document.Project.Layers.First(l => l.Name.Contains("Mark"));
            // Drops the nulls that ToCoreEntity returns for unmatched element types.
            var newPattern = new EntityCollection(elements.Select(e => ToCoreEntity(e, layer)).Where(e => e != null));

            // Both copies get new persistent ids and are shifted right by multiples of the
            // original bounds width. For a width of 100, the beziers copy moves by 110 and the
            // plottable copy by 220, so they sit side by side after the original. Both are added
            // in one AddPatterns call under a single operation report.
            document.ProjectEditor.AddPatterns(new List<Pattern>
            {
                pattern.With(persistedId: Guid.NewGuid(), entities: new EntityCollection(converted), location: pattern.Location + new Point2d(pattern.GetBounds().Width * 2.2, 0), name: pattern.Name + " plottable"),
                pattern.With(persistedId: Guid.NewGuid(), location: pattern.Location + new Point2d(pattern.GetBounds().Width * 1.1, 0), entities: newPattern, name: pattern.Name + " beziers"),
            }.AsReadOnly(), new BasicOperationReport("Convert To PlottableEntity"));
        }

        #endregion
    }
}
