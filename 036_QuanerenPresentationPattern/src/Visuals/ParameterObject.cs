/*
 * Groups the inputs for drawing guides into read-only objects set once by their constructors. The
 * abstract base holds the editor, position and opacity that every guide needs; each subclass adds
 * its own shape values. Opacity defaults to 1 in both subclasses.
 */
using quaneren = Quaneren.Presentation.Core.Editors;
using quaneren2 = Quaneren.Presentation.Pattern.Visuals;

namespace Quaneren.Presentation.Pattern.Visuals
{
    public class CrossGuideParameter : GuideParameter
    {
        /// <summary>
        /// Angle and offset default to 0 when omitted.
        /// </summary>
        public CrossGuideParameter(IEditor editor, Quaneren.Core.Geometry.Point2d position, double angle = 0, double offset = 0, float opacity = 1)
            : base(editor, position, opacity)
        {
            this.Angle = angle;
            this.Offset = offset;
        }

        public double Angle { get; }
        public double Offset { get; }
    }

    /// <summary>
    /// Stores its arguments as given, without checking them.
    /// </summary>
    public abstract class GuideParameter
    {
        protected GuideParameter(IEditor editor, Quaneren.Core.Geometry.Point2d position, float opacity)
        {
            this.Editor = editor;
            this.Position = position;
            this.Opacity = opacity;
        }

        public IEditor Editor { get; }
        public Quaneren.Core.Geometry.Point2d Position { get; }
        public float Opacity { get; }
    }

    public class CircleGuideParameter : GuideParameter
    {
        /// <summary>
        /// Radius has no default, so callers must always supply it.
        /// </summary>
        public CircleGuideParameter(IEditor editor, Quaneren.Core.Geometry.Point2d position, double radius,float opacity=1)
            : base(editor, position, opacity)
        {
            this.Radius = radius;
        }

        public double Radius { get; }

    }
}
