/*
 * Builds the undo/redo report shown for adding or removing guides: a resource title and
 * description, an image key and a Details text. One constructor describes a single guide and picks
 * its texts from the pair of operation and guide type. The other describes removing a whole set of
 * guides and writes one Details line per visual through GetGuideVisualDetails. All four values are
 * set in the constructors and only read afterwards through the get-only overrides.
 */
using System.Collections.Generic;
using System.Text;

using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Visuals
{
    public class AddRemoveGuideReport : OperationReport
    {
        /// <summary>
        /// The optional angle, offset and radius are used only when adding an Angle, Tangent or
        /// Distance guide, one each; every other combination ignores them. An undefined operation
        /// or guide type throws ArgumentOutOfRangeException, so no report is created half-filled.
        /// </summary>
        public AddRemoveGuideReport(GuideType guideType, GuideOperation operation, Point2d point, double? angle = null, double? offset = null, double? radius = null)
        {
            switch (operation)
            {
                case GuideOperation.Add:
                    switch (guideType)
                    {
                        case GuideType.Normal:
                            Title = Resources.AddNormalGuideUndoTitle;
                            Description = Resources.AddNormalGuideUndoDescription;
                            ImageName = "GuideNormal";
                            Details = $"Point: {point:F3}";
                            break;

                        case GuideType.Angle:
                            Title = Resources.AddAngleGuideUndoTitle;
                            Description = Resources.AddAngleGuideUndoDescription;
                            ImageName = "GuideAngle";
                            // A missing angle is printed as zero rather than left out, so adding
                            // an Angle guide with angle null still gives a second line, with 0 at
                            // three decimals, and angle 45 prints as 45 with three decimals.
                            Details = $"Point: {point:F3}\nAngle: {angle ?? 0:F3}";
                            break;

                        case GuideType.Tangent:
                            Title = Resources.AddTangentGuideUndoTitle;
                            Description = Resources.AddTangentGuideUndoDescription;
                            ImageName = "GuideTangent";
                            Details = $"Point: {point:F3}\nOffset: {offset ?? 0:F3}";
                            break;

                        case GuideType.Distance:
                            Title = Resources.AddDistanceGuideUndoTitle;
                            Description = Resources.AddDistanceGuideUndoDescription;
                            ImageName = "GuideCircle";
                            Details = $"Point: {point:F3}\nRadius: {radius ?? 0:F3}";
                            break;

                        default:
                            throw new System.ArgumentOutOfRangeException(nameof(guideType), guideType, null);
                    }

                    break;

                case GuideOperation.Remove:
                    // Remove reports carry only the point, whatever the guide type; just the image
                    // key and resource texts differ between the four cases.
                    switch (guideType)
                    {
                        case GuideType.Normal:
                            Title = Resources.RemoveNormalGuideUndoTitle;
                            Description = Resources.RemoveNormalGuideUndoDescription;
                            ImageName = "GuideNormalRemove";
                            Details = $"Point: {point:F3}";
                            break;

                        case GuideType.Angle:
                            Title = Resources.RemoveAngleGuideUndoTitle;
                            Description = Resources.RemoveAngleGuideUndoDescription;
                            ImageName = "GuideAngleRemove";
                            Details = $"Point: {point:F3}";
                            break;

                        case GuideType.Tangent:
                            Title = Resources.RemoveTangentGuideUndoTitle;
                            Description = Resources.RemoveTangentGuideUndoDescription;
                            ImageName = "GuideTangentRemove";
                            Details = $"Point: {point:F3}";
                            break;

                        case GuideType.Distance:
                            Title = Resources.RemoveDistanceGuideUndoTitle;
                            Description = Resources.RemoveDistanceGuideUndoDescription;
                            ImageName = "GuideCircleRemove";
                            Details = $"Point: {point:F3}";
                            break;

                        default:
                            throw new System.ArgumentOutOfRangeException(nameof(guideType), guideType, null);
                    }

                    break;

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(operation), operation, null);
            }
        }

        /// <summary>
        /// Each visual adds one line to Details, so an empty sequence yields an empty Details
        /// string. The whole sequence is read during construction, and a null or unsupported visual
        /// anywhere in it throws before the report exists.
        /// </summary>
        public AddRemoveGuideReport(IEnumerable<GuideVisual> visuals)
        {
            Title = Resources.RemoveAllGuidesUndoTitle;
            Description = Resources.RemoveAllGuidesUndoDescription;
            ImageName = "GuideRemove";

            var builder = new StringBuilder();

            foreach (var visual in visuals)
            {
                builder.AppendLine(GetGuideVisualDetails(visual));
            }

            Details = builder.ToString();
        }

        public override string Title { get; }

        public override string Description { get; }

        public override string ImageName { get; }

        public override string Details { get; }

        /// <summary>
        /// Cases are tested in order; only normal, angle and distance guide visuals are described,
        /// and any other value, including null, throws ArgumentOutOfRangeException. The type name
        /// comes from GetType, so a subclass prints its own name.
        /// </summary>
        private string GetGuideVisualDetails(GuideVisual visual)
        {
            switch (visual)
            {
                case null:
                    throw new System.ArgumentOutOfRangeException(nameof(visual));

                case NormalGuideVisual normal:
                    return $"Type: {normal.GetType().Name}";

                case AngleGuideVisual angle:
                    return $"Type: {angle.GetType().Name}, Angle: {angle.Angle:F3}";

                case DistanceGuideVisual distance:
                    return $"Type: {distance.GetType().Name}, Radius: {distance.Radius:F3}";

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(visual));
            }
        }
    }
}
