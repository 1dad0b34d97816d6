using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Quaneren.Core.Entities;

namespace Templates.Engine.Controls.Adjusters
{
    /// <summary>
    /// An abstract class that is used to apply a consistent behavior for adjusting locations of points 
    /// with an optimizable function, used to reduce movement or more easily move groups.
    /// </summary>
    /// <seealso cref="T:Templates.Engine.Controls.Control"></seealso>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public abstract class Adjuster : Control
    {
        /// <summary>
        /// Persisted under the name "EntityId"; it may identify either an entity or a group.
        /// </summary>
        [DataMember(Name = "EntityId")]
        private readonly Guid _elementId;

        [DataMember(Name = "Placement")]
        private AdjusterPlacement _placement;

        /// <summary>
        /// The placement is stored alongside the element; derived types may fix it.
        /// </summary>
        protected Adjuster(Guid elementId, AdjusterPlacement placement, string variableName, double value) : base(variableName, value)
        {
            _elementId = elementId;
            _placement = placement;
        }

        /// <summary>
        /// The identity of the entity being adjusted
        /// </summary>
        [Browsable(false)]
        public Guid ElementId => _elementId;

        /// <summary>
        /// True if utilizing variables, false otherwise
        /// </summary>
        [Browsable(false)]
        public override bool CanUseMeasuredLengthVariable => true;

        /// <summary>
        /// True for every adjuster except Measure and Tool, which need entities rebuilt to take
        /// effect.
        /// </summary>
        [Browsable(false)]
        public bool SkipEntityRebuild => ControlType != ControlPositionerType.Measure && ControlType != ControlPositionerType.Tool;

        /// <inheritdoc />
        public AdjusterPlacement Placement => _placement;

        /// <inheritdoc />
        public abstract Adjuster With(Guid? elementId = null, AdjusterPlacement? placement = null, string variableName = null, double? value = null);

        /// <summary>
        /// Applies the adjuster to the specified entity, if necessary.
        /// </summary>
        /// <param name="entity">The entity on which to apply the adjustment.</param>
        /// <param name="helper">The helper store to hold relational values.</param>
        /// <param name="entities">All of the entities within the pattern</param>
        /// <returns>A new entity of the same type that has been adjusted, if necessary.</returns>
        internal abstract ContinuousEntity ApplyAdjustment(ContinuousEntity entity, AdjusterHelper helper, EntityCollection entities);
    }

    /// <summary>
    /// Carries the entity index and the start and end points of the entity under adjustment, along
    /// with the measured length state.
    /// </summary>
    internal class AdjusterHelper : MeasuredValueHelper
    {
        public AdjusterHelper(int index, Adjuster adjuster, TemplatePoint start, TemplatePoint end, MeasuredLengthManager measuredLengths, Guid patternId) : base(measuredLengths, patternId)
        {
            EntityIndex = index;
            Adjuster = adjuster;
            Start = start;
            End = end;
        }

        public int EntityIndex { get; }
        public Adjuster Adjuster { get; }
        public TemplatePoint Start { get; }
        public TemplatePoint End { get; }
    }
}
