/*
 * Base for tools that follow the cursor with a preview visual. Each mouse move finds the closest
 * continuous entity and its pattern through NotchUtilities, and the subclass's CreateVisual builds
 * a visual for that spot. A press accepts only while an entity is found, and Escape or a
 * right-button release cancels. UpdateVisual swaps old render descriptions for new ones on the
 * canvas, and CleanupVisual removes them.
 */
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Presentation.Perimeter.Notches;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Quaneren.CadShotVision.Tools
{
    public abstract class PreviewTool : ProfileTool
    {
        /// <summary>
        /// The preview now on the canvas, or null when none is shown.
        /// </summary>
        protected CadShotVisual Visual;

        /// <summary>
        /// Receives the view-space tracked point. The load option says whether the descriptions go
        /// straight onto the canvas or are left for the caller to place.
        /// </summary>
        protected abstract CadShotVisual CreateVisual(Point point, RenderDescriptionLoadOption loadOption);

        protected PreviewTool(ICadShotEditor editor, Branch branch)
            : base(editor, branch)
        {
        }

        public PatternElement Pattern { get; protected set; }

        public ContinuousEntity ClosestEntity { get; protected set; }

        protected bool GetClosestEntity(Point point, out ContinuousEntity closestEntity, out PatternElement entityPattern)
        {
            return NotchUtilities.GetClosestEntity(Editor, point, out closestEntity, out entityPattern);
        }

        protected override IEnumerable<Profile> GetProfiles()
        {
            yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);

            yield return new MouseProfile(MouseDownId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);

            // Escape and a right-button release share BackId, so both end in Cancel.
            yield return new KeyProfile(BackId, Key.Escape, KeyState.Down, false);

            yield return new MouseProfile(BackId, MouseEvent.MouseUp, MouseButton.Right);
        }

        protected override Action<ProfileData> GetAction(string id)
        {
            switch (id)
            {
                case MouseMoveId:
                    return HandleMouseMove;
                case BackId:
                    return HandleBack;
                case MouseDownId:
                    return HandleMouseDown;
                default:
                    // Only the three ids above are accepted. A branch profile with any other id,
                    // such as MouseDownMoveId, throws here while ProfileTool registers profiles.
                    throw new InvalidOperationException($"No action for input id: {id}");
            }
        }

        protected virtual void HandleMouseMove(ProfileData data)
        {
            // The entity lookup uses the canvas point, while the visual below is built from the
            // view point.
            if (!GetClosestEntity(Canvas.GetCanvasPoint(Editor.InputEventManager.TrackedPoint), out var closestEntity,
                out var entityPattern))
            {
                ClosestEntity = null;
                Pattern = null;
                CleanupVisual();
                return;
            }

            ClosestEntity = closestEntity;
            Pattern = entityPattern;

            UpdateVisual(Editor.InputEventManager.TrackedPoint);
        }

        protected virtual void HandleMouseDown(ProfileData data)
        {
            // A press with no entity under the cursor is ignored, and the tool stays active.
            if (Pattern == null || ClosestEntity == null)
            {
                return;
            }

            Accept();
        }

        private void HandleBack(ProfileData data)
        {
            Cancel();
        }

        protected void UpdateVisual(Point point)
        {
            // The first preview is added directly. Later ones are built off-canvas and swapped in
            // with one replace call instead of a separate remove and add.
            if (Visual == null)
            {
                Visual = CreateVisual(point, RenderDescriptionLoadOption.AddToCanvas);

                return;
            }

            var oldDescriptions = Visual.RenderDescriptions;

            Visual = CreateVisual(point, RenderDescriptionLoadOption.BypassCanvas);

            Canvas.ReplaceRenderDescriptions(oldDescriptions, Visual.RenderDescriptions, false);
        }

        protected void CleanupVisual()
        {
            // Does nothing when no preview is shown, so callers can run it unconditionally.
            if (Visual == null)
            {
                return;
            }

            Canvas.RemoveRenderDescriptions(Visual.RenderDescriptions, false);

            Visual = null;
        }

        public override void Cleanup()
        {
            // Removes the preview before base cleanup clears the input profiles and resets the
            // cursor and status.
            CleanupVisual();

            base.Cleanup();
        }
    }
}
