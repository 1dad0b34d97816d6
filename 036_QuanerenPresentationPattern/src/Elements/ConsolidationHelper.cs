using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Elements
{
    /// <summary>
    /// Static helper class to provide consolidation.
    /// </summary>
    public class ConsolidationHelper
    {
        /// <summary>Gets the length.</summary>
        public static string GetLength<T>(IList<T> entities, Func<T, double> func)
            where T : Entity
        {
            // No need to do anything in the special case where there are no entities
            if (!entities.Any())
            {
                // An empty selection gives null rather than an empty string, so callers can tell
                // "nothing selected" apart from "values differ".
                return null;
            }

            // If there are any non-matching entities return an empty string
            if (entities.Skip(1).Any(e => Math.Abs(func(e) - func(entities.First())) > 0.001))
            {
                // Values within 0.001 native units of the first count as equal; an empty string
                // makes the field show blank for a mixed selection.
                return string.Empty;
            }

            // Otherwise use the value of the first entity
            return LengthUnitsConverter.CurrentConverter.FromNative(func(entities.First()))
                .ToString(LengthUnitsConverter.GetFormat(), CultureInfo.InvariantCulture);
        }

        /// <summary>Gets the angle.</summary>
        public static string GetAngle<T>(IList<T> entities, Func<T, double> func)
            where T : Entity
        {
            // No need to do anything in the special case where there are no entities
            if (!entities.Any())
            {
                // An empty selection gives null, kept distinct from the empty string used for
                // mixed values.
                return null;
            }

            // If there are any non-matching entities return an empty string
            if (entities.Skip(1).Any(e => Math.Abs(func(e) - func(entities.First())) > 0.001))
            {
                // The 0.001 tolerance is applied to native angle values before unit conversion, so
                // it is a tolerance in native units, not display units.
                return string.Empty;
            }

            // Otherwise use the value of the first entity
            return AngleUnitsConverter.CurrentConverter.FromNative(func(entities.First()))
                .ToString(AngleUnitsConverter.GetFormat(), CultureInfo.InvariantCulture);
        }

        /// <summary>Gets a boolean across all entities.</summary>
        public static bool? GetBoolean<T>(IList<T> entities, Func<T, bool> func)
            where T : Entity
        {
            // No need to do anything in the special case where there are no entities
            if (!entities.Any())
            {
                // Null here doubles as the "mixed" result below, so an empty selection and a mixed
                // selection look the same to the caller.
                return null;
            }

            // Remember the first value
            var state = func(entities.First());

            // If there are any non-matching entities return null
            if (entities.Skip(1).Any(e => func(e) != state))
            {
                // Mixed values give null, which a three-state checkbox shows as indeterminate.
                return null;
            }

            // Otherwise use the value of the first entity
            return entities.Skip(1).All(e => func(e) == state) && state;
        }
        
        /// <summary>Gets the integer.</summary>
        /// <returns>An empty string for null case.</returns>
        public static string GetInteger<T>(IList<T> entities, Func<T, int> func)
            where T : Entity
        {
            // No need to do anything in the special case where there are no entities
            if (!entities.Any())
            {
                // An empty selection gives null, while a mixed selection gives an empty string.
                return null;
            }

            // If there are any non-matching entities return an empty string
            if (entities.Skip(1).Any(e => func(e) != func(entities.First())))
            {
                // Integers are compared exactly, with no tolerance.
                return string.Empty;
            }

            // Otherwise use the value of the first entity
            return func(entities.First()).ToString("d");
        }

        /// <summary>Get a text string across multiple entities.</summary>
        public static string GetText<T>(IList<T> entities, Func<T, string> func, string defaultValue = null)
            where T : Entity
        {
            // No need to do anything in the special case where there are no entities
            if (!entities.Any())
            {
                // An empty selection gives null, even when a default value is supplied.
                return null;
            }

            // If there are any non-matching entities return the default value
            if (entities.Skip(1).Any(e => string.CompareOrdinal(func(e), func(entities.First())) != 0))
            {
                // Ordinal comparison makes case and culture count, so "A" and "a" are treated as
                // different values.
                return defaultValue ?? string.Empty;
            }

            // Otherwise use the value of the first entity
            return func(entities.First());
        }

        /// <summary>Gets an enum value across all entities.</summary>
        public static T1 GetEnum<T1, T2>(IList<T2> entities, Func<T2, T1> func)
            where T1 : Enum
            where T2 : Entity
        {
            // No need to do anything in the special case where there are no entities
            if (!entities.Any() || func == null)
            {
                // A null selector or an empty selection gives the enum's default, which cannot be
                // told apart from a selection whose shared value is that default.
                return default(T1);
            }

            // If there are any non-matching entities return the default value
            if (entities.Skip(1).Any(e => !func(e).Equals(func(entities.First()))))
            {
                // Mixed values also give default(T1), the zero value of the enum.
                return default(T1);
            }

            // Otherwise use the value of the first entity
            return func(entities.First());
        }

        /// <summary>Parses the coordinates if valid.</summary>
        public static (bool isXValid,double x,bool isYValid,double y,bool isValid) ParseCoordinates(string xStr, string yStr)
        {
            // Both fields are parsed independently, so the user can type just one coordinate and
            // leave the other blank.
            var isXSet = DoubleExtensions.TryParse(xStr, NumberFormatInfo.InvariantInfo, out var xValue);
            var isYSet = DoubleExtensions.TryParse(yStr, NumberFormatInfo.InvariantInfo, out var yValue);
            // A value that failed to parse is not converted; the flag tells callers not to use it.
            if (isXSet)
            {
                xValue = LengthUnitsConverter.CurrentConverter.ToNative(xValue);
            }
            if (isYSet)
            {
                yValue = LengthUnitsConverter.CurrentConverter.ToNative(yValue);
            }
            // The last flag is true when at least one coordinate parsed, which is enough for an
            // edit to go ahead.
            return (isXSet,xValue,isYSet,yValue,isXSet||isYSet);
        }

        /// <summary>Sets a text across all entities.</summary>
        public static void SetText<T>(IPatternEditor editor, IEnumerable<T> entities, string text, Func<T, string> propertyFunction, Func<T, Entity> withFunction, Func<List<Entity>, List<Entity>, OperationReport> reportFunction)
            where T : Entity
        {
            // Check to see if any entities need to change
            var originalEntities = new List<Entity>();
            var updatedEntities = new List<Entity>();
            foreach (var entity in entities)
            {
                // Only entities whose text actually differs are replaced, so the undo step holds
                // no changes that do nothing.
                if (string.CompareOrdinal(propertyFunction(entity), text) != 0)
                {
                    originalEntities.Add(entity);
                    updatedEntities.Add(withFunction(entity));
                }
            }

            // Nothing to do in empty case
            if (updatedEntities.Count == 0)
            {
                // Returning here means an edit with no effect adds no undo entry.
                return;
            }

            // Update the items on the viewmodel
            editor.ReplaceEntities(
                oldEntities: originalEntities.AsReadOnly(),
                newEntities: updatedEntities.AsReadOnly(),
                report: reportFunction(originalEntities, updatedEntities),
                checkDuplicateIds: false,
                selectionState: true);
        }

        /// <summary>Sets a point across all entities.</summary>
        public static void SetPoint<T>(IPatternEditor editor, IEnumerable<T> entities, string xStr, string yStr, Func<T, Point2d> pointFunction, Func<T, Point2d, Entity> withFunction, Func<List<Entity>, List<Entity>, OperationReport> reportFunction, Func<T, Point2d, bool> compareToPointFunction = null)
            where T : Entity
        {
            // The Y flag is discarded: when X parsed, only X is applied even if Y parsed too;
            // otherwise only Y is applied.
            var (isXValid, xValue, _, yValue, isValid) = ParseCoordinates(xStr, yStr);
            if (!isValid)
            {
                return;
            }

            // Check to see if any entities need to change
            var originalEntities = new List<Entity>();
            var updatedEntities = new List<Entity>();
            foreach (var entity in entities)
            {
                // Check if we need to change the entity
                var oldPoint = pointFunction(entity);
                // This updates one axis only and keeps the other coordinate of the old point.
                var newPoint = isXValid ? new Point2d(xValue, oldPoint.Y) : new Point2d(oldPoint.X, yValue);
                // Moves shorter than 0.001 are skipped, so retyping a shown value does not create
                // an undo step.
                if (newPoint.IsWithinCircle(oldPoint, 0.001))
                {
                    continue;
                }

                // Skip entities the comparison function reports as matching the new point
                if (compareToPointFunction != null && compareToPointFunction(entity, newPoint))
                {
                    // The optional check lets callers veto a point, for example one that coincides
                    // with another point of the same entity.
                    continue;
                }

                // Otherwise store the known changes
                originalEntities.Add(entity);
                // The original and updated entities are added in matching positions, and
                // ReplaceEntities pairs them by index.
                updatedEntities.Add(withFunction(entity, newPoint));
            }

            // Nothing to do in empty case
            if (updatedEntities.Count == 0)
            {
                return;
            }

            // Replace the entities with their updated versions
            editor.ReplaceEntities(
                oldEntities: originalEntities.AsReadOnly(),
                newEntities: updatedEntities.AsReadOnly(),
                report: reportFunction(originalEntities, updatedEntities),
                checkDuplicateIds: false,
                selectionState: true);
        }

        /// <summary>Sets a length across all entities.</summary>
        public static void SetLength<T>(IPatternEditor editor, IEnumerable<T> entities, string lengthStr, Func<T, double> minimumFunction, Func<T, double> maximumFunction, Func<double, double, bool> lengthCompareFunction, Func<T, double> propertyFunction, Func<T, double, Entity> withFunction, Func<List<Entity>, List<Entity>, OperationReport> reportFunction)
            where T : Entity
        {
            // Convert string to double
            if (!DoubleExtensions.TryParse(lengthStr, NumberFormatInfo.InvariantInfo, out var lengthValue))
            {
                // Unparseable input is ignored silently, and the entities are left unchanged.
                return;
            }
            
            // Convert from user units to mm
            lengthValue = LengthUnitsConverter.CurrentConverter.ToNative(lengthValue);

            // Check to see if any entities need to change
            var originalEntities = new List<Entity>();
            var updatedEntities = new List<Entity>();
            foreach (var entity in entities)
            {
                var entityLength = lengthValue;

                // Clip value to entity minimum or maximum length
                if (minimumFunction != null)
                {
                    // Each entity gets its own limit, so a single typed length can give different
                    // results across the selection.
                    var minimumLength = minimumFunction(entity);
                    if (entityLength < minimumLength)
                    {
                        entityLength = minimumLength;
                    }
                }

                // The maximum is applied after the minimum, so it wins if the minimum is larger
                // than the maximum.
                if (maximumFunction != null)
                {
                    var maximumLength = maximumFunction(entity);
                    if (entityLength > maximumLength)
                    {
                        entityLength = maximumLength;
                    }
                }

                // Determine if we are different or the same length
                if (lengthCompareFunction(entityLength, propertyFunction(entity)))
                {
                    // Equality is decided by the caller, which allows a tolerance suited to each
                    // property.
                    continue;
                }

                // Collect the original and updated entity
                originalEntities.Add(entity);
                updatedEntities.Add(withFunction(entity, entityLength));
            }

            // Nothing to do in empty case
            if (updatedEntities.Count == 0)
            {
                return;
            }

            // Update the items on the viewmodel
            editor.ReplaceEntities(
                oldEntities: originalEntities.AsReadOnly(),
                newEntities: updatedEntities.AsReadOnly(),
                report: reportFunction(originalEntities, updatedEntities),
                checkDuplicateIds: false,
                selectionState: true);
        }

        /// <summary>Sets a delta across all entities.</summary>
        public static void SetDelta<T>(IPatternEditor editor, IEnumerable<T> entities, string xStr, string yStr, Func<T, Point2d> currentDeltaFunction, Func<T, Point2d> pointFunction, Func<T, Point2d> secondPointFunction, Func<T, Point2d, Entity> withFunction, Func<List<Entity>, List<Entity>, OperationReport> reportFunction)
            where T : Entity
        {
            // Unlike SetPoint, both axes can apply at once, and an axis left blank keeps the
            // current delta component.
            var (isXValid, xValue, isYValid, yValue, isValid) = ParseCoordinates(xStr, yStr);
            if (!isValid)
            {
                return;
            }

            // Check to see if any entities need to change
            var originalEntities = new List<Entity>();
            var updatedEntities = new List<Entity>();
            foreach (var entity in entities)
            {
                // Check if we need to change the entity
                var currentDelta = currentDeltaFunction(entity);
                var newDelta = new Point2d(isXValid ? xValue : currentDelta.X, isYValid ? yValue : currentDelta.Y);

                // Verify desired point is more than 0.011 away from the second point (slightly larger than 0.01 to prevent rounding errors)
                var newPoint = pointFunction(entity) + newDelta;
                // A new point within 0.011 of the second point is skipped rather than clamped. The
                // value sits just above 0.01 to absorb rounding.
                if (newPoint.IsWithinCircle(secondPointFunction(entity), 0.011))
                {
                    continue;
                }

                // Upon second thought, we still may not have to update
                if ((newPoint - pointFunction(entity)).Abs() <= 0.011)
                {
                    continue;
                }

                // Otherwise store the known changes
                originalEntities.Add(entity);
                // The entity is rebuilt from the absolute new point, not from the delta.
                updatedEntities.Add(withFunction(entity, newPoint));
            }

            // Nothing to do in empty case
            if (!updatedEntities.Any())
            {
                return;
            }

            // Replace the entities with their updated versions
            editor.ReplaceEntities(
                oldEntities: originalEntities.AsReadOnly(),
                newEntities: updatedEntities.AsReadOnly(),
                report: reportFunction(originalEntities, updatedEntities),
                checkDuplicateIds: false,
                selectionState: true);
        }

        /// <summary>Sets an angle across all entities.</summary>
        public static bool SetAngle<T>(IPatternEditor editor, IEnumerable<T> entities, string angleStr, Func<double, double, bool> angleCompareFunction, Func<T, double> propertyFunction, Func<T, double, Entity> withFunction, Func<List<Entity>, List<Entity>, OperationReport> reportFunction, bool doNotAllowAngleEqualToTau = false, bool useZeroForTau = false)
            where T : Entity
        {
            // Convert string to double
            if (!DoubleExtensions.TryParse(angleStr, NumberFormatInfo.InvariantInfo, out var angleValue))
            {
                // The false return tells callers that nothing changed, so they can restore the
                // displayed text.
                return false;
            }

            // Convert from user units to radians
            angleValue = AngleUnitsConverter.CurrentConverter.ToNative(angleValue).RestrainRadians(useZeroForTau);
            // After normalising, only a result of a full turn or more is rejected. Whether
            // normalising can yield exactly Tau depends on useZeroForTau.
            if (doNotAllowAngleEqualToTau && Math.Abs(angleValue) >= CallabexMath.TwoPi)
            {
                return false;
            }

            // Check to see if any entities need to change
            var originalEntities = new List<Entity>();
            var updatedEntities = new List<Entity>();
            foreach (var entity in entities)
            {
                // Determine if we are different or the same angle
                if (angleCompareFunction(angleValue, propertyFunction(entity)))
                {
                    continue;
                }

                // Collect the original and updated entity
                originalEntities.Add(entity);
                // Every changed entity receives the same absolute angle.
                updatedEntities.Add(withFunction(entity, angleValue));
            }

            // Nothing to do in empty case
            if (!updatedEntities.Any())
            {
                return false;
            }

            // Update the items on the viewmodel
            editor.ReplaceEntities(
                oldEntities: originalEntities.AsReadOnly(),
                newEntities: updatedEntities.AsReadOnly(),
                report: reportFunction(originalEntities, updatedEntities),
                checkDuplicateIds: false,
                selectionState: true);
            // True means an undoable replacement was submitted.
            return true;
        }

        /// <summary>Sets an angle delta across all entities.</summary>
        public static bool SetAngleDelta<T>(IPatternEditor editor, IEnumerable<T> entities, string angleStr, Func<double, double, bool> angleCompareFunction, Func<T, double> propertyFunction, Func<T, double, Entity> withFunction, Func<List<Entity>, List<Entity>, OperationReport> reportFunction, bool doNotAllowAngleGreaterThanTau = false)
            where T : Entity
        {
            // Convert string to double
            if (!DoubleExtensions.TryParse(angleStr, NumberFormatInfo.InvariantInfo, out var angleDeltaValue))
            {
                return false;
            }

            // Convert from user units to radians
            angleDeltaValue = doNotAllowAngleGreaterThanTau ? AngleUnitsConverter.CurrentConverter.ToNative(angleDeltaValue) : AngleUnitsConverter.CurrentConverter.ToNative(angleDeltaValue).ConstrainAngle(true);
            if (doNotAllowAngleGreaterThanTau)
            {
                // Both bounds are exclusive, so exactly one full turn in either direction is
                // refused.
                if ((angleDeltaValue <= -CallabexMath.TwoPi) || (angleDeltaValue >= CallabexMath.TwoPi))
                {
                    return false;
                }
            }

            // Check to see if any entities need to change
            var originalEntities = new List<Entity>();
            var updatedEntities = new List<Entity>();
            foreach (var entity in entities)
            {
                // The value passed on is the typed value minus the entity's current property, not
                // the typed value itself.
                var newAngle = angleDeltaValue - propertyFunction(entity);
                // A difference below 0.001 rad is treated as no change.
                if (Math.Abs(newAngle) < 0.001)
                {
                    continue;
                }
                
                // Store the known changes
                originalEntities.Add(entity);
                updatedEntities.Add(withFunction(entity, newAngle));
            }

            // Nothing to do in empty case
            if (!updatedEntities.Any())
            {
                return false;
            }
            
            // Update the items on the viewmodel
            editor.ReplaceEntities(
                oldEntities: originalEntities.AsReadOnly(),
                newEntities: updatedEntities.AsReadOnly(),
                report: reportFunction(originalEntities, updatedEntities),
                checkDuplicateIds: false,
                selectionState: true);
            return true;
        }

        /// <summary>Sets a value across all selected entities.</summary>
        public static void SetValue<T>(IPatternEditor editor, ReadOnlyCollection<T> entities, Func<T, Entity> withFunction, Func<IList<Entity>, IList<Entity>, OperationReport> reportFunction) 
            where T : Entity 
        {
            // Check to see if any entities need to change
            var originalEntities = new List<Entity>();
            var updatedEntities = new List<Entity>();
            foreach (var entity in entities)
            {
                // A null result means the entity opts out of the change.
                var result = withFunction(entity);
                if (result == null)
                {
                    continue;
                }
                originalEntities.Add(entity);
                updatedEntities.Add(result);
            }

            // Update the items on the viewmodel
            editor.ReplaceEntities(
                oldEntities: originalEntities.AsReadOnly(),
                newEntities: updatedEntities.AsReadOnly(),
                report: reportFunction(originalEntities, updatedEntities),
                checkDuplicateIds: false,
                selectionState: true);
        }
    }
}
