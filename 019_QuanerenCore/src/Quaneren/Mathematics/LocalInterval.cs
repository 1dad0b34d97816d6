/*
 * Splits a range between two segment-local positions into one LocalInterval per segment. Each
 * position pairs a segment index with a parameter inside that segment.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Mathematics {
  public struct LocalT {
    double _t;
    int _i;

    public LocalT(int i, double t) {
      _i = i;
      _t = t;
    }

    public double T {
      get {
        return _t;
      }
    }

    public int Segment {
      get {
        return _i;
      }
    }
  }

  public struct LocalInterval {
    Interval<double> _I;
    int _i;

    public LocalInterval(int iSegment, Interval<double> I) {
      _i = iSegment;
      _I = I;
    }

    public Interval<double> Interval {
      get {
        return _I;
      }
    }

    public int Segment {
      get {
        return _i;
      }
    }

    /// <summary>
    /// Segments are visited from locA.Segment up to locB.Segment. For example, locA=(1,0.25) and
    /// locB=(3,0.5) yield segment 1 from 0.25 to 1, segment 2 as OpenA(0,1), and segment 3 ending
    /// at 0.5.
    /// </summary>
    public static IEnumerable<LocalInterval> Span(Interval<double> I, LocalT locA, LocalT locB) {
      if(locA.Segment == locB.Segment) {
        yield return new LocalInterval(locA.Segment, I.Clone(locA.T, locB.T));
        yield break;
      }

      // Only the first piece takes its A-end closedness from I.
      if(I.IsClosedA) {
        yield return new LocalInterval(locA.Segment, Interval<double>.Closed(locA.T, 1));
      } else {
        yield return new LocalInterval(locA.Segment, Interval<double>.OpenA(locA.T, 1));
      }

      for(int iSegment = locA.Segment + 1; iSegment < locB.Segment; iSegment++) {
        yield return new LocalInterval(iSegment, Interval<double>.OpenA(0, 1));
      }

      // The last piece takes I's B-end closedness at locB.T.
      if(I.IsClosedB) {
        yield return new LocalInterval(locB.Segment, Interval<double>.OpenA(0, locB.T));
      } else {
        yield return new LocalInterval(locB.Segment, Interval<double>.Open(0, locB.T));
      }
    }
  }
}
