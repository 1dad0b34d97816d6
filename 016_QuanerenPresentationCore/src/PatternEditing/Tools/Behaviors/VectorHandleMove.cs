/*
 * Moves a geometry handle while Shift is held, constrained relative to where the handle started.
 * On the first mutation the element's path is removed from the view, unless the handle is a notch.
 * The first displacement callback only records the handle's start position in view coordinates.
 * Later callbacks constrain the pointer against that start, move the handle, and store the
 * constrained view point in Metadata. The inherited Commit then reads it as the release position.
 * Reset forgets the start point so the next drag captures a new one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;

[Obfuscation(Exclude = true)]
public class VectorHandleMove : CommitableHandleDisplacement
{
    public const string VectorHandleMutateId = "VectorHandleMutate";
    /// <summary>
    /// The handle's start in view coordinates, captured once per drag.
    /// </summary>
    private Point _referencePoint;
    /// <summary>
    /// false until the first displacement callback of a drag. Reset sets it back to false.
    /// </summary>
    private bool _validReferencePoint;

    /// <summary>
    /// A null tool is passed on, so Commit does not set a status string.
    /// </summary>
    public VectorHandleMove(
        IToolHost host,
        SnappingManager manager,
        HandleInstance handleInstance) : base(host, null, manager, handleInstance)
    {
    }

    public override void Mutate(ProfileData data)
    {
        // Gated by HandleInstance.CanMutate, which can hold the drag back before it starts.
        if (!HandleInstance.CanMutate)
        {
            return;
        }

        // Runs only before IsMutating is set, so the path is removed once per drag.
        if (!IsMutating && HandleInstance.Handle is not GeometryBuilders.Notches.NotchHandle)
        {
            Host.RemovePath(HandleInstance.Handle!.Visual);
        }

        // The callback's second parameter is not used.
        MutateWithDisplacement(data, (p, _) =>
        {
            if (!_validReferencePoint)
            {
                _referencePoint = Host.CanvasManager.GetViewPosition(HandleInstance.Handle!.Point);
                _validReferencePoint = true;
            }
            else
            {
                // p is constrained against the captured start, converted to canvas coordinates for
                // the mutator, and then stored back in view coordinates.
                p = CreationTool.GetConstrainedMutationPoint(_referencePoint, p);
                var position = Host.CanvasManager.GetPosition(p);
                HandleInstance.Handle!.InvokeVisualMutator(position);
                HandleInstance.Handle.Metadata = Host.CanvasManager.GetViewPosition(position);
            }
        });
    }

    public override void Reset()
    {
        base.Reset();
        _validReferencePoint = false;
    }

    /// <summary>
    /// Only the mutate id has a profile: mouse move with the button pressed and exactly one Shift
    /// key down.
    /// </summary>
    public override IEnumerable<Profile> GetProfiles(string id)
    {
        if (id == VectorHandleMutateId)
        {
            yield return new ModifierMouseProfile(
                VectorHandleMutateId,
                MouseEvent.MouseMove,
                MouseButtonState.Pressed,
                MouseButtonState.Released,
                new[] { Key.LeftShift, Key.RightShift },
                ModifierKeyState.One);
        }
    }

    public override IEnumerable<string> ActionIds
    {
        get
        {
            yield return VectorHandleMutateId;
        }
    }

    /// <summary>
    /// Ids other than VectorHandleMutateId go to the base GetAction.
    /// </summary>
    public override Action<ProfileData> GetAction(string id)
    {
        return id switch
        {
            VectorHandleMutateId => Mutate,
            _ => base.GetAction(id)
        };
    }
}
