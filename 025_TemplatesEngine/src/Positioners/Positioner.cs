/*
 * Describes one immutable placement constraint: a value measured from a start point as a distance,
 * a horizontal offset or a vertical offset, with a direction and flags for path use and determined
 * orientation. The constructor rejects inconsistent combinations, and With yields renamed or
 * revalued copies, which PositionerSet uses instead of changing an existing positioner.
 */
using Templates.Engine.Controls;
using System;

namespace Templates.Engine.Positioners {
    internal class Positioner : IControl {
        public Positioner(Guid startId, string variableName, double value,
            ControlPositionerType type, ControlDirection direction, bool isPathPositioner, bool isOrientationDetermined = true) {
            // Only these three types are accepted; any other type throws before any property is
            // set.
            if (type != ControlPositionerType.Distance &&
                type != ControlPositionerType.Horizontal &&
                type != ControlPositionerType.Vertical) {
                throw new ArgumentException("Positioner type must be Vertical, Horizontal, or Distance.");
            }
            // Axis types may not be path positioners and must point along their own axis, so
            // Vertical with Left throws. Distance positioners skip both checks, so any direction
            // and either path flag is allowed for them.
            if (type == ControlPositionerType.Vertical) {
                if (isPathPositioner) {
                    throw new ArgumentException("Path positioners can only be of type Distance.");
                }
                if (direction != ControlDirection.Up && direction != ControlDirection.Down) {
                    throw new ArgumentException("Vertical positioners must either point up or down.");
                }
            }
            else if (type == ControlPositionerType.Horizontal) {
                if (isPathPositioner) {
                    throw new ArgumentException("Path positioners can only be of type Distance.");
                }
                if (direction != ControlDirection.Left && direction != ControlDirection.Right) {
                    throw new ArgumentException("Horizontal positioners must either point left or right.");
                }
            }
            Direction = direction;
            StartPointId = startId;
            VariableName = variableName;
            Type = type;
            Value = value;
            IsPathPositioner = isPathPositioner;
            IsOrientationDetermined = isOrientationDetermined;
        }

        public bool IsPathPositioner { get; }
        public ControlDirection Direction { get; }
        public Guid StartPointId { get; }
        public string VariableName { get; }
        public double Value { get; }
        public bool IsOrientationDetermined { get; }
        public ControlPositionerType Type { get; }

        /// <summary>
        /// Copies every property except the name. A null value keeps the current Value, and the
        /// copy goes through the constructor's checks again.
        /// </summary>
        public Positioner With(string name, double? value = null) {
            return new Positioner(StartPointId, name, value ?? Value, Type, Direction, IsPathPositioner, IsOrientationDetermined);
        }
    }
}
