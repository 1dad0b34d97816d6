/*
 * Exposes the geometry of the selected Bezier entities as string properties for a property panel.
 * Each getter passes a per-entity reader to ConsolidationHelper, which formats the result as a
 * length or angle. Each setter passes the entered text, a selector for the current value, a
 * function that builds a changed entity, and a BezierGeometryReport factory. The rebuild functions
 * move the handle next to a moved endpoint by that endpoint's offset, so the tangent there keeps
 * its direction and length.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ConsolidatedBezierGeometry : ConsolidatedElementGeometry
    {
        public ConsolidatedBezierGeometry(IEditor editor, IEnumerable<Entity> entities) : base(editor)
        {
            // A null sequence leaves the list null, which the check below turns into
            // ArgumentNullException; a non-Bezier entity makes the cast throw. ToList takes a
            // snapshot, so later changes to the source sequence are not seen.
            ReadOnlyCollection<BezierEntity> entitiesList = entities?.Cast<BezierEntity>().ToList().AsReadOnly();

            if (entitiesList == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            Entities = entitiesList;
        }

        public ReadOnlyCollection<BezierEntity> Entities { get; }

        public string StartX
        {
            get { return ConsolidationHelper.GetLength(Entities, e => e.Start.X); }
            set
            {
                // The text goes into the X slot and null into the Y slot. The rebuild moves
                // StartHandle by the same offset as Start, e.g. Start (0,0) with handle (1,1)
                // moved to (2,0) gives handle (3,1).
                ConsolidationHelper.SetPoint(Editor, Entities, value, null,
                    e => e.Start,
                    (e, p) => e.With(geometry: new Bezier2d(p, e.Geometry.StartHandle + p - e.Start,
                        e.Geometry.EndHandle, e.Geometry.End)),
                    (o, n) => new BezierGeometryReport(o, n));
            }
        }

        public string StartY
        {
            get { return ConsolidationHelper.GetLength(Entities, e => e.Start.Y); }
            set
            {
                ConsolidationHelper.SetPoint(Editor, Entities, null, value,
                    e => e.Start,
                    (e, p) => e.With(geometry: new Bezier2d(p, e.Geometry.StartHandle + p - e.Start,
                        e.Geometry.EndHandle, e.Geometry.End)),
                    (o, n) => new BezierGeometryReport(o, n));
            }
        }

        public string EndX
        {
            get { return ConsolidationHelper.GetLength(Entities, e => e.End.X); }
            set
            {
                // End edits keep Start and StartHandle unchanged and shift EndHandle by the offset
                // from the old End to p.
                ConsolidationHelper.SetPoint(Editor, Entities, value, null,
                    e => e.End,
                    (e, p) => e.With(geometry: new Bezier2d(e.Geometry.Start, e.Geometry.StartHandle,
                        e.Geometry.EndHandle + p - e.End, p)),
                    (o, n) => new BezierGeometryReport(o, n));
            }
        }

        public string EndY
        {
            get { return ConsolidationHelper.GetLength(Entities, e => e.End.Y); }
            set
            {
                ConsolidationHelper.SetPoint(Editor, Entities, null, value,
                    e => e.End,
                    (e, p) => e.With(geometry: new Bezier2d(e.Geometry.Start, e.Geometry.StartHandle,
                        e.Geometry.EndHandle + p - e.End, p)),
                    (o, n) => new BezierGeometryReport(o, n));
            }
        }

        public string DeltaX
        {
            get { return ConsolidationHelper.GetLength(Entities, e => e.End.X - e.Start.X); }
            set
            {
                // The selector reads the chord End minus Start; the rebuild puts End at Start plus
                // p and moves EndHandle by the change in the chord. E.g. Start (1,1), End (4,1),
                // new delta (3,2): End becomes (4,3) and EndHandle moves by (0,2).
                ConsolidationHelper.SetPoint(Editor, Entities, value, null,
                    e => e.End - e.Start,
                    (e, p) =>
                        e.With(geometry: new Bezier2d(e.Geometry.Start, e.Geometry.StartHandle,
                            e.Geometry.EndHandle + p - (e.End - e.Start), e.Start + p)),
                    (o, n) => new BezierGeometryReport(o, n));
            }
        }

        public string DeltaY
        {
            get { return ConsolidationHelper.GetLength(Entities, e => e.End.Y - e.Start.Y); }
            set
            {
                ConsolidationHelper.SetPoint(Editor, Entities, null, value,
                    e => e.End - e.Start,
                    (e, p) =>
                        e.With(geometry: new Bezier2d(e.Geometry.Start, e.Geometry.StartHandle,
                            e.Geometry.EndHandle + p - (e.End - e.Start), e.Start + p)),
                    (o, n) => new BezierGeometryReport(o, n));
            }
        }

        /// <summary>
        /// The straight chord from start to end; Length and Angle both read it, so they describe
        /// the chord, not the arc.
        /// </summary>
        private static Point2d GetVector(BezierEntity entity)
        {
            return entity.Geometry.End - entity.Geometry.Start;
        }

        /// <summary>
        /// Scales the chord from Start so the straight distance Start to End equals the requested
        /// length. E.g. chord (3,4) of length 5 and length 10 give scale 2 and new End Start+(6,8).
        /// A zero-length chord has no direction, so it is extended along the x axis.
        /// </summary>
        private static Entity WithLength(BezierEntity entity, double length)
        {
            Point2d vector = GetVector(entity);
            if (vector.Abs() == 0)
                vector = new Point2d(1, 0);
            double scale = length / vector.Abs();
            Point2d snippedEnd = entity.Geometry.Start + (vector * scale);
            // The variable is reused to hold how far End moves, so EndHandle keeps its offset from
            // End.
            vector = snippedEnd - entity.End;
            return entity.With(geometry: new Bezier2d(entity.Geometry.Start, entity.Geometry.StartHandle,
                entity.Geometry.EndHandle + vector, snippedEnd));
        }

        public string Length
        {
            get { return ConsolidationHelper.GetLength(Entities, e => GetVector(e).Abs()); }
            set
            {
                // Reading and writing both use the chord length from GetVector, so a value that
                // was just written reads back the same.
                ConsolidationHelper.SetLength(Editor, Entities, value, null, null, IsEqual,
                    e => GetVector(e).Abs(), WithLength, (o, n) => new BezierGeometryReport(o, n));
            }
        }

        private static Entity WithAngle(BezierEntity entity, double rotation)
        {
            // Only the chord's change in direction is applied: End is rotated about Start by the
            // difference between the target and the current chord angle.
            double deltaAngle = rotation - GetVector(entity).Angle;
            Point2d snippedEnd = entity.Geometry.End.RotateAbout(entity.Geometry.Start, deltaAngle);
            // EndHandle is translated, not rotated, by End's displacement, so its offset from End
            // stays as it was while the chord turns.
            Point2d vector = snippedEnd - entity.Geometry.End;
            return entity.With(geometry: new Bezier2d(entity.Geometry.Start, entity.Geometry.StartHandle,
                entity.Geometry.EndHandle + vector, snippedEnd));
        }

        public string Angle
        {
            get { return ConsolidationHelper.GetAngle(Entities, e => GetVector(e).Angle); }
            set
            {
                ConsolidationHelper.SetAngle(Editor, Entities, value, IsEqual,
                    e => GetVector(e).Angle, WithAngle, (o, n) => new BezierGeometryReport(o, n));
            }
        }

        /// <summary>
        /// These and the handle values below are read-only: they have no setter, so the panel can
        /// show them but not edit them.
        /// </summary>
        public string V0X => ConsolidationHelper.GetLength(Entities, e => e.Geometry.V0.X);
        public string V0Y => ConsolidationHelper.GetLength(Entities, e => e.Geometry.V0.Y);

        /// <summary>
        /// Handle length and direction are measured from the endpoint the handle belongs to, and
        /// the direction is passed through ConstrainAngle.
        /// </summary>
        public string StartLength => ConsolidationHelper.GetLength(Entities, e => (e.Geometry.StartHandle - e.Geometry.Start).Abs());
        public string StartAngle => ConsolidationHelper.GetLength(Entities, e => ((e.Geometry.StartHandle - e.Geometry.Start).Angle).ConstrainAngle());

        public string V1X => ConsolidationHelper.GetLength(Entities, e => e.Geometry.V1.X);
        public string V1Y => ConsolidationHelper.GetLength(Entities, e => e.Geometry.V1.Y);
        public string EndLength => ConsolidationHelper.GetLength(Entities, e => (e.Geometry.EndHandle - e.Geometry.End).Abs());
        public string EndAngle => ConsolidationHelper.GetLength(Entities, e => ((e.Geometry.EndHandle - e.Geometry.End).Angle).ConstrainAngle());
    }
}
