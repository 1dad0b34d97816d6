/*
 * Drags one geometry handle so that it follows the tracked mouse point on each mouse-move profile
 * event. Mutate returns at once while the handle instance forbids mutation. On the first move of a
 * drag, if something is selected and the handle is not a notch handle, it hides the visual's
 * dynamic shapes and notch handles and removes the visual's path from the host. Each move then
 * goes through MutateWithDisplacement, which captures the mouse and locks profiles on the first
 * call. The callback invokes the handle's visual mutator at the canvas position and reports a
 * notch's distance in the tool status.
 */
using Quaneren.Core.Entities.Notches;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.GeometryBuilders.Notches;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.GeometryBuilders;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [Obfuscation(Exclude = true)]
    public class FreeHandleMove : CommitableHandleDisplacement
    {
        /// <summary>
        /// Also named in the LockProfiles lists of EnableSnapping and Mutable.
        /// </summary>
        public const string FreeHandleMutateId = "FreeHandleMutate";

        public FreeHandleMove(IToolHost host, EditingTool tool, SnappingManager manager, HandleInstance handleInstance)
            : base(host, tool, manager, handleInstance)
        {
        }

        /// <summary>
        /// Maps the notch's distance units to the suffix shown in the status: a space and "in" for
        /// native, the range text [0, 1] for fractional, and % for percentage. Any other unit
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static string GetDistanceUnitString(Notch notch)
        {
            switch (notch.Position.DistanceUnits)
            {
                case DistanceUnits.Native:
                    return " in";
                case DistanceUnits.Fractional:
                    return " [0, 1]";
                case DistanceUnits.Percentage:
                    return "%";
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private void TryUpdateNotchStatus()
        {
            // Without a tool there is no status to write, and without a notch in the metadata
            // there is nothing to report.
            if (Tool == null)
            {
                return;
            }
            var notch = HandleInstance.Handle.Metadata as Notch;
            if (notch == null)
            {
                return;
            }
            // Distance is printed with three decimals, e.g. 1.25 in native units (inches) reads
            // "Notch distance 1.250 in from start." when the placement is Start.
            Tool.Status = $"Notch distance {notch.Position.Distance:F3}{GetDistanceUnitString(notch)} from {notch.Position.Placement.ToString().ToLower()}.";
        }

        public override void Mutate(ProfileData data)
        {
            if (!HandleInstance.CanMutate)
            {
                return;
            }

            // This hiding step runs only before IsMutating is set, which is on the first move of a
            // drag. It also needs a selection, and it skips notch handles.
            if (!IsMutating && Host.Visuals.SelectedInteractable.Any() &&
                !NotchHandle.Is(HandleInstance.Handle))
            {
                var visual = HandleInstance.Handle.Visual;
                visual.ForEachDynamicShape(p => p.Visibility = Visibility.Hidden);
                visual.Handles.Where(NotchHandle.Is).ToList().ForEach(h => h.Hide());
                if (!(HandleInstance.Handle is NotchHandle))
                {
                    Host.RemovePath(visual);
                }
            }

            // MutateWithDisplacement returns without calling the lambda when nothing is selected.
            // On its first call it sets IsMutating, which keeps the hiding step above from running
            // again.
            MutateWithDisplacement(data, (p, v) =>
            {
                Host.SetViewCursor(Cursors.Cross);
                HandleInstance.Handle.InvokeVisualMutator(Host.CanvasManager.GetPosition(p));
                // The status is read while Metadata still holds the notch the mutator stored, before
                // the tracked point replaces it.
                TryUpdateNotchStatus();
                HandleInstance.Handle.Metadata = p;
            });
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            // Only FreeHandleMutateId has a profile: a mouse move with the given pressed and
            // released button states.
            if (id == FreeHandleMutateId)
            {
                yield return new MouseProfile(FreeHandleMutateId, MouseEvent.MouseMove, MouseButtonState.Pressed,
                    MouseButtonState.Released);

            }
        }

        public override IEnumerable<string> ActionIds { get {
                yield return FreeHandleMutateId;
            } }

        /// <summary>
        /// FreeHandleMutateId runs Mutate. Every other id is resolved by the base class.
        /// </summary>
        public override System.Action<ProfileData> GetAction(string id)
        {
            if (id == FreeHandleMutateId) return Mutate;
            return base.GetAction(id);
        }
    }
}
