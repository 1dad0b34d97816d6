/*
 * Base for behaviours with one action, ExecuteId, which maps to Execute and to the profiles a
 * subclass returns for that id.
 */
using System;
using System.Collections.Generic;
using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;

public abstract class Executable : Behavior
{
    public static readonly string ExecuteId = "Execute";

    protected Executable(IToolHost host) : base(host)
    {
    }

    public override IEnumerable<string> ActionIds
    {
        get
        {
            yield return ExecuteId;
        }
    }

    /// <summary>
    /// Any id other than ExecuteId throws InvalidOperationException.
    /// </summary>
    public override Action<ProfileData> GetAction(string id)
    {
        if (id == ExecuteId)
        {
            return Execute;
        }

        throw new InvalidOperationException("No action for input id: " + id);
    }

    /// <summary>
    /// Reports only the profiles for ExecuteId.
    /// </summary>
    public override IEnumerable<Profile> GetProfiles()
    {
        return GetProfiles(ExecuteId);
    }

    public abstract void Execute(ProfileData data);
}
