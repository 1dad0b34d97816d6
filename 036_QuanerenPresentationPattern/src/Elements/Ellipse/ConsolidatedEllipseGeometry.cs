/*
 * Presents several ellipse entities as one editable set of geometry fields for a multi-selection.
 * Each property getter hands the whole collection and a selector to ConsolidationHelper, which
 * produces the single display string. Each setter hands the entered text, the editor and two
 * lambdas to the helper: one reads the current value and one rebuilds an entity with a new
 * Ellipse2d. It also passes a factory that builds an EllipseGeometryReport for the change. Every
 * rebuild copies the fields it does not edit from the existing entity, so editing one field leaves
 * the others of each ellipse untouched.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedEllipseGeometry : ConsolidatedElementGeometry
    {
        public ConsolidatedEllipseGeometry(IEditor editor, IEnumerable<Entity> entities)
            : base(editor)
        {
            // Cast throws if any entity is not an EllipseEntity, and ToList forces that check here
            // rather than on first use. A null sequence is rejected with ArgumentNullException
            // instead, and the resulting read-only list stays fixed for this instance's lifetime.
            var ellipseEntityCollection = entities?.Cast<EllipseEntity>().ToList().AsReadOnly() ??
                                          throw new ArgumentNullException(nameof(entities));
            Entities = ellipseEntityCollection;
        }

        public ReadOnlyCollection<EllipseEntity> Entities { get; }

        public string CenterX
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, e => e.Center.X);
            }
            set
            {
                // Only the X text is passed, with yStr set to null. The rebuild swaps in the point
                // produced by the helper while keeping A, B, rotation and direction from the
                // existing entity.
                ConsolidationHelper.SetPoint(
                    editor: Editor,
                    entities: Entities,
                    xStr: value,
                    yStr: null,
                    pointFunction: e => e.Center,
                    withFunction: (e, p) => e.With(geometry: new Ellipse2d(center: p, a: e.A, b: e.B, rotation: e.Rotation, e.Direction)),
                    reportFunction: (o, n) => new EllipseGeometryReport(o, n));
            }
        }

        public string CenterY
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, e => e.Center.Y);
            }
            set
            {
                // Mirror of CenterX: only the Y text is supplied, and everything except the center
                // is copied from the existing entity.
                ConsolidationHelper.SetPoint(
                    editor: Editor,
                    entities: Entities,
                    xStr: null,
                    yStr: value,
                    pointFunction: e => e.Center,
                    withFunction: (e, p) => e.With(geometry: new Ellipse2d(center: p, a: e.A, b: e.B, rotation: e.Rotation, e.Direction)),
                    reportFunction: (o, n) => new EllipseGeometryReport(o, n));
            }
        }

        public string AxisA
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, e => e.A);
            }
            set
            {
                // No minimum or maximum functions are given; instead the rebuild takes the
                // absolute value and floors it at 0.0195, so -5 becomes 5 and 0.01 becomes 0.0195.
                ConsolidationHelper.SetLength(
                    editor: Editor,
                    entities: Entities,
                    lengthStr: value,
                    minimumFunction: null,
                    maximumFunction: null,
                    lengthCompareFunction: IsEqual,
                    propertyFunction: e => e.A,
                    withFunction: (e, a) => e.With(geometry: new Ellipse2d(center: e.Center, a: Math.Max(Math.Abs(a), 0.0195), b: e.B, rotation: e.Rotation, e.Direction)),
                    reportFunction: (o, n) => new EllipseGeometryReport(o, n));
            }
        }

        public string AxisB
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, e => e.B);
            }
            set
            {
                // Same clamp as AxisA, applied to B only; center, A, rotation and direction are
                // copied unchanged.
                ConsolidationHelper.SetLength(
                    editor: Editor,
                    entities: Entities,
                    lengthStr: value,
                    minimumFunction: null,
                    maximumFunction: null,
                    lengthCompareFunction: IsEqual,
                    propertyFunction: e => e.B,
                    withFunction: (e, b) => e.With(geometry: new Ellipse2d(center: e.Center, a: e.A, b: Math.Max(Math.Abs(b), 0.0195), e.Rotation, e.Direction)),
                    reportFunction: (o, n) => new EllipseGeometryReport(o, n));
            }
        }

        public string Rotation
        {
            get
            {
                return ConsolidationHelper.GetAngle(Entities, e => e.Rotation);
            }
            set
            {
                // The entered angle goes to the rebuild unchanged; unlike the lengths, no clamping
                // happens in this lambda.
                ConsolidationHelper.SetAngle(
                    editor: Editor,
                    entities: Entities,
                    angleStr: value,
                    angleCompareFunction: IsEqual,
                    propertyFunction: e => e.Rotation,
                    withFunction: (e, r) => e.With(geometry: new Ellipse2d(center: e.Center, a: e.A, b: e.B, rotation: r, e.Direction)),
                    reportFunction: (o, n) => new EllipseGeometryReport(o, n));
            }
        }
    }
}
