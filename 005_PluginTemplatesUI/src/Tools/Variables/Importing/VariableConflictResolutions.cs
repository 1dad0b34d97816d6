/*
 * Records one resolution, an operation plus a new name, per conflicting variable, keyed by the
 * variable object, and lets callers check, fetch or replay them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.Templates.UI.Tools.Variables.Importing;

internal struct VariableConflictResolution(ConflictResolutionOperation operation, string newName)
{
    public ConflictResolutionOperation Operation { get; } = operation;

    public string NewName { get; } = newName;
}

internal class VariableConflictResolutions
{
    private readonly Dictionary<global::Templates.Engine.Variables.Variable, VariableConflictResolution> _actions = [];

    public void Add(global::Templates.Engine.Variables.Variable variable, VariableConflictResolution resolution)
    {
        // Dictionary.Add throws ArgumentException if the variable already has a resolution, so
        // each variable is resolved once.
        _actions.Add(variable, resolution);
    }

    public VariableConflictResolution GetResolution(global::Templates.Engine.Variables.Variable variable)
    {
        // Throws KeyNotFoundException for an unresolved variable; check Contains first.
        return _actions[variable];
    }

    public bool Any()
    {
        return _actions.Any();
    }

    public bool Contains(global::Templates.Engine.Variables.Variable variable)
    {
        return _actions.ContainsKey(variable);
    }

    public void ForEach(Action<global::Templates.Engine.Variables.Variable, VariableConflictResolution> action)
    {
        // Follows dictionary enumeration order, which is not promised to be insertion order.
        foreach (var pair in _actions)
        {
            action(pair.Key, pair.Value);
        }
    }
}
