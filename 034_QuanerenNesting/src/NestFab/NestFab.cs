/*
 * Builds a serializable nesting job from the project's applicable nests and the given patterns.
 * Spacing, sheet bounds and outlines are converted from inches to millimetres. Each pattern that
 * still has copies to place becomes a cluster, carrying its rotation step and its starting outline
 * as line segments. Each nest then becomes a rectangular sheet, with its placed copies and
 * material flaws as obstructions, and one extra blank sheet follows. FinalizeJob runs last so the
 * collected clusters and sheets reach the arrays that get serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Nesting.NestFab.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Nesting.NestFab
{
    /// <summary>
    /// This class is responsible for preparing a NestFab nesting job.
    /// </summary>
    public class NestFab
    {
        private static double ToMillimeters(double inInches)
        {
            // There are 25.4 mm per inch, so 2 in becomes 50.8 mm.
            return inInches * 25.4;
        }

        private static double ToInches(double inMillimeters)
        {
            return inMillimeters / 25.4;
        }
        
        

        /// <summary>
        /// Returns null when no applicable nests are found. Every length argument is treated as
        /// inches, since each one passes through ToMillimeters.
        /// </summary>
        public static MyNestingData BuildNestingData(LengthUnits currentLengthUnits, PresentationProject project, IAlignmentManager alignmentManager, AutoNestOption option, INestSettings nestSettings, IEnumerable<Pattern> patterns, RectangularBounds bounds, NonnegativeDouble edgeSpacing, NonnegativeDouble copySpacing)
        {
            var nests = AutoNest.GetApplicableNests(project, option);
            if (nests == null)
            {
                return null;
            }
            MyNestingData result = new MyNestingData
            {
                Version = "1.0", 
                ID = "VendorID"
            };
            string units = Properties.Resources.MillimetersAbbreviation;
            // Each listed unit leaves the declared units as millimetres, so this switch only
            // changes the outcome for other values, which throw ArgumentOutOfRangeException.
            switch (currentLengthUnits)
            {
                case LengthUnits.Yards:
                case LengthUnits.Feet:
                case LengthUnits.Inches:
                    break;
                case LengthUnits.Centimeters:
                case LengthUnits.Millimeters:
                case LengthUnits.Meters:
                    units = Properties.Resources.MillimetersAbbreviation;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof (currentLengthUnits), currentLengthUnits, null);
            }
            result.Settings.Units = units;
            result.Settings.EdgeSpacing = ToMillimeters(edgeSpacing);
            result.Settings.MinSpacing = ToMillimeters(copySpacing);
            // The initial spacing is set to the copy spacing, replacing the 0 that
            // SetQuanerenDefaults wrote.
            result.Settings.InitialSpacing = ToMillimeters(copySpacing);
            // All geometry is written in millimetres, the units declared above.
            double width = ToMillimeters(bounds.Width);
            double height = ToMillimeters(bounds.Height);
            int sheetPriority;
            foreach (var pattern in patterns as List<Pattern> ?? patterns.ToList())
            {
                int quantity = pattern.Constraints.Quota.TotalQuota;
                // Patterns with no quota are left out entirely and get no cluster.
                if (quantity == 0)
                {
                    continue;
                }
                // Copies of this pattern already on any nest of the current material template
                // count against the quota; for example, a quota of 10 with 3 placed leaves 7.
                quantity -= ((Quaneren.Core.Project)project).GetNests(project.CurrentMaterialTemplate).Sum(nest => nest.Copies.Count(copy => copy.Source == pattern));
                if (quantity <= 0)
                {
                    continue;
                }
                // Cut copies on the applicable nests are then subtracted as well; with 2 more, the
                // 7 becomes 5, and anything at or below zero is skipped.
                int nestedOnCurrentLayout = project.GetCutCopyCountOnCurrentMaterialNests(pattern, nests.AsReadOnly(), nestSettings.CutCopyRestrictionCondition);
                quantity -= nestedOnCurrentLayout;
                if (quantity <= 0)
                {
                    continue;
                }
                double rotationStep;
                Poly2d initialCopyRotationConstrainedPerimeter = null;
                var continuousEntity = AlignmentManager.GetAlignmentEntity(pattern, alignmentManager.CurrentAlignmentLayer);
                // An alignment entity overrides the pattern's own constraints: the rotation step
                // becomes π and the outline is pre-rotated to the alignment angle.
                if (continuousEntity != null)
                {
                    rotationStep = Math.PI;
                    double rad = AlignmentManager.GetAlignmentRotation(continuousEntity, alignmentManager.AlignmentDirection);
                    initialCopyRotationConstrainedPerimeter = pattern.GetRotatedNestingPerimeter(rad);
                }
                else
                {
                    // A missing constraint or free rotation gives -1. A zero or negative step
                    // becomes 0, so -15 gives Math.Max(0, -15) = 0, while 90 stays 90.
                    rotationStep = pattern.Constraints.Rotation == null ? -1 : (double)pattern.Constraints.Rotation.Step;
                    if (Math.Abs(rotationStep - RotationConstraint.FreeRotationValue) < 1e-6)
                    {
                        rotationStep = -1;
                    }
                    else
                    {
                        rotationStep = Math.Abs(rotationStep) <= 0 ? 0 : Math.Max(0, rotationStep);
                    }
                    // Invalid gives no outline, Custom and CurrentRotation rotate by their angle,
                    // Zero uses the unrotated perimeter, and any other type throws.
                    switch (pattern.Constraints.InitialCopyRotation.Type)
                    {
                        case RotationType.Invalid:
                            initialCopyRotationConstrainedPerimeter = null;
                            break;
                        case RotationType.Custom:
                            initialCopyRotationConstrainedPerimeter = pattern.GetRotatedNestingPerimeter(pattern.Constraints.InitialCopyRotation.Rotation);
                            break;
                        case RotationType.Zero:
                            initialCopyRotationConstrainedPerimeter = pattern.GetNestingPerimeter();
                            break;
                        case RotationType.CurrentRotation:
                            initialCopyRotationConstrainedPerimeter = pattern.GetRotatedNestingPerimeter(pattern.Rotation);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                
                // The pattern id serves as both the name and the pattern id, and the cluster is
                // placed at 0, 0.
                var c = result.NewCluster(pattern.Id.ToString(), pattern.Id.ToString(), quantity, 0, 0, rotationStep);
                
                // The perimeter is made to end at its start point, so the segments between
                // consecutive points below also close the outline; a null perimeter stays null.
                initialCopyRotationConstrainedPerimeter = initialCopyRotationConstrainedPerimeter?.WithEnd(new Point2d(initialCopyRotationConstrainedPerimeter.Start.X, initialCopyRotationConstrainedPerimeter.Start.Y));
                // With a null perimeter or fewer than two points, the cluster gets no outline
                // lines.
                if (initialCopyRotationConstrainedPerimeter?.Count >= 2)
                {
                    var prev = initialCopyRotationConstrainedPerimeter[0];
                    for (int i = 1; i < initialCopyRotationConstrainedPerimeter.Count; ++i)
                    {
                        var end = initialCopyRotationConstrainedPerimeter[i];
                        c.Part.External.AddLine(ToMillimeters(prev.X), ToMillimeters(prev.Y), ToMillimeters(end.X), ToMillimeters(end.Y));
                        prev = end;
                    }
                }
            }

            sheetPriority = 0;
            foreach (Nest nest in nests)
            {
                // Priorities run 1, 2, 3… in nest order, and the extra sheet takes the next value.
                var sh = result.NewSheet(nest.Name, 0, 0, ++sheetPriority);
                // The sheet outline is a rectangle from the origin in millimetres; for example,
                // width 1000 and height 500 gives corners (0,0), (1000,0), (1000,500) and (0,500).
                sh.External.AddLine(0,0,width,0);
                sh.External.AddLine(width,0,width,height);
                sh.External.AddLine(width,height,0,height);
                sh.External.AddLine(0,height,0,0);
                foreach (var copy in nest.Copies)
                {
                    // Copies already placed on the nest become obstructions, so new parts are kept
                    // off them.
                    var perim = copy.GetNestingPerimeter();
                    var o = sh.NewObstruction();
                    foreach (var seg in perim.PolygonSegments)
                    {
                        o.AddLine(ToMillimeters(seg.A.X), ToMillimeters(seg.A.Y), ToMillimeters(seg.B.X), ToMillimeters(seg.B.Y));
                    }
                }
                // Material flaws are added as obstructions in the same way.
                foreach (var flaw in nest.Material.Flaws)
                {
                    var perim = flaw.GetNestingPerimeter();
                    var o = sh.NewObstruction();
                    foreach (var seg in perim.PolygonSegments)
                    {
                        o.AddLine(ToMillimeters(seg.A.X), ToMillimeters(seg.A.Y), ToMillimeters(seg.B.X), ToMillimeters(seg.B.Y));
                    }
                }
            }
            // The extra sheet has the same size, asks for a quantity of 90 and has no
            // obstructions, giving room for parts that do not fit on the existing nests.
            var extraSh = result.NewSheet(Properties.Resources.ExtraNests,0,0,++sheetPriority, 90);
            extraSh.External.AddLine(0,0,width,0);
            extraSh.External.AddLine(width,0,width,height);
            extraSh.External.AddLine(width,height,0,height);
            extraSh.External.AddLine(0,height,0,0);

            // This call copies the clusters and sheets into the Parts and Sheets arrays; without
            // it those arrays stay null when serialized.
            result.FinalizeJob();
            return result;
        }
    }
}
