/*
 * Serializable groups of entity ids, each anchored to an insertion point, plus a list type that
 * finds groups by member entity or by insertion point id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;

namespace Templates.Engine.Groups {
  [Serializable]
  [DataContract]
  [Obfuscation(Exclude = true)]
  public class Group {
    public Group(List<Guid> entities, Guid insertionPointId, Point2d insertionPoint) {
      Entities = entities;
      InsertionPointId = insertionPointId;
      InsertionPoint = insertionPoint;
    }

    [DataMember(Name = "InsertionPointId")]
    public Guid InsertionPointId { get; private set; }

    [DataMember(Name = "InsertionPoint")]
    public Point2d InsertionPoint { get; private set; }

    [DataMember(Name = "Entities")]
    public List<Guid> Entities { get; private set; }

    /// <summary>
    /// Data contract deserialization does not run the constructor, so an absent Entities member
    /// would stay null; replacing it with an empty list keeps the Contains lookups in
    /// GroupCollection from failing.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext ctx) {
      if (Entities == null) {
        Entities = new List<Guid>();
      }
    }
  }

  [Serializable]
  [Obfuscation(Exclude = true)]
  public sealed class GroupCollection : List<Group> {
    public GroupCollection(IEnumerable<Group> groups) : base(groups) { }
    public GroupCollection() { }

    public bool GroupContainsEntity(Guid entityId) {
      return this.Any(g => g.Entities.Contains(entityId));
    }

    public bool GroupContainsPoint(Guid insertionPointId) {
      return this.Any(g => g.InsertionPointId == insertionPointId);
    }

    /// <summary>
    /// Matches on the entity's persistent id and returns the first group holding it, or null when
    /// none does.
    /// </summary>
    public Group GetGroup(Quaneren.Core.Entities.Entity entity) {
      return this.FirstOrDefault(g => g.Entities.Contains(entity.PersistentId));
    }

    public Group GetGroup(Guid insertionPointId) {
      return this.FirstOrDefault(g => g.InsertionPointId == insertionPointId);
    }
  }
}
