/*
 * Joins the open ends of continuous entities into vertices by tolerance matching, then searches
 * that graph for closed cycles and for branch-free paths. CreateGraph is the only way to build
 * one: it matches each end against the existing vertices and re-matches rejected ends at half the
 * tolerance. Closed entities are kept aside as single-entity cycles. An instance shares three
 * pieces of state: the vertex list, a map from each directed end to its vertex, and the
 * single-entity cycle list. removeVertex and RemoveDisconnectedVertices shrink that state, and
 * FindCycles and FindUnambiguousPaths read it. FindCycles runs a depth-first search that gives up
 * after about one second.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quaneren.Core.Entities;

namespace Quaneren.Core.Graphs
{
    public class EntityGraph
    {
        /// <summary>
        /// Every vertex built by CreateGraph; each one holds in Matches the directed ends that meet
        /// there.
        /// </summary>
        readonly List<EntityGraphVertex> _vertices;
        /// <summary>
        /// Lookup from a directed end to the vertex holding it; FindCycles uses it to step from an
        /// entity's far end to the next vertex.
        /// </summary>
        readonly Dictionary<DirectedEntity, EntityGraphVertex> _map = new Dictionary<DirectedEntity, EntityGraphVertex>();
        /// <summary>
        /// Closed entities, kept out of the vertices because they have no ends to match; the
        /// constructor replaces this initial list with its argument.
        /// </summary>
        readonly List<DirectedEntity> _singleEntityCycles = new List<DirectedEntity>();
        /// <summary>
        /// When the same end appears in two vertices, the map keeps the first vertex in list order.
        /// </summary>
        private EntityGraph(List<EntityGraphVertex> graphVertices, List<DirectedEntity> singleEntityCycles)
        {
            _vertices = graphVertices;
            _singleEntityCycles = singleEntityCycles;
            foreach (EntityGraphVertex ev in graphVertices)
            {
                foreach (DirectedEntity de in ev.Matches)
                {
                    if (!_map.ContainsKey(de))
                        _map.Add(de, ev);
                }
            }
        }

        /// <summary>
        /// For a closed entity this only takes it off the single-entity list. Otherwise the end
        /// loses its map entry. A vertex with at most one match is dropped outright. A busier
        /// vertex loses both this end and its other end, which removes an entity whose two ends
        /// meet there, and the vertex is dropped once it is empty. An end that is in neither list
        /// changes nothing.
        /// </summary>
        public void removeVertex(DirectedEntity removeDirectedEnt)
        {
            if (_singleEntityCycles.Contains(removeDirectedEnt))
            {
                _singleEntityCycles.Remove(removeDirectedEnt);
            }
            else
            {
                EntityGraphVertex ver;
                if (_map.TryGetValue(removeDirectedEnt, out ver))
                {
                    if (_map.ContainsKey(removeDirectedEnt))
                    {
                        _map.Remove(removeDirectedEnt);
                    }
                    if (ver.Matches.Count <= 1)
                    {
                        _vertices.Remove(ver);
                    }
                    else
                    {
                        // Removing by index while counting down, so no element is skipped when
                        // one is removed.
                        for (int i = ver.Matches.Count - 1; i >= 0; i--)
                        {
                            if (ver.Matches[i] == removeDirectedEnt ||
                                ver.Matches[i] == removeDirectedEnt.OtherEnd)
                                ver.Matches.RemoveAt(i);
                        }
                        if (ver.Matches.Count == 0)
                            _vertices.Remove(ver);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every vertex with exactly one match, that is a loose end touching nothing else,
        /// unmaps that end and returns the removed ends.
        /// </summary>
        public List<DirectedEntity> RemoveDisconnectedVertices()
        {
            List<DirectedEntity> miniCycles = new List<DirectedEntity>();
            for(int i=0, count = _vertices.Count;i < count;i++)
            {
                EntityGraphVertex vc = _vertices[i];
                if (vc.Matches.Count == 1)
                {
                    miniCycles.Add(vc.Matches[0]);
                    if(_map.ContainsKey(vc.Matches[0]))
                    {
                        _map.Remove(vc.Matches[0]);
                    }
                    _vertices.Remove(vc);
                    // Shrinking count and stepping i back keeps the loop bound in step with the
                    // list and revisits the index the next vertex slid into. With vertices [A (1
                    // match), B (2 matches)], A goes at i = 0, then i returns to 0 and B is
                    // checked.
                    count--;
                    i--;
                }
            }
            return miniCycles;
        }

        /// <summary>
        /// Returns the cycles that run through entOuter's entity, and a closed entity comes back at
        /// once as a one-entity cycle. Otherwise the search starts from the mapped end with the
        /// same entity and ConnectsToStart flag (the last such in map order). It walks away through
        /// that entity's other end and records a cycle each time it reaches a vertex holding the
        /// starting end. An empty list means no matching end was found or no cycle closed.
        /// </summary>
        public List<EntityCycle> FindCycles(DirectedEntity entOuter)
        {
            DirectedEntity startEnt = null;
            List<EntityCycle> cycles = new List<EntityCycle>();
            foreach (DirectedEntity i in _singleEntityCycles)
            {
                if (i.Entity == entOuter.Entity)
                {
                    System.Collections.Generic.List<DirectedEntity> cycle = new System.Collections.Generic.List<DirectedEntity>();
                    cycle.Add(i);
                    cycles.Add(new EntityCycle(new Stack<DirectedEntity>(cycle)));
                    return cycles;
                }
            }
            
            foreach (KeyValuePair<DirectedEntity, EntityGraphVertex> kp in _map)
            {
                if (!((kp.Key.ConnectsToStart == entOuter.ConnectsToStart)
                    && (kp.Key.Entity == entOuter.Entity)))
                    continue;
                startEnt = kp.Key;
            }
            if (startEnt == null)
            {
                return cycles;
            }
            // The walk begins at the far end of the starting entity, so reaching startEnt's vertex
            // again closes the loop. visited holds the vertices left behind on the current route
            // and path the Matches index taken from each, so backtracking can resume at the next
            // index.
            DirectedEntity de = startEnt.OtherEnd;
            Stack<EntityGraphVertex> visited = new Stack<EntityGraphVertex>();
            Stack<int> path = new Stack<int>();
            
            Stack<DirectedEntity> entities = new Stack<DirectedEntity>();
            EntityGraphVertex curr = _map[de];
            entities.Push(de);
            int iStart = 0;
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (true)
            {
                bool down = false;
                // When the current vertex holds the starting end, the walk has come full circle;
                // down stays false, so the search then backtracks to look for more cycles.
                if (curr.Matches.Contains(startEnt))
                {
                    // A two-entry route whose entries share one entity only goes out and back
                    // along that entity, so it is not recorded. EntityCycle copies the stack, so
                    // later pushes and pops leave recorded cycles unchanged.
                    if (entities.Count != 2 || entities.First().Entity != entities.Skip(1).First().Entity)
                        cycles.Add(new EntityCycle(entities));
                }
                else
                {
                    // The scan starts at iStart, which is 0 on a newly entered vertex and one past
                    // the last branch tried after a backtrack, and it skips de, the end the walk
                    // arrived by.
                    for(int i=iStart;i<curr.Matches.Count;i++)
                    {
                        DirectedEntity ent = curr.Matches[i];
                        if (de != ent)
                        {
                            // An end with no vertex is skipped and the scan tries the next match.
                            if (!_map.ContainsKey(ent.OtherEnd))
                            {
                                continue;
                            }
                            EntityGraphVertex vertex = _map[ent.OtherEnd];
                            // Only vertices not already behind the walk on its current route are
                            // entered. visited is a stack of that route, not of everything seen,
                            // so a vertex can be reached again along another route.
                            if (!visited.Contains(vertex))
                            {
                                path.Push(i);
                                visited.Push(curr);
                                entities.Push(ent.OtherEnd);
                                curr = vertex;
                                de = ent.OtherEnd;
                                down = true;
                                iStart = 0;
                                break;
                            }
                        }
                    }
                }
                if(!down)
                {
                    // The time limit is checked only when backtracking, and it ends the search
                    // with the cycles found so far.
                    if (stopwatch.Elapsed.Seconds >= 1)
                    {
                        stopwatch.Stop();
                        break;
                    }
                    // An empty visited stack means the first vertex has no branches left, so the
                    // search is complete.
                    if (visited.Count == 0)
                        break;
                    // Undo the last step: drop its entity, return to the previous vertex and
                    // resume its scan one index past the branch just explored.
                    entities.Pop();
                    curr = visited.Pop();
                    iStart = path.Pop();
                    iStart++;
                }
            }
            return cycles;
        }

        /// <summary>
        /// Creates paths from entities. These paths are guaranteed to have no alternate routes.
        /// </summary>
        public List<EntityPath> FindUnambiguousPaths()
        {
            // Builds a local map in which every vertex with more than two matches is split into
            // one vertex per end, so a junction becomes several path ends; vertices with fewer
            // than two matches are where walks start.
            Dictionary<DirectedEntity, EntityGraphVertex> map = new Dictionary<DirectedEntity, EntityGraphVertex>();
            List<EntityGraphVertex> unvisited = new List<EntityGraphVertex>();
            foreach (EntityGraphVertex i in _vertices)
            {
                if (i.Matches.Count > 2)//Split nodes into multiple nodes.
                {
                    foreach (DirectedEntity dir in i.Matches)
                    {
                        if (!map.ContainsKey(dir))
                        {
                            EntityGraphVertex newV = new EntityGraphVertex(dir);
                            unvisited.Add(newV);
                            map.Add(dir, newV);
                        }
                    }
                }
                else
                {
                    if (i.Matches.Count < 2) //Start at the end of each path.
                    {
                        unvisited.Add(i);
                    }
                    foreach (DirectedEntity dir in i.Matches)
                    {
                        if (!map.ContainsKey(dir))
                        {
                            map.Add(dir, i);
                        }
                    }
                }
            }
            List<EntityPath> cycles = new List<EntityPath>();
            // Each walk starts at unvisited[0] and follows any end whose other end leads to a
            // vertex not yet on this walk, pushing the ends it arrives at into path until it is
            // stuck. Vertices with exactly two matches never enter unvisited, so a ring made only
            // of them produces no path.
            while (unvisited.Count > 0)
            {
                Stack<EntityGraphVertex> visited = new Stack<EntityGraphVertex>();
                Stack<DirectedEntity> path = new Stack<DirectedEntity>();
                EntityGraphVertex curr = unvisited[0];
                EntityGraphVertex start = curr;
                visited.Push(start);
                while (curr.Matches.Count > 0)
                {
                    bool down = false;
                    foreach (DirectedEntity ent in curr.Matches)
                    {
                        if (!map.ContainsKey(ent.OtherEnd))
                        {
                            continue;
                        }
                        EntityGraphVertex vertex = map[ent.OtherEnd];
                        if (!visited.Contains(vertex))
                        {
                            visited.Push(vertex);
                            path.Push(ent.OtherEnd);
                            curr = vertex;
                            down = true;
                            break;
                        }
                    }
                    if (!down)
                    {
                        break;
                    }
                }
                // Both the walk's last vertex and its start leave unvisited, so the same path is
                // not walked again from its far end and the outer loop always shrinks.
                unvisited.Remove(curr);
                unvisited.Remove(start);
                // A start with no usable neighbour yields an empty path, which is dropped.
                if (path.Count > 0)
                {
                    cycles.Add(new EntityPath(path));
                }

            }
            return cycles;
        }

        // Takes the entities of a layer and pairs up their start and end points.
        // Points that match are joined in the graph; rejected points are matched again
        // with a halved tolerance until no rejects remain.
        public static EntityGraph CreateGraph(IEnumerable<ContinuousEntity> entities)
        {
            // Starting tolerance for matching ends; each round of rejects halves it, giving 0.011,
            // 0.0055, 0.00275 and so on.
            double matchTol = 0.011;
            List<EntityGraphVertex> graphVertices = new List<EntityGraphVertex>();
            List<DirectedEntity> endPoints = new List<DirectedEntity>();
            List<DirectedEntity> handles = new List<DirectedEntity>();
            List<DirectedEntity> entityCycles = new List<DirectedEntity>();
            foreach (ContinuousEntity i in entities)
            {
                DirectedEntity directedEnt = DirectedEntity.Create(i);
                // Closed entities skip matching and become single-entity cycles.
                if (directedEnt.Entity.IsClosed)
                {
                    entityCycles.Add(directedEnt);
                }
                else
                {
                    endPoints.Add(directedEnt.End);
                    // An open entity whose start equals its end registers only its End here and is
                    // kept in handles, to receive its Start after matching.
                    if (i.Start != i.End)
                    {
                        endPoints.Add(directedEnt.Start);
                    }
                    else
                    {
                        handles.Add(directedEnt.End);
                    }
                }
            }
            List<DirectedEntity> rejects = new List<DirectedEntity>();
            // Put each end point in a graph vertex or match it to an existing vertex
            while (true)
            {
                while (endPoints.Count > 0)
                {
                    DirectedEntity regP = endPoints[0];
                    endPoints.RemoveAt(0);
                    bool found = false;
                    foreach (EntityGraphVertex v in graphVertices)
                    {
                        // The first vertex that accepts the end wins. Any ends that vertex rejects
                        // while accepting are queued for the next round and its reject list is
                        // cleared, so none is queued twice.
                        if (v.Match(regP, matchTol))
                        {
                            rejects.AddRange(v.Rejects);
                            v.ClearRejects();
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        continue;
                    }
                    // If no match is found add a new vertex for the point
                    graphVertices.Add(new EntityGraphVertex(regP));
                }

                // If all matched then return the combined graph
                if (rejects.Count == 0)
                {
                    break;
                }
                // If not repeat pairing procedure with reduced tolerance and rejected points
                matchTol /= 2;
                endPoints.AddRange(rejects);
                rejects.Clear();
            }

            // Link cycles 
            foreach (DirectedEntity h in handles)
            {
                // Adds each handle's Start to the vertex that took its End, so both ends of that
                // entity sit at one vertex.
                foreach (EntityGraphVertex v in graphVertices)
                {
                    if (v.Matches.Contains(h))
                        v.Matches.Add(h.Start);
                }
            }
            return new EntityGraph(graphVertices, entityCycles);
        }
    }
    
}
