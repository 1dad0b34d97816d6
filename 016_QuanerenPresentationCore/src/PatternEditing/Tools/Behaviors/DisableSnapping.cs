/*
 * Handles a Ctrl key-up during a handle drag. If the left button is still held, only handle
 * snapping is switched off and the drag continues. Otherwise the drag is ended: view state is
 * released, an Entity-scheme snap is committed or Handle snapping disabled, the clicked point
 * moves to the last tracked position, and the handles are cleared.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;

public class DisableSnapping : Executable
{
    private readonly SnappingManager _manager;
    private readonly HandleInstance _handleInstance;

    public DisableSnapping(IToolHost host, SnappingManager manager, HandleInstance handleInstance) : base(host)
    {
        if (manager == null || handleInstance == null)
        {
            throw new NullReferenceException("A required dependency was null.");
        }

        _manager = manager;
        _handleInstance = handleInstance;
    }

    public override void Execute(ProfileData data)
    {
        // Mid-drag, Entity and None schemes are left unchanged.
        if (Mouse.LeftButton == MouseButtonState.Pressed)
        {
            if (_manager.Scheme == SnappingScheme.Handle)
            {
                _manager.Disable(true);
            }

            return;
        }

        Host.SetViewCursor("");
        Host.ReleaseMouseOnView();
        Host.ClearLockedProfiles();
        // With no active handle, nothing beyond the input cleanup runs.
        if (_handleInstance.Handle == null)
        {
            return;
        }

        switch (_manager.Scheme)
        {
            case SnappingScheme.Handle:
                _manager.Disable(true);
                break;
            case SnappingScheme.Entity:
                _manager.CommitEntitySnapping();
                break;
        }

        // The next action starts from where the pointer was last tracked instead of the original
        // click.
        Host.SetClickedPointToLastTracked();
        _handleInstance.ClearHandles();
    }

    /// <summary>
    /// Only ExecuteId yields profiles, one for each Ctrl key's release.
    /// </summary>
    public override IEnumerable<Profile> GetProfiles(string id)
    {
        if (id == ExecuteId)
        {
            yield return new KeyProfile(ExecuteId, Key.LeftCtrl, KeyState.Up, false);
            yield return new KeyProfile(ExecuteId, Key.RightCtrl, KeyState.Up, false);
        }
    }
}
