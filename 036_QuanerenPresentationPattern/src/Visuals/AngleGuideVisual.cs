/*
 * Produces the angle guide's lines as four rays in the four axis directions from the guide's
 * point, turned by Angle through a transform, each starting just outside the snap marker.
 */
using System;
using System.Collections.Generic;

using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering.Extensions;

using SharpDX;

namespace Quaneren.Presentation.Pattern.Visuals
{
    public class AngleGuideVisual : GuideVisual
    {
        public AngleGuideVisual(IEditor editor, GuideVisualProperty property, Point2d point, double angle, IEnumerable<Quaneren.Presentation.Core.Rendering.Elements.RenderDescription> renderDescriptions) : base(editor, property, point, renderDescriptions)
        {
            Angle = angle;
        }

        public double Angle { get; }

        /// <summary>
        /// Runs lazily, so the view point, snap size and canvas size are read when the sequence is
        /// enumerated. Rays start size + 1 from the centre, leaving a gap around the marker: with
        /// size 8 a ray begins 9 units out. Each ray is as long as the canvas diagonal, so it
        /// reaches past any edge whatever the rotation.
        /// </summary>
        public override IEnumerable<ContinuousEntity> GenerateEntities()
        {
            var position = ((IPatternEditor) Editor).Canvas.Viewer.GetViewPoint(Position.ToVector2());
            float size = ((IPatternEditor) Editor).SnapPointSize + (float) ((IPatternEditor) Editor).EditingSource.SettingsSource.PatternEditorSettings.SnapDistance;
            float maximumLength = (float) Math.Sqrt(Canvas.ActualWidth * Canvas.ActualWidth + Canvas.ActualHeight * Canvas.ActualHeight);
            // Translate, rotate, translate back, so the rotation by Angle pivots on Position
            // instead of the origin.
            var transform = new Transform2d();
            transform.Translate(-Position);
            transform.Rotate(Angle);
            transform.Translate(Position);
            yield return MakeLineEntity(position.X - size - 1, position.Y, position.X - size - 1 - maximumLength, position.Y, transform);
            yield return MakeLineEntity(position.X + size + 1, position.Y, position.X + size + 1 + maximumLength, position.Y, transform);
            yield return MakeLineEntity(position.X, position.Y - size - 1, position.X, position.Y - size - 1 - maximumLength, transform);
            yield return MakeLineEntity(position.X, position.Y + size + 1, position.X, position.Y + size + 1 + maximumLength, transform);
        }
    }
}
