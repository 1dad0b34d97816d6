/*
 * Represents a straight segment as a Curve2d by delegating to a wrapped Line2d, where parameter t
 * runs linearly from A at 0 to B at 1 (A + t·V). Every edit, including reversal and control-point
 * changes, replaces the stored line instead of mutating it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Quaneren.Core;

namespace Quaneren.Mathematics {
public class LineCurve2d : Curve2d {
    private Line2d _ln;

    [TypeConverter(typeof(Point2dConverter)), Category("Data")]
    public Point2d A {
        get { return _ln.A; }
    }
    [TypeConverter(typeof(Point2dConverter)), Category("Data")]
    public Point2d B {
        get { return _ln.B; }
    }
    [Browsable(false)]
    public Point2d V {
        get { return _ln.V; }
    }

    public LineCurve2d() { }
    public LineCurve2d(Line2d ln) {
        _ln = ln;
    }
    public LineCurve2d(LineCurve2d ln) {
        _ln = ln._ln;
    }
    public override Curve2d Clone() {
        return new LineCurve2d(_ln);
    }
    internal override void Reverse() {
        _ln = _ln.Reverse();
    }
    public override double[] RootsY(Interval<double> I, double Y) {
        return new double[0];
    }

    public override Point2d AtT(double t) {
        return _ln.PointAtFraction(t);
    }

    /// <summary>
    /// Converts arc length to t by dividing by the length: a length of 5 and d = 2 give t = 0.4. A
    /// zero-length line returns 0 so there is no division by zero.
    /// </summary>
    public override double TAtDistance(double d) {
        double v = _ln.Abs();
        if (v == 0) return 0;
        else return d / v;
    }

    public override Point2d TangentAtT(double t) {
        return _ln.V.Unit();
    }


    /// <summary>
    /// The normal comes from rotating V by 90 degrees. A point is returned only when the
    /// intersection code is OnA; otherwise the array is empty.
    /// </summary>
    public override Point2d[] PerpendicularPoints(Point2d pt) {
        Point2d n = new Point2d(-_ln.V.Y, _ln.V.X);
        Line2d ln = Line2d.FromVector(pt, n);
        Point2d p = Point2d.Zero;
        IntersectionCode i = (IntersectionCode)_ln.Intersection(ln, out p);
        if (i == IntersectionCode.OnA) return new Point2d[] { p };
        return new Point2d[0];
    }

    public override void SetControlPoint(int i, Point2d pt) {
        // Index 0 replaces A and index 1 replaces B; any other index throws.
        if (i == 1) _ln = new Line2d(_ln.A, pt);
        else if (i == 0) _ln = new Line2d(pt, _ln.B);
        else throw new ArgumentOutOfRangeException("i", i, "Only two points on a line curve");
    }

    public override Point2d GetControlPoint(int i) {
        return _ln[i];
    }

    public override int GetControlPointCount() {
        return 2;
    }

    public override RoCValue CurvaturePair(double t) {
        return new RoCValue(1, 0);
    }

    /// <summary>
    /// Each t cuts at A + t·V and adds the segment from the previous cut, so tvals should be
    /// ascending fractions.
    /// </summary>
    protected override void SplitCore(IEnumerable<double> tvals, List<Curve2d> curves) {
        Point2d p = A;
        foreach (var t in tvals) {
            Point2d p1 = A + t * V;
            curves.Add(new LineCurve2d(new Line2d(p, p1)));
            p = p1;
        }
    }

    public Point2d PointAtFraction(double fraction) { return A + V * fraction; }
}
}
