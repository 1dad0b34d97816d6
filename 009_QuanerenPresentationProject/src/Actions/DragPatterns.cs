/*
 * Runs a drag of the selected patterns in steps tracked by CurrentState. A move with a button
 * pressed, in state None and with the setup checks passing, copies the selection and enters
 * PreparingToTransformPatterns. It then asks Canvas to render those patterns into a bitmap, and
 * OnBitmapSetupCompleted switches to States.DragPatterns with that bitmap. Later moves shift the
 * bitmap with the pointer. When the pointer leaves the view, the selection is handed to a system
 * drag-and-drop as a copy.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using SharpDX;

using Quaneren.Core;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.DragDropFramework;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class DragPatterns : Action
    {
        public DragPatterns(IEditor editor)
            : base(editor)
        { }

        public override string Id { get { return "DragPatterns"; } }

        /// <summary>
        /// Only the first profile uses SetupId, and HasValidSetupConditions requires that ID, so a
        /// drag can only start without modifier keys. The three modifier variants use Id and only
        /// feed moves to a drag already under way.
        /// </summary>
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(
                    SetupId,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    MouseButtonState.Released);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.One);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Two);
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    ModifierMouseProfile.AllModifiers,
                    ModifierKeyState.Three);
            }
        }

        /// <summary>
        /// All five checks must pass: the setup profile, a selected pattern, a non-empty selection,
        /// a tracked travel of at least 4 (shorter moves are ignored), and the nest editor in None.
        /// </summary>
        private bool HasValidSetupConditions(ProfileData data)
        {
            return data.Profile.ID == SetupId &&
                   SelectedPattern is not null &&
                   Patterns.Selected.Any() &&
                   InputEventManager.TrackedLength >= 4d &&
                   NestEditor.CurrentState is None;
        }

        private void CancelSetup()
        {
            Canvas.EndBitmapRendering();
            CurrentState = new None();
        }

        private void CancelOperation()
        {
            this.Run<CancelDraggingPatterns>();
            this.Run<FinalizeCanceledOperation>();
        }

        /// <summary>
        /// Called when Canvas.BeginBitmapRendering finishes. A cancelled setup ends rendering and
        /// returns to None, and a pending setup becomes the drag state with the same click point.
        /// Any other state, such as None after EditPattern resets it, is left unchanged.
        /// </summary>
        private void OnBitmapSetupCompleted(BitmapDescription bitmapDescription)
        {
            switch (CurrentState)
            {
                case States.CancelSetup:
                    CancelSetup();
                    break;

                case PreparingToTransformPatterns setupState:
                    CurrentState = new States.DragPatterns(
                        setupState.ClickPoint,
                        bitmapDescription,
                        CancelOperation);
                    break;
            }
        }

        private void SetupDraggingPatterns()
        {
            // The selection is copied to a list so the rendered bitmap covers the patterns
            // selected now, even if the selection changes before rendering completes.
            ReadOnlyCollection<Pattern> targets = Patterns.Selected.ToList().AsReadOnly();

            CurrentState = new PreparingToTransformPatterns(InputEventManager.ClickPoint);

            Canvas.BeginBitmapRendering(
                GenerateBitmapOption.BackgroundAndForeground,
                targets.SelectMany(p => Patterns[p].RenderDescriptions),
                BitmapGridConfiguration.Foreground3,
                OnBitmapSetupCompleted);
        }

        private void StartDragAndDrop()
        {
            Canvas.EndBitmapRendering();
            CurrentState = new None();

            PatternDragAndDropData data = new(Patterns.Selected);

            // Anything other than a completed copy cleans up the drag data and keeps the
            // selection. A copy deselects the patterns and reports the change.
            if (DragDropWrapper.SafeDoDragDrop(View, data, DragDropEffects.Copy)
                    != DragDropEffects.Copy)
            {
                data.Cleanup();
                return;
            }

            this.DeselectAllPatterns();
            OnSelectedLocationsChanged();
        }

        public override void Execute(ProfileData data)
        {
            switch (CurrentState)
            {
                case None:
                    if (HasValidSetupConditions(data))
                    {
                        SetupDraggingPatterns();
                    }
                    break;

                case States.DragPatterns dragState:
                    if (IsOutsideView(InputEventManager.TrackedPoint))
                    {
                        StartDragAndDrop();
                    }
                    else
                    {
                        // The translation is the whole offset from the click point: a click at
                        // (100, 50) and a pointer at (130, 40) give a translation of (30, -10).
                        dragState.BitmapDescription.Transform = Matrix3x2.Translation(
                            (InputEventManager.TrackedPoint - dragState.ClickPoint).ToVector2());
                    }
                    break;
            }
        }
    }
}
