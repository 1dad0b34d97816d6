/*
 * Builds a rectangular pattern from the dialog result, optionally with rounded corners, seams and
 * a name label, and adds it to the project. MakeBoxEntities walks the outline counterclockwise
 * from the top edge. It emits four lines and, when corners are rounded, an arc after each line.
 * MakePattern adds a text entity at the origin when one is requested and the name is not blank. If
 * the derived perimeter is then invalid, it switches to a box perimeter. CreatePattern adds the
 * pattern directly to an empty project; otherwise it enters a committing state and hands the
 * pattern to BeginPatternImporting along with its render descriptions.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Editors.Visuals;
using SharpDX;

namespace Quaneren.Presentation.Project.Features
{
    public class CreateBoxPattern : Feature
    {
        public CreateBoxPattern(IEditor editor) : base(editor)
        {
        }

        private static LineEntity MakeLineEntity(Layer layer, Point2d a, Point2d b, bool addSeam, double seamWidth, Layer seamLayer)
        {
            // No secondary layers are attached. A seam of the given layer and width is added only
            // when addSeam is set.
            return new LineEntity(layer, new List<Layer>().AsReadOnly(), a, b, addSeam ? new Seam(seamLayer, seamWidth) : Seam.EmptySeam);
        }

        private static ArcEntity MakeArcEntity(Layer layer, Point2d start, Point2d center, Point2d end, bool addSeam, double seamWidth, Layer seamLayer)
        {
            return new ArcEntity(layer, new List<Layer>().AsReadOnly(), new Arc2d(start, center, end, false), addSeam ? new Seam(seamLayer, seamWidth) : Seam.EmptySeam);
        }

        private static IEnumerable<Entity> MakeBoxEntities(CreateBoxPatternResult result)
        {
            // The box is centred on the origin. Example: width 100, height 60 and radius 10 give
            // topUpperRight (40,30), rightUpperRight (50,20) and arc centre upperRightCenter
            // (40,20).
            double halfWidth = result.Width / 2;
            double halfHeight = result.Height / 2;
            // Without rounding the radius is 0, so each pair of corner points coincides at the
            // true corner and adjacent lines meet directly.
            double radius = result.RoundCorners ? result.CornerRadius : 0;
            Point2d topUpperRight = new Point2d(halfWidth - radius, halfHeight);
            Point2d rightUpperRight = new Point2d(halfWidth, halfHeight - radius);
            Point2d topUpperLeft = new Point2d(-(halfWidth - radius), halfHeight);
            Point2d leftUpperLeft = new Point2d(-halfWidth, halfHeight - radius);
            Point2d leftLowerBottom = new Point2d(-halfWidth, -(halfHeight - radius));
            Point2d bottomLowerLeft = new Point2d(-(halfWidth - radius), -halfHeight);
            Point2d bottomLowerRight = new Point2d(halfWidth - radius, -halfHeight);
            Point2d rightLowerBottom = new Point2d(halfWidth, -(halfHeight - radius));

            // Each arc centre sits at the inner corner of the radius square, taking X from the
            // horizontal edge's endpoint and Y from the vertical edge's endpoint.
            Point2d upperRightCenter = new Point2d(topUpperRight.X, rightUpperRight.Y);
            Point2d upperLeftCenter = new Point2d(topUpperLeft.X, leftUpperLeft.Y);
            Point2d lowerLeftCenter = new Point2d(bottomLowerLeft.X, leftLowerBottom.Y);
            Point2d lowerRightCenter = new Point2d(bottomLowerRight.X, rightLowerBottom.Y);

            // Arcs require both the flag and a positive radius; a zero radius leaves the lines
            // meeting at the corners.
            bool hasRoundedCorners = result.RoundCorners && result.CornerRadius > 0;
            bool addSeam = result.CanSeamBeApplied;
            
            yield return MakeLineEntity(result.PatternLayer, topUpperRight, topUpperLeft, addSeam, result.SeamWidth, result.SeamLayer);
            if (hasRoundedCorners)
            {
                yield return MakeArcEntity(result.PatternLayer, topUpperLeft, upperLeftCenter, leftUpperLeft, addSeam, result.SeamWidth, result.SeamLayer);
            }
            yield return MakeLineEntity(result.PatternLayer, leftUpperLeft, leftLowerBottom, addSeam, result.SeamWidth, result.SeamLayer);

            if (hasRoundedCorners)
            {
                yield return MakeArcEntity(result.PatternLayer, leftLowerBottom,lowerLeftCenter, bottomLowerLeft, addSeam, result.SeamWidth, result.SeamLayer);
            }
            yield return MakeLineEntity(result.PatternLayer, bottomLowerLeft, bottomLowerRight, addSeam, result.SeamWidth, result.SeamLayer);

            if (hasRoundedCorners) {
                yield return MakeArcEntity(result.PatternLayer, bottomLowerRight, lowerRightCenter, rightLowerBottom, addSeam, result.SeamWidth, result.SeamLayer);
            }
            yield return MakeLineEntity(result.PatternLayer, rightLowerBottom, rightUpperRight, addSeam, result.SeamWidth, result.SeamLayer);

            if (hasRoundedCorners) {
                yield return MakeArcEntity(result.PatternLayer, rightUpperRight, upperRightCenter, topUpperRight, addSeam, result.SeamWidth, result.SeamLayer);
            }

        }

        private static Pattern MakePattern(CreateBoxPatternResult result)
        {
            List<Entity> entities = MakeBoxEntities(result).ToList();
            // A null name is treated as empty, and a name of only whitespace produces no text
            // entity.
            string trimmedPatternName = result.PatternName?.Trim() ?? string.Empty;
            bool needToCreateTextEntity = result.CreateTextEntity && trimmedPatternName.Length > 0;
            if (needToCreateTextEntity)
            {
                // The label uses the untrimmed name, placed at the origin with no rotation.
                entities.Add(new TextEntity(result.TextLayer, new List<Layer>().AsReadOnly(), Point2d.Zero, 0, result.PatternName, result.TextHeight));
            }
            // Guid.Empty group, derived perimeter, the dialog's quota, full rotation freedom and a
            // default material constraint.
            Pattern pattern = new Pattern(entities, System.Guid.Empty, PerimeterType.Derived, new PerimeterOptions(true), new PatternConstraintContainer(new QuotaConstraint(result.Quota, 1, false), RotationConstraint.FullRotation, new MaterialIdConstraint(), InitialCopyRotation.DefaultCopyRotation), result.PatternName);
            // The perimeter check runs only when a text entity was added.
            if (needToCreateTextEntity && pattern.HasInvalidDerivedPerimeter(out _))
            {
                pattern = pattern.With(perimeterType: PerimeterType.Box);
            }
            return pattern;
        }

        public void CreatePattern()
        {
            // Ignored while the feature reports it is busy.
            if (IsBusy)
            {
                return;
            }

            CreateBoxPatternResult result = CreateBoxPatternDialog.Show(Editor);
            // A null dialog result ends the call without changes.
            if (result == null)
            {
                return;
            }

            Pattern pattern = MakePattern(result);
            if (pattern == null)
            {
                return;
            }

            // When a seam applies, the preview renders all entities of the computed perimeter
            // result instead of just the raw entities.
            IEnumerable<Entity> renderingEntities = result.CanSeamBeApplied ? pattern.GetPerimeterResult(new PerimeterPathOptions()).AllEntities : pattern.Entities;

            if (ProjectDefinition.Project.Patterns.Count == 0)
            {
                // The first pattern of an empty project is added directly, with a zero
                // displacement in its report.
                AddPattern(pattern, new CreateBoxPatternReport(pattern, Point2d.Zero));
            }
            else
            {
                // The committing state is set before importing starts.
                CurrentState = new CommittingChanges();
                var descriptions = VisualBuilder.BuildRenderDescriptions(ProjectDefinition.ToolMap, Brushes, renderingEntities, Matrix3x2.Identity).ToList().AsReadOnly();
                // The report factory receives the imported patterns and their displacement and
                // reports on the first pattern.
                BeginPatternImporting(new[] {pattern}.ToList().AsReadOnly(), groups: null, toolCollection: null, descriptions,
                    (p, displacement) => new CreateBoxPatternReport(p.First(), displacement));
            }
        }
    }
}
