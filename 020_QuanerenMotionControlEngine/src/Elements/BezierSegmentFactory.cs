using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.MotionControl.Engine.ElementGeneration;
using Quaneren.MotionControl.Engine.Utilities;

namespace Quaneren.MotionControl.Engine.Elements {
  /// <summary>
  /// Breaks a bezier into pieces between curvature extrema and inflections, each sampled into arc
  /// data, with tight fillets replaced by straight lines.
  /// </summary>
  public static class BezierSegmentFactory {
    /// <summary>
    /// Splits bezier curve into continuous segments of constant curvature arcs.
    /// </summary>
    /// <param name="curve">Bezier curve.</param>
    /// <param name="tool">Tool used with the bezier curve.</param>
    /// <param name="config">Generation configuration.</param>
    /// <returns>Elements that compute the curve.</returns>
    public static IReadOnlyList<Element> SubdivideBezier(Bezier curve, ToolInstance tool, ElementGeneratorConfig config)
      => SubdivideBezier(curve, tool.Profile.IsSteered, tool.UpDelay, tool.DownDelay, config.IncludeToolDelays, config.FilletCloseness);

    /// <summary>
    /// Splits bezier curve into continuous segments of constant curvature arcs.
    /// </summary>
    /// <param name="curve">Bezier curve.</param>
    /// <param name="isToolSteered">True if the current tool used during the curve motion is steered, false otherwise.</param>
    /// <param name="toolUpDelay">Tool lift up delay.</param>
    /// <param name="toolDownDelay">Tool set down delay.</param>
    /// <param name="includeToolDelays">True to include tool up/down delays in steered tool turning, false to not.</param>
    /// <param name="filletCloseness">Minimum closeness to detect fillet during curvature maximum.</param>
    /// <returns>Elements that compute the curve.</returns>
    public static IReadOnlyList<Element> SubdivideBezier(Bezier curve, bool isToolSteered, double toolUpDelay,
                                                         double toolDownDelay, bool includeToolDelays, double filletCloseness) {
      var result = new List<Element>();

      // Curve shape analysis
      double[] inflectionPoints = curve.InflectionPoints().OrderBy(t => t).ToArray();
      var zeroSlopePoints = new List<double>();
      // Without inflections, curvature is sampled every 0.002 in t and each change of slope
      // between rising and falling is recorded as a maximum or minimum.
      if (inflectionPoints.Length == 0) {
        double prevT = 0.002d;
        double prev = curve.Curvature(prevT);
        // The first sampled step decides the direction: if curvature rises from t=0 to t=0.002,
        // the next turn is a maximum.
        bool lookingForMaxima = curve.Curvature(0d) < prev;
        for (double t = prevT + 0.002d; t < 1d; t += 0.002d) {
          double curvature = curve.Curvature(t);
          if (lookingForMaxima) {
            if (curvature < prev && prevT > 0d) { // Found a maxima
              zeroSlopePoints.Add(GetPreciseCurvatureExtremaTValue(curve, prevT, t, true));
              lookingForMaxima = false;
            }
          } else if (curvature > prev && prevT > 0d) { // Found a minima
            zeroSlopePoints.Add(GetPreciseCurvatureExtremaTValue(curve, prevT, t, false));
            lookingForMaxima = true;
          }
          prev = curvature;
          prevT = t;
        }
      } else {
        // With n inflections there are n+1 spans, and one curvature maximum is taken per span.
        for (int i = 0; i <= inflectionPoints.Length; i++) {
          double start = inflectionPoints.Length == 0 || i == 0 ? 0d : inflectionPoints[i - 1];
          double end = i == inflectionPoints.Length ? 1d : inflectionPoints[i];
          double maxCurvature = 0d;
          double maxCurvatureT = 0d;
          for (double t = start; t < end; t += 0.002d) {
            double curvature = curve.Curvature(t);
            if (curvature > maxCurvature) {
              maxCurvature = curvature;
              maxCurvatureT = t;
            } else if (maxCurvatureT > 0d) {
              maxCurvatureT = GetPreciseCurvatureExtremaTValue(curve, maxCurvatureT, t, true);
              break;
            }
          }
          // A span whose curvature never exceeds zero adds t=0.
          zeroSlopePoints.Add(maxCurvatureT);
        }
        zeroSlopePoints.AddRange(inflectionPoints);
      }

      // Splitting the curve
      var splits = curve.Split(zeroSlopePoints.ToArray(), out var tVals);
      // The split t values must be bracketed by 0 and 1, so that tVals[i] and tVals[i + 1] bound
      // splits[i].
      if (!tVals.Contains(0d))
        tVals.Add(0d);
      if (!tVals.Contains(1d))
        tVals.Add(1d);
      tVals.Sort();

      // Create segments between local extrema
      for (int i = 0; i < splits.Count; i++) {
        double currentExtremeT = tVals[i];
        double end = tVals[i + 1];
        double globalT = end - currentExtremeT;
        double startCurvature = curve.Curvature(currentExtremeT);
        double endCurvature = curve.Curvature(end);
        double maxCurvature = Math.Max(startCurvature, endCurvature);

        // Find fillet - first step, detect brake down (changing from fillet to arc)
        bool extremaAdded = true;
        var additionalElements = new List<Element>();
        // A sharp rise in curvature toward the end of a piece that has a following piece is
        // treated as a possible fillet centered on the shared point.
        if (maxCurvature > 300d && startCurvature < endCurvature && i < splits.Count - 1) {
          // We've found further limit on curve that will act as our focal point
          // Now we need to estimate the distance to the other limit (fillet ending approximation)
          var focalPoint = splits[i].End;
          double length = filletCloseness;

          // Setup end lookup table
          BezierPoint[] endLookup;
          int endLookupStart;
          // A piece no longer than filletCloseness gets a two-entry table holding its far
          // endpoint, so index 1 is the whole piece.
          if (splits[i].GetArcLength() <= length) {
            endLookup = new[] {
                              new BezierPoint(focalPoint, 1d),
                              new BezierPoint(splits[i].Start, 0d)
                            };
            endLookupStart = 1;
          } else {
            endLookup = CreateLookupTable(splits[i], true);
            endLookupStart = FindCircleIntersection(focalPoint, length, endLookup);
          }

          // Setup start lookup table
          BezierPoint[] startLookup;
          int startLookupStart;
          if (splits[i + 1].GetArcLength() <= length) {
            startLookup = new[] {
                                new BezierPoint(focalPoint, 0d),
                                new BezierPoint(splits[i + 1].End, 1d)
                              };
            startLookupStart = 1;
          } else {
            startLookup = CreateLookupTable(splits[i + 1], false);
            startLookupStart = FindCircleIntersection(focalPoint, length, startLookup);
          }

          // Then we search for the path between limits - decreasing various variables to find the exact start
          if (endLookupStart >= 0 && startLookupStart >= 0) {
            bool foundFillet = false;
            Point intersection;
            // Both indices step back toward the focal point until the tangent lines meet inside
            // the circle, and neither index goes below 1.
            do {
              // Find intersection point to help us make detection more precise
              var curEnd = endLookup[endLookupStart];
              var curStart = startLookup[startLookupStart];
              var entryTangent = splits[i].TangentAtT(curEnd.T);
              var exitTangent = splits[i + 1].TangentAtT(curStart.T);
              var entry = curEnd.Point + entryTangent;
              var exit = curStart.Point - exitTangent;
              if (GetLineIntersection(curEnd.Point, entry, curStart.Point, exit, out intersection) && focalPoint.IsWithinRadius(intersection, length)) {
                foundFillet = true;
                break;
              }

              if (endLookupStart > 1)
                --endLookupStart;
              if (startLookupStart > 1)
                --startLookupStart;
            } while (endLookupStart > 1 || startLookupStart > 1);

            if (foundFillet) {
              // Now we need to cut out the fillet from both beziers and calculate linear line that will replace it
              double bezierEndT = endLookup[endLookupStart].T;
              double bezierStartT = startLookup[startLookupStart].T;
              var endSegments = splits[i].Split(new[] {
                                                    bezierEndT
                                                  }, out _);
              var newEndBezier = endSegments[0];
              var startSegments = splits[i + 1].Split(new[] {
                                                       bezierStartT
                                                     }, out _);
              // When the split yields only one piece, the cut fell on an end and the remaining
              // piece is reused as is.
              var newStartBezier = startSegments.Count == 2 ? startSegments[1] : startSegments[0];
              Point newEnd;
              if (endSegments.Count > 1) {
                splits[i] = newEndBezier;
                newEnd = newEndBezier.End;
              } else {
                extremaAdded = false;
                newEnd = newEndBezier.Start;
              }

              Point newStart;
              Line middleLine;
              if (startSegments.Count > 1) {
                splits[i + 1] = newStartBezier;
                newStart = newStartBezier.Start;
                middleLine = new Line(intersection, newStart, curve.ToolIndex, 0d);
                if (i < tVals.Count - 2) {
                  // Moves the next piece's start t to the cut point so that its arcs sample the
                  // shortened piece.
                  tVals[i + 1] = GetGlobalT(bezierStartT, end, tVals[i + 2] - tVals[i + 1]);
                }
              } else {
                newStart = newStartBezier.End;
                // The final line takes the curve's exit angle change, because it now ends the
                // curve.
                double angleChange = i + 1 == splits.Count - 1 ? curve.NextElementAngleChange : 0d;
                double revsChange = (Point.AngleBetween(newStartBezier.TangentAtT(1d), newStart - intersection)).ToRevs() + angleChange;
                middleLine = new Line(intersection, newStart, curve.ToolIndex, revsChange);
                // The next piece is removed entirely once the line replaces it, and tVals shrinks
                // with it to stay in step with splits.
                splits.RemoveAt(i + 1);
                tVals.RemoveAt(i + 1);
              }

              // Finally create it's linear elements
              var beforeStart = intersection - newEnd;
              var afterStart = newStart - intersection;
              double revs = (Point.AngleBetween(beforeStart, afterStart)).ToRevs();
              var before = new Line(newEnd, intersection, curve.ToolIndex, revs);
              additionalElements.Add(before);

              // Insert steering decision elements
              if (isToolSteered) {
                TryInsertTurn(revs, toolUpDelay, toolDownDelay, curve.ToolIndex, additionalElements, includeToolDelays);
              }

              additionalElements.Add(middleLine);

              // Narrows this piece's global t span to end at the cut point.
              end = GetGlobalT(bezierEndT, currentExtremeT, globalT);
              globalT = end - currentExtremeT;
              endCurvature = curve.Curvature(end);
              maxCurvature = Math.Max(startCurvature, endCurvature);
            } // ELSE - there's no fillet - continue as usual
          }
        }

        // Create each arc for the bezier - that's it for this specific part
        if (extremaAdded) {
          // Elements are very detailed even on straight curves therefore we reduce the arc count with this rule
          int arcCount = (int) Math.Ceiling(20 * GetCurvatureMultiplier(maxCurvature)) + 1;

          // Setup lookup table
          double lookupSpan = 1d / (arcCount - 1);
          var data = new BezierTangentVector[arcCount];

          for (int k = 0; k < arcCount; k++) {
            double localT = k * lookupSpan;
            double curveT = GetGlobalT(localT, currentExtremeT, globalT);
            // Arc length is measured along this piece, while tangent and radius come from the
            // whole curve at the matching global t.
            double arcLength = splits[i].ArcLengthAtT(localT); // That's what all other pieces in this chain 'expects'

            // Now we can generate arc
            var tangent = curve.TangentAtT(curveT);
            double radius = curve.RadiusOfCurvature(curveT);
            data[k] = new BezierTangentVector(arcLength, tangent.Angle, radius);
          }

          var segment = new BezierSegment(data, splits[i].GetArcLength(), maxCurvature, curve.ToolIndex, i < splits.Count - 1 || additionalElements.Count > 0 ? 0d : curve.NextElementAngleChange);
          result.Add(segment);
        }

        result.AddRange(additionalElements);
      }

      return result;
    }

    private static bool GetLineIntersection(Point aStart, Point aEnd, Point bStart, Point bEnd, out Point p) {
      // Line A end points
      double a1 = aStart.X;
      double b1 = aStart.Y;
      double c1 = aEnd.X;
      double d1 = aEnd.Y;
      // Line B end points
      double a2 = bStart.X;
      double b2 = bStart.Y;
      double c2 = bEnd.X;
      double d2 = bEnd.Y;

      // Determinant form of the intersection of two infinite lines through the given points.
      double xn = (a1 * d1 - b1 * c1) * (a2 - c2) - (a1 - c1) * (a2 * d2 - b2 * c2);
      double yn = (a1 * d1 - b1 * c1) * (b2 - d2) - (b1 - d1) * (a2 * d2 - b2 * c2);
      double d = (a1 - c1) * (b2 - d2) - (b1 - d1) * (a2 - c2);

      // Near-parallel lines give a near-zero denominator and count as no intersection.
      if (Math.Abs(d) < 1E-6d) {
        p = Point.Zero;
        return false;
      }

      p = new Point(xn / d, yn / d);

      return true;
    }

    private static double GetGlobalT(double localT, double globalStartT, double globalTSpan) => globalStartT + globalTSpan * localT;

    /// <summary>
    /// Adds lift, wait, turn, lower and wait steps only when the angle is nonzero and outside
    /// tangent tolerance; otherwise the list is left unchanged.
    /// </summary>
    public static void TryInsertTurn(double angle, double toolUpDelay, double toolDownDelay, int toolIndex, List<Element> elements, bool includeDelays) {
      if (Math.Abs(angle) > 1e-6 && !Utilities.Utilities.IsWithinTangentTolerance(angle)) {
        elements.Add(new Command(Constants.RaiseToolCommand, toolIndex, ConsumerType.Gantry));
        if (includeDelays) {
          elements.Add(new Delay(toolUpDelay, ConsumerType.Gantry, toolIndex));
        }
        elements.Add(new StopAndTurn(angle, toolIndex));
        elements.Add(new Command(Constants.LowerToolCommand, toolIndex, ConsumerType.Gantry));
        if (includeDelays) {
          elements.Add(new Delay(toolDownDelay, ConsumerType.Gantry, toolIndex));
        }
      }
    }

    /// <summary>
    /// Returns 101 samples walking from one end inward, with startAtEnd counting back from t=1.
    /// </summary>
    private static BezierPoint[] CreateLookupTable(Bezier bezier, bool startAtEnd) {
      const int length = 101;
      var result = new BezierPoint[length];
      // Pieces shorter than 1 are sampled over their whole t range; longer ones over only the 20%
      // of t nearest the chosen end.
      double range = bezier.GetArcLength() < 1d ? 1d : 0.2d;
      for (int i = 0; i < result.Length; i++) {
        double t = i / 100d * range;
        if (startAtEnd)
          t = 1d - t;
        result[i] = new BezierPoint(bezier.AtT(t), t);
      }

      return result;
    }

    /// <summary>
    /// Returns the index just past the sample whose distance to the point is closest to the radius,
    /// or -1 if the error keeps falling to the end of the table.
    /// </summary>
    private static int FindCircleIntersection(Point point, double radius, BezierPoint[] lookupTable) {
      double min = double.MaxValue;
      for (int i = 0; i < lookupTable.Length; i++) {
        double distance = Math.Abs((lookupTable[i].Point - point).Length - radius);
        if (distance < min) {
          min = distance;
        } else {
          return i;
        }
      }

      return -1;
    }

    private static double GetCurvatureMultiplier(double curvature) => Math.Min(Math.Max(1d, curvature * 7d), 10d);

    private static double GetPreciseCurvatureExtremaTValue(Bezier curve, double currentExtremeT, double end, bool increasing) {
      // Try to precisely find the limit
      double localExtremes = increasing ? 0d : double.MaxValue;
      // Rescans from 0.002 before the coarse sample in steps of 1E-4 and returns the first t where
      // the trend breaks.
      for (double k = Math.Max(currentExtremeT - 0.002, 0d); k < end; k += 1E-4d) {
        double curvature = curve.Curvature(k);
        if (increasing ? curvature > localExtremes : curvature < localExtremes) {
          localExtremes = curvature;
        } else {
          return k;
        }
      }

      // The coarse t is returned if the trend never breaks before the end.
      return currentExtremeT;
    }
  }
}
