#region Using Directives

using System;

#endregion

namespace Quaneren.Core
{
    /// <summary>
    /// Base for ranges between bounds A and B. Bounds are never reordered or checked, so when A is
    /// greater than B no value passes Contains and the range is empty. Subclasses decide which ends
    /// are inclusive.
    /// </summary>
    public abstract class Interval<T> where T : IComparable<T>
    {
        #region Private Fields

        private T a;

        private T b;

        #endregion

        #region Constructors
        /// <summary>
        /// Closed UNIT interval as a static singleton
        /// </summary>
        private static Interval<double> _intervalClosedUnit = Interval<double>.Closed(0.0, 1.0);

        /// <summary>
        /// Open interval as a static singleton
        /// </summary>
        private static Interval<double> _intervalOpenUnit = Interval<double>.Open(0.0, 1.0);

        //open a unit interval
        private static Interval<double> _intervalOpenAUnit = Interval<double>.OpenA(0.0, 1.0);

        //Open B unit interval
        private static Interval<double> _intervalOpenBUnit = Interval<double>.OpenB(0.0, 1.0);

        /// <summary>
        /// Closed UNIT interval
        /// </summary>
        public static Interval<double> ClosedUnit
        {
            get { return _intervalClosedUnit; }
        }

        /// <summary>
        /// Open UNIT interval
        /// </summary>
        public static Interval<double> OpenUnit
        {
            get { return _intervalOpenUnit; }
        }

        /// <summary>
        /// Unit range (0, 1] with 0 excluded and 1 included.
        /// </summary>
        public static Interval<double> OpenAUnit
        {
            get { return _intervalOpenAUnit; }
        }

        /// <summary>
        /// Unit range [0, 1) with 0 included and 1 excluded.
        /// </summary>
        public static Interval<double> OpenBUnit
        {
            get { return _intervalOpenBUnit; }
        }

        /// <summary>
        /// Constructo of an interval from two bounds
        /// </summary>
        /// <param name="t0">Initial Bound</param>
        /// <param name="t1">Final Bound</param>
        protected Interval(T t0, T t1)
        {
            this.a = t0;
            this.b = t1;
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Quick Clone for intervals with different bounds
        /// </summary>
        /// <param name="newA">New Left Bound</param>
        /// <param name="newB">New Right Bound</param>
        /// <returns>New Instance of intervals with new bounds</returns>
        public Interval<T> Clone(T newA, T newB)
        {
            // Cloning through the virtual Clone keeps the concrete kind of range, so only the
            // bounds change and open or closed ends are kept.
            Interval<T> c = this.Clone();
            c.a = newA;
            c.b = newB;
            return c;
        }

        public abstract Interval<T> Clone();

        /// <summary>
        /// Returns an open interval
        /// </summary>
        /// <param name="t0">Initial Bound</param>
        /// <param name="t1">Final Bound</param>
        /// <returns>New open interval instance</returns>
        public static Interval<T> Open(T t0, T t1)
        {
            return new OpenInterval<T>(t0, t1);
        }


        /// <summary>
        /// Returns an OpenA interval
        /// </summary>
        /// <param name="t0">Initial Bound</param>
        /// <param name="t1">Final Bound</param>
        /// <returns>New open interval instance</returns>
        public static Interval<T> OpenA(T t0, T t1)
        {
            return new OpenAInterval<T>(t0, t1);
        }



        /// <summary>
        /// Returns an OpenB interval
        /// </summary>
        /// <param name="t0">Initial Bound</param>
        /// <param name="t1">Final Bound</param>
        /// <returns>New open interval instance</returns>
        public static Interval<T> OpenB(T t0, T t1)
        {
            return new OpenBInterval<T>(t0, t1);
        }
        /// <summary>
        /// Returns a closed interval
        /// </summary>
        /// <param name="t0">Initial Bound</param>
        /// <param name="t1">Final Bound</param>
        /// <returns>New closed interval</returns>
        public static Interval<T> Closed(T t0, T t1)
        {
            return new ClosedInterval<T>(t0, t1);
        }

        #endregion Public Methods and Operators

        #region Properties

        /// <summary>
        /// Lower bound as passed in; it is not checked against B.
        /// </summary>
        public T A { get { return a; } }

        public T B { get { return b; } }

        /// <summary>
        /// Determines if the interval contains another interval bounds
        /// </summary>
        /// <param name="i">Other interval to test for containment</param>
        /// <returns>True if the other interval is fully contained</returns>
        public bool Contains(Interval<T> i)
        {
            return (this.Contains(i.A) || (i.A.CompareTo(this.A) == 0 && !i.IsClosedA))
                && (this.Contains(i.B) || (i.B.CompareTo(this.B) == 0 && !i.IsClosedB));
        }

        public abstract bool Contains(T t);
        /// <summary>
        /// Determines if the interval excludes another, in the sense that
        /// the element is not contained
        /// </summary>
        /// <param name="t">Element to test for exclusion</param>
        /// <returns>True if the element is excluded</returns>
        public bool Excludes(T t)
        {
            return !this.Contains(t);
        }

        /// <summary>
        /// Returns true if the interval is open
        /// </summary>
        public bool IsOpen
        {
            // True for the half-open kinds as well, because only ClosedInterval reports IsClosed.
            get { return !this.IsClosed; }
        }

        /// <summary>
        /// Returns true if the interval is Closed
        /// </summary>
        public abstract bool IsClosed { get; }

        /// <summary>
        /// Returns true if the A side of the interval is closed
        /// </summary>
        public virtual bool IsClosedA
        {
            // By default both ends follow IsClosed; the half-open kinds override one or both ends.
            get { return this.IsClosed; }
        }

        /// <summary>
        /// Returns true if the B side of the interval is closed
        /// </summary>
        public virtual bool IsClosedB
        {
            get { return this.IsClosed; }
        }

        /// <summary>
        /// Determines if the current interval overlaps the specified interval.
        /// </summary>
        /// <param name="I"> The interval to test for overlapping. </param>
        /// <returns> True if the intervals overlap, false otherwise. </returns>
        public bool Overlaps(Interval<T> I)
        {
            return this.Contains(I.A) || this.Contains(I.B) || I.Contains(this.A) || I.Contains(this.B)
                || (this.A.CompareTo(I.A) == 0 && this.B.CompareTo(I.B) == 0 && this.A.CompareTo(this.B) < 0);
        }

        #endregion Properties
    }

    public class OpenInterval<T> : Interval<T> where T : IComparable<T>
    {
        public OpenInterval(T t0, T t1)
            :
                base(t0, t1)
        {
        }

        public override Interval<T> Clone()
        {
            return new OpenInterval<T>(this.A, this.B);
        }

        public override bool Contains(T t)
        {
            // Both ends are excluded: for (0, 1), 0 and 1 give false and 0.5 gives true.
            return t.CompareTo(this.A) > 0 && t.CompareTo(this.B) < 0;
        }

        public override bool IsClosed
        {
            get { return false; }
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", this.A, this.B);
        }
    }

    public class ClosedInterval<T> : Interval<T> where T : IComparable<T>
    {
        public ClosedInterval(T t0, T t1)
            :
                base(t0, t1)
        {
        }

        public override Interval<T> Clone()
        {
            return new ClosedInterval<T>(this.A, this.B);
        }

        public override bool Contains(T t)
        {
            // Both ends are included, so [2, 2] holds exactly the value 2.
            return t.CompareTo(this.A) >= 0 && t.CompareTo(this.B) <= 0;
        }

        public override bool IsClosed
        {
            get { return true; }
        }

        public override string ToString()
        {
            return string.Format("[{0}, {1}]", this.A, this.B);
        }
    }

    public class OpenAInterval<T> : Interval<T> where T : IComparable<T>
    {
        public OpenAInterval(T tA, T tB)
            : base(tA, tB)
        {

        }
        public override Interval<T> Clone()
        {
            return new OpenAInterval<T>(this.A, this.B);
        }

        /// <summary>
        /// A is excluded and B is included.
        /// </summary>
        public override bool Contains(T t)
        {
            // For (0, 1], 0 gives false and 1 gives true.
            return t.CompareTo(this.A) > 0 && t.CompareTo(this.B) <= 0;
        }

        /// <summary>
        /// Only fully closed ranges report IsClosed, so this returns false although B is closed.
        /// </summary>
        public override bool IsClosed
        {
            get { return false; }

        }
        public override bool IsClosedA
        {
            get { return false; }

        }
        public override bool IsClosedB
        {
            get { return true; }


        }
        public override string ToString()
        {
            return string.Format("({0}, {1}]", this.A, this.B);
        }
    }

    public class OpenBInterval<T> : Interval<T> where T : IComparable<T>
    {
        public OpenBInterval(T tA, T tB)
            : base(tA, tB)
        {

        }
        public override Interval<T> Clone()
        {
            return new OpenBInterval<T>(this.A, this.B);
        }

        /// <summary>
        /// A is included and B is excluded.
        /// </summary>
        public override bool Contains(T t)
        {
            // For [0, 1), 0 gives true and 1 gives false.
            return t.CompareTo(this.A) >= 0 && t.CompareTo(this.B) < 0;
        }

        public override bool IsClosed
        {
            get { return false; }

        }
        public override bool IsClosedA
        {
            get { return true; }

        }
        public override bool IsClosedB
        {
            get { return false; }


        }
        public override string ToString()
        {
            return string.Format("[{0}, {1})", this.A, this.B);
        }
    }
}
