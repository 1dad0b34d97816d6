using System;
using System.Diagnostics;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quaneren.Core.States
{
    /// <summary>
    /// Represents a graph of valid transitions (<see cref="Edge"/>) between <see cref="State"/>s.
    /// </summary>
    [DebuggerDisplay("Start: {StartState}")]
    public class StateGraph
    {
        private readonly ReadOnlyCollection<State> _states;
        private readonly ReadOnlyCollection<Edge> _edges;

        /// <summary>
        /// Gets a read only collection of States as the nodes in this StateGraph.
        /// </summary>
        public ReadOnlyCollection<State> States { get { return _states; } }

        /// <summary>
        /// Gets a read only collection of Edges as the connections between Nodes in this StateGraph.
        /// </summary>
        public ReadOnlyCollection<Edge> Edges { get { return _edges; } }

        private readonly State _startState = State.NullState;
        /// <summary>
        /// Gets the starting state that this graph begins with.
        /// </summary>
        public State StartState { get { return _startState; } }

        /// <summary>
        /// Constructs the Graph based off of a known set of objects and desired transitions.
        /// </summary>
        /// <param name="edges">Collection of desired transitions connecting the defined states.</param>
        /// <param name="start">Defines the Start state that this graph initializes into.</param>
        public StateGraph(IEnumerable<Edge> edges, State start)
        {
            // Materialised once so the edges are not enumerated twice.
            var localEdges = edges as IList<Edge> ?? edges.ToList();

            // A state shared by several edges appears here several times. Contains still works,
            // but the count is not the number of distinct states.
            _states =
                new ReadOnlyCollection<State>(
                    new List<State>(localEdges.SelectMany(GetStatesFromEdge)));
            // Distinct uses Edge equality, so for duplicate endpoints only the first edge's
            // actions survive.
            _edges =localEdges.Distinct().ToList().AsReadOnly();

            // Rejects an unconstructed State as the start.
            if (Equals(start, State.NullState))
                throw new ArgumentException("start state may not be the Start.NullState object.");

            // The start must be an endpoint of at least one edge, so an empty edge list always
            // throws here.
            if (!_states.Contains(start))
                throw new ArgumentException("start state must exist in states collection.");

            _startState = start;
        }

        /// <summary>
        /// Given an <see cref="Edge"/> this function enumerates the source and target states to 
        /// return them later.  ( Used in Linq.SelectMany to perform complex queries )
        /// </summary>
        /// <param name="edge">The edge to operate on.</param>
        /// <returns>Yields the source and target states found in the edge provided.</returns>
        private static IEnumerable<State> GetStatesFromEdge(Edge edge)
        {
            yield return edge.From;
            yield return edge.To;
        }

        /// <summary>
        /// Determines if an edge exists in this state graph given the desired source and target states.
        /// </summary>
        public bool EdgeExists(State sourceState, State targetState)
        {
            // Returns false when either state is missing, where GetEdge would throw instead.
            return (States.Contains(sourceState) && States.Contains(targetState) 
                && Edges.Where(edge => edge.From == sourceState)
                    .Where(edge => edge.To == targetState).Any());
        }

        /// <summary>
        /// Returns an edge from this state graph given the desired source and target states.
        /// </summary>
        /// <param name="sourceState">The transition source (starting state)</param>
        /// <param name="targetState">The transition target (ending state)</param>
        public Edge GetEdge(State sourceState, State targetState)
        {
            if (!States.Contains(sourceState) || !States.Contains(targetState))
                throw new ArgumentException(
                    "The State Graph does not contain both desired states for this edge.");

            var foundEdges = Edges.Where(edge => edge.From == sourceState).Where(edge => edge.To == targetState);

            // The Any check and the return both run the query. The match returned is the only one,
            // because duplicates were removed in the constructor.
            if (foundEdges.Any())
                return foundEdges.FirstOrDefault();

            throw new ArgumentException("The Edge does not exist in this graph.");
        }
    }
}
