/*
 * Bundles the state of one seam end: the current, previous and next seam entities and plain
 * entities, with their tangents, distances, curve flags, intersection points and codes, seam
 * widths and angles. Because it is a struct with public fields, it is copied when passed by value.
 * A method that fills it in must therefore take it by ref or return it.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities.Extensions
{
    public struct SeamEndParams
    {
        public ContinuousEntity currentSeamEntity;
        public ContinuousEntity previousSeamEntity;
        public ContinuousEntity nextSeamEntity;
        public ContinuousEntity currentEntity;
        public ContinuousEntity previousEntity;
        public ContinuousEntity nextEntity;
        public bool previousEntityIsNull;
        public bool nextEntityIsNull;

        public Line2d previousEndTangent;
        public Line2d currentStartTangent;
        public Line2d currentEndTangent;
        public Line2d nextStartTangent;

        public double distToPrevious;
        public double distToNext;

        public bool currentSeamEntityIsCurve;
        public bool previousSeamEntityIsCurve;
        public bool nextSeamEntityIsCurve;

        public Point2d currentToPreviousIntersectionPoint;
        public IntersectionCode currentToPreviousIntersectionCode;
        public Point2d nextToCurrentIntersectionPoint;
        public IntersectionCode nextToCurrentIntersectionCode;

        public double currentSeamWidth;
        public double previousSeamWidth;
        public double nextSeamWidth;

        public double previousAngle;
        public double nextAngle;
    }
}
