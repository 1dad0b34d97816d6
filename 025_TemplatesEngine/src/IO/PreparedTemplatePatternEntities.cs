/*
 * Holds the data-contract types used to save a template pattern and rebuild its entities.
 * SerializableTemplatePattern takes a snapshot of a TemplatePattern's controls, non-transient
 * points, location, entity maps and groups, and swaps in empty collections for any that are
 * missing after deserialization. Each entity map value is an abstract EntityRebuildSource, whose
 * KnownType method names the rectangle subtype so the serializer can resolve it.
 * PreparedTemplatePatternEntities pairs an old and a new pattern with a Guid-to-Guid map and
 * reports changes when that map is not empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using Templates.Engine.Controls;
using Templates.Engine.Groups;

// ReSharper disable once CheckNamespace
namespace Templates.Engine.IO
{
    [Serializable]
    [DataContract]
    [KnownType(nameof(GetDerivedTypes))]
    [Obfuscation(Exclude = true)]
    internal abstract class EntityRebuildSource
    {
        /// <summary>
        /// The KnownType attribute points the serializer at this method, so any new subtype stored
        /// in entity maps must be yielded here as well, or the data contract serializer will not
        /// accept it.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            yield return typeof(RectangleEntityRebuildSource);
        }
    }

    public class PreparedTemplatePatternEntities
    {
        /// <summary>
        /// With a single pattern, the old and new patterns are the same object and the map starts
        /// empty, so ChangesMade is false.
        /// </summary>
        public PreparedTemplatePatternEntities(Pattern pattern)
        {
            OldPattern = pattern;
            NewPattern = pattern;
            EntityMap = new Dictionary<Guid, Guid>();
        }

        public PreparedTemplatePatternEntities(Pattern oldPattern, Pattern newPattern, Dictionary<Guid, Guid> entityMap)
        {
            OldPattern = oldPattern;
            NewPattern = newPattern;
            EntityMap = entityMap;
        }

        public Pattern OldPattern { get; }
        public Pattern NewPattern { get; }
        public Dictionary<Guid, Guid> EntityMap { get; }
        /// <summary>
        /// Any single map entry, even one mapping a Guid to itself, counts as a change.
        /// </summary>
        public bool ChangesMade => EntityMap.Any();
    }

    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    internal sealed class RectangleEntityRebuildSource : EntityRebuildSource
    {
        /// <summary>
        /// Each rectangle vertex location is paired with a Guid, and the centre is kept beside
        /// them.
        /// </summary>
        [DataMember(Name = nameof(Points))]
        private readonly Dictionary<RectangleVertexLocation, Guid> _points;

        [DataMember(Name = nameof(Center))]
        private readonly TemplatePoint _center;

        public RectangleEntityRebuildSource(Dictionary<RectangleVertexLocation, Guid> points, TemplatePoint center)
        {
            _points = points;
            _center = center;
        }

        public TemplatePoint Center => _center;

        public IReadOnlyDictionary<RectangleVertexLocation, Guid> Points => _points;
    }

    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    internal class SerializableTemplatePattern
    {
        [DataMember(Name = nameof(Controls))]
        private ControlCollection _controls;

        [DataMember(Name = nameof(TemplatePoints))]
        private readonly TemplatePointDictionary _points;

        [DataMember(Name = nameof(Location))]
        private readonly Point2d _location;

        [DataMember(Name = nameof(EntityMaps))]
        private ReadOnlyDictionary<Guid, EntityRebuildSource> _entityMaps;

        [DataMember(Name = nameof(Groups))]
        private GroupCollection _groups;

        public SerializableTemplatePattern(TemplatePattern pattern)
        {
            _controls = pattern.Controls;
            // Transient points are filtered out and copied into a new dictionary, so only
            // persistent points are serialized.
            _points = new TemplatePointDictionary(pattern.TemplatePoints.Where(p => !p.Value.IsTransient));
            _location = pattern.Location;
            _entityMaps = pattern.EntityMaps;
            _groups = pattern.Groups;
        }

        /// <summary>
        /// Data written before these members existed leaves the fields null, because
        /// deserialization skips the constructor. Replacing them with empty collections here lets
        /// the Groups, EntityMaps and Controls properties be used without null checks.
        /// </summary>
        [OnDeserialized]
        // ReSharper disable once UnusedParameter.Local
        private void OnDeserialized(StreamingContext ctx)
        {
            // for backwards compatibility
            if (_entityMaps == null)
            {
                _entityMaps = new ReadOnlyDictionary< Guid, EntityRebuildSource>(new Dictionary<Guid, EntityRebuildSource>());
            }
            if (_controls == null)
            {
                _controls = new ControlCollection();
            }
            if (_groups == null)
            {
                _groups = new GroupCollection();
            }
        }

        internal GroupCollection Groups => _groups;

        internal IReadOnlyDictionary<Guid, EntityRebuildSource> EntityMaps => _entityMaps;

        internal Point2d Location => _location;

        internal ControlCollection Controls => _controls;

        internal TemplatePointDictionary TemplatePoints => _points; 
    }
}
