/*
 * Exposes the start, end, delta, length and angle of a set of line entities as text properties so
 * they can be edited together. Each getter hands the entity list and a per-line selector to
 * ConsolidationHelper. Each setter hands it the editor, the list, the new text and delegates that
 * read the old value, build a changed LineEntity through With, and wrap the old and new entities
 * in a LineGeometryReport.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Elements.Line
{
  [Obfuscation(Exclude = true)]
  public class ConsolidatedLineGeometry : ConsolidatedElementGeometry
  {
    #region Construction

    public ConsolidatedLineGeometry(IEditor editor, IEnumerable<Entity> entities)
      : base(editor)
    {
      // A null sequence yields null here and throws on the next line. Any entity that is not a
      // LineEntity makes Cast throw once ToList enumerates it. The copy keeps Entities fixed even
      // if the caller's sequence changes later.
      ReadOnlyCollection<LineEntity> entityList = entities?.Cast<LineEntity>().ToList().AsReadOnly();
      if( entityList == null ) { throw new ArgumentNullException(nameof(entities)); }
      Entities = entityList;
    }

    #endregion

    #region Members

    public ReadOnlyCollection<LineEntity> Entities { get; }

    #endregion

    #region Static Members

    /// <summary>
    /// The comparison with 0.0195 is strict, so a gap of exactly 0.0195 is not too small. Points
    /// (0,0) and (0.01,0) are 0.01 apart, so they count as too small.
    /// </summary>
    public static bool IsDistanceTooSmall(Point2d a, Point2d b)
    {
      return (b - a).Abs() < 0.0195;
    }

    #endregion

    #region Properties

    public string StartX
    {
      get { return ConsolidationHelper.GetLength(Entities, e => e.A.X); }
      set
      {
        // Only X is passed and Y stays null. The last delegate tests whether the moved start would
        // sit too close to the unchanged end B.
        ConsolidationHelper.SetPoint(Editor, Entities, value, null, e => e.A,
          (e, p) => e.With(geometry: new Line2d(p, e.B)), (o, n) => new LineGeometryReport(o, n), (e, p) => IsDistanceTooSmall(e.B, p));
      }
    }

    public string StartY
    {
      get { return ConsolidationHelper.GetLength(Entities, e => e.A.Y); }
      set
      {
        ConsolidationHelper.SetPoint(Editor, Entities, null, value, e => e.A,
          (e, p) => e.With(geometry: new Line2d(p, e.B)), (o, n) => new LineGeometryReport(o, n), (e, p) => IsDistanceTooSmall(e.B, p));
      }
    }

    public string EndX
    {
      get { return ConsolidationHelper.GetLength(Entities, e => e.B.X); }
      set
      {
        ConsolidationHelper.SetPoint(Editor, Entities, value, null, e => e.B,
          (e, p) => e.With(geometry: new Line2d(e.A, p)), (o, n) => new LineGeometryReport(o, n), (e, p) => IsDistanceTooSmall(e.A, p));
      }
    }

    public string EndY
    {
      get { return ConsolidationHelper.GetLength(Entities, e => e.B.Y); }
      set
      {
        ConsolidationHelper.SetPoint(Editor, Entities, null, value, e => e.B,
          (e, p) => e.With(geometry: new Line2d(e.A, p)), (o, n) => new LineGeometryReport(o, n), (e, p) => IsDistanceTooSmall(e.A, p));
      }
    }

    public string DeltaX
    {
      get { return ConsolidationHelper.GetLength(Entities, e => e.B.X - e.A.X); }
      set
      {
        // The rebuilt line keeps A and takes the new point as B, so a delta change moves only the
        // end.
        ConsolidationHelper.SetDelta(Editor, Entities, value, null, e => e.B - e.A, e => e.A, e => e.B,
          (e, p) => e.With(geometry: new Line2d(e.A, p)), (o, n) => new LineGeometryReport(o, n));
      }
    }

    public string DeltaY
    {
      get { return ConsolidationHelper.GetLength(Entities, e => e.B.Y - e.A.Y); }
      set
      {
        ConsolidationHelper.SetDelta(Editor, Entities, null, value, e => e.B - e.A, e => e.A, e => e.B,
          (e, p) => e.With(geometry: new Line2d(e.A, p)), (o, n) => new LineGeometryReport(o, n));
      }
    }

    public string Length
    {
      get { return ConsolidationHelper.GetLength(Entities, e => e.GetArcLength()); }
      set
      {
        // Scaling V by l / Length from A keeps the start and the direction. For example, a 10-long
        // line set to 5 has B moved halfway toward A.
        ConsolidationHelper.SetLength(Editor, Entities, value, null, null, IsEqual,
          e => e.Geometry.Length, (e, l) => e.With(geometry: new Line2d(e.A, e.A + e.Geometry.V * (l / e.Geometry.Length))),
          (o, n) => new LineGeometryReport(o, n));
      }
    }

    public string Angle
    {
      get { return ConsolidationHelper.GetAngle(Entities, e => e.Geometry.V.Angle); }
      set
      {
        // The delegate rotates B about A by d, so the start stays put and the length is unchanged.
        ConsolidationHelper.SetAngleDelta(Editor, Entities, value, IsEqual, e => e.Geometry.V.Angle,
          (e, d) => e.WithGeometry(new Line2d(e.A, e.B.RotateAbout(e.A, d))),
          (o, n) => new LineGeometryReport(o, n), true);
      }
    }

    #endregion
  }
}
