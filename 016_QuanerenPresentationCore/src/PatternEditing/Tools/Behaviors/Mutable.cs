/*
 * Base class for drag behaviours bound to the Mutate action id. Subclasses call
 * MutateWithDisplacement from their Mutate; it does nothing while no interactable visual is
 * selected. On the first call of a drag it sets IsMutating, captures the mouse, locks profiles to
 * the mutate, free handle, vector handle and execute ids, and measures the delta from the clicked
 * point. Later calls pass the host's drag delta for the tracked position alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.VisualModel;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [Obfuscation(Exclude = true)]
    public abstract class Mutable : Behavior
    {
        public static readonly string MutateId = "Mutate";

        /// <summary>
        /// Only this class and its subclasses set this; nothing here sets it back to false.
        /// </summary>
        public bool IsMutating { get; protected set; }

        public abstract void Mutate(ProfileData data);

        protected Mutable(IToolHost host) : base(host)
        {
        }

        public void MutateWithDisplacement(object data, Action<Point, Vector> mutation)
        {
            if (!Host.Visuals.SelectedInteractable.Any())
            {
                return;
            }
            var trackedPosition = Host.TrackedPosition;
            var delta = Host.GetDragDelta(trackedPosition);
            if (!IsMutating)
            {
                IsMutating = true;
                Host.CaptureMouseOnView();
                Host.LockProfiles(MutateId, FreeHandleMove.FreeHandleMutateId, "VectorHandleMutate",
                    Executable.ExecuteId);
                // The first delta spans from the click point to the current position, so the first
                // step covers the whole distance moved since the click.
                delta = Host.GetDragDelta(Host.ClickedPoint, trackedPosition);
            }
            mutation(trackedPosition, delta);
        }

        public override IEnumerable<string> ActionIds { get {
                yield return MutateId;
            } }

        public override System.Action<ProfileData> GetAction(string id)
        {
            if (id == MutateId) return Mutate;
            // Unknown ids throw, so subclasses fall back here only for ids they do not map
            // themselves.
            throw new InvalidOperationException("No action for input id: " + id);
        }

        /// <summary>
        /// Profiles are looked up for MutateId only.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles()
        {
            return GetProfiles(MutateId);
        }
    }
}
