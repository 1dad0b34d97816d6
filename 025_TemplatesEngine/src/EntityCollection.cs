/*
 * Links template points to drawing entities and edits text-bearing entities. ModifiableTextEntity
 * wraps one of three entity kinds and returns an edited copy with a new text and/or center.
 * PointEntityMap is an immutable, serializable record of an entity id, its relationship to a point
 * and an optional point index. EntityMapCollection is a list of these records. It answers lookups
 * by relationship or entity, collects entity ids from the two end points of a control, and merges
 * new maps while adding only entity/relationship pairs not yet present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Templates.Engine.Controls;

namespace Templates.Engine
{
    /// <summary>
    /// Each constructor sets exactly one of the three entity fields and captures the entity's text
    /// at construction time.
    /// </summary>
    public class ModifiableTextEntity
    {
        private readonly TextEntity _text;
        private readonly BarcodeEntity _barcode;
        private readonly FontEntity _font;

        public ModifiableTextEntity(TextEntity entity)
        {
            Text = entity.Text;
            _text = entity;
        }

        public ModifiableTextEntity(BarcodeEntity entity)
        {
            Text = entity.Text;
            _barcode = entity;
        }

        public ModifiableTextEntity(FontEntity entity)
        {
            Text = entity.Text;
            _font = entity;
        }

        public String Text { get; }

        /// <summary>
        /// Checks the fields in the order text, barcode, font and uses the first that is set. For a
        /// font entity, a null or empty text keeps the current text and a missing center keeps the
        /// current position. For example, text "" with a center applies only WithCenter, and with
        /// no arguments the result is a Clone.
        /// </summary>
        public Entity GetModifiedEntity(Point2d? center = null, string text = null)
        {
            if (_text != null)
                return _text.With(null, null, center, null, text);
            if (_barcode != null)
                return _barcode.With(null, null, center, null, text);
            if (_font != null)
                if (!String.IsNullOrEmpty(text))
                    if (center.HasValue)
                        return _font.WithText(text).WithCenter(center.Value);
                    else
                        return _font.WithText(text);
                else
                    if (center.HasValue)
                        return _font.WithCenter(center.Value);
                    else
                        return _font.Clone();
            throw new InvalidOperationException("No entity to modify.");
        }
    }

    [DataContract, Obfuscation(Exclude = true)]
    [System.Diagnostics.DebuggerDisplay("Relation: {Relationship}, Index: {EntityPointIndex}")]
    public struct PointEntityMap
    {
        /// <summary>
        /// Default point index, used when a map does not name a specific point on the entity.
        /// </summary>
        public const int ExternalPointIndex = -1;

        /// <summary>
        /// Fixed DataMember names keep the serialized field names independent of the private field
        /// names.
        /// </summary>
        [DataMember(Name = "EntityId")]
        private readonly Guid _entityId;
        [DataMember(Name = "Relationship")]
        private readonly EntityPointRelationship _relationship;
        [DataMember(Name = "EntityPointIndex")]
        private readonly int _entityPointIndex;

        public PointEntityMap(Guid entityId, EntityPointRelationship relationship, int entityPointIndex = ExternalPointIndex)
        {
            _entityId = entityId;
            _relationship = relationship;
            _entityPointIndex = entityPointIndex;
        }

        public Guid EntityId => _entityId;

        public EntityPointRelationship Relationship => _relationship;

        public int EntityPointIndex => _entityPointIndex;

        /// <summary>
        /// The struct is immutable, so changing the index produces a new map with the same entity
        /// and relationship.
        /// </summary>
        public PointEntityMap WithEntityIndex(int index)
        {
            return new PointEntityMap(_entityId, _relationship, index);
        }
    }

    [CollectionDataContract]
    public sealed class EntityMapCollection : List<PointEntityMap>
    {
        public EntityMapCollection() { }

        public EntityMapCollection(int capacity) : base(capacity) { }

        public EntityMapCollection(params PointEntityMap[] maps) : base(maps) { }

        public EntityMapCollection(IEnumerable<PointEntityMap> maps) : base(maps) { }

        public IEnumerable<Guid> GetEntitiesStartingAtPoint()
        {
            return this.Where(map => map.Relationship == EntityPointRelationship.StartPoint).Select(map => map.EntityId);
        }

        public IEnumerable<Guid> GetEntitiesEndingAtPoint()
        {
            return this.Where(map => map.Relationship == EntityPointRelationship.EndPoint).Select(map => map.EntityId);
        }

        /// <summary>
        /// Returns the entity of the first map in list order whose relationship is InsertionPoint,
        /// or Guid.Empty when there is none.
        /// </summary>
        public Guid GetEntityFromInsertionPoint()
        {
            if (this.Any(m => m.Relationship == EntityPointRelationship.InsertionPoint))
                return (from map in this where map.Relationship == EntityPointRelationship.InsertionPoint select map.EntityId).First();
            return Guid.Empty;
        }

        /// <summary>
        /// When an entity has several maps, the first one in list order decides the result. An
        /// entity with no maps gives None.
        /// </summary>
        public EntityPointRelationship GetRelationship(Guid entity)
        {
            var relationships = (from map in this where map.EntityId == entity select map.Relationship).ToList();

            if (relationships.Any())
                return relationships.First();
            return EntityPointRelationship.None;
        }

        /// <summary>
        /// True only if at least one map for the entity has a relationship other than None. Maps
        /// whose relationship is None are ignored.
        /// </summary>
        public bool HasRelationship(Guid entityId)
        {
            return this.Where(map => map.EntityId == entityId).Where(map => map.Relationship != EntityPointRelationship.None).Any();
        }

        /// <summary>
        /// Reads the maps stored on the control's start and end points in pointsInPattern, not the
        /// contents of this collection. First throws InvalidOperationException if either point id
        /// is absent. The result lists start-point entities before end-point entities, with each id
        /// kept once at its first occurrence.
        /// </summary>
        public IEnumerable<Guid> GetEntitiesOnControl(TwoPointControl c, List<TemplatePoint> pointsInPattern)
        {
            var entities = (from point in pointsInPattern where point.Id == c.StartPointId select point).First().EntityMaps;

            var entitiesList = new List<Guid>();
            foreach (var entity in entities)
            {
                if (!entitiesList.Contains(entity.EntityId))
                {
                    entitiesList.Add(entity.EntityId);
                }
            }

            var endEntities = (from point in pointsInPattern where point.Id == c.EndPointId select point).First().EntityMaps;

            foreach (var entity in endEntities)
            {
                if (!entitiesList.Contains(entity.EntityId))
                {
                    entitiesList.Add(entity.EntityId);
                }
            }

            return entitiesList;
        }

        public bool HasMapToEntityAt(Guid entityId, EntityPointRelationship relationship)
        {
            return Exists((PointEntityMap m) =>
            {
                return m.EntityId == entityId && m.Relationship == relationship;
            });
        }

        /// <summary>
        /// For each incoming map, looks for an existing map with the same entity and relationship,
        /// and appends the incoming map if none exists. If one exists, it is replaced only when
        /// exposeInteriorPoints is true and the index differs. Example: existing (A, StartPoint, 2)
        /// with incoming (A, StartPoint, 5) becomes index 5 when true and stays at 2 when false.
        /// Incoming duplicates collapse, because an earlier one is already in the list.
        /// </summary>
        public void MergeWithoutDuplicates(List<PointEntityMap> maps, bool exposeInteriorPoints)
        {
            foreach (var map in maps)
            {
                // This initial value is never used, because every use is guarded by foundExisting.
                var existing = new PointEntityMap(Guid.Empty, EntityPointRelationship.None, 0);
                var foundExisting = false;

                foreach (var m in this)
                {
                    if (m.EntityId == map.EntityId && m.Relationship == map.Relationship)
                    {
                        existing = m;
                        foundExisting = true;
                        break;
                    }
                }

                if (foundExisting)
                {
                    if (exposeInteriorPoints)
                    {
                        if (existing.EntityPointIndex != map.EntityPointIndex)
                        {
                            // IndexOf compares all struct fields. Any element equal to the matched
                            // map has the same entity and relationship, so the first equal element
                            // is the matched one.
                            this[IndexOf(existing)] = map;
                        }
                    }
                }
                else
                {
                    Add(map);
                }
            }
        }
    }
}
