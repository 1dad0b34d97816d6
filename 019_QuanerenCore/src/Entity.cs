/*
 * Builds a graph from curve entities by clustering their endpoints, then walks it to find cycles
 * and branch-free chains. Each entity becomes a linked pair of directed ends, one per endpoint.
 * CreateGraph groups ends lying close together into vertices, retrying rejected ends at a halved
 * tolerance, and the constructor maps each end to its vertex. Both searches step from a vertex
 * through an end to its OtherEnd's vertex, collecting the ends reached into EntityCycle or
 * EntityPath objects.
 */
using Quaneren.Mathematics;
using System;
using System.Collections.Generic;

namespace Quaneren.Core
{
  /// <summary>
  /// One endpoint of a ContinuousEntity; in the graph walks, reaching this object means arriving at
  /// Point after travelling along the entity.
  /// </summary>
  public abstract class DirectedEntity
  {
    private ContinuousEntity _ent;

    public abstract DirectedEntity End { get; }

    public abstract DirectedEntity Start { get; }

    public abstract DirectedEntity OtherEnd { get; }

    protected DirectedEntity(ContinuousEntity ent) => this._ent = ent;

    /// <summary>
    /// Links the start and end objects to each other, so OtherEnd, Start and End work from either;
    /// the start object is returned.
    /// </summary>
    public static DirectedEntity Create(ContinuousEntity ent)
    {
      DirectedEntity directedEntity1 = (DirectedEntity) new DirectedEntityStart(ent);
      DirectedEntity directedEntity2 = (DirectedEntity) new DirectedEntityEnd(ent);
      directedEntity1.SetOther(directedEntity2);
      directedEntity2.SetOther(directedEntity1);
      return directedEntity1;
    }

    protected abstract void SetOther(DirectedEntity de);

    public ContinuousEntity Entity => this._ent;

    public ContinuousEntity CounterClockwiseEntity => this.ConnectsToStart ? (ContinuousEntity) new ReverseEntity(this.Entity) : this.Entity;

    public abstract bool ConnectsToStart { get; }

    public abstract Point2d Point { get; }

    /// <summary>
    /// Start ends use the reverse polyline and end ends the forward one, so the two ends of one
    /// entity give opposite point orders.
    /// </summary>
    public IEnumerable<Point2d> GetDirectedPoly(double tolerance) => !this.ConnectsToStart ? (IEnumerable<Point2d>) this.Entity.GetPoly(tolerance) : (IEnumerable<Point2d>) this.Entity.GetReversePoly(tolerance);

    /// <summary>
    /// With a seam, the reversal comes from the CounterClockwiseEntity wrapper, and the seam entity
    /// must be a ContinuousEntity for the as-cast to give a usable object.
    /// </summary>
    public IEnumerable<Point2d> GetDirectedSeamPoly(double tolerance) => this.Entity.HasSeam ? (IEnumerable<Point2d>) (this.CounterClockwiseEntity.SeamEntity as ContinuousEntity).GetPoly(tolerance) : (!this.ConnectsToStart ? (IEnumerable<Point2d>) this.Entity.GetPoly(tolerance) : (IEnumerable<Point2d>) this.Entity.GetReversePoly(tolerance));
  }

  internal class DirectedEntityEnd : DirectedEntity
  {
    private DirectedEntity _deStart;

    public DirectedEntityEnd(ContinuousEntity ent)
      : base(ent)
    {
    }

    public override string ToString() => "End " + this.Entity.Name;

    public override DirectedEntity End => (DirectedEntity) this;

    public override DirectedEntity Start => this._deStart;

    public override DirectedEntity OtherEnd => this._deStart;

    protected override void SetOther(DirectedEntity de) => this._deStart = de;

    public override bool ConnectsToStart => false;

    public override Point2d Point => this.Entity.End;
  }

  internal class DirectedEntityStart : DirectedEntity
  {
    private DirectedEntity _deEnd;

    public DirectedEntityStart(ContinuousEntity ent)
      : base(ent)
    {
    }

    public override string ToString() => "Start " + this.Entity.Name;

    public override DirectedEntity End => this._deEnd;

    protected override void SetOther(DirectedEntity de) => this._deEnd = de;

    public override DirectedEntity OtherEnd => this._deEnd;

    public override DirectedEntity Start => (DirectedEntity) this;

    public override bool ConnectsToStart => true;

    public override Point2d Point => this.Entity.Start;
  }

  /// <summary>
  /// Once two ends coincide within 1E-12 the vertex turns perfect and from then on only accepts
  /// ends within 1E-12 of its first member; members pushed out sit in Rejects until the caller
  /// collects them.
  /// </summary>
  internal class EntityGraphVertex
  {
    private List<DirectedEntity> _rejects;
    private bool _bPerfect = false;
    private List<DirectedEntity> _matches = new List<DirectedEntity>();

    public EntityGraphVertex(DirectedEntity dent) => this._matches.Add((dent));

    public bool IsPerfectMatch
    {
      get => this._bPerfect;
      set => this._bPerfect = value;
    }

    public IList<DirectedEntity> Matches => (IList<DirectedEntity>) this._matches;

    public override string ToString()
    {
      var stringBuilder = new System.Text.StringBuilder();
      foreach (var match in this._matches)
      {
        if (stringBuilder.Length == 0)
          stringBuilder.Append(match.ToString());
        else
          stringBuilder.Append(", " + match.ToString());
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Members are checked in list order, exact test before dTol test, so an earlier member within
    /// dTol wins over a later exact one. An exact hit keeps only that member and dent and turns all
    /// other members into the reject list, replacing any uncollected rejects.
    /// </summary>
    public bool Match(DirectedEntity dent, double dTol)
    {
      if (this.IsPerfectMatch)
      {
        if (this._matches[0].Point.IsCloseEnough(dent.Point, 1E-12))
        {
          this._matches.Add(dent);
          return true;
        }
        return false;
      }

      foreach (var match in this._matches)
      {
        if (match.Point.IsCloseEnough(dent.Point, 1E-12))
        {
          this.IsPerfectMatch = true;
          this._matches.Remove(match);
          this._rejects = this._matches;
          (this._matches = new List<DirectedEntity>()).Add(match);
          this._matches.Add(dent);
          return true;
        }
        if (match.Point.IsCloseEnough(dent.Point, dTol))
        {
          this._matches.Add(dent);
          this.Refactor();
          return true;
        }
      }
      return false;
    }

    private IEnumerable<Point2d> Points
    {
      get
      {
        foreach (var match in this._matches)
          yield return match.Point;
      }
    }

    /// <summary>
    /// With three or more members, drops each one farther than 0.01 from the average of all member
    /// points. Example: x = 0, 0.005, 0.03 average about 0.0117, so 0 and 0.03 are rejected and
    /// only 0.005 stays.
    /// </summary>
    public void Refactor()
    {
      if (this._matches.Count < 3)
        return;

      foreach (var pt1 in this._matches)
      {
        var de2 = pt1;
        if (de2.Point.DistanceTo(Point2d.Average(this.Points)) > 0.01)
          this.Rejects.Add(de2);
      }
      foreach (var dent in this.Rejects)
      {
        var de2 = dent;
        this._matches.Remove(de2);
      }
    }

    /// <summary>
    /// Created on first read; ClearRejects drops it so the next read starts empty.
    /// </summary>
    public ICollection<DirectedEntity> Rejects
    {
      get
      {
        if (this._rejects == null)
          this._rejects = new List<DirectedEntity>();
        return (ICollection<DirectedEntity>) this._rejects;
      }
    }

    public void ClearRejects() => this._rejects = (List<DirectedEntity>) null;
  }

  internal class EntityGraph
  {
    private List<EntityGraphVertex> _vertexs;
    private Dictionary<DirectedEntity, EntityGraphVertex> _map = new Dictionary<DirectedEntity, EntityGraphVertex>();

    private EntityGraph(List<EntityGraphVertex> vertexs)
    {
      this._vertexs = vertexs;
      foreach (var vertex in vertexs)
      {
        foreach (var match in vertex.Matches)
        {
          if (!this._map.ContainsKey(match))
            this._map.Add(match, vertex);
        }
      }
    }

    /// <summary>
    /// Depth-first search for every simple route from the vertex at entOuter's other end back to a
    /// vertex holding entOuter's end. Returns an empty list when no map key has the same entity
    /// reference and end kind.
    /// </summary>
    public List<EntityCycle> FindCycles(DirectedEntity entOuter)
    {
      DirectedEntity directedEntity1 = (DirectedEntity) null;
      foreach (var kvp in this._map)
      {
        if (kvp.Key.ConnectsToStart == entOuter.ConnectsToStart && (object) kvp.Key.Entity == (object) entOuter.Entity)
          directedEntity1 = kvp.Key;
      }
      var entityCycleList = new List<EntityCycle>();
      if (directedEntity1 == null)
        return entityCycleList;
      var directedEntity2 = directedEntity1.OtherEnd;
      var entityGraphVertexStack = new Stack<EntityGraphVertex>();
      var intStack = new Stack<int>();
      var directedEntityStack = new Stack<DirectedEntity>();
      var entityGraphVertex1 = this._map[directedEntity2];
      var entityGraphVertex2 = this._map[directedEntity1];
      directedEntityStack.Push(directedEntity2);
      int num = 0;
      // intStack and entityGraphVertexStack record the match index and vertex left at each step;
      // directedEntityStack holds one extra item, the start end, so Peek after Pop never finds it
      // empty.
      while (true)
      {
        var flag = false;
        DirectedEntity match;
        // Reaching the target records a cycle; flag stays false, so the search backtracks.
        if (entityGraphVertex1.Matches.Contains(directedEntity1))
        {
          entityCycleList.Add(new EntityCycle(directedEntityStack));
        }
        else
        {
          for (var index = num; index < entityGraphVertex1.Matches.Count; ++index)
          {
            match = entityGraphVertex1.Matches[index];
            // Skips the end just arrived on and any vertex already left on this route.
            if (directedEntity2 != match)
            {
              var graph = this._map[match.OtherEnd];
              if (!entityGraphVertexStack.Contains(graph))
              {
                intStack.Push(index);
                entityGraphVertexStack.Push(entityGraphVertex1);
                directedEntityStack.Push(match.OtherEnd);
                entityGraphVertex1 = graph;
                directedEntity2 = match.OtherEnd;
                flag = true;
                num = 0;
                break;
              }
            }
          }
        }
        // Resumes one index past the match taken from the restored vertex; with no vertex to
        // return to, every route has been tried.
        if (!flag)
        {
          if (entityGraphVertexStack.Count != 0)
          {
            directedEntityStack.Pop();
            directedEntity2 = directedEntityStack.Peek();
            entityGraphVertex1 = entityGraphVertexStack.Pop();
            num = intStack.Pop();
            ++num;
          }
          else
            break;
        }
      }
      return entityCycleList;
    }

    /// <summary>
    /// Vertices with more than two ends are split into one-end vertices, so chains stop at
    /// branches; these and vertices with fewer than two ends are start points. Chains made only of
    /// two-end vertices, such as an unbranched loop, have no start and are not returned.
    /// </summary>
    public List<EntityPath> FindUnambiguousPaths()
    {
      var dictionary = new Dictionary<DirectedEntity, EntityGraphVertex>();
      var entityGraphVertexList = new List<EntityGraphVertex>();
      foreach (var vertex in this._vertexs)
      {
        var entityGraphVertex = vertex;
        if (entityGraphVertex.Matches.Count > 2)
        {
          foreach (var match in entityGraphVertex.Matches)
          {
            var match1 = match;
            var entityGraphVertex1 = new EntityGraphVertex(match1);
            entityGraphVertexList.Add(entityGraphVertex1);
            dictionary.Add(match1, entityGraphVertex1);
          }
        }
        else
        {
          if (entityGraphVertex.Matches.Count < 2)
            entityGraphVertexList.Add(entityGraphVertex);
          foreach (var match in entityGraphVertex.Matches)
          {
            var match1 = match;
            dictionary.Add(match1, entityGraphVertex);
          }
        }
      }
      var entityPathList = new List<EntityPath>();
      while (entityGraphVertexList.Count > 0)
      {
        var entityGraphVertexStack = new Stack<EntityGraphVertex>();
        var directedEntityStack = new Stack<DirectedEntity>();
        var entityGraphVertex = entityGraphVertexList[0];
        var graph = entityGraphVertex;
        entityGraphVertexStack.Push(graph);
        while (entityGraphVertex.Matches.Count > 0)
        {
          var flag = false;
          foreach (var match in entityGraphVertex.Matches)
          {
            var match1 = match;
            var entityGraphVertex1 = dictionary[match1.OtherEnd];
            if (!entityGraphVertexStack.Contains(entityGraphVertex1))
            {
              entityGraphVertexStack.Push(entityGraphVertex1);
              directedEntityStack.Push(match1.OtherEnd);
              entityGraphVertex = entityGraphVertex1;
              flag = true;
              break;
            }
          }
          if (!flag)
            break;
        }
        // Removing both the first and last vertex keeps a chain from being traced again from its
        // far end.
        entityGraphVertexList.Remove(entityGraphVertex);
        entityGraphVertexList.Remove(graph);
        if (directedEntityStack.Count > 0)
          entityPathList.Add(new EntityPath(directedEntityStack));
      }
      return entityPathList;
    }

    /// <summary>
    /// Each item must be a ContinuousEntity for the foreach cast. An entity whose start equals its
    /// end clusters only its end object; its start object is then added to every vertex holding
    /// that end.
    /// </summary>
    public static EntityGraph CreateGraph(IEnumerable<Entity> entities)
    {
      double dTol = 0.01;
      var entityGraphVertexList = new List<EntityGraphVertex>();
      var directedEntityList1 = new List<DirectedEntity>();
      var directedEntityList2 = new List<DirectedEntity>();
      foreach (ContinuousEntity entity in entities)
      {
        var directedEntity = DirectedEntity.Create(entity);
        directedEntityList1.Add((directedEntity.End));
        if (entity.Start != entity.End)
          directedEntityList1.Add((directedEntity.Start));
        else
          directedEntityList2.Add((directedEntity.End));
      }
      var directedEntityList3 = new List<DirectedEntity>();
      // Rejected ends are retried with dTol halved, 0.01 then 0.005 then 0.0025, until a round
      // yields no rejects.
      while (true)
      {
        while (directedEntityList1.Count > 0)
        {
          var dent = directedEntityList1[0];
          directedEntityList1.RemoveAt(0);
          bool flag = false;
          // The first accepting vertex wins; an end no vertex accepts starts its own.
          foreach (var match in entityGraphVertexList)
          {
            var graphVertex = match;
            if (graphVertex.Match((dent), dTol))
            {
              directedEntityList3.AddRange((IEnumerable<DirectedEntity>) graphVertex.Rejects);
              graphVertex.ClearRejects();
              flag = true;
              break;
            }
          }
          if (!flag)
            entityGraphVertexList.Add(new EntityGraphVertex(dent));
        }
        if (directedEntityList3.Count > 0)
        {
          dTol /= 2.0;
          directedEntityList1.AddRange((IEnumerable<DirectedEntity>) directedEntityList3);
          directedEntityList3.Clear();
        }
        else
          break;
      }
      foreach (var dent in directedEntityList2)
      {
        var directedEntity = dent;
        foreach (var vertex in entityGraphVertexList)
        {
          var graphVertex = vertex;
          if (graphVertex.Matches.Contains(directedEntity))
            graphVertex.Matches.Add((directedEntity.Start));
        }
      }
      return new EntityGraph(entityGraphVertexList);
    }
  }
}
