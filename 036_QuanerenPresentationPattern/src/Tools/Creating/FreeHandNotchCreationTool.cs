/*
 * Shared base for notch tools where the user points at a pattern element to place notches. The
 * constructor hooks the selection assistant's closest-entity event and binds two sets of input
 * profiles. Mouse moves route to PreviewNotch, and left-button releases route to AddRemoveNotches;
 * both are empty virtual hooks that derived tools override. Each change of the closest entity
 * recomputes the cached arc length, refreshes the accept command and rebuilds the preview. After
 * edits, state changes and context-menu closes, detection is run again so the preview follows the
 * cursor. Cleanup restores the editor's focus flag and unhooks the event the constructor attached.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using SharpDX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;
using Quaneren.Presentation.Pattern.Tools.Guides;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Base interface for notch creation tools that are based on a user clicking on profile elements to designate
    /// locations for notches.  This class creates common operation and information NotchInfo.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class FreeHandNotchCreationTool : NotchCreationTool
    {
        /// <summary>
        /// Arc length of the closest continuous entity, or 0 when there is none. Only
        /// SelectionAssistant_ClosestEntityChanged writes it, and it is the length used when
        /// converting notch distances between units.
        /// </summary>
        private double _elementLength;

        /// <summary>
        /// Initializes a new <see cref="FreeHandNotchCreationTool"/>.
        /// </summary>
        /// <param name="editor">The editor for this tool.</param>
        protected FreeHandNotchCreationTool(IEditor editor, string helpUrl)
            : base(editor, helpUrl, EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectAllEntities | EditingToolFlags.DimUnusableEntityTypes)
        {
            // Subscribed here and removed in Cleanup, so the assistant stops calling this handler
            // once the tool is cleaned up.
            SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;
            // Mouse moves call PreviewNotch whether the first button state is released or pressed
            // (second released), and whether zero, one, two or three shift, control or alt keys
            // are held.
            ProfileManager.AddProfiles(PreviewNotchProfiles, PreviewNotch);
            // A left-button release calls AddRemoveNotches, with or without modifier keys held.
            ProfileManager.AddProfiles(AddRemoveNotchesProfiles, AddRemoveNotches);
            ((IPatternEditor)Editor).ClearDetectionStateOnLostFocus = false;
        }

        /// <inheritdoc/>
        public override void Cleanup()
        {
            ((IPatternEditor)Editor).ClearDetectionStateOnLostFocus = true;
            // Together with restoring ClearDetectionStateOnLostFocus, this undoes the
            // constructor's setup before the base cleanup runs.
            SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;
            base.Cleanup();
        }

        /// <summary>
        /// Gets the length of the closest element.
        /// </summary>
        public double ElementLength
        {
            // Read-only to bindings; the value changes only through Set in the closest-entity
            // handler.
            get => _elementLength;
        }

        /// <summary>
        /// Gets a value indicating how close the cursor must be to an entity to to detect.
        /// </summary>
        public double EntityDetectionRange
        {
            // Fixed value handed to the selection assistant as its entity detection range on every
            // configuration request.
            get => 100;
        }

        /// <inheritdoc/>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            // Detection-only mode reports the closest usable entity and NotchPoint without
            // selecting anything. It keeps detection when the mouse leaves the view and leaves
            // cursor changes to the tool.
            var configuration = new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                ClearDetectionOnMouseLeavingView = false,
                DetectInteractivePoints = true,
                DetectInteractivePointTypes = new[] { typeof(NotchPoint) },
                EntityDetectionRange = EntityDetectionRange,
                FilterFunction = IsEntityTypeUsable,
                IsCursorChangesAllowed = false,
            };
            return configuration;
        }

        /// <inheritdoc/>
        protected override void OnSelectedDistanceUnitsChanged(DistanceUnits previousUnits)
        {
            // With a known element length the stored distance is converted. With no element
            // (length 0) it is reset to 0, because there is nothing to convert against.
            if (_elementLength > 0)
            {
                // A distance not in percentage units is read as a length and becomes a percentage:
                // 25 on a 200-long element gives 25 / 200 * 100 = 12.5. A percentage becomes a
                // length: 50 on 200 gives 50 / 100 * 200 = 100. The result is then stored with
                // SelectedDistanceUnits.
                var distance = Notch.Position.DistanceUnits != DistanceUnits.Percentage ? Notch.Position.Distance / _elementLength * 100 : Notch.Position.Distance / 100 * _elementLength;
                Notch = Notch.WithPosition(Notch.Position.WithDistanceUnits(SelectedDistanceUnits).WithDistance(distance));
                RebuildVisualPreview();
            }
            else
            {
                Notch = Notch.WithPosition(Notch.Position.WithDistanceUnits(SelectedDistanceUnits).WithDistance(0));
            }
        }

        /// <inheritdoc/>
        protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            base.Editor_ChangesCompleted(sender, e);
            // Detection and the preview are redone through the canvas dispatch queue after the
            // base handler, so the closest entity and preview follow the changed pattern.
            Canvas.QueueDispatch(() =>
            {
                SelectionAssistant.Detect();
                PreviewNotch();
            });
        }

        /// <inheritdoc/>
        protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            // The base handler runs first. Detection is then posted with BeginInvoke, so it runs
            // asynchronously on the canvas dispatcher after this handler returns.
            base.Editor_CurrentStateChanged(sender, e);
            ((DispatcherObject)Canvas).Dispatcher.BeginInvoke(new System.Action(() =>
            {
                SelectionAssistant.Detect();
            }), Array.Empty<object>());
        }

        /// <inheritdoc/>
        protected override bool CanAccept()
        {
            // Accept is enabled only when the closest entity is a continuous entity that belongs
            // to the editable pattern. With no editable pattern, or with any other kind of entity,
            // it is disabled.
            if (SelectionAssistant.ClosestEntity is ContinuousEntity closestEntity && EditingSource.EditablePattern != null)
            {
                return EditingSource.EditablePattern.Entities.Contains(closestEntity);
            }
            return false;
        }

        /// <summary>
        /// Handles preview notch
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">The event arguments.</param>
        protected virtual void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
        {
            var entity = SelectionAssistant.ClosestEntity as ContinuousEntity;
            // With no continuous entity the length becomes 0. That makes
            // OnSelectedDistanceUnitsChanged reset the distance instead of converting it.
            Set(() => ElementLength, ref _elementLength, entity != null ? entity.GetArcLength() : 0);
            // CanAccept depends on the closest entity, so the command's availability is queried
            // again on every change.
            AcceptCommand.RaiseCanExecuteChanged();
            RebuildVisualPreview();
        }

        /// <summary>
        /// Updates the preview of where notche.
        /// </summary>
        /// <param name="data">The profilw data.</param>
        protected virtual void PreviewNotch(ProfileData data = null)
        {
            // Intentionally left blank
        }

        /// <summary>
        /// Returns the profiles for the preview.
        /// </summary>
        public IEnumerable<Profile> PreviewNotchProfiles
        {
            get
            {
                // The first two profiles cover a plain move with the first button state released
                // or pressed. The following pairs repeat both states with exactly one, two or
                // three modifier keys from the listed set held.
                yield return new MouseProfile(nameof(PreviewNotch), MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
                yield return new MouseProfile(nameof(PreviewNotch), MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new ModifierMouseProfile(nameof(PreviewNotch), MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
                yield return new ModifierMouseProfile(nameof(PreviewNotch), MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
                yield return new ModifierMouseProfile(nameof(PreviewNotch), MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(nameof(PreviewNotch), MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(nameof(PreviewNotch), MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Three);
                yield return new ModifierMouseProfile(nameof(PreviewNotch), MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Three);
            }
        }

        /// <summary>
        /// Handles adding or removing notches.
        /// </summary>
        /// <param name="data">The profile data.</param>
        protected virtual void AddRemoveNotches(ProfileData data)
        {
            // Intentionally left blank
        }

        /// <summary>
        /// Returns the profiles for adding and removing notches.
        /// </summary>
        public IEnumerable<Profile> AddRemoveNotchesProfiles
        {
            get
            {
                // A plain left release comes first, then releases with one, two or three listed
                // modifiers, so held modifiers do not stop a click from adding or removing
                // notches.
                yield return new MouseProfile(nameof(AddRemoveNotches), MouseEvent.MouseUp, MouseButton.Left);
                yield return new ModifierMouseProfile(nameof(AddRemoveNotches), MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
                yield return new ModifierMouseProfile(nameof(AddRemoveNotches), MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(nameof(AddRemoveNotches), MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, ModifierKeyState.Three);
            }
        }

        /// <inheritdoc/>
        public override void UpdateFromContextMenuClose()
        {
            // After a context menu closes, the closest entity is detected again and the preview is
            // redrawn for the current cursor position.
            SelectionAssistant.Detect();
            PreviewNotch();
        }
    }
}
