/*
 * Defines an immutable transition between two states, optionally carrying one action run during
 * the transition and another run after it. Equality and hashing use only the endpoints, so two
 * edges with the same From and To but different actions compare equal.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Quaneren.Core.States
{
    /// <summary>
    /// Represents a possible transition from one State to another.
    /// </summary>
    [DebuggerDisplay("{From}->{To}")]
    public struct Edge
    {
        private readonly State _from;
        public State From
        {
            get { return _from; }
        }

        private readonly State _to;
        public State To
        {
            get { return _to; }
        }

        private readonly Action _transitionAction;
        public Action TransitionAction
        {
            get { return _transitionAction; }
        }

        private readonly Action _postTransitionAction;
        public Action PostTransitionAction
        {
            get { return _postTransitionAction; }
        }

        public Edge(State from, State to, Action transitionAction=null, Action postTransitionAction=null)
        {
            _from = from;
            _to = to;
            _transitionAction = transitionAction;
            _postTransitionAction = postTransitionAction;
        }

        /// <summary>
        /// Lazily yields one edge without actions from the source to each target; a target listed
        /// twice yields two equal edges.
        /// </summary>
        public static IEnumerable<Edge> BuildMany(State from, params State[] to)
        {
            foreach (State state in to)
                yield return new Edge(from, state);
        }

        /// <summary>
        /// Overridden Equals.  All that matters is the From and To Compare
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Edge))
                return false;

            return this == (Edge)obj;
        }

        /// <summary>
        /// Overridden GetHashCode.  Combines the hashes of the From and To states.
        /// </summary>
        public override int GetHashCode()
        {
            // Adding the two hashes gives A->B and B->A the same hash; == still tells them apart
            // because it checks direction.
            return From.GetHashCode() + To.GetHashCode();
        }

        public static bool operator ==(Edge a, Edge b)
        {
            return a.From == b.From && a.To == b.To;
        }

        public static bool operator !=(Edge a, Edge b)
        {
            // Written as the exact negation of ==, so the two operators never both hold.
            return a.From != b.From || a.To != b.To;
        }

    }
}
