using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Quaneren.Core.Entities;
using Templates.Engine.Controls;
using Templates.Engine.Exceptions;
using Templates.Engine.Properties;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Templates.Engine.Variables.Expressions;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Templates.Engine
{
    /// <summary>
    /// Holds the lengths of the elements that measured variables refer to, per pattern, while
    /// patterns are regenerated (possibly in parallel). A length recorded with Internal permission
    /// is seen only by its own pattern; other patterns wait for it to be made Public.
    /// </summary>
    public class MeasuredLengthManager
    {
        private readonly object _lock = new object();

        /// <summary>
        /// Pattern id, then element id, to the recorded length.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Guid, MeasuredLength>> _lengths = new Dictionary<Guid, Dictionary<Guid, MeasuredLength>>();

        public MeasuredLengthManager(VariableCollection variables)
        {
            Variables = variables;
        }

        /// <summary>
        /// The variables that controls are evaluated against.
        /// </summary>
        public VariableCollection Variables { get; }

        /// <summary>
        /// Registers an element of a pattern to be measured; a null length means it is not
        /// measured yet. False when the element is already registered for that pattern.
        /// </summary>
        public bool TryAdd(Guid patternId, Guid elementId, double? length, PermissionLevel permission = PermissionLevel.Public)
        {
            lock (_lock)
            {
                if (!_lengths.TryGetValue(patternId, out var elements))
                {
                    elements = new Dictionary<Guid, MeasuredLength>();
                    _lengths.Add(patternId, elements);
                }

                if (elements.ContainsKey(elementId)) return false;

                elements.Add(elementId, new MeasuredLength(length, permission));
                Monitor.PulseAll(_lock);
                return true;
            }
        }

        /// <summary>
        /// Records the length of a registered element from its rebuilt entity; false when the
        /// element is not registered for that pattern.
        /// </summary>
        public bool TryUpdate(Guid patternId, Guid elementId, Entity entity, PermissionLevel permission)
        {
            return Update(patternId, elementId, (entity as ContinuousEntity)?.GetArcLength() ?? 0, permission);
        }

        /// <summary>
        /// Records a length of zero for a registered element that produced no entity.
        /// </summary>
        public bool TryUpdateWithNoEntity(Guid patternId, Guid elementId, PermissionLevel permission)
        {
            return Update(patternId, elementId, 0, permission);
        }

        /// <summary>
        /// The value of a control for the given pattern: its plain value, its variable's value, or
        /// the measured length its variable depends on. Waits for another pattern to publish that
        /// length, up to <see cref="Constants.MeasuredLengthWaitTimeout"/>.
        /// </summary>
        public double GetControlValue(Guid patternId, IControl control)
        {
            if (string.IsNullOrEmpty(control.VariableName)) return control.Value;

            return GetValue(patternId, control.VariableName, Variables, true).Value;
        }

        /// <summary>
        /// The value of a variable from the lengths published so far, or null when a measured
        /// length it needs is not known.
        /// </summary>
        public double? GetVariableValue(Guid patternId, string variableName, VariableCollection variables)
        {
            return GetValue(patternId, variableName, variables, false);
        }

        private double? GetValue(Guid patternId, string variableName, VariableCollection variables, bool wait)
        {
            if (!variables.TryGetVariableByName(variableName, out var variable))
                throw new TemplatesEngineException(Resources.VariableErrorNotFound, null);

            if (!variable.InvolvesMeasuredLength) return variable.NativeValue;

            // A measured variable's expression is the id of the element it measures.
            if (variable.Type == ValueType.Measured) return GetLength(patternId, Guid.Parse(variable.Expression), wait);

            // A formula using measured variables is evaluated with their lengths supplied.
            var data = new Dictionary<string, EvaluationResult>();
            foreach (var name in FormulaInterpreter.BreakAlgebraicFormula(variable.Expression)
                                                   .Where(e => e.Key == FormulaElementType.Variable).Select(e => e.Value).Distinct())
            {
                if (!variables.TryGetVariableByName(name, out var used) || !used.InvolvesMeasuredLength) continue;

                var value = GetValue(patternId, name, variables, wait);
                if (value == null) return null;

                data[name] = new EvaluationResult(value.Value, used.Type, used.Units);
            }

            return FormulaInterpreter.Evaluate(variable.Name, variable.Expression, variable.Units, variable.Type, variables, data).Value;
        }

        private double? GetLength(Guid patternId, Guid elementId, bool wait)
        {
            var watch = Stopwatch.StartNew();
            lock (_lock)
            {
                while (true)
                {
                    // The pattern's own elements are known to it at any permission.
                    if (_lengths.TryGetValue(patternId, out var own) && own.TryGetValue(elementId, out var ownLength))
                    {
                        if (ownLength.Length.HasValue || !wait) return ownLength.Length;

                        throw new TemplatesEngineException(Resources.VariableErrorNoMeasuredLength, null);
                    }

                    var published = _lengths.Values.Where(e => e.ContainsKey(elementId)).Select(e => e[elementId])
                                            .FirstOrDefault(l => l.Permission == PermissionLevel.Public && l.Length.HasValue);
                    if (published != null) return published.Length;

                    if (!wait) return null;

                    var remaining = Constants.MeasuredLengthWaitTimeout - watch.ElapsedMilliseconds;
                    if (remaining <= 0) throw new TemplatesEngineException(Resources.VariableErrorNoMeasuredLength, null);

                    Monitor.Wait(_lock, TimeSpan.FromMilliseconds(remaining));
                }
            }
        }

        private bool Update(Guid patternId, Guid elementId, double length, PermissionLevel permission)
        {
            lock (_lock)
            {
                if (!_lengths.TryGetValue(patternId, out var elements) || !elements.TryGetValue(elementId, out var measured)) return false;

                measured.Length = length;
                measured.Permission = permission;
                Monitor.PulseAll(_lock);
                return true;
            }
        }

        private sealed class MeasuredLength
        {
            public MeasuredLength(double? length, PermissionLevel permission)
            {
                Length = length;
                Permission = permission;
            }

            public double? Length { get; set; }

            public PermissionLevel Permission { get; set; }
        }
    }
}
