using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Nesting.Pattern
{
    /// <summary>
    /// The plotted entities of one copy (or of one group of entities), in table coordinates: the
    /// perimeter path and the internals, tagged with the pattern they come from.
    /// </summary>
    public class PlotPerimeterResult
    {
        public PlotPerimeterResult(PlotPatternInfo patternInfo, IEnumerable<ContinuousEntity> perimeter, IEnumerable<Entity> internals)
        {
            PatternInfo = patternInfo;
            Perimeter = perimeter.ToList().AsReadOnly();
            Internals = internals.ToList().AsReadOnly();
        }

        public PlotPatternInfo PatternInfo { get; }

        public ReadOnlyCollection<ContinuousEntity> Perimeter { get; }

        public ReadOnlyCollection<Entity> Internals { get; }

        /// <summary>
        /// The perimeter entities followed by the internals.
        /// </summary>
        public IEnumerable<Entity> AllEntities => Perimeter.Cast<Entity>().Concat(Internals);

        /// <summary>
        /// Worked out from the entities on every call, so it follows Translate.
        /// </summary>
        public RectangularBounds Bounds => new RectangularBounds(AllEntities);

        /// <summary>
        /// Moves the entities in place.
        /// </summary>
        public void Translate(Point2d offset)
        {
            var transform = Transform2d.Translation(offset);
            foreach (var entity in AllEntities)
            {
                entity.Transform(transform);
            }
        }

        /// <summary>
        /// Splits the entities at the x of a vertical splitter line. Returns the part left of the line
        /// and the part right of it, or null when the splitter is not vertical.
        /// </summary>
        public List<PlotPerimeterResult> Split(LineEntity splitter)
        {
            var start = splitter.Start;
            var end = splitter.End;
            if (System.Math.Abs(start.X - end.X) > 1e-6)
                return null;

            var perimeter = new EntityCollection(Perimeter).SplitX(start.X);
            var internals = new EntityCollection(Internals).SplitX(start.X);

            return new List<PlotPerimeterResult>
            {
                new PlotPerimeterResult(PatternInfo, perimeter.Left.OfType<ContinuousEntity>(), internals.Left),
                new PlotPerimeterResult(PatternInfo, perimeter.Right.OfType<ContinuousEntity>(), internals.Right)
            };
        }
    }
}
