using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Controls.Extenders;

namespace Templates.Engine.Controls
{
    /// <summary>
    /// The two-point controls of a template pattern, with lookups by the points they join.
    /// </summary>
    [CollectionDataContract]
    public sealed class TwoPointControlCollection : List<TwoPointControl>
    {
        public TwoPointControlCollection() { }

        public TwoPointControlCollection(IEnumerable<TwoPointControl> controls) : base(controls) { }

        public IEnumerable<Extender> GetExtenders()
        {
            return this.OfType<Extender>();
        }

        public IEnumerable<AngleConstraint> GetAngleConstraints()
        {
            return this.OfType<AngleConstraint>();
        }

        public IEnumerable<DirectionalConstraint> GetDirectionalConstraints()
        {
            return this.OfType<DirectionalConstraint>();
        }

        public IEnumerable<TwoPointControl> GetControlsStartingAtPoint(Guid pointId)
        {
            return this.Where(c => c.StartPointId == pointId);
        }

        public IEnumerable<TwoPointControl> GetControlsEndingAtPoint(Guid pointId)
        {
            return this.Where(c => c.EndPointId == pointId);
        }

        /// <summary>
        /// Controls that start or end at the point.
        /// </summary>
        public IEnumerable<TwoPointControl> GetAllControlsAtPoint(Guid pointId)
        {
            return this.Where(c => c.StartPointId == pointId || c.EndPointId == pointId);
        }

        /// <summary>
        /// Controls that both start and end at the point, as angle constraints do.
        /// </summary>
        public IEnumerable<TwoPointControl> GetAllControlsOnlyAtPoint(Guid pointId)
        {
            return this.Where(c => c.StartPointId == pointId && c.EndPointId == pointId);
        }

        public bool PointHasAngleControlAttached(Guid pointId)
        {
            return Exists(c => c.ControlType == ControlPositionerType.Angle && c.EndPointId == pointId);
        }

        public void RemoveAngleControlAt(Guid pointId)
        {
            RemoveAll(c => c.ControlType == ControlPositionerType.Angle && c.EndPointId == pointId);
        }

        /// <summary>
        /// Puts the new control in the old one's place; false when the old one is not held.
        /// </summary>
        public bool ReplaceControl(TwoPointControl oldControl, TwoPointControl newControl)
        {
            var index = IndexOf(oldControl);
            if (index < 0) return false;

            this[index] = newControl;
            return true;
        }
    }
}
