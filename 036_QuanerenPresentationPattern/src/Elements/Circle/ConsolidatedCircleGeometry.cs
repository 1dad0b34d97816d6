/*
 * Presents a read-only set of circle entities as editable text properties for a properties panel:
 * center X and Y, sweep angle, radius and diameter. Each getter gives ConsolidationHelper the
 * circles and a value selector and returns the string it builds. Each setter gives the helper the
 * editor, the typed text, a selector for the current value, a factory for the replacement entity
 * and a factory for a CircleGeometryReport undo entry.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedCircleGeometry : ConsolidatedElementGeometry
    {
        public ConsolidatedCircleGeometry(IEditor editor, IEnumerable<Entity> entities)
            : base(editor)
        {
            // Every entity must be a CircleEntity, or Cast throws while the list is built. A null
            // sequence yields null here and becomes an ArgumentNullException on the next line.
            var circles = entities?.Cast<CircleEntity>().ToList().AsReadOnly();

            Entities = circles ?? throw new ArgumentNullException(nameof(entities));
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<CircleEntity> Entities { get; }

        public string CenterX
        {
            get
            {
                return ConsolidationHelper.GetLength(
                    Entities,
                    e => e.Center.X);
            }
            set
            {
                // Only the X text is passed and Y is null; CenterY mirrors this. The new center
                // keeps each circle's radius and direction.
                ConsolidationHelper.SetPoint(
                    Editor,
                    Entities,
                    value,
                    null,
                    e => e.Center,
                    (e, p) => e.With(geometry: new Circle2d(p, e.Radius, e.Direction)),
                    (o, n) => new CircleGeometryReport(o, n));
            }
        }

        public string CenterY
        {
            get
            {
                return ConsolidationHelper.GetLength(
                    Entities,
                    e => e.Center.Y);
            }
            set
            {
                ConsolidationHelper.SetPoint(
                    Editor,
                    Entities,
                    null,
                    value,
                    e => e.Center,
                    (e, p) => e.With(geometry: new Circle2d(p, e.Radius, e.Direction)),
                    (o, n) => new CircleGeometryReport(o, n));
            }
        }

        public string SweepAngle
        {
            get
            {
                return ConsolidationHelper.GetAngle(
                    Entities,
                    e => e.Geometry.Sweep);
            }
            set
            {
                // Changing the sweep turns each circle into an ArcEntity with the same center and
                // radius, starting at angle 0 and spanning the entered sweep. This is why the
                // report also accepts arcs. The change notification is raised only when the helper
                // reports an update.
                var isUpdated = ConsolidationHelper.SetAngle(
                    Editor,
                    Entities,
                    value,
                    IsEqual,
                    e => e.Geometry.Sweep,
                    (e, r) => new ArcEntity(e.Layer, e.SecondaryLayers, new Arc2d(e.Center, e.Radius, 0, r, false),
                        e.Seam, e.DynamicEntities, null, -1, null, null, false),
                    (o, n) => new CircleGeometryReport(o, n),
                    true, false);

                if (isUpdated)
                {
                    RaisePropertyChanged(() => SweepAngle);
                }
            }
        }

        public string Radius
        {
            get
            {
                return ConsolidationHelper.GetLength(
                    Entities,
                    e => e.Radius);
            }

            set
            {
                ConsolidationHelper.SetLength(
                    Editor,
                    Entities,
                    value,
                    _ => 0.0195,
                    null,
                    IsEqual,
                    e => e.Radius,
                    (e, r) => e.With(geometry: new Circle2d(e.Center, r, e.Direction)),
                    (o, n) => new CircleGeometryReport(o, n));
            }
        }

        public string Diameter
        {
            get
            {
                return ConsolidationHelper.GetLength(
                    Entities,
                    e => e.Radius * 2);
            }

            set
            {
                // The value is shown as twice the radius, so the setter halves the parsed
                // diameter. Entering 10 builds a Circle2d of radius 5, with the center and
                // direction unchanged.
                ConsolidationHelper.SetLength(
                    Editor,
                    Entities,
                    value,
                    _ => 0.0195,
                    null,
                    IsEqual,
                    e => e.Radius * 2,
                    (e, r) => e.With(geometry: new Circle2d(e.Center, r / 2, e.Direction)),
                    (o, n) => new CircleGeometryReport(o, n));
            }
        }
    }
}
