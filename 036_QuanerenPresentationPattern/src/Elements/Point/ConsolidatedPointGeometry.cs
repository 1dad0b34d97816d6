/*
 * Exposes the shared geometry of several selected point entities as string properties for a
 * multi-selection editor. Each getter asks ConsolidationHelper to merge one value from every
 * entity into a single text. Each setter hands the helper the entered text, a reader for the
 * current value, a lambda that builds a replacement entity through With, and a factory for the
 * undo report, and leaves comparison and replacement to the helper. Every property reads and
 * writes the same Entities list, which is fixed in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedPointGeometry : ConsolidatedElementGeometry
    {
        public ConsolidatedPointGeometry(IEditor editor, IEnumerable<Entity> entities)
            : base(editor)
        {
            // Cast throws InvalidCastException as soon as ToList meets an entity that is not a
            // PointEntity. The null-conditional leaves the result null only when entities itself
            // is null, and the check below turns that into ArgumentNullException. ToList takes a
            // snapshot, so later changes to the source sequence do not reach Entities.
            ReadOnlyCollection<PointEntity> asReadOnly = entities?.Cast<PointEntity>().ToList().AsReadOnly();
            
            if (asReadOnly == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }
            
            Entities = asReadOnly;
        }

        public ReadOnlyCollection<PointEntity> Entities { get; }

        public string Label
        {
            get
            {
                return ConsolidationHelper.GetText(Entities, (Func<PointEntity, string>) (e => e.Label));
            }
            set
            {
                // The replacement lambda captures the new text and passes it to With as the only
                // non-empty argument. The report factory receives the lists of old and new
                // entities.
                ConsolidationHelper.SetText(Editor, Entities, value, (Func<PointEntity, string>) (e => e.Label), (Func<PointEntity, Entity>) (e => e.With((Layer) null, null, new Point2d?(), new double?(), new NonnegativeDouble?(), (string) value, new int?(), new Guid?(), null)), (Func<List<Entity>, List<Entity>, OperationReport>) ((o, n) => new PointGeometryReport((IEnumerable<Entity>) o, (IEnumerable<Entity>) n)));
            }
        }

        public string CenterX
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, (Func<PointEntity, double>)(e => e.Center.X));
            }
            set
            {
                // Only the X text is supplied and Y is passed as null. The center reader gives the
                // helper the existing point to combine with the new coordinate.
                ConsolidationHelper.SetPoint(Editor, Entities, value, null, (Func<PointEntity, Point2d>)(e => e.Center), (Func<PointEntity, Point2d, Entity>)((e, p) => e.With(null, null, p, null, null, null, null, null, null)), (Func<List<Entity>, List<Entity>, OperationReport>)((o, n) => new PointGeometryReport(o, n)), null);
            }
        }

        public string CenterY
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, (Func<PointEntity, double>)(e => e.Center.Y));
            }
            set
            {
                // This mirrors CenterX: X is null and only the Y text is supplied.
                ConsolidationHelper.SetPoint(Editor, Entities, null, value, (Func<PointEntity, Point2d>)(e => e.Center), (Func<PointEntity, Point2d, Entity>)((e, p) => e.With(null, null, p, null, null, null, null, null, null)), (Func<List<Entity>, List<Entity>, OperationReport>)((o, n) => new PointGeometryReport(o, n)), null);
            }
        }

        public string Radius
        {
            get
            {
                return ConsolidationHelper.GetLength(Entities, (Func<PointEntity, double>)(e => e.Radius));
            }
            set
            {
                // IsEqual is the comparison. The new length is wrapped in NonnegativeDouble with
                // the same 1e-05 argument that PointGeometry.ChangeRadius uses.
                ConsolidationHelper.SetLength(Editor, Entities, value, null, null, IsEqual, e => e.Radius, (e, r) => e.With(null, null, null, null, new NonnegativeDouble(r, 1e-05), null, null, null, null), (o, n) => new PointGeometryReport(o, n));
            }
        }

        public string Rotation
        {
            get
            {
                return ConsolidationHelper.GetAngle(Entities, (Func<PointEntity, double>)(e => e.Rotation));
            }
            set
            {
                ConsolidationHelper.SetAngle(Editor, Entities, value, IsEqual, (Func<PointEntity, double>)(e => e.Rotation), (Func<PointEntity, double, Entity>)((e, r) => e.With(null, null, null, r, null, null, null, null, null)), (o, n) => new PointGeometryReport(o, n), false, true);
            }
        }
    }
}
