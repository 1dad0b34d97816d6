using System;

namespace Quaneren.Mathematics
{
    /// <summary>
    /// A range from A to B whose ends are each open or closed. The old curves name it in their own
    /// namespace (the current Core's Interval&lt;T&gt; is generic, so a using alias cannot stand for it).
    /// </summary>
    [Serializable]
    public class Interval<T> where T : IComparable<T>
    {
        private readonly T _a;
        private readonly T _b;
        private readonly bool _closedA;
        private readonly bool _closedB;

        private Interval(T a, T b, bool closedA, bool closedB)
        {
            _a = a;
            _b = b;
            _closedA = closedA;
            _closedB = closedB;
        }

        public static Interval<T> Closed(T a, T b)
        {
            return new Interval<T>(a, b, true, true);
        }

        public static Interval<T> Open(T a, T b)
        {
            return new Interval<T>(a, b, false, false);
        }

        /// <summary>Open at A, closed at B.</summary>
        public static Interval<T> OpenA(T a, T b)
        {
            return new Interval<T>(a, b, false, true);
        }

        /// <summary>Closed at A, open at B.</summary>
        public static Interval<T> OpenB(T a, T b)
        {
            return new Interval<T>(a, b, true, false);
        }

        /// <summary>The same kind of range between new ends.</summary>
        public Interval<T> Clone(T a, T b)
        {
            return new Interval<T>(a, b, _closedA, _closedB);
        }

        public T A
        {
            get { return _a; }
        }

        public T B
        {
            get { return _b; }
        }

        public bool IsClosedA
        {
            get { return _closedA; }
        }

        public bool IsClosedB
        {
            get { return _closedB; }
        }

        public bool Contains(T t)
        {
            int ca = t.CompareTo(_a), cb = t.CompareTo(_b);
            return (_closedA ? ca >= 0 : ca > 0) && (_closedB ? cb <= 0 : cb < 0);
        }

        public bool Contains(Interval<T> i)
        {
            return Contains(i.A) && Contains(i.B);
        }

        public override string ToString()
        {
            return string.Format("{0}{1}, {2}{3}", _closedA ? "[" : "(", _a, _b, _closedB ? "]" : ")");
        }
    }
}
