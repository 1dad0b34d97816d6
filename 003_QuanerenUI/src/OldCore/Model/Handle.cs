using System;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>A point of an entity that the user can grab and move; Location moves it.</summary>
    public abstract class Handle
    {
        public HandleStyle Style { get; set; }

        public bool IsSelected { get; set; }

        public abstract Point2d Location { get; set; }

        /// <summary>Moves the handle; false when the entity refused the point.</summary>
        public abstract bool MoveTo(Point2d pt);
    }

    /// <summary>A handle whose location is read and written through delegates of its entity.</summary>
    public class DelagateHandle : Handle
    {
        private readonly GetHandleLocation _get;
        private readonly SetHandleLocation _set;

        internal DelagateHandle(GetHandleLocation get, SetHandleLocation set)
        {
            _get = get;
            _set = set;
        }

        public override Point2d Location
        {
            get { return _get(); }
            set { _set(value); }
        }

        public override bool MoveTo(Point2d pt)
        {
            return _set(pt);
        }
    }
}
