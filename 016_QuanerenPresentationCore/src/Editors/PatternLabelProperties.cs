/*
 * An immutable set of label drawing settings: three brushes given as integers, background padding,
 * text alignment on both axes, a local transform and a displacement in view space.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;

namespace Quaneren.Presentation.Core.Editors
{
    public class PatternLabelProperties
    {
        /// <summary>
        /// Values are stored exactly as passed; nothing is validated or normalized, so any range
        /// rules on the brushes or vectors belong to the code that reads them.
        /// </summary>
        public PatternLabelProperties(int foregroundBrush, int backgroundFillBrush, int backgroundStrokeBrush, Vector2 backgroundPadding, TextElementHorizontalAlignment horizontalAlignment, TextElementVerticalAlignment verticalAlignment, Matrix3x2 localTransform, Vector2 viewSpaceDisplacement)
        {
            ForegroundBrush = foregroundBrush;
            BackgroundFillBrush = backgroundFillBrush;
            BackgroundStrokeBrush = backgroundStrokeBrush;
            BackgroundPadding = backgroundPadding;
            HorizontalAlignment = horizontalAlignment;
            VerticalAlignment = verticalAlignment;
            LocalTransform = localTransform;
            ViewSpaceDisplacement = viewSpaceDisplacement;
        }

        public int ForegroundBrush { get; }
        public int BackgroundFillBrush { get; }
        public int BackgroundStrokeBrush { get; }
        public Vector2 BackgroundPadding { get; }
        public TextElementHorizontalAlignment HorizontalAlignment { get; }
        public TextElementVerticalAlignment VerticalAlignment { get; }
        public Matrix3x2 LocalTransform { get; }
        public Vector2 ViewSpaceDisplacement { get; }
    }
}
