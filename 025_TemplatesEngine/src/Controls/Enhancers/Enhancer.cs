/*
 * Base for controls that alter two neighboring entities at the point where they connect,
 * identified by three serialized ids. Subclasses implement EnhanceEntities to edit the entity
 * collection and point dictionary in place and to record the resolved value in EvaluatedValue. The
 * two-argument With forwards to the full With and keeps the ids. TryGetNeighbors resolves both
 * neighbors to straight segments and accepts only lines and two-point polys.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Templates.Engine.Controls.Enhancers
{
    /// <summary>
    /// A class of structures that help to enhance the drawing of certain entities and separating points,
    /// such as arcs between lines.
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public abstract class Enhancer : Control
    {
        /// <summary>
        /// The ids are stored as given; nothing here checks that the entities or the point exist.
        /// </summary>
        protected Enhancer(Guid neighboringEntityId1, Guid neighboringEntityId2, Guid connectingPointId,
            string variableName, double value) : base(variableName, value)
        {
            _neighboringEntityId1 = neighboringEntityId1;
            _neighboringEntityId2 = neighboringEntityId2;
            _connectingPointId = connectingPointId;
        }

        /// <summary>
        /// The DataMember names fix the serialized keys, so renaming these fields does not change
        /// stored data.
        /// </summary>
        [DataMember(Name = "ConnectingPointId")]
        private readonly Guid _connectingPointId;

        [DataMember(Name = "NeighboringEntityId1")]
        private readonly Guid _neighboringEntityId1;

        [DataMember(Name = "NeighboringEntityId2")]
        private readonly Guid _neighboringEntityId2;

        /// <summary>The identity of the point which represents the connection of both neighbors.</summary>
        [Browsable(false)]
        [SuppressMessage("ReSharper", "ClassCanBeSealed.Global")]
        public Guid ConnectingPointId => _connectingPointId;

        /// <summary>
        /// The first neighbor entity of the pair which is producing this fillet.
        /// </summary>
        [Browsable(false)]
        [SuppressMessage("ReSharper", "ClassCanBeSealed.Global")]
        public Guid NeighboringEntityId1 => _neighboringEntityId1;

        /// <summary>
        /// The second neighbor entity of the pair which is producing this fillet.
        /// </summary>
        [Browsable(false)]
        [SuppressMessage("ReSharper", "ClassCanBeSealed.Global")]
        public Guid NeighboringEntityId2 => _neighboringEntityId2;

        /// <summary>
        /// This stays zero until a subclass sets it; ArcFilletEnhancer sets it at the start of
        /// EnhanceEntities and reads it back once variables are applied.
        /// </summary>
        [Browsable(false)]
        public double EvaluatedValue { get; protected set; }

        /// <summary>
        /// Implementations work in place, adding and replacing entries in the collections passed in
        /// and using the helper's measured lengths and pattern id to resolve the value.
        /// </summary>
        internal abstract void EnhanceEntities(EntityCollection entities, TemplatePointDictionary points,
            MeasuredValueHelper helper);

        /// <inheritdoc />
        public override Control With(string variableName = null, double? value = null) =>
            With(NeighboringEntityId1, NeighboringEntityId2, ConnectingPointId, variableName ?? VariableName, value ?? Value);

        /// <inheritdoc />
        public abstract Enhancer With(Guid? neighbor1Id = null, Guid? neighbor2Id = null, Guid? connectingPointId = null, string variableName = null, double? value = null);

        /// <inheritdoc />
        [Browsable(false)]
        public override bool UsesVariable => true;

        [Browsable(false)]
        public override bool CanUseMeasuredLengthVariable => true;

        /// <summary>
        /// Both out lines start as zero-length lines at the origin, so they are defined whenever
        /// false is returned.
        /// </summary>
        public bool TryGetNeighbors(EntityCollection entities, out Line2d neighbor1, out Line2d neighbor2)
        {
            neighbor1 = new Line2d(0, 0, 0, 0);
            neighbor2 = new Line2d(0, 0, 0, 0);

            // A neighbor id absent from the collection returns false rather than throwing.
            var e0 = entities.FirstOrDefault(e => e.PersistentId == NeighboringEntityId1);
            if (e0 == null)
                return false;
            var e1 = entities.FirstOrDefault(e => e.PersistentId == NeighboringEntityId2);
            if (e1 == null)
                return false;

            // This short-circuits: if the first neighbor is not a usable segment, the second is
            // not read and neighbor2 stays zero-length.
            return TryGetLine(e0, ref neighbor1) && TryGetLine(e1, ref neighbor2);
        }

        /// <summary>
        /// Only straight geometry qualifies: a LineEntity's own segment, or a PolyEntity of exactly
        /// two points, taken from its start to its end. On false the line is left unchanged, which
        /// is why it is passed by ref.
        /// </summary>
        protected static bool TryGetLine(Entity entity, ref Line2d line)
        {
            if (entity is LineEntity le)
            {
                line = le.Geometry;
                return true;
            }
            if (entity is PolyEntity pe && pe.Points.Count() == 2)
            {
                line = new Line2d(pe.Start, pe.End);
                return true;
            }

            // Any other entity type, or a poly whose point count is not two, is rejected.
            return false;
        }
    }
}
