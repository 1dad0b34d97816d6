/*
 * Holds up to two positioning constraints for one template point and turns them into a position.
 * Constraints live in a fixed two-slot array, and Count marks how many leading slots are filled.
 * Each Remove method nulls matching slots, lowers Count and then calls MovePositionerIndex so that
 * a survivor sits in slot 0, which the Count-based checks elsewhere rely on. Replacements swap in
 * new Positioner copies made by With. ComputeResultingPosition can drop path positioners, reads
 * each value through MeasuredLengthManager and picks an EngineUtilities solver by the pair of
 * types; the path-counting helpers classify start points against TemplatePath objects.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core;
using System;
using System.Collections.Generic;
using Templates.Engine.Controls;
using Templates.Engine.Paths;
using Templates.Engine.Settings;
using Templates.Engine.Exceptions;
using Templates.Engine.Properties;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;

namespace Templates.Engine.Positioners {
    public class PositionerSet {
        /// <summary>
        /// Fixed capacity of two. Only indexes below Count hold live positioners; slots at or past
        /// Count are null.
        /// </summary>
        private readonly Positioner[] _positioners = new Positioner[2];

        /// <summary>
        /// No compatibility check happens here, so an incompatible pair such as two Horizontal
        /// positioners is only rejected later, when ComputeResultingPosition runs.
        /// </summary>
        internal PositionerSet(Positioner firstPositioner, Positioner secondPositioner) {
            _positioners[0] = firstPositioner;
            _positioners[1] = secondPositioner;
            Count = 2;
        }

        internal PositionerSet(Positioner positioner) {
            _positioners[0] = positioner;
            Count = 1;
        }

        /// <summary>
        /// Copies the slot references and Count from another set, so both sets share the same
        /// Positioner instances. Positioner has only get-only properties and the replace methods
        /// put new instances into the slots, so later replacements in one set do not show in the
        /// other.
        /// </summary>
        internal PositionerSet(PositionerSet set) {
            if (set.Count == 0) {
                return;
            }
            Count = set.Count;
            if (set.Count == 1) {
                _positioners[0] = set._positioners[0];
            }
            else if (set.Count == 2) {
                _positioners[0] = set._positioners[0];
                _positioners[1] = set._positioners[1];
            }
        }

        /// <summary>
        /// Empty set with Count 0; GetNonPathPositioners returns one of these when no positioner
        /// survives filtering.
        /// </summary>
        internal PositionerSet() { }

        /// <summary>
        /// Number of live positioners, from 0 to 2. It is changed only by the constructors, Add and
        /// the Remove methods.
        /// </summary>
        public int Count { get; private set; }
        /// <summary>
        /// Counts positioners without the path flag. Example: a Distance path positioner plus a
        /// Horizontal positioner gives 1, and a lone path positioner falls through to the final
        /// return 0.
        /// </summary>
        public int NonPathCount {
            get {
                if (Count == 0) {
                    return 0;
                }
                if (Count == 1 && !_positioners[0].IsPathPositioner) {
                    return 1;
                }
                if (Count == 2) {
                    int count = 0;
                    if (!_positioners[0].IsPathPositioner) {
                        count++;
                    }
                    if (!_positioners[1].IsPathPositioner) {
                        count++;
                    }
                    return count;
                }
                return 0;
            }
        }

        public bool Any() {
            return Count > 0;
        }

        /// <summary>
        /// True when any live positioner's StartPointId equals startId. Slot 1 is read only when
        /// Count is 2, so an empty second slot is never dereferenced.
        /// </summary>
        public bool AnyPositionersStartAt(Guid startId) {
            if (Count == 0) {
                return false;
            }
            if (Count == 1 && _positioners[0].StartPointId == startId) {
                return true;
            }
            if (Count == 2) {
                if (_positioners[0].StartPointId == startId || _positioners[1].StartPointId == startId) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both the start point and the type must match on the same positioner. A Distance from A
        /// plus a Horizontal from B does not match the query (Horizontal, A).
        /// </summary>
        public bool AnyPositionersOfTypeStartingAt(ControlPositionerType type, Guid startId) {
            if (Count == 0) {
                return false;
            }
            if (Count == 1 && _positioners[0].StartPointId == startId && _positioners[0].Type == type) {
                return true;
            }
            if (Count == 2) {
                if ((_positioners[0].StartPointId == startId && _positioners[0].Type == type) ||
                    (_positioners[1].StartPointId == startId && _positioners[1].Type == type)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when at least one live positioner has the given type; start points are ignored.
        /// </summary>
        public bool AnyPositionersOfType(ControlPositionerType type) {
            if (Count == 0) {
                return false;
            }
            if (Count == 1 && _positioners[0].Type == type) {
                return true;
            }
            if (Count == 2) {
                if (_positioners[0].Type == type || _positioners[1].Type == type) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any live positioner was created with isOrientationDetermined false;
        /// RemoveAllUndeterminedOrientationPositioners drops exactly those positioners.
        /// </summary>
        public bool AnyUndeterminedOrientationPositioners() {
            if (Count == 0) {
                return false;
            }
            if (Count == 1 && !_positioners[0].IsOrientationDetermined) {
                return true;
            }
            if (Count == 2) {
                if (!_positioners[0].IsOrientationDetermined || !_positioners[1].IsOrientationDetermined) {
                    return true;
                }
            }
            return false;
        }

        #region Internal Makers
        /// <summary>
        /// Renames every positioner whose VariableName equals name. With is called without a value,
        /// so the value, start point, type, direction and flags are kept. If both slots match, both
        /// are renamed; an empty set or no match leaves the set unchanged.
        /// </summary>
        internal void ReplacePositionerWithName(string name, string newVarName) {
            if (Count == 0) {
                return;
            }
            if (Count == 1 && _positioners[0].VariableName == name) {
                _positioners[0] = _positioners[0].With(newVarName);
            }
            else if (Count == 2) {
                if (_positioners[0].VariableName == name) {
                    _positioners[0] = _positioners[0].With(newVarName);
                }
                if (_positioners[1].VariableName == name) {
                    _positioners[1] = _positioners[1].With(newVarName);
                }
            }
        }

        /// <summary>
        /// Replaces the positioner matching both startId and type with a copy carrying newVarName
        /// and newValue. If nothing matches, the set is unchanged.
        /// </summary>
        internal void ReplaceControlPositioner(Guid startId, ControlPositionerType type, string newVarName, double newValue) {
            if (Count == 0) {
                return;
            }
            if (Count == 1 && _positioners[0].StartPointId == startId && _positioners[0].Type == type) {
                _positioners[0] = _positioners[0].With(newVarName, newValue);
            }
            else if (Count == 2) {
                bool lhs = _positioners[0].StartPointId == startId && _positioners[0].Type == type;
                bool rhs = _positioners[1].StartPointId == startId && _positioners[1].Type == type;
                // The check runs before any slot is replaced, so the set is left exactly as it was
                // when this throws.
                if (lhs && rhs) {
                    throw new ArgumentException("Both positioners cannot start and end on the same points, and be of the same type.  " +
                                                "This would over-specify the ending point's position.");
                }
                if (lhs) {
                    _positioners[0] = _positioners[0].With(newVarName, newValue);
                }
                else if (rhs) {
                    _positioners[1] = _positioners[1].With(newVarName, newValue);
                }
            }
        }

        /// <summary>
        /// Turns the constraints into a concrete point. Values come from
        /// measuredLengths.GetControlValue rather than from Positioner.Value, and start positions
        /// are read from points by StartPointId.
        /// </summary>
        internal Point2d ComputeResultingPosition(Guid patternId, TemplatePoint currentPoint, TemplatePointDictionary points, VariableCollection patternVars, MeasuredLengthManager measuredLengths, bool considerPathPositioners, EngineSettings settings) {
            // With considerPathPositioners false, path positioners are filtered into a new set and
            // this set is left untouched. For example, a Distance path positioner plus a Vertical
            // one is computed as a single Vertical positioner.
            var set = considerPathPositioners ? this : GetNonPathPositioners();
            // No constraints remain, so the point keeps its current coordinates; they are returned
            // as a new Point2d built from currentPoint.
            if (set.Count == 0) {
                return new Point2d(currentPoint);
            }

            if (set.Count == 1) {
                var p = set._positioners[0];
                switch (p.Type) {
                    // A single distance only places the point somewhere on a circle around its
                    // start point, so it cannot fix a position and is reported as an error.
                    case ControlPositionerType.Distance:
                        throw new PositionerComputationException(Resources.PositionerErrorOnlyOneDistance, currentPoint);
                    // GetPositionFromVerticalAndHorizontal takes the vertical value, the
                    // horizontal value, the vertical origin, the horizontal origin and then the
                    // two direction flags, as the two-positioner calls below show. Here the
                    // vertical offset is 0 from currentPoint and the horizontal value is measured
                    // from the start point.
                    case ControlPositionerType.Horizontal:
                        return EngineUtilities.GetPositionFromVerticalAndHorizontal(0, measuredLengths.GetControlValue(patternId, p), currentPoint, points[p.StartPointId], isVerticalUp: true, p.Direction == ControlDirection.Right);
                    // Mirror of the Horizontal case: the measured value is the vertical offset
                    // from the start point, and the horizontal offset is 0 from currentPoint. The
                    // unused horizontal flag is fixed to true.
                    case ControlPositionerType.Vertical:
                        return EngineUtilities.GetPositionFromVerticalAndHorizontal(measuredLengths.GetControlValue(patternId, p), 0, points[p.StartPointId], currentPoint, p.Direction == ControlDirection.Up, isHorizontalRight: true);
                    default:
                        throw new PositionerComputationException(string.Format(Resources.PositionerErrorInvalidType, p.Type), currentPoint);
                }
            }
            // else Count == 2
            var first = set._positioners[0];
            var second = set._positioners[1];

            // Values and start positions are fetched once, up front. The switch below then
            // reorders them so that each solver receives its arguments in its own fixed order.
            double firstValueFinal = measuredLengths.GetControlValue(patternId, first);
            double secondValueFinal = measuredLengths.GetControlValue(patternId, second);
            var firstPosition = points[first.StartPointId];
            var secondPosition = points[second.StartPointId];

            // Dispatches on the ordered pair of types. The mixed solvers take the axis-aligned
            // constraint before the distance one, whichever slot each sits in. Example: slot 0
            // Distance and slot 1 Horizontal calls GetPositionFromHorizontalAndDistance with the
            // second positioner's value and start position first.
            switch (first.Type) {
                case ControlPositionerType.Distance:
                    switch (second.Type) {
                        case ControlPositionerType.Distance:
                            // Two distances are passed in slot order, together with the
                            // UseCloserDistanceToDistance flag from settings.
                            return EngineUtilities.GetPositionFromDistanceAndDistance(currentPoint, firstValueFinal, secondValueFinal, firstPosition, secondPosition, settings.UseCloserDistanceToDistance);
                        case ControlPositionerType.Horizontal:
                            return EngineUtilities.GetPositionFromHorizontalAndDistance(currentPoint, secondValueFinal, firstValueFinal, secondPosition, firstPosition, second.Direction == ControlDirection.Right, settings.UseCloserDistanceToHorizontal);
                        case ControlPositionerType.Vertical:
                            return EngineUtilities.GetPositionFromVerticalAndDistance(currentPoint, secondValueFinal, firstValueFinal, secondPosition, firstPosition, second.Direction == ControlDirection.Up, settings.UseCloserDistanceToVertical);
                        default:
                            throw new PositionerComputationException(string.Format(Resources.PositionerErrorIncompatibleTypes, first.Type, second.Type), currentPoint);
                    }
                case ControlPositionerType.Horizontal:
                    switch (second.Type) {
                        case ControlPositionerType.Distance:
                            return EngineUtilities.GetPositionFromHorizontalAndDistance(currentPoint, firstValueFinal, secondValueFinal, firstPosition, secondPosition, first.Direction == ControlDirection.Right, settings.UseCloserDistanceToHorizontal);
                        // Two positioners on the same axis are rejected, each with its own
                        // message, here and in the Vertical branch below.
                        case ControlPositionerType.Horizontal:
                            throw new PositionerComputationException(Resources.PositionerErrorBothHorizontal, currentPoint);
                        case ControlPositionerType.Vertical:
                            // This solver takes the vertical member first, so slot 1's value,
                            // start position and Up flag lead the argument list.
                            return EngineUtilities.GetPositionFromVerticalAndHorizontal(secondValueFinal, firstValueFinal, secondPosition, firstPosition, second.Direction == ControlDirection.Up, first.Direction == ControlDirection.Right);
                        default:
                            throw new PositionerComputationException(string.Format(Resources.PositionerErrorIncompatibleTypes, first.Type, second.Type), currentPoint);
                    }
                case ControlPositionerType.Vertical:
                    switch (second.Type) {
                        case ControlPositionerType.Distance:
                            return EngineUtilities.GetPositionFromVerticalAndDistance(currentPoint, firstValueFinal, secondValueFinal, firstPosition, secondPosition, first.Direction == ControlDirection.Up, settings.UseCloserDistanceToVertical);
                        case ControlPositionerType.Horizontal:
                            return EngineUtilities.GetPositionFromVerticalAndHorizontal(firstValueFinal, secondValueFinal, firstPosition, secondPosition, first.Direction == ControlDirection.Up, second.Direction == ControlDirection.Right);
                        case ControlPositionerType.Vertical:
                            throw new PositionerComputationException(Resources.PositionerErrorBothVertical, currentPoint);
                        default:
                            throw new PositionerComputationException(string.Format(Resources.PositionerErrorIncompatibleTypes, first.Type, second.Type), currentPoint);
                    }
                default:
                    throw new PositionerComputationException(string.Format(Resources.PositionerErrorInvalidType, first.Type), currentPoint);
            }
        }

        /// <summary>
        /// Appends at index Count, which depends on the Remove methods having compacted any
        /// survivor into slot 0. A third positioner throws ArgumentOutOfRangeException, and no type
        /// compatibility is checked.
        /// </summary>
        internal void Add(Positioner positioner) {
            if (Count == 2) {
                throw new ArgumentOutOfRangeException(nameof(positioner));
            }
            _positioners[Count] = positioner;
            Count++;
        }
        #endregion

        #region Internal Removers
        /// <summary>
        /// Drops the positioners built with isOrientationDetermined false. Example: Count 2 with
        /// only slot 0 undetermined nulls slot 0 and lowers Count to 1; MovePositionerIndex then
        /// shifts slot 1 down to slot 0.
        /// </summary>
        internal void RemoveAllUndeterminedOrientationPositioners() {
            if (Count == 0) {
                return;
            }
            if (Count == 1 && !_positioners[0].IsOrientationDetermined) {
                _positioners[0] = null;
                Count = 0;
            }
            else if (Count == 2) {
                if (!_positioners[0].IsOrientationDetermined) {
                    _positioners[0] = null;
                    Count--;
                }
                if (!_positioners[1].IsOrientationDetermined) {
                    _positioners[1] = null;
                    Count--;
                }
            }
            // This must run after the nulling above. Without it, a lone survivor could stay in
            // slot 1 while Count-based code reads slot 0.
            MovePositionerIndex();
        }

        /// <summary>
        /// Picks the Distance positioner that acts along a path, or returns null. A lone Distance
        /// positioner is returned without checking its path flag. With two Distance positioners the
        /// first one with the path flag wins, and if neither has it the method throws. With one
        /// Distance among two, that positioner is returned only if it has the path flag; otherwise
        /// the break leads to null.
        /// </summary>
        internal Positioner GetOnlyPathPositioner() {
            switch (Count) {
                case 0:
                    return null;
                case 1:
                    return _positioners[0].Type == ControlPositionerType.Distance ? _positioners[0] : null;
                case 2:
                    if (_positioners[0].Type != ControlPositionerType.Distance && _positioners[1].Type != ControlPositionerType.Distance) {
                        return null;
                    }
                    if (_positioners[0].Type == ControlPositionerType.Distance && _positioners[1].Type == ControlPositionerType.Distance) {
                        if (_positioners[0].IsPathPositioner) {
                            return _positioners[0];
                        }
                        if (_positioners[1].IsPathPositioner) {
                            return _positioners[1];
                        }
                        // This exception carries a null point, unlike the ones thrown from
                        // ComputeResultingPosition.
                        throw new PositionerComputationException(Resources.PositionerErrorNoPathControls, null);
                    }
                    if (_positioners[0].Type == ControlPositionerType.Distance && _positioners[0].IsPathPositioner) {
                        return _positioners[0];
                    }
                    if (_positioners[1].Type == ControlPositionerType.Distance && _positioners[1].IsPathPositioner) {
                        return _positioners[1];
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Removes Distance positioners that start at startId, by delegating to
        /// RemovePositionerStartingAt.
        /// </summary>
        internal void RemoveDistancePositionerStartingAt(Guid startId) {
            RemovePositionerStartingAt(startId, ControlPositionerType.Distance);
        }

        /// <summary>
        /// Removes every positioner matching both startId and type; with two matches Count drops to
        /// 0. Example: slot 0 Vertical from A and slot 1 Distance from A, called with (A,
        /// Distance), nulls slot 1 and leaves Count at 1, so no shift is needed.
        /// </summary>
        internal void RemovePositionerStartingAt(Guid startId, ControlPositionerType type) {
            if (Count == 0) {
                return;
            }
            if (Count == 1 && _positioners[0].StartPointId == startId && _positioners[0].Type == type) {
                _positioners[0] = null;
                Count = 0;
            }
            else if (Count == 2) {
                if (_positioners[0].StartPointId == startId && _positioners[0].Type == type) {
                    _positioners[0] = null;
                    Count--;
                }
                if (_positioners[1].StartPointId == startId && _positioners[1].Type == type) {
                    _positioners[1] = null;
                    Count--;
                }
            }
            MovePositionerIndex();
        }

        /// <summary>
        /// Removes every positioner whose VariableName equals name and compacts afterwards like the
        /// other Remove methods. A name that matches neither positioner leaves the set unchanged.
        /// </summary>
        internal void RemovePositionersWithVariableName(string name) {
            if (Count == 0) {
                return;
            }
            if (Count == 1) {
                if (_positioners[0].VariableName == name) {
                    _positioners[0] = null;
                    Count = 0;
                }
            }
            else if (Count == 2) {
                if (_positioners[0].VariableName == name) {
                    _positioners[0] = null;
                    Count--;
                }
                if (_positioners[1].VariableName == name) {
                    _positioners[1] = null;
                    Count--;
                }
            }
            MovePositionerIndex();
        }
        #endregion

        /// <summary>
        /// Counts the positioners whose start point is not an interior point of some path; the
        /// loop stops once it reaches 2, so the result is at most the number of positioners.
        /// </summary>
        internal int PositionersThatStartOutOfPath(IEnumerable<TemplatePath> paths) {
            var count = Count;
            switch (count) {
                case 0:
                    return 0;
                case 1:
                    // An empty paths sequence gives 0. Example: a start point that is interior to
                    // path P1 but not on path P2 still counts as 1, because P2 qualifies it.
                    foreach (var path in paths) {
                        if (!path.PointIsInteriorPathPoint(_positioners[0].StartPointId)) {
                            return 1;
                        }
                    }
                    return 0;
                case 2:
                    int returnCount = 0;
                    bool firstCounted = false;
                    bool secondCounted = false;
                    // The flags keep each positioner from being counted more than once, however
                    // many paths qualify it.
                    foreach (var path in paths) {
                        if (!firstCounted && !path.PointIsInteriorPathPoint(_positioners[0].StartPointId)) {
                            firstCounted = true;
                            returnCount++;
                        }
                        if (!secondCounted && !path.PointIsInteriorPathPoint(_positioners[1].StartPointId)) {
                            secondCounted = true;
                            returnCount++;
                        }
                        if (returnCount == 2) {
                            break;
                        }
                    }
                    return returnCount;
            }
            return 0;
        }

        /// <summary>
        /// Counts positioners whose start point is an interior point of at least one path. Each
        /// positioner is counted at most once, the loop stops once both are counted, and an empty
        /// paths sequence gives 0. Because the test runs path by path, a point that is interior to
        /// one path but not on another is counted both here and by PositionersThatStartOutOfPath.
        /// </summary>
        internal int PositionersThatStartInPath(IEnumerable<TemplatePath> paths) {
            var count = Count;
            switch (count) {
                case 0:
                    return 0;
                case 1:
                    foreach (var path in paths) {
                        if (path.PointIsInteriorPathPoint(_positioners[0].StartPointId)) {
                            return 1;
                        }
                    }
                    return 0;
                case 2:
                    int returnCount = 0;
                    bool firstCounted = false;
                    bool secondCounted = false;
                    foreach (var path in paths) {
                        if (!firstCounted && path.PointIsInteriorPathPoint(_positioners[0].StartPointId)) {
                            firstCounted = true;
                            returnCount++;
                        }
                        if (!secondCounted && path.PointIsInteriorPathPoint(_positioners[1].StartPointId)) {
                            secondCounted = true;
                            returnCount++;
                        }
                        if (returnCount == 2) {
                            break;
                        }
                    }
                    return returnCount;
            }
            return 0;
        }

        /// <summary>
        /// Returns the type of the one positioner without the path flag and throws unless exactly
        /// one exists. An empty set, a lone path positioner, two non-path positioners and two path
        /// positioners each get their own message. Example: a Distance path positioner in slot 0
        /// and a Vertical one in slot 1 returns Vertical.
        /// </summary>
        internal ControlPositionerType GetTypeOfOnlyNonPathPositioner() {
            switch (Count) {
                case 0:
                    throw new IndexOutOfRangeException(Resources.PositionerErrorNoPositioners);
                case 1:
                    if (!_positioners[0].IsPathPositioner) {
                        return _positioners[0].Type;
                    }
                    throw new ArgumentException(Resources.PositionerErrorOnlyPositionerIsPath);
                case 2:
                    int numberOfNonPathPositioners = 0;
                    int indexOfNonPathPositioner = 0;
                    if (!_positioners[0].IsPathPositioner) {
                        indexOfNonPathPositioner = 0;
                        numberOfNonPathPositioners++;
                    }
                    if (!_positioners[1].IsPathPositioner) {
                        indexOfNonPathPositioner = 1;
                        numberOfNonPathPositioners++;
                    }
                    if (numberOfNonPathPositioners == 2) {
                        throw new ArgumentException(Resources.PositionerErrorNoneInPath);
                    }
                    if (numberOfNonPathPositioners == 0) {
                        throw new ArgumentException(Resources.PositionerErrorAllInPath);
                    }
                    return _positioners[indexOfNonPathPositioner].Type;
                // Not reachable in practice, because Add refuses to grow Count past 2.
                default:
                    throw new IndexOutOfRangeException(Resources.PositionerErrorMoreThanTwoPositioners);
            }
        }


        /// <summary>
        /// Restores the rule that a lone survivor sits in slot 0: when removal emptied slot 0 but
        /// left slot 1, the entry is shifted down. With Count 0 or 2, or with slot 0 still filled,
        /// nothing moves.
        /// </summary>
        private void MovePositionerIndex() {
            if (Count == 1 && _positioners[0] == null && _positioners[1] != null) {
                _positioners[0] = _positioners[1];
                _positioners[1] = null;
            }
        }

        /// <summary>
        /// Builds a new set that holds only the positioners without the path flag, keeping their
        /// relative order, and leaves this set unmodified. Example: slot 0 path and slot 1
        /// Horizontal yields a one-element set with the Horizontal positioner in slot 0.
        /// </summary>
        private PositionerSet GetNonPathPositioners() {
            switch (Count) {
                case 0:
                    return new PositionerSet();
                case 1:
                    return _positioners[0].IsPathPositioner ? new PositionerSet() : new PositionerSet(_positioners[0]);
                case 2:
                    bool pos0IsNotPath = !_positioners[0].IsPathPositioner;
                    bool pos1IsNotPath = !_positioners[1].IsPathPositioner;
                    if (pos0IsNotPath && pos1IsNotPath) {
                        return new PositionerSet(_positioners[0], _positioners[1]);
                    }
                    if (pos1IsNotPath) {
                        return new PositionerSet(_positioners[1]);
                    }
                    return pos0IsNotPath ? new PositionerSet(_positioners[0]) : new PositionerSet();
            }
            return new PositionerSet();
        }
    }
}
