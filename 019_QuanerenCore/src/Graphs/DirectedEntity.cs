using System;
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Graphs
{
    /// <summary>
    /// Helper class to determine directions of entities in a directional graph
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public abstract class DirectedEntity
    {
        /// <summary>The entity</summary>
        private readonly ContinuousEntity _ent;

        /// <summary>
        /// Gets the end directed entity.
        /// </summary>
        public abstract DirectedEntity End { get; }

        /// <summary>
        /// Gets the start directed entity.
        /// </summary>
        public abstract DirectedEntity Start { get; }

        /// <summary>
        /// Gets the other end directed entity.
        /// </summary>
        public abstract DirectedEntity OtherEnd { get; }

        /// <summary>
        /// Sets the other end directed entity.
        /// </summary>
        /// <param name="de">Directed entity.</param>
        protected abstract void SetOther(DirectedEntity de);

        /// <summary>
        /// Gets the boolean when the current entity connects to the start point.
        /// </summary>
        public abstract bool ConnectsToStart { get; }

        /// <summary>
        /// Gets the point.
        /// </summary>
        public abstract Point2d Point { get; }

        /// <summary>The ID of the current entity.</summary>
        private readonly Guid _id = Guid.Empty;

        /// <summary>Initializes a new instance of the <see cref="DirectedEntity"/> class.</summary>
        /// <param name="ent">Entity.</param>
        protected DirectedEntity(ContinuousEntity ent)
        {
            // Each instance gets its own new Guid, so the start and end handles of the same entity
            // have different Ids.
            _ent = ent;
            _id = Guid.NewGuid();
        }

        /// <summary>Creates the specified entity.</summary>
        /// <param name="ent">Entity.</param>
        /// <returns>Returns the directed entity.</returns>
        public static DirectedEntity Create(ContinuousEntity ent)
        {
            // The two ends of one entity are linked to each other here, before anything else can
            // reach them; SetOther is protected so this link cannot be changed from outside.
            DirectedEntity des = new DirectedEntityStart(ent);
            DirectedEntity dee = new DirectedEntityEnd(ent);
            // The links must point both ways, because OtherEnd on either side would otherwise be
            // null.
            des.SetOther(dee);
            dee.SetOther(des);
            // The start handle is returned, and the end handle is reached only through End or
            // OtherEnd.
            return des;
        }

        /// <summary>
        /// Gets the ID of the current entity.
        /// </summary>
        public Guid Id => _id;

        /// <summary>
        /// Gets the entity.
        /// </summary>
        public ContinuousEntity Entity => _ent;

        private static ContinuousEntity Reverse(ContinuousEntity entity)
        {
            // The entity is cloned before reversing so the shared source entity keeps its own
            // direction.
            var entReversed = (ContinuousEntity) entity.Clone();
            entReversed.Reverse();
            return entReversed;
        }

        /// <summary>
        /// Gets the entity that has been rotated for CCW outer perimiter, CCW inner perimiter, or CW pattern path.
        /// </summary>
        public ContinuousEntity CounterClockwiseEntity
        {
            get
            {
                if (Entity is PolyEntity pent && pent.IsClosed)
                {
                    // A negative signed area means clockwise, so such a polyline is reversed to
                    // make it counterclockwise.
                    return pent.Geometry.GetSignedArea() < 0 ? Reverse(Entity) : Entity;
                }

                if (Entity is RectangleEntity rent)
                {
                    return rent.Direction == CircularDirection.Counterclockwise ? Entity : Reverse(Entity);
                }

                if (Entity is CircleEntity cent)
                {
                    return cent.Direction == CircularDirection.Counterclockwise ? Entity : Reverse(Entity);
                }

                // Open entities are oriented by which end they are reached from: entering at the
                // start means the entity is walked end to start, so it is reversed.
                return this.ConnectsToStart ? Reverse(Entity) : Entity;
            }
        }

        /// <summary>
        /// Gets the entity that has been rotated for CW outer perimiter, CW inner perimiter, or CCW pattern path
        /// </summary>
        public ContinuousEntity ClockwiseEntity
        {
            get
            {
                if (Entity is PolyEntity pent && pent.IsClosed)
                {
                    // This is the mirror of the counterclockwise rule: a negative area is kept,
                    // anything else is reversed.
                    return pent.Geometry.GetSignedArea() < 0 ? Entity : Reverse(Entity);
                }

                if (Entity is RectangleEntity rent)
                {
                    return rent.Direction == CircularDirection.Clockwise ? Entity : Reverse(Entity);
                }

                if (Entity is CircleEntity cent)
                {
                    return cent.Direction == CircularDirection.Clockwise ? Entity : Reverse(Entity);
                }

                // An open entity entered at its end is walked end to start and so is reversed; one
                // entered at its start is kept as it is.
                return this.ConnectsToStart ? Entity : Reverse(Entity);
            }
        }

        /// <summary>
        /// Gets the point enumeration of the entity for connecting graph.
        /// </summary>
        /// <param name="tolerance">Tolerance.</param>
        /// <returns>A directed poly object.</returns>
        public IEnumerable<Point2d> GetDirectedPoly(PositiveDouble tolerance)
        {
            // Entering at the start walks the entity backwards, so a reversed clone gives the
            // points in travel order.
            if (this.ConnectsToStart)
            {
                var ent = (ContinuousEntity) this.Entity.Clone();
                ent.Reverse();
                return ent.GetPoly(tolerance);
            }

            return this.Entity.GetPoly(tolerance);
        }

        /// <summary>
        /// Gets the entity based on the given <see cref="DirectionConstraint"/>.
        /// </summary>
        /// <param name="directionConstraint">Direction constraint.</param>
        /// <returns>A <see cref="ContinuousEntity" /> object.</returns>
        public ContinuousEntity GetOutputEntity(DirectionConstraint directionConstraint)
        {
            // Any constraint other than Clockwise or CounterClockwise keeps the entity's own
            // direction.
            switch (directionConstraint)
            {
                case DirectionConstraint.Clockwise:
                    return this.ClockwiseEntity;
                case DirectionConstraint.CounterClockwise:
                    return this.CounterClockwiseEntity;
                default:
                    return this.Entity;
            }
        }
    }

    /// <summary>
    /// Class to determine which direction a entity should be in a directional graph.
    /// Class to determine the end of an entity.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class DirectedEntityEnd : DirectedEntity
    {
        /// <summary>
        /// This is set once by Create; a handle built without Create has a null Start.
        /// </summary>
        private DirectedEntity _deStart;

        /// <summary>Initializes a new instance of the <see cref="DirectedEntityEnd"/> class.
        /// <param name="ent">Entity.</param></summary>
        public DirectedEntityEnd(ContinuousEntity ent) : base(ent)
        {
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            // The g4 format shows each coordinate to at most four significant digits.
            return $"End ({Point.X:g4}, {Point.Y:g4}) {Entity}";
        }

        /// <inheritdoc />
        public override DirectedEntity End => this;

        /// <inheritdoc />
        public override DirectedEntity Start => this._deStart;

        /// <inheritdoc />
        public override DirectedEntity OtherEnd => this._deStart;

        /// <inheritdoc />
        protected override void SetOther(DirectedEntity de)
        {
            this._deStart = de;
        }

        /// <inheritdoc />
        public override bool ConnectsToStart => false;

        /// <inheritdoc />
        public override Point2d Point => this.Entity.End;
    }

    /// <summary>
    /// Class to determine which direction a entity should be in a directional graph.
    /// Class to determine the start of an entity.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class DirectedEntityStart : DirectedEntity
    {
        private DirectedEntity _deEnd;

        /// <summary>Initializes a new instance of the <see cref="DirectedEntityStart"/> class.
        /// </summary>
        /// <param name="ent">Entity.</param>
        public DirectedEntityStart(ContinuousEntity ent) : base(ent)
        {
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            return $"Start ({Point.X:g4}, {Point.Y:g4}) {Entity}";
        }

        /// <inheritdoc />
        public override DirectedEntity End => this._deEnd;

        /// <inheritdoc />
        protected override void SetOther(DirectedEntity de)
        {
            this._deEnd = de;
        }

        /// <inheritdoc />
        public override DirectedEntity OtherEnd => this._deEnd;

        /// <inheritdoc />
        public override DirectedEntity Start => this;

        /// <inheritdoc />
        public override bool ConnectsToStart => true;

        /// <inheritdoc />
        public override Point2d Point => this.Entity.Start;
    }
}
