/*
 * Produces the normal guide as a horizontal and a vertical line through the guide's point,
 * spanning the canvas in view coordinates, with a gap around the snap marker.
 */
using System.Collections.Generic;

using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Pattern.Visuals
{
    public class NormalGuideVisual : GuideVisual
    {
        public NormalGuideVisual(IEditor editor, Point2d point, IEnumerable<RenderDescription> renderDescriptions) : base(editor, GuideVisualProperty.Normal, point, renderDescriptions)
        {
        }

        /// <summary>
        /// Each of the four lines runs from size + 1 off the centre to a canvas edge: the
        /// horizontal pair to x 0 and ActualWidth, the vertical pair to y 0 and ActualHeight. With
        /// size 8 at view x 100, the left line spans 91 to 0.
        /// </summary>
        public override IEnumerable<ContinuousEntity> GenerateEntities()
        {
            var position = ((IPatternEditor) Editor).Canvas.Viewer.GetViewPoint(Position.ToVector2());
            float size = ((IPatternEditor) Editor).SnapPointSize + (float) ((IPatternEditor) Editor).EditingSource.SettingsSource.PatternEditorSettings.SnapDistance;
            yield return MakeLineEntity(position.X - size - 1, position.Y, 0, position.Y);
            yield return MakeLineEntity(position.X + size + 1, position.Y, (float) ((IPatternEditor) Editor).Canvas.ActualWidth, position.Y);
            yield return MakeLineEntity(position.X, position.Y - size - 1, position.X, 0);
            yield return MakeLineEntity(position.X, position.Y + size + 1, position.X, (float) ((IPatternEditor) Editor).Canvas.ActualHeight);
        }
    }
}
