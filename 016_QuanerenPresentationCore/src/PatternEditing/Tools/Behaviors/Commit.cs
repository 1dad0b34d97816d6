/*
 * Runs on left-button release, or on release of Alt, Shift or Ctrl, to finish whatever drag a set
 * of behaviours was running. Execute walks the behaviours in the order given, commits the first
 * one that reports it is mutating, and resets every one of them. Before that commit it waits on
 * the pattern manager. The profile list ties this single action to the release events that can end
 * a drag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;

/// <summary>
/// Executable that commits the first mutating behaviour in a list and then resets the whole list.
/// </summary>
public class Commit : Executable
{
    /// <summary>
    /// Copied from the constructor arguments, so the list order decides which behaviour wins when
    /// several are mutating.
    /// </summary>
    private readonly List<ICommitable> _behaviors;

    public Commit(IToolHost host, params ICommitable[] behaviors) : base(host)
    {
        _behaviors = behaviors.ToList();
    }

    public override void Execute(ProfileData data)
    {
        // Ensures at most one behaviour commits per call, even if several report IsMutating.
        var committed = false;
        // A modifier key-up while the button is still held must not end the drag, so nothing is
        // committed or reset in that case.
        if (Mouse.LeftButton == MouseButtonState.Pressed)
        {
            return;
        }

        foreach (var behavior in _behaviors)
        {
            if (behavior.IsMutating && !committed)
            {
                Host.PatternManager.Wait();
                behavior.Commit(data);
                committed = true;
            }

            // Runs for every behaviour, including ones after the one that committed, so none keeps
            // a stale mutating state.
            behavior.Reset();
        }
    }

    /// <summary>
    /// Only ExecuteId has profiles. Mouse-up is matched with no modifier, with one Shift or one
    /// Alt, with Ctrl, and with the same-side Alt+Shift pairs. Bare key-ups of Alt and Shift are
    /// also matched.
    /// </summary>
    public override IEnumerable<Profile> GetProfiles(string id)
    {
        if (id != ExecuteId)
        {
            yield break;
        }

        yield return new MouseProfile(
            ExecuteId,
            MouseEvent.MouseUp,
            MouseButton.Left);

        yield return new ModifierMouseProfile(
            ExecuteId,
            MouseEvent.MouseUp,
            MouseButton.Left,
            new[] { Key.LeftShift, Key.RightShift },
            ModifierKeyState.One);

        yield return new ModifierMouseProfile(
            ExecuteId,
            MouseEvent.MouseUp,
            MouseButton.Left,
            new[] { Key.LeftAlt, Key.RightAlt },
            ModifierKeyState.One);

        yield return new ModifierMouseProfile(
            ExecuteId,
            MouseEvent.MouseUp,
            MouseButton.Left,
            new[] { Key.LeftAlt, Key.LeftShift },
            ModifierKeyState.All);

        yield return new ModifierMouseProfile(
            ExecuteId,
            MouseEvent.MouseUp,
            MouseButton.Left,
            new[] { Key.RightAlt, Key.RightShift },
            ModifierKeyState.All);

        yield return new KeyProfile(ExecuteId, Key.LeftAlt, KeyState.Up, false);
        yield return new KeyProfile(ExecuteId, Key.RightAlt, KeyState.Up, false);
        yield return new KeyProfile(ExecuteId, Key.LeftShift, KeyState.Up, false);
        yield return new KeyProfile(ExecuteId, Key.RightShift, KeyState.Up, false);

        yield return new ModifierMouseProfile(ExecuteId, MouseEvent.MouseUp, MouseButton.Left,
            new[] { Key.LeftCtrl, Key.RightCtrl },
            ModifierKeyState.One);
    }
}
