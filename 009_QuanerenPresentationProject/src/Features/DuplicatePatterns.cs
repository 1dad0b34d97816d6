/*
 * Creates transformed copies of patterns and adds them to the project. Duplicate copies each
 * pattern, moves it by a per-pattern offset, optionally reverses it, applies a transform and
 * recenters its entities. When reversing, it also turns text entities by π, then hands the copies
 * and the caller's report to AddPatterns. Mirror computes the combined bounds of the selection and
 * calls Duplicate with a single-axis mirror transform and an offset that reflects each location
 * across the chosen bounds edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Project.Features
{
    public class DuplicatePatterns : Feature
    {
        public DuplicatePatterns(IEditor editor)
            : base(editor)
        {
        }

        public void Duplicate(IReadOnlyList<Pattern> patterns, Func<Pattern, Point2d> offsetFunc, Transform2d transform, bool reverse, OperationReport report)
        {
            // For each copy the steps run in this order: copy, set location to the original's
            // location plus offsetFunc(p), Reverse, Transform, then CenterEntities.
            List<Pattern> newPatterns = patterns.Select(p => p.MakePatternCopy().With(null, null, null, null, null, null, null, p.Location + offsetFunc.Invoke(p))
                .Reverse(reverse)
                .Transform(transform, true)
                .CenterEntities(false, false)).ToList();

            // In reversed copies, each text entity gets π added to its rotation. The entity is
            // replaced in place in that copy's entity list, and other entities are left alone.
            if (reverse)
            {
                foreach (Pattern p in newPatterns)
                {
                    for (int i = 0; i < p.Entities.Count; ++i)
                    {
                        IDiscreteTextEntity textEntity = p.Entities[i] as IDiscreteTextEntity;

                        if (textEntity != null)
                        {
                            p.Entities[i] = (Entity)textEntity.WithRotation(textEntity.Rotation + Math.PI);
                        }
                    }
                }
            }

            AddPatterns(newPatterns.ToReadOnly(), report, NewItemSelectionAction.SelectOnlyNew);
        }

        public void Mirror(IReadOnlyList<Pattern> patterns, MirrorDirection direction)
        {
            // One set of bounds covers the presentation bounds of every selected pattern, so all
            // copies reflect across the same edge rather than across their own.
            RectangularBounds bounds = new RectangularBounds(patterns.Select(p => p.GetPresentationBounds()));
            Transform2d transform = new Transform2d();
            MirrorPatternsReport report = new MirrorPatternsReport(patterns, direction);

            switch (direction)
            {
                case MirrorDirection.Left:
                    transform.Scale(-1, 1);
                    // The offset is twice the distance from the location to the left edge. For
                    // example, edge X 10 and location X 40 give (10 - 40) * 2 = -60, so the copy
                    // lands at X -20, the reflection of 40 across 10.
                    Duplicate(patterns, p => new Point2d((bounds.Min.X - p.Location.X) * 2, 0), transform, true, report);
                    break;
                case MirrorDirection.Right:
                    transform.Scale(-1, 1);
                    Duplicate(patterns, p => new Point2d((bounds.Max.X - p.Location.X) * 2, 0), transform, true, report);
                    break;
                case MirrorDirection.Top:
                    transform.Scale(1, -1);
                    // Vertical mirrors scale Y by -1 and reflect each location across Max.Y for
                    // Top or Min.Y for Bottom, leaving X unchanged.
                    Duplicate(patterns, p => new Point2d(0, (bounds.Max.Y - p.Location.Y) * 2), transform, true, report);
                    break;
                case MirrorDirection.Bottom:
                    transform.Scale(1, -1);
                    Duplicate(patterns, p => new Point2d(0, (bounds.Min.Y - p.Location.Y) * 2), transform, true, report);
                    break;
                default:
                    // An unlisted direction throws before Duplicate runs, so no copies are added.
                    throw new ArgumentOutOfRangeException(nameof(direction));
            }
        }
    }
}
