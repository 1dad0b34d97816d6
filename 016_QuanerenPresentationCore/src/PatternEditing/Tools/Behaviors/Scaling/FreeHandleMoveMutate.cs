/*
 * Live preview for dragging a handle. Each mouse move finds the selected element that owns the
 * current handle and measures the displacement from the handle to the canvas position under the
 * cursor. It then builds scaled copies of every element joined at that handle, which replace the
 * preview set. The first move also captures the mouse, sets a cross cursor, locks input to this
 * action and Executable.ExecuteId, and hides the real joined visuals. IsMutating carries the drag
 * state to the commit subclass, whose Reset clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.GeometryBuilders.Notches;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
    [Obfuscation(Exclude = true)]
    public abstract class FreeHandleMoveMutate : Behavior
    {
        /// <summary>
        /// EnableSnapping's lock list and the concrete GetProfiles also use this id.
        /// </summary>
        public static readonly string FreeHandleMoveMutateId = "FreeHandleMoveMutate";
        public bool IsMutating { get; protected set; }

        protected readonly HandleInstance HandleInstance;
        protected readonly PreviewManager PreviewManager;

        protected FreeHandleMoveMutate(IToolHost host, HandleInstance handleInstance, PreviewManager previewManager)
            : base(host)
        {
            if (handleInstance == null || previewManager == null)
                throw new NullReferenceException("A required dependency was null.");

            HandleInstance = handleInstance;
            PreviewManager = previewManager;
        }

        public virtual void Mutate(ProfileData data)
        {
            // If no selected interactable visual owns the current handle, the call ends and the
            // preview is left unchanged.
            EntityVisual visual = Host.Visuals.SelectedInteractable.FirstOrDefault(v => v.Handles.Contains(HandleInstance.Handle));

            if (visual == null)
                return;

            Point2d position = Host.CanvasManager.GetPosition(Host.TrackedPosition);
            Point2d displacement = position - HandleInstance.Handle.Point;
            // Scaled entities are rebuilt from the originals on every move, using the total
            // displacement from the handle's stored point rather than the step since the last
            // event.
            ContinuousHandleSource[] sources = HelperMethods.GetJoinedSources(Host, HandleInstance.Handle).ToArray();
            Entity[] entities = sources.Select(s => HelperMethods.MakeScaledEntity(s.Entity, s.Handle, displacement)).ToArray();

            if (!IsMutating)
            {
                IsMutating = true;

                Host.CaptureMouseOnView();
                Host.SetViewCursor(Cursors.Cross);
                // Keeping Executable.ExecuteId unlocked lets the Ctrl snapping toggles still fire
                // during the drag.
                Host.LockProfiles(FreeHandleMoveMutateId, Executable.ExecuteId);

                foreach (ContinuousHandleSource source in sources)
                {
                    // Originals are hidden and their paths removed, so only the preview entities
                    // show while dragging.
                    source.Visual.Hide();
                    Host.RemovePath(source.Visual);
                }

                // Unless a notch handle is being dragged, the owner's dynamic shapes are collapsed
                // and its notch handles hidden.
                if (!NotchHandle.Is(HandleInstance.Handle))
                {
                    visual.ForEachDynamicShape(p => p.Visibility = Visibility.Collapsed);
                    visual.Handles.Where(NotchHandle.Is).ToList().ForEach(h => h.Hide());
                }
            }

            PreviewManager.ReplaceSet(entities);
        }

        public override IEnumerable<string> ActionIds
        {
            get { yield return FreeHandleMoveMutateId; }
        }

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == FreeHandleMoveMutateId)
                return Mutate;

            // An unknown id throws instead of returning null, so a wrong profile mapping fails at
            // lookup.
            throw new InvalidOperationException("No action for input id: " + id);
        }

        public override IEnumerable<Profile> GetProfiles()
        {
            return GetProfiles(FreeHandleMoveMutateId);
        }
    }
}
