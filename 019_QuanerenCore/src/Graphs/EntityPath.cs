/*
 * Holds an ordered run of directed entities and turns it into a polyline. Poly builds the polyline
 * on first use by appending each entity's directed polyline, passing 0.005. For a closed path it
 * also makes the last point meet the first, and SeamedPoly returns the same object. The private
 * iterators split point and entity sequences into pairs, close them or trim them to given points.
 * AppendNonDuplicate and ClosePoly edit a Poly2d in place, with a 0.005 snap distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Graphs
{
    public class EntityPath : IEnumerable<DirectedEntity>
    {
        /// <summary>
        /// Immutable pair of values, used for neighbouring items of a sequence.
        /// </summary>
        private class Pair<T>
        {
            private T _first;
            private T _second;
            private Pair() { }
            public Pair(T first,T second)
            {
                _first = first;
                _second = second;
            }
            public T First { get { return _first; } }
            public T Second { get { return _second; } }
        }

        private Stack<DirectedEntity> _path;
        private Poly2d _poly;
        protected EntityPath() { }
        /// <summary>
        /// Copying the caller's stack keeps this path fixed while the caller goes on pushing and
        /// popping. The Stack copy constructor pushes the source in enumeration order, top first,
        /// so the copy's top is the source's bottom. Enumerating _path therefore yields entities in
        /// the order they were first pushed.
        /// </summary>
        public EntityPath(Stack<DirectedEntity> path)
        {
            _path = new Stack<DirectedEntity>(path);
        }
        /// <summary>
        /// EntityCycle overrides this to return true, which makes Poly close the polyline.
        /// </summary>
        public virtual bool IsClosed { get { return false; } }
        public Poly2d Poly
        {
            get
            {
                // The result is cached in _poly. A path with no points leaves it null, so every
                // later access rebuilds it and returns null again.
                if (_poly == null)
                {
                    _poly = new Poly2d();
                    bool first = true;
                    foreach (DirectedEntity de in _path)
                    {
                        if (first)
                        {
                            _poly.Append(de.GetDirectedPoly(new PositiveDouble(5.0 / 1000)));//An arbitrary number.
                        }
                        else
                        {
                            _poly.Append(de.GetDirectedPoly(new PositiveDouble(5.0 / 1000)), 1);//Arbitrary number.
                        }
                        first = false;
                    }
                    if (_poly.Count > 0)
                    {
                        if (IsClosed)
                        {
                            // Ends within 0.01 of each other are joined by overwriting the first
                            // point with the last; the inner Poly call returns the cached _poly
                            // because it is no longer null. Ends further apart are joined by
                            // appending the first point.
                            if (_poly.End.IsWithinCircle(_poly.Start,0.01))
                            {
                                _poly[0] = this.Poly.End;
                            }
                            else
                            {
                                _poly.Add(_poly[0]);
                            }
                        }
                    }
                    else
                    {
                        _poly = null;
                    }
                }
                return _poly;
            }
        }
        /// <summary>
        /// Yields each pair of neighbours: [a, b, c] gives (a, b) and (b, c). A single item gives
        /// nothing, and no items throws InvalidOperationException once enumeration starts.
        /// </summary>
        private static IEnumerable<Pair<T>> Segments<T>(IEnumerable<T> items)
        {
            IEnumerator<T> e = items.GetEnumerator();
            if (!e.MoveNext())
            {
                throw new InvalidOperationException("No segments in entity path.");
            }
            T prev = e.Current;
            while (e.MoveNext())
            {
                yield return new Pair<T>(prev,e.Current);
                prev = e.Current;
            }
        }
        /// <summary>
        /// Repeats the first item at the end: [a, b, c] gives a, b, c, a.
        /// </summary>
        private static IEnumerable<T> Closed<T>(IEnumerable<T> items)
        {
            IEnumerator<T> e = items.GetEnumerator();
            e.MoveNext();
            T first = e.Current;
            yield return first;
            while (e.MoveNext())
            {
                yield return e.Current;
            }
            yield return first;
        }
        /// <summary>
        /// Pairs every entity with the next and the last with the first: [a, b, c] gives (a, b),
        /// (b, c), (c, a).
        /// </summary>
        private IEnumerable<Pair<DirectedEntity>> Corners(IEnumerable<DirectedEntity> cycle)
        {
            return Segments(Closed(cycle));
        }
        /// <summary>
        /// Keeps the points up to and including index iClose returned by ClosestSegment, then ends
        /// exactly at pt.
        /// </summary>
        private IEnumerable<Point2d> TrimPolyEnd(IEnumerable<Point2d> points, Point2d pt)
        {
            Poly2d poly = new Poly2d(points, false);
            int iClose = poly.ClosestSegment(pt);
            for (int i = 0; i <= iClose; i++)
            {
                yield return poly[i];
            }
            yield return pt;
        }
        /// <summary>
        /// Mirror of TrimPolyEnd: starts exactly at pt and keeps the points after index iClose.
        /// </summary>
        private IEnumerable<Point2d> TrimPolyStart(IEnumerable<Point2d> points, Point2d pt)
        {
            Poly2d poly = new Poly2d(points, false);
            int iClose = poly.ClosestSegment(pt);
            yield return pt;
            for (int i = iClose + 1; i < poly.Count; i++)
            {
                yield return poly[i];
            }
        }
        /// <summary>
        /// Yields start, then the points from iS + 1 to iE, then end.
        /// </summary>
        private IEnumerable<Point2d> TrimPoly(IEnumerable<Point2d> points, Point2d start, Point2d end)
        {
            Poly2d poly = new Poly2d(points, false);
            int iS = poly.ClosestSegment(start);
            int iE = poly.ClosestSegment(end);
            // When both points fall on segment 0 of a polyline whose first and last points lie
            // within 0.011, the index range would be empty, so iE is stretched to the last index
            // to take the whole loop. For five points this yields start, poly[1] to poly[4], end
            // instead of just start and end.
            if ((iS == 0) && (iS == iE))
            {
                if (poly[0].IsWithinCircle(poly[poly.Count - 1], 0.011))
                {
                    iE = poly.Count - 1;
                }
            }
            yield return start;
            for (int i = iS + 1; i <= iE; i++)
            {
                yield return poly[i];
            }
            yield return end;
        }
        /// <summary>
        /// An empty poly takes the first point as it is. After that, leading points within 0.005 of
        /// the poly's last point are skipped and all remaining points are added, so only duplicates
        /// at the join are dropped.
        /// </summary>
        private void AppendNonDuplicate(Poly2d poly, IEnumerable<Point2d> points)
        {
            IEnumerator<Point2d> e = points.GetEnumerator();
            if (!e.MoveNext())
            {
                return;
            }
            if (poly.Count == 0)
            {
                poly.Add(e.Current);
                if (!e.MoveNext())
                {
                    return;
                }
            }
            while (e.Current.IsWithinCircle(poly[poly.Count - 1], 0.005))
            {
                if (!e.MoveNext())
                {
                    return;
                }
            }
            do
            {
                poly.Add(e.Current);
            } while (e.MoveNext());
        }
        /// <summary>
        /// Snaps the last point onto the first when they are within 0.005, otherwise appends the
        /// first point; an empty poly is left unchanged.
        /// </summary>
        private void ClosePoly(Poly2d poly)
        {
            if (poly.Count > 0)
            {
                Point2d start = poly[0];
                Point2d end = poly[poly.Count - 1];
                if (start.IsWithinCircle(end, 0.005))
                {
                    poly[poly.Count - 1] = start;
                }
                else
                {
                    poly.Add(start);
                }
            }
        }
        public Poly2d SeamedPoly
        {
            get
            {
                return this.Poly;
            }
        }

        public IEnumerator<DirectedEntity> GetEnumerator()
        {
            foreach (DirectedEntity de in _path)
            {
                yield return de;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public int PathCount { get { return _path.Count; } }
        public IEnumerable<ContinuousEntity> ContinuousEntities
        {
            get
            {
                foreach (DirectedEntity de in _path)
                {
                    yield return de.Entity;
                }
            }
        }

        /// <summary>
        /// Compares each entry's entity with ent using ==, so the direction the entity is traversed
        /// in does not matter.
        /// </summary>
        internal bool Contains(ContinuousEntity ent)
        {
            foreach (DirectedEntity val in _path)
            {
                if (val.Entity == ent)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
